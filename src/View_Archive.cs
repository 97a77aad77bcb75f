/*
 * Renders a month archive list for the blog module named in Settings_ModuleID. GetArchiveList
 * walks back month by month from the current one and counts published articles for that module in
 * each month. It keeps months with at least one article until DisplayNumber months are found, and
 * the list goes to the View_Archive theme template as "DataList". Without a linked module or a
 * theme, fixed fallback text is shown instead.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using DotNetNuke.Security;
using DotNetNuke.Security.Permissions;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.Localization;
namespace NorteNor.Modules.xBlog
{
    public class View_Archive :  basePortalModule, IActionable
    {
        protected Literal liContent;

        #region Properties

        private int DisplayNumber
        {
            get
            {
                // A missing or empty setting gives 5 months.
                return (this.Settings["xBlog_Archive_DisplayNumber"] != null && !string.IsNullOrEmpty(this.Settings["xBlog_Archive_DisplayNumber"].ToString()) ? Convert.ToInt32(Settings["xBlog_Archive_DisplayNumber"]) : 5);
            }
        }
        #endregion

        #region DataBinding

        /// <summary>
        /// BindDataItem
        /// </summary>
        private void BindDataItem()
        {
            // Needs a linked module other than this one; an id of 0 or this module's own id shows
            // the no-setting text.
            if (this.ModuleId != this.Settings_ModuleID && Settings_ModuleID != 0)
            {
                NorteNor_xBlog_Themes _templateItem = this.ThemeItem;
                // A theme with an ID of 0 or below counts as absent.
                if (_templateItem != null && _templateItem.ID > 0)
                {
                    Hashtable objParams = new Hashtable();
                    List<NorteNor_xBlog_Archive> archiveItems = GetArchiveList();

                    objParams.Add("DataList", archiveItems);

                    // The template result is HTML-decoded before it goes into the literal.
                    liContent.Text = string.Format("{0}", HttpUtility.HtmlDecode(ViewTemplate(_templateItem, EnumThemeList.View_Archive, objParams)));
                }
                else
                {
                    liContent.Text = ViewNoTemplate();
                }
            }
            else
            {
                liContent.Text = ViewNoSettingBind();
            }

        }
        private List<NorteNor_xBlog_Archive> GetArchiveList()
        {
            List<NorteNor_xBlog_Archive> items = new List<NorteNor_xBlog_Archive>();
            // At most 60 months (five years) are scanned, with one count query per month; i = 0 is
            // the current month.
            for (int i = 0; i < 60; i++)
            {
                NorteNor_xBlog_Archive item = new NorteNor_xBlog_Archive();
                DateTime dt = DateTime.Now.AddMonths(-i);
                item.Year = dt.Year;
                item.Month = dt.Month;
                QueryParam qp = new QueryParam();
                string format = "M/d/yyyy";
                // The lower bound is the first day of the month, built as "M/d/yyyy" text in en-US
                // and parsed back.
                qp.Where.Add(new SearchParam("PublishTime", DateTime.ParseExact(string.Format("{0}/{1}/{2}", item.Month, 1, item.Year), format, new System.Globalization.CultureInfo("en-US", true), System.Globalization.DateTimeStyles.AllowWhiteSpaces), SearchType.GtEqual));
                // The upper bound is the first day of the following month. AddMonths handles the
                // year change, so December gives 1/1 of the next year.
                qp.Where.Add(new SearchParam("PublishTime", DateTime.ParseExact(string.Format("{0}/{1}/{2}", dt.AddMonths(1).Month, 1, dt.AddMonths(1).Year), format, new System.Globalization.CultureInfo("en-US", true), System.Globalization.DateTimeStyles.AllowWhiteSpaces), SearchType.LtEqual));
                qp.Where.Add(new SearchParam("ModuleId", Settings_ModuleID, SearchType.Equal));
                // Only articles with Status 1 in the linked module are counted.
                qp.Where.Add(new SearchParam("Status", 1, SearchType.Equal));
                item.QuoteCount = Entity<NorteNor_xBlog_Articles>.FindCount(qp);
                if (item.QuoteCount > 0)
                {
                    items.Add(item);
                    // The loop stops as soon as enough non-empty months are collected. For
                    // example, with DisplayNumber 5 and articles only 0, 2, 3, 7 and 9 months
                    // back, it ends at i = 9.
                    if (items.Count >= DisplayNumber)
                    {
                        break;
                    }
                }
            }
            return items;
        }
        #endregion

        #region Event Handlers
        protected void Page_Load(System.Object sender, System.EventArgs e)
        {
            try
            {
                // The theme script is registered on every request, but the list is built only on
                // first load.
                this.LoadThemeScript();
                if (!IsPostBack)
                {
                    BindDataItem();
                }
            }
            catch (Exception exc)
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }

        }
        #endregion

        #region Implement IActioni Interface Method
        /// <summary>
        /// Implement IActioni Interface Method
        /// </summary>
        public ModuleActionCollection ModuleActions
        {
            get
            {
                ModuleActionCollection Actions = new ModuleActionCollection();
                // Adds one Options action, pointing to EditUrl("Options"), for users with edit
                // access.
                Actions.Add(GetNextActionID(), Localization.GetString("Options.Text", this.LocalResourceFile), "AddContent.Action", "", "settings.gif", EditUrl("Options"), false, SecurityAccessLevel.Edit, true, false);
                return Actions;
            }
        }
        #endregion
    }
}

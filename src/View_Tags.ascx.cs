/*
 * Shows a random selection of tags from the blog module chosen in this module's settings, rendered
 * through the active theme's View_Tags template. Rendering happens only when Settings_ModuleID is
 * set and differs from this module's own ID; otherwise a no-settings message is shown, and a
 * missing theme gives a no-template message. Scripts are loaded on every request, while data is
 * bound only on the first one. The module menu gets an Options entry for editors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using DotNetNuke.Common;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Modules.Actions;
using DotNetNuke.Security;
using DotNetNuke.Services.Exceptions;
using DotNetNuke.Services.FileSystem;
using DotNetNuke.Services.Localization;

namespace NorteNor.Modules.xBlog
{
    public class View_Tags : basePortalModule, IActionable
    {
        protected Literal liContent;

        #region Properties

        /// <summary>
        /// 搜索显示条数
        /// </summary>
        private int DisplayNumber
        {
            // Defaults to 10 when the setting is missing or empty; a non-numeric value throws,
            // which surfaces through Page_Load's error handler.
            get
            {
                if (this.Settings["xBlog_Tag_DisplayNumber"] == null || String.IsNullOrEmpty(this.Settings["xBlog_Tag_DisplayNumber"].ToString()))
                    return 10;
                return Convert.ToInt32(this.Settings["xBlog_Tag_DisplayNumber"]);
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// 获取数据绑定 - 总入口
        /// </summary>
        private void BindDataItem()
        {
            //1、验证模块ID
            if (this.ModuleId != this.Settings_ModuleID && this.Settings_ModuleID != 0)
            {
                //2、验证模块ID存在的条件下，获取模块的ID参数。
                NorteNor_xBlog_Themes theme = this.ThemeItem;
                if (theme != null && theme.ID > 0)
                {
                    Hashtable hashData = new Hashtable();
                    List<NorteNor_xBlog_Tags> listTags = GetTagList();

                    // The tags are passed to the template in this table under the key DataList.
                    hashData.Add("DataList", listTags);

                    // The template output is HTML-decoded before being placed in the Literal, so
                    // encoded markup in it is rendered as markup.
                    this.liContent.Text = HttpUtility.HtmlDecode(ViewTemplate(theme, EnumThemeList.View_Tags, hashData));
                }
                else
                    this.liContent.Text = ViewNoTemplate();
            }
            else
                this.liContent.Text = ViewNoSettingBind();
        }

        /// <summary>
        /// 获取标签列表
        /// </summary>
        private List<NorteNor_xBlog_Tags> GetTagList()
        {
            StringBuilder strSqlBuilder = new StringBuilder();

            // Example: with 10 as the number and source module 25, this selects the top 10 tag
            // rows of module 25 ordered by newid(), which gives a different random set on each
            // request.
            strSqlBuilder.AppendFormat("Select top {2} * From {0} Where ModuleId = {1} Order By newid() desc ", Entity<NorteNor_xBlog_Tags>.Meta.TableName, this.Settings_ModuleID, this.DisplayNumber);
            // The query runs on the connection named in the tag entity's metadata, and the
            // returned rows are loaded into tag objects.
            DAL objDal = DAL.Create(Entity<NorteNor_xBlog_Tags>.Meta.ConnName);
            return Entity<NorteNor_xBlog_Tags>.LoadData(objDal.Select(strSqlBuilder.ToString(), Entity<NorteNor_xBlog_Tags>.Meta.TableName));
        }

        #endregion

        #region Events Method

        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                //加载全局脚本文件
                this.LoadViewScript();
                //加载主题脚本文件
                this.LoadThemeScript();

                if (!this.IsPostBack)
                {
                    BindDataItem();
                }
            }
            catch (Exception exc) //Module failed to load
            {
                Exceptions.ProcessModuleLoadException(this, exc);
            }
        }
        #endregion

        #region Optional Interfaces

        /// <summary>
        /// Gets the module actions.
        /// </summary>
        public ModuleActionCollection ModuleActions
        {
            get
            {
                ModuleActionCollection actions = new ModuleActionCollection();
                // One Options action linking to the Options control, shown only to users with edit
                // rights.
                actions.Add(GetNextActionID(), Localization.GetString("Options.Text", this.LocalResourceFile),
                        ModuleActionType.AddContent, "", "settings.gif", EditUrl("Options"), false,
                        SecurityAccessLevel.Edit, true, false);
                return actions;
            }
        }
        #endregion
    }

}

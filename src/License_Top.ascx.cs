/*
 * Renders the license button in the manager's top bar, set once on the first request from the
 * module's authorization state. An expired license takes precedence and gets the red style with
 * the localized "Overdue" tooltip from License.ascx.resx. Trial licenses show the edition text
 * with their own style class, and any other edition keeps the default class.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using NorteNor.Modules.xBlog;
using NorteNor.Modules.License3;

namespace NorteNor.Modules.xBlog
{
    public partial class License_Top : basePortalModule
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                BingDataItem();
            }
        }
        public void BingDataItem()
        {
            string version = ViewResourceText("Version", "version");
            AuthorizationEntity entity = new AuthorizationEntity();
            try
            {
                // A failure while reading Authorization is ignored, and the new
                // AuthorizationEntity created above supplies the edition used below.
                entity = Authorization;
            }
            catch { }
            // Checked before the edition, so an expired license shows the expired label whatever
            // its edition.
            if (IsExpiration)
            {
                hlVersion.Text = string.Format("<i class='fa clip-key-2'></i> | {0}", ViewResourceText("AuthorizationExpired", "Authorization expired"));
                hlVersion.ToolTip = string.Format("{0}", DotNetNuke.Services.Localization.Localization.GetString("Overdue", DotNetNuke.Services.Localization.Localization.GetResourceFile(this, "License.ascx.resx")));
                hlVersion.CssClass = "btn btn-pinterest";
            }
            else if (entity.ModuleEdition == (int)VersionType.Trial)
            {
                // Label and tooltip are the edition's enum text followed by the localized word
                // "version".
                hlVersion.Text = string.Format("<i class='fa clip-key-2'></i> | {0} {1}", EnumHelper.GetEnumTextVal(entity.ModuleEdition, typeof(VersionType)), version);
                hlVersion.ToolTip = string.Format("{0} {1}", EnumHelper.GetEnumTextVal(entity.ModuleEdition, typeof(VersionType)), version);
                hlVersion.CssClass = "btn btn-github";
            }
            else
            {
                hlVersion.Text = string.Format("<i class='fa clip-key-2'></i> | {0} {1}", EnumHelper.GetEnumTextVal(entity.ModuleEdition, typeof(VersionType)), version);
                hlVersion.ToolTip = string.Format("{0} {1}", EnumHelper.GetEnumTextVal(entity.ModuleEdition, typeof(VersionType)), version);
            }
        }
    }
}

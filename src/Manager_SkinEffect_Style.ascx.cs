/*
 * Lets an editor view and replace the Style.css of the current skin effect theme, located from the
 * effect and theme names saved in module settings. The file is loaded into the text area only on
 * the first request. Saving overwrites it and redirects back to this same view, so the stored text
 * is shown again.
 */
using System;
using System.IO;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using DotNetNuke;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Modules;

namespace NorteNor.Modules.xBlog
{
    public class Manager_SkinEffect_Style : basePortalModule
    {
        protected HtmlTextArea txtContent;
        protected Button cmdUpdate;
        protected Button cmdCancel;

        #region Page Load Events
       
        MessageTips mTips = new MessageTips();
        static ModuleController controller = new ModuleController();

        /// <summary>
        /// The file is read only when an effect descriptor with a name exists, but its path comes
        /// from the saved effect and theme names. A missing file makes File.OpenText throw, and
        /// Page_Load passes that exception to ProcessModuleLoadException.
        /// </summary>
        private void BindDataToPage()
        {
            XmlDBEntity item = Setting_SkinEffectDB;
            if (item != null && !string.IsNullOrEmpty(item.Name))
            {
                string csspath = Server.MapPath(string.Format("{0}SkinEffects/{1}/Themes/{2}/Style.css", ModulePath, Settings_SkinEffectName, Settings_SkinEffectThemeName));
                using (StreamReader sr = File.OpenText(csspath))
                {
                    txtContent.Value = sr.ReadToEnd();
                    sr.Close();
                }
            }
        }

        public string ViewTitleSpan(string Content, string ClassName, string ControlName)
        {
            return string.Format("<label  {2}><span {1} >{0}</span></label>", Content,
                !string.IsNullOrEmpty(ClassName) ? string.Format("class=\"{0}\"", ClassName) : "",
                !string.IsNullOrEmpty(ControlName) ? string.Format("for=\"{0}\"", ControlName) : "");
        }

        /// <summary>
        /// Replaces the whole file with the text area contents as UTF-8 with a byte order mark,
        /// creating the file when absent. The theme folder itself must already exist, or the write
        /// throws.
        /// </summary>
        private void SetDataItem()
        {
            string csspath = Server.MapPath(string.Format("{0}SkinEffects/{1}/Themes/{2}/Style.css", ModulePath, Settings_SkinEffectName, Settings_SkinEffectThemeName));
            File.WriteAllText(csspath , txtContent.Value, Encoding.UTF8);
        }

        private void SetThemeSettings()
        {

        }
        #endregion


        #region Event Bind

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                if (!IsPostBack)
                {
                    this.BindDataToPage();
                }
            }
            catch (Exception exc)
            {
                this.ProcessModuleLoadException(exc);
            }
        }

        protected void cmdUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetDataItem();

                this.mTips.LoadMessage("SaveStyleSuccess", EnumTips.Success, this, new String[] { "" });

                // Passing false avoids a ThreadAbortException that the catch block would otherwise
                // report.
                Response.Redirect(xUrl("Effect_Style"), false);
            }
            catch (Exception exc)
            {
                this.ProcessModuleLoadException(exc);
            }
        }

        protected void cmdCancel_Click(object sender, EventArgs e)
        {
            try
            {
                Response.Redirect(xUrl("Effect_Options"), false);
            }
            catch (Exception exc)
            {
                this.ProcessModuleLoadException(exc);
            }
        }
        #endregion

    
    }
}

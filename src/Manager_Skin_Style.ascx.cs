/*
 * Lets an editor view and replace the Style.css kept in the Theme folder of the skin named in
 * module settings. The text area is filled only on the first request. Saving overwrites the file
 * and redirects back to this view, while cancelling returns to Skin_Options.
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
    public class Manager_Skin_Style : basePortalModule
    {
        protected HtmlTextArea txtContent;
        protected Button cmdUpdate;
        protected Button cmdCancel;

        #region Page Load Events
       
        MessageTips mTips = new MessageTips();
        static ModuleController controller = new ModuleController();

        /// <summary>
        /// Reads the file only when a skin descriptor with a name exists, but the path uses the
        /// saved skin name. A missing file makes File.OpenText throw, and the exception reaches
        /// ProcessModuleLoadException through Page_Load.
        /// </summary>
        private void BindDataToPage()
        {
            XmlDBEntity item = Setting_SkinDB;
            if (item != null && !string.IsNullOrEmpty(item.Name))
            {
                string csspath = Server.MapPath(string.Format("{0}Skins/{1}/Theme/Style.css", ModulePath, Settings_SkinName));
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
        /// Overwrites the whole file, or creates it, with the text area contents encoded as UTF-8
        /// with a byte order mark. The Theme folder must already exist, or the write throws.
        /// </summary>
        private void SetDataItem()
        {
            string csspath = Server.MapPath(string.Format("{0}Skins/{1}/Theme/Style.css", ModulePath, Settings_SkinName));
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

                Response.Redirect(xUrl("Skin_Style"), false);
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
                Response.Redirect(xUrl("Skin_Options"), false);
            }
            catch (Exception exc)
            {
                this.ProcessModuleLoadException(exc);
            }
        }
        #endregion

    
    }
}

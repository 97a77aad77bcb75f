using System;

namespace NorteNor.Modules.xBlog
{
    public class Resource_jQueryFileUpload1 : basePortalModule
    {
        public string QueryString
        {
            get
            {
                return String.Format("{0}&ModulePath={1}", WebHelper.GetScriptNameQueryString, System.Web.HttpUtility.UrlEncode(this.ModulePath));
            }
        }
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}

/*
 * Module control whose QueryString combines the page's script query string with the URL-encoded
 * module path for the upload control to use.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NorteNor.Modules.xBlog
{
    public class Resource_DropzoneUpload : basePortalModule
    {
        public string QueryString { get { return string.Format("{0}&ModulePath={1}", WebHelper.GetScriptNameQueryString, HttpUtility.UrlEncode(ModulePath)); } }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {

            }
        }
    }
}

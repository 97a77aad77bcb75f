/*
 * Serves the upload page only to requests whose referrer is present and differs from the page's
 * own URL, sends all other requests to the tab's page, and loads the Resource_DropzoneUpload
 * control into its placeholder.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace NorteNor.Modules.xBlog
{
    public partial class Resource_jQueryFileUpload : BasePage
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!(Request.UrlReferrer != null && !String.IsNullOrEmpty(Request.UrlReferrer.ToString()) && Request.UrlReferrer.ToString() != CurrentUrl))
                    Response.Redirect(DotNetNuke.Common.Globals.NavigateURL(TabId));
                LoadModule("Resource_DropzoneUpload.ascx", ref phDropzoneUpload);
            }
        }
        protected override void Page_Init(object sender, System.EventArgs e)
        {
            base.Page_Init(sender, e);
        }
    }
}

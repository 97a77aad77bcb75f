/*
 * Hosts the author resource control on a standalone page and turns away first requests that arrive
 * without a usable referrer.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Entities.Users;

namespace NorteNor.Modules.xBlog
{
    public class Resource_ArticleAuthors : BasePage
    {
        protected HtmlForm form1;
        protected PlaceHolder phArticleAuthors;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // A first request with no referrer, or whose referrer equals CurrentUrl, is sent
                // to the tab's normal page. The control itself is loaded on every request,
                // postbacks included.
                if (Request.UrlReferrer == null || string.IsNullOrEmpty(Request.UrlReferrer.ToString()) || Request.UrlReferrer.ToString() == CurrentUrl)
                {
                    Response.Redirect(DotNetNuke.Common.Globals.NavigateURL(TabId));
                }
            }

            LoadModule("Resource_ArticleAuthors.ascx", ref phArticleAuthors);
        }

        protected override void Page_Init(object sender, EventArgs e)
        {
            base.Page_Init(sender, e);
        }
    }
}

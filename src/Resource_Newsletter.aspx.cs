/*
 * Hosts the Resource_Newsletter.ascx control in a placeholder on every load. Just before
 * rendering, it shows the message HTML that MessageTips produces and hides the label when there is
 * none.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace NorteNor.Modules.xBlog
{
    public partial class Resource_Newsletter : BasePage
    {
        /// <summary>
        /// page type:list ,edit
        /// </summary>
        public string Display = WebHelper.GetStringParam(HttpContext.Current.Request, "Display", "list", true);

        protected override void Page_Init(object sender, EventArgs e)
        {
            base.Page_Init(sender, e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on postbacks as well as first loads.
            LoadModule("Resource_Newsletter.ascx", ref phPlaceHolder);
        }

        /// <summary>
        /// Before render
        /// </summary>
        protected void Page_PreRender(object sender, EventArgs e)
        {
            MessageTips mTips = new MessageTips();
            lblMessage.Text = mTips.PostHtml(this);
            //not to show empty 
            if (!string.IsNullOrEmpty(lblMessage.Text)) lblMessage.Visible = true; else lblMessage.Visible = false;
        }
    }
}

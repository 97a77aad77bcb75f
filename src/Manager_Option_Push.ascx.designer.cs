namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Option_Push
    {
        protected global::System.Web.UI.WebControls.CheckBox cbPushEnable;
        protected global::System.Web.UI.WebControls.CheckBox cbArticleReviewAuthor;
        protected global::System.Web.UI.WebControls.CheckBox cbArticleReviewAdmin;
        protected global::System.Web.UI.WebControls.DropDownList ddlAlreadyExists;
        protected global::System.Web.UI.WebControls.TextBox txtAppVerify;
        protected global::System.Web.UI.WebControls.TextBox txtQueryString;
        protected global::System.Web.UI.WebControls.HyperLink hlPushUrl;
        protected global::System.Web.UI.WebControls.Button cmdUpdate;
        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}

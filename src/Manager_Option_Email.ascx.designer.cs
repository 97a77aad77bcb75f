namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Option_Email
    {
        protected global::System.Web.UI.WebControls.CheckBox cbSubscribeEmail;
        protected global::System.Web.UI.WebControls.CheckBox cbSubscribeConfirm;
        protected global::System.Web.UI.WebControls.TextBox txtSenderEmail;
        protected global::System.Web.UI.WebControls.TextBox txtSubscriptionSubject;
        protected global::System.Web.UI.WebControls.TextBox txtSubscriptionTemplate;
        protected global::System.Web.UI.WebControls.TextBox txtSubscriptionListSubject;
        protected global::System.Web.UI.WebControls.TextBox txtSubscriptionListTemplate;
        protected global::System.Web.UI.WebControls.TextBox txtSubscriptionListTemplateItems;
        protected global::System.Web.UI.WebControls.Button cmdUpdate;
        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}

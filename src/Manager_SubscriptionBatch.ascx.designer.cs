namespace NorteNor.Modules.xBlog
{
    public partial class Manager_SubscriptionBatch
    {
        protected global::System.Web.UI.WebControls.TextBox txtEamils;
        protected global::System.Web.UI.WebControls.TextBox txtBeginDate;
        protected global::System.Web.UI.WebControls.TextBox txtEndDate;
        protected global::System.Web.UI.WebControls.Button cmdUpdate;
        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}

namespace NorteNor.Modules.xBlog
{
    public partial class License
    {
        protected global::System.Web.UI.WebControls.TextBox txtMachineKey;
        protected global::System.Web.UI.WebControls.Literal lblVersionStatusShow;
        protected global::System.Web.UI.WebControls.Label lblBuyTimeShow;
        protected global::System.Web.UI.WebControls.Label lblExpirationTimeShow;
        protected global::System.Web.UI.WebControls.Label lblVerificationTimeShow;
        protected global::System.Web.UI.WebControls.Label lblReturnMessageShow;
        protected global::System.Web.UI.WebControls.LinkButton lbActive;
        protected global::System.Web.UI.WebControls.LinkButton lkbReturn;
    }
}

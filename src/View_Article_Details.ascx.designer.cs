namespace NorteNor.Modules.xBlog
{
    public partial class View_Article_Details
    {
        protected global::System.Web.UI.WebControls.Panel plLicense;
        protected global::System.Web.UI.WebControls.PlaceHolder phScript;
        protected global::System.Web.UI.WebControls.PlaceHolder phContainer;
        protected global::System.Web.UI.WebControls.Panel pnlTrial;
        protected global::System.Web.UI.WebControls.Literal litTrial;
        protected global::System.Web.UI.WebControls.Label lblMessages;
    }
}

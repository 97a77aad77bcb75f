namespace NorteNor.Modules.xBlog
{
    public partial class Resource_Newsletter
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Body;

        protected global::DotNetNuke.Common.Controls.Form Form;

        protected global::System.Web.UI.WebControls.Label lblMessage;

        protected global::System.Web.UI.WebControls.PlaceHolder phPlaceHolder;
    }
}

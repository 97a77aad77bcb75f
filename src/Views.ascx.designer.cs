namespace NorteNor.Modules.xBlog
{
    public partial class View_Views
    {
        protected global::System.Web.UI.WebControls.Literal liContent;
    }
}

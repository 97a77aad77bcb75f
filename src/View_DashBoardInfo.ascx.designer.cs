namespace NorteNor.Modules.xBlog
{

    public partial class View_DashBoardInfo
    {

        protected global::System.Web.UI.WebControls.Literal liContent;

        protected global::System.Web.UI.WebControls.PlaceHolder PhContent;
    }
}

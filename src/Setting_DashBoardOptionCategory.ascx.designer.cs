namespace NorteNor.Modules.xBlog
{
    public partial class Setting_DashBoardOptionCategory
    {
        protected global::System.Web.UI.WebControls.TextBox txtDisplaySize;
    }
}

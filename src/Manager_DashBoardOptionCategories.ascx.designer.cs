namespace NorteNor.Modules.xBlog
{
    public partial class Manager_DashBoardOptionCategories
    {
        protected System.Web.UI.WebControls.ListBox lboxChooseCategories;
    }
}

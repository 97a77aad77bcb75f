namespace NorteNor.Modules.xBlog
{
    public partial class Manager_DashBoardOptionTag
    {
        protected System.Web.UI.WebControls.TextBox txtDisplaySize;
        protected System.Web.UI.WebControls.RadioButtonList rblSorting;
    }
}

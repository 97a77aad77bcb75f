namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Dashboard_Effects
    {
        protected System.Web.UI.WebControls.GridView gvEffectList;
        protected System.Web.UI.HtmlControls.HtmlGenericControl full_version_title;
    }
}

namespace NorteNor.Modules.xBlog
{
    public partial class Resource_GalleryImage
    {
        protected global::System.Web.UI.WebControls.TextBox txtSearch;

        protected global::System.Web.UI.WebControls.Button btnSearch;

        protected global::System.Web.UI.WebControls.Label lblRecordCount;

        protected global::System.Web.UI.WebControls.GridView gvArticleList;
    }
}

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_ArticleList
    {
        protected System.Web.UI.WebControls.HyperLink hlAllArticle;
        protected System.Web.UI.WebControls.HyperLink hlPublishedArticle;
        protected System.Web.UI.WebControls.HyperLink hlPendingArticle;
        protected System.Web.UI.WebControls.HyperLink hlDraftsArticle;
        protected System.Web.UI.WebControls.HyperLink hlRecycleBinArticle;
        protected System.Web.UI.WebControls.HyperLink hlAllNewsletter;
        protected System.Web.UI.WebControls.HyperLink hlAddNewLink;
        protected System.Web.UI.WebControls.TextBox txtSearch;
        protected System.Web.UI.WebControls.DropDownList ddlStatus;
        protected System.Web.UI.WebControls.Label lblRecordCount;
        protected System.Web.UI.WebControls.GridView gvArticleList;
    }
}

namespace NorteNor.Modules.xBlog
{
    public partial class Manager_CommentList
    {
        protected System.Web.UI.WebControls.HyperLink hlLinkCommentSettings;
        protected System.Web.UI.WebControls.HyperLink hlAllComments;
        protected System.Web.UI.WebControls.HyperLink hlApprovedComment;
        protected System.Web.UI.WebControls.HyperLink hlPendingComment;
        protected System.Web.UI.WebControls.HyperLink hlSpamComment;
        protected System.Web.UI.WebControls.HyperLink hlRecycleBinComment;
        protected System.Web.UI.WebControls.TextBox txtSearch;
        protected System.Web.UI.WebControls.LinkButton btnSearch;
        protected System.Web.UI.WebControls.DropDownList ddlStatus;
        protected System.Web.UI.WebControls.Button btnApply;
        protected System.Web.UI.WebControls.Label lblRecordCount;
        protected System.Web.UI.WebControls.GridView gvCommentList;
    }
}

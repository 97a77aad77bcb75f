namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Option_Comment
    {
        protected global::System.Web.UI.WebControls.RadioButtonList rblEnabledComment;
        protected global::System.Web.UI.WebControls.RadioButtonList rblLoginComment;
        protected global::System.Web.UI.WebControls.RadioButtonList rblCommentNotification;
        protected global::System.Web.UI.WebControls.TextBox txtNumberComments;
        protected global::System.Web.UI.WebControls.DropDownList ddlCommentInitialstate;
        protected global::System.Web.UI.WebControls.RadioButtonList rblCommentService;
        protected global::System.Web.UI.WebControls.TextBox txtDisqusShortname;
        protected global::System.Web.UI.WebControls.Button cmdUpdate;
        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}

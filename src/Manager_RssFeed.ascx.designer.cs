namespace NorteNor.Modules.xBlog
{
    public partial class Manager_RssFeed
    {
        protected global::System.Web.UI.WebControls.HyperLink hlAddNewLink;
        protected global::System.Web.UI.WebControls.CheckBox cbScheduleEnabled;
        protected global::System.Web.UI.WebControls.TextBox txtTimeLapse;
        protected global::System.Web.UI.WebControls.TextBox txtRetryFrequency;
        protected global::System.Web.UI.WebControls.TextBox txtRetainScheduleHistory;
        protected global::System.Web.UI.WebControls.CheckBox cbPublish;
        protected global::System.Web.UI.WebControls.Button cmdUpdate;
        protected global::System.Web.UI.WebControls.Button cmdCancel;
        protected global::System.Web.UI.WebControls.HyperLink hlAddNew;
        protected global::System.Web.UI.WebControls.GridView gvArticleList;
    }
}

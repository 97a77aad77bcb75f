namespace NorteNor.Modules.xBlog
{
    public partial class Manager_RssFeed_Add
    {
        protected global::System.Web.UI.WebControls.TextBox txtTitle;
        protected global::System.Web.UI.WebControls.TextBox txtUrl;
        protected global::System.Web.UI.WebControls.CheckBox cbActivation;
        protected global::NorteNor.Modules.xBlog.WebControls.CustDropDownList ddlCategories;
        protected global::System.Web.UI.WebControls.Button cmdUpdate;
        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}

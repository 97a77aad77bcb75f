namespace NorteNor.Modules.xBlog
{
    public partial class Manager_ArticleDetail_Settings
    {
        protected global::System.Web.UI.WebControls.DropDownList ddlTabModule;

        protected global::System.Web.UI.WebControls.Button cmdUpdate;

        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}

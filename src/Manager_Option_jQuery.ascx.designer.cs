namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Option_jQuery
    {
        protected global::System.Web.UI.WebControls.CheckBox cbjQueryEnable;
        protected global::System.Web.UI.WebControls.CheckBox cbUseHostedjQuery;
        protected global::System.Web.UI.WebControls.TextBox txtHostedjQuery;
        protected global::System.Web.UI.WebControls.TextBox txtHostedjQueryUI;
        protected global::System.Web.UI.WebControls.Button cmdUpdate;
        protected global::System.Web.UI.WebControls.Button cmdCancel;
    }
}

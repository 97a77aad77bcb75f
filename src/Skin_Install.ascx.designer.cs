namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Skin_Install
    {
        protected global::System.Web.UI.WebControls.FileUpload fuThemeFile;

        protected global::System.Web.UI.WebControls.Button cmdUpdate;

        protected global::System.Web.UI.WebControls.Button cmdCancel;

        protected global::System.Web.UI.WebControls.Button cmdExport;
    }
}

namespace NorteNor.Modules.xBlog
{
    public partial class Resource_jQueryFileUpload
    {
        protected global::System.Web.UI.WebControls.PlaceHolder phDropzoneUpload;
    }
}

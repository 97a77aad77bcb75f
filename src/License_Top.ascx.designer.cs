namespace NorteNor.Modules.xBlog
{
    public partial class License_Top
    {
        protected global::System.Web.UI.WebControls.HyperLink hlVersion;
    }
}

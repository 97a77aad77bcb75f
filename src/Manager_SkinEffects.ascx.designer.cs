namespace NorteNor.Modules.xBlog
{
    public partial class Manager_SkinEffects
    {
        protected global::System.Web.UI.WebControls.GridView gvEffectList;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl full_version_title;
    }
}

/*
 * Module control with an empty Page_Load, so this class adds no work of its own.
 */
namespace NorteNor.Modules.xBlog
{
    public partial class Manager_Dashboard : basePortalModule
    {
        #region Page Events

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }

        #endregion
    }
}

/*
 * An iShare service whose Execute performs no work and always reports success.
 */
namespace NorteNor.Modules.xBlog
{
    public class ShareTwitter : iShare
    {
        public bool Execute(basePortalModule Context, NorteNor_xBlog_Articles Article)
        {
            return true;
        }
    }
}

// Stand-in: namespaces that src/ imports but takes no type from. One internal marker each, so that
// the using lines compile.
namespace DataAccessLayer.Context
{
    internal static class NamespaceMarker { }
}

namespace DotNetNuke.Modules.xBlog.Components
{
    internal static class NamespaceMarker { }
}

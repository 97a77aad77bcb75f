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

namespace DotNetNuke.Application { internal static class NamespaceMarker { } }
namespace DotNetNuke.Common.Lists { internal static class NamespaceMarker { } }
namespace DotNetNuke.Entities.Content { internal static class NamespaceMarker { } }
namespace DotNetNuke.Entities.Content.Common { internal static class NamespaceMarker { } }
namespace DotNetNuke.Entities.Content.Taxonomy { internal static class NamespaceMarker { } }
namespace DotNetNuke.Entities.Controllers { internal static class NamespaceMarker { } }
namespace DotNetNuke.Entities.Icons { internal static class NamespaceMarker { } }
namespace DotNetNuke.Entities.Modules.Definitions { internal static class NamespaceMarker { } }
namespace DotNetNuke.Entities.Profile { internal static class NamespaceMarker { } }
namespace DotNetNuke.Entities.Urls { internal static class NamespaceMarker { } }
namespace DotNetNuke.Framework.Providers { internal static class NamespaceMarker { } }
namespace DotNetNuke.Instrumentation { internal static class NamespaceMarker { } }
namespace DotNetNuke.Services.Log.EventLog { internal static class NamespaceMarker { } }
namespace DotNetNuke.Services.Search { internal static class NamespaceMarker { } }
namespace DotNetNuke.Services.Social.Messaging { internal static class NamespaceMarker { } }
namespace DotNetNuke.UI.Skins { internal static class NamespaceMarker { } }
namespace DotNetNuke.UI.Skins.Controls { internal static class NamespaceMarker { } }
namespace DotNetNuke.UI.Utilities { internal static class NamespaceMarker { } }
namespace DotNetNuke.Web { internal static class NamespaceMarker { } }
namespace DotNetNuke.Web.Client { internal static class NamespaceMarker { } }
namespace DotNetNuke.Web.Client.ClientResourceManagement { internal static class NamespaceMarker { } }
namespace DotNetNuke.Web.UI { internal static class NamespaceMarker { } }
namespace DotNetNuke.Web.UI.WebControls { internal static class NamespaceMarker { } }

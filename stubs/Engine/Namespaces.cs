// Stand-in for the Star Dynasties engine: namespaces the front-end imports without naming anything from them here;
// a namespace exists only through a type, hence these empty internal markers.
namespace Telmetra.StarDynasties.Engine.Memory.Pooling { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Utilities { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Utilities.Math { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.UI.Geometry { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.UI.Controls { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.UI.Triggers { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Utils { internal static class NamespaceMarker { } }

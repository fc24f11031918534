// Stand-in for the Star Dynasties engine: framework namespaces (memory, utilities, interface) that the front-end imports
// without naming anything from them; each holds only this marker, so that the imports resolve.
namespace Telmetra.StarDynasties.Engine.Memory.Pooling { internal static class FrameworkNamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Utilities { internal static class FrameworkNamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Utilities.Math { internal static class FrameworkNamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.UI.Geometry { internal static class FrameworkNamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.UI.Controls { internal static class FrameworkNamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.UI.Triggers { internal static class FrameworkNamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Utils { internal static class FrameworkNamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Utilities.Orders { internal static class FrameworkNamespaceMarker { } }

// Stand-in for the Star Dynasties engine: namespaces of the engine that the front-end imports but takes
// nothing from; each holds only this marker, so that the imports resolve.
namespace Telmetra.StarDynasties.Engine.Domain { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Events { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Meta { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Options { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Ownership { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.SaveManagement { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Settings { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Simulation.Character { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Stubs { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Types { internal static class NamespaceMarker { } }
namespace Telmetra.StarDynasties.Engine.Views.StarSystemViews { internal static class NamespaceMarker { } }

// Namespaces named by using directives in this part but holding no types. An empty namespace is
// not visible from another assembly, so they are declared here rather than in the stubs.
namespace Fenlavia.PlayerTools.Services { }
namespace Fenlavia.PlayerTools.Helpers { }
namespace New_ChannelControl { }
namespace EvveRo.Database { }
namespace Interfaces.Tables { }

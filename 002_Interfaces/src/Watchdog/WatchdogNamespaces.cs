// Namespaces the watchdog GUIs and the WatchdogController import but that hold no types of
// this code base; declared here so the using directives resolve.

namespace Watchdog.Audio { }
namespace Watchdog.Video { }
namespace Watchdog.Template { }
namespace Watchdog.MediaList { }
namespace Watchdog.Rendering { }
namespace UnityEngine.Diagnostics { }

// Namespaces named by using directives in this part but holding no types. An empty namespace is
// not visible from another assembly, so they are declared here rather than in the stubs.
namespace Fenlavia.PlayerTools.Services { }
namespace Fenlavia.PlayerTools.Helpers { }
namespace New_ChannelControl { }
namespace EvveRo.Database { }
namespace Interfaces.Tables { }

// Imported by CommandUIRotate and CommandUISelectTextfield.
namespace EventAggregation { }

// Imported by the room-control and videoconference files.
namespace Cradle { }
namespace DradaTor.Managers { }

// Imported by Module3DGroup.
namespace Assets.Scripts.Scene.Model { }

// Imported by Scene.cs with its short usings.
namespace Player_Test.Source.Scenes.Triggers { }
namespace Player_Test.Source.Scenes.Repositories { }
namespace Player_Test.Source.Scenes.Controller { }
namespace Player_Test.Source.Scenes.Commands { }
namespace Player_Test.Source.Scenes.Modules { }
namespace Player_Test.Source.Scenes.Layout { }
namespace Player_Test.Source.Scenes.Messages { }
// Declared one level up, so that inside Scene.cs the imported UnityEngine.Event still wins over it.
namespace Player_Test.Source.Event.Aggregator { }

// Imported by the watchdog GUIs and the WatchdogController.
namespace Watchdog.Audio { }
namespace Watchdog.Video { }
namespace Watchdog.Template { }
namespace Watchdog.MediaList { }
namespace Watchdog.Rendering { }
namespace UnityEngine.Diagnostics { }

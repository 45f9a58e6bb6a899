// Namespaces named by using directives of the room-control and videoconference files but holding
// no types. An empty namespace is not visible from another assembly, so they are declared here.
namespace Cradle { }
namespace DradaTor.Managers { }

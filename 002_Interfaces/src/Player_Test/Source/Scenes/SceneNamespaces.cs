// Namespaces that Scene.cs imports with its short usings; they hold no types of their own.
namespace Player_Test.Source.Scenes.Triggers { }
namespace Player_Test.Source.Scenes.Repositories { }
namespace Player_Test.Source.Scenes.Controller { }
namespace Player_Test.Source.Scenes.Commands { }
namespace Player_Test.Source.Scenes.Modules { }
namespace Player_Test.Source.Scenes.Layout { }
namespace Player_Test.Source.Scenes.Messages { }
// Declared one level up, so that inside Scene.cs the imported UnityEngine.Event still wins over it.
namespace Player_Test.Source.Event.Aggregator { }

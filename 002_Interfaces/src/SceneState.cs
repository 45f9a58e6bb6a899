/// <summary>
/// What a scene answers when it is entered or left; the kind of state is its class.
/// </summary>
public class SceneState
{
  public IScene Scene { get; set; }
}

/// <summary>The scene is loaded and plays.</summary>
public class SceneReadyToPlay : SceneState { }

/// <summary>The scene's conditions are not met; it is skipped.</summary>
public class SceneInvalid : SceneState { }

/// <summary>The scene has playbacks left and plays again.</summary>
public class ScenePlayAgain : SceneState { }

/// <summary>The scene has played to its end.</summary>
public class SceneFinished : SceneState { }

/// <summary>The scene was stopped.</summary>
public class SceneStopped : SceneState { }

/// <summary>The scene was left to go idle.</summary>
public class SceneIdle : SceneState { }

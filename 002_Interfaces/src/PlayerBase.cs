/*
 * Drives a playback player that loads a root scene from a playlist, plays it, and tears it down
 * again. It also serves as the top parent of the scene tree and renders whatever its child scenes
 * paint. Play starts a coroutine that loads the root scene through the scene manager, waits for
 * the loading screen, and then plays it. Stop and error handling unload that scene, and an error
 * can restart playback with a fallback playlist. A static PlayerStatus holds the shared player
 * state, which these methods check before acting and update as they go. Lock flags keep scene
 * updates and scene switches from overlapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Watchdog.Controller.Command;
using Watchdog.Interfaces;


public class PlayerBase : MonoBehaviour , IScene, ILoadingScreenProvider, ISubscriber<OnSceneEnteredMessage>, ISubscriber<OnSceneLeftMessage>, ISubscriber<PlayerErrorMessage>
{
	private StartUpManager _startUpManager;
	
	/// <summary>
	/// Stays null until Load either fetches or creates a loading screen, so OnStartLoading and
	/// OnEndLoading rely on Load having run first.
	/// </summary>
	private ILoadingScreen _loadingScreen = null;

	/// <summary>
	/// Set by SetPlaylist and used as the root scene name by Play and Load.
	/// </summary>
	private string _rootSceneName = string.Empty;

	private bool _paused = false;

	private IScene _playScene = null;

	private IScene _rootScene = null;

	// Rendering
	private GC2dRendererDebug _rendererDebug;
	private GC2dRenderer _renderer;

	private float _loadingStartTime;

	/// <summary>
	/// True between OnStartLoading and OnEndLoading; while it is set, UpdateScenes ignores
	/// requests.
	/// </summary>
	private bool _isLocked;
	/// <summary>
	/// Guards OnUpdateScenes and StartScene so that only one of these coroutines changes scenes at
	/// a time; each clears it when it finishes.
	/// </summary>
	private bool _isCoroutineLocked = false;

	public GameObject CompositorObject;
	public ScreenCompositor Compositor;

	/// <summary>
	/// One display list is reused for every paint; it is cleared before each child scene paints
	/// into it.
	/// </summary>
	private GC2dDisplaylist _displaylist;

	private List<IScene> _activeScenes;

	/// <summary>
	/// Set when Stop begins an unload and cleared at the end of CoUnload, so repeated Stop calls
	/// during an unload do nothing.
	/// </summary>
	private bool _isStopping = false;

	/// <summary>
	/// When false, Stop returns at once and the scene stays loaded.
	/// </summary>
	public bool UnloadScene = true;
		
	// IScene
	
	public bool IsLoaded { get; set; }
	
	public int Level { get; set; }

	public Dictionary<string, string> Rights { get; set; }

	public Dictionary<string, Dictionary<string, string>> UIFlowElements { get; set; }
	
	public string UIFlowType { get; set; }
	
	public string UIFlowDefaultModule { get; set; }

	public bool UIFlowRememberPosition { get; set; }

	public string ModuleInFocus { get; set;}

	public ISceneManager SceneManager { get; set; }

	public IScene Parent { get; set; }

	public IState State { get; set; }

	public string Name 
	{ 
		get
		{
			return name;
		}
	}

	public void Dispose()
	{
	}
	
	public GameObject GameObject
	{
		get { return gameObject; }
	}
	
	public void SetSkipLoadingScreen(bool skip)
	{
		_skipLoadingScreen = skip;
	}
	
	/// <summary>
	/// Must run before Load or Play, because it creates the renderer, scene manager, compositor and
	/// display list those methods use. The debug renderer is only added when the DebugRendering
	/// config flag is set; OnUpdateChild checks the same flag before touching it.
	/// </summary>
	public void Init()
	{
		Level = 0;

		if (ConfigManager.Instance.GetBool("DebugRendering"))
		{
			_rendererDebug = gameObject.AddComponent<GC2dRendererDebug>();
			GC2dRendererDebug.Instance = _rendererDebug;
		}
		_renderer = gameObject.AddComponent<GC2dRendererUnity>();

		SceneManager = new SceneManager(this);
		Parent = null;

		CompositorObject = new GameObject("Compositor");
		Compositor = CompositorObject.AddComponent<ScreenCompositor>();
		Compositor.Init(_renderer);

		_displaylist = new GC2dDisplaylist();
		_activeScenes = new List<IScene>();

		EventAggregator.Instance.Subscribe<PlayerErrorMessage>(this);
	}
	
	public GC2dRenderer GetRenderer()
	{
		return _renderer;
	}

	/// <summary>
	/// When the loading screen is skipped, nothing is shown and no timer starts. Otherwise the
	/// coroutine is started by name so that OnEndLoading can stop it by the same name.
	/// </summary>
	public void OnStartLoading() 
	{
		_isLocked = true;
		if (!_skipLoadingScreen)
		{
			_loadingScreen.Show();
			_loadingStartTime = Time.realtimeSinceStartup;
			StartCoroutine("UpdateLoadingScreen");
		}
	} 
	
	/// <summary>
	/// With skip set, the screen was never shown, so it is only marked finished. If the screen's
	/// minimum time has already passed, it is hidden and the text coroutine stopped. Otherwise
	/// loading is only marked finished, and the screen and coroutine keep running.
	/// </summary>
	public void OnEndLoading() 
	{
		_isLocked = false;
		if (_skipLoadingScreen)
		{
			_loadingScreen.SetLoadingFinished();
		}
		else if (_loadingScreen.LoadingScreenTimerExpired())
		{
			_loadingScreen.Hide();
			StopCoroutine("UpdateLoadingScreen");
		}
		else
		{
			_loadingScreen.SetLoadingFinished();
		}
	} 
	
	public void SetSubScene(IScene scene)
	{
		
	}
	
	/// <summary>
	/// Runs once per frame until OnEndLoading stops it by name.
	/// </summary>
	private IEnumerator UpdateLoadingScreen()
	{
		while (true)
		{
			OnUpdateLoading(null);
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Shows elapsed real time, so a paused timeScale does not stop it. TimeSpan.Seconds wraps at
	/// 60 and D2 only pads, so 3.25 s gives "03:250" and 61.5 s gives "01:500".
	/// </summary>
	private void OnUpdateLoading(IScene scene)
	{
		if (!(_loadingScreen is ILoadingScreenTextProvider))
		{
			return;
		}
		
		ILoadingScreenTextProvider loadingTextProvider = _loadingScreen as ILoadingScreenTextProvider;
		
		float time = Time.realtimeSinceStartup - _loadingStartTime;
		
		TimeSpan timeSpan = TimeSpan.FromSeconds(time);
		string text = string.Format("{0:D2}:{1:D2}", timeSpan.Seconds, timeSpan.Milliseconds); 
		
		loadingTextProvider.UpdateText(text);
	}

	public void SetPlaylist(string playlist)
	{
		ConfigManager.Instance.SetString("rootPlaylist", playlist);

		_rootSceneName = playlist;
	}

	public void SetExternalPath(string externalPath)
	{
		ConfigManager.Instance.SetExternalPath(externalPath);
	}

	private bool _skipLoadingScreen = false;

	/// <summary>
	/// A missing loading screen is built from config, and the screen type falls back to
	/// RotatingImageWithTextScreen when none is configured. The coroutine finishes only after the
	/// root scene reports IsLoaded and, unless skipped, the screen's minimum time has run out. It
	/// then clears the skip flag, so a skip set by UseFallbackProgram applies to one load only. The
	/// sceneName argument is not read; the root comes from _rootSceneName.
	/// </summary>
	public IEnumerator Load(string sceneName)
	{
		_loadingScreen = LoadingScreenManager.Instance.GetLoadingScreen();
		if (_loadingScreen == null)
		{
			string loadingScreenType = ConfigManager.Instance.GetString("LoadingScreenType");
			if (string.IsNullOrEmpty(loadingScreenType))
			{
				loadingScreenType = "RotatingImageWithTextScreen";
			}
			string image = ConfigManager.Instance.GetString("LoadingScreenImage");
			string indicatorImage = ConfigManager.Instance.GetString("LoadingScreenIndicatorImage");
			
			float time = ConfigManager.Instance.GetFloat("LoadingScreenTime");
			float fadeTime = ConfigManager.Instance.GetFloat("LoadingScreenFadeTime");
			
			Vector2 indicatorPosition = ConfigManager.Instance.GetVector2("LoadingScreenIndicatorPosition");
			
			_loadingScreen = LoadingScreenManager.Instance.CreateLoadingScreen(loadingScreenType, image, indicatorImage, time, fadeTime, indicatorPosition);
		}
		
		PreloadManager.Instance.Setup();
	
		_renderer.Init();
		
		VariableDatabase.getInstance.SetValue("_PRESENTATIONMODE", false);
		
		Compositor.ResetScreenLayers();

		_rootScene = SceneManager.CreateScene(_rootSceneName);
		SceneManager.LoadScene(_rootScene);

		while(!_rootScene.IsLoaded) yield return null; 

		if(!_skipLoadingScreen)
			while(!_loadingScreen.LoadingScreenTimerExpired()) yield return null;
		
		_skipLoadingScreen = false;		
		IsLoaded = true;
		
		PerfMeasure.Instance.Dump();
	}

	/// <summary>
	/// Calls made during a load are dropped, not queued.
	/// </summary>
	public void UpdateScenes(IList<string> sceneNames)
	{
		if (_isLocked)
		{
			return;
		}
		
		StartCoroutine(OnUpdateScenes(sceneNames));
	}

	/// <summary>
	/// An active scene is first brought to idle. Only the root scenes matching the given names are
	/// reloaded, and the whole root is played again after the loading screen's minimum time.
	/// </summary>
	private IEnumerator OnUpdateScenes(IList<string> sceneNames)
	{
		if (_isCoroutineLocked)
		{
			yield break;
		}

		_isCoroutineLocked = true;

		if (PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.IDLE)
		{
			yield return StartCoroutine(CoSetIdle());
		}

		PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.LOADING);
		_renderer.Clear();

		List<IScene> updateList = new List<IScene>();
		_rootScene.GetScenesByName(sceneNames, ref updateList);
		
		yield return StartCoroutine(SceneManager.ReloadScenes(updateList));

		while(!_loadingScreen.LoadingScreenTimerExpired()) yield return null;

		SceneManager.PlayScene(_rootScene);

		PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.PLAYING);
		
		_isCoroutineLocked = false;
	}
	
	/// <summary>
	/// Waits for the active scene's transitions to settle before comparing names. If the target is
	/// already active, its flow elements and focus are re-added and nothing else happens. An
	/// unknown name is only logged, after the current flow elements and focus have already been
	/// removed.
	/// </summary>
	public IEnumerator StartScene(string sceneName)
	{
		IScene currentScene = GetActiveScene();
		while(currentScene.IsTransitionOutRunning() || currentScene.IsTransitionInRunning())
			yield return null;

		currentScene = GetActiveScene();

		if (sceneName == currentScene.Name)
		{
			UIFlowManager.getInstance.AddFlowElements(currentScene.UIFlowElements);
			FocusManager.getInstance.SetSceneFocus(currentScene.Name, string.Empty);
			yield break;
		}

		UIFlowManager.getInstance.RemoveFlowElements(currentScene.UIFlowElements);
		FocusManager.getInstance.RemoveFocus(currentScene.ModuleInFocus);

		List<IScene> scenes = new List<IScene>();
		_rootScene.GetScenesByName(new List<string>() {sceneName}, ref scenes);

		IScene scene = scenes.FirstOrDefault();

		if (scene == null)
		{
			Debug.Log("no Scene " + sceneName);
			yield break;
		}

		// Flow elements and focus of the current scene were already removed above, so returning
		// here after a lost lock restores them first.
		if (_isCoroutineLocked)
		{
			UIFlowManager.getInstance.AddFlowElements(currentScene.UIFlowElements);
			FocusManager.getInstance.SetSceneFocus(currentScene.Name, string.Empty);
			yield break;
		}

		_isCoroutineLocked = true;

		IScene parent = scene.Parent;
		IScene subScene = scene;

		// Walks from the target up to the player and points each ancestor at the child on the
		// path. For target C under B under A under the player, B gets C, A gets B, and the loop
		// stops at the player.
		while(parent != this)
		{
			((ISkipController)(parent)).SetSubSceneID(subScene);
			subScene = parent;
			parent = parent.Parent;
		}

		// Scenes in the current scene's chain that are not in the target's chain are force-quit
		// along with the current scene. The lock is released only after none of them still runs a
		// transition out.
		List<IScene> oldList = GetSceneHierarchy(currentScene);
		List<IScene> newList = GetSceneHierarchy(scene);
		List<IScene> scenesToLeave = new List<IScene>();

		scenesToLeave.Add(currentScene);
		((ISkipController)currentScene).SetForceQuit();
		
		for (int i=0; i<oldList.Count;i++)
		{
			if (!newList.Contains(oldList[i]))
			{
				scenesToLeave.Add(oldList[i]);
				((ISkipController)oldList[i]).SetForceQuit();
			}
		}

		currentScene.RequestEnd(true);

		while (scenesToLeave.FirstOrDefault(x => x.IsTransitionOutRunning()) != null)
		{
			yield return null;
		}

		_isCoroutineLocked = false;
	}
	
	/// <summary>
	/// Collects the scene's chain of current sub-scenes downward, followed by its parents upward to
	/// the top, leaving out the scene itself. Because Init sets the player's Parent to null, the
	/// upward walk ends after the player.
	/// </summary>
	private List<IScene> GetSceneHierarchy(IScene scene)
	{
		List<IScene> scenes = new List<IScene>();
		
		for (IScene iscene = scene.GetCurrentSubScene(); iscene != null; iscene = iscene.GetCurrentSubScene())
		{
			scenes.Add(iscene);
		}

		for (IScene iscene = scene.Parent; iscene != null; iscene = iscene.Parent)
		{
			scenes.Add(iscene);
		}

		return scenes;
	}
	
	/// <summary>
	/// Also undoes a pause by resetting timeScale. Calls made while already PLAYING are ignored.
	/// </summary>
	public void Play()
	{
		if (PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.PLAYING)
		{
			Time.timeScale = 1.0f;
			_paused = false;
			StartCoroutine(LoadAndPlay(_rootSceneName));
		}
	}

	/// <summary>
	/// Load runs as its own coroutine, and this one polls IsLoaded, which Load sets last. A root
	/// scene whose GameObject has gone by then is unloaded instead of played.
	/// </summary>
	private IEnumerator LoadAndPlay(string sceneName)
	{
		PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.LOADING);

		StartCoroutine(Load(sceneName));
		
		while (!IsLoaded)
		{
			yield return null;
		}

		// A Play while this one was loading (the fallback) waited for the same IsLoaded; only the
		// first to get here plays the scene.
		if (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.PLAYING)
		{
			yield break;
		}

		_rootScene.SetSubScene(null);

		if (_rootScene.GameObject != null)
		{
			SceneManager.PlayScene(_rootScene);
			PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.PLAYING);
		}
		else
		{
			StartCoroutine(CoUnload());
		}
	}
	
	public void Pause()
	{
		OnPause();
	}
	
	public void Resume()
	{
		OnResume();
	}
	
	public void Skip()
	{
		IScene scene = _rootScene.GetActiveScene();
		scene.OnSkip();
	}
	
	/// <summary>
	/// While LOADING, nothing happens. From PLAYING or PAUSED, tweens and the root scene are
	/// stopped and unloaded, and CoUnload sets STOPPED later. Any other state is set to STOPPED
	/// directly.
	/// </summary>
	public void Stop()
	{
		if (_isStopping)
		{
			return;
		}

		if (!UnloadScene)
		{
			return;
		}

		if (PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.PLAYING || PlayerStatus.GetPlayerState() == PlayerStatus.PlayerState.PAUSED)
		{
			iTween.Stop();
			SceneManager.StopScene(_rootScene);
			StartCoroutine(CoUnload());
			_isStopping = true;
		}
		else if (PlayerStatus.GetPlayerState() != PlayerStatus.PlayerState.LOADING)
		{
			PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.STOPPED);
		}
	}

	/// <summary>
	/// Waits until the end of the frame before clearing the renderer and destroying the root scene.
	/// Preloaded data is then released by polling IsUnloaded. Only after that are IsLoaded, the
	/// state and the stop/interrupt commands reset, so a new Play sees a fully unloaded player.
	/// </summary>
	private IEnumerator CoUnload()
	{
		yield return new WaitForEndOfFrame();

		_renderer.Clear();
		
		Destroy(_rootScene.GameObject);
		_rootScene = null;
		
		PreloadManager.Instance.UnloadData();
		while (!PreloadManager.Instance.IsUnloaded())
		{
			yield return null;
		}

		PreloadManager.Instance.CleanUp();

		IsLoaded = false;

		PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.STOPPED);
		
		CommandStopPlayer.Instance.ResetCommand();
		CommandInterruptPlayer.Instance.ResetCommand();

		_isStopping = false;
	}
	
	public void SetIdle()
	{
		StartCoroutine(CoSetIdle());
	}
	
	/// <summary>
	/// Requests idle only once the active scene has no transition running, then waits for its
	/// transition out before setting IDLE.
	/// </summary>
	private IEnumerator CoSetIdle()
	{
		IScene scene = _rootScene.GetActiveScene();
		while (scene.IsTransitionInRunning() || scene.IsTransitionOutRunning())
		{
			yield return null;
		}
		
		scene.OnSkip().AndGoIdle();

		while (scene.IsTransitionOutRunning())
		{
			yield return null;
		}

		PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.IDLE);
	}

	#region unimplemented IScene methods
	
	public void GetScenesByName(IList<string> sceneNames, ref List<IScene> updateList)
	{

	}

	public IScene GetChildSceneByName(string sceneName)
	{
		return null;
	}

	public List<IScene> ClearChildScenes()
	{
		return new List<IScene>();
	} 
	
	public SceneState OnEnter() 
	{
		return null;
	} 
	
	public void OnUpdate() 
	{ 

	} 
	
	public SceneState OnLeave() 
	{
		return null;
	} 
	
	/// <summary>
	/// Setting timeScale to 0 freezes scaled time for the whole application, and _paused stops
	/// OnUpdateChild from painting.
	/// </summary>
	public void OnPause() 
	{ 
		Time.timeScale = 0.0f;
		_rootScene.OnPause();
		_paused = true;
		PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.PAUSED);
	} 
	
	public void OnResume() 
	{ 
		Time.timeScale = 1.0f;
		_rootScene.OnResume();
		_paused = false;
		PlayerStatus.SetPlayerStatus(PlayerStatus.PlayerState.PLAYING);
	} 
	
	public void OnPaint(GC2dDisplaylist displaylist) 
	{
	} 
	
	public void RequestEnd(bool fadingOut) 
	{
	
	}

	public bool IsRunning()
	{
		return false;
	}
	
	public void TransitionComplete(ISceneTransition transition) 
	{
	} 
	
	public void OnEnterChild(SceneState state) 
	{
	} 
	
	/// <summary>
	/// Paints the child into the shared display list and renders it each update. This is skipped
	/// while paused or when HighPerformance.active is set.
	/// </summary>
	public void OnUpdateChild(IScene scene) 
	{ 
		if (_paused)
		{
			return;
		}

		if (!HighPerformance.active)
		{
			_displaylist.Clear();

			if (ConfigManager.Instance.GetBool("DebugRendering"))
			{
				GC2dRendererDebug.Instance.ClearDebugObjects();
			}

			scene.OnPaint(_displaylist);
			_renderer.RenderDisplaylist(_displaylist);
		}
	}

	/// <summary>
	/// Same as OnUpdateChild, but ignores pause and HighPerformance, so it always repaints.
	/// </summary>
	public void OnForceUpdateChild(IScene scene)
	{
		_displaylist.Clear();
		scene.OnPaint(_displaylist);
		_renderer.RenderDisplaylist(_displaylist);
	}
	
	public void OnLeaveChild(SceneState state) 
	{
		// Play-again restarts the given scene and stops here; idle also stops here.
		if (state is ScenePlayAgain)
		{
			_rootScene.SetSubScene(null);
			SceneManager.PlayScene(state.Scene);
			return;
		}

		if (state is SceneIdle)
		{
			return;
		}

		// Any other leave ends playback: a pending stop command is handed up the hierarchy via
		// SendMessageUpwards, and outside editor mode the player stops.
		if (CommandStopPlayer.Instance.GetIsActive())
			SendMessageUpwards("CheckStoppingCmd", this);

		if (!StartUpManager.EditorMode)
		{
			Stop();
		}
	}
	
	public void OnEndChild(IScene scene) 
	{ 
		scene.OnEnd();
	} 
	
	public bool IsTransitionOutRunning() 
	{
		return false;
	} 
	
	public bool IsTransitionInRunning() 
	{
		return false;
	}
	
	public ISceneTransition GetTransitionIn() 
	{
		return null;
	}
	
	public ISceneTransition GetTransitionOut() 
	{ 
		return null;
	} 
	
	public ISkipController OnSkip() 
	{
		return null;
	}
	
	public void OnEnd() 
	{
	} 
	
	public void OnAddChild(IScene scene) 
	{ 
		scene.GameObject.transform.parent = gameObject.transform;
	}
	
	public  IScene GetActiveScene() 
	{ 
		if (_rootScene == null)
		{
			return null;
		}

		return _rootScene.GetActiveScene();
	}

	public IScene GetCurrentSubScene()
	{
		return null;
	}

	#endregion

	/// <summary>
	/// _activeScenes mirrors entered and left scenes. Init subscribes only to PlayerErrorMessage,
	/// so these handlers fire only if a subscription happens elsewhere.
	/// </summary>
	public void HandleMessage(OnSceneEnteredMessage messsage)
	{
		_activeScenes.Add(messsage.Scene);
	}
	
	public void HandleMessage(OnSceneLeftMessage messsage)
	{
		_activeScenes.Remove(messsage.Scene);
	}

	public void HandleMessage(PlayerErrorMessage message)
	{
		UseFallbackProgram();
	}

	/// <summary>
	/// If either fallback config value is empty, the error is reported and playback is left as is.
	/// Otherwise the error is reported, the path and playlist are switched, and a one-time skip of
	/// the loading screen is set before Play, which does nothing while the state is PLAYING.
	/// </summary>
	public void UseFallbackProgram()
	{
		string fallbackPath = ConfigManager.Instance.GetString("fallbackPath");
		string fallbackPlaylist = ConfigManager.Instance.GetString("fallbackPlaylist");

		if (string.IsNullOrEmpty(fallbackPath) || string.IsNullOrEmpty(fallbackPlaylist))
		{
			string errorString = "Loading program failed! No fallback program specified in Assets/StreamingAssets/config.xml!";
			PlayerErrorMessage error = new PlayerErrorMessage(PlayerErrorMessage.ErrorType.SceneError, errorString, null);
			NetworkInterface errorNetwork = GetComponent<Watchdog.Interfaces.NetworkInterface>();
			if (errorNetwork != null)
				errorNetwork.SendErrorMessage(error);
			Debug.LogError(errorString);
			return;
		}

		string message = "Loading program failed! Starting fallback program!";
		PlayerErrorMessage errorMessage = new PlayerErrorMessage(PlayerErrorMessage.ErrorType.SceneError, message, null);
		NetworkInterface network = GetComponent<NetworkInterface>();
		if (network != null)
			network.SendErrorMessage(errorMessage);
		Debug.LogError(message);
		SetExternalPath(fallbackPath);
		SetPlaylist(fallbackPlaylist);
		SetSkipLoadingScreen(true);
		Play();
	}

	public void CheckGlobalCommands()
	{
		_rootScene.CheckGlobalCommands();
	}

	public void UnloadAll()
	{
	}

	#region unimplemented PlayerBase methods
		
	public void AddModule(GameObject module)
	{
	}
	
	public GameObject GetModule(string moduleName)
	{
		return null;
	}
	
	public List<GameObject> GetAllModules()
	{
		return null;
	}
	
	public void RemoveModule(GameObject module)
	{
	
	}
	
	public Command GetCommand(string commandName)
	{
		return null;
	}
	
	public T[] GetCommandsOfType<T>() where T: Command
	{
		return null;
	}
	
	public Dictionary<string, Command> GetCommandsDictionary()
	{
		return null;
	}

	public List<ISequenceTrigger> GetCommandTriggerList()
	{
		return null;
	}

	public List<PeriodicTrigger> GetAllPeriodicTriggers()
	{
		return null;
	} 
	
	public void AddSequenceTrigger(ISequenceTrigger trigger)
	{
	}
	
	public void RemoveSequenceTrigger(ISequenceTrigger trigger)
	{
	}
	
	public void AddCommand(string commandName, Command command)
	{
	}
	
	public void RemoveCommand(string commandName)
	{
	}

	#endregion

	/// <summary>
	/// Returns 0 before the first load and after an unload, because _rootScene is null then.
	/// </summary>
	public float GetTimePassed()
	{
		if (_rootScene == null)
		{
			return 0.0f;
		}
		return _rootScene.GetTimePassed();
	}


	//Expose RootScene
	public IScene GetRootScene()
	{
		return _rootScene;
	}
	
	public bool IsActive()
	{
		return true;
	}

	/// <summary>
	/// Only a return from pause (pauseState false) clears the OpeningLink flag.
	/// </summary>
	public void OnApplicationPause(bool pauseState)
	{
		if (!pauseState)
		{
			Smaato.getInstance.OpeningLink = false;
		}
	}

	public void OnScreenSizeChanged()
	{
		_rootScene.OnScreenSizeChanged();
	}

	public void UpdateValidCondition()
	{

	}
}

/// <summary>
/// Holds one process-wide player state shared by every PlayerBase; it starts as NONE, the enum's
/// zero value.
/// </summary>
public static class PlayerStatus
{
	public enum PlayerState
	{
		NONE = 0,
		LOADING = 1,
		PLAYING = 2,
		STOPPED = 3,
		PAUSED = 4,
		IDLE = 5,
		PENDING = 6,
		ERROR = 7
	}

	private static PlayerState _playerState;

	/// <summary>
	/// Publishes a change message carrying the old and new state only when the state actually
	/// changes. Setting PLAYING twice therefore publishes once, while the value is still stored
	/// every time.
	/// </summary>
	public static void SetPlayerStatus(PlayerState status)
	{
		if (status != _playerState)
		{
			PlayerStatusChangedMessage statusMessage = new PlayerStatusChangedMessage(_playerState, status);
			statusMessage.Publish();
		}
		_playerState = status;
	}

	public static PlayerState GetPlayerState()
	{
		return _playerState;
	}
}

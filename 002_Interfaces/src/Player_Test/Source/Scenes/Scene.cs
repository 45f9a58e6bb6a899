/*
 * Runs one node of a tree of playable scenes: it owns module GameObjects, named commands and
 * sequence triggers, and it plays child scenes in order. Init copies the content out of a scene
 * repository, so it must run before OnEnter, OnUpdate or OnPaint, because those read the module,
 * command and trigger lists that Init fills. A scene manager calls OnEnter, then OnUpdate and
 * OnPaint every frame, then OnLeave. OnEnter and OnLeave return SceneState objects, and the
 * manager reports children's states back through OnEnterChild and OnLeaveChild, where the next
 * child is chosen. Event aggregator messages are filtered by scene name or by the active flag,
 * then passed to the triggers of the matching type.
 */
namespace Player_Test.Source.Scenes {
	using System;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;
	using Triggers;
	using Repositories;
	using Controller;
	using Commands;
	using Modules;
	using Layout;
	using Messages;

	using Player_Test.Source;

	using Paroxe.PdfRenderer;

	using UnityEngine;
	using CielaSpike;

	using Assets.Source.Repositories;

	using Watchdog.Controller.Command;
	using Event.Aggregator;

	public class Scene: IScene, ISceneConditionsProvider, ISceneLoadable, ISceneElementsProvider, IRepositoryPovider, ISkipController, ISceneDebugInfoProvider,
		ISubscriber<ModuleTriggerMessage>, ISubscriber<CommandEndMessage>, ISubscriber<OnErrorTriggerMessage>, ISubscriber<UITriggerMessage>,
		ISubscriber<CommunicationEventMessage>, ISubscriber<PlayerCommunicationMessage>, ISubscriber<OnReloadedModuleMessage>, ISubscriber<KeyboardEventMessage>,
		ISubscriber<VariableChangedMessage>, ISubscriber<UIFlowMessage>, ISubscriber<MouseEventMessage>, ISubscriber<VirtualKeyboardMessage>, ISubscriber<CommandStartMessage>, IDisposable, ISubscriber {
		/// <summary>
		/// Both transitions start as SceneNoTransition and are replaced in Init; TransitionComplete
		/// tells them apart by reference.
		/// </summary>
		private ISceneTransition _transitionIn;
		private ISceneTransition _transitionOut;
		/// <summary>
		/// Seconds added from Time.deltaTime while the scene is active; keyframe triggers compare
		/// against it, and it is reset to 0 on enter, leave, unload and end.
		/// </summary>
		private float _timePassed;
		/// <summary>
		/// Index into _subScenes of the child that plays now or next; GetCurrentSubScene indexes
		/// with it unchecked, so it must stay in range while there are children.
		/// </summary>
		private int _subSceneIndex;
		/// <summary>
		/// Set by SetSubSceneID and used once, by the next OnEnter or OnLeaveChild, which then
		/// clears _treeManipulated; it is -1 when the scene was not a direct child.
		/// </summary>
		private int _requestedSubSceneIndex;
		private bool _active;
		private bool _isStopped;
		private bool _isIdle;
		/// <summary>
		/// Once set, keyframe checks stop; _isEnded follows when the out transition completes, or
		/// at once when no fade is run.
		/// </summary>
		private bool _requestEnd;
		private bool _isEnded;
		/// <summary>
		/// When set, the next child that finishes or is invalid ends this scene instead of
		/// advancing to another child.
		/// </summary>
		private bool _forceEnd;
		private bool _treeManipulated;
		private readonly string _sceneName;
		private readonly GameObject _gameObject;
		private ISceneManager _sceneManager;
		private List<GameObject> _modules;
		private readonly List<IScene> _subScenes;
		/// <summary>
		/// Keyed by command name; ReplaceCommand relies on the key matching Command.CommandName.
		/// </summary>
		private Dictionary<string, Command> _commands;
		private List<ISequenceTrigger> _commandTriggers;
		/// <summary>
		/// Type-filtered copies of _commandTriggers built in Init, so per-frame and frequent
		/// handlers skip the OfType filtering.
		/// </summary>
		private List<PeriodicTrigger> _periodicTriggers;
		private List<CommandEnd> _commandEndTriggers;
		private List<OnVariableChange> _variableChangeTrigger;
		private List<Keyframe> _keyFrameTrigger;
		/// <summary>
		/// Keyed by module GameObject name: the first OnEnter stores the module's state and every
		/// later OnEnter restores it, until Unload or OnEnd clears the map.
		/// </summary>
		private readonly Dictionary<string, IMemento> _mementos = new Dictionary<string, IMemento>();
		private readonly LayoutEngine _layoutEngine;
		/// <summary>
		/// Child chosen by SetSubScene for OnEnter to play instead of the first valid child;
		/// calling SetSubScene with no argument clears it.
		/// </summary>
		private IScene _sceneToPlay;
		/// <summary>
		/// Cached result of the condition check, refreshed by OnEnter and UpdateValidCondition;
		/// IsRunning reports false while it is false.
		/// </summary>
		private bool _isValid;

		/// <summary>
		/// Creates the scene's own GameObject with the scene's name, so child scenes and
		/// CommandInvalid components can be attached to it. Playback 1 means a single pass; module,
		/// command and trigger lists stay null until Init.
		/// </summary>
		public Scene(string sceneName) {
			_sceneManager = new SceneManager(this);
			_layoutEngine = new LayoutEngine();
			_sceneName = sceneName;
			_gameObject = new GameObject(sceneName);
			PlayCounter = 0;
			Playback = 1;
			Conditions = new List<ICondition>();
			_transitionIn = new SceneNoTransition(this, false);
			_transitionOut = new SceneNoTransition(this, true);
			_subScenes = new List<IScene>();
			IsLoaded = false;
			_isValid = true;
			_forceEnd = false;
			_treeManipulated = false;
		}

		#region Additions
		public ISceneTransition TransitionIn{
			get{
				return _transitionIn;
			}
		}
		public ISceneTransition TransitionOut{
			get{
				return _transitionOut;
			}
		}
		public List<ICondition> Conditions {get; set;}
		public bool IsLoaded {get; set;}
		public int Playback {get; set;}
		public int PlayCounter {get; set;}
		public int Level {get; set;}
		public Dictionary<string, string> Rights { get; set; }
		public Dictionary<string, Dictionary< string,string>> UIFlowElements { get; set; }
		public string UIFlowType { get; set; }
		public string UIFlowDefaultModule { get; set; }
		public bool UIFlowRememberPosition { get; set; }
		public string ModuleInFocus { get; set; }
		public string LastMemory { get; set; }
		#endregion

		#region IScene implementation

		public IEnumerable<IDebugInfo> CreateDebugInfos() {
			return new List<IDebugInfo>{
				new SceneGlobalInfo(Name, Level),
				new ScenePassedTimeInfo(_timePassed)
			};
		}

		public ISceneManager SceneManager{
			get{
				return _sceneManager;
			}
			set {
				_sceneManager = value;
			}
		}

		public IScene Parent { get; set; }

		public List<GameObject> Modules{
			get{
				return _modules;
			}
		}

		public Dictionary<string,Command> Commands{
			get{
				return _commands;
			}
		}

		public string Name{
			get{
				return _sceneName;
			}
		}

		public GameObject GameObject{
			get {
				return _gameObject;
			}
		}

		
		public void Dispose(){
			_transitionIn = null;
			_transitionOut = null;
			_subScenes.Clear ();
		}

		~Scene(){
			_transitionIn = null;
			_transitionOut = null;
			_subScenes.Clear ();
		}
		#region Scene Manipulation
		/// <summary>
		/// Follows the current child at each level down to a scene with no children. For example, a
		/// root whose current child (index 1) has no children returns that child.
		/// </summary>
		public IScene GetActiveScene() {
			if (!_subScenes.Any ()) {
				return this;
			}
			IScene subscene = GetCurrentSubScene();
			return subscene.GetActiveScene ();
		}

		/// <summary>
		/// Walks the whole subtree depth first and adds each scene before its children. A name such
		/// as "*Intro" matches any scene whose name ends with "Intro", for example "MainIntro". The
		/// break stops several wildcards from adding the same scene twice, but an exact match and a
		/// wildcard match each add it.
		/// </summary>
		public void GetScenesByName(IList<string> sceneNames, ref List<IScene> updateList) {
			if (sceneNames.Contains (Name)) {
				updateList.Add (this);
			}
			// adds all scenes to result whose name ends with one of the sceneNames ignoring sceneName '*'
			foreach (string sceneName in sceneNames) {
				if (sceneName.StartsWith("*") && Name.EndsWith(sceneName.Substring (1))) {
					updateList.Add (this);
					break;
				}
			}
			foreach (IScene subScene in _subScenes) {
				subScene.GetScenesByName (sceneNames, ref updateList);
			}
		
		}

		/// <summary>
		/// Searches direct children only and returns null when none has that exact name.
		/// </summary>
		public IScene GetChildSceneByName(String sceneName) {
			return _subScenes.Find(x => x.Name == sceneName);
		}

		/// <summary>
		/// Returns a copy, so the caller keeps the children after the internal list is emptied.
		/// </summary>
		public List<IScene> ClearChildScenes() {
			var childScenes = _subScenes.ToList ();
			_subScenes.Clear ();
			return childScenes;
		}
		#endregion

		/// <summary>
		/// The cast throws InvalidCastException for any repository that is not an ISceneRepository.
		/// </summary>
		public void Init(IRepository repository)
		{
			var sceneRepository = (ISceneRepository)repository;
			Playback = sceneRepository.Playback;
			Conditions = sceneRepository.Conditions;
			_transitionIn = sceneRepository.TransitionIn;
			_transitionOut = sceneRepository.TransitionOut;
			Level =  sceneRepository.Level;
			_modules = sceneRepository.Modules;
			_commands = sceneRepository.Commands;
			_commandTriggers = sceneRepository.CommandTriggers;

			// store the special Triggers for performance reasons
			_periodicTriggers = _commandTriggers.OfType<PeriodicTrigger> ().ToList ();
			_commandEndTriggers = _commandTriggers.OfType<CommandEnd> ().ToList();
			_variableChangeTrigger = _commandTriggers.OfType<OnVariableChange> ().ToList();
			_keyFrameTrigger = _commandTriggers.OfType<Keyframe> ().ToList();
			FocusManager.getInstance.InitScene(this);
		}

		/// <summary>
		/// Triggers are reset before the lists are cleared so that their state does not carry over.
		/// Modules are deactivated and then destroyed, and the mementos are dropped so that the
		/// next load captures fresh state.
		/// </summary>
		public void Unload()
		{
			IsLoaded = false;
			_modules.ForEach(x => x.SetActive(false));
			_isStopped = true;
			_timePassed = 0;
			_subSceneIndex = 0;
			_active = false;
			_commandTriggers.ForEach(x => x.Reset());
			_mementos.Clear();
			_modules.ForEach(Component.Destroy);
			_modules.Clear();
			_commands.Clear();
			_commandTriggers.Clear();
		}
		/// <summary>
		/// Children are unloaded before Dispose empties the child list; in the other order they
		/// would never be reached.
		/// </summary>
		public void UnloadAll() {
			Unload ();
			_subScenes.ForEach(x => x.UnloadAll());
			Dispose ();
		}

		/// <summary>
		/// Ends the children first, then clears this scene's state the same way as Unload, except
		/// that module objects are only deactivated, not destroyed, and the child list is emptied
		/// too.
		/// </summary>
		public void OnEnd() {
			_subScenes.ForEach(x => x.OnEnd());
			_modules.ForEach(x => x.SetActive(false));
			IsLoaded = false;
			_isStopped = true;
			_timePassed = 0;
			_subSceneIndex = 0;
			_active = false;
			_commandTriggers.ForEach(x => x.Reset());
			_mementos.Clear();
			_modules.Clear();
			_commands.Clear();
			_commandTriggers.Clear();
			_subScenes.Clear ();
		}

		/// <summary>
		/// All conditions must hold; an empty condition list counts as valid.
		/// </summary>
		public bool IsValid () {
			bool isValid = true;
			foreach (var condition in Conditions) {
				if (!condition.IsValid()) {
					isValid = false;
					break;
				}
			}
			return isValid;
		}

		#region Scene States
		public SceneState OnEnter()
		{
			// An invalid scene returns SceneInvalid without activating modules or touching any
			// other state.
			_isValid = IsValid ();
			if (!_isValid) {
				return new SceneInvalid() { Scene = this };
			}
			_timePassed = 0;
			_subSceneIndex = 0;
			// An index requested through SetSubSceneID replaces the default start at child 0,
			// once.
			if (_treeManipulated) {
				_subSceneIndex = _requestedSubSceneIndex;
				_treeManipulated = false;
			}
			_isStopped = false;
			_isIdle = false;
			_isEnded = false;
			_forceEnd = false;
			_requestEnd = false;
			_active = true;
			_modules.ForEach(x => x.SetActive(true));
			
			// Only modules that report GetsReset take part: their first entry saves a snapshot,
			// and each later entry rolls the module back to it.
			foreach (GameObject moduleObject in _modules) {
				Module module = moduleObject.GetComponent<Module>();
				if (module.GetsReset()) {
					if (!_mementos.ContainsKey(moduleObject.name)) {
						IMemento memento = module.GetState();
						_mementos[moduleObject.name] = memento;
					} else {
						IMemento memento = _mementos[moduleObject.name];
						module.SetState(memento);
					}
				}
			}

			// The layout is built before commands and triggers are reset, so modules have
			// positions before anything runs.
			OnInitialLayout();
			foreach (var command in _commands.Select (pair => pair.Value)) {
				command.OnReset();
			}
			_commandTriggers.ForEach(x => x.Reset());
			_transitionIn.Start();
			EventAggregator.Instance.Publish(new OnSceneEnteredMessage(this));

			// Scans at most Count children, starting at _subSceneIndex and wrapping to 0,
			// refreshing the validity of each invalid one it passes. For example, with 3 children
			// where child 0 is invalid and child 1 is valid, child 1 is played and _subSceneIndex
			// ends at 1. If none is valid, nothing is played.
			if (_sceneToPlay == null) {
				if (_subScenes.Any ()) {
					IScene nextScene = null;
					for (int i = 0; i < _subScenes.Count; i++) {
						nextScene = _subScenes[_subSceneIndex];	
						if (((ISceneConditionsProvider)nextScene).IsValid()) {
							break;
						}
						nextScene.UpdateValidCondition();
						_subSceneIndex++;
						if (_subSceneIndex >= _subScenes.Count) {
							_subSceneIndex = 0;
						}
						// Cleared so that a full round with no valid child leaves nextScene null.
						nextScene = null;
					}
					if (nextScene != null) {
						_sceneManager.PlayScene(nextScene);
					}
				}
			} else {
				// A direct child is played as is. Otherwise a child group or child scene that
				// contains the target gets it through SetSubScene and is played, so it picks the
				// target in its own OnEnter. SingleOrDefault throws InvalidOperationException when
				// more than one child contains the target.
				int index = _subScenes.FindIndex(x => x == _sceneToPlay);
				if (index != -1) {
					_sceneManager.PlayScene(_subScenes[index]);
				} else {
					// search in all subscenegroups
					List<SceneGroup> sceneGroupList = _subScenes.OfType<SceneGroup>().ToList();
					SceneGroup sceneGroup = sceneGroupList.SingleOrDefault(x => x.HasScene(_sceneToPlay));
					if (sceneGroup != null) {
						sceneGroup.SetSubScene(_sceneToPlay);
						_sceneManager.PlayScene(sceneGroup);
					}
					// search in all subscenes
					List<Scene> sceneList = _subScenes.OfType<Scene>().ToList();
					Scene scene = sceneList.SingleOrDefault(x => x.HasScene(_sceneToPlay));
					if (scene != null) {
						scene.SetSubScene(_sceneToPlay);
						_sceneManager.PlayScene(scene);
					}
				}
			}

			if (CommandInterruptPlayer.Instance.GetIsActive ()) {
				GameObject.SendMessageUpwards ("CheckInterruptCommand", this);
			}
			// add rights
			foreach(KeyValuePair<string, string> pair in this.Rights) {
				RightsManager.getInstance.AddRight(pair.Key, pair.Value, this.Level);
			}
			// add UIFlow
			UIFlowManager.getInstance.AddFlowElements(this.UIFlowElements);
			FocusManager.getInstance.SetSceneFocus (this.Name, string.Empty);

			return new SceneReadyToPlay() { Scene = this };
		}

		/// <summary>
		/// Takes effect on the next OnEnter.
		/// </summary>
		public void SetSubScene(IScene scene = null) {
			_sceneToPlay = scene;
		}

		/// <summary>
		/// Checks direct children only, by reference.
		/// </summary>
		public bool HasScene(IScene scene) {
			int index = _subScenes.FindIndex (x => x == scene);
			if (index != -1) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Time keeps advancing after an end request, but keyframes stop firing. At 60 frames per
		/// second each call adds about 0.0167 seconds. The null check guards calls made before
		/// Init, which fills the keyframe cache at the same time.
		/// </summary>
		public void OnUpdate()
		{
			if (!_active) {
				return;
			}
			_timePassed += Time.deltaTime;
			if (_requestEnd) {
				return;
			}
			if (_commandTriggers != null) {
				for (int i = 0; i < _keyFrameTrigger.Count; i++) {
					_keyFrameTrigger[i].CheckTrigger(_timePassed);
				}
			}
		}

		/// <summary>
		/// Rights, UI flow and focus are released and commands told to leave before modules are
		/// deactivated. The returned state is chosen in this order: stopped, idle, play again,
		/// finished. With Playback 3, the first two leaves return ScenePlayAgain with PlayCounter 1
		/// and then 2, and the third returns SceneFinished and resets the counter to 0. With
		/// Playback 1 or -1, the first leave finishes.
		/// </summary>
		public SceneState OnLeave()
		{
			// remove rights
			foreach(KeyValuePair<string, string> pair in this.Rights) {
				RightsManager.getInstance.RemoveRight(pair.Key, this.Level);
			}
			// remove UIFlow
			UIFlowManager.getInstance.RemoveFlowElements(this.UIFlowElements);
			FocusManager.getInstance.SaveSceneObjectFocus(this, string.Empty);

			EventAggregator.Instance.Publish(new OnSceneLeftMessage(this));

			_timePassed = 0;
			_subSceneIndex = 0;
			foreach (var command in _commands.Select (pair => pair.Value)) {
				command.Leave ();
			}
			_modules.ForEach(x => x.SetActive(false));
			foreach (GameObject modObj in _modules) {
				Module module = modObj.GetComponent<Module>();
				if (module.HasFocus()) {
					FocusManager.getInstance.RemoveFocus(module.name);
				}
			}

			if (CommandStopPlayer.Instance.GetIsActive ()) {
				GameObject.SendMessageUpwards ("CheckStoppingCommand", this);
			}

			if (_isStopped)
			{
				return new SceneStopped() { Scene = this };
			}
			if (_isIdle)
			{
				return new SceneIdle() { Scene = this };
			}
			PlayCounter++;
			if (PlayCounter < Playback)
			{
				return new ScenePlayAgain() { Scene = this };
			}
			PlayCounter = 0;
			_active = false;
			return new SceneFinished() { Scene = this };
		}

		/// <summary>
		/// Pauses this scene's modules, then only the current child, so the call travels down the
		/// active branch.
		/// </summary>
		public void OnPause() {
			var modules = _modules.Select(x => x.GetComponent<Module>()).ToList();
			modules.ForEach(x=>x.OnPause()); 
			if(_subScenes.Any()){
				_subScenes[_subSceneIndex].OnPause();
			}
		}

		public void OnResume() {
			var modules = _modules.Select(x => x.GetComponent<Module>()).ToList();
			modules.ForEach(x=>x.OnResume());
			if(_subScenes.Any()){
				_subScenes[_subSceneIndex].OnResume();
			}
		}
		#endregion
		
		/// <summary>
		/// Requests an end with a fade-out and returns this scene so a call such as AndGoIdle can
		/// follow.
		/// </summary>
		public ISkipController OnSkip()
		{
			RequestEnd(true);
			return this;
		}

		/// <summary>
		/// Makes the next OnLeave return SceneIdle; OnEnter and OnEnterChild clear the flag.
		/// </summary>
		public void AndGoIdle()
		{
			_isIdle = true;
		}

		public void SetForceQuit() {
			_forceEnd = true;
		}

		/// <summary>
		/// FindIndex gives -1 when the scene is not a direct child; the index is used by the next
		/// OnEnter or OnLeaveChild.
		/// </summary>
		public void SetSubSceneID(IScene scene) {
			int index = _subScenes.FindIndex(x => x == scene);
			_requestedSubSceneIndex = index;
			_treeManipulated = true;
		}

		/// <summary>
		/// Only modules whose transform parent is the scene's GameObject are painted. The current
		/// child adds its own display list to displaylist before this scene adds its list. Periodic
		/// triggers are checked on every paint, even when HighPerformance skips layout.
		/// </summary>
		public void OnPaint(GC2dDisplaylist displaylist)
		{
			if (!HighPerformance.active) {
				_layoutEngine.BeginLayout ();
				foreach (GameObject moduleObject in _modules) {
					if (moduleObject.transform.parent == GameObject.transform) {
						Module module = moduleObject.GetComponent<Module> ();
						if (module.IsPaintVisible ()) {
							module.Paint (_layoutEngine);
						}
					}
				}
				if (_subScenes.Any ()) {
					GetCurrentSubScene ().OnPaint (displaylist);
				}
				_layoutEngine.EndLayout ();
				var subDisplaylist = _layoutEngine.CalculateLayout (_sceneName);
				displaylist.Add (subDisplaylist);
			}
			_periodicTriggers.ForEach(x => x.CheckTrigger());
		}

		/// <summary>
		/// A layout pass without the visibility test and without CalculateLayout, so each
		/// direct-child module is laid out once before the first frame.
		/// </summary>
		private void OnInitialLayout()
		{
			_layoutEngine.BeginLayout();
			var visibleModules = _modules.Where(x => x.gameObject.transform.parent == GameObject.transform).ToList();
			visibleModules.ForEach(x => x.GetComponent<Module>().Paint(_layoutEngine));
			_layoutEngine.EndLayout();
		}

		/// <summary>
		/// A stopped scene is marked ended at once; otherwise the end waits in a coroutine until
		/// the in transition is over.
		/// </summary>
		public void RequestEnd(bool fadeOut)
		{
			if (_isStopped) {
				_isEnded = _requestEnd = true;
				return;
			}
			_requestEnd = true;
			Coroutiner.Instance.StartNonMonoCoroutine(CoRequestEnd(fadeOut));
		}

		/// <summary>
		/// Waits frame by frame for the in transition to finish. With a fade, _isEnded is set later
		/// by TransitionComplete; without one, or if the out transition is already running, it is
		/// set now from _requestEnd, which RequestEnd has set to true.
		/// </summary>
		private IEnumerator CoRequestEnd(bool fadeOut)
		{
			while (_transitionIn.IsRunning()) {
				yield return null;
			}
			if (fadeOut && !_transitionOut.IsRunning()) {
				_transitionOut.Start();
			} else {
				_isEnded = _requestEnd;
			}
		}

		/// <summary>
		/// A scene with children counts as running only while some child runs, and any child
		/// counts, not just the current one; a scene without children runs unless it is invalid,
		/// stopped, ended or idle.
		/// </summary>
		public bool IsRunning()
		{
			if (!_isValid) {
				return false;
			}
			if (_isStopped) {
				return false;
			}
			if (_isEnded) {
				return false;
			}
			if (_isIdle) {
				return false;
			}
			if (_subScenes.Any()) {
				for (int i = 0; i < _subScenes.Count; i++) {
					if (_subScenes[i].IsRunning()) {
						return true;
					}
				}
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null without children; otherwise _subSceneIndex must be in range or this throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public IScene GetCurrentSubScene()
		{
			if (!_subScenes.Any()) {
				return null;
			}
			return _subScenes[_subSceneIndex];
		}

		/// <summary>
		/// The out transition ends the scene only when an end was requested; an out transition
		/// completing without a request changes nothing.
		/// </summary>
		public void TransitionComplete(ISceneTransition transition)
		{
			if (transition == _transitionIn) {
				_active = true;
			} else if (transition == _transitionOut && _requestEnd) {
				_isEnded = true;
			}
		}
		
		/// <summary>
		/// Keeps _subSceneIndex in step with the child that actually entered; the index becomes -1
		/// when that scene is not a direct child.
		/// </summary>
		public void OnEnterChild(SceneState state)
		{
			_isIdle = false;
			if (state != null) {
				_subSceneIndex = _subScenes.FindIndex(x => x == state.Scene);
			}
			if (CommandInterruptPlayer.Instance.GetIsActive ()) {
				GameObject.SendMessageUpwards ("CheckInterruptCommand", this);
			}
		}

		public void OnUpdateChild(IScene scene) {
		}

		/// <summary>
		/// Advances through children as they leave. For example, with 3 children, when child 0
		/// finishes the index moves to 1 and child 1 plays if it is valid. Once the index passes
		/// the last child, only Playback -1 restarts from child 0 with the same wrap-around scan
		/// OnEnter uses; other values play nothing more. Nothing advances while the player is IDLE.
		/// </summary>
		public void OnLeaveChild(SceneState state)
		{
			if (state is SceneStopped)
			{
				return;
			}
			if (state is SceneFinished || state is SceneInvalid) {
				if(PlayerStatus.GetPlayerState () != PlayerStatus.PlayerState.IDLE){
					if (_forceEnd) {
						_forceEnd = false;
						RequestEnd(true);
						return;
					}
					if (!_treeManipulated) {
						_subSceneIndex++;
					} else {
						_treeManipulated = false; // reset
						_subSceneIndex = _requestedSubSceneIndex;
					}
					// An invalid next child refreshes its validity and is skipped like one that
					// left invalid.
					if (_subSceneIndex < _subScenes.Count) {
						IScene nextScene = GetCurrentSubScene();
						if (((ISceneConditionsProvider)nextScene).IsValid()) {
							_sceneManager.PlayScene(nextScene);
						} else {
							nextScene.UpdateValidCondition();
							// Recursion advances the index again for each invalid child in a row,
							// to at most the number of remaining children.
							OnLeaveChild(new SceneInvalid() { Scene = nextScene });
						}
					} else if (Playback == -1 && !_forceEnd) {
						// avoid playlists without other media than START_PLAYER
						if (CommandStopPlayer.Instance.GetIsActive ()) {
							GameObject.SendMessageUpwards ("CheckStoppingCommand", this);
						} else {					
							_subSceneIndex = 0;
							IScene nextScene = null;
							for (int i = 0; i < _subScenes.Count; i++) {
								nextScene = _subScenes[_subSceneIndex];	
								if (((ISceneConditionsProvider)nextScene).IsValid()) {
									break;
								}
								nextScene.UpdateValidCondition();
								_subSceneIndex++;
								if (_subSceneIndex >= _subScenes.Count) {
									_subSceneIndex = 0;
								}
								nextScene = null;
							}
							if (nextScene != null) {
								_sceneManager.PlayScene(nextScene);
							}
						}
					}
				}
			} 

			else if (state is ScenePlayAgain)
			{
				// The same child is played again for its next pass.
				_sceneManager.PlayScene(state.Scene);
			}
			else if (state is SceneIdle)
			{
				_isIdle = true;
			}
		}

		public void OnEndChild(IScene scene)
		{
			scene.OnEnd();
		}

		public bool IsTransitionOutRunning() {
			return _transitionOut.IsRunning();
		}
		public bool IsTransitionInRunning() {
			return _transitionIn.IsRunning();
		}

		public ISceneTransition GetTransitionIn() {
			return _transitionIn;
		}

		public ISceneTransition GetTransitionOut() {
			return _transitionOut;
		}


		/// <summary>
		/// Reparents the child's GameObject under this scene's; the order of additions sets the
		/// play order.
		/// </summary>
		public void OnAddChild(IScene scene) {
			scene.GameObject.transform.parent = _gameObject.transform;
			_subScenes.Add(scene);
		}

		#endregion

		#region Message Handling
		/// <summary>
		/// Ignores messages for other scenes and uses the CommandEnd cache built in Init.
		/// </summary>
		public void HandleMessage(CommandEndMessage message) {
			if (message.SceneName != _sceneName) {
				return;
			}
			_commandEndTriggers.ForEach(x => x.CheckTrigger(message.CommandName));
		}

		public void HandleMessage(CommandStartMessage message) {
			if (message.SceneName != _sceneName) {
				return;
			}
			// Filters the full trigger list on every message, so triggers added after Init are
			// included.
			_commandTriggers.OfType<CommandStart>().ToList().ForEach(x => x.CheckTrigger(message.CommandName));
		}

		public void HandleMessage(ModuleTriggerMessage message)
		{
			if (message.GetSceneName () != _sceneName) {
				return;
			}
			var modulTrigger = _commandTriggers.OfType<CommandModule> ().ToList ();
			modulTrigger.ForEach (x => x.CheckTrigger (message.GetModuleName ()));
		}

		public void HandleMessage(OnErrorTriggerMessage message) {
			if (message.GetSceneName () != _sceneName) {
				return;
			}
			var onErrorTrigger = _commandTriggers.OfType<OnError> ().ToList();
			onErrorTrigger.ForEach(x => x.CheckTrigger(message.GetCommand()));
		}

		public void HandleMessage(UITriggerMessage message) {
			if (message.GetSceneName () != _sceneName) {
				return;
			}
			var onUIClickTrigger = _commandTriggers.OfType<OnUIClick> ().ToList();
			onUIClickTrigger.ForEach(x => x.CheckTrigger(message.GetModuleName()));
		}

		/// <summary>
		/// Messages of VariableDatabase carry no scene name and reach every scene.
		/// </summary>
		public void HandleMessage(VariableChangedMessage message) {
			if (message.SceneName != _sceneName && message.SceneName != string.Empty) {
				return;
			}
			_variableChangeTrigger.ForEach(x => x.CheckTrigger(message.VariableName, message.VariableValue));
		}

		/// <summary>
		/// This handler has no scene-name or active check, so the triggers of every subscribed
		/// scene are checked. Messages with a parameter list pass the whole message; the others
		/// pass only the command name.
		/// </summary>
		public void HandleMessage(CommunicationEventMessage message) {
			var onCommunicationTrigger = _commandTriggers.OfType<OnCommunicationEvent> ().ToList();
			if (message.GetParameterList () != null) {
				onCommunicationTrigger.ForEach (x => x.CheckTrigger (message));
			} else {
				onCommunicationTrigger.ForEach (x => x.CheckTrigger (message.GetCommandName ()));
			}
		}

		public void HandleMessage(PlayerCommunicationMessage message) {
			if (message.GetScene().Name != _sceneName) {
				return;
			}
			var onPlayerCommunicationTrigger = _commandTriggers.OfType<OnPlayerCommunication> ().ToList();
			onPlayerCommunicationTrigger.ForEach (x => x.CheckTrigger (message.GetTypeAsString()));
		}

		/// <summary>
		/// Only an active scene reacts; key triggers get the key value first, then every any-input
		/// trigger fires.
		/// </summary>
		public void HandleMessage(KeyboardEventMessage message) {
			if (!IsActive ()) {
				return;
			}
			var onKeyEventTrigger = _commandTriggers.OfType<KeyEvent> ().ToList ();
			onKeyEventTrigger.ForEach (x => x.CheckTrigger(message.KeyValue));
			var anyInputEvent = _commandTriggers.OfType<AnyInputEvent> ().ToList ();
			anyInputEvent.ForEach (x => x.CheckTrigger ());
		}

		public void HandleMessage(MouseEventMessage message) {
			if (!IsActive ()) {
				return;
			}
			var anyInputEvent = _commandTriggers.OfType<AnyInputEvent> ().ToList ();
			anyInputEvent.ForEach (x => x.CheckTrigger ());
		}
		
		/// <summary>
		/// Global commands whose ModuleName equals the name of a reloaded module are rebuilt on
		/// that module and swapped in.
		/// </summary>
		public void HandleMessage(OnReloadedModuleMessage message) {
			if (!IsActive ()) {
				return;
			}
			// get all global commands
			var globalCommands = _commands.Where (x => x.Value.IsGlobal == true).Select (x => x.Value).ToList ();
			if (globalCommands.Any ()) {
				message.GetModules ().ForEach (x => ResetCommandsOfModule (x, globalCommands));
			}
		}

		public void HandleMessage(UIFlowMessage message) {
			if (message.Scene != _sceneName) {
				return;
			}
			var onUIFlowTrigger = _commandTriggers.OfType<UIFlowTrigger>().ToList();
			onUIFlowTrigger.ForEach (x => x.CheckTrigger (message.ModuleName, message.Key));
		}

		public void HandleMessage(VirtualKeyboardMessage message) {
			if (!IsActive ()) {
				return;
			}
			var vkbModuleTrigger = _commandTriggers.OfType<VirtualKeyboardTrigger> ().ToList ();
			vkbModuleTrigger.ForEach (x => x.CheckTrigger (message.EventMessage));
		}
		#endregion

		private void ResetCommandsOfModule(GameObject renewedModule, List<Command> globalCommands) {
			// get all commands of the renewedmodule, def. already there 
			globalCommands.Where(x=>x.ModuleName == renewedModule.name).ToList().ForEach(x=>RenewCommand(x, renewedModule));
		}

		// attention replaces command with default i.e. always active commands
		private void RenewCommand(Command oldCommand, GameObject renewedModule) {
			// Adds a component of the old command's runtime type to the renewed module and
			// initialises it from the old one; the old component is not removed here.
			Command newCommand = renewedModule.AddComponent(oldCommand.GetType()) as Command;
			newCommand.Init(oldCommand);
			ReplaceCommand(oldCommand, newCommand);
		}

		/// <summary>
		/// The dictionary slot is found by the old command's name, and every trigger whose command
		/// has that name is repointed to the new command.
		/// </summary>
		private void ReplaceCommand(Command oldCommand, Command newCommand) {
			_commands[oldCommand.CommandName] = newCommand;
			_commandTriggers.Where (x => x.TriggerCommand.CommandName == oldCommand.CommandName).ToList ().ForEach (x => x.TriggerCommand = newCommand);
		}

		/// <summary>
		/// Searches for each global command's module in the ancestors, starting at Parent rather
		/// than this scene. A missing module is replaced by a CommandInvalid component on this
		/// scene's GameObject so that triggers still reach a command. Every child scene is then
		/// checked the same way.
		/// </summary>
		public void CheckGlobalCommands() {
			var globalCommands = _commands.Where (x => x.Value.IsGlobal == true).Select (x => x.Value).ToList ();
			foreach (Command command in globalCommands) {
				GameObject globalModule = FindModuleInParentScene (Parent, command.ModuleName);
				if (globalModule == null) {
					Debug.Log (string.Format ("Could not find global module {0} for command {1} in scene {2}. Added CommandInvalid for proper working.",
						command.ModuleName, command.CommandName, Name));
					Command invalidCommand = GameObject.AddComponent<CommandInvalid>();
					invalidCommand.ReferingScene = this;
					ReplaceCommand (command, invalidCommand);
				}
			}
			// check recursive in subscenes
			_subScenes.ForEach (x => x.CheckGlobalCommands ());
		}

		/// <summary>
		/// Walks up the Parent chain, and the nearest ancestor with a module of that name wins. For
		/// example, if the parent has no "Ticker" module but the grandparent does, the
		/// grandparent's module is returned; past the root the result is null.
		/// </summary>
		private GameObject FindModuleInParentScene(IScene parentScene, string moduleName) {
			if (parentScene == null) {
				return null;
			}
			var sceneElementsProvider = parentScene as ISceneElementsProvider;
			if (sceneElementsProvider != null) {
				GameObject module = sceneElementsProvider.Modules.Find(x => x.name == moduleName);
				if (module != null) {
					return module;
				}
			}
			var parentOfScene = parentScene.Parent;
			if (parentOfScene != null) {
				return FindModuleInParentScene(parentOfScene, moduleName);
			} else {//reached final scene
				return null;
			}
		}

		public IAsyncRepository CreateRepository()
		{
			return new SceneRepository(this);
								
		}

		/// <summary>
		/// Unknown command names are ignored.
		/// </summary>
		public void TriggerCommand(string command) {
			if (_commands.ContainsKey (command)) {
				_commands[command].Execute();
			}
		}

		#region ISceneElementsProvider implementaion
		public void AddModule(GameObject module)
		{
			_modules.Add(module);
		}
		public GameObject GetModule(string moduleName){
			return _modules.Find (x => x.name == moduleName);
		}

		public List<GameObject> GetAllModules()
		{
			return _modules;
		}

		public void RemoveModule(GameObject moduleObject)
		{
			_modules.Remove(moduleObject);
		}

		public Dictionary<string,Command> GetCommandsDictionary(){
			return _commands;
		}

		/// <summary>
		/// Throws KeyNotFoundException for an unknown name.
		/// </summary>
		public Command GetCommand(string commandName) {
			return _commands [commandName];
		}

		/// <summary>
		/// The array follows the dictionary's enumeration order and holds only commands of type T.
		/// </summary>
		public T[] GetCommandsOfType<T>() where T : Command{
			var allCommandsOfType = _commands.Where(x=> x.Value is T).ToArray();
			T[] commandArray = new T[allCommandsOfType.Length];
			for (int i = 0; i < commandArray.Length; i++) {
				commandArray [i] = allCommandsOfType [i].Value as T;
			}
			return commandArray;
		}

		public List<ISequenceTrigger> GetCommandTriggerList(){
			return _commandTriggers;
		}

		public void AddCommand(string commandName, Command command)
		{
			// Dictionary.Add throws ArgumentException when the name is already present.
			_commands.Add(commandName, command);
		}

		public void RemoveCommand(string commandName)
		{
			_commands.Remove(commandName);
		}

		public void AddSequenceTrigger(ISequenceTrigger trigger) {
			_commandTriggers.Add (trigger);
			var triggerType = trigger.GetType().ToString();
			switch (triggerType.ToLower ()) {
			case "commandend":
				var commandEnd = trigger as CommandEnd;
				if (commandEnd != null) {
					_commandEndTriggers.Add (commandEnd);
				}
				break;
			default:
				// Nothing todo
				break;
			}
		}
		public void RemoveSequenceTrigger(ISequenceTrigger trigger){
			// Removes the trigger from the main list only; the type caches built in Init keep
			// their entries.
			_commandTriggers.Remove (trigger);
		}

		public float GetTimePassed()
		{
			return _timePassed;
		}

		/// <summary>
		/// True from OnEnter or a completed in transition until the final OnLeave, Unload or OnEnd;
		/// input, reload and virtual keyboard handlers do nothing while it is false.
		/// </summary>
		public bool IsActive() {
			return _active;
		}

		/// <summary>
		/// Objects without a Module component and null commands are skipped, and every child scene
		/// is notified, not only the current one.
		/// </summary>
		public void OnScreenSizeChanged() {
			for(int i = 0; i < _modules.Count; i++) {
				Module module = _modules[i].GetComponent<Module>();
				if(module != null) {
					module.OnScreenSizeChanged();
				}
			}
			foreach(Command command in _commands.Values) {
				if(command != null) {
					command.OnScreenSizeChanged();
				}
			}
			for(int i = 0; i < _subScenes.Count; i++) {
				_subScenes[i].OnScreenSizeChanged();
			}
		}

		/// <summary>
		/// Lets a parent refresh a child's cached validity without entering it, so IsRunning
		/// reflects the current conditions.
		/// </summary>
		public void UpdateValidCondition() {
			_isValid = IsValid ();
		}
		#endregion
	}
}

/*
 * Plays a set of child scenes one after another as a single scene, and keeps rotating through them
 * until enough children have reported ready. Children arrive through OnAddChild, which parents
 * their GameObjects under the group's own GameObject and records those that carry their own
 * validity conditions. The group owns a SceneManager of its own, so each child it plays reports
 * back through OnEnterChild and OnLeaveChild. Those callbacks count plays, advance a wrapping
 * index and decide whether to start the next child. Loading goes through a repository built from
 * the scene names given at construction, and pause, resume, paint and global-command calls are
 * forwarded to every child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Source.Repositories;

public class SceneGroup : IScene, IRepositoryPovider, IDisposable, ISceneConditionsProvider
{
    #region Members
    private readonly GameObject _gameObject;
    private readonly List<IScene> _groupedScenes;
    #endregion //Members
    /// <summary>
    /// Holds only the children that implement ISceneConditionsProvider; AnyValidScenes compares its
    /// size with _groupedScenes to tell whether every child is conditioned.
    /// </summary>
    readonly List<ISceneConditionsProvider> _conditionedScenes;
    private ISceneManager _sceneManager;
    /// <summary>
    /// Index into _groupedScenes of the child to play next; OnLeaveChild wraps it to 0, and it must
    /// stay below the list size for GetCurrentSubScene.
    /// </summary>
    private int _sceneIndex = 0;
    /// <summary>
    /// Counts children whose OnEnter reported SceneReadyToPlay since the last OnEnter; it is
    /// compared with SequenceCount to stop the rotation.
    /// </summary>
    private int _playCounter = 0;
    /// <summary>
    /// A SceneManager coroutine playing this group keeps calling OnUpdate while this is true, so
    /// clearing it ends that loop.
    /// </summary>
    private bool _isRunning = false;
    readonly IEnumerable<string> _groupSceneNames;

    #region IScene Implementation

    public SceneGroup( IEnumerable<string> sceneNames )
    {
        this._groupedScenes = new List<IScene>();
        // The manager's owner is this group, so children played through it report their states
        // back to this group's child callbacks.
        this._sceneManager = new SceneManager( this );
        _gameObject = new GameObject( "Group" );
        _groupSceneNames = sceneNames;
        _conditionedScenes = new List<ISceneConditionsProvider>();
    }

    #region Properties

    /// <summary>
    /// Optional child chosen by SetSubScene; when set, OnEnter starts it instead of the child at
    /// _sceneIndex.
    /// </summary>
    IScene _sceneToPlay;
    public bool IsLoaded { get; set; }
    public int Level { get; set; }
    public Dictionary<string, string> Rights { get; set; }
    public Dictionary<string, Dictionary<string, string>> UIFlowElements { get; set; }
    public string UIFlowType { get; set; }
    public string UIFlowDefaultModule { get; set; }
    public bool UIFlowRememberPosition { get; set; }
    public string ModuleInFocus { get; set; }
    public IState State { get; set; }
    public ISceneManager SceneManager { get { return _sceneManager; } set { _sceneManager = value; } }
    public IScene Parent { get; set; }
    /// <summary>
    /// Number of ready children after which the rotation stops; SceneManager.CreateSceneGroup sets
    /// it from its chainedCount.
    /// </summary>
    public int SequenceCount { get; set; }
    /// <summary>
    /// Constant, so GetScenesByName matches every group through the single name "Group".
    /// </summary>
    public string Name { get { return "Group"; } }
    public GameObject GameObject { get { return _gameObject; } }

    #endregion //Properties
    /// <summary>
    /// Destroying the GameObject also destroys the children's GameObjects, since OnAddChild parents
    /// them under it.
    /// </summary>
    public void Dispose()
    {
        _groupedScenes.Clear();
        _sceneManager = null;
        UnityEngine.Object.Destroy( _gameObject );
        _conditionedScenes.Clear();
    }

    public void UnloadAll()
    {
        // Children unload first, because Dispose clears the list that reaches them.
        _groupedScenes.ForEach( ( x ) => x.UnloadAll() );
        Dispose();

    }
    public void SetSubScene( IScene scene )
    {
        _sceneToPlay = scene;
    }

    public void GetScenesByName( IList<string> sceneNames, ref List<IScene> updateList )
    {
        // Every group matches the same "Group" entry; the search then descends into each child.
        if( sceneNames.Contains( this.Name ) )
        {
            updateList.Add( this );
        }

        foreach( var scene in _groupedScenes )
        {
            scene.GetScenesByName( sceneNames, ref updateList );
        }
    }

    public IScene GetChildSceneByName( string sceneName )
    {
        return null;
    }
    public List<IScene> ClearChildScenes()
    {
        return new List<IScene>();
    }

    /// <summary>
    /// Delegates to the child at _sceneIndex, so at least one grouped scene is required; indexing
    /// an empty list throws.
    /// </summary>
    public IScene GetActiveScene()
    {
        var subScene = this.GetCurrentSubScene();
        return subScene.GetActiveScene();
    }

    /// <summary>
    /// Afterwards the group has no children, so a later OnEnter returns SceneInvalid until children
    /// are added again.
    /// </summary>
    public void OnEnd()
    {
        _isRunning = false;
        _groupedScenes.ForEach( ( x ) => x.OnEnd() );
        _groupedScenes.Clear();
        _conditionedScenes.Clear();
    }

    /// <summary>
    /// Returns null once a child has been started, because the children decide the group's
    /// progress; resetting _playCounter gives each entry a full run of SequenceCount.
    /// </summary>
    public SceneState OnEnter()
    {
        _playCounter = 0;
        _isRunning = true;
        // Leaves _isRunning false on this path, so a caller's update loop ends at once.
        if( !AnyValidScenes() )
        {
            _isRunning = false;
            return new SceneInvalid() { Scene = this };
        }

        if( null == _sceneToPlay )
        {
            if( _groupedScenes.Any() )
            {
                _sceneManager.PlayScene( this.GetCurrentSubScene() );
            }
        }
        else
        {
            if( _groupedScenes.Any() )
            {
                _sceneManager.PlayScene( _sceneToPlay );
            }

        }

        return null;
    }

    public void OnUpdate()
    {

    }
    public SceneState OnLeave()
    {
        return new SceneFinished() { Scene = this };
    }

    public void OnPause()
    {
        _groupedScenes.ForEach( ( x ) => x.OnPause() );
    }

    public void OnResume()
    {
        _groupedScenes.ForEach( ( x ) => x.OnResume() );
    }
    public ISkipController OnSkip()
    {
        return null;
    }
    public void OnPaint( GC2dDisplaylist displaylist )
    {
        _groupedScenes.ForEach( ( scene ) => scene.OnPaint( displaylist ) );
    }

    public void RequestEnd( bool fadeOut )
    {

    }

    public bool IsRunning()
    {
        return _isRunning;
    }

    #region ISceneEvents Members

    /// <summary>
    /// Only SceneReadyToPlay counts toward SequenceCount; a child whose OnEnter returns anything
    /// else is still played but not counted.
    /// </summary>
    public void OnEnterChild( SceneState state )
    {
        if( state is SceneReadyToPlay )
        {
            _playCounter++;
        }

    }
    public void OnUpdateChild( IScene scene )
    {

    }

    public void OnLeaveChild( SceneState state )
    {
        if( !_isRunning )
        {
            return;
        }


        if( !AnyValidScenes() )
        {
            _isRunning = false;
            return;
        }

        // A finished or invalid child advances the rotation; any other state leaves the index
        // unchanged.
        if( state is SceneFinished || state is SceneInvalid )
        {
            _sceneIndex++;

            if( _sceneIndex >= _groupedScenes.Count )
            {
                _sceneIndex = 0;
            }

            _isRunning = false;
            // Example with two children and SequenceCount 3: after the plays that count 1 and 2,
            // the index moves to 1 and then wraps to 0, and play continues. After the third ready
            // play the index becomes 1, the check 3 < 3 fails, and _isRunning stays false.
            if( _playCounter < SequenceCount )
            {
                _isRunning = true;
                _sceneManager.PlayScene( this.GetCurrentSubScene() );
            }
        }
        else if( state is ScenePlayAgain )
        {
            // Replays the same child without advancing the index.
            _sceneManager.PlayScene( state.Scene );
        }
    }
    /// <summary>
    /// Unequal sizes mean some child has no conditions, and that counts as valid. Otherwise at
    /// least one conditioned child must report IsValid. An empty group has 0 and 0 and no match, so
    /// it is invalid.
    /// </summary>
    private bool AnyValidScenes()
    {

        if( _groupedScenes.Count != _conditionedScenes.Count )
        {
            return true;
        }

        bool anyValidScenes = true;
        //Condition check

        var validScene = _conditionedScenes.FirstOrDefault( x => x.IsValid() );
        if( null == validScene )
        {
            anyValidScenes = false;
        }

        return anyValidScenes;
    }

    public bool IsValid()
    {
        return AnyValidScenes();
    }

    public bool HasScene( IScene scene )
    {
        var idx = _groupedScenes.FindIndex( x => x == scene );
        if( idx != -1 )
        {
            return true;
        }
        return false;
    }

    public void OnEndChild( IScene scene )
    {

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

    /// <summary>
    /// Keeps _conditionedScenes in step with _groupedScenes, which lets AnyValidScenes compare
    /// their sizes.
    /// </summary>
    public void OnAddChild( IScene scene )
    {
        scene.GameObject.transform.parent = _gameObject.transform;
        _groupedScenes.Add( scene );
        if( scene is ISceneConditionsProvider )
        {
            _conditionedScenes.Add( scene as ISceneConditionsProvider );
        }
    }

    /// <summary>
    /// Throws when the group has no children; OnEnter guards its calls with Any().
    /// </summary>
    public IScene GetCurrentSubScene()
    {
        return _groupedScenes[ _sceneIndex ];
    }

    #endregion

    #region ISceneTransitionListener Members

    public void TransitionComplete( ISceneTransition transition )
    {
    }

    #endregion

    #endregion //IScene Implementation

    #region IRepositoryProvider Members

    /// <summary>
    /// The repository receives the scene names passed to the constructor.
    /// </summary>
    public Assets.Source.Repositories.IAsyncRepository CreateRepository()
    {
        return new SceneGroupRepository( this, _groupSceneNames );
    }
    #endregion //IRepositoryProvider Members

    public void CheckGlobalCommands()
    {
        _groupedScenes.ForEach( ( x ) => x.CheckGlobalCommands() );
    }

    #region IScene Stubs

    /// <summary>
    /// The module, command and trigger members below do nothing or return null or zero, so a group
    /// exposes no modules or commands of its own.
    /// </summary>
    public void AddModule( GameObject module )
    {
    }

    public GameObject GetModule( string moduleName )
    {
        return null;
    }

    public List<GameObject> GetAllModules()
    {
        return null;
    }

    public void RemoveModule( GameObject module )
    {
    }

    public Dictionary<string, Command> GetCommandsDictionary()
    {
        return null;
    }

    public Command GetCommand( string commandName )
    {
        return null;
    }

    public T[] GetCommandsOfType<T>() where T : Command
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

    public void AddSequenceTrigger( ISequenceTrigger trigger )
    {

    }

    public void RemoveSequenceTrigger( ISequenceTrigger trigger )
    {

    }

    public void AddCommand( string commandName, Command command )
    {

    }

    public void RemoveCommand( string commandName )
    {

    }

    public float GetTimePassed()
    {
        return 0f;
    }

    #endregion

    #region Editor API

    /// <summary>
    /// Runs the same entry logic as OnEnter, including resetting the play counter.
    /// </summary>
    public SceneState EditorAPI_OnEnter()
    {
        return OnEnter();
    }
    public void EditorAPI_OnReset()
    {

    }
    public void EditorAPI_ResetTimePassed()
    {

    }
    public void EditorAPI_ResetSceneMementos()
    {

    }
    public void EditorAPI_JumpToPositionUpdate( float deltaTime )
    {

    }
    public bool IsActive()
    {
        return true;
    }
    public void OnScreenSizeChanged()
    {

    }
    public void UpdateValidCondition()
    {
    }
    #endregion //Editor API
}

/*
 * Runs scene loading, playing and stopping for one owner scene as coroutines started through
 * Coroutiner, so each public call returns at once and the work continues over frames. Loading
 * builds a scene's repository and waits on its asynchronous load. On success it attaches the scene
 * to the owner as a child and subscribes it to message types. Playing drives a scene's OnEnter,
 * its per-frame OnUpdate while it runs, and its OnLeave, reporting each step to the owner's child
 * callbacks; SceneGroup relies on those callbacks to chain its children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Repositories;
using Assets.Source.Slug.Threading;
using Player_Test.Source.Scenes;
using UnityEngine;

public class SceneManager : ISceneManager
{
    #region Members

    /// <summary>
    /// Scene whose children this manager loads and plays; every progress callback goes to it.
    /// </summary>
    private readonly IScene _ownerScene;
    private bool _requestStop = false;
    private bool _requestPreviewStop = false;

    #endregion //Members

    public SceneManager( IScene ownerScene )
    {
        this._ownerScene = ownerScene;
    }

    #region ISceneManager Members

    /// <summary>
    /// Returns the owner's existing child of that name when there is one, otherwise a new Scene.
    /// </summary>
    public IScene CreateScene( string sceneName )
    {
        var child = _ownerScene.GetChildSceneByName( sceneName );
        return child ?? new Scene( sceneName );
    }

    public IScene CreateSceneGroup( int chainedCount, List<string> sceneNames )
    {
        // chainedCount becomes SequenceCount, the number of ready children the group plays before
        // stopping.
        return new SceneGroup( sceneNames ) { SequenceCount = chainedCount };
    }

    public void LoadScene( IScene scene )
    {
        Coroutiner.Instance.StartNonMonoCoroutine( OnStartLoading( scene ) );
    }
    public void PlayScene( IScene scene )
    {
        Coroutiner.Instance.StartNonMonoCoroutine( OnStartPlaying( scene ) );
    }

    public void StopScene( IScene scene )
    {
        Coroutiner.Instance.StartNonMonoCoroutine( OnStopPlaying( scene ) );
    }
    #endregion //ISceneManager Members

    /// <summary>
    /// Runs as a coroutine, yielding while each repository loads, and wraps the whole reload in the
    /// owner's loading screen when it has one.
    /// </summary>
    public IEnumerator ReloadScenes( List<IScene> updateList )
    {
        var loadingScreen = _ownerScene as ILoadingScreenProvider;
        if( null != loadingScreen )
        {
            loadingScreen.OnStartLoading();
        }
        List<ISceneLoadable> loadables = updateList.OfType<ISceneLoadable>().ToList();

        // Unload runs on every loadable before the parent filter, so nested scenes are unloaded
        // even though only the outermost ones are reloaded below.
        loadables.ForEach( ( x ) => x.Unload() );
        // Example: if a group and its child are both listed, the child's Parent is in the list, so
        // the child is dropped and only the group is reloaded here.
        List<IScene> unneccassaryScenes = updateList.Where( x => updateList.Contains( x.Parent ) == true ).ToList();
        unneccassaryScenes.ForEach( x => updateList.Remove( x ) );

        foreach( var scene in updateList )
        {
            if( scene is IRepositoryPovider )
            {
                var repositoryProvider = scene as IRepositoryPovider;
                var repository = repositoryProvider.CreateRepository();
                AsyncTask task = new AsyncTask( string.Empty );


                yield return task.Run( repository.LoadAsync );
                // A failed load destroys and disposes only that scene, and the loop goes on with
                // the rest.
                if( task.Result is IAsyncTaskFailure )
                {
                    UnityEngine.Object.Destroy( scene.GameObject );
                    task.ReportError();
                    scene.Dispose();

                }
                else
                {
                    repository.SendReloadedModuleNames();
                }
            }
        }
        if( null != loadingScreen )
        {
            loadingScreen.OnEndLoading();
        }
        // Runs once, after every listed scene has been processed.
        _ownerScene.CheckGlobalCommands();

    }

    private IEnumerator OnStartLoading( IScene scene )
    {

        var loadingScreen = _ownerScene as ILoadingScreenProvider;
        if( null != loadingScreen )
        {
            loadingScreen.OnStartLoading();
        }


        if( false == scene.IsLoaded )
        {

            if( scene is IRepositoryPovider )
            {
                scene.Parent = _ownerScene;
                var repositoryProvider = scene as IRepositoryPovider;
                var repository = repositoryProvider.CreateRepository();
                AsyncTask task = new AsyncTask( string.Empty );

                yield return task.Run( repository.LoadAsync );
                if( task.Result is IAsyncTaskFailure )
                {
                    IAsyncTaskFailure failure = ( IAsyncTaskFailure ) task.Result;
                    Debug.LogError( failure.Error );

                    UnityEngine.Object.Destroy( scene.GameObject );
                    if( null != loadingScreen )
                    {
                        loadingScreen.OnEndLoading();
                    }
                    task.ReportError();

                    // Marked loaded even on failure; the early exit ends the loading screen but
                    // skips the event subscriptions.
                    scene.IsLoaded = true;
                    scene.Dispose();
                    yield break;
                }

                // Only a successful repository load attaches the scene as a child of the owner.
                _ownerScene.OnAddChild( scene );
            }

        }
        else
        {
            // An already loaded scene skips the repository and is only attached.
            _ownerScene.OnAddChild( scene );
        }
        if( null != loadingScreen )
        {
            loadingScreen.OnEndLoading();
        }

        // Only concrete Scene instances get these subscriptions; a SceneGroup is attached but not
        // subscribed.
        if( scene is Scene )
        {
            EventAggregator.Instance.Subscribe<ModuleTriggerMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<CommandEndMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<CommandStartMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<OnErrorTriggerMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<UITriggerMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<CommunicationEventMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<PlayerCommunicationMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<OnReloadedModuleMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<KeyboardEventMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<VariableChangedMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<MouseEventMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<UIFlowMessage>( scene as Scene );
            EventAggregator.Instance.Subscribe<VirtualKeyboardMessage>( scene as Scene );
        }

        // Reached by every path except the failed load, which sets the flag itself before exiting.
        scene.IsLoaded = true;


    }

    private IEnumerator OnStartPlaying( IScene scene )
    {
        // The entry state reaches the owner before the first update; a SceneGroup owner counts
        // SceneReadyToPlay here.
        SceneState state = scene.OnEnter();
        _ownerScene.OnEnterChild( state );
        // Calls OnUpdate once per frame until the scene reports that it has stopped running.
        while( scene.IsRunning() )
        {
            scene.OnUpdate();
            _ownerScene.OnUpdateChild( scene );
            yield return null;
        }

        // A scene that entered as SceneInvalid keeps that state and skips OnLeave, so the owner
        // receives SceneInvalid rather than SceneFinished.
        if( !( state is SceneInvalid ) )
        {
            state = scene.OnLeave();
        }

        _ownerScene.OnLeaveChild( state );
    }


    /// <summary>
    /// Only notifies the owner and waits one frame; it does not stop the scene's play loop itself.
    /// </summary>
    public IEnumerator OnStopPlaying( IScene scene )
    {
        _ownerScene.OnEndChild( scene );
        yield return null;
    }
}

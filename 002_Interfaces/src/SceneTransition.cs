/*
 * Base for scene transitions: Start marks it running and calls OnStart, while End clears the flag,
 * tells the scene through TransitionComplete and then calls OnEnd.
 */
using UnityEngine;

public abstract class SceneTransition : ISceneTransition
{
    private readonly IScene _scene;
    private bool _isRunning;

    protected SceneTransition(IScene scene)
    {
        // The scene's GameObject is captured once here; subclasses add their components to it.
        SceneObject = scene.GameObject;
        _scene = scene;
    }

    protected GameObject SceneObject { get; set; }

    public void Start()
    {
        _isRunning = true;
        OnStart();
    }

    public void End()
    {
        _isRunning = false;
        _scene.TransitionComplete(this);
        OnEnd();
    }

    public bool IsRunning()
    {
        return _isRunning;
    }

    protected virtual void OnStart()
    {
    }

    protected virtual void OnEnd()
    {
    }

    public abstract float GetDuration();
}

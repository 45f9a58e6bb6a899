/*
 * Fade-out transition that adds a SceneFadeOutBehaviour to the scene's GameObject when started,
 * copying Duration, FadeColor and Layer. It ends on any SceneFadeOutCompleteMessage, subscribed
 * from its constructor.
 */
using UnityEngine;

public class SceneFadeOut : SceneTransition, ISubscriber<SceneFadeOutCompleteMessage>
{
    private SceneFadeOutBehaviour _transitionComponent;

    public SceneFadeOut(IScene scene)
        : base(scene)
    {
        EventAggregator.Instance.Subscribe<SceneFadeOutCompleteMessage>(this);
    }

    public float Duration { get; set; }
    public Color FadeColor { get; set; }
    public int Layer { get; set; }

    public void HandleMessage(SceneFadeOutCompleteMessage message)
    {
        End();
    }

    protected override void OnStart()
    {
        _transitionComponent = SceneObject.AddComponent<SceneFadeOutBehaviour>();
        _transitionComponent.Duration = Duration;
        _transitionComponent.FadeColor = FadeColor;
        _transitionComponent.Layer = Layer;
    }

    protected override void OnEnd()
    {
        // End can come from a message before OnStart ever added the component, so the destroy is
        // guarded.
        if (_transitionComponent != null)
        {
            Object.Destroy(_transitionComponent);
        }
    }

    public override float GetDuration()
    {
        return Duration;
    }
}

/*
 * Fade-in transition that adds a SceneFadeInBehaviour to the scene's GameObject when started,
 * copying Duration, FadeColor and Layer into it, and removes it once ended. It subscribes in its
 * constructor, and HandleMessage ends it for any SceneFadeInCompleteMessage, which carries no
 * sender.
 */
using UnityEngine;

public class SceneFadeIn : SceneTransition, ISubscriber<SceneFadeInCompleteMessage>
{
    private SceneFadeInBehaviour _transitionComponent;

    public SceneFadeIn(IScene scene)
        : base(scene)
    {
        EventAggregator.Instance.Subscribe<SceneFadeInCompleteMessage>(this);
    }

    public float Duration { get; set; }
    public Color FadeColor { get; set; }
    public int Layer { get; set; }

    public void HandleMessage(SceneFadeInCompleteMessage message)
    {
        End();
    }

    protected override void OnStart()
    {
        _transitionComponent = SceneObject.AddComponent<SceneFadeInBehaviour>();
        _transitionComponent.Duration = Duration;
        _transitionComponent.FadeColor = FadeColor;
        _transitionComponent.Layer = Layer;
    }

    protected override void OnEnd()
    {
        Object.Destroy(_transitionComponent);
    }

    public override float GetDuration()
    {
        return Duration;
    }
}

/*
 * Transition with no visible effect: the out variant ends inside OnStart. The in variant waits one
 * frame, clears a shared fade texture left at alpha 0.5 or more, then ends. GetDuration reports 0.
 */
using UnityEngine;

public class SceneNoTransition : SceneTransition
{
    private readonly bool _outTransition;

    public SceneNoTransition(IScene scene, bool outTransition)
        : base(scene)
    {
        _outTransition = outTransition;
    }

    protected override void OnStart()
    {
        if (_outTransition)
        {
            End();
        }
        else
        {
            Coroutiner.Instance.StartCoroutine(Transition());
        }
    }

    private System.Collections.IEnumerator Transition()
    {
        yield return null;
        Exit();
    }

    private void Exit()
    {
        var img = FadeImageManager.GetFadeTexture();
        if (img != null)
        {
            // This removes the cover a finished fade-out leaves behind.
            if (img.color.a >= 0.5f)
            {
                img.color = new Color(0f, 0f, 0f, 0f);
            }
        }
        End();
    }

    public override float GetDuration()
    {
        return 0f;
    }
}

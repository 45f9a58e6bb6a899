/*
 * Chooses the scene's entry and exit transitions from the first TransitionIn and TransitionOut
 * elements of the first Scene element. Both start as SceneNoTransition, the in variant with false
 * and the out variant with true. Each is replaced by a fade only when the element names the
 * matching fade type with a positive duration. Any other type records a failure and stops, so
 * after an invalid TransitionIn, TransitionOut is never read and stays at its default.
 */
using System.Collections;
using Assets.Source.Slug.Threading;
using Slug.Extensions;
using UnityEngine;

namespace Assets.Source.Task
{
    public class CreateTransitionsTask : AsyncTask
    {
        private readonly XMLNode _node;
        private readonly IScene _scene;

        public CreateTransitionsTask(XMLNode node, IScene scene)
            : base(string.Empty)
        {
            _node = node;
            _scene = scene;
        }

        public ISceneTransition TransitionIn { get; set; }
        public ISceneTransition TransitionOut { get; set; }

        public Coroutine Run()
        {
            return Coroutiner.Instance.StartCoroutine(CreateTransitions(this));
        }

        private IEnumerator CreateTransitions(CreateTransitionsTask task)
        {
            TransitionIn = new SceneNoTransition(_scene, false);
            TransitionOut = new SceneNoTransition(_scene, true);

            XMLNode transitionInNode = _node.GetNode("Scene>0>TransitionIn>0");
            if (transitionInNode != null)
            {
                XMLPropertyAttributes attributes = XMLPropertyManager.getInstance.GetAttributes(transitionInNode);
                string transitionInType = attributes.GetString("type");
                if (transitionInType == "SceneFadeIn")
                {
                    float duration = attributes.GetFloat("duration");
                    // A zero or negative duration silently keeps the no-transition default rather
                    // than failing.
                    if (duration > 0f)
                    {
                        // Color and layer are read only for a valid duration; the fade behaviour
                        // later offsets the layer from the first Unity user layer.
                        Color color = attributes.GetColor("color");
                        int layer = attributes.GetInt("layer");
                        // Constructing the fade subscribes it to SceneFadeInCompleteMessage on the
                        // event aggregator at once, before the transition is ever started.
                        TransitionIn = new SceneFadeIn(_scene)
                        {
                            Duration = duration,
                            FadeColor = color,
                            Layer = layer
                        };
                    }
                }
                else
                {
                    task.Result = new AsyncTaskGenericFailure { Error = _scene.Name + " :TransitionIn " + transitionInType + " not valid" };
                    yield break;
                }
            }

            XMLNode transitionOutNode = _node.GetNode("Scene>0>TransitionOut>0");
            if (transitionOutNode != null)
            {
                XMLPropertyAttributes attributes = XMLPropertyManager.getInstance.GetAttributes(transitionOutNode);
                string transitionType = attributes.GetString("type");
                if (transitionType == "SceneFadeOut")
                {
                    float duration = attributes.GetFloat("duration");
                    if (duration > 0f)
                    {
                        Color color = attributes.GetColor("color");
                        int layer = attributes.GetInt("layer");
                        // Same rules as the entry fade, with the SceneFadeOut type and
                        // SceneFadeOutCompleteMessage.
                        TransitionOut = new SceneFadeOut(_scene)
                        {
                            Duration = duration,
                            FadeColor = color,
                            Layer = layer
                        };
                    }
                }
                else
                {
                    task.Result = new AsyncTaskGenericFailure { Error = _scene.Name + " :TransitionOut " + transitionType + " not valid" };
                    yield break;
                }
            }

            if (!(task.Result is IAsyncTaskFailure))
            {
                yield return null;
            }
        }
    }
}

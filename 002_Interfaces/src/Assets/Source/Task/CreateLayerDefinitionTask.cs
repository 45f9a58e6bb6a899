/*
 * Reads every LayerDefinition child of the given node and applies each one to the compositor of
 * the object named Player, then reports the outcome through the task's Result. Run starts the
 * coroutine on the shared Coroutiner. A layer above 23, or any exception, records an
 * AsyncTaskGenericFailure prefixed with the scene name and stops the loop.
 */
using System;
using System.Collections;
using Assets.Source.Slug.Threading;
using Slug.Extensions;
using UnityEngine;

namespace Assets.Source.Task
{
    public class CreateLayerDefinitionTask : AsyncTask
    {
        private readonly XMLNode _node;
        private readonly string _sceneName;

        public CreateLayerDefinitionTask(XMLNode node, string sceneName) : base(sceneName)
        {
            _node = node;
            _sceneName = sceneName;
        }

        public Coroutine Run()
        {
            return Coroutiner.Instance.StartCoroutine(CreateLayerDefinition(this));
        }

        private IEnumerator CreateLayerDefinition(CreateLayerDefinitionTask task)
        {
            if (_node != null)
            {
                try
                {
                    XMLNodeList layerDefinitionNode = _node.GetNodeList("LayerDefinition");
                    if(layerDefinitionNode != null)
                    {
                        // Looked up once, and only when LayerDefinition entries exist. If no
                        // object is named Player, GetComponent is called on null and the exception
                        // lands in the catch below as a failure.
                        PlayerBase player = GameObject.Find("Player").GetComponent<PlayerBase>();
                        foreach (XMLNode layerDefinition in layerDefinitionNode)
                        {
                            // Defaults are reset for every entry: layer 0, size 100 by 100 and
                            // position 0.5, 0.5 are used for any tag the entry leaves out.
                            int layerInt = 0;
                            Vector2 defaultSize = new Vector2(100f, 100f);
                            Vector2 defaultPos = new Vector2(0.5f,0.5f);
                            if (XMLPropertyManager.getInstance.hasTag(layerDefinition, "layer"))
                            {
                                layerInt = XMLPropertyManager.getInstance.GetInt(layerDefinition, "layer");
                            }
                            if (XMLPropertyManager.getInstance.hasTag(layerDefinition, "size"))
                            {
                                defaultSize = XMLPropertyManager.getInstance.GetVector2(layerDefinition, "size");
                            }
                            if (XMLPropertyManager.getInstance.hasTag(layerDefinition, "position"))
                            {
                                defaultPos = XMLPropertyManager.getInstance.GetVector2(layerDefinition, "position");
                            }
                            // An entry with layer 24 or more stops the whole run, but entries
                            // already passed to SetLayerDefinition stay applied.
                            if(layerInt > 23)
                            {
                                task.Result = new AsyncTaskGenericFailure { Error = _sceneName + ": [Layer definition] Layer out of range (max-value: 23)"};
                                yield break;
                            }
                            player.Compositor.SetLayerDefinition(layerInt, defaultSize, defaultPos);
                        }
                    }
                }
                catch (Exception ex)
                {
                    task.Result = new AsyncTaskGenericFailure { Error = _sceneName + ": " + ex.Message };
                    yield break;
                }
            }
            // With no failure recorded, the coroutine waits one frame before finishing; a null
            // node counts as success.
            if (!(task.Result is IAsyncTaskFailure))
            {
                yield return null;
            }
        }
    }
}

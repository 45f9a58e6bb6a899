/*
 * Builds the Rights map from the Right children of the given node, keyed by each element's type
 * attribute with the element's text as the value. Run starts the coroutine on the shared
 * Coroutiner, and the map is replaced at the start of every run. The first element lacking a type
 * or text records an AsyncTaskGenericFailure and stops, leaving earlier entries in place. A null
 * node or no Right elements yields an empty map and success.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Source.Slug.Threading;
using Slug.Extensions;
using UnityEngine;

namespace Assets.Source.Task
{
    public class CreateRightsTask : AsyncTask
    {
        private XMLNode _node;
        private string _sceneName;

        public CreateRightsTask(XMLNode node, string sceneName) : base(sceneName)
        {
            _node = node;
            _sceneName = sceneName;
        }
        
        /// <summary>
        /// Keyed by right type; a repeated type keeps the value of the last element, since the
        /// indexer overwrites.
        /// </summary>
        public Dictionary<string, string> Rights { get; set; }

        public Coroutine Run()
        {
            return Coroutiner.Instance.StartCoroutine(CreateRights(this));
        }

        private IEnumerator CreateRights(CreateRightsTask task)
        {
            Rights = new Dictionary<string, string>();

            try
            {
                if (_node != null)
                {
                    XMLNodeList rightsNode = _node.GetNodeList("Right");
                    if (rightsNode != null)
                    {
                        foreach (XMLNode rightNode in rightsNode)
                        {
                            XMLPropertyAttributes rightAttirubute = XMLPropertyManager.getInstance.GetAttributes(rightNode);
                            string rightType;
                            bool hasType = false;
                            bool hasRoles = false;
                            // A missing type attribute and an empty one are treated alike: both
                            // leave hasType false and produce the 'type' failure.
                            if (rightAttirubute.HasAttribute("type"))
                            {
                                rightType = rightAttirubute.GetString("type");
                                if (rightType != string.Empty)
                                {
                                    hasType = true;
                                    string roles = rightNode.GetValue("_text");
                                    if (roles != string.Empty)
                                    {
                                        Rights[rightType] = roles;
                                        hasRoles = true;
                                    }
                                }
                            }
                            // The type check comes first, so an element missing both reports only
                            // the type failure.
                            if(!hasType)
                            {
                                task.Result = new AsyncTaskGenericFailure { Error = _sceneName + ": [Right definition] Missing 'type'" };
                                yield break;
                            }
                            if(!hasRoles)
                            {
                                task.Result = new AsyncTaskGenericFailure { Error = _sceneName + ": [Right definition] Missing 'roles'" };
                                yield break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the XML helpers end the run with the scene name and the
                // exception message.
                task.Result = new AsyncTaskGenericFailure { Error = _sceneName + ": " + ex.Message };
                yield break;
            }
            if (!(task.Result is IAsyncTaskFailure))
            {
                yield return null;
            }
        }
    }
}

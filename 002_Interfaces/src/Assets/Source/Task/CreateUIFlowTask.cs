/*
 * Parses a UI flow description into navigation data: three settings from the node's own attributes
 * and a nested map built from its UIFlowElement children. The outer map holds two kinds of entry
 * in one dictionary. A key element stores its key and text under the scene name, and a module
 * element stores its up, down, left, right and back targets under the module name. Run starts the
 * coroutine on the shared Coroutiner. Any exception during parsing records an
 * AsyncTaskGenericFailure with the scene name, and a null node leaves UIFlowElements null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Source.Slug.Threading;
using Slug.Extensions;
using UnityEngine;

namespace Assets.Source.Task
{
    public class CreateUIFlowTask : AsyncTask
    {
        private XMLNode _node;
        private string _sceneName;

        public CreateUIFlowTask(XMLNode node, string sceneName) : base(sceneName)
        {
            _node = node;
            _sceneName = sceneName;
        }
        
        /// <summary>
        /// Outer key is the scene name or a module name; inner keys are either one element key or
        /// the direction names up, down, left, right and back.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> UIFlowElements { get; set; }
        public string UIFlowType { get; set; }
        public string UIFlowDefaultModule { get; set; }
        public bool UIFlowRememberPosition { get; set; }
        
        public Coroutine Run()
        {
            return Coroutiner.Instance.StartCoroutine(CreateUIFlow(this));
        }

        private IEnumerator CreateUIFlow(CreateUIFlowTask task)
        {

            try
            {
                if(_node == null)
                {
                    // Only the map is cleared here; UIFlowType, UIFlowDefaultModule and
                    // UIFlowRememberPosition keep whatever they held before.
                    UIFlowElements = null;
                }
                else
                {
                    UIFlowElements = new Dictionary<string, Dictionary<string, string>>();
                    
                    XMLPropertyAttributes uiFlow = XMLPropertyManager.getInstance.GetAttributes(_node);
                    // Without attributes all three settings fall back to an empty string or false,
                    // the same defaults used for each missing attribute below.
                    if(uiFlow == null)
                    {
                        UIFlowType = string.Empty;
                        UIFlowRememberPosition = false;
                        UIFlowDefaultModule = string.Empty;
                    }
                    else
                    {
                        //uiflow type
                        if(uiFlow.HasAttribute("type"))
                        {
                            UIFlowType = uiFlow.GetString("type");
                        }
                        else
                        {
                            UIFlowType = string.Empty;
                        }
                        //uiflow RememberPosition
                        if(uiFlow.HasAttribute("rememberposition"))
                        {
                            UIFlowRememberPosition = uiFlow.GetBool("rememberposition");
                        }
                        else
                        {
                            UIFlowRememberPosition = false;
                        }
                        //uiflow DefaultModule
                        if(uiFlow.HasAttribute("defaultmodule"))
                        {
                            UIFlowDefaultModule = uiFlow.GetString("defaultmodule");
                        }
                        else
                        {
                            UIFlowDefaultModule = string.Empty;
                        }
                    }

                    // Children are read even when the node had no attributes.
                    XMLNodeList uiflowNode = _node.GetNodeList("UIFlowElement");
                    if (uiflowNode != null)
                    {
                        foreach (XMLNode uiflowElm in uiflowNode)
                        {
                            XMLPropertyAttributes uiflowAttirubute = XMLPropertyManager.getInstance.GetAttributes(uiflowElm);
                            
                            string uiflowModule;
                            // The key attribute wins over module, so an element carrying both is
                            // read as a key element only. Elements with neither attribute, or with
                            // an empty value, are skipped without failing.
                            if (uiflowAttirubute.HasAttribute("key"))
                            {
                                uiflowModule = uiflowAttirubute.GetString("key");
                                if (uiflowModule != string.Empty)
                                {
                                    var module = new Dictionary<string, string>();
                                    string activeScene = uiflowElm.GetValue("_text");
                                    module[uiflowModule] = activeScene;
                                    // A fresh single-entry map replaces whatever was stored under
                                    // the scene name, so with several key elements only the last
                                    // one's key and text remain.
                                    UIFlowElements[_sceneName] = module;
                                }
                            }
                            else if (uiflowAttirubute.HasAttribute("module"))
                            {
                                uiflowModule = uiflowAttirubute.GetString("module");
                                if (uiflowModule != string.Empty)
                                {
                                    // Only directions present as child elements are added. For
                                    // example, module="A" with up B and back C gives
                                    // UIFlowElements["A"] = {up: B, back: C}, with no down, left
                                    // or right keys.
                                    var relation = new Dictionary<string, string>();
                                    if (uiflowElm.GetNode("up>0") != null)
                                    {
                                        XMLNode upNode = uiflowElm.GetNode("up>0");
                                        string upModule = upNode.GetValue("_text");
                                        relation["up"] = upModule;
                                    }
                                    if (uiflowElm.GetNode("down>0") != null)
                                    {
                                        XMLNode downNode = uiflowElm.GetNode("down>0");
                                        string downModule = downNode.GetValue("_text");
                                        relation["down"] = downModule;
                                    }
                                    if (uiflowElm.GetNode("left>0") != null)
                                    {
                                        XMLNode leftNode = uiflowElm.GetNode("left>0");
                                        string leftModule = leftNode.GetValue("_text");
                                        relation["left"] = leftModule;
                                    }
                                    if (uiflowElm.GetNode("right>0") != null)
                                    {
                                        XMLNode rightNode = uiflowElm.GetNode("right>0");
                                        string rightModule = rightNode.GetValue("_text");
                                        relation["right"] = rightModule;
                                    }
                                    if (uiflowElm.GetNode("back>0") != null)
                                    {
                                        XMLNode backNode = uiflowElm.GetNode("back>0");
                                        string backModule = backNode.GetValue("_text");
                                        relation["back"] = backModule;
                                    }
                                    // A later element with the same module name replaces the
                                    // earlier relations; a module named like the scene shares its
                                    // slot with the key entry.
                                    UIFlowElements[uiflowModule] = relation;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Entries added before the exception stay in UIFlowElements.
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

/*
 * Rebuilds a scene's child scenes from the SubScene entries of the first Scene element. Entries
 * are first turned into scenes through the scene manager. Then the old children are detached, each
 * new scene is loaded in turn, and finally old scenes not reused are destroyed. No failure is
 * recorded in Result.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Slug.Threading;
using Slug.Extensions;
using UnityEngine;

namespace Assets.Source.Task
{
    public class CreateSubScenesTask : AsyncTask
    {
        private readonly XMLNode _node;
        private readonly ISceneManager _sceneManager;
        private readonly IScene _scene;

        public CreateSubScenesTask(XMLNode node, ISceneManager sceneManager, IScene scene)
            : base(string.Empty)
        {
            _node = node;
            _sceneManager = sceneManager;
            _scene = scene;
        }

        public Coroutine Run()
        {
            return Coroutiner.Instance.StartCoroutine(CreateSubScenes(this));
        }

        private IEnumerator CreateSubScenes(CreateSubScenesTask task)
        {
            var subScenes = new List<IScene>();
            XMLNodeList subList = _node.GetNodeList("Scene>0>SubScenes>0>SubScene");
            if (subList != null)
            {
                foreach (XMLNode subNode in subList)
                {
                    // An entry without a type attribute is a single scene whose text is handed to
                    // CreateScene; entries whose type is neither absent nor SceneGroup are
                    // skipped.
                    string sceneType = subNode.GetValue("@type");
                    if (sceneType == null)
                    {
                        var subScene = _sceneManager.CreateScene(subNode.GetValue("_text"));
                        subScenes.Add(subScene);
                    }
                    else if (sceneType == "SceneGroup")
                    {
                        XMLPropertyManager xmlPropertyManager = XMLPropertyManager.getInstance;
                        XMLNodeList subSceneList = xmlPropertyManager.GetNodeList(subNode, "SubScene");
                        // The pn attribute picks the group member passed to CreateSceneGroup and
                        // defaults to 1 when absent; a group with no nested SubScene entries is
                        // dropped.
                        int sceneSelectionInt = 1;
                        XMLPropertyAttributes sceneOptionsSelected = xmlPropertyManager.GetAttributes(subNode);
                        if (sceneOptionsSelected.HasAttribute("pn"))
                        {
                            sceneSelectionInt = sceneOptionsSelected.GetInt("pn");
                        }
                        var sceneUrls = new List<string>();
                        if (subSceneList != null)
                        {
                            foreach (XMLNode sceneNode in subSceneList)
                            {
                                sceneUrls.Add(sceneNode.GetValue("_text"));
                            }
                        }
                        if (sceneUrls.Any())
                        {
                            var subScene = _sceneManager.CreateSceneGroup(sceneSelectionInt, sceneUrls);
                            subScenes.Add(subScene);
                        }
                    }
                }
            }

            // Children are cleared before any new scene loads; the returned list is kept to decide
            // afterwards what to destroy.
            List<IScene> oldScenes = _scene.ClearChildScenes();

            foreach (IScene subScene in subScenes)
            {
                _sceneManager.LoadScene(subScene);
                // Loading is sequential: the next scene only starts once the previous one reports
                // IsLoaded, checked once per frame.
                while (!subScene.IsLoaded)
                {
                    yield return null;
                }
            }

            // Except uses default equality, so an old scene is spared only if it equals one of the
            // new scenes. The rest have their GameObjects destroyed after every load has finished.
            List<IScene> deletedScenes = oldScenes.Except(subScenes).ToList();
            deletedScenes.ForEach(x => Object.Destroy(x.GameObject));
        }
    }
}

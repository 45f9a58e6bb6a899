/*
 * Walks the Module elements under the first Modules element of the first Scene and hands each to
 * CreateModule, whose returned GameObject is discarded. This happens in the constructor, while
 * Run's coroutine only yields once.
 */
using System.Collections;
using Assets.Source.Slug.Threading;
using UnityEngine;

namespace Assets.Source.Task
{
    public class CreateModulesTask : AsyncTask
    {
        public CreateModulesTask(XMLNode sceneNode, string sceneName)
            : base(sceneName)
        {
            // Without a Modules section the constructor returns early and nothing else runs.
            XMLNodeList modulesNode = sceneNode.GetNodeList("Scene>0>Modules>0>Module");
            if (modulesNode == null)
            {
                return;
            }
            foreach (XMLNode moduleNode in modulesNode)
            {
                CreateModule(moduleNode);
            }
        }

        public GameObject CreateModule(XMLNode moduleNode)
        {
            return null;
        }

        public Coroutine Run()
        {
            return Coroutiner.Instance.StartCoroutine(CreateModules(this));
        }

        private IEnumerator CreateModules(CreateModulesTask task)
        {
            yield return 0;
        }
    }
}

/*
 * Loads a group of scenes in sequence as a coroutine. Each name first becomes a scene object
 * through the injected scene's manager. The scenes then load one at a time, and the coroutine
 * yields a frame until each one reports loaded before it starts the next.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Source.Slug.Threading;
using UnityEngine;

namespace Assets.Source.Repositories
{
    public class SceneGroupRepository : ISceneGroupRepository
    {
        private readonly IScene _scene;
        private IEnumerable<string> _sceneNames;

        public SceneGroupRepository(IScene scene, IEnumerable<string> sceneNames)
        {
            _scene = scene;
            _sceneNames = sceneNames;
        }

        public IEnumerator LoadAsync(AsyncTask task)
        {
            var subScenes = _sceneNames.Select(sceneName => _scene.SceneManager.CreateScene(sceneName)).ToList();

            foreach (var subScene in subScenes)
            {
                _scene.SceneManager.LoadScene(subScene);

                while (!subScene.IsLoaded)
                    yield return null;
            }
        }

        public void SendReloadedModuleNames() {}
    }
}

/*
 * Reads the level and playback attributes of the first Scene element into Level and Playback,
 * defaulting to 0 and 1 when an attribute is absent.
 */
using System;
using System.Collections;
using Assets.Source.Slug.Threading;
using Slug.Extensions;
using UnityEngine;

namespace Assets.Source.Task
{
    public class CreateSceneDataTask : AsyncTask
    {
        private readonly XMLNode _node;

        public CreateSceneDataTask(XMLNode node, string sceneName)
            : base(sceneName)
        {
            _node = node;
        }

        public int Level { get; set; }
        public int Playback { get; set; }

        public Coroutine Run()
        {
            return Coroutiner.Instance.StartCoroutine(CreateSceneData(this));
        }

        private IEnumerator CreateSceneData(CreateSceneDataTask task)
        {
            // Reset on every run before parsing.
            Level = 0;
            Playback = 1;
            string level = _node.GetValue("Scene>0>@level");
            if (level != null)
            {
                try
                {
                    // Convert.ToInt16 parses the text as a 16-bit value, e.g. "3" gives 3. Text
                    // such as "abc" throws FormatException, which becomes a failure naming the
                    // scene.
                    Level = Convert.ToInt16(level);
                }
                catch (FormatException ex)
                {
                    task.Result = new AsyncTaskGenericFailure { Error = SceneName + " :level in wrong format: " + ex.Message };
                    yield break;
                }
            }
            // Playback is read only after level parsed, so a bad level stops the run before
            // playback is looked at and leaves Playback at 1.
            string playBack = _node.GetValue("Scene>0>@playback");
            if (playBack != null)
            {
                try
                {
                    Playback = Convert.ToInt16(playBack);
                }
                catch (FormatException ex)
                {
                    task.Result = new AsyncTaskGenericFailure { Error = SceneName + " :playback in wrong format: " + ex.Message };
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

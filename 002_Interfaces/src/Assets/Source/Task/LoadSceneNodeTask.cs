/*
 * Turns a scene description into a parsed XMLNode stored in SceneNode, either by downloading text
 * from a URL or by parsing a string passed directly, as chosen by the constructor flag. Success
 * leaves Result untouched. A download error, empty text, a parser exception or a null parse result
 * each record a different failure type and stop.
 */
using System;
using System.Collections;
using Assets.Source.Slug.Threading;
using Slug.Extensions;
using UnityEngine;

namespace Assets.Source.Task
{
    public class LoadSceneNodeTask : AsyncTask
    {
        /// <summary>
        /// Holds the URL, or the XML text itself when the flag is set; failures report this value
        /// as their Url either way.
        /// </summary>
        private readonly string _url;
        private readonly bool _isXMLString;

        public LoadSceneNodeTask(string url, bool isXMLString = false) : base(string.Empty)
        {
            _url = url;
            _isXMLString = isXMLString;
        }

        public XMLNode SceneNode { get; set; }

        public Coroutine Run()
        {
            return Coroutiner.Instance.StartCoroutine(LoadNode(this));
        }

        private IEnumerator LoadNode(LoadSceneNodeTask task)
        {
            string xmlText;
            if(!_isXMLString) //Load from URL
            {
                PerfMeasure.Instance.Start("LOD LN");
                PerfMeasure.Instance.Start("LOD DATALOADINGTASK");
                var dataLoadingTask = new DataLoadingTask(_url,DataLoadingTask.DataType.Text);
                // Polls the loader once per frame until it is done.
                while (!dataLoadingTask.IsDone)
                {
                    yield return null;
                }
                PerfMeasure.Instance.End("LOD DATALOADINGTASK");
                if (!string.IsNullOrEmpty(dataLoadingTask.Error))
                {
                    // The failure's Error is replaced by the loader's error text, and its Message
                    // appends the URL.
                    task.Result = new WWWLoadingFailure(new WWW(_url)) { Error = dataLoadingTask.Error };
                    yield break;
                }
                xmlText = dataLoadingTask.Text;
            }
            else //Take XML as a string
            {
                xmlText = _url;
            }

            // Covers both a download that returned nothing and an empty string passed in.
            if (string.IsNullOrEmpty(xmlText))
            {
                task.Result = new XmlCouldNotBeReadFailure(_url)
                {
                    Error = "Scene couldn't be read. Please check the file for any errors (encoding/should contain \"<Scene\""
                };
                yield break;
            }
            try
            {
                PerfMeasure.Instance.Start("LOD LNparse");
                SceneNode = XMLParser.Parse(xmlText);
                PerfMeasure.Instance.End("LOD LNparse");
            }
            catch (XMLParserException ex)
            {
                // Parser errors get the URL prepended; other exceptions keep only their own
                // message.
                task.Result = new XmlFileNotValidFailure(_url) { Error = "XMLParser error in " + _url + ", " + ex.Message };
                yield break;
            }
            catch (Exception ex)
            {
                task.Result = new XmlFileNotValidFailure(_url)
                {
                    Error = ex.Message,
                };
                yield break;
            }
            if (SceneNode == null)
            {
                task.Result = new XmlFileNotValidFailure(_url);
                yield break;
            }
            PerfMeasure.Instance.End("LOD LN");
        }
    }
}

/*
 * Failure record for a WWW request: Error starts as the request's own error text and may be
 * replaced, and Message appends the request URL.
 */
using Assets.Source.Slug.Threading;
using UnityEngine;

namespace Assets.Source.Task
{
    public class WWWLoadingFailure : IAsyncTaskFailure
    {
        private string _error;
        public WWWLoadingFailure(WWW www)
        {
            Www = www;
            Error = www.error;
        }
        public WWW Www { get; private set; }

        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }
        public string Message
        {
            get { return _error + " Url: " + Www.url; }
        }


    }
}

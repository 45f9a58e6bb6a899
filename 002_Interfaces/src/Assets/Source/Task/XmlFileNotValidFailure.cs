/*
 * Failure record for XML that did not parse. Message puts a fixed prefix and the URL first and the
 * optional error text last, leaving a trailing space when none is set.
 */
using Assets.Source.Slug.Threading;

namespace Assets.Source.Task
{
    class XmlFileNotValidFailure : IAsyncTaskFailure
    {
        private readonly string _url;
        private string _error;

        public XmlFileNotValidFailure(string url)
        {
            _url = url;
        }

        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public string Message
        {
            get { return "Could not parse xml file Url: " + _url + " " + _error; }
        }
    }
}

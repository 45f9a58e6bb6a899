/*
 * Failure record for text that could not be read: Error stays null until assigned, and Message
 * joins the error with the URL passed at construction.
 */
using Assets.Source.Slug.Threading;

namespace Assets.Source.Task
{
    class XmlCouldNotBeReadFailure : IAsyncTaskFailure
    {
        private readonly string _url;
        private string _error;

        public XmlCouldNotBeReadFailure(string url)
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
            get { return _error + " Url: " + _url; }
        }
    }
}

/*
 * Failure record with a fixed default error text. Message appends the scene name after a space, so
 * an unset SceneName leaves just the error and a trailing space.
 */
using Assets.Source.Slug.Threading;

namespace Assets.Source.Task
{
    public class SceneLoadingFailure : IAsyncTaskFailure
    {
        private string _error;
        public SceneLoadingFailure()
        {
            Error = "Scene Loading failed!!!";
        }
        public string SceneName { get; set; }
        public string Error
        {
            get { return _error; }
            set { _error = value; }
        }
        public string Message
        {
            get { return _error + " " + SceneName; }
        }
    }
}

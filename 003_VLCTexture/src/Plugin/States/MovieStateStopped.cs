/*
 * Marker state object reporting that the movie has stopped.
 */
namespace VLCTexture.Plugin.States
{
    public class MovieStateStopped : IMovieState
    {
        public MovieStateType State
        {
            get { return MovieStateType.MovieStopped; }
        }
    }
}

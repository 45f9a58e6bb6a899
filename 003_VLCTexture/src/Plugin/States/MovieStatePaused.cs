/*
 * Marker state object reporting that the movie is paused.
 */
namespace VLCTexture.Plugin.States
{
    public class MovieStatePaused : IMovieState
    {
        public MovieStateType State
        {
            get { return MovieStateType.MoviePaused; }
        }
    }
}

/*
 * Marker state object reporting that the movie is opening.
 */
namespace VLCTexture.Plugin.States
{
    public class MovieStateOpening : IMovieState
    {
        public MovieStateType State
        {
            get { return MovieStateType.MovieOpening; }
        }
    }
}

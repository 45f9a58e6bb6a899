/*
 * Marker state object reporting that the movie is ready to play.
 */
namespace VLCTexture.Plugin.States
{
    public class MovieStateReadyToPlay : IMovieState
    {
        public MovieStateType State
        {
            get { return MovieStateType.MovieReadyToPlay; }
        }
    }
}

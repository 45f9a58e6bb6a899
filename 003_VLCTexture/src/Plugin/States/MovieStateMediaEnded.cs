/*
 * Marker state object reporting that the movie has ended.
 */
namespace VLCTexture.Plugin.States
{
    public class MovieStateMediaEnded : IMovieState
    {
        public MovieStateType State
        {
            get { return MovieStateType.MovieEnded; }
        }
    }
}

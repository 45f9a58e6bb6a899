/*
 * Marker state object reporting that the movie is playing.
 */
namespace VLCTexture.Plugin.States
{
    public class MovieStatePlaying : IMovieState
    {
        public MovieStateType State
        {
            get { return MovieStateType.MoviePlaying; }
        }
    }
}

/*
 * Movie state for buffering, carrying the position given at construction alongside the buffering
 * state type.
 */
namespace VLCTexture.Plugin.States
{
    public class MovieStateBuffering : IMovieState
    {
        public MovieStateBuffering(float newPosition)
        {
            NewPosition = newPosition;
        }

        public float NewPosition { get; private set; }

        public MovieStateType State
        {
            get { return MovieStateType.MovieBuffering; }
        }
    }
}

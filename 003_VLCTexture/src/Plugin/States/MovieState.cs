namespace VLCTexture.Plugin.States
{
    /// <summary>Where a movie is in its life, from opening to its end.</summary>
    public enum MovieStateType
    {
        MovieInvalid,
        MovieReadyToPlay,
        MovieOpening,
        MovieBuffering,
        MoviePlaying,
        MoviePaused,
        MovieStopped,
        MovieEnded
    }

    /// <summary>A state change queued from the VLC thread and handled on the main thread.</summary>
    public interface IMovieState
    {
        MovieStateType State { get; }
    }
}

/*
 * Holds delegate fields for audio events: volume change, new sound, pause, resume and flush (each
 * taking a long), and drain.
 */
namespace VLCTexture.Declarations
{
    public class AudioCallbacks
    {        
        public VolumeChangedEventHandler VolumeCallback;        
        public NewSoundEventHandler SoundCallback;

        public System.Action<long> PauseCallback;
        public System.Action<long> ResumeCallback;
        public System.Action<long> FlushCallback;
        public System.Action DrainCallback;       
    }
}

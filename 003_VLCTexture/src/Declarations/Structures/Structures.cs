using System;

namespace VLCTexture.Declarations.Structures
{    
    /// <summary>
    /// Ratio is 0 when either part is zero, so Default (0:0) reads as 0 instead of NaN. For
    /// example, 16:9 gives 1.777….
    /// </summary>
    public class AspectRatio
    {
        public AspectRatio(int numerator, int denumerator)
        {
            Numerator = numerator;
            Denumerator = denumerator;
        }

        public int Numerator { get; private set; }

        public int Denumerator { get; private set; }

        public double Ratio
        {
            get
            {
                if (Numerator == 0 || Denumerator == 0)
                {
                    return 0;
                }
                return (double)Numerator / (double)Denumerator;
            }
        }

        /// <summary>
        /// Returns a new instance on every access.
        /// </summary>
        public static AspectRatio Default
        {
            get
            {
                return new AspectRatio(0, 0);
            }
        }
    }

    /// <summary>
    /// Audio Output Device Info.
    /// this is only for desktop to support windows mme,directsound..
    /// </summary>
    [Serializable]
    public class AudioOutputDeviceInfo
    {
        /// <summary>
        /// Device Id
        /// </summary>
        public string Id;

        /// <summary>
        /// A description for the device.
        /// </summary>
        public string Description;
    }

    /// <summary>
    /// represent the audio output module.
    /// </summary>
    [Serializable]
    public class AudioOutputModuleInfo
    {
        /// <summary>
        /// name of audio module.
        /// </summary>
        public string Name;
        /// <summary>
        /// description of module.
        /// </summary>
        public string Description;
    }
}

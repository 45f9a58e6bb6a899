// Stand-in for the Unity engine (not the real engine): the host's switches that the Start program sets.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>With --draw-log, each GUI.Label, GUI.DrawTexture and GUI.Button call prints one line.</summary>
        public static bool DrawLog;

        /// <summary>With --streaming-assets, Application.streamingAssetsPath points here instead of {dataPath}/StreamingAssets.</summary>
        public static string StreamingAssetsPath;
    }
}

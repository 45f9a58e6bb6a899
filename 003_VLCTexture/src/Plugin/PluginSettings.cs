/*
 * Plain settings object for the plugin; the constructor sets an empty VLC path, turns both logging
 * flags off and selects the "standard" texture renderer, leaving the clear color at its default.
 */
using UnityEngine;

namespace VLCTexture.Plugin
{
    public class PluginSettings
    {
        public PluginSettings()
        {
            PathToVLC = string.Empty;
            EnableVLCLogging = false;
            EnableLogging = false;
            TextureRenderer = "standard";
        }

        public string PathToVLC { get; set; }
        public bool EnableLogging { get; set; }
        public bool EnableVLCLogging { get; set; }
        public string TextureRenderer { get; set; }
        public Color TextureClearColor { get; set; }
    }
}

/*
 * Builds the object that turns decoded frames into Unity textures for a listener. The service
 * takes the target object and the plugin settings service when it is built. Each
 * CreateTextureRenderer call picks a renderer class by name, gives it that target object and, when
 * settings exist, their clear color, and returns it through the renderer interface.
 */
using System;
using UnityEngine;
using VLCTexture.Declarations.Structures;
using VLCTexture.Implementations.Rendering;
using VLCTexture.Plugin;

namespace VLCTexture.TextureRenderer
{
    /// <summary>Turns decoded frames into Unity textures for a texture listener.</summary>
    public interface IUnityTextureRenderer
    {
        GameObject MovieTextureObject { get; set; }
        Color ClearColor { get; set; }
        void Destroy();
        void CreateRenderTexture(BitmapFormat format, MemoryRendererEx memRenEx);
        void Display(IntPtr dataPtr, int dataSize);
        void Stop();
        void Update();
    }

    public interface IUnityTextureRendererService
    {
        IUnityTextureRenderer CreateTextureRenderer(string name, ITextureListener textureListener);
    }

    /// <summary>
    /// Makes the renderer named in the plugin settings: "dummy" gives the blue placeholder, any
    /// other name (by default "standard") the native render plugin renderer.
    /// </summary>
    public class UnityTextureRendererService : IUnityTextureRendererService
    {
        private readonly GameObject _movieTextureObject;
        /// <summary>
        /// May be null; CreateTextureRenderer then leaves the clear color alone.
        /// </summary>
        private readonly IPluginSettingsService _pluginSettingsService;

        public UnityTextureRendererService(GameObject movieTextureObject, IPluginSettingsService pluginSettingsService)
        {
            _movieTextureObject = movieTextureObject;
            _pluginSettingsService = pluginSettingsService;
        }

        public IUnityTextureRenderer CreateTextureRenderer(string name, ITextureListener textureListener)
        {
            IUnityTextureRenderer renderer;
            // Case is ignored, so "Dummy" also gives the placeholder; null or any other name gives
            // the plugin renderer.
            if (string.Equals(name, "dummy", StringComparison.OrdinalIgnoreCase))
                renderer = new UnityDummyTextureRenderer(textureListener);
            else
                renderer = new UnityPluginTextureRenderer(textureListener);

            // Every renderer made here shares the one target object passed to the constructor, and
            // null is passed on unchecked.
            renderer.MovieTextureObject = _movieTextureObject;
            // Without a settings service or loaded settings, ClearColor keeps whatever value the
            // new renderer starts with.
            if (_pluginSettingsService != null && _pluginSettingsService.Settings != null)
                renderer.ClearColor = _pluginSettingsService.Settings.TextureClearColor;
            return renderer;
        }
    }
}

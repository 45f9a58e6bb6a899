/*
 * Pools Texture2D objects for reuse through one lazily created shared instance. GetTexture returns
 * a free texture of matching width, height and format, or creates one, and marks it used.
 * FreeTexture moves it back to the free list without destroying it, so a later matching request
 * gets it again. RecreateTexture swaps a texture for a fresh one of the same size and format,
 * keeping its place in whichever list held it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VLCTexture.TextureRenderer
{
    public class UnityPluginTextureRendererManager
    {
        private static UnityPluginTextureRendererManager _instance;

        /// <summary>
        /// The instance is created on first access and reused after that.
        /// </summary>
        public static UnityPluginTextureRendererManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UnityPluginTextureRendererManager();
                }
                return _instance;
            }
        }


        private UnityPluginTextureRendererManager()
        {

            
        }

        ~UnityPluginTextureRendererManager()
        {


            
        }

#region texture allocation
        /// <summary>
        /// Holds textures handed out by GetTexture and not yet freed; through these methods a
        /// texture sits in at most one of the two lists.
        /// </summary>
        private List<Texture2D> _usedTextures = new List<Texture2D>();

        private List<Texture2D> _freeTextures = new List<Texture2D>();
        
        public Texture2D GetTexture(int width, int height, TextureFormat format)
        {
            // The first free texture matching all three properties is reused. For example, a freed
            // 1920x1080 RGBA32 texture serves a later 1920x1080 RGBA32 request but not a 1280x720
            // one.
            for (int i = 0; i < _freeTextures.Count; i++)
            {
                if (_freeTextures[i].width == width
                    && _freeTextures[i].height == height
                    && _freeTextures[i].format == format)
                {
                    Texture2D retVal = _freeTextures[i];
                    _usedTextures.Add(retVal);
                    _freeTextures.Remove(retVal);
                    return retVal;
                }   
            }
            
            // With no free match, a texture without mipmaps is created and tracked as used.
            Texture2D newTexture = new Texture2D(width, height, format, false);
            _usedTextures.Add(newTexture);
            return newTexture;
        }
        
        private void DumpTextureMemory()
        {

            int totalTextureMemorySize = 0;
            
            HideFlags noCalc = HideFlags.HideAndDontSave | HideFlags.HideInInspector;
            HideFlags noCalc1 = HideFlags.HideInHierarchy | HideFlags.DontSaveInEditor | HideFlags.NotEditable | HideFlags.DontUnloadUnusedAsset;
            
            foreach (Texture t in Resources.FindObjectsOfTypeAll(typeof(Texture)))
            {
                // These are exact comparisons, so a texture with any other flag combination is
                // counted.
                if (t.hideFlags == HideFlags.HideAndDontSave
                    || t.hideFlags == noCalc
                    || t.hideFlags == noCalc1)
                    continue;


                int textureMemorySize = UnityEngine.Profiling.Profiler.GetRuntimeMemorySize(t)  ;
                
                // Each texture's size is printed divided by 1,000,000, while the total logged
                // below stays the raw sum.
                Debug.Log("Texture: " + t.name + " : hideFlags: " + t.hideFlags + ": Memory: " + textureMemorySize / 1000000.0f);
                totalTextureMemorySize += textureMemorySize;
            }            
            
            Debug.Log("totalTextureMemorySize: " + totalTextureMemorySize);
        }

        public void FreeTexture(Texture2D texture)
        {
            // Textures not handed out by GetTexture, or already freed, are ignored, so freeing
            // twice adds no duplicate entry.
            if (_usedTextures.Contains(texture))
            {
                _freeTextures.Add(texture);
                _usedTextures.Remove(texture);
            }
        }
        
        public Texture2D RecreateTexture(Texture2D texture)
        {
            Texture2D newTexture = new Texture2D(texture.width, texture.height, texture.format, false);
            if (_usedTextures.Contains(texture))
            {
                _usedTextures.Remove(texture);
                _usedTextures.Add(newTexture);
            }
            else if (_freeTextures.Contains(texture))
            {
                _freeTextures.Remove(texture);
                _freeTextures.Add(newTexture);
            }
            
            // The old texture is destroyed even when neither list held it, and in that case the
            // returned texture is not tracked.
            Object.DestroyImmediate(texture, false);

            return newTexture;
        }
        
#endregion        
    }
}

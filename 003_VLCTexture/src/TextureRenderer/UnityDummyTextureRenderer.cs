/*
 * Texture renderer that never copies video frames. Once a format is announced, it builds a single
 * point-filtered RGB24 texture of that size, fills it with blue and hands it to the listener; on
 * Stop it fills that texture with the clear color and drops it. CreateRenderTexture only records
 * the size and sets a flag, and the texture is built on the next Update.
 */
using System;
using UnityEngine;
using VLCTexture.Extensions;

namespace VLCTexture.TextureRenderer
{
    class UnityDummyTextureRenderer : IUnityTextureRenderer
    {
        public GameObject MovieTextureObject { get; set; }

        private int _textureWidth;
        private int _textureHeight;

        private Texture2D _currentTexture;
        /// <summary>
        /// Set by CreateRenderTexture, and cleared once Update has built the texture or Stop has
        /// run on an existing one.
        /// </summary>
        private bool _create;
        private readonly ITextureListener _textureListener;

        public UnityDummyTextureRenderer(ITextureListener textureListener)
        {
            _textureListener = textureListener;
        }

        public void Destroy()
        {
        }

        public Color ClearColor { get; set; }

        public void CreateRenderTexture(Declarations.Structures.BitmapFormat format, Implementations.Rendering.MemoryRendererEx memRenEx)
        {
            _textureWidth = format.Width;
            _textureHeight = format.Height;
            _create = true;
        }

        public void Display(IntPtr intPtr, int i)
        {

        }

        public void Stop()
        {
            if (_currentTexture == null)
                return;

            _currentTexture.ClearWithColor(ClearColor);

            _create = false;
            _currentTexture = null;
        }

        public void Update()
        {
            if (_currentTexture != null)
                return;

            if (!_create)
                return;
            
            _currentTexture = new Texture2D(_textureWidth, _textureHeight, TextureFormat.RGB24, false)
            {
                filterMode = FilterMode.Point
            };

            _currentTexture.ClearWithColor(Color.blue);

            _textureListener.OnTextureCreated(_currentTexture);

            _create = false;
        }      
    }
}

/*
 * Texture renderer that uploads decoded frames through a native render plugin. Setting
 * MovieTextureObject attaches a helper component to that object, and CreateRenderTexture records
 * the frame size and the memory renderer. The next Update initializes the plugin, obtains three
 * textures from the shared texture manager and starts the helper's render coroutine. Display
 * forwards each frame pointer and size to the helper, and Stop returns the textures to the manager
 * and stops the coroutine.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace VLCTexture.TextureRenderer
{
    class UnityPluginTextureRenderer : IUnityTextureRenderer
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void DebugLog_CallbackDelegate(string msg);

        /// <summary>
        /// Kept in a field so the delegate stays referenced while native code holds the function
        /// pointer made from it.
        /// </summary>
        DebugLog_CallbackDelegate _debugLog_Callback = DebugLog_CallbackMethod;

        private bool _render;

        private int _textureWidth;
        private int _textureHeight;

        private Texture2D[] _textureArray;
        private GameObject _movieTexture;
        private readonly ITextureListener _textureListener;
        private UnityPluginTextureRendererHelper _nativeTextureRendererHelper;
        private Implementations.Rendering.MemoryRendererEx _memoryRendererEx;

        public UnityPluginTextureRenderer(ITextureListener textureListener)
        {
            _textureListener = textureListener;
            _render = false; 
        }

        public GameObject MovieTextureObject
        {
            get
            {
                return _movieTexture;
            }
            set
            {
                _movieTexture = value;
                // Adds a helper component on each assignment; Display, Stop and Update all go
                // through the helper, so this must be set first.
                _nativeTextureRendererHelper = _movieTexture.AddComponent<UnityPluginTextureRendererHelper>();
            }
        }

        public void Destroy()
        {
            UnityEngine.Object.Destroy(_nativeTextureRendererHelper);
        }

        public Color ClearColor
        {
            get; set;
        }
        
        public void CreateRenderTexture(Declarations.Structures.BitmapFormat format, Implementations.Rendering.MemoryRendererEx memRenEx)
        {            
            _textureWidth = format.Width;
            _textureHeight = format.Height;
            _memoryRendererEx = memRenEx;

            _render = true;
        }

        public void Display(IntPtr dataPtr, int dataSize)
        {            
            _nativeTextureRendererHelper.SetFrameAvailable(true, dataPtr, dataSize);
        }

        public void Stop()
        {
            if (_textureArray != null)
            {
                for (int i = 0; i < _textureArray.Length; i++)
                {
                    UnityPluginTextureRendererManager.Instance.FreeTexture(_textureArray[i]);
                }

                _textureArray = null;
            }

            _render = false;

            _nativeTextureRendererHelper.StopRenderEvent();
        }

        public void Awake()
        {
            RenderPluginApi.Initialize(Marshal.GetFunctionPointerForDelegate(_debugLog_Callback));
        }

        public void Update()
        {
            // Textures are built at most once per CreateRenderTexture: the array check prevents
            // repeats until Stop clears it, and a zero width or height makes Update wait for a
            // real format.
            if (!_render)
                return;

            if (_textureArray != null)
                return;

            if (_textureWidth == 0 || _textureHeight == 0)
                return;

            RenderPluginApi.Initialize(Marshal.GetFunctionPointerForDelegate(_debugLog_Callback));
            RenderPluginApi.SetFrameData(IntPtr.Zero, 0);

            // The helper cycles through these three textures in turn.
            _textureArray = new Texture2D[3];

            for (int i = 0; i < _textureArray.Length; i++)
            {
                // One byte per texel, with half as many rows again as the frame; for example, a
                // 1920×1080 frame gets 1920×1620 textures.
                var texture = UnityPluginTextureRendererManager.Instance.GetTexture(_textureWidth, _textureHeight + (_textureHeight / 2), TextureFormat.Alpha8);
                texture.filterMode = FilterMode.Bilinear;

                _textureArray[i] = texture;
            }

            _nativeTextureRendererHelper.StartRenderEvent(_textureArray, _textureListener, _memoryRendererEx);
        }

        private static void DebugLog_CallbackMethod(string message)
        {
            Debug.Log(message);
        }
    }
}

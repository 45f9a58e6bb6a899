/*
 * MonoBehaviour that drives per-frame uploads of decoded video into Unity textures through the
 * native render plugin. StartRenderEvent stores the texture ring, listener and memory renderer and
 * starts a coroutine that wakes at the end of each Unity frame; StopRenderEvent stops it and
 * resets the counters. Each pass picks the next texture, binds it to the plugin, advances the
 * memory renderer, issues the plugin's render event and hands the texture to the listener. Timing
 * figures go into a short rolling list for a debug panel.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace VLCTexture.TextureRenderer 
{
    public class UnityPluginTextureRendererHelper : MonoBehaviour 
    {
        private Texture2D[] _textureArray;
        /// <summary>
        /// Index into the texture ring. It is incremented before use, so the first rendered frame
        /// goes to index 1, then 2, then 0.
        /// </summary>
        private int _currentTextureID;
        private ITextureListener _listener;

        private IntPtr _frame;
        /// <summary>
        /// Holds the byte count passed to SetFrameAvailable, which is later handed to the plugin
        /// with each display frame.
        /// </summary>
        private int _frameNr = 0;

        /// <summary>
        /// Real time of the last pass that found a frame ready; the 'passed' value is measured from
        /// it.
        /// </summary>
        private float _time;
        private float _lastDisplayTime;

        private int _skippedFramesCounter;
        private float _lastSkippedDeltaTime;

        private bool _frameNotReady;
        /// <summary>
        /// Counts end-of-frame passes in which the memory renderer had no frame.
        /// </summary>
        private int _frameNotReadCounter;
        /// <summary>
        /// Seconds between the last rendered frame and the first ready frame after a stall.
        /// </summary>
        private float _frameNotReadyTime;

        private VLCTexture.Implementations.Rendering.MemoryRendererEx _memoryRendererEx;
        private IEnumerator _coroutine;

        /// <summary>
        /// Reused so the coroutine does not allocate a new wait object every frame.
        /// </summary>
        private WaitForEndOfFrame _updateWaitForEndOfFrame = new WaitForEndOfFrame();

        public void StartRenderEvent(Texture2D[] textureArray, ITextureListener listener, VLCTexture.Implementations.Rendering.MemoryRendererEx memRenEx)
        {
            _textureArray = textureArray;
            _listener = listener;
            _memoryRendererEx = memRenEx;

            _coroutine = UpdateRenderPlugin();
            StartCoroutine(_coroutine);
        }

        public void StopRenderEvent()
        {
            if (_coroutine == null)
                return;

            StopCoroutine(_coroutine);

            _skippedFramesCounter = 0;
            _frameNotReadCounter = 0;

            if (_debugInformationList != null)
            {
                _debugInformationList.Clear();
                _debugInformationList = null;
            }
        }

        public void SetFrameAvailable(bool available, IntPtr intPtr, int i)
        {
            _frame = intPtr;
            _frameNr = i;
        }

        private IEnumerator UpdateRenderPlugin()
        {
            while (true)
            {
                yield return _updateWaitForEndOfFrame;

                // A frame longer than 18 ms, that is, below about 55 fps, is counted as skipped.
                if (Time.deltaTime > 0.018f)
                {
                    _skippedFramesCounter++;
                    _lastSkippedDeltaTime = Time.deltaTime;
                }

                var now = Time.realtimeSinceStartup;
                var passed = now - _time;

                // When no frame is ready, the loop waits for the next Unity frame without touching
                // _time, so 'passed' keeps growing across the stall.
                if (!_memoryRendererEx.HasRenderFrame())
                {
                    _frameNotReadCounter++;
                    _frameNotReady = true;
                    continue;
                }
                
                // First ready frame after a stall; for example, a last frame at 10.0 s and frames
                // returning at 10.5 s record 0.5.
                if (_frameNotReady)
                {
                    _frameNotReadyTime = passed;
                    _frameNotReady = false;
                }

                _time = now;

                _currentTextureID++;
                // Wraps the index back to 0 after the last texture, so with three textures the
                // order is 1, 2, 0, 1, and so on.
                _currentTextureID = (_currentTextureID >= _textureArray.Length) ? 0 : _currentTextureID;

                // After a graphics device reset, the native textures are recreated through the
                // manager before anything is bound, and the flag is cleared so this happens once
                // per reset.
                if (RenderPluginApi.IsDeviceResetted())
                {
                    Debug.Log("Device Resetted => Recreating Textures");

                    for (int i = 0; i < _textureArray.Length; i++)
                    {
                        Debug.Log("Recreating Texture: " + i);
                        _textureArray[i] = UnityPluginTextureRendererManager.Instance.RecreateTexture(_textureArray[i]);
                    }

                    RenderPluginApi.ClearDeviceResetted();
                }

                // Tells the plugin which native texture to write, and its size, before the render
                // event runs.
                RenderPluginApi.SetTextureFromUnity(_textureArray[_currentTextureID].GetNativeTexturePtr(), _textureArray[_currentTextureID].width, _textureArray[_currentTextureID].height);

                                    
                _memoryRendererEx.NextDisplayFrame();

                // The display pointer comes from the memory renderer. When it is null this pass
                // ends, but the texture index and _time have already advanced.
                if (_memoryRendererEx.GetDisplayFrame() == IntPtr.Zero)
                {
                    continue;
                }

                RenderPluginApi.SetFrameData(_memoryRendererEx.GetDisplayFrame(), _frameNr);
                // Event id 1 has Unity call the plugin's render function on the render thread,
                // using the texture and frame data set above.
                GL.IssuePluginEvent(RenderPluginApi.GetRenderEventFunc(), 1);

                // The listener gets the texture as soon as the event is issued.
                _listener.OnTextureCreated(_textureArray[_currentTextureID]);

                var displayTime = Time.realtimeSinceStartup;
                var lastDisplayTime = displayTime - _lastDisplayTime;
                _lastDisplayTime = displayTime;

                Debug_AddDebugInformation(passed, lastDisplayTime);
            }
            // ReSharper disable once IteratorNeverReturns
        }

        #region Debugging        
        private struct DebugInformation
        {
            public float Passed { get; private set; }            
            public float LastDisplayTime { get; private set; }

            public DebugInformation(float passed, float lastDisplayTime) : this()
            {
                Passed = passed;
                LastDisplayTime = lastDisplayTime;
            }

            public void Draw()
            {                
                GUILayout.BeginHorizontal();
                GUILayout.Label("Passed Frames:", GUILayout.Width(100), GUILayout.Height(25));
                GUILayout.Box(Passed.ToString("N3"), GUILayout.Width(50), GUILayout.Height(25));
                GUILayout.Space(10);
                GUILayout.Label("LastDisplayTime:", GUILayout.Width(100), GUILayout.Height(25));
                GUILayout.Box(LastDisplayTime.ToString("N3"), GUILayout.Width(50), GUILayout.Height(25));
                GUILayout.EndHorizontal();
            }
        }
        

        /// <summary>
        /// A 350 by 350 panel centred on the screen size at the time the component is created.
        /// </summary>
        private Rect _debugGuiRect = new Rect((Screen.width / 2) - 175, (Screen.height / 2) - 175, _debugRectWidth, _debugRectHeigth);

        private const float _debugRectWidth = 350;
        private const float _debugRectHeigth = 350;

        private Texture2D _debugBackgroundTexture;
        private List<DebugInformation> _debugInformationList;
        

        private void Debug_AddDebugInformation(float passed, float lastDisplayTime)
        {
            if (_debugInformationList == null)
            {
                _debugInformationList = new List<DebugInformation>();
            }
                                
            _debugInformationList.Add(new DebugInformation(passed, lastDisplayTime));

            // Keeps only the ten most recent entries; the eleventh add drops the oldest.
            if (_debugInformationList.Count > 10)
            {
                _debugInformationList.RemoveAt(0);
            }            
        }

        private void Debug_DrawGUI()
        {
            if (_debugInformationList == null)
            {
                return;
            }

            if (_debugBackgroundTexture == null)
            {
                _debugBackgroundTexture = CreateBackgroundTexture(Color.black);
            }

            GUILayout.BeginArea(_debugGuiRect, _debugBackgroundTexture);
            GUILayout.BeginVertical();

            GUILayout.BeginHorizontal();
            GUILayout.Label(
                string.Format("Frames skipped: {0} - Last DeltaTime: {1}", _skippedFramesCounter.ToString("N0"),
                    _lastSkippedDeltaTime.ToString("N4")), GUILayout.Width(350), GUILayout.Height(25));
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            GUILayout.Label(
                string.Format("No Frames Ready: {0} - Last DeltaTime: {1}", _frameNotReadCounter.ToString("N0"),
                    _frameNotReadyTime.ToString("N4")), GUILayout.Width(350), GUILayout.Height(25));
            GUILayout.EndHorizontal();

            foreach (var debugInformation in _debugInformationList)
            {
                debugInformation.Draw();
            }

            GUILayout.EndVertical();
            GUILayout.EndArea();
        }

        private Texture2D CreateBackgroundTexture(Color color)
        {
            var texture = new Texture2D(350, 350);
            var pixels = texture.GetPixels();
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }
            texture.SetPixels(pixels);
            texture.Apply();

            return texture;
        }
        #endregion        
    }
}

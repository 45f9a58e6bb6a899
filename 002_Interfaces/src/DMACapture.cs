/*
 * Drives two capture textures that a native plugin fills with video. Start initializes the plugin
 * and creates each texture through GetTexture, which allocates it at 1280x720 and hands its native
 * pointer to the plugin under the same input index. Play marks an input as playing and starts
 * UpdateLoop on the first call, and Stop clears the flag and stops the loop once the play count
 * falls to zero. At each frame end UpdateLoop polls every input's video size. It resizes,
 * announces and re-registers any texture whose size changed, then issues a render event for each
 * playing input.
 */
using UnityEngine;
using System.Collections;
using System; //used for IntPtr
using System.Runtime.InteropServices; //used for DLLImport

public class DMACapture : MonoBehaviour {

    private const string DllName = "privero_Datapath";
    private const int DEFAULT_WIDTH = 1280, DEFAULT_HEIGHT = 720;
    private const int TEXTURE_COUNT = 2;

    #region dll imports
    [DllImport(DllName)]
    private static extern void Initialize();
    [DllImport(DllName)]
    private static extern void Shutdown();
    [DllImport(DllName)]
    private static extern int GetVideoWidth(int input);
    [DllImport(DllName)]
    private static extern int GetVideoHeight(int input);
    [DllImport(DllName)]
    private static extern void SetGrabTextureFromUnity(System.IntPtr texture, int input);
    [DllImport(DllName)]
    private static extern System.IntPtr GetRenderEventFunc();
    #endregion


    
    /// <summary>
    /// Indexed by input number 0 to TEXTURE_COUNT - 1, and the same index is passed to the plugin
    /// for that input.
    /// </summary>
    private Texture2D[] captureTextures = new Texture2D[TEXTURE_COUNT];

    /// <summary>
    /// Play calls minus Stop calls, kept between 0 and TEXTURE_COUNT; it decides when UpdateLoop
    /// starts and stops.
    /// </summary>
    private int _playedTextureCount = 0;
    private bool[] _texturePlayingFlags = new bool[TEXTURE_COUNT];
    
    /// <summary>
    /// Last applied size per input, while updateWidth and updateHeight hold the size just read from
    /// the plugin.
    /// </summary>
    private int[] textureWidth = new int[TEXTURE_COUNT];
    private int[] textureHeight = new int[TEXTURE_COUNT];
    private int[] updateWidth = new int[TEXTURE_COUNT];
    private int[] updateHeight = new int[TEXTURE_COUNT];

    void Start()
    {
        // The plugin is initialized before GetTexture passes it any texture pointer.
        Initialize();

        //create capture textures
        for (int i = 0; i < TEXTURE_COUNT; i++)
        {
            captureTextures[i] = GetTexture(i);
			_texturePlayingFlags[i] = false;
        }
    }

    private IEnumerator UpdateLoop()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();

            //check if new video has changed size
            for (int i = 0; i < TEXTURE_COUNT; i++)
            {
                updateWidth[i] = GetVideoWidth(i);
                updateHeight[i] = GetVideoHeight(i);
                // A reported width or height of 0 never triggers a resize on its own. For example,
                // a 1280x720 texture with a 1920x1080 report is resized, but with a 0x0 report it
                // is kept.
                if ((captureTextures[i].width != updateWidth[i] && updateWidth[i] != 0) ||
                    (captureTextures[i].height != updateHeight[i] && updateHeight[i] != 0))
                {
                    Debug.Log("Resizing texture '" + i + "': " + textureWidth[i] + "x" + textureHeight[i] +
                             " => " + updateWidth[i] + "x" + updateHeight[i]);
                    textureWidth[i] = updateWidth[i];
                    textureHeight[i] = updateHeight[i];
                    // Apply uploads the resized texture, and its native pointer is sent to the
                    // plugin again afterwards so the plugin writes into the resized texture.
                    captureTextures[i].Resize(textureWidth[i], textureHeight[i]);
                    captureTextures[i].Apply();

                    EventAggregator.Instance.Publish<NewExternalTextureMessage>(
                        new NewExternalTextureMessage(i));

                    //resume texturing
                    SetGrabTextureFromUnity(captureTextures[i].GetNativeTexturePtr(), i);
                }
                
                if(_texturePlayingFlags[i])
                {
					// Tell the native plugin that a frame has passed
					GL.IssuePluginEvent(GetRenderEventFunc(), i);
				}
            }
        }
    }

    /// <summary>
    /// textureID must be 0 or 1. UpdateLoop starts only while the count is 0, so only one loop
    /// runs. For example, three Play calls leave the count at 2.
    /// </summary>
    public void Play(int textureID)
    {
        _texturePlayingFlags[textureID] = true;

        if (_playedTextureCount == 0)
        {
            StartCoroutine("UpdateLoop");
        }
        _playedTextureCount++;

        if (_playedTextureCount > TEXTURE_COUNT)
        {
            _playedTextureCount = TEXTURE_COUNT;
        }
    }

    public void Stop(int textureID)
    {
        _texturePlayingFlags[textureID] = false;
        
        _playedTextureCount--;
        if (_playedTextureCount <= 0)
        {
            // Unity's overloaded comparison makes a destroyed component equal null, so
            // StopCoroutine is skipped in that case.
            if (this != null)
            {
                StopCoroutine("UpdateLoop");
            }

            _playedTextureCount = 0;
        }
    }

    public Texture2D GetTexture(int texInput)
    {
        //Create the capture texture if one doesn't exist
        if (captureTextures[texInput] == null)
        {
            textureWidth[texInput] = DEFAULT_WIDTH;
            textureHeight[texInput] = DEFAULT_HEIGHT;
            captureTextures[texInput] = new Texture2D(textureWidth[texInput], textureHeight[texInput], TextureFormat.ARGB32, false);
            if (captureTextures[texInput] == null)
            {
                Debug.LogError("Error creating capture texture '" + texInput + "'.");
            }
            else
            {
                Debug.Log("Capture texture '" + texInput + "' created (" + textureWidth[texInput] + "x" + textureHeight[texInput] + ").");

                //send reference to the newly-created capture texture
                SetGrabTextureFromUnity(captureTextures[texInput].GetNativeTexturePtr(), texInput);
            }
        }
        return captureTextures[texInput];
    }

    void OnDestroy()
    {
        // Releases the plugin when the component is destroyed.
        Shutdown();
    }
}

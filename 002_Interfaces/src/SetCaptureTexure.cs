/*
 * Uses the same size polling as DMACapture, but for a different native plugin and without play
 * control. Start creates both textures as RGB24, registering each native pointer, then runs the
 * endless UpdateLoop. At every frame end the loop resizes any texture whose reported size changed,
 * publishes NewExternalTextureMessage and re-registers its pointer. It then issues one plugin
 * event covering all inputs.
 */
using UnityEngine;
using System.Collections;
using System; //used for IntPtr
using System.Runtime.InteropServices; //used for DLLImport

public class SetCaptureTexure : MonoBehaviour {
	[DllImport ("RenderingPlugin")]
    private static extern int GetVideoWidth(int input);
	[DllImport ("RenderingPlugin")]
    private static extern int GetVideoHeight(int input);
	[DllImport ("RenderingPlugin")]
    private static extern void SetGrabTextureFromUnity(System.IntPtr texture, int input);

	private const int DEFAULT_WIDTH = 1280, DEFAULT_HEIGHT = 720;
	private const int TEXTURE_COUNT = 2;

    /// <summary>
    /// Inside GetTexture the parameter of the same name hides this field.
    /// </summary>
    public int texInput;
    private Texture2D[] captureTextures = new Texture2D[TEXTURE_COUNT];

    private int[] textureWidth = new int[TEXTURE_COUNT];
	private int[] textureHeight = new int[TEXTURE_COUNT];
	private int[] updateWidth = new int[TEXTURE_COUNT];
	private int[] updateHeight = new int[TEXTURE_COUNT];

	// Use this for initialization
	IEnumerator Start () {
        //Create the capture texture if one doesn't exist
        for(int i = 0; i < TEXTURE_COUNT; i++) {
            captureTextures[i] = GetTexture(i);
        }

        // UpdateLoop never ends, so Start stays suspended here.
        yield return StartCoroutine("UpdateLoop");
	}

    private IEnumerator UpdateLoop() {
        while(true) {
            //wait until we've received new frame before updating plugin
            yield return new WaitForEndOfFrame();

            //check if new video has changed size
            for (int i = 0; i < TEXTURE_COUNT; i++)
            {
                updateWidth[i] = GetVideoWidth(i);
                updateHeight[i] = GetVideoHeight(i);
                // As in DMACapture, a reported size of 0 is ignored and never shrinks the texture.
                if ((captureTextures[i].width != updateWidth[i] && updateWidth[i] != 0) || 
	                (captureTextures[i].height != updateHeight[i] && updateHeight[i] != 0))
                {
                    Debug.Log("Resizing texture '"+i+"': " + textureWidth[i] + "x" + textureHeight[i] +
                            " => " + updateWidth[i] + "x" + updateHeight[i]);
                    textureWidth[i] = updateWidth[i];
                    textureHeight[i] = updateHeight[i];
                    // Resizing can change the native pointer, so the pointer is passed to the
                    // plugin again after the message is published.
                    captureTextures[i].Resize(textureWidth[i], textureHeight[i]);
                    captureTextures[i].Apply();

					EventAggregator.Instance.Publish<NewExternalTextureMessage>(
						new NewExternalTextureMessage(i));

                    //resume texturing
                    SetGrabTextureFromUnity(captureTextures[i].GetNativeTexturePtr(), i);
                }
            }

            // Tell the native plugin that a frame has passed
            GL.IssuePluginEvent(0x0002);
        }
    }

    /// <summary>
    /// Lazily creates a 1280x720 RGB24 texture without mipmaps for the input and registers it with
    /// the plugin. Later calls return the existing texture.
    /// </summary>
    public Texture2D GetTexture(int texInput) {
        //Create the capture texture if one doesn't exist
        if(captureTextures[texInput] == null) {
            textureWidth[texInput] = DEFAULT_WIDTH;
            textureHeight[texInput] = DEFAULT_HEIGHT;
            captureTextures[texInput] = new Texture2D(textureWidth[texInput], textureHeight[texInput], TextureFormat.RGB24, false);
            if(captureTextures[texInput] == null) {
                Debug.LogError("Error creating capture texture '"+texInput+"'.");
            }else {
                Debug.Log("Capture texture '" + texInput + "' created (" + textureWidth[texInput] + "x" + textureHeight[texInput] + ").");

                //send reference to the newly-created capture texture
                SetGrabTextureFromUnity(captureTextures[texInput].GetNativeTexturePtr(), texInput );
            }
        }
        return captureTextures[texInput];
    }
}

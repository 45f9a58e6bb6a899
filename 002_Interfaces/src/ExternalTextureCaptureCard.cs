/*
 * Presents one input of a DMACapture component as a movie texture, so capture card video can be
 * shown the way a media file is. Load is a coroutine that finds the VideoTexture shader, reads the
 * input number from the end of the source path, finds or creates the capture component and takes
 * its texture for that input. Each failure is stored as a MediaNotFoundException instead of being
 * thrown and still sets the loaded flag, so callers should check GetMediaNotFoundException once
 * IsLoaded is true. After subscribing, every NewExternalTextureMessage for this input fetches the
 * texture again. Timeline and volume methods do nothing or return fixed values.
 */
using System.Collections;
using UnityEngine;

public class ExternalTextureCaptureCard : IMovieTexture, ISubscriber<NewExternalTextureMessage>
{
    public int Input;
    private Texture2D _captureTexture;
    private Material _material;
    private const int DEFAULT_WIDTH = 1280;
    private const int DEFAULT_HEIGHT = 720;

    private const string SHADER_NAME = "VideoTexture";

    /// <summary>
    /// Set true on success and on every failure, so it marks that loading finished, not that it
    /// worked.
    /// </summary>
    private bool _isLoaded;
    private MediaNotFoundException _mediaNotFoundException = null;

    private DMACapture _captureDevice;

    public ExternalTextureCaptureCard()
    { 
    }

    public Texture GetTexture()
    {
        return _captureTexture;
    }

    public MediaNotFoundException GetMediaNotFoundException()
    {
        return this._mediaNotFoundException;
    }
   
    public void Play()
    {
        // Needs a Load that got as far as the device, because only that sets _captureDevice.
        _captureDevice.Play(this.Input);
    }
        

    public float GetDuration()
    {
        return 0;
    }

    public void Pause()
    {
    }

    public void Stop()
    {
        _captureDevice.Stop(this.Input);
    }

    public void StopAndFreeMemory()
    {
    }

    public bool IsPlaying()
    {
        return true;
    }

    public void SetLoop(bool bloop)
    {
    }

    public void SetVolume(float fVolume)
    {
    }

    public float GetVolume()
    {
       return 1;
    }

    public IEnumerator Load(string SourceFile)
    {
        Shader shader = Resources.Load(SHADER_NAME, typeof(Shader)) as Shader;

        if (shader == null)
        {
            this._mediaNotFoundException = new MediaNotFoundException("Shader could not be Found.");
            this._isLoaded = true;
            yield break;
        }

        this._material = new Material(shader);

        // The input is the text after the last slash, e.g. a source of capture/1 gives 1; with no
        // slash, LastIndexOf returns -1 and the whole string is parsed. TryParse writes 0 into
        // Input even when it fails.
        if(!int.TryParse(SourceFile.Substring(SourceFile.LastIndexOf("/") + 1), out this.Input))
        {
            this._mediaNotFoundException = new MediaNotFoundException("Input " + SourceFile.Substring(SourceFile.LastIndexOf("/") + 1) + " is not a number");
            this._isLoaded = true;
            yield break;
        }
        if(this.Input < 0 || this.Input > 1)
        {
            this._mediaNotFoundException = new MediaNotFoundException("Wrong Input " + SourceFile.Substring(SourceFile.LastIndexOf("/") + 1) + ". Input has to be 0 or 1");
            this._isLoaded = true;
            yield break;
        }

        // Reuses a DMACapture already in the scene; otherwise one is added to the object tagged
        // MainCamera.
        this._captureDevice = GameObject.FindObjectOfType<DMACapture>();
        if (this._captureDevice == null)
        {
            this._captureDevice = GameObject.FindWithTag("MainCamera").AddComponent<DMACapture>();
        }
        if (this._captureDevice == null)
        {
            this._mediaNotFoundException = new MediaNotFoundException("CaptureDevice could not be found");
            this._isLoaded = true;
            yield break;
        }
        this._captureTexture = this._captureDevice.GetTexture(this.Input);

        // The subscription comes before the texture null check, so even after that failure a later
        // message for this input can still supply the texture.
        EventAggregator.Instance.Subscribe<NewExternalTextureMessage>(this);

        if (this._captureTexture == null)
        {
            this._mediaNotFoundException = new MediaNotFoundException("Capture Texture for Input " + Input + " could not be created");
            this._isLoaded = true;
            yield break;
        }

        this._isLoaded = true;
    }

    public void Reload(string sourceFile)
    {
        // Repeats Load's input parsing and texture lookup against the device found earlier, so it
        // needs a prior Load that reached the device. It leaves _isLoaded and the material as they
        // are.
        if (!int.TryParse(sourceFile.Substring(sourceFile.LastIndexOf("/") + 1), out this.Input))
        {
            this._mediaNotFoundException = new MediaNotFoundException("Input " + sourceFile.Substring(sourceFile.LastIndexOf("/") + 1) + " is not a number");
            return;
        }
        if (this.Input < 0 || this.Input > 1)
        {
            this._mediaNotFoundException = new MediaNotFoundException("Wrong Input " + sourceFile.Substring(sourceFile.LastIndexOf("/") + 1) + ". Input has to be 0 or 1");
            return;
        }

        this._captureTexture = this._captureDevice.GetTexture(this.Input); 
        if (this._captureTexture == null)
        {
            this._mediaNotFoundException = new MediaNotFoundException("Capture Texture for Input " + Input + " could not be created");
            return;
        }
    }


    public bool IsLoaded()
    {
        return this._isLoaded;
    }

    public void Unload()
    {
        // Only the flag is cleared; the subscription, texture and material stay in place.
        this._isLoaded = false;
    }

    public GameObject ModuleObject
    {
        get;
        set;
    }

    public Material GetMaterial()
    {
        return this._material;
    }

    public void JumpTo(float time)
    {
    }

    public void ResetJumped()
    {
    }

    public void Reset()
    {
    }

    public float GetPlayPosition()
    {
        return 0;
    }

    public void HandleMessage(NewExternalTextureMessage messsage)
    {
        // Messages for the other input are ignored.
        if (messsage.Input == this.Input)
        {
            this._captureTexture = this._captureDevice.GetTexture(this.Input);
        }
    }

    public void SetPosition(float position)
    {

    }

    public void Update()
    {

    }


}

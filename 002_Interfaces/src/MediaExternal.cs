/*
 * A media component that shows an external capture-card texture. Init reads the XML through the
 * base class and asks PreloadManager to load the source. SetTexture receives the texture and hands
 * its material and texture to the Module on the same GameObject. The playback methods forward to
 * that texture and do nothing until it has been set, while the time-based members are empty or
 * return 0.
 */
using UnityEngine;

public class MediaExternal : MediaComponent, IMediaPlayable
{
    protected ExternalTextureCaptureCard _externalTexture;
    private bool _isPaused = false;
    private Material _material;

    public override void Init(XMLNode mediaNode, string sceneName)
    {
        base.Init(mediaNode, sceneName);
        PreloadManager.Instance.LoadData(MediaSource, "MediaExternal", this, false);
    }

    /// <summary>
    /// The cast yields null for any other texture type, and the following GetMaterial call then
    /// throws.
    /// </summary>
    public virtual void SetTexture(IMovieTexture tex)
    {
        Module m = GetComponent<Module>();
        _externalTexture = tex as ExternalTextureCaptureCard;

        _material = _externalTexture.GetMaterial();

        // For 3D modules, the shader gets the image aspect (width / height, e.g. 1920 / 1080 ≈
        // 1.78) and the mesh aspect from the object's world scale (x / z).
        if (m is Module3D)
        {
            (m as Module3D).SetMaterial(_material);
            (gameObject.GetComponent<Renderer>().material).SetFloat("_AspectImage", (float)(tex.GetTexture().width) / (float)(tex.GetTexture().height));
            (gameObject.GetComponent<Renderer>().material).SetFloat("_AspectMesh", m.transform.lossyScale.x / m.transform.lossyScale.z);
        }

        m.SetTexture(tex.GetTexture(), 0);
        if (m is Module2D)
        {
            (m as Module2D).SetFlipMode(true);
        }

        // Links the texture back to the GameObject that displays it.
        tex.ModuleObject = gameObject;
    }

    public virtual void Play()
    {
        if (_externalTexture == null)
        {
            return;
        }

        _externalTexture.Play();
        _isPaused = false;
    }

    // Will Stop the texture but will be able to return at the same point
    public virtual void Pause()
    {
        if (_externalTexture == null)
        {
            return;
        }

        _externalTexture.Pause();
        _isPaused = true;
    }

    // Will Stop the texture and do not return to it
    public virtual void Stop()
    {
        if (_externalTexture == null)
        {
            return;
        }

        _externalTexture.Stop();
        _isPaused = false;
    }

    /// <summary>
    /// A paused texture also counts as playing, because _isPaused is true only after Pause and is
    /// reset by Play and Stop.
    /// </summary>
    public bool IsPlaying()
    {
        return _externalTexture != null && (_externalTexture.IsPlaying() || _isPaused);
    }

    public virtual void SetLoop(bool bloop)
    {
        if (_externalTexture == null)
        {
            return;
        }

        _externalTexture.SetLoop(bloop);
    }

    public virtual void SetVolume(float fVolume)
    {
        if (_externalTexture == null)
        {
            return;
        }

        _externalTexture.SetVolume(fVolume);
    }

    /// <summary>
    /// Stops capture whenever the component or its GameObject is disabled.
    /// </summary>
    protected virtual void OnDisable()
    {
        Stop();
    }

    #region FakeMedia
    public float GetDuration()
    {
        return 0;
    }

    public void JumpTo(float time)
    {
    }

    public void ResetJumped()
    {
    }
    #endregion

    public void Reset()
    {
        ResetJumped();
        Stop();
    }

    public void SetPosition(float position)
    {
    }
}

using UnityEngine;

/// <summary>
/// Lazy singleton over the current Android activity; every call forwards to a Java method of the
/// same name.
/// </summary>
public class GCNativeVLC
{

    private AndroidJavaClass jc;
    private AndroidJavaObject jo;

    private float _volume;
    private long _length = -1;
    private bool _deinterlace;
    private string _deinterlaceType = "blend";
    private string _url = string.Empty;
    private int _teletext = 100;
    private int _width;
    private int _height;
    private int _positionX;
    private int _positionY;
   
    private static GCNativeVLC _instance = null;

    private GCNativeVLC() {}

    public static GCNativeVLC getInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GCNativeVLC();
                _instance.Init();
            }

            return _instance;
        }
    }

    public void Init()
    {
        jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
    }

    public void Play()
    {
        jo.Call("Play");
    }

    public void Pause()
    {
        jo.Call("Pause");
    }

    public void Stop()
    {
        jo.Call("Stop");
    }

    public long Duration
    {
        get
        {
            return jo.Call<long>("Duration");
        }
    }

    public float Volume
    {
        get
        {
            return _volume;
        }

        set
        {
            this._volume = value;
            // The Java side receives the volume as an integer percent, for example 0.75 becomes
            // 75.
            jo.Call("Volume", (int)(_volume * 100));
        }
    }

    public int Teletext
    {
        get
        {
            return _teletext;
        }

        set
        {
            this._teletext = value;
            jo.Call("Teletext", _teletext);
        }
    }

    public void SetVLCDeinterlace(bool deinterlace, string deinterlaceType)
    {
        this._deinterlace = deinterlace;
        this._deinterlaceType = deinterlaceType;
        jo.Call("SetDeinterlace", deinterlace);
        jo.Call("SetDeinterlaceType", deinterlaceType);
    }

    public void SetUrl(string url)
    {
        this._url = url;
        jo.Call("SetUrl", url);
    }


    public void ToggleTeletext()
    {
        jo.Call("ToggleTeletext");
    }

    /// <summary>
    /// w and h are percentages of the screen. Example: 50 on a 1920-pixel-wide screen gives 960.
    /// The stored percentages are used later to position the surface.
    /// </summary>
    public void SetVLCSurfaceSize(int w, int h)
    {
        this._width = w;
        this._height = h;
        w = (int)((Display.main.systemWidth / 100f) * w);
        h = (int)((Display.main.systemHeight / 100f) * h);
        Debug.Log("SetVLCSurfaceSize w: " + w + " h: " + h);
        // Surface changes are posted to the Android UI thread.
        jo.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            jo.Call("SetVLCSurfaceSize", new int[2] { w, h });
        }));
    }

    public void SetVLCSurfacePosition(int x, int y)
    {
        this._positionX = x;
        this._positionY = y;
        // -1 selects a default: x becomes 0 and y puts the surface on the bottom edge using the
        // last height set. Example: height 720 with a surface height of 25 gives y = 540.
        if (x == -1)
        {
            x = 0;
        }
        if (y == -1)
        {
            y = (int)(Display.main.systemHeight - ((Display.main.systemHeight/ 100f) * _height));
        }
        Debug.Log("SetVLCSurfacePosition x: " + x + " y: " + y);

        jo.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            jo.Call("SetVLCSurfacePosition", new int[2] { x, y });
        }));
        
    }

    public void PauseUnity()
    {
        VariableDatabase.getInstance.SetValue("highperformance", "false");
        jo.Call("PauseUnity");
    }
}

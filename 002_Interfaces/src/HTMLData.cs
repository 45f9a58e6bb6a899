/// <summary>
/// Displays SourceFile through a UWKWebView added to the scene object named _LOADED_ASSETS. The
/// view is sized by integer width and height looked up in VariableDatabase under keys formed from
/// the source path plus a fixed suffix, so Load reads those dimensions before it creates the view.
/// Completion is event driven: the LoadFinished handler takes the view's web texture, passes it to
/// each waiting MediaHTML and sets Loaded, and later receivers get the texture at once. Unload
/// detaches the handler before destroying the view.
/// </summary>
public class HTMLData : LoadedData
{
    protected UnityEngine.Texture2D _Texture;
    protected UWKWebView _WebView;
    protected UnityEngine.GameObject _GameObject;
    protected int _Width;
    protected int _Height;
	
	public override void Load()
	{
        _GameObject = UnityEngine.GameObject.Find("_LOADED_ASSETS");
        UnLoaded = false;
        GetWebViewDimension();
        LoadHTML();
    }

    public override void AddReceivingObject(object obj)
    {
        if (Loaded)
            SetTextureInMedia(obj as MediaHTML);
        else
            base.AddReceivingObject(obj);
    }

    void LoadHTML()
    {
        _WebView = UWKWebView.AddToGameObject(_GameObject, SourceFile, _Width, _Height);
        _WebView.LoadFinished += this.webView_LoadFinished;
    }

    private void GetWebViewDimension()
    {
        string keyWidht = SourceFile + "_" + "WebViewWidht";
        string keyHeight = SourceFile + "_" + "WebViewHeight";

        _Width = global::VariableDatabase.getInstance.GetValue<int>(keyWidht);
        _Height = global::VariableDatabase.getInstance.GetValue<int>(keyHeight);
    }

    public override object GetData()
	{
		return _Texture;
	}
	
	public override void Unload()
	{
		_Texture = null;
		if (_WebView != null)
		{
			_WebView.LoadFinished -= this.webView_LoadFinished;
			UnityEngine.Object.Destroy(_WebView);
			_WebView = null;
		}
		UnLoaded = true;
	}

    protected virtual void SetTextureInMedia(MediaHTML image)
    {
        image.SetTexture(_Texture);
    }

    void webView_LoadFinished(UWKWebView view)
    {
        _Texture = _WebView.WebTexture;

        foreach (object obj in ReceivingObjects)
            SetTextureInMedia(obj as MediaHTML);

        Loaded = true;
    }
}

/*
 * Shows a banner ad inside a button and refreshes it on a timer. RequestAdResponseCallback routes
 * each ad response by kind. Image ads are downloaded over HTTP and decoded in GetAdImageResponse
 * as JPG/PNG textures or GIF frames. Rich media HTML goes into a shared web view, whose load and
 * JavaScript events rebuild the content as an iframe and reset its margins. Paint runs each frame:
 * it steps GIF frames, copies the web view texture into the button, and decides when a new ad is
 * requested. Beacon URLs are sent only after _adsDisplayed turns true, which Paint or
 * RequestBannerAd sets once _adsLoaded is true.
 */
using BestHTTP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using UnityEngine;

public class Module2DAdBanner : Module2DButton
{
	/// <summary>
	/// Renderer shared by every ad type; each creative writes its texture into slots 1, 2 and 3
	/// together.
	/// </summary>
	private RenderParamsButton _renderParamsButton;
	private string _text;
	private bool _repeat;
	/// <summary>
	/// Click-through target of the current image ad; OpenAdURL does nothing while it is null.
	/// </summary>
	private Uri _adURL;
	/// <summary>
	/// True once a creative's texture is ready; it is what lets _adsDisplayed become true and
	/// release waiting beacon coroutines.
	/// </summary>
	private bool _adsLoaded;

	private bool _adsDisplayed;
	/// <summary>
	/// Realtime of the last ad request or GIF load; Paint measures the periodic refresh from here.
	/// </summary>
	private float _adTimeStamp;
	/// <summary>
	/// Seconds between automatic refreshes while no timed request is running; the "interval" XML
	/// tag replaces it.
	/// </summary>
	private float _adTimeInterval = 60f;
	/// <summary>
	/// Absolute realtime at which the current RequestBannerAd window ends; -1 until one is made.
	/// </summary>
	private float _adDisplayUntil = -1f;
	/// <summary>
	/// Kept so Paint can re-request with the same duration after an unsupported image format.
	/// </summary>
	private float _requestedAdDisplayTime = -1f;
	/// <summary>
	/// While true, Paint skips the interval refresh and waits for _adDisplayUntil instead.
	/// </summary>
	private bool _adRequested;
	private bool _adAvailable;
	private int _gifIndex;
	private float _gifTimeStamp;
	private bool _adIsGIF;
	private bool _adIsRichMedia;

	private bool _bFirstPaint = true;
	/// <summary>
	/// False after an image URL with an unrecognised extension, which makes Paint re-request when
	/// the window ends.
	/// </summary>
	private bool _adFormatSupported = true;

	private LayoutParams _paramsFocus;
	private RenderParamsFocusTexture _renderParamsFocusTexture;

	/// <summary>
	/// Last position reported through PositionCallback; reset to (-1,-1) when hidden.
	/// </summary>
	protected Vector2 _RenderPosition = new Vector2(-1f, -1f);

	/// <summary>
	/// Beacons of a rich media ad, sent after the web view finishes loading it.
	/// </summary>
	private List<Uri> _htmlAdBeacons = new List<Uri>();

	/// <summary>
	/// Init looks this name up first, so banners reuse one web view object when it already exists.
	/// </summary>
	private const string _webViewGameObjectName = "WebViewGameObject";
	private List<UniGif.GifTexture> _gifTexList = new List<UniGif.GifTexture>();
	private UWKWebView _uwkWebView;
	/// <summary>
	/// Text after '?' in the last JavaScript message; StartExtracting waits for it and clears it
	/// after use.
	/// </summary>
	private string _originalAdress;
	private bool _scriptAdded;
	/// <summary>
	/// Tells the next load-finished event that the rebuilt iframe is loaded and margins must be
	/// reset.
	/// </summary>
	private bool _originalLoaded;
	private string _iframe = string.Empty;
	/// <summary>
	/// True from the margin reset until the evaluation callback shows the web view.
	/// </summary>
	private bool _settingMargin;
	/// <summary>
	/// Frames left for which DraufBallern reapplies the zero body margin.
	/// </summary>
	private int _draufBallern;

	public Module2DAdBanner()
	{
	}

	/// <summary>
	/// Clearing _adAvailable first means a NONE or null reply leaves RequestBannerAd free to ask
	/// again.
	/// </summary>
	private void RequestAdResponseCallback(Smaato.MediaType type, Dictionary<string, object> infos)
	{
		this._adAvailable = false;
		if ((type == Smaato.MediaType.NONE) || (infos == null))
		{
			Debug.Log("Module2DAdBanner No ad available");
		}
		else
		{
			Debug.Log("Module2DAdBanner Ad info received");
			if (type == Smaato.MediaType.IMG)
			{
				Debug.Log("Module2DAdBanner Ad type: IMG");
				this._adIsRichMedia = false;
				// Values are cast with as, so a value of another type becomes null; a missing key
				// throws from the dictionary indexer.
				Uri adSource = infos["imageURL"] as Uri;
				Uri destinationUri = infos["destinationURL"] as Uri;
				List<Uri> beaconURIs = infos["beaconURIs"] as List<Uri>;
				// Without an image source the button gets a fully transparent 1x1 texture, and
				// _adAvailable stays false.
				if (adSource == null)
				{
					Texture2D transparentTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
					transparentTexture.SetPixel(0, 0, new Color(0f, 0f, 0f, 0f));
					transparentTexture.Apply();
					this._renderParamsButton.SetTexture(transparentTexture, 1);
					this._renderParamsButton.SetTexture(transparentTexture, 2);
					this._renderParamsButton.SetTexture(transparentTexture, 3);
				}
				else
				{
					this._adURL = destinationUri;
					// The image arrives asynchronously; GetAdImageResponse picks the decoder from
					// the URL extension.
					HTTPRequest request = new HTTPRequest(adSource, new OnRequestFinishedDelegate(this.GetAdImageResponse));
					request.Send();
					// Starts now but sends nothing until the ad is displayed.
					Coroutiner.Instance.StartNonMonoCoroutine(this.LoadBeacons(beaconURIs));
					this._adAvailable = true;
				}
			}
			else if (type == Smaato.MediaType.RICHMEDIA)
			{
				Debug.Log("Module2DAdBanner Ad type: RICHMEDIA");
				this._adIsRichMedia = true;
				this._adIsGIF = false;
				// The jsLink string is loaded as HTML into the web view, which stays hidden until
				// UWK_OnLoadFinised shows it.
				string link = (string) infos["jsLink"];
				this._draufBallern = 0;
				this._htmlAdBeacons = new List<Uri>();
				// Beacons are optional here; without them the list stays empty.
				if (infos.ContainsKey("beaconURIs"))
				{
					this._htmlAdBeacons = infos["beaconURIs"] as List<Uri>;
				}
				this._uwkWebView.Hide();
				this._uwkWebView.LoadHTML(link, String.Empty);
				// Reset so the next load-finished event starts iframe extraction and fires the
				// beacons.
				this._scriptAdded = false;
				this._adAvailable = true;
			}
		}
	}

	public void GetAdImageResponse(HTTPRequest req, HTTPResponse resp)
	{
		// Extension match ignores case, so "banner.PNG" takes the JPG/PNG branch.
		string imageUrl = resp.baseRequest.CurrentUri.ToString();
		if (imageUrl.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || imageUrl.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
		{
			this._adFormatSupported = true;
			this._adIsGIF = false;
			// LoadImage resizes the texture to the decoded image, so 300x250 is only the starting
			// size.
			Texture2D adTexture = new Texture2D(300, 250);
			adTexture.LoadImage(resp.Data);
			this._renderParamsButton.SetTexture(adTexture, 1);
			this._renderParamsButton.SetTexture(adTexture, 2);
			this._renderParamsButton.SetTexture(adTexture, 3);
			this._adsLoaded = true;
		}
		else if (imageUrl.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
		{
			this._adFormatSupported = true;
			this._adIsGIF = true;
			Debug.Log("Module2DAdBanner ad is GIF");
			// _adsLoaded is set later by GifAnimationLoadedCallback, after the frames are decoded.
			Coroutiner.Instance.StartNonMonoCoroutine(this.LoadGifAnimation(imageUrl, new Action(this.GifAnimationLoadedCallback)));
		}
		else
		{
			// A white 1x1 texture stands in, and _adsLoaded stays false, so no beacons are
			// released.
			this._adFormatSupported = false;
			this._adIsGIF = false;
			Texture2D whiteTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			whiteTexture.SetPixel(0, 0, new Color(1f, 1f, 1f, 1f));
			whiteTexture.Apply();
			this._renderParamsButton.SetTexture(whiteTexture, 1);
			this._renderParamsButton.SetTexture(whiteTexture, 2);
			this._renderParamsButton.SetTexture(whiteTexture, 3);
		}
	}

	private void GifAnimationLoadedCallback()
	{
		if (this._gifTexList.Count > 0)
		{
			// Both timers restart, so the refresh interval and the first frame delay count from
			// when the GIF appears.
			this._adTimeStamp = Time.realtimeSinceStartup;
			this._gifTimeStamp = Time.realtimeSinceStartup;
			this._gifIndex = 0;
			this._renderParamsButton.SetTexture(this._gifTexList[0].m_texture2d, 1);
			this._renderParamsButton.SetTexture(this._gifTexList[0].m_texture2d, 2);
			this._renderParamsButton.SetTexture(this._gifTexList[0].m_texture2d, 3);
		}
		// Set even when decoding gave no frames; Paint's GIF branch then draws nothing.
		this._adsLoaded = true;
	}

	private IEnumerator LoadBeacons(List<Uri> beaconURIs)
	{
		Debug.Log("Module2DAdBanner LoadBeacons");
		// Polls once per frame; if the ad is never displayed, the coroutine keeps waiting.
		while (!this._adsDisplayed)
		{
			yield return null;
		}
		Debug.Log("Module2DAdBanner Requesting Beacons");
		foreach (Uri beaconUri in beaconURIs) 
		{
			HTTPRequest beaconRequest = new HTTPRequest(beaconUri, this.RequestBeaconCallback);
			beaconRequest.Send();
			Debug.Log("Module2DAdBanner Requesting beacon: " + beaconUri);
		}
		yield break;
	}

	private void RequestBeaconCallback(HTTPRequest req, HTTPResponse resp)
	{
		// Beacon responses are only logged.
		Debug.LogWarning("Module2DAdBanner Beacon response: " + resp.DataAsText);
	}

	public void OpenAdURL()
	{
		if (this._adURL != null)
		{
			Application.OpenURL(this._adURL.ToString());
		}
	}

	/// <summary>
	/// Starts a timed display; ignored while an earlier timed request is running with an ad
	/// available. Example: displayTime 10 at realtime 100 gives _adDisplayUntil 110, and Paint
	/// suppresses the interval refresh until then.
	/// </summary>
	public void RequestBannerAd(float displayTime)
	{
		if (!this._adRequested || !this._adAvailable)
		{
			this._adsLoaded = false;
			this._adsDisplayed = false;
			Smaato.getInstance.RequestAd(new Smaato.OnResponseDelegate(this.RequestAdResponseCallback));
			this._adTimeStamp = Time.realtimeSinceStartup;
			this._adDisplayUntil = displayTime + Time.realtimeSinceStartup;
			this._requestedAdDisplayTime = displayTime;
			this.SetVisible(true);
			this._adRequested = true;
			if (_adsLoaded)
			{
				_adsDisplayed = true;
			}
		}
	}

	public override void Init(XMLNode node)
	{
		string focusStyle = string.Empty;
		// Created before base.Init, since this class's overrides such as SetColor2D dereference
		// these objects.
		this._renderParamsButton = new RenderParamsButton(null, null, null, false);
		this._renderParamsFocusTexture = new RenderParamsFocusTexture();
		base.Init(node);
		if (XMLPropertyManager.getInstance.hasTag(node, "text"))
		{
			this._text = XMLPropertyManager.getInstance.GetString(node, "text");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "repeat"))
		{
			this._repeat = XMLPropertyManager.getInstance.GetBool(node, "repeat");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "interval"))
		{
			// Read as an integer but kept as float seconds.
			this._adTimeInterval = XMLPropertyManager.getInstance.GetInt(node, "interval");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "focusStyle"))
		{
			focusStyle = XMLPropertyManager.getInstance.GetString(node, "focusStyle");
		}
		this._renderParamsButton.SetGUIContent(new GUIContent(this._text));
		this._renderParamsButton.SetHandler(new IntDelegate(this.ClickHandler));
		this._renderParamsButton.SetRepeat(this._repeat);
		this._renderParamsButton.SetPhase(this._enabled);
		this._renderParamsButton.SetPositionDelegate(new Vector2Delegate(this.PositionCallback));
		bool alphaBlend = (bool)this._PropertyDictionary["alphaBlend"];
		this._renderParamsButton.SetAlphaBlend(alphaBlend);
		this._adFormatSupported = true;
		// Starts true with an empty frame list, so the GIF branch in Paint stays idle until frames
		// exist.
		this._adIsGIF = true;
		this._renderParamsFocusTexture.SetStyle(focusStyle);
		this._adTimeStamp = Time.realtimeSinceStartup;
		// Event handlers are attached only when the component is newly added, so a banner that
		// reuses an existing web view registers no handlers of its own.
		GameObject go = GameObject.Find(_webViewGameObjectName);
		if (go == null)
		{
			go = new GameObject(_webViewGameObjectName);
		}
		this._uwkWebView = go.GetComponent<UWKWebView>();
		if (this._uwkWebView == null)
		{
			string fileUrl = string.Empty;
			this._uwkWebView = UWKWebView.AddToGameObject(go, fileUrl, 300, 250);
			this._uwkWebView.SetAlphaMask(true);
			this._uwkWebView.ScrollSensitivity = 0f;
			this._uwkWebView.SetZoomFactor(0.938f);
			this._uwkWebView.LoadFinished += new LoadFinishedDelegate(this.UWK_OnLoadFinised);
			this._uwkWebView.JSMessageReceived += new JSMessageReceivedDelegate(this.UWK_OnJavaScriptMessageReceived);
		}
		// True at start, so the first visible Paint marks the banner displayed.
		this._adsLoaded = true;
	}

	public override void OnScreenSizeChanged()
	{
		base.OnScreenSizeChanged();
	}

	/// <summary>
	/// Reapplies the zero margin once per frame; with the count at 10 that is ten evaluations over
	/// ten frames.
	/// </summary>
	private IEnumerator DraufBallern()
	{
		while (this._draufBallern > 0)
		{
			this._draufBallern--;
			string marginRemoverJS = "document.body.style.margin='0px';";
			this._uwkWebView.EvaluateJavascript(marginRemoverJS, null);
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

	private IEnumerator LoadGifAnimation(string url, Action callack)
	{
		WWW request = new WWW(url);
		// Yields once per frame until the download finishes.
		while (!request.isDone)
		{
			yield return 0;
		}
		int collapsePixels = 0;
		int width = 0;
		int height = 0;
		// Replaces the frame list with every decoded frame, using point filtering and clamped
		// wrapping.
		this._gifTexList = UniGif.GetTextureList(request.bytes, ref width, ref height, ref collapsePixels, FilterMode.Point, TextureWrapMode.Clamp, true);
		callack();
		yield break;
	}

	public override void Paint(LayoutEngine layout)
	{
		if (!base.gameObject.activeInHierarchy)
		{
			return;
		}
		if (!this.HasRight())
		{
			return;
		}
		base.Paint(layout);
		// On first paint, the focus overlay copies the button's layout with margins and relative
		// offsets zeroed, so it lies exactly over the button.
		if (this._bFirstPaint)
		{
			this._renderParamsFocusTexture.Size = this.SizeReal;
			this._renderParamsFocusTexture.Position = this.GetCurrentPosition();
			this._paramsFocus = new LayoutParams(base.LayoutParams);
			this._paramsFocus.SetPositioning("relative");
			this._paramsFocus.SetMarginTop("0");
			this._paramsFocus.SetMarginBottom("0");
			this._paramsFocus.SetMarginLeft("0");
			this._paramsFocus.SetMarginRight("0");
			this._paramsFocus.SetRelativeX("0");
			this._paramsFocus.SetRelativeY("0");
			this._bFirstPaint = false;
		}
		if (this._text != null)
		{
			this._renderParamsButton.SetText(StringDatabase.getInstance.GetDatabaseString(this._text));
		}
		layout.AddLayoutElement(base.Parent, base.LayoutName, "button", base.LayoutParams, this._renderParamsButton, new LayoutObject.LayoutInfoCallback(base.OnLayoutInfo));
		// The focus overlay is added only when IsActive returns false.
		if (!this.IsActive())
		{
			layout.AddLayoutElement(base.Parent, base.LayoutName + "_focused", "image", this._paramsFocus, this._renderParamsFocusTexture, null);
		}
		if (this._paintVisible)
		{
			// The web view texture is set each visible paint for rich media ads; image and GIF ads
			// keep their own textures.
			if (this._adIsRichMedia)
			{
				this.SetTexture(this._uwkWebView.WebTexture, 1);
				this.SetTexture(this._uwkWebView.WebTexture, 2);
				this.SetTexture(this._uwkWebView.WebTexture, 3);
			}
			// A frame is drawn once the delay of the frame at _gifIndex has passed, and then the
			// index advances, wrapping to 0 after the last. Example: with 3 frames at 0.1 s, index
			// 2 is drawn after 0.1 s and the index becomes 0.
			if (this._adIsGIF && this._adsLoaded && (this._gifTexList.Count > 0))
			{
				float frameElapsed = Time.realtimeSinceStartup - this._gifTimeStamp;
				if ((frameElapsed > this._gifTexList[this._gifIndex].m_delaySec) && (this._gifTexList.Count > 0))
				{
					this._renderParamsButton.SetTexture(this._gifTexList[this._gifIndex].m_texture2d, 1);
					this._renderParamsButton.SetTexture(this._gifTexList[this._gifIndex].m_texture2d, 2);
					this._renderParamsButton.SetTexture(this._gifTexList[this._gifIndex].m_texture2d, 3);
					this._gifTimeStamp = Time.realtimeSinceStartup;
					this._gifIndex++;
					this._gifIndex = this._gifIndex >= this._gifTexList.Count ? 0 : this._gifIndex;
				}
			}
			// When the timed window ends, an unsupported format triggers an immediate re-request
			// with the same duration; otherwise the window just closes and interval refreshes
			// resume.
			if (this._adRequested)
			{
				if (Time.realtimeSinceStartup >= this._adDisplayUntil)
				{
					if (!this._adFormatSupported)
					{
						this._adFormatSupported = true;
						this._adRequested = false;
						this.RequestBannerAd(this._requestedAdDisplayTime);
					}
					else
					{
						_adRequested = false;
					}
				}
			}
			else
			{
				// With the default 60 s interval, an ad shown at realtime 100 is replaced at or
				// after 160.
				float adElapsed = Time.realtimeSinceStartup - this._adTimeStamp;
				if (adElapsed >= this._adTimeInterval)
				{
					this._adsLoaded = false;
					this._adsDisplayed = false;
					Debug.LogWarning("Module2DAdBanner Requesting new ad");
					Smaato.getInstance.RequestAd(new Smaato.OnResponseDelegate(this.RequestAdResponseCallback));
					this._adTimeStamp = Time.realtimeSinceStartup;
				}
				if (_adsLoaded)
				{
					_adsDisplayed = true;
				}
			}
		}
	}

	protected override void SetColor2D(Color color2D)
	{
		this._renderParamsButton.SetColor2D(color2D);
	}

	public override float GetAlpha()
	{
		return this._renderParamsButton.GetAlpha();
	}

	public override void SetAlpha(float alpha)
	{
		this._renderParamsButton.SetAlpha(alpha);
	}

	public override void SetText(string text)
	{
		this._renderParamsButton.SetText(text);
	}

	protected override void SetOffset(Transform trans)
	{
		this._renderParamsButton.SetOffset(trans);
		this._renderParamsFocusTexture.SetOffset(trans);
	}

	public override void OnSetRenderPriority(int nRenderPriority)
	{
		this._renderParamsButton.SetRenderPriority(nRenderPriority);
		// The focus texture gets a priority one higher than the button's.
		this._renderParamsFocusTexture.SetRenderPriority(nRenderPriority + 1);
	}

	protected override void SetTransformAnchor(int anchor)
	{
		this._renderParamsButton.SetTransformAnchor(anchor);
	}

	public override void SetLayer(int layer)
	{
		this._renderParamsButton.SetLayer(layer);
	}

	public override void SetPhase(bool phase)
	{
		base.SetPhase(phase);
		this._renderParamsButton.SetPhase(phase);
	}

	public override void SetTexture(Texture texture, int id)
	{
		this._renderParamsButton.SetTexture(texture, id);
	}

	protected override void SetContentOffset(Vector2 contentOffset)
	{
		this._renderParamsButton.SetContentOffset(contentOffset);
	}

	protected override void SetStyle(string style)
	{
		this._renderParamsButton.SetStyle(style);
	}

	protected override void SetScaleMode()
	{
		ScaleMode scaleMode = (ScaleMode)this._PropertyDictionary["scaleMode"];
		this._renderParamsButton.SetScaleMode(scaleMode);
	}

	public override void SetFocus()
	{
		base.SetFocus();
		this._renderParamsButton.SetFocus(true);
		this._renderParamsFocusTexture.SetFocus(true);
	}

	public override void RemoveFocus()
	{
		base.RemoveFocus();
		this._renderParamsButton.SetFocus(false);
		this._renderParamsFocusTexture.SetFocus(false);
	}

	public override void Activate()
	{
		this.ClickHandler(0);
	}

	public override void ClickHandler(int userdata = 0)
	{
		base.ClickHandler(0);
	}

	protected override void InitializeColorAndAlpha(XMLNode node)
	{
		Color color = Color.white;
		if (XMLPropertyManager.getInstance.hasTag(node, "color"))
		{
			color = XMLPropertyManager.getInstance.GetColor(node, "color");
		}
		if (XMLPropertyManager.getInstance.hasTag(node, "alpha"))
		{
			color.a = XMLPropertyManager.getInstance.GetFloat(node, "alpha");
		}
		this._PropertyDictionary.Add("color", color);
		this.SetColor2D(color);
	}

	public override void SetLastBoxElement(bool last)
	{
		this._renderParamsButton.SetLastBoxElement(last);
	}

	public override RenderParamsButton GetRenderparams<RenderParamsButton>()
	{
		return (this._renderParamsButton as RenderParamsButton);
	}

	public override void SetVisible(bool visible)
	{
		// Hiding also hides the shared web view and forgets the last render position.
		if (!visible)
		{
			this._RenderPosition = new Vector2(-1f, -1f);
			this._uwkWebView.Hide();
		}
		base.SetVisible(visible);
	}

	public void PositionCallback(Vector2 position)
	{
		this._RenderPosition = position;
	}

	public void ExtractURL()
	{
		// The script reads the first iframe's src attribute. StartExtracting then waits until
		// UWK_OnJavaScriptMessageReceived fills _originalAdress.
		string javaScript = "var iframe = document.getElementsByTagName('iframe')[0];" + "var src = iframe.getAttribute('src');";
		this._uwkWebView.SendJSMessage(javaScript);
		Coroutiner.Instance.StartNonMonoCoroutine(this.StartExtracting());
	}

	public IEnumerator StartExtracting()
	{
		while (string.IsNullOrEmpty(this._originalAdress))
		{
			yield return null;
		}
		Debug.Log("Module2DAdBanner Loading from URL: " + this._originalAdress);
		// The address is escaped so quotes or angle brackets cannot break out of the src
		// attribute; 300x250 matches the web view size.
		this._iframe = "<iframe src=\"" + SecurityElement.Escape(this._originalAdress) + "\" width=\"300\" height=\"250\" marginwidth=\"0\" marginheight=\"0\" frameborder=\"0\" scrolling=\"no\" style=\"-webkit-transform:scale(0.75);-moz-transform-scale(0.75);\"></iframe>";
		this._uwkWebView.LoadHTML(this._iframe, null);
		// _originalLoaded makes the next load-finished event reset margins, and clearing the
		// address makes a later extraction wait for a fresh message.
		this._originalLoaded = true;
		this._originalAdress = null;
		yield break;
	}

	/// <summary>
	/// Each finished load shows the web view. The first load of the ad HTML fires the beacons and
	/// starts extraction. The load of the rebuilt iframe zeroes the body margin, both once now and
	/// repeatedly through DraufBallern.
	/// </summary>
	private void UWK_OnLoadFinised(UWKWebView uwkWebView)
	{
		Debug.LogError("UWK_OnLoadFinised");
		this._uwkWebView.Show();
		if (this.IsVisible() && !this._scriptAdded)
		{
			this._scriptAdded = true;
			this._adsLoaded = true;
			Coroutiner.Instance.StartNonMonoCoroutine(this.LoadBeacons(this._htmlAdBeacons));
			this._iframe = string.Empty;
			this.ExtractURL();
		}
		if (this._originalLoaded && this.IsVisible())
		{
			Debug.LogError("Magic");
			string javaScript = "document.body.style.margin='0px';";
			this._uwkWebView.EvaluateJavascript(javaScript, new JSEvalDelegate(this.UWK_OnEvaluateJavaScriptFinished));
			this._draufBallern = 10;
			base.StartCoroutine(this.DraufBallern());
			this._settingMargin = true;
			this._originalLoaded = false;
		}
	}

	private void UWK_OnEvaluateJavaScriptFinished(string javaScript)
	{
		Debug.Log("UWK_OnEvaluateJavaScriptFinished");
		if (this._settingMargin && this.IsVisible())
		{
			this._uwkWebView.Show();
			this._settingMargin = false;
		}
	}

	private void UWK_OnJavaScriptMessageReceived(UWKWebView uwkWebView, string message, string json, Dictionary<string, object> values)
	{
		Debug.LogError("JavaScriptMessage Received: " + message);
		// Takes the text after the first '?'; with no '?', IndexOf gives -1 and the whole message
		// is used. Example: "src?abc" gives "abc".
		int index = message.IndexOf('?');
		this._originalAdress = message.Substring(index + 1);
	}
}

// Stand-in for the uWebKit browser plugin (a web engine that renders pages into textures): it
// renders nothing; a page "loads" on the next frame into a blank texture of the asked size.
using System.Collections;
using UnityEngine;

public delegate void LoadFinishedDelegate(UWKWebView view);
public delegate void JSMessageReceivedDelegate(UWKWebView view, string message, string json, System.Collections.Generic.Dictionary<string, object> values);
public delegate void JSEvalDelegate(string result);

public class UWKWebView : MonoBehaviour
{
    public event LoadFinishedDelegate LoadFinished;
    /// <summary>Never raised: there is no page script to send messages.</summary>
    public event JSMessageReceivedDelegate JSMessageReceived;

    public float ScrollSensitivity;

    public void SetAlphaMask(bool enabled) { }
    public void SetZoomFactor(float zoom) { }
    public void Hide() { }
    public void Show() { }

    /// <summary>"Loads" the markup on the next frame, like a URL.</summary>
    public void LoadHTML(string html, string baseUrl)
    {
        StartCoroutine(FinishLoading());
    }

    /// <summary>No script engine: the callback (if any) gets an empty result on the next frame.</summary>
    public void EvaluateJavascript(string javaScript, JSEvalDelegate callback)
    {
        if (callback != null) StartCoroutine(EvalDone(callback));
    }

    /// <summary>No script engine: the message is dropped.</summary>
    public void SendJSMessage(string message) { }

    private IEnumerator EvalDone(JSEvalDelegate callback)
    {
        yield return null;
        callback(string.Empty);
    }

    public Texture2D WebTexture;

    public static UWKWebView AddToGameObject(GameObject gameObject, string url, int width, int height)
    {
        UWKWebView view = gameObject.AddComponent<UWKWebView>();
        view.WebTexture = new Texture2D(width, height);
        view.StartCoroutine(view.FinishLoading());
        return view;
    }

    private IEnumerator FinishLoading()
    {
        yield return null;
        if (LoadFinished != null)
            LoadFinished(this);
    }
}

using UnityEngine;
using Interfaces.Adaptation;

/// <summary>
/// this class is used to control the player with a webpage or via the javascript webplayer wrapper
/// </summary>
public class WebPageController : MonoBehaviour, IController
{
    /// <summary>
    /// a IAsyncResult method for assyncron parameter adaptation
    /// </summary>
    private System.AsyncCallback _adaptationInterfaceCallback;

    /// <summary>
    /// the result string of an assyncron parameter adaptation
    /// </summary>
    private string _newXmlContent;

    /// <summary>
    /// the used player class
    /// </summary>
    private PlayerBase _playerBase;

    /// <summary>
    /// The callback delegate is created once here, so every async adaptation reuses the same
    /// instance.
    /// </summary>
    private void Start()
    {
        _playerBase = this.GetComponent<PlayerBase>();
        _newXmlContent = string.Empty;
        this._adaptationInterfaceCallback = new System.AsyncCallback(this.AdaptationInterfaceCallback);
    }

    /// <summary>
    /// sets the external path
    /// </summary>
    /// <param name="externalPath">the path, we should insert the visualsDataset.xml</param>
    public void SetExternalPath(string externalPath)
    {
        _playerBase.SetExternalPath(externalPath);
    }

    /// <summary>
    /// can be used to set the playlist file name (e.g InvasiveCatalog00225.xml)
    /// </summary>
    ///  <param name="playlist">any kind of playlist (playlist names are unique)</param>
    public void SetPlaylist(string playlist)
    {
        _playerBase.SetPlaylist(playlist);
    }

    /// <summary>
    /// starts playing the player
    /// </summary>
    public void Play()
    {
        _playerBase.Play();
    }

    /// <summary>
    /// stops the playback of the player
    /// </summary>
    public void Stop()
    {
        _playerBase.Stop();
    }

    /// <summary>
    /// pauses the playback of the player
    /// </summary>
    public void Pause()
    {
        _playerBase.Pause();
    }

    /// <summary>
    /// resumes the playback of the player
    /// </summary>
    public void Resume()
    {
        _playerBase.Resume();
    }

    public void Load()
    {
    }

    public void Unload()
    {

    }

    public void Reload()
    {
    }

    /// <summary>
    /// starts playing the player
    /// </summary>
    public void WebPagePlayButton()
    {
        Play();
    }

    /// <summary>
    /// pauses the playback of the player
    /// </summary>
    public void WebPagePauseButton()
    {
        Pause();
    }

    /// <summary>
    /// stops the playback of the player
    /// </summary>
    public void WebPageStopButton()
    {
        Stop();
    }

    /// <summary>
    /// can be used to set the playlist file name (e.g InvasiveCatalog00225.xml)
    /// </summary>
    /// <param name="sceneName">any kind of playlist (playlist names are unique)</param>
    public void WebPageSetPlaylistButton(string sceneName)
    {
        SetPlaylist(sceneName);
    }

    /// <summary>
    /// sets the external path
    /// </summary>
    /// <param name="externalPath">the path, we should insert the visualsDataset.xml</param>
    public void WebPageSetPathButton(string externalPath)
    {
        SetExternalPath(externalPath);
    }

    /// <summary>
    /// starts a parameter adaptation by an URL
    /// </summary>
    /// <param name="xmlContent">the content of the adaptation file</param>
    /// <returns>Returns the adapted xml content as a string</returns>
    public string WebPageStartAdaptation(string xmlContent)
    {
        // This runs synchronously and blocks the caller until the adapted XML is returned.
        AdaptationInterface adaptInterface = new AdaptationInterface();
        return adaptInterface.HandleAdaptationTemplate(xmlContent);
    }

    /// <summary>
    /// starts an assyncron parameter adaptation by an URL
    /// </summary>
    /// <param name="xmlContent">the content of the adaptation file</param>
    public void WebPageStartAdaptationAsync(string xmlContent)
    {
        // Will be filled by the CB!
        this._newXmlContent = string.Empty;

        // The interface instance is passed as the async state so the callback can recover it and
        // call End on the same object. Each call first clears the previous result, so a poll
        // returns empty until the callback has stored the new one.
        AdaptationInterface adaptInterface = new AdaptationInterface();
        adaptInterface.BeginHandleAdaptationTemplate(xmlContent, this._adaptationInterfaceCallback, adaptInterface);
    }

    /// <summary>
    /// returns the result of the parameter adaptation
    /// </summary>
    /// <returns>the adapted xml content as a string</returns>
    public string WebPageGetAsyncAdaptationResult()
    {
        // This returns empty while an adaptation is pending. If two requests overlap, whichever
        // callback finishes last wins.
        return this._newXmlContent;
    }

    /// <summary>
    /// a callback for assyncron parameter adaptation
    /// </summary>
    /// <param name="asyncResult">An asyncron result object</param>
    private void AdaptationInterfaceCallback(System.IAsyncResult asyncResult)
    {
        // The callback may run off the Unity main thread, and it only writes the string field.
        AdaptationInterface adaptInterface = (AdaptationInterface)asyncResult.AsyncState;

        // If EndHandleAdaptationTemplate throws, the field stays empty.
        this._newXmlContent = adaptInterface.EndHandleAdaptationTemplate(asyncResult);
    }


}

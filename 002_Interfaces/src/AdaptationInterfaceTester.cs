/*
 * Reads an XML file from a local path in a coroutine and passes its bytes, with the "<Scene"
 * marker, to Encoder.ConvertByteArrayToString. The resulting text goes to AdaptationInterface's
 * asynchronous Begin/End pair, and the callback's result is shown in a scrollable window drawn on
 * each GUI pass. Start must run first: it builds the file URL, the callback delegate and the
 * window rectangle, and it seeds VariableDatabase with light values before the load begins.
 * _xmlContent is the shared state: the callback writes it and the window reads it.
 */
using UnityEngine;
using System;
using System.Collections;

using Interfaces.Adaptation;

/// <summary>
/// Disclaimer: Nur zum Testen obs komplett funkt.
/// </summary>
public class AdaptationInterfaceTester : MonoBehaviour {
	
	private AsyncCallback _adaptationInterfaceCallback = null;
	private AdaptationInterface _adaptationInterface = new AdaptationInterface();
	private Rect _adaptationWindowRect = new Rect();
	private Vector2 _scrollPosition = Vector2.zero;
	private string _xmlContent = string.Empty;
	
	private string FeedURL = "C:/Users/tester/Desktop/Schnittstelle Editierbeitrag/Dummy_Beitrag.xml";

	
	void Start () {
		FeedURL = ConvertFeedURL(FeedURL); 
		// The delegate is created once and reused as the completion callback passed to
		// BeginHandleAdaptationTemplate.
		_adaptationInterfaceCallback = new AsyncCallback(AdaptationInterfaceCallback); 
		_adaptationWindowRect = new Rect(5F, 5F, Screen.width - 10F, Screen.height - 10F);
		_scrollPosition = Vector2.zero;
		_xmlContent = string.Empty;
		SetTestVariables();
		// The coroutine is started by its name as a string, so renaming LoadAdaptationXMLFile
		// requires changing this literal as well.
		StartCoroutine("LoadAdaptationXMLFile");
	}
	
	private void OnGUI() {
		GUI.Window(0, _adaptationWindowRect, DoAdaptationWindow, "Adaptation Window");
	}
	
	private void DoAdaptationWindow(int windowID) {
		GUI.BringWindowToFront(windowID);
		GUI.FocusWindow(windowID);
		_scrollPosition = GUILayout.BeginScrollView(_scrollPosition);
		GUILayout.TextArea(_xmlContent);
		GUILayout.EndScrollView();
	}
	
	private IEnumerator LoadAdaptationXMLFile() {
		WWW wwwRequest = new WWW(FeedURL);
		// Yielding the WWW object suspends the coroutine until the download finishes, so the bytes
		// are read only after that.
		yield return wwwRequest;
		
		// crop string
		string xmlContent = Encoder.ConvertByteArrayToString(wwwRequest.bytes, "<Scene");
		Debug.Log(xmlContent);
		
		StartDoMagic(xmlContent);
	}
	
	private void StartDoMagic(string xmlContent) {
		// The interface is passed as the state object so the callback can cast AsyncState back to
		// it and call End on the same instance.
		_adaptationInterface.BeginHandleAdaptationTemplate(xmlContent, _adaptationInterfaceCallback, _adaptationInterface);
	}

	private void AdaptationInterfaceCallback(IAsyncResult asyncResult) {
		AdaptationInterface adaptationInterface = (AdaptationInterface) asyncResult.AsyncState;
		_xmlContent = adaptationInterface.EndHandleAdaptationTemplate(asyncResult);
		Debug.Log(_xmlContent);
	}
	
	private string ConvertFeedURL(string feedURL) {
		return "file:///" + feedURL.Replace(@"\", "/");
	}
	
	private void SetTestVariables() {
		VariableDatabase.getInstance.SetValue("KNXLIGHT-EG-LK1_power", true);
		VariableDatabase.getInstance.SetValue("KNXLIGHT-EG-LK1_intensity", 20);
		VariableDatabase.getInstance.SetValue("KNXLIGHT-EG-LK2_power", true);
		VariableDatabase.getInstance.SetValue("KNXLIGHT-EG-LK2_intensity", 25);
		VariableDatabase.getInstance.SetValue("KNXLIGHT-EG-LK3_power", true);
		VariableDatabase.getInstance.SetValue("KNXLIGHT-EG-LK3_intensity", 30);
		VariableDatabase.getInstance.SetValue("DMXLIGHT-EG-AKDECKE-LK1_power", true);
		VariableDatabase.getInstance.SetValue("DMXLIGHT-EG-AKDECKE-LK1_intensity", 35);
	}
}

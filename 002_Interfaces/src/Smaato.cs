/*
 * Requests one ad from the Smaato ad service over HTTP and hands the parsed result to a
 * caller-supplied callback. RequestAd stores the callback, builds a fixed query URL and sends it
 * with BestHTTP. GetAdsResponse then parses the XML reply, fills the image, destination and beacon
 * URI fields and calls back with IMG or RICHMEDIA data, or with NONE when the service reports that
 * no ad is available. Instances are normally reached through the lazy getInstance property, so the
 * stored callback and parsed URIs are shared by everyone using it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System;
using System.Text;
using BestHTTP;
using System.Security.Cryptography;

/// <summary>
/// Requests ads from the Smaato advertising service and passes the result to a callback.
/// </summary>
public class Smaato
{
    /// <summary>
    /// Created on first access to getInstance; the public constructor can still create separate
    /// instances with their own state.
    /// </summary>
    private static Smaato _instance = null;

    /// <summary>
    /// Tells the callback which kind of ad arrived; NONE comes with a null dictionary.
    /// </summary>
    public enum MediaType
    {
        NONE = 0,
        IMG,
        RICHMEDIA
    }

    /// <summary>
    /// For IMG the dictionary holds "imageURL", "destinationURL" and "beaconURIs"; for RICHMEDIA it
    /// holds "jsLink" and "beaconURIs". URLs are Uri objects and beacons are a List&lt;Uri&gt;.
    /// </summary>
    public delegate void OnResponseDelegate(MediaType type, Dictionary<string, object> infos);
    private OnResponseDelegate _responseCallback;
    /// <summary>
    /// Overwritten by each parsed ad, so they always describe the most recent response.
    /// </summary>
    private Uri _imageUrl, _destinationUrl;
    private List<Uri> _beaconUris;
    private bool _bFirstRequest = true;

    // concat for each request only in the second and so on requests
    // sessionId = md5(MAC + epochTimestamp)
    private string _sessionID = String.Empty; 
    // ownId = sha1(MAC)
    private string _ownID = String.Empty;
    /// <summary>
    /// Acts as a latch in OpenURL: once it is true, later OpenURL calls do nothing until a caller
    /// sets it back to false.
    /// </summary>
    public bool OpeningLink { get; set; }


    public Smaato()
    {
    }

    /// <summary>
    /// Lazily creates the shared instance on first read and returns that same instance afterwards.
    /// </summary>
    public static Smaato getInstance
    {
        get
        {

            if (_instance == null)
            {
                _instance = new Smaato();
            }

            return _instance;
        }

    }

    /// <summary>
    /// Only the first call opens the URL, because it sets OpeningLink before handing the URL to the
    /// platform.
    /// </summary>
    public void OpenURL(string url)
    {
        if (!OpeningLink)
        {
            OpeningLink = true;
            Application.OpenURL(url);
        }

    }

    /// <summary>
    /// Sends the ad request; the result arrives later through GetAdsResponse, not as a return
    /// value.
    /// </summary>
    public void RequestAd(OnResponseDelegate callback)
    {
        if (_bFirstRequest)
        {
            _bFirstRequest = false;
        }

        string pub = "ID_PLACEHOLDER_1";
        string adspace = "ID_PLACEHOLDER_2";
        string googleadid = "true";
        string devip = ZenlaraBackend.getInstance.User.GetIPv4();
        string apiver = "501";
        string adspaceId = "ID_PLACEHOLDER_1";
        string pubId = "ID_PLACEHOLDER_2";
        string devIp = "203.0.113.10";
        string divId = "smt-123456789";
        string deviceOs = "CloudCast/0.9.8%20(macOS)";
        string nSupport = "image";
        string format = "all";
        string formatStrict = "false";
        string dimension = "medrect";
        string dimensionStrict = "false";
        string bundle = "com.Zenlara.CloudcastTest";
        string googleAdId = "00000000-0000-0000-0000-000000000000";
        string googleDnt = "true";
        string androidId = "0000000000000000";
        string response = "xml";
        string age = "23";
        string gender = "m";
        string region = "germany";
        string zipCode = "13160";
        // One field holds the callback, so a reply to an earlier request is delivered to the
        // callback of the latest RequestAd call.
        _responseCallback = callback;

        // Parameters are joined into the query string as they are, without URL encoding, which is
        // why deviceOs already contains %20 in place of a space.
        Uri reqAd = new Uri("http://soma.smaato.net/oapi/reqAd.jsp?" +
                            "apiver=" + apiver +
                            "&adspace=" + adspaceId +
                            "&pub=" + pubId +
                            "&devip=" + devIp +
                            "&divid=" + divId +
                            "&device=" + deviceOs +
                            "&nsupport=" + nSupport +
                            "&format=" + format +
                            "&formatstrict=" + formatStrict +
                            "&dimension=" + dimension +
                            "&dimensionstrict=" + dimensionStrict +
                            "&bundle=" + bundle +
                            "&googleadid=" + googleAdId +
                            "&googlednt=" + googleDnt +
                            "&androidid=" + androidId +
                            "&response=" + response +
                            "&age=" + age +
                            "&gender=" + gender +
                            "&region=" + region +
                            "&zip=" + zipCode);
        // BestHTTP calls GetAdsResponse once the request has ended, whether it finished, failed,
        // was aborted or timed out.
        BestHTTP.HTTPRequest request = new BestHTTP.HTTPRequest(reqAd, GetAdsResponse);
        Debug.Log("Smaato RequestURL: " + reqAd);

        request.Send();
    }

    public void GetAdsResponse(HTTPRequest req, HTTPResponse resp)
    {
        switch (req.State)
        {
            case BestHTTP.HTTPRequestStates.Finished:
                if (resp.IsSuccess)
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, the parser does not fetch external DTDs or entities named
                    // in the server's reply.
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(resp.DataAsText);
                    XmlNode nodeRoot = xmlDoc.DocumentElement;
                    XmlNamespaceManager objNameSpaceManager = new System.Xml.XmlNamespaceManager(xmlDoc.NameTable);
                    objNameSpaceManager.AddNamespace("response", nodeRoot.NamespaceURI);

                    // Both lists are searched throughout the whole document, so ad and error
                    // elements are found at any depth.
                    XmlNodeList adNodeList = xmlDoc.GetElementsByTagName("ad");
                    XmlNodeList errorNodeList = xmlDoc.GetElementsByTagName("error");

                    foreach (XmlNode node in adNodeList)
                    {
                        // Throws if an ad element has no type attribute. Types other than IMG and
                        // RICHMEDIA are skipped.
                        string type = node.Attributes["type"].Value;
                        if (type == "IMG")
                        {
                            Debug.Log("Smaato type is IMG");
                            string imageUrl = string.Empty;
                            string destinationUrl = string.Empty;
                            List<string> beaconUris = new List<string>();
                            XmlNodeList childNodes = node.ChildNodes;
                            foreach (XmlNode childNode in childNodes)
                            {
                                // The first link and the first action target are kept; later
                                // duplicates are ignored because the fields are no longer empty.
                                if (childNode.Name == "link" && imageUrl == string.Empty)
                                {
                                    imageUrl = childNode.InnerText;
                                }
                                else if (childNode.Name == "action" && destinationUrl == string.Empty)
                                {
                                    destinationUrl = childNode.Attributes["target"].Value;
                                }
                                else if (childNode.Name == "beacons")
                                {
                                    XmlNodeList beacons = childNode.ChildNodes;
                                    foreach (XmlNode beacon in beacons)
                                    {
                                        // Each beacon is taken as plain text here and only turned
                                        // into a Uri once the ad is accepted.
                                        beaconUris.Add(beacon.InnerText);
                                    }
                                }
                            }

                            // An IMG ad is delivered only if it has both an image link and an
                            // action target. Otherwise the loop goes on to the next ad element.
                            if (imageUrl != String.Empty && destinationUrl != String.Empty)
                            {
                                // new Uri throws on a malformed string, so one bad link or beacon
                                // stops parsing of the whole response.
                                _imageUrl = new Uri(imageUrl);
                                _destinationUrl = new Uri(destinationUrl);
                                _beaconUris = new List<Uri>();
                                foreach (string beacon in beaconUris)
                                {
                                    _beaconUris.Add(new Uri(beacon));
                                }

                                Dictionary<string, object> responseDict = new Dictionary<string, object>();
                                responseDict.Add("imageURL", _imageUrl);
                                responseDict.Add("destinationURL", _destinationUrl);
                                responseDict.Add("beaconURIs", _beaconUris);
                                _responseCallback(MediaType.IMG, responseDict);
                                // Leaves the ad loop, so at most one ad per response reaches the
                                // callback.
                                break;
                            }
                        }
                        else if (type == "RICHMEDIA")
                        {
                            Debug.Log("Smaato type is RICHMEDIA");
                            string jsLink = string.Empty;
                            List<string> beaconUris = new List<string>();
                            XmlNodeList childNodes = node.ChildNodes;
                            foreach (XmlNode childNode in childNodes)
                            {
                                // Unlike link in the IMG branch, a later mediadata element
                                // overwrites an earlier one, so the last one wins.
                                if (childNode.Name == "mediadata")
                                {
                                    jsLink = childNode.InnerText;
                                }
                                else if (childNode.Name == "beacons")
                                {
                                    XmlNodeList beacons = childNode.ChildNodes;
                                    foreach (XmlNode beacon in beacons)
                                    {
                                        beaconUris.Add(beacon.InnerText);
                                    }
                                }
                            }

                            if (jsLink != null)
                            {
                                _beaconUris = new List<Uri>();
                                foreach (string beacon in beaconUris)
                                {
                                    _beaconUris.Add(new Uri(beacon));
                                }

                                Dictionary<string, object> responseDict = new Dictionary<string, object>();
                                responseDict.Add("jsLink", jsLink);
                                responseDict.Add("beaconURIs", _beaconUris);
                                _responseCallback(MediaType.RICHMEDIA, responseDict);
                                break;
                            }
                        }
                    }

                    // The error list is scanned even after an ad callback has fired, so one
                    // response can lead to two callbacks.
                    bool doOutput = true;
                    foreach (XmlNode node in errorNodeList)
                    {
                        string errorCause = node.InnerText;
                        // The comparison is exact and case-sensitive against the element's whole
                        // inner text. Any other error text gives no callback and only logs the
                        // full XML.
                        if (errorCause == "42Currently no ad available")
                        {
                            _responseCallback(MediaType.NONE, null);
                            doOutput = false;
                            break;
                        }
                    }

                    if (doOutput)
                    {
                        Debug.Log("Smaato Response: " + xmlDoc.InnerXml);
                    }
                }
                else
                {
                    // A finished request with a non-success status is logged only; the callback is
                    // not invoked.
                    Debug.LogWarning(string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        resp.StatusCode,
                        resp.Message,
                        resp.DataAsText));
                }
                break;
            // None of these states invokes the callback, so a caller waiting on it receives
            // nothing after a failure.
            case BestHTTP.HTTPRequestStates.Error:
                Debug.LogError("Request Finished with Error! " + (req.Exception != null ? (req.Exception.Message + "\n" + req.Exception.StackTrace) : "No Exception"));
                break;
            case BestHTTP.HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;
            case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;
            case BestHTTP.HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }

    }

    /// <summary>
    /// Generates the sha1 of the mac address
    /// </summary>
    /// <returns>The own I.</returns>
    private string GenerateOwnID()
    {
        // The MAC string is hashed as ASCII bytes, so any non-ASCII characters become '?' before
        // hashing.
        string macAdress = ZenlaraBackend.getInstance.User.GetMAC();
        SHA1 sha1 = SHA1.Create();
        byte[] asciiMac = System.Text.Encoding.ASCII.GetBytes(macAdress);
        byte[] hash = sha1.ComputeHash(asciiMac);
         
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // "X2" writes each byte as two uppercase hex digits, for example 10 becomes "0A".
            // SHA-1 gives 20 bytes, so the result is 40 characters.
            sb.Append(hash[i].ToString("X2"));
        }
        
        return sb.ToString();
    }

    /// <summary>
    /// Generates the md5 of the concat from mac address and seconds from 1.1.1970 - now()
    /// </summary>
    /// <returns>The session I.</returns>
    private string GenerateSessionID()
    {
        DateTime epochDatetime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        // Fractional seconds are cut off by the int cast, for example 1000.7 becomes "1000". The
        // digits are appended after the MAC, and the MD5 hex string is 32 characters long.
        string secondsString = ((int)(DateTime.Now.Subtract(epochDatetime).TotalSeconds)).ToString();
        string macAdress = ZenlaraBackend.getInstance.User.GetMAC();
        string macSecsAdress = macAdress + secondsString;
        MD5 md5 = MD5.Create();
        byte[] asciiMacSecs = System.Text.Encoding.ASCII.GetBytes(macSecsAdress);
        byte[] hash = md5.ComputeHash(asciiMacSecs);

        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }

        return sb.ToString();
    }
}

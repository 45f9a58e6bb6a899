/*
 * Requests a named update package zip from a web service and stores it in the guard's inbox
 * directory. It is reached through a scene-wide singleton that Awake sets. DownloadPackage builds
 * the URL as base/type/filename and passes it, with the local target path, to the shared web
 * client interface.
 */
using Watchdog;
using Watchdog.Interfaces;
using System.IO;
using UnityEngine;

public class LifeRaySimulator : MonoBehaviour
{
    #region Fields

    private static LifeRaySimulator _instance;

    #endregion

    #region Properties

    public static LifeRaySimulator Instance
    {
        get
        {
            return _instance;
        }
    }

    #endregion

    public void DownloadPackage(string webserviceURL, string type, string packageZipFilename, string channel)
    {
        // Only one download can run at a time. A call made while the shared client is busy is
        // logged and dropped, not queued.
        if (!LifeRayInterface.Instance.WebClient.IsBusy)
        {
            // For example, base "svc", type "full" and filename "a.zip" give "svc/full/a.zip".
            string webserviceURLReplaced = webserviceURL + "/" + type + "/" + packageZipFilename;

            // set zipfiles path into inbox.
            string tempZipFilename = FileHandler.ConvertPath(Path.Combine(Guard.InboxDirectory, packageZipFilename));

            LifeRayInterface.Instance.DownloadZipfile(webserviceURLReplaced, tempZipFilename);
        }
        else
        {
            Debug.LogWarning("Already downloading an update package. Request blocked.");
        }
    }

    /// <summary>
    /// Instance stays null until this Awake runs, so other objects must not read it earlier.
    /// </summary>
    private void Awake()
    {
        // initialize instance for singleton
        _instance = this;
    }

    // Use this for initialization
    void Start()
    {

    }
}

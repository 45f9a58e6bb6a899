/*
 * Holds the loading-screen settings and, one frame after Awake, builds a loading screen through
 * LoadingScreen.Create, passes it every setting and runs it. Create builds only while no screen is
 * held, so later calls return the same screen. CreateLoadingScreen overwrites the settings and
 * then goes through that same path.
 */
using System.Collections;
using UnityEngine;

public class LoadingScreenManager : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so Instance stays null until a component has woken, and the last one to wake
    /// wins.
    /// </summary>
    private static LoadingScreenManager _instance;

    public string LoadingScreenType = "ImageWithRotatingLoadingIndicator";
    public string LoadingScreenImagePath;
    public float LoadingScreenTime = 1f;
    public float LoadingScreenFadeTime;
    public Vector2 LoadingScreenIndicatorPosition;
    public string LoadingScreenIndicatorPath;

    private ILoadingScreen _loadingScreen;

    public static LoadingScreenManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
        Application.runInBackground = true;
        StartCoroutine(Init());
    }

    private IEnumerator Init()
    {
        Debug.Log("LoadingScreen init: " + Time.realtimeSinceStartup);
        // Waits one frame, so Create runs a frame after Awake rather than inside it.
        yield return null;
        _loadingScreen = Create();
    }


    public ILoadingScreen GetLoadingScreen()
    {
        return _loadingScreen;
    }

    public void DestroyLoadingScreen()
    {
        // The cast requires the held screen to be a MonoBehaviour; a null screen throws here.
        Destroy(((MonoBehaviour)_loadingScreen).gameObject);
    }

    public ILoadingScreen Create()
    {
        if (_loadingScreen == null)
        {
            // An empty type makes no screen and returns the held value, which is null here.
            if (string.IsNullOrEmpty(LoadingScreenType))
            {
                return _loadingScreen;
            }

            // A zero position counts as unset and is centred, e.g. width 1920 and height 1080 give
            // (960, 540).
            if (LoadingScreenIndicatorPosition == Vector2.zero)
            {
                Debug.Log("ScreenWidth: " + ResolutionManager.GetInstance().GetWidth());
                LoadingScreenIndicatorPosition = new Vector2(ResolutionManager.GetInstance().GetWidth() / 2,
                    ResolutionManager.GetInstance().GetHeight() / 2);

                Debug.Log("LoadingScreenIndicatorPosition: " + LoadingScreenIndicatorPosition.ToString());
            }

            _loadingScreen = LoadingScreen.Create(LoadingScreenType);

            _loadingScreen.SetLoadingScreenImagePath(LoadingScreenImagePath);
            _loadingScreen.SetLoadingScreenIndicatorPath(LoadingScreenIndicatorPath);

            _loadingScreen.SetLoadingScreenTime(LoadingScreenTime);
            _loadingScreen.SetLoadingScreenFadeTime(LoadingScreenFadeTime);
            _loadingScreen.SetLoadingScreenIndicatorPosition(LoadingScreenIndicatorPosition);

            // All setters run before Run.
            _loadingScreen.Run();
        }

        return _loadingScreen;
    }

    public ILoadingScreen CreateLoadingScreen(string loadingScreenType, string loadingScreenImagePath,
        string loadingScreenIndicatorPath, float loadingScreenTime, float loadingScreenFadeTime,
        Vector2 loadingScreenIndicatorPosition)
    {
        // If a screen already exists, these fields change but Create returns it unchanged.
        LoadingScreenType = loadingScreenType;
        LoadingScreenImagePath = loadingScreenImagePath;
        LoadingScreenIndicatorPath = loadingScreenIndicatorPath;

        LoadingScreenTime = loadingScreenTime;
        LoadingScreenFadeTime = loadingScreenFadeTime;
        LoadingScreenIndicatorPosition = loadingScreenIndicatorPosition;

        Create();

        return _loadingScreen;
    }
}

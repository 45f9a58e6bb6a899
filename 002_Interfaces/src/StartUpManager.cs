using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Sits on the GameObject "Player" and starts the player: loads StreamingAssets/config.xml, creates
/// the singletons and factories the scenes use, then PlayerBase and the controller that config
/// names (config "Controller", DefaultController when none).
/// </summary>
public class StartUpManager : MonoBehaviour, ISubscriber<PlayerErrorMessage>
{
    public static StartUpManager Instance;

    /// <summary>
    /// Set only by an editor host; a root scene with playback left then does not stop the player.
    /// </summary>
    public static bool EditorMode = false;

    /// <summary>
    /// Prefix of the variables the player sets itself, such as _PRESENTATIONMODE.
    /// </summary>
    public static string SystemVariablePreTag = "_";

    private const string LanguageKey = "Language";

    public GUISkin PlayerGUISkin;

    private string _lastError;

    public static void SaveLanguage(string language)
    {
        PlayerPrefs.SetString(LanguageKey, language);
        PlayerPrefs.Save();
    }

    private void Awake()
    {
        Instance = this;
        if (PlayerGUISkin == null)
            PlayerGUISkin = ScriptableObject.CreateInstance<GUISkin>();
        gameObject.AddComponent<Coroutiner>();
        StartCoroutine(StartUp());
    }

    private IEnumerator StartUp()
    {
        WWW www = new WWW("file:///" + Application.streamingAssetsPath.TrimStart('/') + "/config.xml");
        yield return www;
        string configTxt = string.IsNullOrEmpty(www.error) ? Encoder.ConvertByteArrayToString(www.bytes, "<config") : null;
        if (configTxt == null)
        {
            Debug.LogError(www.url + " could not be read. Please check your file for any errors(encoding/should contain \"<config\")");
            yield break;
        }
        ConfigManager.Instance.LoadConfig(configTxt);

        if (PlayerPrefs.HasKey(LanguageKey))
            StringDatabase.getInstance.setLanguage(PlayerPrefs.GetString(LanguageKey));

        gameObject.AddComponent<ResolutionManager>();
        ScreenSizeManager.Init(new Vector2(Screen.width, Screen.height));

        LoadingScreenManager loadingScreenManager = gameObject.AddComponent<LoadingScreenManager>();
        ConfigManager config = ConfigManager.Instance;
        if (config.HasProperty("LoadingScreenType"))
            loadingScreenManager.LoadingScreenType = config.GetString("LoadingScreenType");
        loadingScreenManager.LoadingScreenImagePath = config.GetString("LoadingScreenImage");
        loadingScreenManager.LoadingScreenIndicatorPath = config.GetString("LoadingScreenIndicatorImage");
        if (config.HasProperty("LoadingScreenTime"))
            loadingScreenManager.LoadingScreenTime = config.GetFloat("LoadingScreenTime");
        loadingScreenManager.LoadingScreenFadeTime = config.GetFloat("LoadingScreenFadeTime");
        if (config.HasProperty("LoadingScreenIndicatorPosition"))
            loadingScreenManager.LoadingScreenIndicatorPosition = config.GetVector2("LoadingScreenIndicatorPosition");

        // The factories read their maps in Awake, so the maps are set while their object is inactive.
        GameObject factories = new GameObject("Factories");
        factories.SetActive(false);
        factories.AddComponent<ModuleFactory>().Modules = Resources.Load<TextAsset>("Modules");
        factories.AddComponent<CommandsFactory>().m_Commands = Resources.Load<TextAsset>("Commands");
        factories.SetActive(true);

        EventAggregator.Instance.Subscribe<PlayerErrorMessage>(this);

        // The scene held the videoconference controller with the codec and switcher settings on it (its Awake opens the session).
        if (config.HasProperty("CiscoIpAddress"))
        {
            GameObject devices = new GameObject("DeviceController");
            devices.SetActive(false);
            Ellarel.Videoconference.CiscoDeviceConfiguration codec = devices.AddComponent<Interfaces.EvveRoConference.SingletonDeviceController>().GetComponent<Ellarel.Videoconference.CiscoDeviceConfiguration>();
            codec.IpAddress = config.GetString("CiscoIpAddress");
            codec.Username = config.GetString("CiscoUserName");
            codec.Password = config.GetString("CiscoPassword");
            Ellarel.Videoconference.ExtronDeviceConfiguration switcher = devices.GetComponent<Ellarel.Videoconference.ExtronDeviceConfiguration>();
            switcher.IpAddress = config.GetString("ExtronIpAddress");
            switcher.Port = config.GetInt("ExtronPort");
            devices.SetActive(true);
        }

        PlayerBase playerBase = gameObject.AddComponent<PlayerBase>();
        playerBase.Init();
        playerBase.SetExternalPath(config.GetString("externalPath"));
        playerBase.SetPlaylist(config.GetString("rootPlaylist"));

        string controllerName = config.GetString("Controller");
        Type controllerType = string.IsNullOrEmpty(controllerName) ? null : Type.GetType(controllerName);
        if (controllerType == null)
        {
            if (!string.IsNullOrEmpty(controllerName))
                Debug.LogError("Controller " + controllerName + " not found, using DefaultController");
            controllerType = typeof(DefaultController);
        }
        gameObject.AddComponent(controllerType);
    }

    public void HandleMessage(PlayerErrorMessage message)
    {
        _lastError = message.ErrorMessage;
    }

    /// <summary>
    /// When the player quits, a started TV backend saves its settings (SAVE_SETTINGS).
    /// </summary>
    private void OnApplicationQuit()
    {
        if (ZenlaraInterface.IsRunning())
            ZenlaraInterface.Instance.OnApplicationQuit();
    }

    /// <summary>
    /// Called by the renderer in every GUI event: shows the last player error on top.
    /// </summary>
    public void OnErrorGUI()
    {
        if (!string.IsNullOrEmpty(_lastError))
            GUI.Label(new Rect(10, 10, Screen.width - 20, 40), _lastError);
    }
}

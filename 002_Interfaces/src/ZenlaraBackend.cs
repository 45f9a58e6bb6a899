/*
 * Holds one lazily created ZenlaraBackend that the rest of the code reaches through getInstance.
 * It owns the local storage handle and one instance each of the channel, EPG, user, recorder and
 * device objects. It also follows the IS_ONLINE signal to record the current online state and
 * whether the last change was a drop from online to offline.
 */
using UnityEngine;
using PririVia;
using System;

public class ZenlaraBackend
{
    private static ZenlaraBackend _instance = null;
    private bool _bIsOnline = false;
    private bool _bOnToOff = false;

    PririVia.LocalStorage _localStorage;
    ZenlaraChannels _channels;
    ZenlaraEPG _epg;
    ZenlaraUser _user;
    ZenlaraRecorder _recorder;
    ZenlaraDevices _devices;

    /// <summary>
    /// With no access modifier this constructor is private, so getInstance is the only way to
    /// create the object.
    /// </summary>
    ZenlaraBackend()
    {
    }

    public bool IsOnline
    {
        get { return _bIsOnline; }
    }

    public bool OnToOff
    {
        get { return _bOnToOff; }
    }

    #region Public Properties
    public ZenlaraChannels Channels
    {
        get { return _channels; }
    }

    public ZenlaraEPG EPG
    {
        get { return _epg; }
    }

    public ZenlaraUser User
    {
        get { return _user; }
    }

    public ZenlaraRecorder Recorder
    {
        get { return _recorder; }
    }

    public ZenlaraDevices Devices
    {
        get { return _devices; }
    }

    public PririVia.LocalStorage Storage
    {
        get { return _localStorage; }
        set { _localStorage = value; }
    }

    public static ZenlaraBackend getInstance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ZenlaraBackend();
                // Init runs after _instance is assigned. Constructors in Init that call
                // getInstance, such as ZenlaraChannels reading Storage, therefore get this
                // instance rather than recursing.
                _instance.Init();
            }
            return _instance;
        }
    }
    #endregion Public Properties

    public void FakeInit()
	{
	}

    public void Init()
    {
        _user = new ZenlaraUser();

        // Storage must be set before ZenlaraChannels is constructed, because its constructor
        // queries the database immediately.
        _localStorage = ZenlaraInterface.Instance.localStorage;
        _channels = new ZenlaraChannels();
        _epg = new ZenlaraEPG();
        _user.Init();
        _recorder = new ZenlaraRecorder();
        _devices = new ZenlaraDevices();
        _SIGNALS.Instance.IS_ONLINE += new Delegate_IS_ONLINE(IsOnlineCallback);
    }

    /// <summary>
    /// OnToOff becomes true on an online-to-offline change and false on an offline-to-online
    /// change. Repeated reports of the same state leave it unchanged, so the sequence true, false,
    /// false leaves OnToOff true.
    /// </summary>
    public void IsOnlineCallback(bool isOnline, DateTime now, string version)
    {
        if (!_bIsOnline && isOnline) // Heartbeat off -> on
        {
            _bOnToOff = false;
        }
        else if (_bIsOnline && !isOnline) // Heartbeat on -> off
        {
            _bOnToOff = true;
        }

        _bIsOnline = isOnline;
    }
}

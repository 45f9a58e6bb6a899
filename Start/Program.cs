using System;
using System.Globalization;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host's part: creates the root objects that the engine's scene held and runs the frame loop.
/// Usage: Start player|watchdog [--seconds N] [--draw-log] [--streaming-assets DIR]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        string mode = args.Length > 0 ? args[0] : "player";
        double seconds = 0;
        for (int i = 1; i < args.Length; i++)
        {
            if (args[i] == "--draw-log")
                EngineHost.DrawLog = true;
            else if (args[i] == "--seconds" && i + 1 < args.Length)
                seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (args[i] == "--streaming-assets" && i + 1 < args.Length)
                EngineHost.StreamingAssetsPath = args[++i];
        }

        switch (mode)
        {
            case "player":
                GameObject camera = new GameObject("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>();
                new GameObject("Player").AddComponent<StartUpManager>();
                SceneLog.Attach();
                break;
            default:
                Console.Error.WriteLine("Usage: Start player [--seconds N] [--draw-log] [--streaming-assets DIR]");
                return 2;
        }
        EngineHost.Run(seconds);
        return 0;
    }
}

/// <summary>
/// The host's console: prints the player's scene and command events, as the editor's log showed them.
/// </summary>
public class SceneLog : ISubscriber<OnSceneEnteredMessage>, ISubscriber<OnSceneLeftMessage>, ISubscriber<CommandEndMessage>, ISubscriber<PlayerStatusChangedMessage>
{
    public static void Attach()
    {
        SceneLog log = new SceneLog();
        EventAggregator.Instance.Subscribe<OnSceneEnteredMessage>(log);
        EventAggregator.Instance.Subscribe<OnSceneLeftMessage>(log);
        EventAggregator.Instance.Subscribe<CommandEndMessage>(log);
        EventAggregator.Instance.Subscribe<PlayerStatusChangedMessage>(log);
    }

    public void HandleMessage(OnSceneEnteredMessage message)
    {
        Debug.Log("Scene entered: " + message.Scene.Name);
    }

    public void HandleMessage(OnSceneLeftMessage message)
    {
        Debug.Log("Scene left: " + message.Scene.Name);
    }

    public void HandleMessage(CommandEndMessage message)
    {
        Debug.Log("Command ended: " + message.CommandName + " in scene " + message.SceneName);
    }

    public void HandleMessage(PlayerStatusChangedMessage message)
    {
        Debug.Log("Player status: " + message.NewPlayerState);
    }
}

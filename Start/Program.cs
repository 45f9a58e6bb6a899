using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The host's part: creates the root objects that the engine's scene held and runs the frame loop.
/// Usage: Start player|watchdog [--seconds N] [--draw-log] [--streaming-assets DIR] [--input FILE]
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
            else if (args[i] == "--input" && i + 1 < args.Length)
                InputReplay.Load(args[++i]);
        }

        switch (mode)
        {
            case "player":
                GameObject camera = new GameObject("Main Camera");
                camera.tag = "MainCamera";
                camera.AddComponent<Camera>();
                // The main camera held the compositor's output scripts, off until the compositor turns one on.
                camera.AddComponent<LineByLineScript>().enabled = false;
                camera.AddComponent<MultiScreenBorder>().enabled = false;
                camera.AddComponent<Tridelity>().enabled = false;
                new GameObject("Player").AddComponent<StartUpManager>();
                SceneLog.Attach();
                break;
            case "watchdog":
                GameObject guard = new GameObject("Guard");
                guard.AddComponent<NetworkView>();
                guard.AddComponent<Watchdog.Guard>();
                break;
            default:
                Console.Error.WriteLine("Usage: Start player|watchdog [--seconds N] [--draw-log] [--streaming-assets DIR] [--input FILE]");
                return 2;
        }
        EngineHost.Run(seconds);
        return 0;
    }
}

/// <summary>
/// The host's console: prints the player's scene and command events, as the editor's log showed them.
/// </summary>
public class SceneLog : ISubscriber<OnSceneEnteredMessage>, ISubscriber<OnSceneLeftMessage>, ISubscriber<CommandEndMessage>
{
    public static void Attach()
    {
        SceneLog log = new SceneLog();
        EventAggregator.Instance.Subscribe<OnSceneEnteredMessage>(log);
        EventAggregator.Instance.Subscribe<OnSceneLeftMessage>(log);
        EventAggregator.Instance.Subscribe<CommandEndMessage>(log);
    }

    public void HandleMessage(OnSceneEnteredMessage message)
    {
        Debug.Log("Scene entered: " + message.Scene.Name);
        if (UnityEngine.Object.FindObjectOfType<Module3D>() == null) return;
        // A 3D scene: the enabled cameras (the compositor's layer cameras among them), 3D modules with their children, and lights.
        foreach (Camera c in Camera.allCameras)
            Debug.Log("  camera " + c.name + (c.transform.parent != null ? " in " + c.transform.parent.name : "") + ": position " + c.transform.position + " fov " + c.fieldOfView + " depth " + c.depth + " rect " + c.rect + " target " + (c.targetTexture != null ? c.targetTexture.width + "x" + c.targetTexture.height : "screen") + " background " + c.backgroundColor
                + string.Concat(Array.ConvertAll(c.GetComponents<MonoBehaviour>(), b => b.enabled ? " +" + b.GetType().Name : "")));
        foreach (Module3D m in UnityEngine.Object.FindObjectsOfType<Module3D>())
            Debug.Log("  " + m.GetType().Name + " " + m.name + (m.transform.parent != null ? " in " + m.transform.parent.name : "") + ": position " + m.transform.position + " scale " + m.transform.lossyScale + " visible " + m.IsPaintVisible()
                + string.Concat(m.transform.Cast<Transform>().Select(t => " holds " + t.name)));
        foreach (Light l in UnityEngine.Object.FindObjectsOfType<Light>())
            Debug.Log("  light " + l.name + ": " + l.type + " color " + l.color + " intensity " + l.intensity + " range " + l.range + " spotAngle " + l.spotAngle + " shadows " + l.shadows + " " + l.shadowStrength);
    }

    public void HandleMessage(OnSceneLeftMessage message)
    {
        Debug.Log("Scene left: " + message.Scene.Name);
    }

    public void HandleMessage(CommandEndMessage message)
    {
        Debug.Log("Command ended: " + message.CommandName + " in scene " + message.SceneName);
        // A command on a 3D module: the module's transform as the command left it.
        foreach (Command c in UnityEngine.Object.FindObjectsOfType<Command>())
            if (c.CommandName == message.CommandName && c.GetComponent<Module3D>() != null)
                Debug.Log("  " + c.name + ": position " + c.transform.position + " rotation " + c.transform.eulerAngles + " scale " + c.transform.localScale + " alpha " + c.GetComponent<Module3D>().GetAlpha());
    }
}

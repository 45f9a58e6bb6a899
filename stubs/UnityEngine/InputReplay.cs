// Stand-in for the Unity engine (not the real engine): the mouse and keyboard as a device, replayed from a file
// (Start --input FILE) through Input and Event. One event a line: "SECONDS click X Y" (left button at X Y, GUI
// pixels, origin top left), "SECONDS key KEYCODE" (a KeyCode name: Tab, Return, UpArrow, A ...) or
// "SECONDS text STRING" (each character typed), "SECONDS page OBJECT METHOD [ARG]" (the hosting web page calls
// the player, see WebPlayerPage.cs); '#' starts a comment. A press is released on the next frame, before the next event.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class InputReplay
    {
        private static readonly List<(double time, string[] parts)> s_events = new List<(double, string[])>();
        private static readonly List<Action> s_release = new List<Action>();

        public static void Load(string path)
        {
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                s_events.Add((double.Parse(parts[0], CultureInfo.InvariantCulture), parts));
            }
            s_events.Sort((a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>Called by the frame loop before Input.BeginFrame: releases last frame's presses, or else plays the
        /// next event that is due; so events that fell due during a long frame keep their order.</summary>
        internal static void Feed()
        {
            bool released = s_release.Count > 0;
            foreach (Action a in s_release) a();
            s_release.Clear();
            if (!released && s_events.Count > 0 && s_events[0].time <= EngineHost.RealSeconds)
            {
                string[] p = s_events[0].parts;
                s_events.RemoveAt(0);
                switch (p[1])
                {
                    case "click":
                        string[] xy = p[2].Split(' ');
                        Input.SimulateMousePosition(new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), Screen.height - float.Parse(xy[1], CultureInfo.InvariantCulture)));
                        Input.SimulateMouseButton(0, true);
                        s_release.Add(() => Input.SimulateMouseButton(0, false));
                        break;
                    case "key":
                        KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), p[2].Trim(), true);
                        Input.SimulateKeyDown(key);
                        s_release.Add(() => Input.SimulateKeyUp(key));
                        break;
                    case "text":
                        foreach (char c in p[2])
                        {
                            KeyCode k = c < 128 ? (KeyCode)char.ToLowerInvariant(c) : KeyCode.None;
                            Input.SimulateKeyDown(k, c);
                            s_release.Add(() => Input.SimulateKeyUp(k));
                        }
                        break;
                    case "page":
                        WebPlayerPage.Call(p[2]);
                        break;
                    default:
                        Debug.LogError("--input: unknown event '" + p[1] + "'");
                        break;
                }
            }
        }
    }
}

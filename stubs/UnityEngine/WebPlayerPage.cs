// Stand-in for the Unity engine (not the real engine): the web page that hosted the web player (WebPlayerPage,
// fed by "page" lines of --input): it calls the player's page API.
using System;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The page's script: calls a public method of a component on a named object by name (with one string
    /// argument or none), as the page did through the web player, and prints what the method returned.
    /// </summary>
    public static class WebPlayerPage
    {
        public static void Call(string line)
        {
            string[] p = line.Split(new[] { ' ' }, 3);
            object[] args = p.Length > 2 ? new object[] { p[2] } : new object[0];
            GameObject go = GameObject.Find(p[0]);
            foreach (Component c in go != null ? go.GetComponents<Component>() : new Component[0])
            {
                MethodInfo m = c.GetType().GetMethod(p[1], BindingFlags.Public | BindingFlags.Instance, null, Array.ConvertAll(args, a => typeof(string)), null);
                if (m == null) continue;
                object result;
                // As a script's exception in the engine: logged, and the frame goes on.
                try { result = m.Invoke(c, args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
                Debug.Log("[page] " + p[0] + "." + p[1] + (m.ReturnType == typeof(void) ? "" : " returned: " + result));
                return;
            }
            Debug.LogError("[page] " + p[0] + "." + p[1] + " has no receiver");
        }
    }
}

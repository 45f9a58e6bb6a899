// Stand-in for the Unity engine (not the real engine): the legacy networking API (Network, NetworkView, RPCMode,
// NetworkPlayer, the RPC attribute, ...) and Ping. No transport yet: RPCs reach only the sender's own GameObject.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum RPCMode { Server = 0, Others = 1, All = 2, OthersBuffered = 5, AllBuffered = 6 }

    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }

    public enum NetworkConnectionError
    {
        NoError = 0,
        RSAPublicKeyMismatch = 21,
        InvalidPassword = 23,
        ConnectionFailed = 15,
        TooManyConnectedPlayers = 18,
        ConnectionBanned = 22,
        AlreadyConnectedToServer = 16,
        AlreadyConnectedToAnotherServer = -1,
        CreateSocketOrThreadFailure = -2,
        IncorrectParameters = -3,
        EmptyConnectTarget = -4,
        InternalDirectConnectFailed = -5,
        NATTargetNotConnected = 69,
        NATTargetConnectionLost = 71,
        NATPunchthroughFailed = 73
    }

    public enum NetworkDisconnection { LostConnection = 20, Disconnected = 19 }

    public enum NetworkStateSynchronization { Off = 0, ReliableDeltaCompressed = 1, Unreliable = 2 }

    /// <summary>Marks a method that NetworkView.RPC may call.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RPC : Attribute { }

    [Serializable]
    public struct NetworkPlayer : IEquatable<NetworkPlayer>
    {
        internal int m_index;
        internal string m_ip;
        internal int m_port;

        public NetworkPlayer(string ip, int port) { m_index = 0; m_ip = ip; m_port = port; }

        public string ipAddress => m_ip ?? "0.0.0.0";
        public int port => m_port;
        public string externalIP => ipAddress;
        public int externalPort => m_port;
        public string guid => m_index.ToString();

        public bool Equals(NetworkPlayer other) => m_index == other.m_index;
        public override bool Equals(object obj) => obj is NetworkPlayer p && Equals(p);
        public override int GetHashCode() => m_index;
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.Equals(b);
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => !a.Equals(b);
        public override string ToString() => m_index.ToString();
    }

    [Serializable]
    public struct NetworkViewID
    {
        internal int m_id;
        public static NetworkViewID unassigned => default(NetworkViewID);
        public bool isMine => true;
        public NetworkPlayer owner => Network.player;
        public override string ToString() => "AllocatedID: " + m_id;
    }

    public struct NetworkMessageInfo
    {
        public double timestamp { get; internal set; }
        public NetworkPlayer sender { get; internal set; }
        public NetworkView networkView { get; internal set; }
    }

    /// <summary>Legacy network state. Plain stand-in: it records the requested role and reaches no other process.</summary>
    public static class Network
    {
        private static NetworkPeerType s_peerType = NetworkPeerType.Disconnected;
        private static readonly List<NetworkPlayer> s_connections = new List<NetworkPlayer>();

        public static NetworkPeerType peerType => s_peerType;
        public static bool isServer => s_peerType == NetworkPeerType.Server;
        public static bool isClient => s_peerType == NetworkPeerType.Client;
        public static NetworkPlayer player => new NetworkPlayer("127.0.0.1", 0);
        public static NetworkPlayer[] connections => s_connections.ToArray();
        public static int maxConnections { get; set; }
        public static string incomingPassword { get; set; } = "";
        public static float sendRate { get; set; } = 15f;
        public static bool isMessageQueueRunning { get; set; } = true;
        public static double time => Time.realtimeSinceStartup;

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (s_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            if (listenPort < 0 || listenPort > 65535) return NetworkConnectionError.IncorrectParameters;
            maxConnections = connections;
            s_peerType = NetworkPeerType.Server;
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort) => InitializeServer(connections, listenPort, false);

        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            if (string.IsNullOrEmpty(IP)) return NetworkConnectionError.EmptyConnectTarget;
            if (s_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            s_peerType = NetworkPeerType.Connecting;
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string IP, int remotePort, string password) => Connect(IP, remotePort);

        public static void Disconnect() => Disconnect(200);

        public static void Disconnect(int timeout)
        {
            s_peerType = NetworkPeerType.Disconnected;
            s_connections.Clear();
        }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification) => s_connections.Remove(target);

        public static int GetAveragePing(NetworkPlayer player) => -1;
        public static int GetLastPing(NetworkPlayer player) => -1;
    }

    /// <summary>
    /// Legacy RPC sender. Plain stand-in: modes that include the sender (All, AllBuffered, and Server on the
    /// server) call the methods of that name on the components of this GameObject; nothing leaves the process.
    /// </summary>
    public class NetworkView : Behaviour
    {
        public NetworkViewID viewID { get; set; }
        public Component observed { get; set; }
        public NetworkStateSynchronization stateSynchronization { get; set; } = NetworkStateSynchronization.ReliableDeltaCompressed;
        public NetworkPlayer owner => Network.player;
        public bool isMine => true;
        public int group { get; set; }

        public void RPC(string name, RPCMode mode, params object[] args)
        {
            bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
            if (local) CallLocal(name, args ?? new object[0]);
        }

        public void RPC(string name, NetworkPlayer target, params object[] args)
        {
            if (target == Network.player) CallLocal(name, args ?? new object[0]);
        }

        public static NetworkView Find(NetworkViewID viewID) => null;

        private void CallLocal(string name, object[] args)
        {
            if (gameObject == null) return;
            foreach (Component c in gameObject.GetComponents<Component>())
            {
                if (!(c is MonoBehaviour)) continue;
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name || m.GetParameters().Length != args.Length) continue;
                        try { m.Invoke(c, args); }
                        catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                        catch (ArgumentException e) { Debug.LogError("RPC " + name + ": " + e.Message); }
                    }
                }
            }
        }
    }

    /// <summary>ICMP echo to an address, run in the background; like the engine's, isDone turns true only when a reply came.</summary>
    public sealed class Ping
    {
        private volatile bool m_done;
        private volatile int m_time = -1;

        public Ping(string address)
        {
            ip = address;
            Task.Run(() =>
            {
                try
                {
                    using (var p = new System.Net.NetworkInformation.Ping())
                    {
                        var reply = p.Send(address, 1000);
                        if (reply.Status == System.Net.NetworkInformation.IPStatus.Success) { m_time = (int)reply.RoundtripTime; m_done = true; }
                    }
                }
                catch (Exception) { m_time = -1; }
            });
        }

        public bool isDone => m_done;
        public int time => m_time;
        public string ip { get; }

        public void DestroyPing() { }
    }
}

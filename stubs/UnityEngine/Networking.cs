// Stand-in for the Unity engine (not the real engine): the legacy networking API (Network, NetworkView, RPCMode,
// NetworkPlayer, the RPC attribute, ...) over TCP on loopback between processes, and Ping.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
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

    /// <summary>Marks a method that NetworkView.RPC may call.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    public sealed class RPC : Attribute { }

    /// <summary>One end of a link: 0 is the server, the server numbers its clients from 1.</summary>
    public struct NetworkPlayer : IEquatable<NetworkPlayer>
    {
        internal int m_index;

        public bool Equals(NetworkPlayer other) => m_index == other.m_index;
        public override bool Equals(object obj) => obj is NetworkPlayer p && Equals(p);
        public override int GetHashCode() => m_index;
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) => a.Equals(b);
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) => !a.Equals(b);
    }

    /// <summary>
    /// Legacy network state over TCP on loopback: InitializeServer listens on 127.0.0.1:port, Connect opens a
    /// connection to it. Each RPC goes as an Int32 length and a BinaryFormatter frame (mode, method name, args).
    /// Received RPCs and the connect and disconnect messages (OnPlayerConnected, OnPlayerDisconnected,
    /// OnConnectedToServer, OnFailedToConnect) are handed to the main thread and delivered at the start of the
    /// next frame. A server relays a client's RPC for All or Others to its other clients and replays AllBuffered
    /// RPCs to clients that connect later.
    /// </summary>
    public static class Network
    {
        private static NetworkPeerType s_peerType = NetworkPeerType.Disconnected;
        private static readonly Dictionary<NetworkPlayer, TcpClient> s_links = new Dictionary<NetworkPlayer, TcpClient>();
        private static readonly List<object[]> s_buffered = new List<object[]>();
        private static int s_maxConnections;
        private static int s_nextIndex = 1;

        public static bool isServer => s_peerType == NetworkPeerType.Server;
        public static bool isClient => s_peerType == NetworkPeerType.Client;

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (s_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            if (listenPort < 0 || listenPort > 65535) return NetworkConnectionError.IncorrectParameters;
            TcpListener listener;
            try
            {
                listener = new TcpListener(IPAddress.Loopback, listenPort);
                listener.Start();
            }
            catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
            s_maxConnections = connections;
            s_peerType = NetworkPeerType.Server;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        client.NoDelay = true;
                        NetworkPlayer p;
                        lock (s_links)
                        {
                            if (s_links.Count >= s_maxConnections) { client.Close(); continue; }
                            p = new NetworkPlayer { m_index = s_nextIndex++ };
                            s_links[p] = client;
                            foreach (object[] frame in s_buffered) Send(client, frame);
                        }
                        Post(() => Broadcast("OnPlayerConnected", p, true));
                        StartReader(p, client);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true, Name = "Network server" }.Start();
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            if (string.IsNullOrEmpty(IP)) return NetworkConnectionError.EmptyConnectTarget;
            if (s_peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToServer;
            s_peerType = NetworkPeerType.Connecting;
            new Thread(() =>
            {
                TcpClient client = new TcpClient();
                try { client.Connect(IP, remotePort); client.NoDelay = true; }
                catch (Exception)
                {
                    Post(() => { s_peerType = NetworkPeerType.Disconnected; Broadcast("OnFailedToConnect", NetworkConnectionError.ConnectionFailed, true); });
                    return;
                }
                NetworkPlayer server = new NetworkPlayer { m_index = 0 };
                lock (s_links) s_links[server] = client;
                Post(() => { s_peerType = NetworkPeerType.Client; Broadcast("OnConnectedToServer", null, false); });
                StartReader(server, client);
            }) { IsBackground = true, Name = "Network client" }.Start();
            return NetworkConnectionError.NoError;
        }

        /// <summary>Sends an RPC frame to the remote side(s): a client to its server, a server to its clients but except.</summary>
        internal static void SendRPC(RPCMode mode, string name, object[] args, NetworkPlayer? except)
        {
            object[] frame = { (int)mode, name, args };
            lock (s_links)
            {
                if (mode == RPCMode.AllBuffered || mode == RPCMode.OthersBuffered) s_buffered.Add(frame);
                foreach (KeyValuePair<NetworkPlayer, TcpClient> link in s_links)
                    if (except == null || link.Key != except.Value) Send(link.Value, frame);
            }
        }

        private static void Post(Action a) => EngineHost.PostToMainThread(a);

        private static void Send(TcpClient client, object[] frame)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                new BinaryFormatter().Serialize(ms, frame);
                byte[] data = ms.ToArray();
                NetworkStream stream = client.GetStream();
                stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                stream.Write(data, 0, data.Length);
            }
            catch (Exception e) { Debug.LogWarning("Network: send failed: " + e.Message); }
        }

        private static void StartReader(NetworkPlayer sender, TcpClient client)
        {
            new Thread(() =>
            {
                try
                {
                    BinaryReader reader = new BinaryReader(client.GetStream());
                    while (true)
                    {
                        int length = reader.ReadInt32();
                        object[] frame = (object[])new BinaryFormatter().Deserialize(new MemoryStream(reader.ReadBytes(length)));
                        Post(() => Receive(sender, (RPCMode)(int)frame[0], (string)frame[1], (object[])frame[2]));
                    }
                }
                catch (Exception) { }
                bool known;
                lock (s_links) known = s_links.Remove(sender);
                client.Close();
                if (!known) return;
                if (sender.m_index == 0)
                    Post(() => s_peerType = NetworkPeerType.Disconnected);
                else
                    Post(() => Broadcast("OnPlayerDisconnected", sender, true));
            }) { IsBackground = true, Name = "Network reader" }.Start();
        }

        private static void Receive(NetworkPlayer sender, RPCMode mode, string name, object[] args)
        {
            if (isServer && mode != RPCMode.Server) SendRPC(mode, name, args, sender);
            foreach (Object o in EngineHost.FindAll(typeof(NetworkView), false))
                ((NetworkView)o).CallLocal(name, args);
        }

        private static void Broadcast(string message, object value, bool hasValue)
        {
            foreach (Object o in EngineHost.FindAll(typeof(MonoBehaviour), false))
                EngineHost.SendMessageTo((Component)o, message, value, hasValue);
        }
    }

    /// <summary>
    /// Legacy RPC sender: calls the methods of that name on the components of this GameObject where the mode
    /// includes this side (All, AllBuffered, Server on the server) and sends the call over the network where it
    /// includes the other side (Server from a client, All and Others from either).
    /// </summary>
    public class NetworkView : Behaviour
    {
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            args = args ?? new object[0];
            bool local = mode == RPCMode.All || mode == RPCMode.AllBuffered || (mode == RPCMode.Server && Network.isServer);
            bool remote = mode != RPCMode.Server || Network.isClient;
            if (remote) Network.SendRPC(mode, name, args, null);
            if (local) CallLocal(name, args);
        }

        internal void CallLocal(string name, object[] args)
        {
            if (gameObject == null) return;
            foreach (Component c in gameObject.GetComponents<Component>())
            {
                if (!(c is MonoBehaviour)) continue;
                foreach (MethodInfo m in EngineHost.FindMethods(c.GetType(), name, args.Length))
                {
                    if (m.GetParameters().Length != args.Length) continue;
                    try { m.Invoke(c, args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                    catch (ArgumentException e) { Debug.LogError("RPC " + name + ": " + e.Message); }
                }
            }
        }
    }

    /// <summary>ICMP echo to an address, run in the background; like the engine's, isDone turns true only when a reply came.</summary>
    public sealed class Ping
    {
        private volatile bool m_done;

        public Ping(string address)
        {
            Task.Run(() =>
            {
                try
                {
                    using (var p = new System.Net.NetworkInformation.Ping())
                    {
                        if (p.Send(address, 1000).Status == System.Net.NetworkInformation.IPStatus.Success) m_done = true;
                    }
                }
                catch (Exception) { }
            });
        }

        public bool isDone => m_done;
    }
}

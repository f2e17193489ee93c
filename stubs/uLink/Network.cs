// Stands in for uLink, the networking between the clients and a game server: Network, NetworkView,
// NetworkPlayer, uLink.MonoBehaviour and the uLink_On… callbacks, over loopback TCP (Link.cs).
// One authoritative server; a client talks to the server only. Global events go to every script
// of the scene, per-object ones (instantiation, state sync, RPCs) to every script of the object.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace uLink
{
    public enum RPCMode { Server, Others }

    public enum NetworkConnectionError { NoError }

    public enum NetworkDisconnection { IsClosing, LostConnection }

    public enum NetworkGroup { unassigned }

    public class NetworkPlayer
    {
        public static readonly NetworkPlayer server = new NetworkPlayer(0, null);

        internal readonly int id;
        internal readonly Link link;
        internal byte[] login;

        public object localData;

        internal NetworkPlayer(int id, Link link)
        {
            this.id = id;
            this.link = link;
        }

        public bool isConnected { get; internal set; }

        public BitStream loginData { get { return new BitStream(login); } }

        public override string ToString() { return "player " + id; }
    }

    public class NetworkPlayerApproval
    {
        internal object[] data;

        public void Approve(params object[] approvalData) { data = approvalData; }
    }

    public class NetworkMessageInfo
    {
        internal NetworkMessageInfo(NetworkPlayer sender, double timestamp, NetworkView view)
        {
            this.sender = sender;
            this.timestamp = timestamp;
            networkView = view;
        }

        public NetworkPlayer sender { get; private set; }

        public double timestamp { get; private set; }

        public NetworkView networkView { get; private set; }
    }

    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
    }

    // Added to each network-instantiated object; its RPCs go to the same object on the other side.
    public class NetworkView : UnityEngine.MonoBehaviour
    {
        internal int viewID;
        internal byte[] initial;
        internal string proxyName, ownerName;
        internal int createdFrame;

        public NetworkPlayer owner { get; internal set; }

        public BitStream initialData { get { return new BitStream(initial); } }

        public void RPC(string name, NetworkPlayer target, params object[] args) { Network.Send(this, name, target, args); }

        public void RPC(string name, RPCMode mode, params object[] args) { Network.Send(this, name, mode == RPCMode.Others ? null : NetworkPlayer.server, args); }

        public void RPC<T>(string name, RPCMode mode, T arg) { RPC(name, mode, new object[] { arg }); }

        /// <summary>
        /// Goes out exactly like RPC, over the same reliable, ordered TCP link, whereas uLink sends
        /// unreliable RPCs without guaranteed delivery or order.
        /// </summary>
        public void UnreliableRPC(string name, NetworkPlayer target, params object[] args) { RPC(name, target, args); }
    }

    public static class Network
    {
        private enum Msg { Hello, Approved, Spawn, Destroy, Rpc, State, Redirect }

        private const double SyncInterval = 1.0 / 15;
        private static readonly DateTime epoch = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private static readonly Inbox inbox = new Inbox(() => isMessageQueueRunning, Receive);
        private static readonly Dictionary<int, NetworkView> views = new Dictionary<int, NetworkView>();
        private static readonly List<NetworkPlayer> players = new List<NetworkPlayer>(); // server: the connected clients
        private static readonly Dictionary<int, NetworkPlayer> owners = new Dictionary<int, NetworkPlayer>(); // client
        private static TcpListener listener;
        private static Link link; // client: the connection to the server
        private static string password;
        private static byte[] login, approval;
        private static int lastViewID, lastPlayerID, frame;
        private static double lastSync;

        public static bool isAuthoritativeServer;
        public static bool useDifferentStateForOwner;
        public static bool isMessageQueueRunning = true;

        static Network() { Engine.BeforeUpdate += Pump; }

        public static bool isServer { get; private set; }

        // One clock for every process of the machine, so that timestamps compare across them.
        public static double time { get { return (DateTime.UtcNow - epoch).TotalSeconds; } }

        public static ulong timeInMillis { get { return (ulong)(DateTime.UtcNow - epoch).TotalMilliseconds; } }

        public static BitStream approvalData { get { return new BitStream(approval); } }

        /// <summary>
        /// maxConnections is ignored and NoError is returned whatever happens, whereas uLink caps
        /// the number of incoming connections at maxConnections.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int maxConnections, int listenPort)
        {
            listener = Link.Listen(listenPort, inbox);
            isServer = true;
            Engine.Post(() => Calls.ToScene("uLink_OnServerInitialized"));
            return NetworkConnectionError.NoError;
        }

        public static NetworkConnectionError Connect(string host, int remotePort, string password, params object[] loginData)
        {
            Open(host, remotePort, password, BitStream.Pack(loginData));
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect()
        {
            if (link != null) link.Close();
            if (listener == null) return;
            listener.Stop();
            foreach (NetworkPlayer p in players) p.link.Close();
        }

        public static GameObject Instantiate<T>(NetworkPlayer owner, GameObject proxyPrefab, GameObject ownerPrefab, GameObject creatorPrefab,
            Vector3 position, Quaternion rotation, NetworkGroup group, T initialData)
        {
            BitStream data = new BitStream();
            data.Write(initialData);
            NetworkView v = Spawn(++lastViewID, owner, creatorPrefab, position, rotation, data.ToArray());
            v.proxyName = proxyPrefab.name;
            v.ownerName = ownerPrefab.name;
            foreach (NetworkPlayer p in players) SendSpawn(v, p);
            return v.gameObject;
        }

        // Owned by the server, whose copy is the owner prefab.
        public static GameObject Instantiate<T>(GameObject proxyPrefab, GameObject ownerPrefab, Vector3 position, Quaternion rotation,
            NetworkGroup group, T initialData)
        {
            return Instantiate(NetworkPlayer.server, proxyPrefab, ownerPrefab, ownerPrefab, position, rotation, group, initialData);
        }

        public static void Destroy(GameObject go)
        {
            NetworkView v = go.GetComponent<NetworkView>();
            if (v != null) Forget(v.viewID);
            UnityEngine.Object.Destroy(go);
        }

        public static void DestroyPlayerObjects(NetworkPlayer owner)
        {
            foreach (NetworkView v in new List<NetworkView>(views.Values))
                if (v != null && v.owner == owner) Destroy(v.gameObject);
        }

        // No RPC is buffered here, so there is none to remove.
        public static void RemoveRPCs(NetworkPlayer player) { }

        public static void RedirectConnection(NetworkPlayer player, string host, int port)
        {
            BitStream s = Message(Msg.Redirect);
            s.WriteString(host);
            s.WriteInt32(port);
            player.link.Send(s.ToArray());
        }

        // to: a client, the server, or null for every client.
        internal static void Send(NetworkView v, string name, NetworkPlayer to, object[] args)
        {
            BitStream s = Message(Msg.Rpc);
            s.WriteInt32(v.viewID);
            s.WriteString(name);
            s.Write(time);
            s.WriteBytes(BitStream.Pack(args));
            if (!isServer)
            {
                if (link != null) link.Send(s.ToArray());
            }
            else if (to == null) foreach (NetworkPlayer p in players) p.link.Send(s.ToArray());
            else if (to.link != null) to.link.Send(s.ToArray());
        }

        private static BitStream Message(Msg kind)
        {
            BitStream s = new BitStream();
            s.WriteInt32((int)kind);
            return s;
        }

        private static void Open(string host, int port, string pwd, byte[] loginData)
        {
            password = pwd;
            login = loginData;
            BitStream s = Message(Msg.Hello);
            s.WriteString(pwd);
            s.WriteBytes(loginData);
            link = Link.Connect(host, port, s.ToArray(), inbox, null);
        }

        private static void Receive(Received m)
        {
            try
            {
                if (isServer) OnServer(m);
                else if (m.link == link) OnClient(m);
            }
            catch (Exception e) { Debug.LogError("uLink: " + e); }
        }

        // After the messages of the frame.
        private static void Pump()
        {
            frame++;
            if (isServer && time - lastSync >= SyncInterval)
            {
                lastSync = time;
                Sync();
            }
        }

        private static void OnServer(Received m)
        {
            NetworkPlayer p = (NetworkPlayer)m.link.tag;
            if (m.kind == Ev.Opened) m.link.tag = new NetworkPlayer(++lastPlayerID, m.link);
            else if (m.kind == Ev.Closed)
            {
                if (!players.Remove(p)) return;
                p.isConnected = false;
                Calls.ToScene("uLink_OnPlayerDisconnected", p);
            }
            else if (m.kind == Ev.Data)
            {
                BitStream s = new BitStream(m.data);
                if ((Msg)s.ReadInt32() == Msg.Rpc) Deliver(s, p);
                else
                {
                    s.ReadString(); // the password: none is checked
                    p.login = s.ReadBytes();
                    NetworkPlayerApproval a = new NetworkPlayerApproval();
                    Calls.ToScene("uLink_OnPlayerApproval", a);
                    BitStream reply = Message(Msg.Approved);
                    reply.WriteBytes(BitStream.Pack(a.data));
                    p.link.Send(reply.ToArray());
                    p.isConnected = true;
                    players.Add(p);
                    foreach (NetworkView v in views.Values) if (v != null) SendSpawn(v, p);
                    Calls.ToScene("uLink_OnPlayerConnected", p);
                }
            }
        }

        private static void OnClient(Received m)
        {
            // A failed connection is only logged, and the scene's scripts get no
            // uLink_OnFailedToConnect, which uLink raises when a connection attempt fails.
            if (m.kind == Ev.Failed) Debug.LogError("uLink: could not connect to the server");
            if (m.kind == Ev.Closed)
            {
                link = null;
                Clear();
                Calls.ToScene("uLink_OnDisconnectedFromServer", m.link.closing ? NetworkDisconnection.IsClosing : NetworkDisconnection.LostConnection);
            }
            if (m.kind != Ev.Data || m.link.closing) return; // after Disconnect, nothing more from the server
            BitStream s = new BitStream(m.data);
            int id;
            switch ((Msg)s.ReadInt32())
            {
                case Msg.Approved:
                    approval = s.ReadBytes();
                    Calls.ToScene("uLink_OnConnectedToServer", m.link.remote);
                    break;
                case Msg.Spawn:
                    id = s.ReadInt32();
                    NetworkPlayer owner = Owner(s.ReadInt32());
                    string prefabName = s.ReadString();
                    GameObject prefab = Resources.Load<GameObject>(prefabName);
                    Vector3 pos = s.ReadVector3();
                    Quaternion rot = s.Read<Quaternion>();
                    if (prefab == null) Debug.LogError("uLink: no prefab " + prefabName + " in Resources");
                    else Spawn(id, owner, prefab, pos, rot, s.ReadBytes());
                    break;
                case Msg.Destroy:
                    NetworkView gone;
                    if (views.TryGetValue(id = s.ReadInt32(), out gone) && gone != null) UnityEngine.Object.Destroy(gone.gameObject);
                    views.Remove(id);
                    break;
                case Msg.Rpc:
                    Deliver(s, NetworkPlayer.server);
                    break;
                case Msg.State:
                    NetworkView v;
                    if (!views.TryGetValue(s.ReadInt32(), out v) || v == null) break;
                    string callback = s.ReadBoolean() ? "uLink_OnSerializeNetworkViewOwner" : "uLink_OnSerializeNetworkView";
                    NetworkMessageInfo info = new NetworkMessageInfo(NetworkPlayer.server, s.Read<double>(), v);
                    Calls.ToObject(v.gameObject, callback, new BitStream(s.ReadBytes()), info);
                    break;
                case Msg.Redirect:
                    string host = s.ReadString();
                    int port = s.ReadInt32();
                    Calls.ToScene("uLink_OnRedirectingToServer", new IPEndPoint(Dns.GetHostAddresses(host)[0], port));
                    Clear();
                    Open(host, port, password, login); // the old connection's end is no longer heard
                    m.link.Close();
                    break;
            }
        }

        private static NetworkPlayer Owner(int id)
        {
            NetworkPlayer p;
            if (id == 0) return NetworkPlayer.server;
            if (!owners.TryGetValue(id, out p)) owners[id] = p = new NetworkPlayer(id, null);
            return p;
        }

        private static NetworkView Spawn(int id, NetworkPlayer owner, GameObject prefab, Vector3 pos, Quaternion rot, byte[] data)
        {
            GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab, pos, rot);
            NetworkView v = go.GetComponent<NetworkView>();
            if (v == null) v = go.AddComponent<NetworkView>();
            v.viewID = id;
            v.owner = owner;
            v.initial = data;
            v.createdFrame = frame;
            views[id] = v;
            Calls.ToObject(go, "uLink_OnNetworkInstantiate", new NetworkMessageInfo(NetworkPlayer.server, time, v));
            return v;
        }

        private static void SendSpawn(NetworkView v, NetworkPlayer to)
        {
            BitStream s = Message(Msg.Spawn);
            s.WriteInt32(v.viewID);
            s.WriteInt32(v.owner.id);
            s.WriteString(to == v.owner ? v.ownerName : v.proxyName);
            s.WriteVector3(v.transform.position);
            s.Write(v.transform.rotation);
            s.WriteBytes(v.initial);
            to.link.Send(s.ToArray());
        }

        // Server: drops a view and has the clients destroy their copies.
        private static void Forget(int id)
        {
            views.Remove(id);
            BitStream s = Message(Msg.Destroy);
            s.WriteInt32(id);
            foreach (NetworkPlayer p in players) p.link.Send(s.ToArray());
        }

        // Client: the objects of a server it has left.
        private static void Clear()
        {
            foreach (NetworkView v in views.Values) if (v != null) UnityEngine.Object.Destroy(v.gameObject);
            views.Clear();
            owners.Clear();
        }

        private static void Deliver(BitStream s, NetworkPlayer sender)
        {
            int id = s.ReadInt32();
            string name = s.ReadString();
            double timestamp = s.Read<double>();
            byte[] args = s.ReadBytes();
            NetworkView v;
            if (!views.TryGetValue(id, out v) || v == null)
            {
                Debug.LogError("uLink: RPC " + name + " for unknown view " + id);
                return;
            }
            NetworkMessageInfo info = new NetworkMessageInfo(sender, timestamp, v);
            bool found = false;
            foreach (Component c in Calls.Scripts(v.gameObject)) found |= Calls.Rpc(c, name, args, info);
            if (!found) Debug.LogError("uLink: no [RPC] method " + name + " on " + v.gameObject.name);
        }

        // Server, at a steady rate: each object's state, written by its scripts, to every client.
        // Objects are skipped until their scripts have had their Start.
        private static void Sync()
        {
            foreach (int id in new List<int>(views.Keys))
            {
                NetworkView v = views[id];
                if (v == null) { Forget(id); continue; }
                if (frame < v.createdFrame + 2 || players.Count == 0) continue;
                byte[] proxy = null, own = null;
                foreach (NetworkPlayer p in players)
                {
                    bool isOwner = useDifferentStateForOwner && p == v.owner;
                    if (isOwner && own == null) own = State(v, true);
                    if (!isOwner && proxy == null) proxy = State(v, false);
                    byte[] b = isOwner ? own : proxy;
                    if (b.Length > 0) p.link.Send(b);
                }
            }
        }

        private static byte[] State(NetworkView v, bool forOwner)
        {
            BitStream state = new BitStream();
            double t = time;
            Calls.ToObject(v.gameObject, forOwner ? "uLink_OnSerializeNetworkViewOwner" : "uLink_OnSerializeNetworkView",
                state, new NetworkMessageInfo(NetworkPlayer.server, t, v));
            byte[] data = state.ToArray();
            if (data.Length == 0) return data;
            BitStream s = Message(Msg.State);
            s.WriteInt32(v.viewID);
            s.WriteBoolean(forOwner);
            s.Write(t);
            s.WriteBytes(data);
            return s.ToArray();
        }
    }
}

// Stands in for uLobby, the networking between the lobby and its peers (clients and game servers):
// one lobby process that the peers connect to, RPCs by name to the listeners' [RPC] methods, and the
// uLobby_On… events to the listeners, over loopback TCP (uLink/Link.cs). No encryption: the security
// calls only raise their events.
using System;
using System.Collections.Generic;
using uLink;
using UnityEngine;

namespace uLobby
{
    public enum LobbyPeerType { Client, Server }

    public enum LobbyMessageFlags { Unencrypted, doNotCompress }

    // One object per connection: the lobby as a peer sees it, or a peer as the lobby sees it.
    public class LobbyPeer
    {
        internal Link link;

        public static LobbyPeer lobby { get { return Lobby.lobby; } }

        public LobbyPeerType type { get; internal set; }
    }

    public class LobbyMessageInfo
    {
        internal LobbyMessageInfo(LobbyPeer sender) { this.sender = sender; }

        public LobbyPeer sender { get; private set; }
    }

    public static class Lobby
    {
        internal static int port = 45000;
        private static readonly List<object> listeners = new List<object>();
        private static readonly List<LobbyPeer> peers = new List<LobbyPeer>(); // lobby: the peers that said who they are
        private static readonly Inbox inbox = new Inbox(() => true, Pump);

        public static LobbyPeer lobby { get; private set; }

        public static void AddListener(object listener)
        {
            if (!listeners.Contains(listener)) listeners.Add(listener);
        }

        public static void RemoveListener(object listener) { listeners.Remove(listener); }

        /// <summary>
        /// maxConnections is ignored in this stub, so any number of peers can connect, whereas
        /// uLobby caps the lobby's connections at that number.
        /// </summary>
        public static void InitializeLobby(int maxConnections, int listenPort)
        {
            Link.Listen(listenPort, inbox);
            port = listenPort;
            Engine.Post(() => Raise("uLobby_OnLobbyInitialized"));
        }

        public static void ConnectAsClient(string host, int port) { Connect(host, port, LobbyPeerType.Client); }

        public static void ConnectAsServer(string host, int port) { Connect(host, port, LobbyPeerType.Server); }

        public static void CloseConnection(LobbyPeer peer, bool sendDisconnectionNotification, int timeout)
        {
            if (peer != null) peer.link.Close();
        }

        public static void InitializeSecurity(LobbyPeer peer) { Engine.Post(() => Raise("uLobby_OnSecurityInitialized", peer)); }

        public static void UninitializeSecurity(LobbyPeer peer) { Engine.Post(() => Raise("uLobby_OnSecurityUninitialized", peer)); }

        public static List<LobbyPeer> GetClients() { return peers.FindAll(p => p.type == LobbyPeerType.Client); }

        public static void RPC(string name, LobbyPeer target, params object[] args) { Send(name, target, BitStream.Pack(args)); }

        public static void RPC(string name, List<LobbyPeer> targets, params object[] args)
        {
            byte[] packed = BitStream.Pack(args);
            foreach (LobbyPeer p in targets) Send(name, p, packed);
        }

        /// <summary>
        /// The flags are ignored in this stub and the message goes out like any other RPC, while in
        /// uLobby they change how it is sent, such as unencrypted or without compression.
        /// </summary>
        public static void RPC(LobbyMessageFlags flags, string name, LobbyPeer target, params object[] args) { RPC(name, target, args); }

        private static void Connect(string host, int port, LobbyPeerType type)
        {
            BitStream hello = new BitStream();
            hello.WriteInt32((int)type);
            lobby = new LobbyPeer();
            lobby.link = Link.Connect(host, port, hello.ToArray(), inbox, lobby);
        }

        private static void Send(string name, LobbyPeer to, byte[] args)
        {
            if (to == null)
            {
                Debug.LogError("uLobby: RPC " + name + " to no peer");
                return;
            }
            BitStream s = new BitStream();
            s.WriteString(name);
            s.WriteBytes(args);
            to.link.Send(s.ToArray());
        }

        private static void Pump(Received m)
        {
            try { Handle(m); }
            catch (Exception e) { Debug.LogError("uLobby: " + e); }
        }

        private static void Handle(Received m)
        {
            LobbyPeer peer = (LobbyPeer)m.link.tag;
            if (m.kind == Ev.Failed) Raise("uLobby_OnFailedToConnect");
            else if (m.kind == Ev.Opened)
            {
                if (peer == null) m.link.tag = new LobbyPeer { link = m.link };
                else Raise("uLobby_OnConnected");
            }
            else if (m.kind == Ev.Closed)
            {
                if (peer == lobby) Raise("uLobby_OnDisconnected");
                else if (peers.Remove(peer)) Raise("uLobby_OnPeerDisconnected", peer);
            }
            else if (peer != lobby && !peers.Contains(peer))
            {
                // A peer's first message says what it is.
                peer.type = (LobbyPeerType)new BitStream(m.data).ReadInt32();
                peers.Add(peer);
                Raise("uLobby_OnPeerConnected", peer);
            }
            else
            {
                BitStream s = new BitStream(m.data);
                string name = s.ReadString();
                byte[] args = s.ReadBytes();
                LobbyMessageInfo info = new LobbyMessageInfo(peer);
                bool found = false;
                foreach (object l in Listeners()) found |= Calls.Rpc(l, name, args, info);
                if (!found) Debug.LogError("uLobby: no listener has an [RPC] method " + name);
            }
        }

        private static void Raise(string name, params object[] args)
        {
            foreach (object l in Listeners()) Engine.SendTo(l, name, args);
        }

        // The listeners at this moment, less the destroyed ones.
        private static List<object> Listeners()
        {
            return listeners.FindAll(l => !(l is UnityEngine.Object) || (UnityEngine.Object)l != null);
        }
    }
}

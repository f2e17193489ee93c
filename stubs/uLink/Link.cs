// Not part of uLink's API: what the uLink, uLobby and uZone stand-ins share. A Link is one TCP
// connection on loopback carrying length-prefixed frames; its thread queues what arrives, and the
// libraries' queues are emptied together on the main thread. Calls delivers messages to methods found by name.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;

namespace uLink
{
    internal enum Ev { Opened, Data, Closed, Failed }

    internal class Received
    {
        public Link link;
        public Ev kind;
        public byte[] data;
        public long seq;
    }

    // A library's queue of what its links receive. All the queues of the process are emptied together on
    // the main thread at the start of each frame, in the order things arrived, so that a message the lobby
    // sent before a client connected is handled first; a closed queue (uLink's isMessageQueueRunning)
    // keeps its messages.
    internal class Inbox
    {
        private static readonly List<Inbox> all = new List<Inbox>();
        private static long count;
        private readonly ConcurrentQueue<Received> queue = new ConcurrentQueue<Received>();
        private readonly Func<bool> open;
        private readonly Action<Received> handle;

        internal Inbox(Func<bool> open, Action<Received> handle)
        {
            this.open = open;
            this.handle = handle;
            if (all.Count == 0) Engine.BeforeUpdate += Pump;
            all.Add(this);
        }

        internal void Add(Received m)
        {
            lock (all)
            {
                m.seq = ++count;
                queue.Enqueue(m);
            }
        }

        private static void Pump()
        {
            while (true)
            {
                Inbox next = null;
                Received head, first = null;
                foreach (Inbox i in all)
                    if (i.open() && i.queue.TryPeek(out head) && (first == null || head.seq < first.seq)) { next = i; first = head; }
                if (next == null) return;
                next.queue.TryDequeue(out head);
                next.handle(head);
            }
        }
    }

    internal class Link
    {
        public readonly TcpClient tcp;
        public object tag; // the peer or player at the other end
        public IPEndPoint remote;
        public bool closing; // closed from this side
        private readonly Inbox inbox;
        private NetworkStream stream;

        private Link(TcpClient tcp, Inbox inbox, object tag)
        {
            this.tcp = tcp;
            this.inbox = inbox;
            this.tag = tag;
        }

        public static TcpListener Listen(int port, Inbox inbox)
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, port);
            l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            l.Start();
            Spawn(() =>
            {
                try
                {
                    while (true)
                    {
                        Link c = new Link(l.AcceptTcpClient(), inbox, null);
                        Spawn(() => c.Read());
                    }
                }
                catch (Exception) { }
            });
            return l;
        }

        // Connects in the background, sends `first` as the first frame, then reads.
        public static Link Connect(string host, int port, byte[] first, Inbox inbox, object tag)
        {
            Link c = new Link(new TcpClient(), inbox, tag);
            Spawn(() =>
            {
                try
                {
                    c.tcp.Connect(host, port);
                    c.Send(first);
                }
                catch (Exception)
                {
                    inbox.Add(new Received { link = c, kind = Ev.Failed });
                    return;
                }
                c.Read();
            });
            return c;
        }

        public void Send(byte[] data)
        {
            lock (this)
            {
                try
                {
                    if (stream == null) stream = tcp.GetStream();
                    stream.Write(BitConverter.GetBytes(data.Length), 0, 4);
                    stream.Write(data, 0, data.Length);
                }
                catch (Exception) { } // a closed connection: its Closed event tells
            }
        }

        public void Close()
        {
            closing = true;
            try { tcp.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
            tcp.Close();
        }

        private void Read()
        {
            tcp.NoDelay = true;
            remote = (IPEndPoint)tcp.Client.RemoteEndPoint;
            NetworkStream s = tcp.GetStream();
            inbox.Add(new Received { link = this, kind = Ev.Opened });
            try
            {
                while (true)
                {
                    byte[] data = ReadFull(s, BitConverter.ToInt32(ReadFull(s, 4), 0));
                    inbox.Add(new Received { link = this, kind = Ev.Data, data = data });
                }
            }
            catch (Exception) { }
            inbox.Add(new Received { link = this, kind = Ev.Closed });
        }

        private static byte[] ReadFull(NetworkStream s, int n)
        {
            byte[] b = new byte[n];
            for (int got = 0; got < n; )
            {
                int k = s.Read(b, got, n - got);
                if (k <= 0) throw new System.IO.EndOfStreamException();
                got += k;
            }
            return b;
        }

        private static void Spawn(ThreadStart f)
        {
            new Thread(f) { IsBackground = true }.Start();
        }
    }

    internal static class Calls
    {
        // The method `name` of t's most-derived declaration, any accessibility.
        internal static MethodInfo Find(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name) return m;
            return null;
        }

        // Calls target's [RPC] method `name` with the arguments packed in data, and info last when
        // the method declares it. Tells whether target has such a method.
        internal static bool Rpc(object target, string name, byte[] data, object info)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null || !Array.Exists(m.GetCustomAttributes(true), a => a.GetType().Name.StartsWith("RPC"))) return false;
            ParameterInfo[] ps = m.GetParameters();
            bool withInfo = ps.Length > 0 && ps[ps.Length - 1].ParameterType == info.GetType();
            object[] args;
            try { args = BitStream.Unpack(data, ps, withInfo ? ps.Length - 1 : ps.Length); }
            catch (Exception e)
            {
                Debug.LogError("RPC " + name + " to " + target + ": unreadable arguments (" + e.Message + ")");
                return true;
            }
            if (withInfo) args[ps.Length - 1] = info;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
            return true;
        }

        // The scripts of a GameObject.
        internal static Component[] Scripts(GameObject go)
        {
            return Array.FindAll(go.transform.GetComponentsInChildren(typeof(UnityEngine.MonoBehaviour)), c => c.gameObject == go);
        }

        // Calls the method of that name, as the engine calls messages, on the scripts of a GameObject
        // or of the whole scene.
        internal static void ToObject(GameObject go, string name, params object[] args)
        {
            foreach (Component c in Scripts(go)) Engine.SendTo(c, name, args);
        }

        internal static void ToScene(string name, params object[] args)
        {
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.MonoBehaviour))) Engine.SendTo(o, name, args);
        }
    }
}

// Stands in for uZone, the service that starts game instances on other machines. There is no uZone
// master here: the lobby's InstanceManager plays it and starts each instance as a child process of
// this host, in its `game` role, with the command line
//   game <instance id> s<N>_server -LobbyIP 127.0.0.1 -LobbyPort <lobby port> -GamePort <free port>
// which the instance reads back through InstanceManager.Server. The instances end with the lobby:
// it holds their standard input, and they quit when it closes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace uZone
{
    public enum ErrorCode { BadMessageBody, BadMessageHeader, GameNotAvailable, NodeNotAvailable, InstanceStartFailed, NoPortAvailable, UnknownError }

    public class Node
    {
    }

    public class GameInstance
    {
        public int requestId;
        public string id;
        public string type;
        public string ip;
        public int port;
    }

    public static class InstanceManager
    {
        private static readonly List<GameObject> listeners = new List<GameObject>();
        private static readonly List<Process> children = new List<Process>();
        private static int lastRequest;

        static InstanceManager()
        {
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                lock (children) foreach (Process p in children) try { p.Kill(); } catch (Exception) { }
            };
        }

        public static void Initialise() { }

        public static void AddListener(GameObject listener)
        {
            if (!listeners.Contains(listener)) listeners.Add(listener);
        }

        public static void Connect(string host, int port) { Engine.Post(() => Raise("uZone_OnConnected", "lobby")); }

        // The instance starts next frame, once the caller has recorded the request id, and
        // uZone_OnInstanceStarted is raised in the same step, before the instance can register.
        public static int StartGameInstance(string type)
        {
            int request = ++lastRequest;
            Engine.Post(() => Start(request, type));
            return request;
        }

        private static void Start(int request, string type)
        {
            GameInstance gi = new GameInstance { requestId = request, id = "instance" + request, type = type, ip = "127.0.0.1" };
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            gi.port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string host = Assembly.GetEntryAssembly().Location;
            string args = string.Format("game {0} {1} -LobbyIP 127.0.0.1 -LobbyPort {2} -GamePort {3}", gi.id, type, uLobby.Lobby.port, gi.port);
            bool mono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo start = new ProcessStartInfo(mono ? "mono" : host, mono ? "\"" + host + "\" " + args : args);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            Process p;
            try { p = Process.Start(start); }
            catch (Exception e)
            {
                Debug.LogError("uZone: cannot start " + type + ": " + e.Message);
                Raise("uZone_OnError", ErrorCode.InstanceStartFailed);
                return;
            }
            p.EnableRaisingEvents = true;
            p.Exited += (s, e) => Engine.Post(() => Raise("uZone_OnInstanceStopped", gi.id));
            lock (children) children.Add(p);
            Raise("uZone_OnInstanceStarted", gi);
        }

        private static void Raise(string name, params object[] args)
        {
            foreach (GameObject go in listeners.ToArray()) if (go != null) uLink.Calls.ToObject(go, name, args);
        }

        // The instance's side.
        public static class Server
        {
            public static string[] cmdArgs { get; private set; }

            public static string instanceId { get; private set; }

            public static int gameServerPort { get; private set; }

            public static bool isInitialized { get; private set; }

            public static bool isConnected { get { return isInitialized; } }

            public static void Initialise()
            {
                cmdArgs = Environment.GetCommandLineArgs();
                instanceId = cmdArgs[2];
                gameServerPort = int.Parse(cmdArgs[Array.IndexOf(cmdArgs, "-GamePort") + 1]);
                isInitialized = true;
                new Thread(() =>
                {
                    while (Console.In.Read() >= 0) { }
                    Environment.Exit(0);
                }) { IsBackground = true }.Start();
            }
        }
    }
}

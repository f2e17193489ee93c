// Runs the program as it is joined: the lobby (and the game instances it starts) as the host starts
// them, in another process against the test database; the client in this process, from the host's
// own client scene, stepped frame by frame and fed the user's clicks and typing.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class LobbyProcess : IDisposable
{
    public static readonly string Root = FindRoot();
    readonly Process process;
    readonly StringWriter log = new StringWriter();

    public LobbyProcess()
    {
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.exe") + "\" lobby")
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true,
            WorkingDirectory = Root
        };
        process = Process.Start(start);
        process.OutputDataReceived += (s, e) => { lock (log) log.WriteLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (log) log.WriteLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        Wait(() => Log.Contains("Lobby initialized"), "the lobby to start");
    }

    public string Log { get { lock (log) return log.ToString(); } }

    public void Wait(Func<bool> done, string what)
    {
        for (var clock = Stopwatch.StartNew(); !done(); Thread.Sleep(50))
            if (clock.Elapsed.TotalSeconds > 60 || process.HasExited) throw new TimeoutException("waiting for " + what + "; lobby log:\n" + Log);
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.WaitForExit();
        Thread.Sleep(2000); // its game instances end when it is gone
    }

    static string FindRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "TeltaLor.sln"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }
}

public static class Client
{
    // A new client as the host starts it, its web pages read from wwwRoot.
    public static void Start(string wwwRoot = null)
    {
        Environment.SetEnvironmentVariable("WWW_ROOT", wwwRoot ?? Path.Combine(LobbyProcess.Root, "stubs", "www"));
        Engine.Reset();
        ClientScene.Register();
        Engine.LoadScene(0);
    }

    public static void StepUntil(Func<bool> done, string what)
    {
        for (var clock = Stopwatch.StartNew(); !done(); Thread.Sleep(10))
        {
            if (clock.Elapsed.TotalSeconds > 60) throw new TimeoutException("waiting for " + what);
            Engine.Step();
        }
    }

    public static bool Shows(string panel)
    {
        return GUIManager.Instance.currentlyDisplayed.Exists(p => p.PanelName == panel || p.name == panel);
    }

    public static string Status { get { return GUIManager.Instance.labConn.content.text; } }

    public static LoginClient Login { get { return UnityEngine.Object.FindObjectOfType<LoginClient>(); } }
}

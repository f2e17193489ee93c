// Runs the program as it is joined: the lobby (and the game instances it starts) as the host starts
// them, in another process against the test database; the client in this process, from the host's
// own client scene, stepped frame by frame and fed the user's clicks and typing; another client, when
// a test needs two, as a process fed its user's lines.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using MySql.Data.MySqlClient;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A host process: the lobby by default, or a client ("client", ready once connected to the lobby).
public sealed class HostProcess : IDisposable
{
    public static readonly string Root = FindRoot();
    readonly Process process;
    readonly StringWriter log = new StringWriter();
    readonly StreamWriter input;

    public HostProcess(string role = "lobby", string ready = "Lobby initialized")
    {
        Client.ForgetLanguage();
        var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Host.exe") + "\" " + role)
        {
            UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true,
            WorkingDirectory = Root, StandardOutputEncoding = Encoding.UTF8
        };
        start.EnvironmentVariables["WWW_ROOT"] = Path.Combine(Root, "stubs", "www");
        process = Process.Start(start);
        input = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false)) { AutoFlush = true };
        process.OutputDataReceived += (s, e) => { lock (log) log.WriteLine(e.Data); };
        process.ErrorDataReceived += (s, e) => { lock (log) log.WriteLine(e.Data); };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        Wait(() => Log.Contains(ready), role + " to start");
    }

    public string Log { get { lock (log) return log.ToString(); } }

    // The user's lines (a client's "click …", "type …").
    public void Send(params string[] lines) { foreach (string l in lines) input.WriteLine(l); }

    public void Wait(Func<bool> done, string what)
    {
        for (var clock = Stopwatch.StartNew(); !done(); Thread.Sleep(50))
            if (clock.Elapsed.TotalSeconds > 60 || process.HasExited) throw new TimeoutException("waiting for " + what + "; log:\n" + Log);
    }

    public void Dispose()
    {
        if (!process.HasExited) process.Kill();
        process.WaitForExit();
        Thread.Sleep(2000); // a lobby's game instances end when it is gone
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
    // A new client as the host starts it, its web pages read from wwwRoot; the one before quits first
    // (closing its connections, as the end of its process would). The language saved before is forgotten
    // unless the start is a restart.
    public static void Start(string wwwRoot = null, bool restart = false)
    {
        if (!restart) ForgetLanguage();
        Environment.SetEnvironmentVariable("WWW_ROOT", wwwRoot ?? Path.Combine(HostProcess.Root, "stubs", "www"));
        Engine.Quit();
        Engine.Reset();
        ClientScene.Register();
        Engine.LoadScene(0);
    }

    // The user's saved preferences (the language), gone: the language is asked at the next start.
    public static void ForgetLanguage() { File.Delete(Path.Combine(Application.persistentDataPath, "prefs")); }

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

    // A new client, in French, at the connection panel once connected to the lobby.
    public static void Connect(string wwwRoot = null)
    {
        Start(wwwRoot);
        StepUntil(() => Shows("Options"), "the language choice");
        Engine.Click("Français");
        StepUntil(() => Shows("Connexion") && Login.currentState == LobbyState.LogIn, "the connection panel");
    }

    // From the account-creation panel, as the user's lines; the error text shown, or null once in the game.
    public static string CreateAccount(string login, string password, string mail = null) { return Answer(Login.newAccountCallbacks.log, CreateLines(login, password, mail)); }

    public static string[] CreateLines(string login, string password, string mail = null)
    {
        return new[] { "click Créer un compte", "type newlogin " + login, "type mail " + (mail ?? login + "@example.org"), "type newpassword " + password,
                       "type confirmation " + password, "type description Nouveau", "click Créer" };
    }

    // From the connection panel; the error text shown, or null once in the game.
    public static string LogIn(string login, string password)
    {
        return Answer(Login.existingAccountCallbacks.log, "type login " + login, "type password " + password, "click Se connecter");
    }

    // The user's lines; the text the log label then shows, or null once in the game.
    public static string Answer(UILabel log, params string[] lines)
    {
        log.content.text = "";
        foreach (string line in lines) Program.Act(line);
        StepUntil(() => log.content.text != "" || Login.currentState == LobbyState.Game, "the lobby's answer");
        return Login.currentState == LobbyState.Game ? null : log.content.text;
    }

    // A new account (created from the connection panel), once its avatar is in room 1; its login.
    public static string EnterWithNewAccount(string prefix, string wwwRoot = null)
    {
        string login = NewLogin(prefix);
        Connect(wwwRoot);
        Assert.Null(CreateAccount(login, "secret1"));
        StepUntil(() => Avatar != null, "the player's avatar");
        return login;
    }

    // The player's own avatar in the loaded room.
    public static PlayerOwner Avatar { get { return UnityEngine.Object.FindObjectOfType<PlayerManagerOnClient>()?.ownPlayer; } }

    // Through room 1's exit to the library (refused in the avatar's first second, ValideTraverse), until
    // the new avatar stands in room 2 and the database has the account there.
    public static void ExitToRoom2(string login)
    {
        PlayerOwner first = Avatar;
        var created = Stopwatch.StartNew();
        StepUntil(() => created.ElapsedMilliseconds > 1100, "the second after the avatar");
        ClickNear("Sortie_Bibliotheque");
        StepUntil(() => Application.loadedLevelName == "s2" && Avatar != null && Avatar != first, "the avatar in room 2");
        StepUntil(() => Db.Value("SELECT id_lieu FROM utilisateur WHERE login = @p0", login) == 2, "room 2 written");
    }

    // The user's click on the interaction button of a room's object, once the player is near enough for it to be on.
    public static void ClickNear(string label)
    {
        StepUntil(() => GameObject.Find(label).transform.GetComponentInChildren<UIButtonInteraction>().enabled, label + "'s button");
        Program.Act("click " + label);
    }

    // A client process of an existing account, logged in, in the game (in its own room when asked for a place).
    public static HostProcess Other(string login)
    {
        var other = new HostProcess("client", "[lobby] LogIn");
        other.Send("click Français", "type login " + login, "type password secret1", "click Se connecter");
        other.Wait(() => other.Log.Contains("[lobby] Game") || other.Log.Contains("[Valider]"), login + " logged in");
        if (!other.Log.Contains("[lobby] Game")) other.Send("click Valider");
        other.Wait(() => other.Log.Contains("Owner Set!!!"), login + "'s avatar");
        return other;
    }

    // A login no earlier run has used.
    public static string NewLogin(string prefix) { return prefix + DateTime.UtcNow.Ticks / 10000 % 100000000; }
}

public static class Db
{
    // Before the lobby starts (it loads the accounts once): a new group and its members (password "secret1",
    // one class each, the first the leader), each last in the room given; their logins.
    public static string[] Group(string prefix, params int[] rooms)
    {
        string name = Client.NewLogin(prefix);
        Value("INSERT INTO groupe (nom, description) VALUES (@p0, '')", name);
        long id = Value("SELECT id FROM groupe WHERE nom = @p0", name);
        var logins = new string[rooms.Length];
        for (int i = 0; i < rooms.Length; i++)
            Value("INSERT INTO utilisateur (login, loginDisplay, mail, classe, mdp, description, chef, id_Groupe, id_lieu) VALUES (@p0, @p0, "
                  + "CONCAT(@p0, '@example.org'), @p1, MD5('secret1SALT_KEY_PLACEHOLDER'), '', @p1 = 0, @p2, @p3)", logins[i] = name + "m" + i, i, id, rooms[i]);
        return logins;
    }

    // The first value a query gives, its parameters @p0, @p1, … from values.
    public static long Value(string sql, params object[] values) { return Convert.ToInt64(Scalar(sql, values)); }

    // The same, as text.
    public static string Text(string sql, params object[] values) { return Convert.ToString(Scalar(sql, values)); }

    static object Scalar(string sql, object[] values)
    {
        using (var connection = new MySqlConnection(Environment.GetEnvironmentVariable("DB_CONNECTION")))
        using (var command = new MySqlCommand(sql, connection))
        {
            connection.Open();
            for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@p" + i, values[i]);
            return command.ExecuteScalar();
        }
    }
}

// The start: the engine's part. Builds the role's scenes, loads the first and runs the frame loop.
//   Host lobby | Host client | Host game <instance id> s<N>_server -LobbyIP … (started by the lobby's uZone stand-in)
// The client reads the user's actions from standard input, one a line: "click <button label>",
// "type <control name> <text>", "point <x> <y>" (a click of the mouse at that point of the screen); "quit" closes its window.
using System;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string role = args.Length > 0 ? args[0] : "";
        Console.InputEncoding = Console.OutputEncoding = new UTF8Encoding(false);
        if (role == "lobby") LobbyScene.Register();
        else if (role == "game") GameScenes.Register();
        else if (role == "client") { ClientScene.Register(); new Thread(ReadActions) { IsBackground = true }.Start(); }
        else { Console.Error.WriteLine("usage: Host lobby|client"); return 2; }
        Engine.LoadScene(0);
        Engine.Run();
        return 0;
    }

    static void ReadActions()
    {
        string line;
        while ((line = Console.ReadLine()) != null) Act(line);
    }

    // One line of the user's input.
    public static void Act(string line)
    {
        string[] w = line.Trim().Split(new[] { ' ' }, 2);
        string[] t = w.Length > 1 ? w[1].Split(new[] { ' ' }, 2) : w;
        if (w[0] == "click" && w.Length > 1) Engine.Click(w[1]);
        else if (w[0] == "type" && w.Length > 1) Engine.Type(t[0], t.Length > 1 ? t[1] : "");
        else if (w[0] == "point" && t.Length > 1) Engine.Point(float.Parse(t[0], CultureInfo.InvariantCulture), float.Parse(t[1], CultureInfo.InvariantCulture));
        else if (w[0] == "quit") Application.Quit();
        else if (w[0] != "") Console.WriteLine("? click <button label> | type <control name> <text> | point <x> <y> | quit");
    }
}

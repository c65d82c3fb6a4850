// The start: does the host's (Unity's) part and no more. Starts the game server stand-in on this machine,
// loads the first scene and runs frames, taking commands from standard input.
using System;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        var server = GameServer.Server.Start();
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
        Engine.LoadScene(args.Length > 0 ? args[0] : "SplashLoadingScene");
        Engine.Step();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            switch (parts[0])
            {
                case "wait": Engine.Run(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture)); break;
                case "click": Console.WriteLine(Engine.Click(parts[1]) ? "clicked " + parts[1] : "no active object " + parts[1]); Engine.Step(); break;
                case "tree": Console.Write(Engine.Tree()); break;
                case "quit": server.Stop(); return;
                default: Console.WriteLine("commands: wait S, click NAME, tree, quit"); break;
            }
        }
        server.Stop();
    }
}

// The start: runs the load hooks, loads LoginScene, then runs frames and reads one command a line from stdin.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main()
    {
        Headless.RunInitializeOnLoadMethods(typeof(MonoSingleton<>).Assembly);
        SceneTable.Register();
        Headless.LoadScene("LoginScene");
        // Runs one step before reading commands, as each input command below also does after
        // acting.
        Headless.Step();
        // The loop ends at end of input or when the game asks to quit; that path and the quit
        // command both call Headless.Quit and return 0.
        for (string line; !Headless.QuitRequested && (line = Console.ReadLine()) != null;)
        {
            // The line is split at the first space only, so "type Path some text" gives the
            // command "type" and the rest "Path some text" with its spaces kept.
            var p = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length == 0) continue;
            string rest = p.Length > 1 ? p[1].Trim() : null;
            switch (p[0])
            {
                // Without a number, wait runs one second; the invariant culture makes "0.5" parse
                // the same on any locale.
                case "wait": Headless.Run(float.Parse(rest ?? "1", CultureInfo.InvariantCulture)); break;
                case "click": Headless.Click(rest); Headless.Step(); break;
                case "type":
                    var a = (rest ?? "").Split(' ', 2);
                    Headless.Type(a[0], a.Length > 1 ? a[1] : ""); Headless.Step(); break;
                case "show": Console.Write(Headless.Show(rest)); break;
                case "pause": Headless.Pause(true); Headless.Step(); break;
                case "resume": Headless.Pause(false); Headless.Step(); break;
                case "quit": Headless.Quit(); return 0;
                default: Console.WriteLine("unknown command: " + p[0] + " (wait S, click PATH, type PATH TEXT, show [PATH], pause, resume, quit)"); break;
            }
        }
        Headless.Quit();
        return 0;
    }
}

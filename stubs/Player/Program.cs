// The start: plays the Unity player's part. Builds the launcher scene (or SCENE), then reads one command a
// line from standard input and answers each (see README).
using System;
using System.Globalization;
using System.Linq;
using PelmeLix;
using UnityEngine;
using UnityEngine.StandIn;

namespace Player
{
    /// <summary>
    /// Takes the place of a built Unity player, which has no text console. It sets the invariant
    /// culture and reads its arguments as `--mode`, `NAME=VALUE` scene values, `--voice-overs` or
    /// the scene's name. It then starts that scene through Driver.Start and answers one command per
    /// line of standard input. This goes on until input ends, `quit` is read or
    /// Application.QuitRequested is set, and each command's answer or an `error:` line is printed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string scene = null;
            var values = new System.Collections.Generic.List<string>();
            var mode = PelmeLix.SimulationType.NonGuided;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--mode" && i + 1 < args.Length) mode = Enum.Parse<PelmeLix.SimulationType>(args[++i], true);
                else if (args[i].Contains("=")) values.Add(args[i]);
                else if (args[i] == "--voice-overs") Scenes.VoiceOvers = true;
                else scene = args[i];
            }
            if (!Driver.Start(scene, mode, values.ToArray()))
            {
                Console.WriteLine("no scene named " + scene);
                return 1;
            }
            Console.WriteLine("scene " + Engine.ActiveScene + " (" + mode + ")");
            string line;
            while ((line = Console.ReadLine()) != null && !Application.QuitRequested)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (line == "quit") break;
                try { Console.Write(Run(line)); }
                catch (Exception e) { Console.WriteLine("error: " + (e is System.Reflection.TargetInvocationException t && t.InnerException != null ? t.InnerException : e)); }
            }
            return 0;
        }

        static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Runs one command and returns what it answers.</summary>
        public static string Run(string line)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // a key written in quotes is taken as it stands (a key may be a space)
            var quoted = System.Text.RegularExpressions.Regex.Match(line, "^(\\w+) \"([^\"]*)\"(.*)$");
            if (quoted.Success) w = new[] { quoted.Groups[1].Value, quoted.Groups[2].Value }.Concat(quoted.Groups[3].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries)).ToArray();
            string rest = string.Join(" ", w.Skip(1));
            string Name(int trailing) => string.Join(" ", w.Skip(1).SkipLast(trailing));   // a key or a name may hold spaces
            switch (w[0])
            {
                case "open": Launcher.Open(rest); break;
                case "tab": Driver.Tab(int.Parse(w[1])); break;
                case "slider": Driver.Slider(Name(1), F(w[^1])); break;
                case "toggle": Driver.Toggle(Name(1), w[^1] == "on"); break;
                case "group": Driver.Group(Name(1), int.Parse(w[^1])); break;
                case "press": Driver.Press(rest); break;
                case "labels": Driver.Labels(w[1] == "on"); break;
                case "call": { var r = Driver.Call(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null); return r == null ? "" : r + "\n"; }
                case "drag": Driver.Drag(Name(2), F(w[^2]), F(w[^1])); break;
                case "tap": Driver.Tap(rest); break;
                case "key": Driver.Key(Enum.Parse<KeyCode>(w[1], true)); break;
                case "add": { var parts = w.Skip(1).Where(x => !x.Contains("=")).ToArray(); Driver.Add(string.Join(" ", parts.SkipLast(1)), parts[^1], w.Where(x => x.Contains("=")).ToArray()); break; } // NAME=VALUE: scene values
                case "set": Driver.Set(w[1], w[2], w[3], w[4]); break;
                case "language": Driver.Language(w[1]); break;
                case "wait": Driver.Wait(F(w[1])); break;
                case "show": return w.Length == 1 ? Driver.Show() : Driver.Show(rest);
                default: return "unknown command: " + w[0] + "\n";
            }
            return "ok\n";
        }
    }
}

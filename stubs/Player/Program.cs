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
    public static class Program
    {
        public static int Main(string[] args)
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            string scene = null;
            var mode = PelmeLix.SimulationType.NonGuided;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--mode" && i + 1 < args.Length) mode = Enum.Parse<PelmeLix.SimulationType>(args[++i], true);
                else if (args[i] == "--voice-overs") Scenes.VoiceOvers = true;
                else scene = args[i];
            }
            if (!Driver.Start(scene, mode))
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
            switch (w[0])
            {
                case "open": Launcher.Open(rest); break;
                case "tab": Driver.Tab(int.Parse(w[1])); break;
                case "slider": Driver.Slider(w[1], F(w[2])); break;
                case "toggle": Driver.Toggle(w[1], w[2] == "on"); break;
                case "group": Driver.Group(string.Join(" ", w.Skip(1).SkipLast(1)), int.Parse(w[^1])); break;
                case "press": Driver.Press(rest); break;
                case "labels": Driver.Labels(w[1] == "on"); break;
                case "call": { var r = Driver.Call(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null); return r == null ? "" : r + "\n"; }
                case "drag": Driver.Drag(w[1], F(w[2]), F(w[3])); break;
                case "tap": Driver.Tap(rest); break;
                case "key": Driver.Key(Enum.Parse<KeyCode>(w[1], true)); break;
                case "add": Driver.Add(string.Join(" ", w.Skip(1).SkipLast(1)), w[^1]); break; // a name may hold spaces
                case "language": Driver.Language(w[1]); break;
                case "wait": Driver.Wait(F(w[1])); break;
                case "show": return w.Length == 1 ? Driver.Show() : Driver.Show(rest);
                default: return "unknown command: " + w[0] + "\n";
            }
            return "ok\n";
        }
    }
}

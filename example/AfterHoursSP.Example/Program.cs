// The example: starts the mod's scripts as ScriptHookVDotNet would, on the stand-ins in stubs/, and plays the
// player from standard input, one command a line: go X Y Z, press CONTROL, wait MS. Run it from the repo root.
// Frames run at the game's pace, one every ScriptRunner.FrameTime ms, so that sounds play alongside.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GTA;
using GTA.Math;

namespace AfterHoursSP.Example
{
    public static class Program
    {
        public static void Main()
        {
            ScriptRunner runner = new ScriptRunner();
            runner.Start(typeof(AfterHoursSP.Main).Assembly);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                float[] xyz = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
                if (words.Length == 4 && words[0] == "go" && !xyz.Any(float.IsNaN))
                    Print(line, runner.Walk(new Vector3(xyz[0], xyz[1], xyz[2])), runner);
                else if (words.Length == 2 && words[0] == "press" && Enum.TryParse(words[1], out Control control))
                    Print(line, runner.Frame(control), runner);
                else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out int ms))
                    Print(line, runner.Run(ms, true), runner);
                else if (words.Length > 0)
                    Console.WriteLine("usage: go X Y Z | press CONTROL (a GTA.Control, e.g. Context) | wait MS");
            }
            Print("end of input: scripts aborted", runner.Abort(), runner);
        }

        private static void Print(string command, List<string> lines, ScriptRunner runner)
        {
            Console.WriteLine("> " + command);
            foreach (IGrouping<string, string> same in lines.GroupBy(l => l))
                Console.WriteLine("  " + same.Key + (same.Count() > 1 ? "  (x" + same.Count() + ")" : ""));
            string menu = runner.LastFrame.LastOrDefault(l => l.StartsWith("menu "));
            Console.WriteLine("  = player at " + Game.Player.Character.Position + ", heading " + Game.Player.Character.Heading.ToString("0.##", CultureInfo.InvariantCulture) + ", money " + Game.Player.Money + (menu != null ? ", open " + menu : ""));
        }
    }
}

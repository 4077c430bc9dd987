using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AfterHoursSP;
using GTA;
using GTA.Math;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AfterHoursSP.Tests
{
    // One game: the mod's scripts started by the GTA stand-in's runner as ScriptHookVDotNet would, in a
    // folder of its own holding scripts/AfterHoursSP/Crowd.mp3 and the songs asked for.
    public sealed class Club : IDisposable
    {
        public static readonly Vector3 Dj = new Vector3(-1604f, -3012.7f, -78.6f);
        public static readonly Vector3 Bar = new Vector3(-1576.5f, -3015f, -80f);
        public static readonly Vector3 Cashier = new Vector3(-1571.5f, -3013.2f, -75.6f);
        public static readonly Vector3 Chair = new Vector3(-1617f, -3012.5f, -76.2f);
        public static readonly Vector3 DanceFloor = new Vector3(-1595.8f, -3012.5f, -79f);
        public static readonly Vector3 Washroom = new Vector3(-1611f, -3009.2f, -80.2f);
        private static readonly string output = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Each game gets a folder of its own, so files never mix between tests. Dispose deletes
        /// it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "afterhours-" + Guid.NewGuid());
        private readonly StringWriter sound = new StringWriter();
        private readonly TextWriter console = Console.Out;

        public readonly ScriptRunner Runner = new ScriptRunner();
        public readonly List<string> Loaded;

        // songs: the files put into the Audio folder, by name, copied from the test data.
        public Club(params string[] songs)
        {
            Directory.CreateDirectory(Path.Combine(folder, "scripts/AfterHoursSP/Audio"));
            File.Copy(Path.Combine(output, "Crowd.mp3"), Path.Combine(folder, "scripts/AfterHoursSP/Crowd.mp3"));
            foreach (string song in songs)
                File.Copy(Path.Combine(output, song.StartsWith("Silent") ? "Crowd.mp3" : "Tone.mp3"), Path.Combine(folder, "scripts/AfterHoursSP/Audio", song + ".mp3"));
            // The mod reads ./scripts/AfterHoursSP relative to this directory.
            Directory.SetCurrentDirectory(folder);
            Console.SetOut(sound);

            // The mod's statics start afresh, as when ScriptHookVDotNet loads the scripts anew.
            foreach (Type type in new[] { typeof(Main), typeof(NightclubLoopHelper) })
                type.TypeInitializer.Invoke(null, null);
            Main.playerInNightclub = false;
            typeof(Main).GetField("grooving", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Runner.Start(typeof(Main).Assembly);
            // The log of the first frame, where the scripts load.
            Loaded = Runner.Frame();
        }

        public static Ped Player => Game.Player.Character;

        // What the sound device stand-in said so far.
        public string Sound => sound.ToString();

        public List<string> Go(Vector3 position) => Runner.Walk(position);

        public List<string> Go(float x, float y, float z) => Runner.Walk(new Vector3(x, y, z));

        public List<string> Press(Control control) => Runner.Frame(control);

        public List<string> Wait(int ms) => Runner.Run(ms);

        public List<string> Enter()
        {
            Go(Main.entryPos);
            return Wait(6000);
        }

        // Enters the club, walks to the place and presses Context there.
        public List<string> Open(Vector3 place)
        {
            Enter();
            Go(place);
            return Press(Control.Context);
        }

        public static Ped[] Peds(string model) => World.GetAllPeds().Where(p => p.Model.ToString() == model).ToArray();

        public static Prop[] Props(string model) => World.GetAllProps().Where(p => p.Model.ToString() == model).ToArray();

        public static int Count(List<string> log, string text) => log.Count(l => l.Contains(text));

        public void Dispose()
        {
            // Stops the song first, so its files are closed before the folder is deleted.
            NightclubCustomSong.Stop();
            Runner.Abort();
            Console.SetOut(console);
            // The folder cannot be deleted while it is the current directory.
            Directory.SetCurrentDirectory(output);
            Directory.Delete(folder, true);
        }
    }
}

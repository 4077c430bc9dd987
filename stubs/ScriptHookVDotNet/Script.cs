// Stand-in for ScriptHookVDotNet's v2 API: not the real ScriptHookVDotNet, a plain replacement that lets
// the mod run where GTA V can't. Script is the base of the mod's scripts; ScriptRunner plays the part of
// ScriptHookVDotNet that creates them and gives them frames, and keeps the log of what the game shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using GTA.Math;
using GTA.Native;

namespace GTA
{
    public abstract class Script
    {
        [ThreadStatic] private static Script current;
        private readonly SemaphoreSlim go = new SemaphoreSlim(0), done = new SemaphoreSlim(0);
        private Thread thread;
        private bool aborting;
        internal bool Running = true;

        public event EventHandler Tick;
        public event EventHandler Aborted;

        // Hands control back to the runner; resumes in a later frame once ms of game time have passed.
        public static void Wait(int ms)
        {
            Script script = current ?? throw new InvalidOperationException("Wait outside a script's thread");
            int wakeAt = Game.GameTime + ms;
            do script.Yield(); while (Game.GameTime < wakeAt);
        }

        private void Yield()
        {
            done.Release();
            go.Wait();
            if (aborting) throw new ScriptAbort();
        }

        internal void RunFrame()
        {
            if (thread == null)
            {
                thread = new Thread(Loop) { IsBackground = true, Name = GetType().Name };
                thread.Start();
            }
            else go.Release();
            done.Wait();
        }

        private void Loop()
        {
            current = this;
            try
            {
                while (true)
                {
                    Tick?.Invoke(this, EventArgs.Empty);
                    Yield();
                }
            }
            catch (ScriptAbort)
            {
            }
            catch (Exception e)
            {
                ScriptRunner.Report(this, e);
                RaiseAborted();
                Running = false;
                done.Release();
            }
        }

        // Ends the script once: its Aborted handlers run, then its thread ends.
        internal void Abort()
        {
            if (!Running) return;
            RaiseAborted();
            if (thread != null)
            {
                aborting = true;
                go.Release();
                thread.Join();
            }
            Running = false;
        }

        private void RaiseAborted()
        {
            try
            {
                Aborted?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                ScriptRunner.Report(this, e);
            }
        }

        private sealed class ScriptAbort : Exception
        {
        }
    }

    public sealed class ScriptRunner
    {
        public const int FrameTime = 33;
        private static readonly List<string> log = new List<string>();
        private readonly List<Script> scripts = new List<Script>();

        // A new game: the world, the player, the clock and the log start afresh.
        public ScriptRunner()
        {
            World.Reset();
            Game.Reset();
            Function.Reset();
            lock (log) log.Clear();
        }

        // The log lines of the last frame alone.
        public List<string> LastFrame { get; private set; } = new List<string>();

        // Creates every Script type of the assembly, in the assembly's order, as ScriptHookVDotNet does.
        public void Start(Assembly assembly)
        {
            foreach (Type type in assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Script)) && !t.IsAbstract))
                scripts.Add((Script)Activator.CreateInstance(type));
        }

        // One frame: the clock advances, the given controls are down, each script runs its turn.
        public List<string> Frame(params Control[] down)
        {
            Game.NextFrame(down);
            foreach (Script script in scripts)
                if (script.Running) script.RunFrame();
            LastFrame = TakeLog();
            return LastFrame;
        }

        // Frames for ms of game time; paced, each frame also takes FrameTime ms of real time, as in the game.
        public List<string> Run(int ms, bool paced = false)
        {
            List<string> lines = new List<string>();
            for (int time = 0; time < ms; time += FrameTime)
            {
                lines.AddRange(Frame());
                if (paced) Thread.Sleep(FrameTime);
            }
            return lines;
        }

        // The player walks to the position (no script moved him), then one frame runs.
        public List<string> Walk(Vector3 position)
        {
            Game.Player.Character.Place(position);
            return Frame();
        }

        public List<string> Abort()
        {
            foreach (Script script in scripts) script.Abort();
            return TakeLog();
        }

        public static void Write(string line)
        {
            lock (log) log.Add(line);
        }

        internal static void Report(Script script, Exception e)
        {
            Write("script " + script.GetType().Name + " stopped: " + e);
            Console.Error.WriteLine("script " + script.GetType().Name + " stopped: " + e);
        }

        private static List<string> TakeLog()
        {
            lock (log)
            {
                List<string> lines = new List<string>(log);
                log.Clear();
                return lines;
            }
        }
    }
}

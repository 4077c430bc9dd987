/*
 * These tests drive a simulated club through control presses and timed waits, then check the
 * returned log lines, player state, menu text and sound report. Each test opens its own Club in a
 * using block, so nothing carries over between tests. Drink orders a drink for the drunkenness
 * test, and Played reads the sound report for the two emitter tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AfterHoursSP;
using GTA;
using GTA.Math;
using Xunit;
using static AfterHoursSP.Tests.FeatureTests;

namespace AfterHoursSP.Tests
{
    // The rules and branches those features rest on.
    public class RuleTests
    {
        /// <summary>
        /// Orders one drink: moves the menu selection with move, accepts, then waits 25000 ms so
        /// the drink's effects play out, and returns the combined log.
        /// </summary>
        private static List<string> Drink(Club club, Control move)
        {
            // Passing FrontendAccept as move means the current item is taken, so it isn't pressed
            // twice.
            if (move != Control.FrontendAccept) club.Press(move);
            List<string> log = club.Press(Control.FrontendAccept);
            log.AddRange(club.Wait(25000));
            return log;
        }

        [Fact]
        public void Drunkenness_WalksDrunkFrom20AndPassesOutAt40()
        {
            using (Club club = new Club())
            {
                club.Open(Club.Bar);
                // The first two drinks, the current item and the one below it, must not change the
                // walk or shake the camera.
                List<string> sober = Drink(club, Control.FrontendAccept);
                sober.AddRange(Drink(club, Control.FrontendDown));
                Assert.DoesNotContain(sober, l => l.Contains("moderatedrunk"));
                Assert.False(GameplayCamera.IsShaking);

                // The drink reached with one Up press is the one that starts the drunk walk and
                // camera shake.
                Assert.Contains(Drink(club, Control.FrontendUp), l => l.StartsWith(SetWalk) && l.Contains("move_m@drunk@moderatedrunk"));
                Assert.True(GameplayCamera.IsShaking);

                // A second such drink runs the whole pass-out sequence: ragdoll, Drunk timecycle,
                // fade, a move to a fixed spot, the toilet exit animation, then the walk and
                // timecycle are reset.
                List<string> log = Drink(club, Control.FrontendUp);
                Assert.Contains("native SET_PED_TO_RAGDOLL(" + Club.Player + ", 4000, 5000, 1, true, true, false)", log);
                Assert.Contains("native SET_TIMECYCLE_MODIFIER(\"Drunk\")", log);
                Assert.Contains("fade out 500", log);
                Assert.Contains("player moved to (-1609.39, -3015.94, -80.01)", log);
                Assert.Contains(log, l => l.StartsWith(PlayAnim) && l.Contains("\"trev_on_toilet_exit\""));
                Assert.Contains(ResetWalk + Club.Player + ", 0f)", log);
                Assert.Contains("native CLEAR_TIMECYCLE_MODIFIER()", log);
                Assert.False(GameplayCamera.IsShaking);
                Assert.False(Club.Player.IsProne);
                // After recovery, no menu may reopen on its own within the next 100 ms.
                Assert.DoesNotContain(club.Wait(100), l => l.StartsWith("menu "));

                // Sober again: the next beer doesn't make him walk drunk.
                club.Go(Club.Bar);
                club.Press(Control.Context);
                Assert.DoesNotContain(Drink(club, Control.FrontendAccept), l => l.Contains("moderatedrunk"));
            }
        }

        [Fact]
        public void DjMenu_ListsTheSongsThenStopAndPlaysTheSongOfTheIndex()
        {
            using (Club club = new Club("Silent", "Tone"))
            {
                // Exactly one menu line is expected; the title prefix and the "> " selection
                // marker are stripped, and the rest is split into items on " | ".
                string menu = Assert.Single(club.Open(Club.Dj), l => l.StartsWith("menu "));
                string[] items = menu.Substring("menu REQUEST SONG: ".Length).Replace("> ", "").Split(new[] { " | " }, StringSplitOptions.None);
                // The order of the songs isn't fixed, only the set of items and STOP's place at
                // the end.
                Assert.Equal(new[] { "STOP", "Silent", "Tone" }, items.OrderBy(i => i, StringComparer.Ordinal));
                Assert.Equal("STOP", items.Last());
                // Steps down from the first item to the index of Tone.
                for (int i = 0; i < Array.IndexOf(items, "Tone"); i++) club.Press(Control.FrontendDown);
                club.Press(Control.FrontendAccept);
                Assert.Contains("16000Hz", club.Sound);
                Assert.True(NightclubCustomSong.playing);

                // Up from the first item reaches STOP, the last entry, so the selection wraps
                // around.
                club.Press(Control.Context);
                club.Press(Control.FrontendUp);
                club.Press(Control.FrontendAccept);
                Assert.False(NightclubCustomSong.playing);
            }
            using (Club club = new Club())
            {
                // With no songs given, STOP is the only item and is already selected.
                Assert.Contains("menu REQUEST SONG: > STOP", club.Open(Club.Dj));
                club.Press(Control.FrontendAccept);
                Assert.False(NightclubCustomSong.playing);
                Assert.DoesNotContain("playing", club.Sound);
            }
        }

        [Fact]
        public void Management_ListsSetStylesNamesAndDjsFromTheOfficeChair()
        {
            using (Club club = new Club())
            {
                // Sitting on the chair moves the player to a fixed seat and freezes him.
                List<string> log = club.Open(Club.Chair);
                Assert.Contains("player moved to (-1617.35, -3013.41, -76.72)", log);
                Assert.True(Club.Player.FreezePosition);
                Assert.Contains(log, l => l.StartsWith("menu NIGHTCLUB MANAGEMENT"));

                string[] spotlights = { "Purple at (-1597.23, -3012.47, -74.32) brightness 1.25", "Blue at (-1597.23, -3012.47, -74.32) brightness 2", "WhiteSmoke at (-1597.23, -3012.47, -74.32) brightness 0.25" };
                // Each Left press steps the style down from 3 to 1; spotlights[3 - style] pairs
                // style 3 with Purple and style 1 with WhiteSmoke.
                for (int style = 3; style >= 1; style--)
                {
                    log = club.Press(Control.FrontendLeft);
                    Assert.Contains("native 0x420BD37289EEE162(271617, \"int01_ba_style03_podium\")", log);
                    Assert.Contains("native 0x55E86AF2712B36A1(271617, \"int01_ba_style0" + style + "\")", log);
                    Assert.Contains("native 0x55E86AF2712B36A1(271617, \"int01_ba_style0" + style + "_podium\")", log);
                    Assert.Contains("spotlight " + spotlights[3 - style], log);
                }

                club.Press(Control.FrontendDown);
                log = club.Press(Control.FrontendLeft);
                // On the name row, one Left press issues the first hash call for nine club names
                // and the second hash call for name 09.
                Assert.Equal(9, Club.Count(log, "native 0x420BD37289EEE162(271617, \"int01_ba_clubname_0"));
                Assert.Contains("native 0x55E86AF2712B36A1(271617, \"int01_ba_clubname_09\")", log);

                club.Press(Control.FrontendDown);
                club.Press(Control.FrontendRight);
                log = club.Press(Control.FrontendLeft);
                // On the DJ row, Right then Left leaves one generic DJ ped, and the mix name is
                // built from Main.currentDJ.
                Assert.Empty(Club.Peds("ig_dix"));
                Assert.Single(Club.Peds("ig_djgeneric_01"));
                Assert.InRange(Main.currentDJ, 1, 4);
                Assert.Contains("native 0xACF57305B12AF907(\"SE_ba_dlc_int_01_main_area\", \"DLC_BATTLE_MIX" + Main.currentDJ + "_CLUB_PRIV\")", log);
                Assert.DoesNotContain(log, l => l.StartsWith("native 0x55E86AF2712B36A1(271617, \"int01_ba_dj0"));

                // Cancel must move the player off the chair and unfreeze him within 100 ms.
                club.Press(Control.FrontendCancel);
                Assert.Contains("player moved to (-1618.15, -3012.71, -76.21)", club.Wait(100));
                Assert.False(Club.Player.FreezePosition);
            }
        }

        [Fact]
        public void EntranceScene_KeepsBetween150And175()
        {
            using (Club club = new Club())
            {
                // Coming from elsewhere, 160 units from the entry is too far for the bouncer to
                // spawn, but 150 is close enough. Once spawned he stays at 174 and is removed at
                // 175, along with every prop.
                club.Go(Main.entryPos + new Vector3(160f, 0f, 0f));
                Assert.Empty(Club.Peds("Bouncer01SMM"));
                club.Go(Main.entryPos + new Vector3(150f, 0f, 0f));
                Assert.Single(Club.Peds("Bouncer01SMM"));
                club.Go(Main.entryPos + new Vector3(174f, 0f, 0f));
                Assert.Single(Club.Peds("Bouncer01SMM"));
                club.Go(Main.entryPos + new Vector3(175f, 0f, 0f));
                Assert.Empty(Club.Peds("Bouncer01SMM"));
                Assert.Empty(World.GetAllProps());
            }
        }

        [Fact]
        public void Exit_DoesNothingOutsideTheClub()
        {
            using (Club club = new Club())
            {
                // At the exit point while outside, no fade runs, and the player stays where he is
                // for 6 s.
                List<string> log = club.Go(Main.exitPos);
                log.AddRange(club.Wait(6000));
                Assert.DoesNotContain("fade out 500", log);
                Assert.Equal(Main.exitPos, Club.Player.Position);
            }
        }

        /// <summary>
        /// Reads every "stopped after X s, peak Y" entry in the sound report and returns group 1
        /// for "seconds" and group 2 otherwise. The invariant culture makes '.' parse as the
        /// decimal point in any locale.
        /// </summary>
        private static double[] Played(Club club, string what) =>
            Regex.Matches(club.Sound, @"stopped after ([0-9.]+) s, peak ([0-9.]+)").Cast<Match>()
                .Select(m => double.Parse(m.Groups[what == "seconds" ? 1 : 2].Value, System.Globalization.CultureInfo.InvariantCulture)).ToArray();

        [Fact]
        public void StaticEmitter_VolumeFallsAsRangeOverDistance()
        {
            using (Club club = new Club())
            {
                string tone = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tone.mp3");
                // The same emitter is heard from 1.5 and from 8 units with Range 2. Each using
                // block adds one report entry, so peaks[0] is the near one and peaks[1] the far
                // one.
                club.Go(new Vector3(1.5f, 0f, 0f));
                using (new StaticEmitter(Vector3.Zero, tone) { Range = 2f }) Thread.Sleep(300);
                club.Go(new Vector3(8f, 0f, 0f));
                using (new StaticEmitter(Vector3.Zero, tone) { Range = 2f }) Thread.Sleep(300);
                double[] peaks = Played(club, "peak");
                Assert.InRange(peaks[0], 0.45, 0.5);
                // The far peak must be about a quarter of the near one.
                Assert.InRange(peaks[1] / peaks[0], 0.23, 0.27);
            }
        }

        [Fact]
        public void StaticEmitter_LoopsOverTheEndOfTheFile()
        {
            using (Club club = new Club())
            {
                // Plays for 1300 ms and requires at least one second to be reported as played.
                using (new StaticEmitter(Vector3.Zero, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tone.mp3"))) Thread.Sleep(1300);
                Assert.True(Played(club, "seconds")[0] >= 1.0);
            }
        }
    }
}

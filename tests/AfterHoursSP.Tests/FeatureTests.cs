using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using AfterHoursSP;
using GTA;
using GTA.Math;
using Xunit;

namespace AfterHoursSP.Tests
{
    // One test for each thing the mod does (README, What it does), through its scripts as the runner starts them.
    public class FeatureTests
    {
        /// <summary>
        /// Log prefixes of the natives called by Utils.PlayAmbientSpeech, TaskPlayAnim,
        /// SetMovementClipset and ResetMovementClipset. The ped comes right after the bracket, so
        /// tests either append it or match with StartsWith plus Contains.
        /// </summary>
        public const string Speech = "native 0x8E04FEDD28D42462(";
        public const string PlayAnim = "native 0xEA47FE3719165B94(";
        public const string SetWalk = "native 0xAF8A94EDE7712BEF(";
        public const string ResetWalk = "native 0xAA74EC0CB0AAEA2C(";

        [Fact]
        public void Load_LoadsTheClubPutsTheBlipAndReadsTheSongs()
        {
            using (Club club = new Club("Tone"))
            {
                // Club's constructor already ran the first frame, so everything the scripts do on
                // load is in club.Loaded.
                Assert.Contains("native LOAD_MP_DLC_MAPS()", club.Loaded);
                Assert.Contains("native REQUEST_IPL(\"ba_int_placement_ba_interior_1_dlc_int_02_ba_milo_\")", club.Loaded);
                // The call Utils.SetInteriorActive makes with true, logged here for interior
                // 271617.
                Assert.Contains("native 0xE37B76C387BE28ED(271617, true)", club.Loaded);
                Assert.Contains("native 0x55E86AF2712B36A1(271617, \"int01_ba_clubname_07\")", club.Loaded);
                Blip blip = Assert.Single(World.GetActiveBlips());
                Assert.Equal(Main.entryPos, blip.Position);
                Assert.Equal((BlipSprite)614, blip.Sprite);
                // Song names are kept without their .mp3 extension: Club copied Tone.mp3 into the
                // Audio folder.
                Assert.Equal(new object[] { "Tone" }, Main.userMusic);
            }
        }

        [Fact]
        public void EntranceScene_AppearsNearTheEntranceAndGoesFarAway()
        {
            using (Club club = new Club())
            {
                // 100 units east of the entrance is close enough for the entrance scene to be
                // spawned.
                List<string> log = club.Go(Main.entryPos + new Vector3(100f, 0f, 0f));
                Assert.Single(Club.Peds("Bouncer01SMM"));
                Assert.Equal(6, World.GetAllPeds().Count(p => p.Model.ToString().Contains("clubcust")));
                Assert.Equal(3, Club.Props("272925894").Length);
                // Seven scenario starts, the hash Utils.StartScenario calls: one each for the
                // bouncer and the six customers counted above.
                Assert.Equal(7, Club.Count(log, "native 0x142A02425FF02BD9("));

                // At 180 units the scene is removed again, leaving the player as the only ped and
                // no props.
                club.Go(Main.entryPos + new Vector3(180f, 0f, 0f));
                Assert.Equal(new[] { Club.Player }, World.GetAllPeds());
                Assert.Empty(World.GetAllProps());
            }
        }

        [Fact]
        public void Enter_BuzzesFadesMovesInAndFillsTheClub()
        {
            using (Club club = new Club())
            {
                // The entrance marker is already drawn from 100 units away, before the player
                // reaches it.
                Assert.Contains("marker VerticalCylinder Purple at " + Main.entryPos, club.Go(Main.entryPos + new Vector3(100f, 0f, 0f)));
                List<string> door = club.Go(Main.entryPos);
                Assert.Contains("sound DOOR_BUZZ MP_PLAYER_APARTMENT", door);
                Assert.Contains("fade out 500", door);
                // The 6000 ms of frames after reaching the door cover the fade and the move
                // inside; Club.Enter uses the same wait.
                List<string> inside = club.Wait(6000);

                Assert.True(Main.playerInNightclub);
                Assert.Contains("player moved to (-1569.35, -3015.79, -74.41)", inside);
                Assert.False(Club.Player.CanSwitchWeapons);
                foreach (string model in new[] { "ig_sol", "s_m_y_clubbar_01", "Wade", "ig_tonyprince", "ig_lazlow_2" })
                    Assert.Single(Club.Peds(model));
                Assert.Equal(3, Club.Peds("s_f_y_clubbar_01").Length);
                Assert.Equal(2, Club.Peds("u_f_y_dancerave_01").Length);
                Assert.Same(Club.Peds("ig_lazlow_2")[0], Assert.Single(Club.Props("ba_prop_battle_hobby_horse")).AttachedTo);
                // The sum keeps the three groups the count is made of; the 88 are the dancers
                // identified below.
                Assert.Equal(88 + 44 + 1, World.GetAllPeds().Count(p => p.Model.ToString().Contains("clubcust")));
                Ped[] guards = Club.Peds("Bouncer01SMM");
                Assert.Equal(6, guards.Length);
                Assert.All(guards, g => Assert.Contains(WeaponHash.Pistol, g.Weapons.Given));
                Assert.Contains(inside, l => l.StartsWith(Speech) && l.Contains("\"GREET_OTHER_PLAYER\""));

                // The crowd faces the DJ.
                Ped dj = Club.Peds("ig_sol")[0];
                // Dancers are the peds named in PlayAnim lines for crowddance_groups, read from
                // the Ped#N handle in each ped's printed form.
                HashSet<int> dancers = new HashSet<int>(inside.Where(l => l.StartsWith(PlayAnim) && l.Contains("crowddance_groups"))
                    .Select(l => int.Parse(Regex.Match(l, @"Ped#(\d+)").Groups[1].Value)));
                Assert.Equal(88, dancers.Count);
                Assert.All(World.GetAllPeds().Where(p => dancers.Contains(p.Handle)), p =>
                {
                    float dx = dj.Position.X - p.Position.X, dy = dj.Position.Y - p.Position.Y;
                    // Cosine of the angle in the XY plane between the ped's forward vector and the
                    // direction to the DJ. Above 0.999 means within about 2.6 degrees.
                    Assert.True((p.ForwardVector.X * dx + p.ForwardVector.Y * dy) / System.Math.Sqrt(dx * dx + dy * dy) > 0.999);
                });
            }
        }

        [Fact]
        public void Exit_EmptiesTheClubStopsTheSongAndMovesThePlayerOut()
        {
            using (Club club = new Club("Tone"))
            {
                // A song is started first so the test can show that leaving stops it.
                club.Open(Club.Dj);
                club.Press(Control.FrontendAccept);
                Assert.True(NightclubCustomSong.playing);

                // Standing 3 units from the exit already draws its marker.
                Assert.Contains("marker VerticalCylinder Purple at " + Main.exitPos, club.Go(Main.exitPos + new Vector3(3f, 0f, 0f)));
                List<string> log = club.Go(Main.exitPos);
                log.AddRange(club.Wait(6000));

                Assert.False(Main.playerInNightclub);
                Assert.False(NightclubCustomSong.playing);
                Assert.Empty(Club.Peds("ig_sol"));
                Assert.Empty(Club.Peds("s_f_y_clubbar_01"));
                Assert.Empty(Club.Props("ba_prop_battle_hobby_horse"));
                Assert.True(Club.Player.CanSwitchWeapons);
                // ResetMovementClipset logs the player and 0f, as Utils passes it.
                Assert.Contains(ResetWalk + Club.Player + ", 0f)", log);
                Assert.Contains("player moved to (7.85, 219.36, 107.74)", log);
                Assert.Contains("fade in 500", log);
            }
        }

        [Fact]
        public void RequestSong_PlaysItAndTheCrowdWithTheMixOffUntilStop()
        {
            using (Club club = new Club("Tone"))
            {
                List<string> log = club.Open(Club.Dj);
                Assert.Contains(log, l => l.StartsWith(Speech) && l.Contains("\"DJ_GREET\""));
                // The > marks the selected menu item: Tone is selected, with STOP after it.
                Assert.Contains("menu REQUEST SONG: > Tone | STOP", log);

                log = club.Press(Control.FrontendAccept);
                Assert.Contains("native 0x399D2D3B33F1B8EB(\"SE_ba_dlc_int_01_main_area\", false)", log);
                Assert.DoesNotContain(log, l => l.StartsWith("menu "));
                Thread.Sleep(300);

                club.Press(Control.Context);
                // Moves the selection from Tone down to STOP.
                club.Press(Control.FrontendDown);
                log = club.Press(Control.FrontendAccept);
                Assert.Contains("native 0xACF57305B12AF907(\"SE_ba_dlc_int_01_main_area\", \"DLC_BATTLE_MIX2_CLUB_PRIV\")", log);
                // Two outputs with different sample rates started, and the count of "stopped
                // after" shows STOP ended both.
                Assert.Contains("playing 32 bit IEEFloat: 16000Hz", club.Sound);
                Assert.Contains("playing 32 bit IEEFloat: 8000Hz", club.Sound);
                Assert.Equal(2, Regex.Matches(club.Sound, "stopped after").Count);
                // Matches a peak from 0.40 to 0.49.
                Assert.Matches(@"peak 0\.4\d", club.Sound);

                club.Press(Control.Context);
                // Context reopens the menu; cancelling it brings the DJ's goodbye.
                Assert.Contains(club.Press(Control.FrontendCancel), l => l.StartsWith(Speech) && l.Contains("\"DJ_BYE\""));
            }
        }

        [Fact]
        public void OrderDrink_ServesChampagneWithItsPropSprayAndSpeech()
        {
            using (Club club = new Club())
            {
                List<string> log = club.Open(Club.Bar);
                Assert.Contains("menu BAR MENU: > Beer | Whiskey | Champagne", log);
                Assert.Contains(log, l => l.StartsWith(Speech) && l.Contains("\"GREET_OWNER\""));

                // From Beer, Up wraps around to Champagne, the last item.
                club.Press(Control.FrontendUp);
                log = club.Press(Control.FrontendAccept);
                // 14000 ms of frames let the serve, spray and drunk effects all reach the log.
                log.AddRange(club.Wait(14000));
                Assert.Contains(log, l => l.StartsWith(Speech) && l.Contains("\"SERVE_DRINK_CHAMP\""));
                Prop champagne = Assert.Single(Club.Props("1471171713"));
                Assert.Contains("attach " + champagne + " to " + Club.Player + " bone 57005", log);
                Assert.Contains(log, l => l.StartsWith("native START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE(\"scr_ba_club_champagne_spray\", " + champagne));
                Assert.Contains(log, l => l.StartsWith(PlayAnim) && l.Contains("\"spray_centre_mid\""));
                // The prop is attached to the player for the spray and detached afterwards, both
                // within that wait.
                Assert.Contains("detach " + champagne, log);
                Assert.Contains(log, l => l.StartsWith(SetWalk) && l.Contains("move_m@drunk@moderatedrunk"));
                Assert.Contains("camera shake Drunk 0.5", log);
            }
        }

        [Fact]
        public void Manage_ChangesStyleNameAndDjAtTheCashier()
        {
            using (Club club = new Club())
            {
                List<string> log = club.Open(Club.Cashier);
                // Each row shows its value between < and >, and FrontendRight steps the selected
                // row's value forward.
                Assert.Contains("menu NIGHTCLUB MANAGEMENT: > Nightclub Style < Style 1 > | Nightclub Name < Galaxy > | Nightclub DJ < None >", log);

                // Style 1 steps to Style 2, which sets the style02 entity set and turns the
                // spotlight blue at brightness 2.
                log = club.Press(Control.FrontendRight);
                Assert.Contains("native 0x55E86AF2712B36A1(271617, \"int01_ba_style02\")", log);
                Assert.Contains("spotlight Blue at (-1597.23, -3012.47, -74.32) brightness 2", log);

                club.Press(Control.FrontendDown);
                // The name row steps from Galaxy to the name logged as clubname_02.
                Assert.Contains("native 0x55E86AF2712B36A1(271617, \"int01_ba_clubname_02\")", club.Press(Control.FrontendRight));

                club.Press(Control.FrontendDown);
                log = club.Press(Control.FrontendRight);
                // 100 ms more of frames let the DJ swap finish: Main.currentDJ becomes 1, and
                // ig_sol gives way to ig_dix with his mix and screen playlist.
                log.AddRange(club.Wait(100));
                Assert.Empty(Club.Peds("ig_sol"));
                Assert.Single(Club.Peds("ig_dix"));
                Assert.Contains("native 0xACF57305B12AF907(\"SE_ba_dlc_int_01_main_area\", \"DLC_BATTLE_MIX1_CLUB_PRIV\")", log);
                Assert.Contains("native SET_TV_CHANNEL_PLAYLIST(0, \"PL_DIX_LED_LOS\", 1)", log);
                Assert.Equal(1, Main.currentDJ);

                Assert.Contains(club.Press(Control.FrontendCancel), l => l.StartsWith(Speech) && l.Contains("\"BYE_OWNER\""));

                // The chosen DJ and mix stay when the player leaves and comes back.
                club.Go(Main.exitPos);
                club.Wait(6000);
                // Main.currentDJ is not reset on leaving, so entering again rebuilds the club with
                // ig_dix and mix 1.
                log = club.Enter();
                Assert.Empty(Club.Peds("ig_sol"));
                Assert.Single(Club.Peds("ig_dix"));
                Assert.Contains("native 0xACF57305B12AF907(\"SE_ba_dlc_int_01_main_area\", \"DLC_BATTLE_MIX1_CLUB_PRIV\")", log);
            }
        }

        [Fact]
        public void Dance_GroovesOnTheFloorAndDancesWithTheControls()
        {
            using (Club club = new Club())
            {
                club.Enter();
                // Walking onto the floor sets the grooving walk style with no press needed.
                Assert.Contains(club.Go(Club.DanceFloor), l => l.StartsWith(SetWalk) && l.Contains("anim@move_m@grooving@"));
                Assert.Contains(club.Press(Control.Context), l => l.StartsWith(PlayAnim) && l.Contains("\"anim@mp_player_intupperbanging_tunes\", \"idle_a\""));
                // While dancing, Attack and Jump switch to other animations.
                Assert.Contains(club.Press(Control.Attack), l => l.StartsWith(PlayAnim) && l.Contains("\"anim@mp_player_intuppercats_cradle\", \"idle_a\""));
                Assert.Contains(club.Press(Control.Jump), l => l.StartsWith(PlayAnim) && l.Contains("\"anim@mp_player_intcelebrationmale@cats_cradle\", \"cats_cradle\""));
                float heading = Club.Player.Heading;
                club.Press(Control.Cover);
                // Each Cover press turns the player by 2 degrees, compared to three decimals.
                Assert.Equal(heading + 2f, Club.Player.Heading, 3);
                // Cancel ends the dance by clearing all the player's tasks, and Context starts it
                // again.
                Assert.Contains("task " + Club.Player + " clear all", club.Press(Control.FrontendCancel));
                Assert.Contains(club.Press(Control.Context), l => l.StartsWith(PlayAnim) && l.Contains("banging_tunes"));
                club.Press(Control.FrontendCancel);
                // Leaving the floor for the bar resets the walk style.
                Assert.Contains(club.Go(Club.Bar), l => l.StartsWith(ResetWalk));
            }
        }

        [Fact]
        public void Tip_PaysTheAttendantADollarAndHeThanks()
        {
            using (Club club = new Club())
            {
                List<string> log = club.Open(Club.Washroom);
                // A new game starts the player with 0 money, so -1 is the one dollar paid.
                Assert.Equal(-1, Game.Player.Money);
                // The thanks must be spoken by the attendant: his ped follows the speech prefix
                // directly.
                Assert.Contains(log, l => l.StartsWith(Speech + Club.Peds("s_m_y_clubbar_01")[0]) && l.Contains("\"GENERIC_THANKS\""));
            }
        }

        [Fact]
        public void ClubLife_LazlowShoutsTonyGreetsAndTheClubShows()
        {
            using (Club club = new Club())
            {
                List<string> log = club.Enter();
                Assert.Contains("native SET_TV_CHANNEL_PLAYLIST(0, \"PL_SOL_LED_FUNHOUSE\", 1)", log);
                Assert.Contains("spotlight Purple at (-1597.23, -3012.47, -74.32) brightness 1.25", log);
                Assert.Contains("native DRAW_TV_CHANNEL(0.5f, 0.5f, 1f, 1f, 0f, 255, 255, 255, 255)", log);
                // Attacking is disabled inside the club, both as a control and as firing.
                Assert.Contains("disable control Attack", log);
                Assert.Contains("disable firing", log);

                string laz = Speech + Club.Peds("ig_lazlow_2")[0] + ", \"SHOUTOUT\"";
                string tony = Speech + Club.Peds("ig_tonyprince")[0] + ", \"GREET_OWNER\"";
                // No shoutouts are logged during entry.
                Assert.Equal(0, Club.Count(log, laz));
                log = club.Go(-1617f, -3010f, -76.2f);
                // About 31 s near the chair by the stage. The test asserts a range of 3 to 7
                // shoutouts rather than an exact count, and exactly one Tony greeting.
                log.AddRange(club.Wait(31000));
                Assert.InRange(Club.Count(log, laz), 3, 7);
                Assert.Equal(1, Club.Count(log, tony));

                log = club.Go(Club.Cashier);
                log.AddRange(club.Wait(16000));
                // None are logged while the player stands at the cashier.
                Assert.Equal(0, Club.Count(log, laz));
                // Coming back to the same spot greets the player again, within that single frame.
                Assert.Equal(1, Club.Count(club.Go(-1617f, -3010f, -76.2f), tony));
            }
        }

        [Fact]
        public void Unload_RemovesTheBlipTheEntranceSceneAndTheClub()
        {
            using (Club club = new Club())
            {
                club.Go(Main.entryPos + new Vector3(100f, 0f, 0f));
                // Aborting the scripts alone must remove the blip and the entrance scene's peds
                // and props.
                club.Runner.Abort();
                Assert.Empty(World.GetActiveBlips());
                Assert.Equal(new[] { Club.Player }, World.GetAllPeds());
                Assert.Empty(World.GetAllProps());
            }
            // A second game checks the same cleanup after the player is inside the club.
            using (Club club = new Club())
            {
                club.Enter();
                club.Runner.Abort();
                Assert.Equal(new[] { Club.Player }, World.GetAllPeds());
                Assert.Empty(World.GetAllProps());
            }
        }
    }
}

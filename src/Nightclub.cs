/*
 * Plays a chosen MP3 through two positional emitters in the club and runs a per-frame loop that
 * depends on whether the player is in the nightclub. Inside, the loop draws the exit marker and a
 * spotlight, blocks combat controls and shows a TV playlist on the "Club_Projector" render target.
 * Outside, it releases that target and draws the entry marker. ChangeScreen and OnTick share the
 * static playlist name. Releasing the target makes the next tick inside the club register it again
 * with the current name.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using NativeUI;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static AfterHoursSP.Main;

namespace AfterHoursSP
{
    public static class NightclubCustomSong
    {
        private static StaticEmitter crowd;
        private static StaticEmitter music;
        public static bool playing = false;
        /// <summary>
        /// index selects from the order GetFiles returns, and a value outside that range throws.
        /// Any emitters already running are disposed first, so only one crowd and music pair exists
        /// at a time.
        /// </summary>
        public static void Play(int index)
        {
            if (playing)
            {
                crowd.Dispose();
                music.Dispose();
                playing = false;
            }

            // Reads the folder again on every call, so MP3s added or removed since the last call
            // are picked up.
            directoryInfo = new DirectoryInfo("./scripts/AfterHoursSP/Audio");

            SetDJStation(-1);
            // The crowd emitter sits 11 units below the music emitter and has a much smaller range
            // (2 against 10).
            crowd = new StaticEmitter(new Vector3(-1596.004f, -3012.315f, -85.0061f), "./scripts/AfterHoursSP/Crowd.mp3");
            crowd.Range = 2f;
            music = new StaticEmitter(new Vector3(-1596.004f, -3012.315f, -74.0061f), directoryInfo.GetFiles("*.mp3")[index].FullName);
            music.Range = 10f;
            playing = true;
        }

        /// <summary>
        /// Does nothing when no song is playing; otherwise it hands the station back to currentDJ.
        /// </summary>
        public static void Stop()
        {
            if (!playing) return;

            crowd.Dispose();
            music.Dispose();
            SetDJStation(currentDJ);
            playing = false;
        }
    }

    public class NightclubLoopHelper : Script
    {
        private const Hash IsNamedRendertargetRegistered = (Hash)0x78DCDC15C9F116B4;
        private const Hash ReleaseNamedRendertarget = (Hash)0xE9F6FFE837354DD4;
        private const Hash RegisterNamedRendertarget = (Hash)0x57D9C12635E25CE3;
        private const Hash LinkNamedRendertarget = (Hash)0xF6C09E276AEB3F2D;
        private const Hash GetNamedRendertargetRenderId = (Hash)0x1A6478B61C6BDC3B;
        private const Hash SetTvChannelPlaylist = (Hash)0xF7B38B8305F1FE8B;
        private const Hash SetTvAudioFrontend = (Hash)0x113D2C5DC57E1774;
        private const Hash SetTvVolume = (Hash)0x2982BF73F66E9DDC;
        private const Hash SetTvChannel = (Hash)0xBAABBB23EB6E484E;
        private const Hash SetTextRenderId = (Hash)0x5F15302936E07111;
        private const Hash SetScriptGfxDrawOrder = (Hash)0x61BB1D9B3A95D802;
        private const Hash SetScriptGfxDrawBehindPausemenu = (Hash)0xC6372ECD45D73BCD;
        private const Hash DrawTvChannel = (Hash)0xFDDC2B4ED3C69DF0;
        private const Hash GetDefaultScriptRendertargetRenderId = (Hash)0x52F0982D7FD156B6;

        /// <summary>
        /// Playlist name applied only when the render target is registered; it is static so
        /// ChangeScreen can set it without an instance.
        /// </summary>
        static string screenThing = "PL_SOL_LED_FUNHOUSE";
        /// <summary>
        /// Render id of the projector target; it is refreshed only inside the registration block.
        /// </summary>
        int screen;

        public NightclubLoopHelper()
        {
            Tick += OnTick;
        }

        public static void ChangeScreen(string screen)
        {
            screenThing = screen;
            // Releasing the target makes the next tick inside the club register it again and apply
            // the new playlist.
            if (Function.Call<bool>(IsNamedRendertargetRegistered, "Club_Projector")) Function.Call(ReleaseNamedRendertarget, "Club_Projector");
        }

        private void OnTick(object sender, EventArgs e)
        {
            menuPool.ProcessMenus();
            // Updated every tick, inside the club or not, so the emitters always hear from the
            // player's current position.
            StaticEmitter.Listener = Game.Player.Character.Position;

            if (playerInNightclub)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, exitPos, Vector3.Zero, Vector3.Zero, new Vector3(0.6f, 0.6f, 1), Color.Purple);
                // These disables last only for the current frame, so they must be repeated on
                // every tick while inside.
                Game.Player.DisableFiringThisFrame();
                Game.DisableControlThisFrame(0, GTA.Control.Aim);
                Game.DisableControlThisFrame(0, GTA.Control.Attack);
                Game.DisableControlThisFrame(0, GTA.Control.Jump);
                Game.DisableControlThisFrame(0, GTA.Control.Cover);
                Game.DisableControlThisFrame(0, GTA.Control.CharacterWheel);
                Game.DisableControlThisFrame(0, GTA.Control.SelectWeapon);
                Game.DisableControlThisFrame(0, GTA.Control.Attack2);
                Game.DisableControlThisFrame(0, GTA.Control.MeleeAttack1);
                Game.DisableControlThisFrame(0, GTA.Control.MeleeAttack2);
                Game.DisableControlThisFrame(0, GTA.Control.MeleeAttackAlternate);
                Game.DisableControlThisFrame(0, GTA.Control.MeleeAttackHeavy);
                Game.DisableControlThisFrame(0, GTA.Control.MeleeAttackLight);
                Game.DisableControlThisFrame(0, GTA.Control.MeleeBlock);

                // Spotlight
                if (nightclubStyle == 3)
                    World.DrawSpotLight(new Vector3(-1597.229f, -3012.469f, -74.32224f), new Vector3(0.1011411f, -0.004866444f, -0.9948602f),
                        Color.Purple, 15f, 1.25f, 10f, 50f, 200f);
                else if (nightclubStyle == 2)
                    World.DrawSpotLight(new Vector3(-1597.229f, -3012.469f, -74.32224f), new Vector3(0.1011411f, -0.004866444f, -0.9948602f),
                        Color.Blue, 15f, 2f, 10f, 50f, 200f);
                else
                    World.DrawSpotLight(new Vector3(-1597.229f, -3012.469f, -74.32224f), new Vector3(0.1011411f, -0.004866444f, -0.9948602f),
                        Color.WhiteSmoke, 15f, 0.25f, 10f, 50f, 200f);

                // Runs once per registration: it sets channel 0 to the screenThing playlist with
                // frontend audio and volume -5.
                if (!Function.Call<bool>(IsNamedRendertargetRegistered, "Club_Projector"))
                {
                    Function.Call(RegisterNamedRendertarget, "Club_Projector", 0);
                    Function.Call(LinkNamedRendertarget, 1206830836);
                    screen = Function.Call<int>(GetNamedRendertargetRenderId, "Club_Projector");
                    Function.Call(SetTvChannelPlaylist, 0, screenThing, 1);
                    Function.Call(SetTvAudioFrontend, 1);
                    Function.Call(SetTvVolume, -5f);
                    Function.Call(SetTvChannel, 0);
                }

                // The draw order matters: redirect drawing to the projector, draw the channel over
                // the full target, then restore the default target.
                Function.Call(SetTextRenderId, screen);
                Function.Call(SetScriptGfxDrawOrder, 4);
                Function.Call(SetScriptGfxDrawBehindPausemenu, 1);
                Function.Call(DrawTvChannel, 0.5f, 0.5f, 1f, 1f, 0f, 255, 255, 255, 255);
                // Without this reset, later script drawing in the frame would still go to the
                // projector.
                Function.Call(SetTextRenderId, Function.Call<int>(GetDefaultScriptRendertargetRenderId));
            }
            else
            {
                // Releasing the target on leaving means re-entering sets it up fresh.
                if (Function.Call<bool>(IsNamedRendertargetRegistered, "Club_Projector")) Function.Call(ReleaseNamedRendertarget, "Club_Projector");

                // The entry marker is drawn only when the player is within 150 units of entryPos.
                if (Game.Player.Character.Position.DistanceTo(entryPos) <= 150)
                    World.DrawMarker(MarkerType.VerticalCylinder, entryPos, Vector3.Zero, Vector3.Zero, new Vector3(0.6f, 0.6f, 1), Color.Purple);
            }
        }
    }
}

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
        public static void Play(int index)
        {
            if (playing)
            {
                crowd.Dispose();
                music.Dispose();
                playing = false;
            }

            directoryInfo = new DirectoryInfo("./scripts/AfterHoursSP/Audio");

            SetDJStation(-1);
            crowd = new StaticEmitter(new Vector3(-1596.004f, -3012.315f, -85.0061f), "./scripts/AfterHoursSP/Crowd.mp3");
            crowd.Range = 2f;
            music = new StaticEmitter(new Vector3(-1596.004f, -3012.315f, -74.0061f), directoryInfo.GetFiles("*.mp3")[index].FullName);
            music.Range = 10f;
            playing = true;
        }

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
        private const Hash IsNamedRendertargetRegistered = (Hash)8709077765568140980L;
        private const Hash ReleaseNamedRendertarget = unchecked((Hash)(-1587800445777785388L));
        private const Hash RegisterNamedRendertarget = (Hash)6330303121102888163L;
        private const Hash LinkNamedRendertarget = unchecked((Hash)(-666358852716118227L));
        private const Hash GetNamedRendertargetRenderId = (Hash)1901777666213403707L;
        private const Hash SetTvChannelPlaylist = unchecked((Hash)(-597980930653421941L));
        private const Hash SetTvAudioFrontend = (Hash)1242197853481080692L;
        private const Hash SetTvVolume = (Hash)2991163607304019420L;
        private const Hash SetTvChannel = unchecked((Hash)(-4995693598689310642L));
        private const Hash SetTextRenderId = (Hash)6851435361686548753L;
        private const Hash SetScriptGfxDrawOrder = (Hash)7042254994863937538L;
        private const Hash SetScriptGfxDrawBehindPausemenu = unchecked((Hash)(-4163807871305827379L));
        private const Hash DrawTvChannel = unchecked((Hash)(-154200669676986896L));
        private const Hash GetDefaultScriptRendertargetRenderId = (Hash)5976444026706024118L;

        static string screenThing = "PL_SOL_LED_FUNHOUSE";
        int screen;

        public NightclubLoopHelper()
        {
            Tick += OnTick;
        }

        public static void ChangeScreen(string screen)
        {
            screenThing = screen;
            if (Function.Call<bool>(IsNamedRendertargetRegistered, "Club_Projector")) Function.Call(ReleaseNamedRendertarget, "Club_Projector");
        }

        private void OnTick(object sender, EventArgs e)
        {
            menuPool.ProcessMenus();
            StaticEmitter.Listener = Game.Player.Character.Position;

            if (playerInNightclub)
            {
                World.DrawMarker(MarkerType.VerticalCylinder, exitPos, Vector3.Zero, Vector3.Zero, new Vector3(0.6f, 0.6f, 1), Color.Purple);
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

                Function.Call(SetTextRenderId, screen);
                Function.Call(SetScriptGfxDrawOrder, 4);
                Function.Call(SetScriptGfxDrawBehindPausemenu, 1);
                Function.Call(DrawTvChannel, 0.5f, 0.5f, 1f, 1f, 0f, 255, 255, 255, 255);
                Function.Call(SetTextRenderId, Function.Call<int>(GetDefaultScriptRendertargetRenderId));
            }
            else
            {
                if (Function.Call<bool>(IsNamedRendertargetRegistered, "Club_Projector")) Function.Call(ReleaseNamedRendertarget, "Club_Projector");

                if (Game.Player.Character.Position.DistanceTo(entryPos) <= 150)
                    World.DrawMarker(MarkerType.VerticalCylinder, entryPos, Vector3.Zero, Vector3.Zero, new Vector3(0.6f, 0.6f, 1), Color.Purple);
            }
        }
    }
}

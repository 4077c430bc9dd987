// Stand-in for ScriptHookVDotNet's v2 API (GTA.Game, Player, GameplayCamera and the enums the mod names):
// not the real one. The runner sets the clock and the controls that are down; what a script shows or
// changes is written to the runner's log.
using System.Collections.Generic;

namespace GTA
{
    public enum Control
    {
        Aim, Attack, Attack2, CharacterWheel, Context, Cover, FrontendAccept, FrontendCancel, FrontendDown, FrontendLeft,
        FrontendRight, FrontendUp, Jump, MeleeAttack1, MeleeAttack2, MeleeAttackAlternate, MeleeAttackHeavy, MeleeAttackLight,
        MeleeBlock, SelectWeapon
    }

    public enum CameraShake
    {
        Drunk
    }

    public static class Game
    {
        private static HashSet<Control> down = new HashSet<Control>();

        public static Player Player { get; private set; }
        public static int GameTime { get; private set; }

        internal static void Reset()
        {
            Player = new Player();
            GameTime = 0;
            GameplayCamera.IsShaking = false;
            down.Clear();
        }

        internal static void NextFrame(Control[] controls)
        {
            GameTime += ScriptRunner.FrameTime;
            down = new HashSet<Control>(controls);
        }

        /// <summary>
        /// This gives the same answer as IsControlPressed, true on every frame the control is down;
        /// in the game it is true only on the frame the press begins.
        /// </summary>
        public static bool IsControlJustPressed(int index, Control control) => down.Contains(control);

        public static bool IsControlPressed(int index, Control control) => down.Contains(control);

        /// <summary>
        /// This only logs, and the control still reads as down for the rest of the frame; in the
        /// game, a disabled control reads as not pressed.
        /// </summary>
        public static void DisableControlThisFrame(int index, Control control) => ScriptRunner.Write("disable control " + control);

        public static void PlaySound(string sound, string set) => ScriptRunner.Write("sound " + sound + " " + set);

        public static void FadeScreenOut(int ms) => ScriptRunner.Write("fade out " + ms);

        public static void FadeScreenIn(int ms) => ScriptRunner.Write("fade in " + ms);
    }

    public sealed class Player
    {
        private int money;

        public Ped Character { get; } = World.CreatePed("player_zero", Math.Vector3.Zero);
        public bool CanControlCharacter { get; set; } = true;
        public bool CanControlRagdoll { get; set; }

        public int Money
        {
            get => money;
            set
            {
                ScriptRunner.Write("money " + money + " -> " + value);
                money = value;
            }
        }

        public void DisableFiringThisFrame() => ScriptRunner.Write("disable firing");
    }

    public static class GameplayCamera
    {
        public static bool IsShaking { get; internal set; }

        public static void Shake(CameraShake shakeType, float amplitude)
        {
            IsShaking = true;
            ScriptRunner.Write("camera shake " + shakeType + " " + amplitude);
        }

        public static void StopShaking()
        {
            IsShaking = false;
            ScriptRunner.Write("camera stop shaking");
        }
    }
}

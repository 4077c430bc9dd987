// Stand-in for ScriptHookVDotNet's v2 API (GTA.Native): not the real one. Function.Call writes each call
// to the runner's log and answers the default of its type, except for the few natives named below.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GTA.Math;

namespace GTA.Native
{
    public enum Hash : ulong
    {
        CLEAR_TIMECYCLE_MODIFIER = 0x0F07E7745A236711,
        CREATE_OBJECT_NO_OFFSET = 0x9A294B2138ABB884,
        DRAW_TV_CHANNEL = 0xFDDC2B4ED3C69DF0,
        GET_DEFAULT_SCRIPT_RENDERTARGET_RENDER_ID = 0x52F0982D7FD156B6,
        GET_ENTITY_BONE_INDEX_BY_NAME = 0xFB71170B7E76ACBA,
        GET_NAMED_RENDERTARGET_RENDER_ID = 0x1A6478B61C6BDC3B,
        HAS_ANIM_DICT_LOADED = 0xD031A9162D01088C,
        HAS_ANIM_SET_LOADED = 0xC4EA073D86FB29B0,
        IS_NAMED_RENDERTARGET_REGISTERED = 0x78DCDC15C9F116B4,
        LINK_NAMED_RENDERTARGET = 0xF6C09E276AEB3F2D,
        LOAD_MP_DLC_MAPS = 0x0888C3502DBBEEF5,
        REGISTER_NAMED_RENDERTARGET = 0x57D9C12635E25CE3,
        RELEASE_NAMED_RENDERTARGET = 0xE9F6FFE837354DD4,
        REQUEST_IPL = 0x41B4893843BBDB74,
        REQUEST_NAMED_PTFX_ASSET = 0xB80D8756B4668AB6,
        SET_PED_COMBAT_ABILITY = 0xC7622C0D36B2FDA8,
        SET_PED_PROP_INDEX = 0x93376B65A266EB5F,
        SET_PED_TO_RAGDOLL = 0xAE99FB955581844A,
        SET_SCRIPT_GFX_DRAW_BEHIND_PAUSEMENU = 0xC6372ECD45D73BCD,
        SET_SCRIPT_GFX_DRAW_ORDER = 0x61BB1D9B3A95D802,
        SET_TEXT_RENDER_ID = 0x5F15302936E07111,
        SET_TIMECYCLE_MODIFIER = 0x2C933ABF17A1DF41,
        SET_TV_AUDIO_FRONTEND = 0x113D2C5DC57E1774,
        SET_TV_CHANNEL = 0xBAABBB23EB6E484E,
        SET_TV_CHANNEL_PLAYLIST = 0xF7B38B8305F1FE8B,
        SET_TV_VOLUME = 0x2982BF73F66E9DDC,
        START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE = 0xC6EB449E33977F0B,
        STOP_PARTICLE_FX_LOOPED = 0x8F75998877616996
    }

    public class InputArgument
    {
        internal object Value;

        internal InputArgument(object value)
        {
            Value = value;
        }

        public static implicit operator InputArgument(string value) => new InputArgument(value);

        public static implicit operator InputArgument(int value) => new InputArgument(value);

        public static implicit operator InputArgument(float value) => new InputArgument(value);

        public static implicit operator InputArgument(bool value) => new InputArgument(value);

        public static implicit operator InputArgument(Entity value) => new InputArgument(value);

        public override string ToString() =>
            Value is string text ? "\"" + text + "\"" : Value is float number ? number.ToString(CultureInfo.InvariantCulture) + "f"
            : Value is bool flag ? (flag ? "true" : "false") : Value?.ToString() ?? "out";
    }

    public sealed class OutputArgument : InputArgument
    {
        public OutputArgument()
            : base(null)
        {
        }

        /// <summary>
        /// No call in this stub writes to an OutputArgument, so GetResult gives default(T);
        /// ScriptHookVDotNet returns what the native wrote.
        /// </summary>
        public T GetResult<T>() => Value is T result ? result : default(T);
    }

    public static class Function
    {
        private static readonly HashSet<string> renderTargets = new HashSet<string>();

        internal static void Reset() => renderTargets.Clear();

        public static void Call(Hash hash, params InputArgument[] arguments) => Call<object>(hash, arguments);

        public static T Call<T>(Hash hash, params InputArgument[] arguments)
        {
            string name = System.Enum.IsDefined(typeof(Hash), hash) ? hash.ToString() : "0x" + ((ulong)hash).ToString("X16");
            ScriptRunner.Write("native " + name + "(" + string.Join(", ", arguments.Select(a => a.ToString())) + ")");
            object result = null;
            switch (hash)
            {
                case Hash.HAS_ANIM_DICT_LOADED:
                case Hash.HAS_ANIM_SET_LOADED:
                    // Dictionaries and sets count as loaded at once, even without a request; the
                    // game answers false until loading finishes.
                    result = true;
                    break;
                case Hash.IS_NAMED_RENDERTARGET_REGISTERED:
                    result = renderTargets.Contains((string)arguments[0].Value);
                    break;
                case Hash.REGISTER_NAMED_RENDERTARGET:
                    renderTargets.Add((string)arguments[0].Value);
                    break;
                case Hash.RELEASE_NAMED_RENDERTARGET:
                    renderTargets.Remove((string)arguments[0].Value);
                    break;
                case Hash.SET_PED_TO_RAGDOLL:
                    ((Ped)arguments[0].Value).IsProne = true;
                    break;
                case Hash.CREATE_OBJECT_NO_OFFSET:
                    result = World.CreateProp((int)arguments[0].Value,
                        new Vector3((float)arguments[1].Value, (float)arguments[2].Value, (float)arguments[3].Value), false, false);
                    break;
            }
            return result is T answer ? answer : default(T);
        }
    }
}

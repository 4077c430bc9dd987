/*
 * Thin wrappers over game natives for interiors, placing and turning entities, animations,
 * scenarios, help text, speech and walk styles. WaitUntilExist, TaskPlayAnim and
 * SetMovementClipset loop on Script.Wait(0) until something exists or has loaded. Each such call
 * holds its script for as many frames as that takes, so it only returns in a later frame.
 */
using GTA;
using GTA.Math;
using GTA.Native;
using System;

namespace AfterHoursSP
{
    public static class Utils
    {
        public static void SetInteriorActive(int interiorId)
        {
            Function.Call((Hash)0x2CA429C029CCF247, interiorId);
            Function.Call((Hash)0xE37B76C387BE28ED, interiorId, true);
            Function.Call((Hash)0x6170941419D7D8EC, interiorId, false);
        }

        /// <summary>
        /// Checks once per frame; an entity that never comes to exist keeps this loop, and its
        /// script, waiting for good.
        /// </summary>
        public static void WaitUntilExist(Entity entity)
        {
            while (!entity.Exists()) Script.Wait(0);
        }

        public static void PlaceOnGround(Entity entity, bool clearArea)
        {
            OutputArgument groundZ = new OutputArgument();
            // Looks up the ground height below the entity's current position. If the call reports
            // no ground, the entity is left where it is.
            if (Function.Call<bool>((Hash)0xC906A7DAB05C8D2B, entity.Position.X, entity.Position.Y, entity.Position.Z, groundZ, false))
            {
                // Only the height changes: X and Y stay the entity's own, and clearArea is passed
                // through unchanged.
                Function.Call((Hash)0x06843DA7060A026B, entity, entity.Position.X, entity.Position.Y, groundZ.GetResult<float>(), false, false, false, clearArea);
            }
        }

        public static void FacePosition(Ped ped, Vector3 position)
        {
            // Turns the bearing to the target into degrees. A target straight along +Y gives
            // atan2(0, d) = 0. A target along +X gives atan2(-d, 0) = -90. Headings therefore grow
            // counter-clockwise and fall in -180..180.
            ped.Heading = (float)(Math.Atan2(-(position.X - ped.Position.X), position.Y - ped.Position.Y) * 180.0 / Math.PI);
        }

        public static void TaskPlayAnim(Ped ped, string animDict, string animName, int flag, int duration)
        {
            Function.Call((Hash)0xD3BD40951412FEF6, animDict);
            while (!Function.Call<bool>(Hash.HAS_ANIM_DICT_LOADED, animDict)) Script.Wait(0);
            Function.Call((Hash)0xEA47FE3719165B94, ped, animDict, animName, 8f, -8f, duration, flag, 0f, false, false, false);
        }

        public static void StartScenario(Ped ped, string scenario, bool playEnterAnim)
        {
            Function.Call((Hash)0x142A02425FF02BD9, ped, scenario, 0, playEnterAnim);
        }

        public static void DisplayHelpTextThisFrame(string text)
        {
            Function.Call((Hash)0x8509B634FBE7DA11, "STRING");
            Function.Call((Hash)0x6C188BE134E074AA, text);
            Function.Call((Hash)0x238FFE5C7B0498A6, 0, false, true, -1);
        }

        public static void PlayAmbientSpeech(Ped ped, string speech, bool immediately = false)
        {
            // immediately picks the forced speech parameters, otherwise the standard ones.
            Function.Call((Hash)0x8E04FEDD28D42462, ped, speech, immediately ? "SPEECH_PARAMS_FORCE" : "SPEECH_PARAMS_STANDARD", 0);
        }

        public static void SetMovementClipset(Ped ped, string clipset)
        {
            Function.Call((Hash)0x6EA47DAE7FAD0EED, clipset);
            while (!Function.Call<bool>(Hash.HAS_ANIM_SET_LOADED, clipset)) Script.Wait(0);
            Function.Call((Hash)0xAF8A94EDE7712BEF, ped, clipset, 1f);
        }

        public static void ResetMovementClipset(Ped ped)
        {
            Function.Call((Hash)0xAA74EC0CB0AAEA2C, ped, 0f);
        }
    }
}

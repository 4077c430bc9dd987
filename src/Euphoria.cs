/*
 * Puts the ped into ragdoll, then makes two native calls: the first gets the message's number, the
 * second gets the ped.
 */
using GTA;
using GTA.Native;

namespace AfterHoursSP
{
    public static class Euphoria
    {
        public enum NMMessage
        {
            bodyBalance = 466
        }

        public static void SendNMMessage(Ped ped, NMMessage message)
        {
            Function.Call(Hash.SET_PED_TO_RAGDOLL, ped, 4000, 5000, 1, true, true, false);
            // The message travels as its enum number, so bodyBalance is sent as 466.
            Function.Call((Hash)0x418EF2A1BCE56685, true, (int)message);
            Function.Call((Hash)0xB158DFCCC56E5C5B, ped);
        }
    }
}

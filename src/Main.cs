/*
 * Runs a single-player nightclub. It keeps a blip and a queue scene outside the door, fades and
 * teleports the player into a furnished interior full of dancing and idle peds, and offers menus
 * for song requests, drinks and club management. OnTick does all the work: Init builds the menus
 * and interior once, then every frame distance checks create or delete the entrance scene, trigger
 * entry or exit, run the dance-floor controls and show prompts near the staff. Static fields such
 * as currentDJ and userMusic outlive the spawned peds, so a club rebuilt on re-entry keeps its
 * chosen DJ.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using GTA;
using GTA.Native;
using GTA.Math;
using NativeUI;

namespace AfterHoursSP
{
    /// <summary>
    /// The constructor hooks OnTick and OnAborted, and all work runs on this script's own tick. So
    /// every Wait call in a menu handler or loop below pauses the entrance, dance and prompt checks
    /// until it returns.
    /// </summary>
    public class Main : Script
    {
        #region Variables
        /// <summary>
        /// The pool is static and shared. Init adds the DJ, bar and management menus to it, and
        /// their Visible flags decide which prompts HandleNightclubPeds still offers.
        /// </summary>
        public static MenuPool menuPool = new MenuPool();
        /// <summary>
        /// These stay null until the first tick runs Init, which is why OnTick calls Init before
        /// any handler that reads them.
        /// </summary>
        private UIMenu nightclubManagementMenu, barMenu, djMenu;

        /// <summary>
        /// Holds the chosen interior style as 1, 2 or 3. It starts at 3 because Init applies the
        /// style03 set, and the style list callback later stores the list index plus one.
        /// </summary>
        public static int nightclubStyle = 3;
        private Random rand = new Random();
        /// <summary>
        /// Index into the nine club names, 0 to 8. The default 6 matches the int01_ba_clubname_07
        /// set that Init applies, because set numbers are the index plus one. The DJ callback reads
        /// it to pick the matching screen name.
        /// </summary>
        private int nightclubName = 6;
        /// <summary>
        /// DJ choice, applied through SetDJStation whenever the club peds spawn. The default 2
        /// pairs with the ig_sol model in nightclubDJModel. When list index 0 is picked, this is
        /// overwritten with a random 1 to 4, so a station number is always stored.
        /// </summary>
        public static int currentDJ = 2;
        private Blip blip;
        /// <summary>
        /// A blip is placed here. Standing within 1.25 units triggers EnterNightclub, and radii of
        /// 150 and 175 units around it create and remove the entrance scene.
        /// </summary>
        public static Vector3 entryPos = new Vector3(5.6752f, 221.3124f, 106.895f);
        /// <summary>
        /// Interior point that triggers ExitNightclub when the player comes within 1.25 units of
        /// it.
        /// </summary>
        public static Vector3 exitPos = new Vector3(-1569.407f, -3017.359f, -75.40614f);

        /// <summary>
        /// Points at the Audio folder under scripts/AfterHoursSP, resolved against the process's
        /// working directory. Init reads mp3 names from it into userMusic.
        /// </summary>
        public static DirectoryInfo directoryInfo;
        public static int currentFileIndex = 0;

        /// <summary>
        /// Run-once guards. init stays true after the first full Init pass. entranceInit is cleared
        /// again by DeleteEntranceScene so the outdoor scene can be rebuilt.
        /// </summary>
        bool init, entranceInit;
        Ped entranceGuard;
        /// <summary>
        /// Set at the end of EnterNightclub and cleared at the end of ExitNightclub. It gates
        /// HandleNightclubDance and turns ExitNightclub into a no-op while the player is outside.
        /// </summary>
        public static bool playerInNightclub;
        /// <summary>
        /// True from the end of CreateNightclubPeds until DeleteNightclubPeds. HandleNightclubPeds
        /// checks it before reading the staff fields that CreateNightclubPeds fills.
        /// </summary>
        bool nightclubPedsInit;
        /// <summary>
        /// Running drink total: beer adds 5, whiskey 10 and champagne 20. At 20 or more the player
        /// gets the drunk walk and a light shake; at 40 or more the player passes out and the total
        /// drops to 0. Example: beer, whiskey and beer make 20 and the drunk walk, and one more
        /// champagne reaches 40.
        /// </summary>
        int drunkCounter;
        Ped nightclubCashier, nightclubDJ, bar1, bar2, tony;
        /// <summary>
        /// CreateNightclubPeds spawns the DJ from this model. The DJ list callback stores the new
        /// ped's model here, so the same DJ appears on the next visit.
        /// </summary>
        Model nightclubDJModel = "ig_sol";
        /// <summary>
        /// Latch so tony speaks once when the player comes within 5 units. It clears only at 15
        /// units or more, so moving about between 5 and 15 units triggers no repeat.
        /// </summary>
        bool tonyGreet;
        Ped laz, wade, wadeGf, shitMan;
        Prop lazHorse;
        /// <summary>
        /// Game time in milliseconds before which laz stays quiet. Starting at 0 lets the first
        /// shout play as soon as the player is in range.
        /// </summary>
        int lazSpeechTimer = 0;
        Ped podium1, podium2;
        Ped washroomAttendant;
        Prop offChair1, offChair2;
        /// <summary>
        /// Records whether the grooving movement clipset is applied, so HandleNightclubDance sets
        /// and resets it once per crossing of the dance-floor radius rather than every frame.
        /// </summary>
        static bool grooving;

        /// <summary>
        /// File names without extension of every mp3 found at startup, held as objects. Their order
        /// fixes the DJ menu item indices that are passed to NightclubCustomSong.Play.
        /// </summary>
        public static List<object> userMusic = new List<object>();
        /// <summary>
        /// GetNightclubPedModel draws uniformly from this pool for the entrance, crowd and ambient
        /// peds. Init requests each model up front.
        /// </summary>
        List<Model> nightclubPedModels = new List<Model> { "a_m_y_clubcust_03", "a_m_y_clubcust_02", "a_m_y_clubcust_01", "a_f_y_clubcust_03", "a_f_y_clubcust_02", "a_f_y_clubcust_01" };
        /// <summary>
        /// Queue peds and barrier props created by CreateEntranceScene; DeleteEntranceScene deletes
        /// and empties them.
        /// </summary>
        List<Ped> entrancePeds = new List<Ped>();
        List<Prop> entranceProps = new List<Prop>();
        /// <summary>
        /// Each entrance queue ped gets one of these scenarios at random, so several peds can share
        /// one.
        /// </summary>
        List<string> entranceScenarios = new List<string>()
        {
            "WORLD_HUMAN_AA_COFFEE",
            "WORLD_HUMAN_AA_SMOKE",
            "WORLD_HUMAN_CLIPBOARD",
            "WORLD_HUMAN_DRINKING",
            "WORLD_HUMAN_SMOKING",
            "WORLD_HUMAN_SMOKING_POT",
            "WORLD_HUMAN_STAND_MOBILE",
            "WORLD_HUMAN_WINDOW_SHOP_BROWSE",
            "WORLD_HUMAN_HANG_OUT_STREET",
            "WORLD_HUMAN_TOURIST_MOBILE"
        };
        /// <summary>
        /// Dance-floor positions, each of which gets one crowd ped. The heading here is only a
        /// starting value, because the spawn loop then turns each ped to face the DJ.
        /// </summary>
        List<PosHeading> nightclubCrowdSpawns = new List<PosHeading>()
        {
            new PosHeading { Position = new Vector3(-1599.286f, -3014.479f, -79.00606f), Heading = 74.99979f },
            new PosHeading { Position = new Vector3(-1599.256f, -3012.859f, -79.00606f), Heading = 89.9997f },
            new PosHeading { Position = new Vector3(-1599.485f, -3011.013f, -79.00606f), Heading = 99.99955f },
            new PosHeading { Position = new Vector3(-1599.478f, -3009.316f, -79.00606f), Heading = 109.9995f },
            new PosHeading { Position = new Vector3(-1598.276f, -3010.419f, -79.00606f), Heading = 89.99937f },
            new PosHeading { Position = new Vector3(-1598.178f, -3012.107f, -79.00606f), Heading = 94.99931f },
            new PosHeading { Position = new Vector3(-1597.81f, -3013.999f, -79.00606f), Heading = 64.99922f },
            new PosHeading { Position = new Vector3(-1596.136f, -3014.376f, -79.00606f), Heading = 64.99922f },
            new PosHeading { Position = new Vector3(-1596.532f, -3012.257f, -79.00606f), Heading = 84.99911f },
            new PosHeading { Position = new Vector3(-1597.38f, -3009.078f, -79.00606f), Heading = 84.99911f },
            new PosHeading { Position = new Vector3(-1596.245f, -3010.349f, -79.00606f), Heading = 94.99898f },
            new PosHeading { Position = new Vector3(-1594.98f, -3011.497f, -79.00606f), Heading = 74.99896f },
            new PosHeading { Position = new Vector3(-1594.685f, -3013.496f, -79.00606f), Heading = 89.99895f },
            new PosHeading { Position = new Vector3(-1594.415f, -3009.547f, -79.00606f), Heading = 94.99889f },
            new PosHeading { Position = new Vector3(-1593.241f, -3011.182f, -79.00606f), Heading = 94.99889f },
            new PosHeading { Position = new Vector3(-1593.164f, -3013.143f, -79.00606f), Heading = 69.99878f },
            new PosHeading { Position = new Vector3(-1593.243f, -3014.435f, -79.00606f), Heading = 69.99878f },
            new PosHeading { Position = new Vector3(-1593.338f, -3009.497f, -79.00606f), Heading = 99.99875f },
            new PosHeading { Position = new Vector3(-1597.302f, -3013.429f, -79.00606f), Heading = 89.99841f },
            new PosHeading { Position = new Vector3(-1597.293f, -3011.11f, -79.00606f), Heading = 89.99841f },
            new PosHeading { Position = new Vector3(-1595.858f, -3012.948f, -79.00606f), Heading = 89.99841f },
            new PosHeading { Position = new Vector3(-1594.718f, -3012.382f, -79.00606f), Heading = 84.99833f },
            new PosHeading { Position = new Vector3(-1592.485f, -3011.958f, -79.00606f), Heading = 104.9983f },
            new PosHeading { Position = new Vector3(-1592.1f, -3009.135f, -79.00606f), Heading = 104.9983f },
            new PosHeading { Position = new Vector3(-1594.456f, -3010.849f, -79.00606f), Heading = 74.99818f },
            new PosHeading { Position = new Vector3(-1594.935f, -3014.76f, -79.00606f), Heading = 79.99802f },
            new PosHeading { Position = new Vector3(-1593.958f, -3012.06f, -79.00606f), Heading = 79.99802f },
            new PosHeading { Position = new Vector3(-1592.025f, -3014.925f, -79.00606f), Heading = 74.99796f },
            new PosHeading { Position = new Vector3(-1592.057f, -3013.273f, -79.00606f), Heading = 74.99796f },
            new PosHeading { Position = new Vector3(-1597.023f, -3015.123f, -79.00606f), Heading = 84.99932f },
            new PosHeading { Position = new Vector3(-1596.166f, -3011.476f, -79.00606f), Heading = 119.999f },
            new PosHeading { Position = new Vector3(-1595.68f, -3009.549f, -79.00606f), Heading = 119.999f },
            new PosHeading { Position = new Vector3(-1592.181f, -3010.726f, -79.00606f), Heading = 119.999f },
            new PosHeading { Position = new Vector3(-1598.637f, -3008.974f, -79.00606f), Heading = 129.9987f },
            new PosHeading { Position = new Vector3(-1589.201f, -3013.824f, -79.00606f), Heading = 349.998f },
            new PosHeading { Position = new Vector3(-1588.086f, -3012.85f, -79.00606f), Heading = 139.9975f },
            new PosHeading { Position = new Vector3(-1589.525f, -3011.373f, -79.00606f), Heading = 104.9997f },
            new PosHeading { Position = new Vector3(-1589.588f, -3009.793f, -79.00606f), Heading = 134.9996f },
            new PosHeading { Position = new Vector3(-1590.238f, -3016.211f, -79.00606f), Heading = 64.99924f },
            new PosHeading { Position = new Vector3(-1612.493f, -3008.006f, -79.00598f), Heading = 0f },
            new PosHeading { Position = new Vector3(-1612.234f, -3007.077f, -79.00598f), Heading = 184.9996f },
            new PosHeading { Position = new Vector3(-1603.387f, -3004.944f, -79.00606f), Heading = 199.9994f },
            new PosHeading { Position = new Vector3(-1601.498f, -3005.343f, -79.00606f), Heading = 164.9993f },
            new PosHeading { Position = new Vector3(-1601.012f, -3006.264f, -79.00606f), Heading = 159.9992f },
            new PosHeading { Position = new Vector3(-1597.325f, -3017.721f, -79.00606f), Heading = 59.99892f },
            new PosHeading { Position = new Vector3(-1598.735f, -3018.321f, -79.00606f), Heading = 34.99891f },
            new PosHeading { Position = new Vector3(-1599.519f, -3017.069f, -79.00606f), Heading = 34.99886f },
            new PosHeading { Position = new Vector3(-1598.335f, -3016.935f, -79.00606f), Heading = 34.99886f },
            new PosHeading { Position = new Vector3(-1600.323f, -3017.858f, -79.00606f), Heading = 24.99882f },
            new PosHeading { Position = new Vector3(-1605.931f, -3014.545f, -77.79105f), Heading = 309.9981f },
            new PosHeading { Position = new Vector3(-1606.391f, -3013.633f, -77.79105f), Heading = 274.998f },
            new PosHeading { Position = new Vector3(-1606.21f, -3011.844f, -77.79105f), Heading = 254.9979f },
            new PosHeading { Position = new Vector3(-1606.034f, -3010.969f, -77.79105f), Heading = 254.9979f },
            new PosHeading { Position = new Vector3(-1605.556f, -3012.632f, -77.79105f), Heading = 279.9979f },
            new PosHeading { Position = new Vector3(-1605.393f, -3011.575f, -77.79105f), Heading = 264.9979f },
            new PosHeading { Position = new Vector3(-1605.247f, -3013.838f, -77.79105f), Heading = 309.9977f },
            new PosHeading { Position = new Vector3(-1588.297f, -3017.595f, -79.00606f), Heading = 49.99993f },
            new PosHeading { Position = new Vector3(-1589.377f, -3017.98f, -79.00606f), Heading = 9.999737f },
            new PosHeading { Position = new Vector3(-1586.512f, -3013.608f, -79.00606f), Heading = 109.9994f },
            new PosHeading { Position = new Vector3(-1586.575f, -3014.707f, -79.00606f), Heading = 84.99927f },
            new PosHeading { Position = new Vector3(-1591.812f, -3016.253f, -79.00606f), Heading = 79.9994f },
            new PosHeading { Position = new Vector3(-1597.269f, -3009.916f, -79.00606f), Heading = 139.9992f },
            new PosHeading { Position = new Vector3(-1595.497f, -3010.56f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1594.243f, -3014.202f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1592.819f, -3014.009f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1593.165f, -3012.437f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1593.301f, -3010.349f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1597.35f, -3011.214f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1598.791f, -3013.354f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1598.803f, -3011.52f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1599.409f, -3010.063f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1594.033f, -3010.641f, -79.00606f), Heading = 89.99896f },
            new PosHeading { Position = new Vector3(-1586.844f, -3007.437f, -76.005f), Heading = 119.9996f },
            new PosHeading { Position = new Vector3(-1588.096f, -3007.108f, -76.005f), Heading = 219.9995f },
            new PosHeading { Position = new Vector3(-1587.767f, -3008.194f, -76.005f), Heading = 69.99921f },
            new PosHeading { Position = new Vector3(-1591.617f, -3005.606f, -76.005f), Heading = 184.9989f },
            new PosHeading { Position = new Vector3(-1590.441f, -3005.738f, -76.005f), Heading = 149.9988f },
            new PosHeading { Position = new Vector3(-1590.841f, -3010.893f, -76.005f), Heading = 99.99868f },
            new PosHeading { Position = new Vector3(-1590.943f, -3013.203f, -76.005f), Heading = 69.99854f },
            new PosHeading { Position = new Vector3(-1588.974f, -3009.629f, -76.005f), Heading = 104.9985f },
            new PosHeading { Position = new Vector3(-1589.04f, -3010.499f, -76.005f), Heading = 89.99847f },
            new PosHeading { Position = new Vector3(-1589.088f, -3011.289f, -76.005f), Heading = 59.99844f },
            new PosHeading { Position = new Vector3(-1589.014f, -3014.441f, -76.005f), Heading = 84.9984f },
            new PosHeading { Position = new Vector3(-1589.096f, -3015.45f, -76.005f), Heading = 84.9984f },
            new PosHeading { Position = new Vector3(-1598.902f, -3002.512f, -75.80515f), Heading = 169.9981f },
            new PosHeading { Position = new Vector3(-1596.829f, -3002.128f, -75.80515f), Heading = 179.9978f },
            new PosHeading { Position = new Vector3(-1595.684f, -3002.082f, -75.80515f), Heading = 179.9978f },
            new PosHeading { Position = new Vector3(-1594.913f, -3002.999f, -75.80515f), Heading = 129.9978f },
        };
        /// <summary>
        /// Positions for peds that run a random idle scenario instead of dancing. The spawn loop
        /// places each one on the ground after creating it.
        /// </summary>
        List<PosHeading> nightclubAmbientSpawns = new List<PosHeading>()
        {
            new PosHeading { Position = new Vector3(-1570.322f, -3010.008f, -74.40612f), Heading = 359.9995f },
            new PosHeading { Position = new Vector3(-1570.246f, -3008.846f, -74.40612f), Heading = 184.9993f },
            new PosHeading { Position = new Vector3(-1577.993f, -3003.408f, -79.006f), Heading = 189.9993f },
            new PosHeading { Position = new Vector3(-1577.993f, -3004.384f, -79.00592f), Heading = 9.998798f },
            new PosHeading { Position = new Vector3(-1576.395f, -3002.714f, -79.006f), Heading = 279.9984f },
            new PosHeading { Position = new Vector3(-1575.477f, -3002.813f, -79.006f), Heading = 94.99823f },
            new PosHeading { Position = new Vector3(-1576.352f, -3008.952f, -79.00592f), Heading = 144.998f },
            new PosHeading { Position = new Vector3(-1576.787f, -3009.808f, -79.00592f), Heading = 339.9975f },
            new PosHeading { Position = new Vector3(-1578.559f, -3013.081f, -79.00592f), Heading = 129.9973f },
            new PosHeading { Position = new Vector3(-1579.377f, -3013.815f, -79.00592f), Heading = 339.997f },
            new PosHeading { Position = new Vector3(-1575.995f, -3012.552f, -79.00592f), Heading = 104.9966f },
            new PosHeading { Position = new Vector3(-1577.948f, -3014.697f, -79.00592f), Heading = 189.9961f },
            new PosHeading { Position = new Vector3(-1584.026f, -3012.306f, -79.00606f), Heading = 14.99531f },
            new PosHeading { Position = new Vector3(-1584.957f, -3012.322f, -79.00606f), Heading = 359.9953f },
            new PosHeading { Position = new Vector3(-1586.489f, -3015.89f, -79.00606f), Heading = 84.99461f },
            new PosHeading { Position = new Vector3(-1586.564f, -3017.121f, -79.00606f), Heading = 84.99461f },
            new PosHeading { Position = new Vector3(-1587.175f, -3005.756f, -79.00606f), Heading = 199.9944f },
            new PosHeading { Position = new Vector3(-1587.464f, -3006.929f, -79.00606f), Heading = 24.99405f },
            new PosHeading { Position = new Vector3(-1580.195f, -3014.741f, -79.00592f), Heading = 204.9996f },
            new PosHeading { Position = new Vector3(-1581.842f, -3014.713f, -79.00595f), Heading = 94.99954f },
            new PosHeading { Position = new Vector3(-1575.791f, -3014.468f, -79.00592f), Heading = 119.9995f },
            new PosHeading { Position = new Vector3(-1576.229f, -3011.572f, -79.00592f), Heading = 134.9993f },
            new PosHeading { Position = new Vector3(-1568.478f, -3004.718f, -76.20605f), Heading = 99.99863f },
            new PosHeading { Position = new Vector3(-1610.928f, -3014.574f, -79.00598f), Heading = 219.9994f },
            new PosHeading { Position = new Vector3(-1610.87f, -3015.806f, -79.00598f), Heading = 19.99897f },
            new PosHeading { Position = new Vector3(-1608.783f, -3010.835f, -79.00598f), Heading = 279.9986f },
            new PosHeading { Position = new Vector3(-1568.304f, -3003.584f, -76.20597f), Heading = 139.9997f },
            new PosHeading { Position = new Vector3(-1611.871f, -3011.186f, -79.00598f), Heading = 74.99944f },
            new PosHeading { Position = new Vector3(-1595.903f, -3015.93f, -77.80602f), Heading = 269.999f },
            new PosHeading { Position = new Vector3(-1595.939f, -3017.032f, -77.80602f), Heading = 314.9985f },
            new PosHeading { Position = new Vector3(-1601.101f, -3007.519f, -76.005f), Heading = 204.9998f },
            new PosHeading { Position = new Vector3(-1598.456f, -3007.338f, -76.005f), Heading = 189.9997f },
            new PosHeading { Position = new Vector3(-1599.195f, -3007.438f, -76.005f), Heading = 194.9995f },
            new PosHeading { Position = new Vector3(-1593.753f, -3007.614f, -76.005f), Heading = 169.9995f },
            new PosHeading { Position = new Vector3(-1587.037f, -3013.597f, -76.005f), Heading = 294.9988f },
            new PosHeading { Position = new Vector3(-1590.921f, -3009.216f, -76.005f), Heading = 119.9984f },
            new PosHeading { Position = new Vector3(-1590.932f, -3014.61f, -76.005f), Heading = 79.99821f },
            new PosHeading { Position = new Vector3(-1588.272f, -3018.683f, -76.005f), Heading = 24.99807f },
            new PosHeading { Position = new Vector3(-1590.673f, -3018.393f, -76.005f), Heading = 339.998f },
            new PosHeading { Position = new Vector3(-1585.887f, -3016.833f, -76.005f), Heading = 309.9998f },
            new PosHeading { Position = new Vector3(-1586.915f, -3009.674f, -76.005f), Heading = 249.9992f },
            new PosHeading { Position = new Vector3(-1600.778f, -3002.237f, -75.80515f), Heading = 279.9997f },
            new PosHeading { Position = new Vector3(-1597.622f, -3000.057f, -75.80515f), Heading = 184.9996f },
            new PosHeading { Position = new Vector3(-1593.891f, -3001.232f, -75.80515f), Heading = 109.9995f },
        };
        /// <summary>
        /// Six positions, each getting a frozen bouncer with a pistol running the guard scenario.
        /// </summary>
        List<PosHeading> nightclubGuardsSpawns = new List<PosHeading>()
        {
            new PosHeading { Position = new Vector3(-1570.153f, -3002.578f, -76.20597f), Heading = 184.9996f },
            new PosHeading { Position = new Vector3(-1612.796f, -3005.434f, -79.00598f), Heading = 239.9995f },
            new PosHeading { Position = new Vector3(-1605.323f, -3017.834f, -78.40482f), Heading = 309.9991f },
            new PosHeading { Position = new Vector3(-1590.468f, -3010.858f, -79.00606f), Heading = 94.99987f },
            new PosHeading { Position = new Vector3(-1594.557f, -3004.772f, -76.005f), Heading = 139.9995f },
            new PosHeading { Position = new Vector3(-1605.868f, -3007.602f, -76.005f), Heading = 319.9996f },
        };

        /// <summary>
        /// The three spawn lists are filled by CreateNightclubPeds and emptied by
        /// DeleteNightclubPeds, so they hold handles only while the club is populated.
        /// </summary>
        List<Ped> nightclubCrowdPeds = new List<Ped>();
        List<Ped> nightclubAmbientPeds = new List<Ped>();
        List<Ped> nightclubGuards = new List<Ped>();
        /// <summary>
        /// Clip names inside the hi_intensity crowd dance dictionary. Each crowd ped gets one at
        /// random, so neighbouring peds may repeat a clip.
        /// </summary>
        List<string> nightclubCrowdAnims = new List<string>()
        {
            "hi_dance_crowd_15_v2_female^1",
            "hi_dance_crowd_15_v2_female^2",
            "hi_dance_crowd_15_v2_female^3",
            "hi_dance_crowd_15_v2_female^4",
            "hi_dance_crowd_15_v2_female^5",
            "hi_dance_crowd_15_v2_female^6",
            "hi_dance_crowd_15_v2_male^1",
            "hi_dance_crowd_15_v2_male^2",
            "hi_dance_crowd_15_v2_male^3",
            "hi_dance_crowd_15_v2_male^4",
            "hi_dance_crowd_15_v2_male^5",
            "hi_dance_crowd_15_v2_male^6",
            "hi_dance_crowd_17_v1_female^1",
            "hi_dance_crowd_17_v1_female^2",
            "hi_dance_crowd_17_v1_female^3",
            "hi_dance_crowd_17_v1_female^4",
            "hi_dance_crowd_17_v1_female^5",
            "hi_dance_crowd_17_v1_female^6",
            "hi_dance_crowd_17_v1_male^1",
            "hi_dance_crowd_17_v1_male^2",
            "hi_dance_crowd_09_v1_female^1",
            "hi_dance_crowd_17_v1_male^3",
            "hi_dance_crowd_09_v1_female^2",
            "hi_dance_crowd_17_v1_male^4",
            "hi_dance_crowd_17_v1_male^5",
            "hi_dance_crowd_09_v1_female^3",
            "hi_dance_crowd_17_v1_male^6",
            "hi_dance_crowd_17_v2_female^1",
            "hi_dance_crowd_09_v1_female^4",
            "hi_dance_crowd_17_v2_female^2",
            "hi_dance_crowd_17_v2_female^3",
            "hi_dance_crowd_09_v1_female^5",
            "hi_dance_crowd_17_v2_female^4",
            "hi_dance_crowd_17_v2_female^5",
            "hi_dance_crowd_09_v1_female^6",
            "hi_dance_crowd_17_v2_female^6",
            "hi_dance_crowd_09_v1_male^1",
            "hi_dance_crowd_17_v2_male^1",
            "hi_dance_crowd_17_v2_male^2",
            "hi_dance_crowd_09_v1_male^2",
            "hi_dance_crowd_17_v2_male^3",
            "hi_dance_crowd_17_v2_male^4",
            "hi_dance_crowd_09_v1_male^3",
            "hi_dance_crowd_17_v2_male^5",
            "hi_dance_crowd_17_v2_male^6",
            "hi_dance_crowd_09_v1_male^4",
            "hi_dance_crowd_09_v1_male^5",
            "hi_dance_crowd_09_v1_male^6",
            "hi_dance_crowd_09_v2_female^1",
            "hi_dance_crowd_09_v2_female^2",
            "hi_dance_crowd_09_v2_female^3",
            "hi_dance_crowd_09_v2_female^4",
            "hi_dance_crowd_09_v2_female^5",
            "hi_dance_crowd_09_v2_female^6",
            "hi_dance_crowd_09_v2_male^1",
            "hi_dance_crowd_09_v2_male^2",
            "hi_dance_crowd_09_v2_male^3",
            "hi_dance_crowd_09_v2_male^4",
            "hi_dance_crowd_09_v2_male^5",
            "hi_dance_crowd_09_v2_male^6",
            "hi_dance_crowd_11_v1_female^1",
            "hi_dance_crowd_11_v1_female^2",
            "hi_dance_crowd_11_v1_female^3",
            "hi_dance_crowd_11_v1_female^4",
            "hi_dance_crowd_11_v1_female^5",
            "hi_dance_crowd_11_v1_female^6",
            "hi_dance_crowd_11_v1_male^1",
            "hi_dance_crowd_11_v1_male^2",
            "hi_dance_crowd_11_v1_male^3",
            "hi_dance_crowd_11_v1_male^4",
            "hi_dance_crowd_11_v1_male^5",
            "hi_dance_crowd_11_v1_male^6",
            "hi_dance_crowd_13_v2_female^1",
            "hi_dance_crowd_13_v2_female^2",
            "hi_dance_crowd_13_v2_female^3",
            "hi_dance_crowd_13_v2_female^4",
            "hi_dance_crowd_13_v2_female^5",
            "hi_dance_crowd_13_v2_female^6",
            "hi_dance_crowd_13_v2_male^1",
            "hi_dance_crowd_13_v2_male^2",
            "hi_dance_crowd_13_v2_male^3",
            "hi_dance_crowd_13_v2_male^4",
            "hi_dance_crowd_13_v2_male^5",
            "hi_dance_crowd_13_v2_male^6",
            "hi_dance_crowd_15_v1_female^1",
            "hi_dance_crowd_15_v1_female^2",
            "hi_dance_crowd_15_v1_female^3",
            "hi_dance_crowd_15_v1_female^4",
            "hi_dance_crowd_15_v1_female^5",
            "hi_dance_crowd_15_v1_female^6",
            "hi_dance_crowd_15_v1_male^1",
            "hi_dance_crowd_15_v1_male^2",
            "hi_dance_crowd_15_v1_male^3",
            "hi_dance_crowd_15_v1_male^4",
            "hi_dance_crowd_15_v1_male^5",
            "hi_dance_crowd_15_v1_male^6",
        };
        /// <summary>
        /// Each ambient ped gets one of these scenarios at random at spawn time.
        /// </summary>
        List<string> nightclubAmbientScenarios = new List<string>()
        {
            "WORLD_HUMAN_AA_COFFEE",
            "WORLD_HUMAN_AA_SMOKE",
            "WORLD_HUMAN_DRINKING",
            "WORLD_HUMAN_MUSCLE_FLEX",
            "WORLD_HUMAN_PARTYING",
            "WORLD_HUMAN_SMOKING",
            "WORLD_HUMAN_SMOKING_POT",
            "WORLD_HUMAN_STAND_MOBILE",
            "WORLD_HUMAN_WINDOW_SHOP_BROWSE",
            "WORLD_HUMAN_TOURIST_MOBILE",
            "WORLD_HUMAN_BUM_STANDING",
            "WORLD_HUMAN_HANG_OUT_STREET",
            "WORLD_HUMAN_STAND_IMPATIENT"
        };
        /// <summary>
        /// Eight player dances, each with a low and a high intensity clip. HandleNightclubDance
        /// steps through them in this order and wraps back to the first after the last.
        /// </summary>
        List<PlayerDanceAnim> playerDanceAnims = new List<PlayerDanceAnim>()
        {
            new PlayerDanceAnim()
            {
                // Name is shown in the dance help text; the four clip fields are passed in pairs
                // to Utils.TaskPlayAnim.
                Name = "Banging Tunes",
                LowIntensityAnimDict = "anim@mp_player_intupperbanging_tunes",
                LowIntensityAnimFile = "idle_a",
                HighIntensityAnimDict = "anim@mp_player_intcelebrationmale@banging_tunes",
                HighIntensityAnimFile = "banging_tunes"
            },
            new PlayerDanceAnim()
            {
                Name = "Cats Cradle",
                LowIntensityAnimDict = "anim@mp_player_intuppercats_cradle",
                LowIntensityAnimFile = "idle_a",
                HighIntensityAnimDict = "anim@mp_player_intcelebrationmale@cats_cradle",
                HighIntensityAnimFile = "cats_cradle"
            },
            new PlayerDanceAnim()
            {
                Name = "Find The Fish",
                LowIntensityAnimDict = "anim@mp_player_intupperfind_the_fish",
                LowIntensityAnimFile = "idle_a",
                HighIntensityAnimDict = "anim@mp_player_intcelebrationmale@find_the_fish",
                HighIntensityAnimFile = "find_the_fish"
            },
            new PlayerDanceAnim()
            {
                Name = "Heart Pumping",
                LowIntensityAnimDict = "anim@mp_player_intupperheart_pumping",
                LowIntensityAnimFile = "idle_a",
                HighIntensityAnimDict = "anim@mp_player_intcelebrationmale@heart_pumping",
                HighIntensityAnimFile = "heart_pumping"
            },
            new PlayerDanceAnim()
            {
                Name = "Oh Snap",
                LowIntensityAnimDict = "anim@mp_player_intupperoh_snap",
                LowIntensityAnimFile = "idle_a",
                HighIntensityAnimDict = "anim@mp_player_intcelebrationmale@oh_snap",
                HighIntensityAnimFile = "oh_snap"
            },
            new PlayerDanceAnim()
            {
                Name = "Raise The Roof",
                LowIntensityAnimDict = "anim@mp_player_intupperraise_the_roof",
                LowIntensityAnimFile = "idle_a",
                HighIntensityAnimDict = "anim@mp_player_intcelebrationmale@raise_the_roof",
                HighIntensityAnimFile = "raise_the_roof"
            },
            new PlayerDanceAnim()
            {
                Name = "Salsa Roll",
                LowIntensityAnimDict = "anim@mp_player_intuppersalsa_roll",
                LowIntensityAnimFile = "idle_a",
                HighIntensityAnimDict = "anim@mp_player_intcelebrationmale@salsa_roll",
                HighIntensityAnimFile = "salsa_roll"
            },
            new PlayerDanceAnim()
            {
                Name = "Uncle Disco",
                LowIntensityAnimDict = "anim@mp_player_intupperuncle_disco",
                LowIntensityAnimFile = "idle_a",
                HighIntensityAnimDict = "anim@mp_player_intcelebrationmale@uncle_disco",
                HighIntensityAnimFile = "uncle_disco"
            },
        };
        #endregion

        /// <summary>
        /// Only wires the two events; all setup is deferred to Init on the first tick.
        /// </summary>
        public Main()
        {
            Tick += OnTick;
            Aborted += OnAborted;
        }

        /// <summary>
        /// rand.Next(Count) returns 0 to Count minus 1, so each of the six models can be picked,
        /// each with about a one in six chance.
        /// </summary>
        Model GetNightclubPedModel()
        {
            return nightclubPedModels[rand.Next(nightclubPedModels.Count)];
        }

        void Init()
        {
            // OnTick calls this every frame. After the first full pass sets init, it returns at
            // once.
            if (init) return;

            // Loaded first, ahead of the interior placements requested further down.
            Function.Call(Hash.LOAD_MP_DLC_MAPS);

            // Each Request call waits up to 500 ms, so later spawns usually find the model already
            // loaded.
            foreach (Model pedModel in nightclubPedModels)
            {
                pedModel.Request(500);
            }

            // Further models spawned later, given as names, a PedHash value and raw numeric
            // hashes. Requesting them here spreads the load wait into the first tick.
            List<Model> additionalModels = new List<Model>()
            {
                "ig_sol",
                PedHash.Bouncer01SMM,
                272925894,
                "u_f_y_dancerave_01",
                "s_f_y_clubbar_01",
                "s_m_y_clubbar_01",
                "ig_tonyprince",
                "ig_lazlow_2",
                PedHash.Wade,
                -781039234,
                "xm_prop_x17_avengerchair_02",
            };
            foreach (Model mod in additionalModels)
            {
                mod.Request(500);
            }

            // The two placement names and the SCR_BA_CLUB effect asset are requested once. The
            // champagne spray in the bar menu depends on that asset.
            Function.Call(Hash.REQUEST_IPL, "ba_int_placement_ba_interior_0_dlc_int_01_ba_milo_");
            Function.Call(Hash.REQUEST_IPL, "ba_int_placement_ba_interior_1_dlc_int_02_ba_milo_");
            Function.Call(Hash.REQUEST_NAMED_PTFX_ASSET, "SCR_BA_CLUB");
            // The interior id 271617 is repeated in every interior call in this script, so any
            // change must be made at every use.
            Utils.SetInteriorActive(271617);
            // These calls apply the starting choices, including style03, clubname_07 and dj02,
            // which match the defaults nightclubStyle 3, nightclubName 6 and currentDJ 2. The menu
            // callbacks use this same hash for a newly chosen name, after passing the alternatives
            // to 0x420BD37289EEE162.
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_style03");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_clubname_07");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_booze_03");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_style03_podium");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_trad_lights");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_dj02");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int01_ba_security_upgrade");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int01_ba_equipment_setup");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_lights_screen");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int01_ba_Screen");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int01_ba_bar_content");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "DJ_02_lights_01");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "DJ_02_lights_02");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "DJ_02_lights_03");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "DJ_02_lights_04");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int01_ba_lightgrid_01");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int01_ba_equipment_upgrade");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int01_ba_dry_ice");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int01_ba_deliverytruck");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int01_ba_trophy02");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int02_ba_floor01");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int02_ba_floor02");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int02_ba_floor03");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int02_ba_floor04");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int02_ba_floor05");
            Function.Call((Hash)0x55E86AF2712B36A1, 271617, "Int02_ba_storage_blocker");
            // Called with the interior id after every batch of set changes, here and at the end of
            // each management callback.
            Function.Call((Hash)0x41F37C3427C75AE0, 271617);

            // Blip.
            blip = World.CreateBlip(entryPos);
            // The blip uses a numeric sprite id. Short range keeps it from showing when the player
            // is far away.
            blip.Sprite = (BlipSprite)614;
            blip.IsShortRange = true;

            // DJ Menu.
            djMenu = new UIMenu("", "REQUEST SONG", new Point(0, -107));
            // With an empty title and a zero-size transparent banner, only the subtitle row is
            // visible. The bar and management menus repeat the same setup.
            djMenu.SetBannerType(new UIResRectangle(new Point(0, 0), new Size(0, 0), Color.FromArgb(0, 0, 0, 0)));
            djMenu.MouseEdgeEnabled = true;
            menuPool.Add(djMenu);

            directoryInfo = new DirectoryInfo("./scripts/AfterHoursSP/Audio");
            // GetFiles is called on every pass, once for the count and once for the entry, so each
            // iteration reads the directory again.
            for (int i = 0; i < directoryInfo.GetFiles("*.mp3").Length; i++)
                userMusic.Add(Path.GetFileNameWithoutExtension(directoryInfo.GetFiles("*.mp3")[i].FullName));

            // One item per song, added in userMusic order, so a selected index below the last item
            // is also that song's userMusic index. With three files, items 0 to 2 are songs and
            // index 3 is STOP.
            for (int i = 0; i < userMusic.Count ; i++)
            {
                UIMenuItem item = new UIMenuItem(userMusic[i].ToString(), "Request a song from the DJ.");
                djMenu.AddItem(item);
            }

            // Added after the songs so it is always the last index, which is what the select
            // handler tests for.
            djMenu.AddItem(new UIMenuItem("STOP", "Stop current song request."));

            // Every selection first plays a DJ idle line. Then the handler stops or plays a song,
            // returns control, clears the player's turn task and hides the menu reset to its top
            // item.
            djMenu.OnItemSelect += delegate (UIMenu sender, UIMenuItem item, int index)
            {
                Utils.PlayAmbientSpeech(nightclubDJ, "DJ_IDLE", true);
                // STOP is the last item. Example: with three songs there are four items, and index
                // 3 equals Count minus 1, which stops the request.
                if (index == djMenu.MenuItems.Count - 1)
                {
                    NightclubCustomSong.Stop();
                }
                else
                {
                    NightclubCustomSong.Play(index);
                }
                Game.Player.CanControlCharacter = true;
                Game.Player.Character.Task.ClearAll();
                djMenu.Visible = false;
                djMenu.RefreshIndex();
            };
            // Closing without a choice gives a goodbye line and returns control, undoing the turn
            // task started when the menu opened.
            djMenu.OnMenuClose += delegate (UIMenu sender)
            {
                Utils.PlayAmbientSpeech(nightclubDJ, "DJ_BYE", true);
                Game.Player.CanControlCharacter = true;
                Game.Player.Character.Task.ClearAll();
            };
            djMenu.RefreshIndex();

            // Bar Menu.
            barMenu = new UIMenu("", "BAR MENU", new Point(0, -107));
            barMenu.SetBannerType(new UIResRectangle(new Point(0, 0), new Size(0, 0), Color.FromArgb(0, 0, 0, 0)));
            barMenu.MouseEdgeEnabled = true;
            menuPool.Add(barMenu);

            // Item order matters: indices 0, 1 and 2 map to the beer, whiskey and champagne cases
            // below.
            barMenu.AddItem(new UIMenuItem("Beer", "Order a drink from the bar."));
            barMenu.AddItem(new UIMenuItem("Whiskey", "Order a drink from the bar."));
            barMenu.AddItem(new UIMenuItem("Champagne", "Order a drink from the bar."));

            // Each case plays a serve line and a hand-held prop animation, then raises
            // drunkCounter. The checks after the switch apply the drunk effects or the pass-out
            // sequence.
            barMenu.OnItemSelect += delegate (UIMenu sender, UIMenuItem item, int index)
            {
                // Control is handed back for the drink sequence and taken away again after the
                // switch, unless the player passes out. The close handler restores it when the
                // menu is dismissed.
                Game.Player.CanControlCharacter = true;
                switch (index)
                {
                    case 0:
                        // bar1 speaks if it is within 3 units; otherwise bar2 speaks, however far
                        // away it is.
                        if (bar1.Position.DistanceTo(Game.Player.Character.Position) <= 3f)
                        {
                            Utils.PlayAmbientSpeech(bar1, "SERVE_DRINK_BEER");
                        }
                        else
                        {
                            Utils.PlayAmbientSpeech(bar2, "SERVE_DRINK_BEER");
                        }
                        // The bottle sits in the right hand at a fixed offset and rotation. The
                        // two animation stages take 2000 and then 750 ms before it is released.
                        Prop beer = World.CreateProp("prop_amb_beer_bottle", Game.Player.Character.Position, false, false);
                        beer.AttachTo(Game.Player.Character, Game.Player.Character.GetBoneIndex(Bone.SKEL_R_Hand), new Vector3(0.11f, -0.01f, -0.03f), new Vector3(120f, 130f, 49f));
                        Utils.TaskPlayAnim(Game.Player.Character, "mini@sprunk", "plyr_buy_drink_pt2", 8, -1);
                        Wait(2000);
                        Utils.TaskPlayAnim(Game.Player.Character, "mini@sprunk", "plyr_buy_drink_pt3", 8, -1);
                        Wait(750);
                        beer.Detach();
                        // A negative RightVector pushes the bottle to the player's left, and the
                        // UpVector term lifts it. MarkAsNoLongerNeeded then leaves the prop for
                        // the game to clean up.
                        beer.ApplyForce(Game.Player.Character.RightVector * -5f + Game.Player.Character.UpVector * 2f);
                        beer.MarkAsNoLongerNeeded();
                        // Beer is the smallest step; four beers alone reach the drunk walk at 20.
                        drunkCounter += 5;
                        break;
                    case 1:
                        if (bar1.Position.DistanceTo(Game.Player.Character.Position) <= 3f)
                        {
                            Utils.PlayAmbientSpeech(bar1, "SERVE_DRINK_WHISKY");
                        }
                        else
                        {
                            Utils.PlayAmbientSpeech(bar2, "SERVE_DRINK_WHISKY");
                        }
                        // Same sequence and timings as the beer, with a different model. The
                        // 10-point step means two whiskeys reach 20.
                        Prop whiskey = World.CreateProp("p_whiskey_bottle_s", Game.Player.Character.Position, false, false);
                        whiskey.AttachTo(Game.Player.Character, Game.Player.Character.GetBoneIndex(Bone.SKEL_R_Hand), new Vector3(0.11f, -0.01f, -0.03f), new Vector3(120f, 130f, 49f));
                        Utils.TaskPlayAnim(Game.Player.Character, "mini@sprunk", "plyr_buy_drink_pt2", 8, -1);
                        Wait(2000);
                        Utils.TaskPlayAnim(Game.Player.Character, "mini@sprunk", "plyr_buy_drink_pt3", 8, -1);
                        Wait(750);
                        whiskey.Detach();
                        whiskey.ApplyForce(Game.Player.Character.RightVector * -5f + Game.Player.Character.UpVector * 2f);
                        whiskey.MarkAsNoLongerNeeded();
                        drunkCounter += 10;
                        break;
                    case 2:
                        if (bar1.Position.DistanceTo(Game.Player.Character.Position) <= 3f)
                        {
                            Utils.PlayAmbientSpeech(bar1, "SERVE_DRINK_CHAMP");
                        }
                        else
                        {
                            Utils.PlayAmbientSpeech(bar2, "SERVE_DRINK_CHAMP");
                        }
                        // Created from a numeric model and held 3 cm lower than the other bottles.
                        Prop champagne = World.CreateProp(1471171713, Game.Player.Character.Position, false, false);
                        champagne.AttachTo(Game.Player.Character, Game.Player.Character.GetBoneIndex(Bone.SKEL_R_Hand), new Vector3(0.11f, -0.01f, -0.06f), new Vector3(120f, 130f, 49f));
                        // Turns the player half a turn before the champagne animations, which run
                        // for 3000, 1000, 4000 and 5000 ms, about 13 seconds in all.
                        Game.Player.Character.Heading -= 180;
                        Utils.TaskPlayAnim(Game.Player.Character, "anim@amb@nightclub@mini@drinking@champagne_drinking@base@", "medium", 9, -1);
                        Wait(3000);
                        // Called with the club effect asset name that Init requested, just before
                        // the looped spray starts on the bottle.
                        Function.Call((Hash)0x6C38AF3693A69A91, "scr_ba_club");
                        // The spray is attached to the bottle's VFX bone, and its handle is kept
                        // so the loop can be stopped after the 4000 ms spray clip.
                        int handle = Function.Call<int>(Hash.START_PARTICLE_FX_LOOPED_ON_ENTITY_BONE, "scr_ba_club_champagne_spray", champagne, 0f, 0f, 0f, 0f, 0f, 0f, Function.Call<int>(Hash.GET_ENTITY_BONE_INDEX_BY_NAME, champagne, "VFX"), 1f, false, false, false, 1f, 1f, 1f, false);
                        Utils.TaskPlayAnim(Game.Player.Character, "anim@amb@nightclub@mini@drinking@champagne_drinking@base@", "cork_burst", 8, -1);
                        Wait(1000);
                        Utils.TaskPlayAnim(Game.Player.Character, "anim@amb@nightclub@mini@drinking@champagne_drinking@base@", "spray_centre_mid", 9, -1);
                        Wait(4000);
                        Function.Call(Hash.STOP_PARTICLE_FX_LOOPED, handle, 0);
                        Utils.TaskPlayAnim(Game.Player.Character, "anim@amb@nightclub@mini@drinking@champagne_drinking@base@", "outro", 8, -1);
                        Wait(5000);
                        Game.Player.Character.Task.ClearAll();
                        champagne.Detach();
                        champagne.MarkAsNoLongerNeeded();
                        // A single champagne reaches the drunk threshold of 20 on its own, and two
                        // reach the pass-out threshold of 40.
                        drunkCounter += 20;
                        break;
                }
                Game.Player.CanControlCharacter = false;
                // Both checks read the running total, so a drink that moves it from 35 to 45 gives
                // the drunk walk and then the pass-out in the same call.
                if (drunkCounter >= 20)
                {
                    Utils.SetMovementClipset(Game.Player.Character, "move_m@drunk@moderatedrunk");
                    GameplayCamera.Shake(CameraShake.Drunk, 0.5f);
                }
                // The pass-out path returns control and allows ragdoll, sends a balance message
                // and waits until the character is prone. It then fades out, resets the walk,
                // filter and shake, and moves the player to a fixed spot with a toilet exit
                // animation.
                if (drunkCounter >= 40)
                {
                    Game.Player.CanControlCharacter = true;
                    Euphoria.SendNMMessage(Game.Player.Character, Euphoria.NMMessage.bodyBalance);
                    Game.Player.CanControlRagdoll = true;
                    Function.Call(Hash.SET_TIMECYCLE_MODIFIER, "Drunk");
                    GameplayCamera.Shake(CameraShake.Drunk, 1f);
                    while (!Game.Player.Character.IsProne) Wait(0);
                    // The menu is hidden while the player lies prone, before the fade, so no
                    // further drinks can be ordered during the sequence.
                    barMenu.Visible = false;
                    barMenu.RefreshIndex();
                    Game.FadeScreenOut(500);
                    Wait(2500);
                    // Ragdoll permission and effects are undone before the teleport, so the player
                    // arrives with the default walk and no camera shake.
                    Game.Player.CanControlRagdoll = false;
                    Game.Player.Character.Task.ClearAll();
                    Utils.ResetMovementClipset(Game.Player.Character);
                    Function.Call(Hash.CLEAR_TIMECYCLE_MODIFIER);
                    GameplayCamera.StopShaking();
                    Game.Player.Character.Position = new Vector3(-1609.389f, -3015.941f, -80.006f);
                    Game.Player.Character.Heading = 87.2691f;
                    Utils.TaskPlayAnim(Game.Player.Character, "switch@trevor@on_toilet", "trev_on_toilet_exit", 8, -1);
                    Wait(2500);
                    Game.FadeScreenIn(500);
                    // Resetting to 0 means the next drink starts the count over, so the drunk walk
                    // returns only after another 20 points.
                    drunkCounter = 0;
                }
            };
            // Uses the same 3-unit rule as the select handler to choose which bartender says
            // goodbye, then returns control and clears tasks.
            barMenu.OnMenuClose += delegate (UIMenu sender)
            {
                if (bar1.Position.DistanceTo(Game.Player.Character.Position) <= 3f)
                {
                    Utils.PlayAmbientSpeech(bar1, "BYE_OWNER");
                }
                else
                {
                    Utils.PlayAmbientSpeech(bar2, "BYE_OWNER");
                }
                Game.Player.CanControlCharacter = true;
                Game.Player.Character.Task.ClearAll();
            };
            barMenu.RefreshIndex();

            // Nightclub Management Menu.
            nightclubManagementMenu = new UIMenu("", "NIGHTCLUB MANAGEMENT", new Point(0, -107));
            nightclubManagementMenu.SetBannerType(new UIResRectangle(new Point(0, 0), new Size(0, 0), Color.FromArgb(0, 0, 0, 0)));
            nightclubManagementMenu.MouseEdgeEnabled = true;
            menuPool.Add(nightclubManagementMenu);

            // Three styles; list index 0 to 2 becomes the style01 to style03 set names and
            // nightclubStyle 1 to 3.
            List<dynamic> baNightclubStyles = new List<dynamic>()
            {
                "Style 1",
                "Style 2",
                "Style 3"
            };
            // The order must match both the clubname set numbers, which are the index plus one,
            // and the nine screen names per DJ in the DJ callback.
            List<dynamic> baNightclubNames = new List<dynamic>()
            {
                "Galaxy",
                "Studio Los Santos",
                "Omega",
                "Technologie",
                "Gefangnis",
                "Maisonette Los Santos",
                "Tony's Fun House",
                "The Palace",
                "Paradise"
            };
            // Index 0 means the generic DJ. Indices 1 to 4 map to the dj0 set numbers, the station
            // mix numbers, and the model and screen cases in the DJ callback.
            List<dynamic> baNightclubDJs = new List<dynamic>()
            {
                "None",
                "Dixon",
                "Solomun",
                "Tale Of Us",
                "The Black Madonna"
            };
            // The handlers below find these items by position, 0 for style, 1 for name and 2 for
            // DJ, so any reorder must update those indices.
            nightclubManagementMenu.AddItem(new UIMenuListItem("Nightclub Style", baNightclubStyles, 0, "Change the Nightclub's design."));
            nightclubManagementMenu.AddItem(new UIMenuListItem("Nightclub Name", baNightclubNames, 0, "Change the Nightclub's name."));
            nightclubManagementMenu.AddItem(new UIMenuListItem("Nightclub DJ", baNightclubDJs, 0, "Change the Nightclub's DJ."));
            ((UIMenuListItem)nightclubManagementMenu.MenuItems[0]).OnListChanged += delegate (UIMenuListItem sender, int listItem)
            {
                // All three styles and podiums go through 0x420BD37289EEE162 before the chosen
                // pair goes through the other hash. The interior call after the switch then
                // applies the batch.
                Function.Call((Hash)0x420BD37289EEE162, 271617, "int01_ba_style01");
                Function.Call((Hash)0x420BD37289EEE162, 271617, "int01_ba_style02");
                Function.Call((Hash)0x420BD37289EEE162, 271617, "int01_ba_style03");
                Function.Call((Hash)0x420BD37289EEE162, 271617, "int01_ba_style01_podium");
                Function.Call((Hash)0x420BD37289EEE162, 271617, "int01_ba_style02_podium");
                Function.Call((Hash)0x420BD37289EEE162, 271617, "int01_ba_style03_podium");
                switch (listItem)
                {
                    case 0:
                        Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_style01");
                        Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_style01_podium");
                        nightclubStyle = 1;
                        break;
                    case 1:
                        Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_style02");
                        Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_style02_podium");
                        nightclubStyle = 2;
                        break;
                    case 2:
                        Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_style03");
                        Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_style03_podium");
                        nightclubStyle = 3;
                        break;
                }
                Function.Call((Hash)0x41F37C3427C75AE0, 271617);
            };
            ((UIMenuListItem)nightclubManagementMenu.MenuItems[1]).OnListChanged += delegate (UIMenuListItem sender, int listItem)
            {
                // i runs from 1 to 9 over clubname_01 to clubname_09. The pick is listItem plus 1,
                // so listItem 0 gives clubname_01 and 8 gives clubname_09. nightclubName keeps the
                // raw index for the DJ screens.
                for (int i = 1; i < 10; i++)
                {
                    Function.Call((Hash)0x420BD37289EEE162, 271617, "int01_ba_clubname_0" + i);
                }
                Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_clubname_0" + (listItem + 1));
                nightclubName = listItem;
                Function.Call((Hash)0x41F37C3427C75AE0, 271617);
            };
            ((UIMenuListItem)nightclubManagementMenu.MenuItems[2]).OnListChanged += delegate (UIMenuListItem sender, int listItem)
            {
                // i runs from 1 to 4 over dj01 to dj04; listItem 0 applies no DJ set at all.
                for (int i = 1; i < 5; i++)
                {
                    Function.Call((Hash)0x420BD37289EEE162, 271617, "int01_ba_dj0" + i);
                }
                if (listItem != 0)
                {
                    Function.Call((Hash)0x55E86AF2712B36A1, 271617, "int01_ba_dj0" + listItem);
                }
                // The DJ is replaced rather than changed in place. The old ped is deleted, the
                // station follows the list index, and a new ped for the choice is spawned at the
                // same booth position and heading.
                nightclubDJ.Delete();
                // With listItem 0, SetDJStation only passes false for each entry and returns
                // early; case 0 below then applies a random station.
                SetDJStation(listItem);
                currentDJ = listItem;
                int rndDJ = 0;
                switch (listItem)
                {
                    case 0:
                        nightclubDJ = World.CreatePed("ig_djgeneric_01", new Vector3(-1602.862f, -3012.739f, -78.606f), -81.6721f);
                        // rand.Next(1, 5) returns 1 to 4, so the generic DJ still plays a numbered
                        // mix, and currentDJ stores that number rather than 0.
                        rndDJ = rand.Next(1, 5);
                        SetDJStation(rndDJ);
                        currentDJ = rndDJ;
                        break;
                    case 1:
                        nightclubDJ = World.CreatePed("ig_dix", new Vector3(-1602.862f, -3012.739f, -78.606f), -81.6721f);
                        break;
                    case 2:
                        nightclubDJ = World.CreatePed("ig_sol", new Vector3(-1602.862f, -3012.739f, -78.606f), -81.6721f);
                        break;
                    case 3:
                        nightclubDJ = World.CreatePed("ig_talcc", new Vector3(-1602.862f, -3012.739f, -78.606f), -81.6721f);
                        break;
                    case 4:
                        nightclubDJ = World.CreatePed("ig_djblamadon", new Vector3(-1602.862f, -3012.739f, -78.606f), -81.6721f);
                        break;
                }
                // The new ped must exist before its model is read. Storing the model lets
                // CreateNightclubPeds rebuild the same DJ after the player leaves and returns.
                Utils.WaitUntilExist(nightclubDJ);
                nightclubDJModel = nightclubDJ.Model;
                // Same setup as in CreateNightclubPeds: props cleared, frozen, invincible, in the
                // player's relationship group, and looping the booth idle.
                Function.Call(Hash.SET_PED_PROP_INDEX, nightclubDJ, 0, 0, 0, 0);
                Function.Call(Hash.SET_PED_PROP_INDEX, nightclubDJ, 1, 0, 0, 0);
                nightclubDJ.BlockPermanentEvents = true;
                nightclubDJ.FreezePosition = true;
                nightclubDJ.IsInvincible = true;
                nightclubDJ.RelationshipGroup = Game.Player.Character.RelationshipGroup;
                Utils.TaskPlayAnim(nightclubDJ, "mini@strip_club@idles@dj@base", "base", 9, -1);
                // Each named DJ has nine screen names in club-name order, so nightclubName indexes
                // them directly. Example: listItem 2 with nightclubName 6 picks
                // PL_SOL_LED_FUNHOUSE. The generic DJ case leaves the screen unchanged.
                List<string> screenNames = new List<string>();
                switch (listItem)
                {
                    case 1:
                        screenNames = new List<string>() { "PL_DIX_LED_GALAXY", "PL_DIX_LED_LOS", "PL_DIX_LED_OMEGA", "PL_DIX_LED_TECH", "PL_DIX_LED_GEFANGNIS", "PL_DIX_LED_MAIS", "PL_DIX_LED_FUNHOUSE", "PL_DIX_LED_PALACE", "PL_DIX_LED_PARADISE" };
                        NightclubLoopHelper.ChangeScreen(screenNames[nightclubName]);
                        break;
                    case 2:
                        screenNames = new List<string>() { "PL_SOL_LED_GALAXY", "PL_SOL_LED_LOS", "PL_SOL_LED_OMEGA", "PL_SOL_LED_TECH", "PL_SOL_LED_GEFANGNIS", "PL_SOL_LED_MAIS", "PL_SOL_LED_FUNHOUSE", "PL_SOL_LED_PALACE", "PL_SOL_LED_PARADISE" };
                        NightclubLoopHelper.ChangeScreen(screenNames[nightclubName]);
                        break;
                    case 3:
                        screenNames = new List<string>() { "PL_TOU_LED_GALAXY", "PL_TOU_LED_LOS", "PL_TOU_LED_OMEGA", "PL_TOU_LED_TECH", "PL_TOU_LED_GEFANGNIS", "PL_TOU_LED_MAIS", "PL_TOU_LED_FUNHOUSE", "PL_TOU_LED_PALACE", "PL_TOU_LED_PARADISE" };
                        NightclubLoopHelper.ChangeScreen(screenNames[nightclubName]);
                        break;
                    case 4:
                        screenNames = new List<string>() { "PL_TBM_LED_GALAXY", "PL_TBM_LED_LOS", "PL_TBM_LED_OMEGA", "PL_TBM_LED_TECH", "PL_TBM_LED_GEFANGNIS", "PL_TBM_LED_MAIS", "PL_TBM_LED_FUNHOUSE", "PL_TBM_LED_PALACE", "PL_TBM_LED_PARADISE" };
                        NightclubLoopHelper.ChangeScreen(screenNames[nightclubName]);
                        break;
                }
                Function.Call((Hash)0x41F37C3427C75AE0, 271617);
            };
            // On close the list resets to its top item. The cashier says goodbye only if the
            // player is within 4 units, which leaves the office-chair entry silent.
            nightclubManagementMenu.OnMenuClose += delegate (UIMenu sender)
            {
                nightclubManagementMenu.RefreshIndex();
                if (Game.Player.Character.Position.DistanceTo(nightclubCashier.Position) <= 4f)
                {
                    Utils.PlayAmbientSpeech(nightclubCashier, "BYE_OWNER", true);
                }
                Game.Player.Character.Task.ClearAll();
            };
            nightclubManagementMenu.RefreshIndex();

            init = true;
        }

        /// <summary>
        /// Builds the outdoor queue once per approach: an armed guard, six queue peds with fixed
        /// poses and random scenarios, and three frozen props. The handles go into fields and lists
        /// so DeleteEntranceScene can remove them.
        /// </summary>
        void CreateEntranceScene()
        {
            // Run-once guard; HandleNightclubEntry also checks entranceInit before calling.
            if (entranceInit) return;

            // The guard gets full armour and a pistol with 100 rounds, then stands using the guard
            // scenario.
            entranceGuard = World.CreatePed(PedHash.Bouncer01SMM, new Vector3(4.831f, 219.2381f, 107.588f), 298.3113f);
            Utils.WaitUntilExist(entranceGuard);
            entranceGuard.Armor = 100;
            entranceGuard.Weapons.Give(WeaponHash.Pistol, 100, false, true);
            Function.Call(Hash.SET_PED_COMBAT_ABILITY, entranceGuard, 46, true);
            Utils.StartScenario(entranceGuard, "WORLD_HUMAN_GUARD_STAND", false);

            // Each queue ped is waited on until it exists before its rotation and quaternion are
            // set, so the pose lands on a live entity.
            Ped ped = World.CreatePed(GetNightclubPedModel(), new Vector3(6.214864f, 222.62929f, 108.08971f));
            Utils.WaitUntilExist(ped);
            ped.Rotation = new Vector3(-0.1106298f, 3.3350531E-09f, 159.39766f);
            ped.Quaternion = new Quaternion(-0.0001726398f, -0.00094986556f, 0.98388094f, 0.17882216f);
            Utils.StartScenario(ped, entranceScenarios[rand.Next(entranceScenarios.Count)], false);
            entrancePeds.Add(ped);

            ped = World.CreatePed(GetNightclubPedModel(), new Vector3(6.558916f, 224.16808f, 108.296005f));
            Utils.WaitUntilExist(ped);
            ped.Rotation = new Vector3(0.03350996f, -0f, 162.81595f);
            ped.Quaternion = new Quaternion(4.368828E-05f, 0.00028914766f, 0.98877716f, 0.14939764f);
            Utils.StartScenario(ped, entranceScenarios[rand.Next(entranceScenarios.Count)], false);
            entrancePeds.Add(ped);

            ped = World.CreatePed(GetNightclubPedModel(), new Vector3(6.9635916f, 225.31122f, 108.47034f));
            Utils.WaitUntilExist(ped);
            ped.Rotation = new Vector3(1.00178995E-05f, 4.0711098E-13f, 155.86974f);
            ped.Quaternion = new Quaternion(1.8273388E-08f, 8.549156E-08f, 0.97791064f, 0.20902346f);
            Utils.StartScenario(ped, entranceScenarios[rand.Next(entranceScenarios.Count)], false);
            entrancePeds.Add(ped);

            ped = World.CreatePed(GetNightclubPedModel(), new Vector3(7.301252f, 226.40552f, 108.59765f));
            Utils.WaitUntilExist(ped);
            ped.Rotation = new Vector3(-0.8760578f, 1.06721714E-07f, 144.13086f);
            ped.Quaternion = new Quaternion(-0.0023541218f, -0.0072734933f, 0.95138097f, 0.30792165f);
            Utils.StartScenario(ped, entranceScenarios[rand.Next(entranceScenarios.Count)], false);
            entrancePeds.Add(ped);

            ped = World.CreatePed(GetNightclubPedModel(), new Vector3(7.6665387f, 227.88869f, 108.77687f));
            Utils.WaitUntilExist(ped);
            ped.Rotation = new Vector3(0.34044823f, -3.2029842E-05f, 149.95226f);
            ped.Quaternion = new Quaternion(0.00077040837f, 0.0028693406f, 0.9658137f, 0.2592203f);
            Utils.StartScenario(ped, entranceScenarios[rand.Next(entranceScenarios.Count)], false);
            entrancePeds.Add(ped);

            ped = World.CreatePed(GetNightclubPedModel(), new Vector3(8.0281105f, 228.9686f, 108.904015f));
            Utils.WaitUntilExist(ped);
            ped.Rotation = new Vector3(1.0672013E-07f, -0f, 158.97127f);
            ped.Quaternion = new Quaternion(1.6994711E-10f, 9.156715E-10f, 0.9832092f, 0.182482f);
            Utils.StartScenario(ped, entranceScenarios[rand.Next(entranceScenarios.Count)], false);
            entrancePeds.Add(ped);

            // The barrier props are created at exact coordinates without offset, then oriented and
            // frozen so they stay put.
            Prop prop = Function.Call<Prop>(Hash.CREATE_OBJECT_NO_OFFSET, 272925894, 7.1499176f, 222.76845f, 107.39123f, true, true, false);
            Utils.WaitUntilExist(prop);
            prop.Rotation = new Vector3(-0.25000176f, 4.50001f, -107.74935f);
            prop.Quaternion = new Quaternion(-0.030426083f, -0.024906605f, 0.8070542f, -0.58916664f);
            prop.FreezePosition = true;
            entranceProps.Add(prop);

            prop = Function.Call<Prop>(Hash.CREATE_OBJECT_NO_OFFSET, 272925894, 7.818347f, 224.97652f, 107.55f, true, true, false);
            Utils.WaitUntilExist(prop);
            prop.Rotation = new Vector3(-0.25000197f, 4.500011f, -107.74935f);
            prop.Quaternion = new Quaternion(-0.030426085f, -0.02490661f, 0.8070542f, -0.58916664f);
            prop.FreezePosition = true;
            entranceProps.Add(prop);

            prop = Function.Call<Prop>(Hash.CREATE_OBJECT_NO_OFFSET, 272925894, 8.495363f, 227.15198f, 107.73077f, true, true, false);
            Utils.WaitUntilExist(prop);
            prop.Rotation = new Vector3(-0.25000218f, 4.5000105f, -107.74935f);
            prop.Quaternion = new Quaternion(-0.030426085f, -0.02490661f, 0.8070542f, -0.58916664f);
            prop.FreezePosition = true;
            entranceProps.Add(prop);

            // Set only after every entity is created, so a partial build is never marked complete.
            entranceInit = true;
        }

        /// <summary>
        /// Deletes the guard and every tracked entrance entity, then empties the lists so the next
        /// build starts from nothing.
        /// </summary>
        void DeleteEntranceScene()
        {
            if (!entranceInit) return;
            entranceGuard.Delete();
            foreach (Ped ped in entrancePeds)
            {
                ped.Delete();
            }
            foreach (Prop prop in entranceProps)
            {
                prop.Delete();
            }
            entrancePeds.Clear();
            entranceProps.Clear();
            entranceInit = false;
        }

        /// <summary>
        /// Called every tick. It manages the outdoor scene by distance and checks both door points;
        /// ExitNightclub's own guard stops the exit check from firing outside.
        /// </summary>
        void HandleNightclubEntry()
        {
            // Creating at 150 or less and deleting at 175 or more leaves a 25-unit band where
            // nothing changes. Example: at 160 units, a built scene stays and an unbuilt one is
            // not built.
            if (!entranceInit && Game.Player.Character.Position.DistanceTo(entryPos) <= 150f)
            {
                CreateEntranceScene();
            }
            else if (entranceInit && Game.Player.Character.Position.DistanceTo(entryPos) >= 175f)
            {
                DeleteEntranceScene();
            }
            // The blip was created at entryPos, so this tests the outdoor door.
            if (Game.Player.Character.Position.DistanceTo(blip.Position) <= 1.25f)
            {
                EnterNightclub();
            }
            if (Game.Player.Character.Position.DistanceTo(exitPos) <= 1.25f)
            {
                ExitNightclub();
            }
        }

        /// <summary>
        /// Fades out, freezes and disarms the player, teleports them inside, fades back in, then
        /// spawns the club and walks the player forward. The cashier greeting needs the peds
        /// spawned first.
        /// </summary>
        void EnterNightclub()
        {
            Game.PlaySound("DOOR_BUZZ", "MP_PLAYER_APARTMENT");
            Game.FadeScreenOut(500);
            Wait(2500);
            Game.Player.Character.FreezePosition = true;
            Game.Player.Character.CanSwitchWeapons = false;
            Game.Player.Character.Weapons.Select(WeaponHash.Unarmed);
            // The arrival point is about 1.86 units from exitPos, outside the 1.25 trigger, and
            // facing away from it, so entering does not trigger an immediate exit.
            Game.Player.Character.Position = new Vector3(-1569.354f, -3015.79f, -74.40614f);
            Game.Player.Character.Heading = 353.0472f;
            Wait(2500);
            Game.FadeScreenIn(500);
            // Runs after the fade-in. The cashier used in the greeting just below is created here.
            CreateNightclubPeds();
            Game.Player.Character.FreezePosition = false;
            Utils.PlaceOnGround(Game.Player.Character, false);
            // A 2-unit walk forward moves the player further from exitPos, which lies behind the
            // arrival point.
            Game.Player.Character.Task.GoTo(Game.Player.Character.Position + Game.Player.Character.ForwardVector * 2f);
            Utils.PlayAmbientSpeech(nightclubCashier, "GREET_OTHER_PLAYER", true);
            playerInNightclub = true;
        }

        /// <summary>
        /// Reverses EnterNightclub: while the screen is black it deletes the club, stops the song
        /// request and clears drunk effects, then places the player outside.
        /// </summary>
        void ExitNightclub()
        {
            if (!playerInNightclub) return;
            Game.FadeScreenOut(500);
            Wait(2500);
            DeleteNightclubPeds();
            NightclubCustomSong.Stop();
            Game.Player.Character.CanSwitchWeapons = true;
            GameplayCamera.StopShaking();
            Utils.ResetMovementClipset(Game.Player.Character);
            // This point is about 3 units from entryPos, beyond the 1.25 entry trigger, so leaving
            // does not re-enter.
            Game.Player.Character.Position = new Vector3(7.8486f, 219.3586f, 107.735f);
            Game.Player.Character.Heading = 253.4439f;
            Wait(2500);
            Game.FadeScreenIn(500);
            Utils.PlaceOnGround(Game.Player.Character, false);
            Game.Player.Character.Task.GoTo(Game.Player.Character.Position + Game.Player.Character.ForwardVector * 2f);
            playerInNightclub = false;
        }

        /// <summary>
        /// Every one of the eight named entries first gets index &gt; 0 as its flag, so 0 or below
        /// sets false on all of them and returns. Above 0, each gets the mix name built from the
        /// index.
        /// </summary>
        public static void SetDJStation(int index)
        {
            Function.Call((Hash)0x399D2D3B33F1B8EB, "SE_ba_dlc_int_01_Bogs", index > 0);
            Function.Call((Hash)0x399D2D3B33F1B8EB, "SE_ba_dlc_int_01_Entry_Hall", index > 0);
            Function.Call((Hash)0x399D2D3B33F1B8EB, "SE_ba_dlc_int_01_Entry_Stairs", index > 0);
            Function.Call((Hash)0x399D2D3B33F1B8EB, "SE_ba_dlc_int_01_main_area_2", index > 0);
            Function.Call((Hash)0x399D2D3B33F1B8EB, "SE_ba_dlc_int_01_garage", index > 0);
            Function.Call((Hash)0x399D2D3B33F1B8EB, "SE_ba_dlc_int_01_main_area", index > 0);
            Function.Call((Hash)0x399D2D3B33F1B8EB, "SE_ba_dlc_int_01_office", index > 0);
            Function.Call((Hash)0x399D2D3B33F1B8EB, "SE_ba_dlc_int_01_rear_L_corridor", index > 0);
            if (index <= 0) return;
            // The mix name is built from the index, so index 3 gives DLC_BATTLE_MIX3_CLUB_PRIV.
            Function.Call((Hash)0xACF57305B12AF907, "SE_ba_dlc_int_01_Bogs", "DLC_BATTLE_MIX" + index + "_CLUB_PRIV");
            Function.Call((Hash)0xACF57305B12AF907, "SE_ba_dlc_int_01_Entry_Hall", "DLC_BATTLE_MIX" + index + "_CLUB_PRIV");
            Function.Call((Hash)0xACF57305B12AF907, "SE_ba_dlc_int_01_Entry_Stairs", "DLC_BATTLE_MIX" + index + "_CLUB_PRIV");
            Function.Call((Hash)0xACF57305B12AF907, "SE_ba_dlc_int_01_main_area_2", "DLC_BATTLE_MIX" + index + "_CLUB_PRIV");
            Function.Call((Hash)0xACF57305B12AF907, "SE_ba_dlc_int_01_garage", "DLC_BATTLE_MIX" + index + "_CLUB_PRIV");
            Function.Call((Hash)0xACF57305B12AF907, "SE_ba_dlc_int_01_main_area", "DLC_BATTLE_MIX" + index + "_CLUB_PRIV");
            Function.Call((Hash)0xACF57305B12AF907, "SE_ba_dlc_int_01_office", "DLC_BATTLE_MIX" + index + "_CLUB_PRIV");
            Function.Call((Hash)0xACF57305B12AF907, "SE_ba_dlc_int_01_rear_L_corridor", "DLC_BATTLE_MIX" + index + "_CLUB_PRIV");
        }

        /// <summary>
        /// Spawns the whole interior cast once per visit: the DJ first, then staff, scene peds and
        /// props, then the three spawn lists.
        /// </summary>
        void CreateNightclubPeds()
        {
            if (nightclubPedsInit) return;

            // The DJ comes first because the crowd loop below turns every dancer to face the DJ's
            // position.
            nightclubDJ = World.CreatePed(nightclubDJModel, new Vector3(-1602.862f, -3012.739f, -78.606f), -81.6721f);
            Utils.WaitUntilExist(nightclubDJ);
            Function.Call(Hash.SET_PED_PROP_INDEX, nightclubDJ, 0, 0, 0, 0);
            Function.Call(Hash.SET_PED_PROP_INDEX, nightclubDJ, 1, 0, 0, 0);
            nightclubDJ.BlockPermanentEvents = true;
            nightclubDJ.FreezePosition = true;
            nightclubDJ.IsInvincible = true;
            nightclubDJ.RelationshipGroup = Game.Player.Character.RelationshipGroup;
            Utils.TaskPlayAnim(nightclubDJ, "mini@strip_club@idles@dj@base", "base", 9, -1);
            // Restores the stored station, so a DJ picked on an earlier visit keeps playing.
            SetDJStation(currentDJ);

            nightclubCashier = World.CreatePed("s_f_y_clubbar_01", new Vector3(-1572.273f, -3013.267f, -75.5995f), -75f);
            Utils.WaitUntilExist(nightclubCashier);
            nightclubCashier.BlockPermanentEvents = true;
            nightclubCashier.FreezePosition = true;
            nightclubCashier.IsInvincible = true;
            nightclubCashier.RelationshipGroup = Game.Player.Character.RelationshipGroup;
            Utils.TaskPlayAnim(nightclubCashier, "anim@amb@nightclub@peds@", "amb_prop_human_seat_bar_female_elbows_on_bar_idle_a", 9, -1);
            // A duration of -1 keeps the cashier looking at the player with no time limit.
            nightclubCashier.Task.LookAt(Game.Player.Character, -1);
            nightclubCashier.Voice = "BTL_CONNIE";

            washroomAttendant = World.CreatePed("s_m_y_clubbar_01", new Vector3(-1612.076f, -3009.227f, -80.222f), -119.186f);
            washroomAttendant.BlockPermanentEvents = true;
            washroomAttendant.FreezePosition = true;
            Utils.TaskPlayAnim(washroomAttendant, "amb@prop_human_seat_chair@male@generic@base", "base", 9, -1);

            podium1 = World.CreatePed("u_f_y_dancerave_01", new Vector3(-1598.483f, -3015.647f, -79.2061f));
            podium1.BlockPermanentEvents = true;
            podium1.FreezePosition = true;
            Utils.TaskPlayAnim(podium1, "mini@strip_club@private_dance@part1", "priv_dance_p1", 9, -1);

            podium2 = World.CreatePed("u_f_y_dancerave_01", new Vector3(-1596.073f, -3008.058f, -79.1861f), -166.5636f);
            podium2.BlockPermanentEvents = true;
            podium2.FreezePosition = true;
            Utils.TaskPlayAnim(podium2, "mini@strip_club@private_dance@part2", "priv_dance_p2", 9, -1);

            // bar1 and bar2 share a voice, so both can say the serve and goodbye lines the bar
            // menu uses.
            bar1 = World.CreatePed("s_f_y_clubbar_01", new Vector3(-1576.561f, -3016.594f, -80.0058f), -3.8033f);
            bar1.Voice = "BTL_CONNIE";
            bar1.BlockPermanentEvents = true;
            bar1.FreezePosition = true;
            bar1.IsInvincible = true;
            bar1.RelationshipGroup = Game.Player.Character.RelationshipGroup;
            Utils.TaskPlayAnim(bar1, "anim@amb@nightclub@mini@drinking@champagne_drinking@base@", "bartender_idle", 9, -1);

            bar2 = World.CreatePed("s_f_y_clubbar_01", new Vector3(-1585f, -3012.574f, -77.005f), 85f);
            bar2.Voice = "BTL_CONNIE";
            bar2.BlockPermanentEvents = true;
            bar2.FreezePosition = true;
            bar2.IsInvincible = true;
            bar2.RelationshipGroup = Game.Player.Character.RelationshipGroup;
            Utils.TaskPlayAnim(bar2, "anim@amb@nightclub@mini@drinking@champagne_drinking@base@", "bartender_idle", 9, -1);

            wade = World.CreatePed(PedHash.Wade, new Vector3(-1583.033f, -3009.839f, -80.5431f), 176.0542f);
            wade.BlockPermanentEvents = true;
            wade.FreezePosition = true;
            Utils.TaskPlayAnim(wade, "mini@prostitutes@sexlow_veh", "low_car_bj_loop_player", 9, -1);

            wadeGf = World.CreatePed("a_f_y_clubcust_02", new Vector3(-1583.958f, -3009.997f, -80.6241f), -172.0083f);
            wadeGf.BlockPermanentEvents = true;
            wadeGf.FreezePosition = true;
            Utils.TaskPlayAnim(wadeGf, "mini@prostitutes@sexlow_veh", "low_car_bj_loop_female", 9, -1);

            shitMan = World.CreatePed(-781039234, new Vector3(-1609.734f, -3018.778f, -80.0863f), 96.3877f);
            shitMan.BlockPermanentEvents = true;
            shitMan.FreezePosition = true;
            Utils.TaskPlayAnim(shitMan, "timetable@trevor@on_the_toilet", "trevonlav_baseloop", 9, -1);

            offChair1 = World.CreateProp("xm_prop_x17_avengerchair_02", new Vector3(-1619.696f, -3010.91f, -76.2f), new Vector3(0, 0, -134.43f), false, false);
            offChair1.FreezePosition = true;

            offChair2 = World.CreateProp("xm_prop_x17_avengerchair_02", new Vector3(-1617.321f, -3013.388f, -76.2f), new Vector3(0, 0, 53.4594f), false, false);
            offChair2.FreezePosition = true;

            tony = World.CreatePed("ig_tonyprince", new Vector3(-1619.757f, -3010.882f, -76.769f), 34.5436f);
            Function.Call(Hash.SET_PED_PROP_INDEX, tony, 1, 0, 0, 0);
            tony.BlockPermanentEvents = true;
            tony.FreezePosition = true;
            Utils.TaskPlayAnim(tony, "amb@prop_human_seat_computer@male@base", "base", 9, -1);

            laz = World.CreatePed("ig_lazlow_2", new Vector3(-1610.837f, -3014.688f, -76.20504f), 94.99975f);
            laz.SetDefaultClothes();
            laz.BlockPermanentEvents = true;
            laz.FreezePosition = true;
            Utils.TaskPlayAnim(laz, "anim@amb@nightclub@lazlow@hi_dancefloor@", "crowddance_mi_11_spankthat_laz", 9, -1);
            // The prop is attached to laz's right hand and must be deleted separately, as
            // DeleteNightclubPeds does.
            lazHorse = World.CreateProp("ba_prop_battle_hobby_horse", laz.Position, false, false);
            lazHorse.AttachTo(laz, laz.GetBoneIndex(Bone.SKEL_R_Hand), new Vector3(0.1f, -0.07f, -0.06f), new Vector3(-19.32f, 80f, 80f));

            // One crowd ped per spawn point, each waited on, made invincible and non-ragdolling,
            // grounded, turned toward the DJ and given a random dance clip.
            foreach (PosHeading posHeading in nightclubCrowdSpawns)
            {
                Ped ped = World.CreatePed(GetNightclubPedModel(), posHeading.Position, posHeading.Heading);
                Utils.WaitUntilExist(ped);
                ped.BlockPermanentEvents = true;
                ped.CanRagdoll = false;
                ped.IsInvincible = true;
                ped.RelationshipGroup = Game.Player.Character.RelationshipGroup;
                Utils.PlaceOnGround(ped, false);
                Utils.FacePosition(ped, nightclubDJ.Position);
                Utils.TaskPlayAnim(ped, "anim@amb@nightclub@dancers@crowddance_groups@hi_intensity", nightclubCrowdAnims[rand.Next(nightclubCrowdAnims.Count)], 9, -1);
                nightclubCrowdPeds.Add(ped);
            }

            // Same setup as the crowd, but each ped runs a random idle scenario instead of a
            // dance.
            foreach (PosHeading posHeading in nightclubAmbientSpawns)
            {
                Ped ped = World.CreatePed(GetNightclubPedModel(), posHeading.Position, posHeading.Heading);
                Utils.WaitUntilExist(ped);
                ped.BlockPermanentEvents = true;
                ped.CanRagdoll = false;
                ped.IsInvincible = true;
                ped.RelationshipGroup = Game.Player.Character.RelationshipGroup;
                Utils.PlaceOnGround(ped, false);
                Utils.StartScenario(ped, nightclubAmbientScenarios[rand.Next(nightclubAmbientScenarios.Count)], false);
                nightclubAmbientPeds.Add(ped);
            }

            // Guards are frozen and armed, so they hold position while running the guard scenario.
            foreach (PosHeading posHeading in nightclubGuardsSpawns)
            {
                Ped ped = World.CreatePed(PedHash.Bouncer01SMM, posHeading.Position, posHeading.Heading);
                Utils.WaitUntilExist(ped);
                ped.Weapons.Give(WeaponHash.Pistol, 100, false, true);
                ped.BlockPermanentEvents = true;
                ped.FreezePosition = true;
                ped.IsInvincible = true;
                ped.RelationshipGroup = Game.Player.Character.RelationshipGroup;
                Utils.PlaceOnGround(ped, false);
                Utils.StartScenario(ped, "WORLD_HUMAN_GUARD_STAND", false);
                nightclubGuards.Add(ped);
            }

            // Set last; HandleNightclubPeds reads the staff fields only once this is true.
            nightclubPedsInit = true;
        }

        /// <summary>
        /// Deletes every named ped and prop, then the list members, and empties the lists so a
        /// later CreateNightclubPeds does not keep deleted handles.
        /// </summary>
        void DeleteNightclubPeds()
        {
            if (!nightclubPedsInit) return;

            nightclubDJ.Delete();
            nightclubCashier.Delete();
            bar1.Delete();
            bar2.Delete();
            podium1.Delete();
            podium2.Delete();
            tony.Delete();
            laz.Delete();
            lazHorse.Delete();
            washroomAttendant.Delete();
            offChair1.Delete();
            offChair2.Delete();
            wade.Delete();
            wadeGf.Delete();
            shitMan.Delete();

            foreach (Ped ped in nightclubCrowdPeds)
            {
                ped.Delete();
            }
            foreach (Ped ped in nightclubAmbientPeds)
            {
                ped.Delete();
            }
            foreach (Ped ped in nightclubGuards)
            {
                ped.Delete();
            }
            nightclubCrowdPeds.Clear();
            nightclubAmbientPeds.Clear();
            nightclubGuards.Clear();

            nightclubPedsInit = false;
        }

        /// <summary>
        /// Every frame inside the club it offers context prompts near the DJ, cashier, office
        /// chair, washroom attendant and both bartenders, and plays distance-driven lines for laz
        /// and tony.
        /// </summary>
        void HandleNightclubPeds()
        {
            if (!nightclubPedsInit) return;

            // The DJ is the one staff member tested for null and existence, because the DJ
            // callback deletes and recreates it.
            if (nightclubDJ != null && nightclubDJ.Exists())
            {
                // No prompt while the menu is open, so pressing context again does not reopen or
                // greet.
                if (!djMenu.Visible)
                {
                    if (Game.Player.Character.Position.DistanceTo(nightclubDJ.Position) <= 2.25f)
                    {
                        Utils.DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to request a song.");
                        if (Game.IsControlJustPressed(0, GTA.Control.Context))
                        {
                            Utils.PlayAmbientSpeech(nightclubDJ, "DJ_GREET", true);
                            // The turn task set here is cleared by the menu's select or close
                            // handler.
                            Game.Player.Character.Task.TurnTo(nightclubDJ);
                            djMenu.Visible = true;
                        }
                    }
                }
            }

            if (Game.Player.Character.Position.DistanceTo(nightclubCashier.Position) <= 2.25f)
            {
                if (!nightclubManagementMenu.Visible)
                {
                    Utils.DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to manage the Nightclub.");
                    if (Game.IsControlJustPressed(0, GTA.Control.Context))
                    {
                        Utils.PlayAmbientSpeech(nightclubCashier, "GREET_OWNER", true);
                        Game.Player.Character.Task.TurnTo(nightclubCashier);
                        nightclubManagementMenu.Visible = true;
                    }
                }
            }

            // Example: a shout at game time 60000 sets the next allowed time to between 65000 and
            // 74999, because rand.Next excludes its upper bound.
            if (Game.GameTime >= lazSpeechTimer && Game.Player.Character.Position.DistanceTo(laz.Position) <= 10f)
            {
                Utils.PlayAmbientSpeech(laz, "SHOUTOUT");
                lazSpeechTimer = Game.GameTime + rand.Next(5000, 15000);
            }

            // Greets once per approach; see tonyGreet for the 5 and 15 unit bounds.
            if (!tonyGreet)
            {
                if (Game.Player.Character.Position.DistanceTo(tony.Position) <= 5f)
                {
                    Utils.PlayAmbientSpeech(tony, "GREET_OWNER");
                    tonyGreet = true;
                }
            }
            else
            {
                if (Game.Player.Character.Position.DistanceTo(tony.Position) >= 15f)
                {
                    tonyGreet = false;
                }
            }

            // Seats the player at the office chair, freezes them and opens the same management
            // menu. The loop below holds the script frame by frame until the menu is hidden, then
            // unfreezes and stands the player beside the chair.
            if (Game.Player.Character.Position.DistanceTo(offChair2.Position) <= 2.25f)
            {
                if (!nightclubManagementMenu.Visible)
                {
                    Utils.DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to manage the Nightclub.");
                    if (Game.IsControlJustPressed(0, GTA.Control.Context))
                    {
                        Game.Player.CanControlCharacter = true;
                        nightclubManagementMenu.Visible = true;
                        Game.Player.Character.FreezePosition = true;
                        Game.Player.Character.Position = new Vector3(-1617.351f, -3013.405f, -76.7201f);
                        Game.Player.Character.Heading = -123.4374f;
                        Utils.TaskPlayAnim(Game.Player.Character, "amb@prop_human_seat_computer@male@base", "base", 9, -1);
                        while (nightclubManagementMenu.Visible) Wait(0);
                        Game.Player.Character.FreezePosition = false;
                        Game.Player.Character.Task.ClearAll();
                        Game.Player.Character.Position = new Vector3(-1618.147f, -3012.713f, -76.205f);
                    }
                }
            }

            // Each press takes one dollar and plays a thank-you line, with no limit on repeats.
            if (Game.Player.Character.Position.DistanceTo(washroomAttendant.Position) <= 1.75f)
            {
                Utils.DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to tip the attendant $1.");
                if (Game.IsControlJustPressed(0, GTA.Control.Context))
                {
                    Game.Player.Money -= 1;
                    Utils.PlayAmbientSpeech(washroomAttendant, "GENERIC_THANKS");
                }
            }

            // Either bartender opens the same menu. The select and close handlers decide which one
            // speaks with their own 3-unit check on bar1.
            if (Game.Player.Character.Position.DistanceTo(bar1.Position) <= 2.25f)
            {
                if (!barMenu.Visible)
                {
                    Utils.DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to order a drink.");
                    if (Game.IsControlJustPressed(0, GTA.Control.Context))
                    {
                        // Control is taken away while the bar menu is open. The select and close
                        // handlers give it back.
                        Game.Player.CanControlCharacter = false;
                        Game.Player.Character.Task.TurnTo(bar1);
                        Utils.PlayAmbientSpeech(bar1, "GREET_OWNER");
                        barMenu.Visible = true;
                    }
                }
            }
            if (Game.Player.Character.Position.DistanceTo(bar2.Position) <= 2.25f)
            {
                if (!barMenu.Visible)
                {
                    Utils.DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to order a drink.");
                    if (Game.IsControlJustPressed(0, GTA.Control.Context))
                    {
                        Game.Player.CanControlCharacter = false;
                        Game.Player.Character.Task.TurnTo(bar2);
                        Utils.PlayAmbientSpeech(bar2, "GREET_OWNER");
                        barMenu.Visible = true;
                    }
                }
            }
        }

        /// <summary>
        /// Inside a 6-unit radius of the dance floor centre it applies the grooving walk and offers
        /// a dance. A dance runs in a blocking loop until FrontendCancel, and leaving the radius
        /// restores the normal walk.
        /// </summary>
        void HandleNightclubDance()
        {
            if (!playerInNightclub) return;

            if (Game.Player.Character.Position.DistanceTo(new Vector3(-1595.837f, -3012.552f, -79.006f)) <= 6f)
            {
                if (!grooving)
                {
                    Utils.SetMovementClipset(Game.Player.Character, "anim@move_m@grooving@");
                    grooving = true;
                }

                Utils.DisplayHelpTextThisFrame("Press ~INPUT_CONTEXT~ to dance.");
                if (Game.IsControlJustPressed(0, GTA.Control.Context))
                {
                    // Each dance session starts at the first entry in low intensity.
                    int index = 0;
                    bool isHighIntensity = false;
                    Utils.TaskPlayAnim(Game.Player.Character, playerDanceAnims[index].LowIntensityAnimDict, playerDanceAnims[index].LowIntensityAnimFile, 9, -1);
                    // Wait(0) at the end yields one frame per pass. The loop keeps this script
                    // here, so no other tick work runs until the player cancels.
                    while (!Game.IsControlJustPressed(0, GTA.Control.FrontendCancel))
                    {
                        if (Game.IsControlJustPressed(0, GTA.Control.Jump))
                        {
                            // Jump toggles intensity for the current dance and replays the
                            // matching clip.
                            isHighIntensity = !isHighIntensity;
                            Utils.TaskPlayAnim
                            (
                                Game.Player.Character,
                                isHighIntensity ? playerDanceAnims[index].HighIntensityAnimDict : playerDanceAnims[index].LowIntensityAnimDict,
                                isHighIntensity ? playerDanceAnims[index].HighIntensityAnimFile : playerDanceAnims[index].LowIntensityAnimFile,
                                9, -1
                            );
                        }
                        if (Game.IsControlJustPressed(0, GTA.Control.Attack))
                        {
                            // Attack moves to the next dance and drops back to low intensity.
                            // Example: at index 7 of 8 it steps to 8, which is above Count minus
                            // 1, so it wraps to 0.
                            index++;
                            if (index > playerDanceAnims.Count - 1) index = 0;
                            isHighIntensity = false;
                            Utils.TaskPlayAnim
                            (
                                Game.Player.Character,
                                isHighIntensity ? playerDanceAnims[index].HighIntensityAnimDict : playerDanceAnims[index].LowIntensityAnimDict,
                                isHighIntensity ? playerDanceAnims[index].HighIntensityAnimFile : playerDanceAnims[index].LowIntensityAnimFile,
                                9, -1
                            );
                        }
                        // Cover turns the player 2 degrees one way and context 2 degrees the other
                        // for each frame the button is held.
                        if (Game.IsControlPressed(0, GTA.Control.Cover))
                        {
                            Game.Player.Character.Heading += 2f;
                        }
                        if (Game.IsControlPressed(0, GTA.Control.Context))
                        {
                            Game.Player.Character.Heading -= 2f;
                        }
                        Utils.DisplayHelpTextThisFrame("~INPUT_ATTACK~ Switch dance: " + playerDanceAnims[index].Name +
                                                        "~n~~INPUT_JUMP~ Change intensity~n~~INPUT_COVER~ / ~INPUT_CONTEXT~ Rotate~n~~INPUT_FRONTEND_CANCEL~ Stop dancing");
                        Wait(0);
                    }
                    // Clears the dance clip once the player cancels.
                    Game.Player.Character.Task.ClearAll();
                }
            }
            else
            {
                // Resets the walk only if grooving was set, so walking about outside the radius
                // does not reset it every frame.
                if (grooving)
                {
                    Utils.ResetMovementClipset(Game.Player.Character);
                    grooving = false;
                }
            }
        }

        /// <summary>
        /// On unload the blip is removed and both scenes are deleted. Their own guards make the
        /// delete calls do nothing for a scene that was never built.
        /// </summary>
        void OnAborted(object sender, EventArgs e)
        {
            blip.Remove();
            DeleteEntranceScene();
            DeleteNightclubPeds();
        }

        /// <summary>
        /// Init must run first because the handlers after it read the blip and menus it creates.
        /// </summary>
        void OnTick(object sender, EventArgs e)
        {
            Init();
            HandleNightclubEntry();
            HandleNightclubDance();
            HandleNightclubPeds();
        }

        /// <summary>
        /// One dance with the display name and the dictionary and clip for each intensity, read by
        /// HandleNightclubDance.
        /// </summary>
        struct PlayerDanceAnim
        {
            public string Name;
            public string LowIntensityAnimDict;
            public string LowIntensityAnimFile;
            public string HighIntensityAnimDict;
            public string HighIntensityAnimFile;
        }

        /// <summary>
        /// Spawn point for a ped: a world position and a heading in degrees passed to
        /// World.CreatePed.
        /// </summary>
        struct PosHeading
        {
            public Vector3 Position;
            public float Heading;
        }
    }
}

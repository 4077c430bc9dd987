// Stand-in for ScriptHookVDotNet's v2 API (GTA.World, entities, blips, models and tasks): not the real one.
// Entities live in a plain list, keep what scripts set on them and can be listed; creating, deleting and
// the other changes a player would see are written to the runner's log.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GTA.Math;

namespace GTA
{
    public enum PedHash
    {
        Bouncer01SMM = -1613485779,
        Wade = -1835459726
    }

    public enum WeaponHash
    {
        Unarmed,
        Pistol
    }

    public enum Bone
    {
        SKEL_R_Hand = 57005
    }

    public enum BlipSprite
    {
        Standard = 1
    }

    public enum MarkerType
    {
        VerticalCylinder = 1
    }

    public struct Model
    {
        private readonly string name;

        public Model(int hash)
            : this(hash, hash.ToString())
        {
        }

        private Model(int hash, string name)
        {
            Hash = hash;
            this.name = name;
        }

        public int Hash { get; }

        public static implicit operator Model(string name) => new Model(Joaat(name), name);

        public static implicit operator Model(int hash) => new Model(hash);

        public static implicit operator Model(PedHash hash) => new Model((int)hash, hash.ToString());

        /// <summary>
        /// The request succeeds at once for any model; ScriptHookVDotNet loads it asynchronously
        /// and can answer false on an unknown model or a timeout.
        /// </summary>
        public bool Request(int timeout) => true;

        public override string ToString() => name;

        // The game's name hash (Jenkins one-at-a-time over the lower-case name).
        private static int Joaat(string text)
        {
            uint hash = 0;
            foreach (char c in text.ToLowerInvariant())
            {
                hash += c;
                hash += hash << 10;
                hash ^= hash >> 6;
            }
            hash += hash << 3;
            hash ^= hash >> 11;
            hash += hash << 15;
            return unchecked((int)hash);
        }
    }

    public static class World
    {
        private static readonly List<Entity> entities = new List<Entity>();
        private static readonly List<Blip> blips = new List<Blip>();

        internal static void Reset()
        {
            entities.Clear();
            blips.Clear();
        }

        public static Ped CreatePed(Model model, Vector3 position, float heading = 0f) => Add(new Ped(model, position, heading));

        /// <summary>
        /// The dynamic and placeOnGround flags are ignored, so the prop keeps the exact position
        /// given; ScriptHookVDotNet drops it onto the ground when placeOnGround is true.
        /// </summary>
        public static Prop CreateProp(Model model, Vector3 position, bool dynamic, bool placeOnGround) => Add(new Prop(model, position));

        public static Prop CreateProp(Model model, Vector3 position, Vector3 rotation, bool dynamic, bool placeOnGround)
        {
            Prop prop = CreateProp(model, position, dynamic, placeOnGround);
            prop.Rotation = rotation;
            return prop;
        }

        public static Blip CreateBlip(Vector3 position)
        {
            Blip blip = new Blip(position);
            blips.Add(blip);
            ScriptRunner.Write("create blip at " + position);
            return blip;
        }

        public static Ped[] GetAllPeds() => entities.OfType<Ped>().Where(e => e.Exists()).ToArray();

        public static Prop[] GetAllProps() => entities.OfType<Prop>().Where(e => e.Exists()).ToArray();

        public static Blip[] GetActiveBlips() => blips.Where(b => b.Exists()).ToArray();

        public static void DrawMarker(MarkerType type, Vector3 pos, Vector3 dir, Vector3 rot, Vector3 scale, Color color) =>
            ScriptRunner.Write("marker " + type + " " + color.Name + " at " + pos);

        public static void DrawSpotLight(Vector3 pos, Vector3 dir, Color color, float distance, float brightness, float roundness, float radius, float fadeout) =>
            ScriptRunner.Write("spotlight " + color.Name + " at " + pos + " brightness " + brightness);

        private static T Add<T>(T entity) where T : Entity
        {
            entities.Add(entity);
            ScriptRunner.Write("create " + entity + " at " + entity.Position + " heading " + entity.Heading);
            return entity;
        }
    }

    public abstract class Entity
    {
        private static int lastHandle;
        private Vector3 position;
        private float heading;
        private bool exists = true;

        protected Entity(Model model, Vector3 position, float heading)
        {
            Handle = ++lastHandle;
            Model = model;
            this.position = position;
            Heading = heading;
        }

        public int Handle { get; }
        public Model Model { get; }
        /// <summary>
        /// Rotation and Quaternion are stored apart from each other and from Heading; in
        /// ScriptHookVDotNet they describe one orientation, so setting one changes the others.
        /// </summary>
        public Vector3 Rotation { get; set; }
        public Quaternion Quaternion { get; set; }
        public bool FreezePosition { get; set; }
        public bool IsInvincible { get; set; }
        public Entity AttachedTo { get; private set; }

        public Vector3 Position
        {
            get => position;
            set
            {
                position = value;
                if (this == Game.Player?.Character) ScriptRunner.Write("player moved to " + value);
            }
        }

        // GTA's heading: 0 faces +Y, 90 faces -X; kept within [0, 360).
        public float Heading
        {
            get => heading;
            set => heading = (value % 360f + 360f) % 360f;
        }

        public Vector3 ForwardVector => new Vector3(-Sin(heading), Cos(heading), 0f);
        public Vector3 RightVector => new Vector3(Cos(heading), Sin(heading), 0f);
        public Vector3 UpVector => new Vector3(0f, 0f, 1f);

        internal void Place(Vector3 position) => this.position = position;

        public bool Exists() => exists;

        public void Delete()
        {
            exists = false;
            ScriptRunner.Write("delete " + this + " at " + position);
        }

        /// <summary>
        /// The body is empty, so the entity stays in the list and keeps existing; the game would be
        /// free to remove it.
        /// </summary>
        public void MarkAsNoLongerNeeded()
        {
        }

        /// <summary>
        /// The offset and rotation are ignored and the entity does not move; in the game it follows
        /// the bone at that offset.
        /// </summary>
        public void AttachTo(Entity entity, int boneIndex, Vector3 offset, Vector3 rotation)
        {
            AttachedTo = entity;
            ScriptRunner.Write("attach " + this + " to " + entity + " bone " + boneIndex);
        }

        public void Detach()
        {
            AttachedTo = null;
            ScriptRunner.Write("detach " + this);
        }

        /// <summary>
        /// The force is only logged and nothing moves; the game pushes the entity.
        /// </summary>
        public void ApplyForce(Vector3 direction) => ScriptRunner.Write("force on " + this + " " + direction);

        public override string ToString() => GetType().Name + "#" + Handle + " " + Model;

        private static float Sin(float degrees) => (float)System.Math.Sin(degrees * System.Math.PI / 180.0);

        private static float Cos(float degrees) => (float)System.Math.Cos(degrees * System.Math.PI / 180.0);
    }

    public sealed class Ped : Entity
    {
        internal Ped(Model model, Vector3 position, float heading)
            : base(model, position, heading)
        {
            Task = new Tasks(this);
            Weapons = new WeaponCollection(this);
        }

        public Tasks Task { get; }
        public WeaponCollection Weapons { get; }
        public bool BlockPermanentEvents { get; set; }
        public bool CanRagdoll { get; set; } = true;
        public bool CanSwitchWeapons { get; set; } = true;
        public int Armor { get; set; }
        public int RelationshipGroup { get; set; }
        public string Voice { get; set; }
        public bool IsProne { get; internal set; }

        /// <summary>
        /// The bone ID is returned as the index; the game looks the index up with a native, and it
        /// differs from the ID.
        /// </summary>
        public int GetBoneIndex(Bone bone) => (int)bone;

        public void SetDefaultClothes() => ScriptRunner.Write("default clothes on " + this);
    }

    public sealed class Prop : Entity
    {
        internal Prop(Model model, Vector3 position)
            : base(model, position, 0f)
        {
        }
    }

    public sealed class Tasks
    {
        private readonly Ped ped;

        internal Tasks(Ped ped)
        {
            this.ped = ped;
        }

        public void GoTo(Vector3 position) => ScriptRunner.Write("task " + ped + " go to " + position);

        public void TurnTo(Entity target) => ScriptRunner.Write("task " + ped + " turn to " + target);

        public void LookAt(Entity target, int duration) => ScriptRunner.Write("task " + ped + " look at " + target);

        public void ClearAll()
        {
            ped.IsProne = false;
            ScriptRunner.Write("task " + ped + " clear all");
        }
    }

    public sealed class WeaponCollection
    {
        private readonly Ped owner;

        internal WeaponCollection(Ped owner)
        {
            this.owner = owner;
        }

        public List<WeaponHash> Given { get; } = new List<WeaponHash>();
        public WeaponHash Current { get; private set; }

        /// <summary>
        /// The ammo and isAmmoLoaded arguments are ignored; the game gives the ped that much ammo.
        /// </summary>
        public void Give(WeaponHash weapon, int ammo, bool equipNow, bool isAmmoLoaded)
        {
            Given.Add(weapon);
            if (equipNow) Current = weapon;
            ScriptRunner.Write("give " + owner + " " + weapon);
        }

        public void Select(WeaponHash weapon)
        {
            Current = weapon;
            ScriptRunner.Write("select " + owner + " " + weapon);
        }
    }

    public sealed class Blip
    {
        private bool exists = true;

        internal Blip(Vector3 position)
        {
            Position = position;
        }

        public Vector3 Position { get; }
        public BlipSprite Sprite { get; set; }
        public bool IsShortRange { get; set; }

        public bool Exists() => exists;

        public void Remove()
        {
            exists = false;
            ScriptRunner.Write("remove blip at " + Position);
        }
    }
}

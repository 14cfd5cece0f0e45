// Stand-in for the engine's LayerMask: written from the game's calls. Layer names come from a table:
// the built-in ones, then the game's 17 layer names at 8..24; the host can change it with
// EngineHost.SetLayer.
namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] defaults =
        {
            "Barricade", "Box", "Characters", "Debris", "DestroyedVehicle", "DialogButton", "Ground", "Handles",
            "HUD", "HUD_Handle", "Items", "MenuButton", "Projectiles", "SlingshotArea", "SubProjectile", "Vehicle", "Wall",
        };
        static readonly string[] names = new string[32];

        static LayerMask() { ResetNames(); }

        int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int intVal) { return new LayerMask { m_Mask = intVal }; }

        // The layer index of that name, or -1.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < names.Length; i++)
                if (names[i] == layerName) return i;
            return -1;
        }

        internal static void SetName(string name, int index)
        {
            for (int i = 0; i < names.Length; i++)
                if (names[i] == name) names[i] = null;
            names[index] = name;
        }

        internal static void ResetNames()
        {
            for (int i = 0; i < names.Length; i++) names[i] = null;
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            for (int i = 0; i < defaults.Length; i++) names[8 + i] = defaults[i];
        }
    }
}

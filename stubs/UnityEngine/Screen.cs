// Stand-in for the engine's Screen: written from the game's calls. 1280x720 at 160 dpi unless the host
// sets another size with EngineHost.SetScreen.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }

        public int height { get; set; }

        public int refreshRate { get; set; }
    }

    public static class Screen
    {
        internal static int w = 1280, h = 720;
        internal static float d = 160f;

        public static int width { get { return w; } }

        public static int height { get { return h; } }

        public static float dpi { get { return d; } }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = w, height = h, refreshRate = 60 }; }
        }

        internal static void Reset()
        {
            w = 1280;
            h = 720;
            d = 160f;
        }
    }
}

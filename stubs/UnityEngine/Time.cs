// Stand-in for the engine's Time: written from the game's calls. The host drives it (EngineHost
// runs frames of a given real-time step), so nothing reads the wall clock and runs are reproducible.
namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static double realD;
        internal static float dt;
        internal static float smooth;
        internal static bool inFixed;
        internal static float fixedDelta = 0.02f;

        // Scaled game time at the start of this frame.
        public static float time { get { return (float)timeD; } }

        // Scaled step of this frame (the fixed step inside FixedUpdate).
        public static float deltaTime { get { return inFixed ? fixedDelta : dt; } }

        public static float smoothDeltaTime { get { return smooth; } }

        public static float timeScale { get; set; } = 1f;

        // Unscaled: the sum of the host's frame steps.
        public static float realtimeSinceStartup { get { return (float)realD; } }

        public static int frameCount { get; internal set; }

        // When above 0, game time advances 1/captureFramerate per frame whatever the real step.
        public static int captureFramerate { get; set; }

        internal static void BeginFrame(float realStep)
        {
            frameCount++;
            realD += realStep;
            float step = captureFramerate > 0 ? 1f / captureFramerate : realStep;
            dt = step * timeScale;
            timeD += dt;
            smooth = frameCount == 1 ? dt : smooth + (dt - smooth) * 0.2f;
        }

        internal static void Reset()
        {
            timeD = realD = 0;
            dt = smooth = 0f;
            inFixed = false;
            fixedDelta = 0.02f;
            timeScale = 1f;
            frameCount = 0;
            captureFramerate = 0;
        }
    }
}

// Stand-in for the engine's Debug: written from the game's calls. Messages go to the console with
// their level in front; lines are not drawn.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("Log: " + (message ?? "Null")); }

        public static void LogWarning(object message) { Console.WriteLine("Warning: " + (message ?? "Null")); }

        public static void LogError(object message) { Console.WriteLine("Error: " + (message ?? "Null")); }

        public static void DrawLine(Vector3 start, Vector3 end) { }
    }
}

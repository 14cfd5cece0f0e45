// Stand-in for the engine's Application and SystemInfo: written from the game's calls. The platform
// is always the editor; paths point at folders under the temp directory unless the host sets them;
// level loads happen at the start of the next frame (see EngineHost).
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        WindowsEditor,
        Android,
    }

    public static class Application
    {
        static string m_dataPath, m_persistentDataPath;

        public static RuntimePlatform platform { get { return RuntimePlatform.WindowsEditor; } }

        public static string dataPath
        {
            get { return m_dataPath ?? (m_dataPath = TempFolder("data")); }
            internal set { m_dataPath = value; }
        }

        public static string persistentDataPath
        {
            get { return m_persistentDataPath ?? (m_persistentDataPath = TempFolder("persistent")); }
            internal set { m_persistentDataPath = value; }
        }

        public static string loadedLevelName { get; internal set; } = "";

        internal static int loadedLevel { get; set; } = -1;

        public static int targetFrameRate { get; set; } = -1;

        public static void LoadLevel(string name) { EngineHost.QueueLoad(name, false); }

        public static void LoadLevelAdditive(string name) { EngineHost.QueueLoad(name, true); }

        public static AsyncOperation LoadLevelAsync(string levelName) { return EngineHost.QueueLoad(levelName, false); }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        // Nothing to close on the desktop: the objects get OnApplicationQuit, as when the app ends.
        public static void Quit() { EngineHost.ApplicationQuit(); }

        public static void CaptureScreenshot(string filename, int superSize) { }

        static string TempFolder(string kind)
        {
            string path = Path.Combine(Path.GetTempPath(), "engine-" + kind + "-" + System.Environment.ProcessId);
            Directory.CreateDirectory(path);
            return path;
        }

        internal static void Reset()
        {
            m_dataPath = m_persistentDataPath = null;
            loadedLevelName = "";
            loadedLevel = -1;
            targetFrameRate = -1;
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier { get { return "0f3a9c2e5b7d4e1f8a6c0d2b4e6f8a1c"; } }
    }
}

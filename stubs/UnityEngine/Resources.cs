// Stand-in for the engine's Resources: written from the game's calls. Load returns what the host
// registered under that path (EngineHost.RegisterResource), else a TextAsset of the text file at the
// path in the Resources folder beside the running program (Resources/<path>.txt, as the engine loads
// a project's Resources text files), else null like a missing asset.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path)
        {
            Object o;
            if (assets.TryGetValue(path, out o) && o)
                return o;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object o = Load(path);
            return o != null && systemTypeInstance.IsInstanceOfType(o) ? o : null;
        }

        // The registered assets at path or under the folder path, of that type, in registration order.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            string folder = path.TrimEnd('/') + "/";
            foreach (KeyValuePair<string, Object> e in assets)
                if ((e.Key == path || e.Key.StartsWith(folder)) && e.Value && systemTypeInstance.IsInstanceOfType(e.Value))
                    found.Add(e.Value);
            Array arr = Array.CreateInstance(systemTypeInstance, found.Count);
            for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
            return (Object[])arr;
        }

        public static void UnloadAsset(Object assetToUnload) { }
    }
}

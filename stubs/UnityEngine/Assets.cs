// Stand-in for the engine's text assets, asset bundles and web downloads: written from the game's calls.
// No download reaches a server: a WWW is done at once, with an error and no asset bundle.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset() { text = ""; }
        public TextAsset(string text) { this.text = text; }
        public string text { get; private set; }
    }

    public class AssetBundle : Object
    {
        public Object Load(string name) { return null; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class WWW
    {
        public WWW(string url) { this.url = url; }
        public string url { get; private set; }
        public bool isDone { get { return true; } }
        public string error { get { return "no network in this build"; } }
        public AssetBundle assetBundle { get { return null; } }
    }
}

// Stand-in for the third-party analytics SDKs (Umeng.GA, Umeng.Analytics, namespace UMGameAnalytics,
// FlurryAgent): written from the game's calls. Nothing is sent anywhere: every call is accepted and ignored.
using System.Collections.Generic;

namespace Umeng
{
    public static class GA
    {
        public enum PaySource
        {
            电信
        }

        public static void StartLevel(string level) { }
        public static void FinishLevel(string level) { }
        public static void FailLevel(string level) { }
        public static void Buy(string item, int amount, double price) { }
        public static void Pay(double cash, PaySource source, double coin) { }
        public static void Pay(double cash, PaySource source, string item, int amount, double price) { }
    }

    public static class Analytics
    {
        public static string AppKey { get { return string.Empty; } }
        public static string ChannelId { get { return string.Empty; } }

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId) { }
        public static void Event(string eventId) { }
        public static void Event(string eventId, Dictionary<string, string> attributes) { }
        public static void onResume(string appKey, string channelId) { }
        public static void onPause() { }
        public static void onKillProcess() { }
    }
}

namespace UMGameAnalytics
{
    // The game imports this namespace and uses nothing from it; a type must exist for the import to
    // resolve across assemblies.
    internal static class NamespaceAnchor { }
}

public class FlurryAgent
{
    static readonly FlurryAgent s_Instance = new FlurryAgent();

    public static FlurryAgent Instance { get { return s_Instance; } }

    public void StartSession(string apiKey) { }
    public void EndSession() { }
}

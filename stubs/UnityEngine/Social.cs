// Stand-in for the engine's social platform (leaderboards, users): written from the game's calls. It
// answers as a platform with nobody signed in: every request calls back with failure or no data.
// Only a test may set Social.SignedInForTests: then the local user is signed in. The achievement
// progress the game reports is kept in Social.reportedProgress, for tests to check what arrived.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

// In the global namespace, not UnityEngine.SocialPlatforms: a file that imports both System and that
// namespace (Leaderboard.cs) writes `new Range(from, count)`, which would then be ambiguous with
// System.Range. A global type wins over imported ones, so the call binds here.
public struct Range
{
    public int from;
    public int count;
    public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
}

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope { Global, FriendsOnly }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        IUserProfile[] friends { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        string userID { get; }
        long value { get; }
        string formattedValue { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        UserScope userScope { get; set; }
        global::Range range { get; set; }
        IScore localUserScore { get; }
        uint maxRange { get; }
        IScore[] scores { get; }
        void LoadScores(Action<bool> callback);
    }

    class OfflineLocalUser : ILocalUser
    {
        public string userName { get { return ""; } }
        public string id { get { return ""; } }
        public bool isFriend { get { return false; } }
        public bool authenticated { get { return Social.SignedInForTests; } }
        public IUserProfile[] friends { get { return new IUserProfile[0]; } }
        public void Authenticate(Action<bool> callback) { if (callback != null) callback(authenticated); }
    }

    class OfflineScore : IScore
    {
        public string userID { get { return ""; } }
        public long value { get { return 0; } }
        public string formattedValue { get { return "0"; } }
        public int rank { get { return 0; } }
    }

    class OfflineLeaderboard : ILeaderboard
    {
        public string id { get; set; } = "";
        public UserScope userScope { get; set; }
        public global::Range range { get; set; } = new global::Range(1, 10);
        public IScore localUserScore { get; } = new OfflineScore();
        public uint maxRange { get { return 0; } }
        public IScore[] scores { get { return new IScore[0]; } }
        public void LoadScores(Action<bool> callback) { if (callback != null) callback(false); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly ILocalUser s_LocalUser = new OfflineLocalUser();

        // Tests only: while true, the local user is signed in. Nothing in the game or the stand-ins sets it.
        public static bool SignedInForTests;
        // The last progress reported for each achievement.
        public static readonly Dictionary<string, double> reportedProgress = new Dictionary<string, double>();

        public static ILocalUser localUser { get { return s_LocalUser; } }
        public static ILeaderboard CreateLeaderboard() { return new OfflineLeaderboard(); }
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { if (callback != null) callback(new IUserProfile[0]); }
        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            reportedProgress[achievementID] = progress;
            if (callback != null) callback(SignedInForTests);
        }
        public static void ShowLeaderboardUI() { }
        public static void ShowAchievementsUI() { }
    }
}

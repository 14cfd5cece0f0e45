/*
 * Wraps Unity's Social API around a single endless-assault leaderboard held in static fields, so
 * every caller shares one loaded page of scores and one set of loaded user profiles.
 * InitEaLeaderboard must create that leaderboard first; until then the update methods do nothing
 * and the getters return empty defaults. UpdateEaLeaderboard loads a page of scores
 * asynchronously. Its callback narrows the usable rank range, syncs the player's best score with
 * the profile and marks the caller's ScoreDataOp successful. UpdateEaUserIDs then loads profiles
 * for the ranks shown, and Id2UserName and Id2UserProfile resolve names from them.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;


public class Leaderboard
{
	public static string[] ID = new string[]{
		"YOUR_LEADERBOARD_ID_ENDLESS_ASSAULT",	//	endless-assault
		"YOUR_LEADERBOARD_ID_PATH16",	//	path16
		"YOUR_LEADERBOARD_ID_PATH32",	//	path32
	};

	/// <summary>
	/// Page size for every score query: 25 ranks.
	/// </summary>
	private static int g_uDefLeaderboardCount = 25;

	private static ILeaderboard g_EaLeaderboard;
	private static IUserProfile[] g_Users;

	static string g_eaLeaderboardName = "com.torrivia.vikings.endlessAssault_Score";

    /// <summary>
    /// Progress flag for an asynchronous query that callers poll. It starts in
    /// GETTING_LEADERBOARDS, so IsReady stays false until a query is reset or finishes.
    /// </summary>
    public class ScoreDataOp
    {
        public enum State
        {
            NONE,
            GETTING_LEADERBOARDS,
            GETTING_USERS,
            SUCCESS,
            ERROR,
            // Other names LeaderboardMgr waits on: a score query started, a user query pending.
            STARTED = GETTING_LEADERBOARDS,
            PENDING = GETTING_USERS
        }
        public State state = State.GETTING_LEADERBOARDS;

        public void Reset()
        {
            state = State.NONE;
        }

        public void OnStartQuery()
        {
            state = State.GETTING_LEADERBOARDS;
        }

        public void StartLoadUsers()
        {
            state = State.GETTING_USERS;
        }

        /// <summary>
        /// Records the ranks of the first and last loaded scores; a page holding ranks 26 to 50
        /// gives min 26 and max 50, and an empty page gives -1 for both.
        /// </summary>
        public void OnSuccess()
        {
            state = State.SUCCESS;

            int scoreCount = GetEaScoreCount();
            if (scoreCount > 0)
            {
                
                g_MinRank = GetEaScore(0).rank;
                g_MaxRank = GetEaScore(scoreCount - 1).rank;
            }
            else
            {
                g_MinRank = -1;
                g_MaxRank = -1;
            }
        }

        public void OnUsersIdSuccess()
        {
            state = State.SUCCESS;
        }

        public void OnError()
        {
            state = State.ERROR;
        }

        /// <summary>
        /// Only a pending score load counts as not ready; a pending user load, an error or NONE all
        /// count as ready.
        /// </summary>
        public bool IsReady()
        {
            return state != State.GETTING_LEADERBOARDS;
        }
    }

    public class ScoreData
    {
        public int rank;
        public string name;
        public string points;
        public bool friend;

        public ScoreData()
        {
        }

        public ScoreData(int _rank, string _name, string _points, bool _friend)
        {
            Init(_rank, _name, _points, _friend);
        }

        public void Init(int _rank, string _name, string _points, bool _friend)
        {
            rank = _rank;
            name = _name;
            points = _points;
            friend = _friend;
        }
    }

	public enum Type
	{
	    ENDLESS_ASSAULT,
        STAGE_01,
        STAGE_02,
	    COUNT,
	}

	/// <summary>
	/// Rank bounds of the loaded page, set in ScoreDataOp.OnSuccess; -1 means no scores are loaded.
	/// </summary>
	static int g_MinRank = -1;
	static int g_MaxRank = -1;
	/// <summary>
	/// When 0 or more, replaces the leaderboard's maxRange; set after a global query returns fewer
	/// scores than it asked for.
	/// </summary>
	static int g_maxRangeOverride = -1;

    public static bool IsFriend(string userID)
    {

        if (SaveData.ValidPlatform() && SaveData.IsUserAuthenticated())
        {
            for (int i = 0; i < Social.localUser.friends.Length; i++)
            {
                IUserProfile friendProfile = Social.localUser.friends[i];
                // A friend list entry matches only when its id is equal and it is still flagged as
                // a friend.
                if (userID == friendProfile.id && friendProfile.isFriend)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public static void ShowLeaderboardUI()
    {
        if (SaveData.ValidPlatform() && SaveData.IsUserAuthenticated())
        {
            Social.ShowLeaderboardUI();
        }
    }

    public static IScore GetEaScore(int index)
    {
        return (g_EaLeaderboard == null ? null : g_EaLeaderboard.scores[index]);
    }

    public static int GetEaScoreCount()
    {
        return (g_EaLeaderboard == null ? 0 : g_EaLeaderboard.scores.Length);
    }

    public static int GetEaMaxRange()
    {
        if (g_maxRangeOverride >= 0)
        {
            return g_maxRangeOverride;
        }
        // maxRange is unsigned in the Social API and is cast to int here.
        return (int)(g_EaLeaderboard == null ? 0 : g_EaLeaderboard.maxRange);
    }

    public static IScore GetEaLocalScore()
    {
        return (g_EaLeaderboard == null ? null : g_EaLeaderboard.localUserScore);
    }

    public static string GetEaLocalUserId()
    {
        return (g_EaLeaderboard == null ? string.Empty : g_EaLeaderboard.localUserScore.userID);
    }

    public static IUserProfile Id2UserProfile(string id)
    {

        if (g_Users == null)
        {
            return null;
        }

        for (int i = 0; i < g_Users.Length; ++i)
        {
            if (g_Users[i].id == id)
            {
                return g_Users[i];
            }
        }

        return null;
    }

    public static string Id2UserName(string id)
    {

        if (g_Users != null)
        {
            for (int i = 0; i < g_Users.Length; ++i)
            {
                if (g_Users[i].id == id)
                {
                    return g_Users[i].userName;
                }
            }
        }

        return string.Empty;
    }

    public static int GetEaLocalUserRank()
    {
        // Clamped to at least 1, so an unranked player still gives a valid starting rank.
        return (g_EaLeaderboard == null ? 1 : Mathf.Max(g_EaLeaderboard.localUserScore.rank,1));
    }

    public static string GetLocalUserName()
    {
        return Social.localUser.userName;
    }

    public static int GetEaMinRank()
    {
        return g_MinRank;
    }

    public static int GetEaMaxRank()
    {
        // Caps the last loaded rank at the usable range; it stays -1 while no scores are loaded.
        return Mathf.Min(g_MaxRank, GetEaMaxRange());
    }

    public static bool InitEaLeaderboard()
    {

		if (g_EaLeaderboard == null)
		{
			Debug.Log ("InitEaLeaderboard: Social.CreateLeaderboard");
			// Created only once; later calls return true without querying again.
			g_EaLeaderboard = Social.CreateLeaderboard();
			if (g_EaLeaderboard == null)
			{
				Debug.Log("Failed to create leaderboard");
				return false; // not possible to create the ILeaderboard right now
			}
            g_EaLeaderboard.id = g_eaLeaderboardName;

            Debug.Log("\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n");

            Debug.Log("Leaderboard Range: " + g_EaLeaderboard.range);
            Debug.Log("Leaderboard maxRange: " + g_EaLeaderboard.maxRange);
            Debug.Log("Leaderboard localUserScore: " + g_EaLeaderboard.localUserScore.rank);

			// The first load is friends-only, starting at rank 1, with no op to report to.
			UpdateEaLeaderboard(1, null, true);

		}
        return true;
    }

    public static void SetFriends(bool friends)
    {
        
    }

	public static void UpdateEaUserIDs(ScoreDataOp scoreOp)
	{
		Debug.Log("\n\n\n\n\n\n\n\n\n\nUpdateEaUserIDs");

		// With no scores loaded, the op state is left unchanged and no request is made.
		int scoreCount = GetEaScoreCount();
		if (scoreCount > 0)
		{
			scoreOp.StartLoadUsers();
			string[] userIDs = new string[GetEaScoreCount()];
			for (int i=0; i<userIDs.Length; ++i)
			{
				userIDs[i] = GetEaScore(i).userID;
			}
            Debug.Log("\n\n\n\n\n\n\n\n\n\nSocial.LoadUsers");
			Social.LoadUsers(userIDs, delegate(IUserProfile[] users) {

				Debug.Log("\n\n\n\n\n\n\n\n\n\nOnEaUsersLoaded: " + users.Length);
				// Each load replaces the previous profile array instead of merging with it.
				g_Users = new IUserProfile[users.Length];

				for (int i=0; i<g_Users.Length;++i)
				{
					g_Users[i] = users[i];
				}

				scoreOp.OnUsersIdSuccess();
			});

		}

	}

    public static void LoaderboardCheckLocalScore()
    {
        if (SaveData.instance == null)
        {
            Debug.Log("\n\n SaveData.instance == nul");
            return;
        }

        
        if (SaveData.instance.CurrentProfile() == null) 
        {
            Debug.Log("\n\n SaveData.instance.CurrentProfile() == nul");
            return;
        }


        IScore ls = GetEaLocalScore();
        if (ls != null)
        {
            int bestRemoteScore = (int)ls.value;
            int bestLocalScore = SaveData.instance.CurrentProfile().GetBestEndlessAssaultScore();
            // A higher remote score is copied into the profile and a higher local score is
            // reported; equal scores need no action.
            if (bestRemoteScore > bestLocalScore)
            {
                Debug.Log("\n\n\n\n\n\n\nLoaderboardCheckLocalScore: bestRemoteScore > bestLocalScore");
                SaveData.instance.CurrentProfile().SetBestEndlessAssaultScore(bestRemoteScore);
            }
            else if (bestLocalScore > bestRemoteScore)
            {
                Debug.Log("\n\n\n\n\n\n\nLoaderboardCheckLocalScore: bestLocalScore > bestRemoteScore. local: " + bestLocalScore + " remote: " + bestRemoteScore);
                ReportScore(bestLocalScore, ID[(int)Type.ENDLESS_ASSAULT]);
            }

        }
        
    }

	public static void UpdateEaLeaderboard(int startRank, ScoreDataOp scoreOp, bool friends)
	{

        if (g_EaLeaderboard != null)
        {
            if (scoreOp != null)
			{
				scoreOp.OnStartQuery();
			}

			// A rank of 0 or less means the page should start at the player's own rank.
			if (startRank <= 0)
			{
				startRank = GetEaLocalUserRank();
			}

			int pageCount = g_uDefLeaderboardCount;

			int maxRange = GetEaMaxRange();

			// Shifts the window back so it ends at maxRange. With maxRange 100 and start 90, the
			// start becomes 90 - 15 = 75 and the end 100. With maxRange 10, the start falls below
			// 1 and is clamped to 1, and the end is capped at 10.
			if ((startRank + pageCount) > maxRange)
			{
                startRank -= (startRank + pageCount - maxRange);
				if (startRank <= 0)
				{
				    startRank = 1;
				}
			}

            int endRank = startRank + pageCount;
			if (endRank > maxRange)
			{
                endRank = maxRange;
            }
            pageCount = endRank - startRank;

			Debug.Log("\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n");
			Debug.Log("Query start Range. start: "+g_EaLeaderboard.range.from+" end: " + g_EaLeaderboard.range.count);
			Debug.Log("Query start maxRange: " + g_EaLeaderboard.maxRange);
			Debug.Log("Query start localUserScore: " + g_EaLeaderboard.localUserScore.rank);

			g_EaLeaderboard.userScope = friends? UserScope.FriendsOnly : UserScope.Global;
			int uRank = Math.Max(1, (startRank > 0 ? startRank : g_EaLeaderboard.localUserScore.rank));
			// The requested range always spans g_uDefLeaderboardCount ranks starting at uRank.
			g_EaLeaderboard.range = new Range(uRank, g_uDefLeaderboardCount);
			g_EaLeaderboard.LoadScores(delegate(bool scores) {

                Debug.Log("Query end Range. start: "+g_EaLeaderboard.range.from+" end: " + g_EaLeaderboard.range.count);
				Debug.Log("Query end maxRange: " + g_EaLeaderboard.maxRange);
				Debug.Log("Query end localUserScore: " + g_EaLeaderboard.localUserScore.rank);

                // The override is updated before OnSuccess runs, so GetEaMaxRank reads the new cap
                // once the op reports success.
                LeaderboardCheckMaxRange(g_uDefLeaderboardCount);

                LoaderboardCheckLocalScore();

				if (scoreOp != null)
				{
					scoreOp.OnSuccess();
				}

			});
		}
	}


    /// <summary>
    /// Only a global query that returns fewer scores than asked sets a cap. For example, asking for
    /// 25 and getting 7 ending at rank 57 sets the override to 57, so later windows end there.
    /// </summary>
    private static void LeaderboardCheckMaxRange(int targetScoreCount)
    {
        int scoreCount = GetEaScoreCount();
        if (scoreCount < targetScoreCount && g_EaLeaderboard.userScope == UserScope.Global)
        {
            Debug.Log("\n\n Not enough scores received");
            if (scoreCount > 0)
            {
                int lastValidScore = scoreCount - 1;
                g_maxRangeOverride = GetEaScore(lastValidScore).rank;
                Debug.Log("\n\n scoreCount > 0: lastValidScore:" + lastValidScore + " g_maxRangeOverride: " + g_maxRangeOverride);
            }
            else if (GetEaScoreCount() > 0)
            {
                int prevRank = Mathf.Max(GetEaScore(0).rank - 1, 1);
                Debug.Log("\n\n prevRank: " + prevRank + " current g_maxRangeOverride: " + g_maxRangeOverride);
                if (g_maxRangeOverride < 0)
                {
                    g_maxRangeOverride = prevRank;
                }
                else
                {
                    g_maxRangeOverride = Mathf.Min(g_maxRangeOverride, prevRank);
                }
                Debug.Log("\n\n g_maxRangeOverride:" + g_maxRangeOverride);
            }

        }
    }

	/// <summary>
	/// Loads an explicit span: start 26 and end 51 request 25 ranks from 26. Unlike the paged
	/// overload, it neither shifts the window nor syncs the local score.
	/// </summary>
	public static void UpdateEaLeaderboard(int startRank, int endRank, ScoreDataOp scoreOp, bool friends)
	{

		if (g_EaLeaderboard != null)
		{
			if (scoreOp != null)
			{
				scoreOp.OnStartQuery();
			}

            Debug.Log("\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n\n");
			Debug.Log("Query start Range. start: "+g_EaLeaderboard.range.from+" end: " + g_EaLeaderboard.range.count);
			Debug.Log("Query start maxRange: " + g_EaLeaderboard.maxRange);
			Debug.Log("Query start localUserScore: " + g_EaLeaderboard.localUserScore.rank);

			g_EaLeaderboard.userScope = friends? UserScope.FriendsOnly : UserScope.Global;
			int uRank = Math.Max(1, (startRank > 0 ? startRank : g_EaLeaderboard.localUserScore.rank));
			int totalScoreCount =  endRank - startRank;
			g_EaLeaderboard.range = new Range(uRank, totalScoreCount);
			g_EaLeaderboard.LoadScores(delegate(bool scores) {

                Debug.Log("Query end Range. start: "+g_EaLeaderboard.range.from+" end: " + g_EaLeaderboard.range.count);
				Debug.Log("Query end maxRange: " + g_EaLeaderboard.maxRange);
				Debug.Log("Query end localUserScore: " + g_EaLeaderboard.localUserScore.rank);

                LeaderboardCheckMaxRange(totalScoreCount);

				if (scoreOp != null)
				{
					scoreOp.OnSuccess();
				}

			});
		}
	}

	public static ILeaderboard GetEaLeaderboard()
	{
		return g_EaLeaderboard;
	}

	public static void ReportScore(Int64 scoreToReport, string leaderBoardID)
	{
		if (SaveData.ValidPlatform() && SaveData.IsUserAuthenticated())
		{
			Social.ReportScore(scoreToReport, leaderBoardID, delegate(bool success) 
			{
				Debug.Log(success ? "Reported score successfully" : "Failed to report score");
			});
		}
	}

	/// <summary>
	/// Ranks start at 1 and list indices at 0, so rank 1 maps to index 0.
	/// </summary>
	public static int Rank2Index(int rank)
	{
		return rank - 1;
	}

	public static int Index2Rank(int index)
	{
		return index + 1;
	}

}

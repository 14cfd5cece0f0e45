/*
 * Serializable enum of ten leaderboard manager text fields; COUNT equals ten.
 */
using System;

[Serializable]
public enum LeaderboardMgrTextType
{
	CONNECTING,
	GLOBAL,
	FRIENDS,
	LOCAL_POINTS,
	LOCAL_POINTS_COUNT,
	LOCAL_BEST_SCORE,
	LOCAL_BEST_SCORE_COUNT,
	LOCAL_GLOBAL_RANK,
	LOCAL_GLOBAL_RANK_COUNT,
	LOCAL_NEW_RECORD,
	COUNT
}

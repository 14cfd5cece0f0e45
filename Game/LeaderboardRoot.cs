/*
 * Serializable enum of local and online leaderboard roots; COUNT equals two.
 */
using System;

[Serializable]
public enum LeaderboardRoot
{
	LOCAL_ROOT,
	ONLINE_ROOT,
	COUNT
}

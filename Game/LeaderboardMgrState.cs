/*
 * Serializable enum of leaderboard manager states: none, local, global, friends; COUNT equals
 * four.
 */
using System;

[Serializable]
public enum LeaderboardMgrState
{
	NONE,
	LOCAL,
	GLOBAL,
	FRIENDS,
	COUNT
}

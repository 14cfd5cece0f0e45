/*
 * Serializable enum of global and friends leaderboard buttons; COUNT equals two.
 */
using System;

[Serializable]
public enum LeaderboardButton
{
	GLOBAL_BUTTON,
	FRIENDS_BUTTON,
	COUNT
}

/*
 * Serializable enum of fifteen explicitly numbered cheat options, 0 to 14, with CHEAT_COUNT at 15
 * giving their count.
 */
using System;

[Serializable]
public enum Cheat
{
	CHEAT_UNLOCK_ALL = 0,
	CHEAT_UNLOCK_ALL_STAGES = 1,
	CHEAT_MAX_LEVEL = 2,
	CHEAT_INVENCIBLE = 3,
	CHEAT_WIN_ASSAULT = 4,
	CHEAT_AUTO_LEVEL = 5,
	CHEAT_GAMEPLAY = 6,
	CHEAT_TEST_ACHIEVEMENTS = 7,
	CHEAT_COMPLETE_CHALLENGE = 8,
	CHEAT_RESET_ACHIEVEMENTS = 9,
	CHEAT_TROPHY_CHANCE = 10,
	CHEAT_GOLD = 11,
	CHEAT_TEST_REWARD = 12,
	CHEAT_TEST_REWARD_REPEATED = 13,
	CHEAT_TEST_VGP = 14,
	CHEAT_COUNT = 15,
}

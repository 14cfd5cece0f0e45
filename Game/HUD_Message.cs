using System;

[Serializable]
public enum HUD_Message
{
	POINTS,
	COUNTER,
	RADIAL_COUNTER,
	RADIAL_COUNTER_FRAME,
	INGAME_MSG,
	BERSERKER_PWUP,
	DOUBLEARROW_PWUP,
	FIRECRACKER_PWUP,
	FLACK_PWUP,
	POWERARROW_PWUP,
	TRIPLEARROW_PWUP,
	STANDARD_ROCK,
	CRUSHER_ROCK,
	HIVE_ROCK,
	ROLLING_ROCK,
	EXPLOSIVE_ROCK,
	PIG_ROCK,
	RUBBLE_ROCK,
	BURNING_ROCK,
	ANVIL_ROCK,
	BALL_ROCK,
	BELL_ROCK,
	CACTUS_ROCK,
	CAKE_ROCK,
	EGG_ROCK,
	STATUE_ROCK,
	TOMATOE_ROCK,
	WARNING,
	/// <summary>
	/// HUD_MSG_COUNT stays last and gives the number of messages.
	/// </summary>
	HUD_MSG_COUNT,
	/// <summary>
	/// Other names the files use for the entries above: the radial counter's coloured part is its
	/// frame, the power-up icons run from BERSERKER_PWUP to TRIPLEARROW_PWUP, and the current-rock
	/// icons from STANDARD_ROCK to TOMATOE_ROCK.
	/// </summary>
	RADIAL_COUNTER_COLOR = RADIAL_COUNTER_FRAME,
	POWER_UP_WHITE_CAT = BERSERKER_PWUP,
	POWER_UP_WHITE_VIKINGS = TRIPLEARROW_PWUP,
	POWER_UP_DEATH = STANDARD_ROCK,
	FURY = TOMATOE_ROCK
}

/*
 * Serializable enum of four airborne attack targets; COUNT equals four.
 */
using System;

[Serializable]
public enum AirborneAttackTarget
{
	BG_ARCHER_TOWER,
	FG_ARCHER_TOWER,
	MID_ARCHER_TOWER,
	GUNNERS,
	COUNT
}

/*
 * Serializable enum of ground kinds: normal, wall, chasm and jump.
 */
using System;
using UnityEngine;

[Serializable]
public enum GroundType
{
	GROUND_NORMAL,
	GROUND_WALL,
	GROUND_CHASM,
	GROUND_JUMP
}

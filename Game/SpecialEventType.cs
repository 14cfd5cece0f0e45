/*
 * Serializable special-event kinds, numbered from zero in the order written; COUNT is 19.
 */
using UnityEngine;
using System;

[Serializable]
public enum SpecialEventType
{
	JUMP_KILL,
	BILLIARD_SHOT,
	SQUASH_KILL,
	VIKING_CATAPULTED,
	VIKING_PROJECTILE,
	GOAL,
	VEHICLE_KNOCKED_DOWN_EVENT,
	SHEEP_EVENT,
	HOOP,
	HOOP_2X,
	HOOP_3X,
	TROPHY_EVENT,
	RARE_TROPHY_EVENT,
	XRARE_TROPHY_EVENT,
	LEGENDARY_TROPHY_EVENT,
	ANGRY_VIKING_KILL,
	ARCHER_REINFORCEMENTS,
	GUNNER_REINFORCEMENTS,
	REINFORCEMENTS,
	
	/// <summary>
	/// BLOCK below takes HOOP's value 8, so it adds nothing to COUNT.
	/// </summary>
	COUNT,
	// The first hoop event, as HoopChallenge names it.
	BLOCK = HOOP
}

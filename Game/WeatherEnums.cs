/*
 * Serializable weather settings: rain strength, storm bolt kinds, storm modes and wind types, each
 * numbered from zero with a COUNT after its real entries.
 */
using UnityEngine;
using System;

[Serializable]
public enum RainStrength
{
	NO_RAIN,
	SOFT_RAIN,
	MEDIUM_RAIN,
	HEAVY_RAIN,
	
	COUNT
}

[Serializable]
public enum StormBoltType
{
	BOLT,
	SUB_BOLT,
	
	COUNT
}

[Serializable]
public enum StormMode
{
	IDLE,
	SOFT_LIGHTNING_01,
	STRONG_LIGHTNING_01,
	FAR_LIGHTNING_01,
	FAR_LIGHTNING_02,
	
	COUNT
}

[Serializable]
public enum WindType
{
	NO_WIND,
	SOFT_BREEZE,
	TO_FORTRESS_SOFT,
	TO_FORTRESS_STRONG,
	TO_FORTRESS_HURICANE,
	FROM_FORTRESS_SOFT,
	FROM_FORTRESS_STRONG,
	FROM_FORTRESS_HURICANE,
	
	/// <summary>
	/// COUNT is 8; the aliases below reuse values 2, 3, 5 and 6, so neither hurricane strength has
	/// an alias and COUNT is unchanged.
	/// </summary>
	COUNT,
	// Other names the endless assault uses for the strengths above.
	TO_FORTRESS_LIGHT = TO_FORTRESS_SOFT,
	TO_FORTRESS_MEDIUM = TO_FORTRESS_STRONG,
	FROM_FORTRESS_LIGHT = FROM_FORTRESS_SOFT,
	FROM_FORTRESS_MEDIUM = FROM_FORTRESS_STRONG
}

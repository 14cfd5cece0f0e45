/*
 * Four serializable trophy rarities from REGULAR at 0 to LEGENDARY at 3.
 */
using UnityEngine;
using System;

[Serializable]
public enum TrophyType
{
	REGULAR,
	RARE,
	EXTREMELY_RARE,
	LEGENDARY,
	
	COUNT
}

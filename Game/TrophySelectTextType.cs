/*
 * Serializable names for two texts, star count and stage name; COUNT is 2.
 */
using UnityEngine;
using System;

[Serializable]
public enum TrophySelectTextType
{
	STAR_COUNT,
	STAGE_NAME,
	
	COUNT
};

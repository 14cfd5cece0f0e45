/*
 * Four groups of three profile buttons, starting at 0, 3, 6 and 9; COUNT is 12.
 */
using UnityEngine;
using System;

[Serializable]
public enum ProfileButtonType
{
	PROFILE_01,
	PROFILE_02,
	PROFILE_03,
	
	PROFILE_01_INACTIVE,
	PROFILE_02_INACTIVE,
	PROFILE_03_INACTIVE,
	
	PROFILE_01_STATS,
	PROFILE_02_STATS,
	PROFILE_03_STATS,
	
	PROFILE_01_DELETE,
	PROFILE_02_DELETE,
	PROFILE_03_DELETE,
	
	COUNT
}

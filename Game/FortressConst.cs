/*
 * Serializable enum holding fortress maximums: six each of gunners, runners and archers.
 */
using System;
using UnityEngine;

[Serializable]
public enum FortressConst
{
	MAX_GUNNER = 6,
	MAX_RUNNER = 6,
	MAX_ARCHER = 6
}

/*
 * Serializable plank states, IDLE to OUT, with COUNT equal to 5.
 */
using UnityEngine;
using System;

[Serializable]
public enum PlankState
{
	IDLE,
	IN,
	IN_ABORT,
	READY,
	OUT,
	
	COUNT
}

/*
 * Serializable enum of main catapult states: waiting for range, in range, idle.
 */
using System;

[Serializable]
public enum CatapultMainState
{
	WAIT_FOR_RANGE,
	IN_RANGE,
	IDLE
}

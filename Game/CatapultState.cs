/*
 * Serializable enum of catapult states: waiting for range, ready, attack, idle.
 */
using System;

[Serializable]
public enum CatapultState
{
	WAIT_FOR_RANGE,
	READY,
	ATTACK,
	IDLE
}

/*
 * Serializable enum of gold button states: unavailable, available, ready, destroyed.
 */
using System;

[Serializable]
public enum GoldButtonState
{
	UNAVAILABLE,
	AVAILABLE,
	READY,
	DESTROYED
}

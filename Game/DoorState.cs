/*
 * Serializable enum of door states: closed, open and destroyed.
 */
using System;

[Serializable]
public enum DoorState
{
	CLOSED,
	OPEN,
	DESTROYED
}

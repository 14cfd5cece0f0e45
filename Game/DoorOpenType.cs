/*
 * Serializable enum of five ways a door opens or is destroyed.
 */
using System;

[Serializable]
public enum DoorOpenType
{
	OPEN_NORMAL,
	DESTROY_NORMAL,
	DESTROY_ROCK,
	DESTROY_BOMB,
	DESTROY_RAM
}

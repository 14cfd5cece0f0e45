/*
 * Serializable enum of jump base states: init, jump and pause.
 */
using System;

[Serializable]
public enum JumpBaseState
{
	INIT,
	JUMP,
	PAUSE
}

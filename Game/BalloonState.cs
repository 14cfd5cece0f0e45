/*
 * Serializable enum of balloon states: idle, in, show and out.
 */
using System;

[Serializable]
public enum BalloonState
{
	BALLOON_IDLE,
	BALLOON_IN,
	BALLOON_SHOW,
	BALLOON_OUT
}

/*
 * Serializable enum of credits states: auto scroll, drag, drag stop, fade out.
 */
using System;

[Serializable]
public enum CreditsState
{
	AUTO_SCROLL,
	DRAG,
	DRAG_STOP,
	FADE_OUT
}

/*
 * Serializable enum of in-game HUD layer states: none, fading in, in, fading out, out.
 */
using System;

[Serializable]
public enum InGameHudLayerState
{
	NONE,
	FADE_IN,
	IN,
	FADE_OUT,
	OUT
}

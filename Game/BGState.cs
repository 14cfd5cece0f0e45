/*
 * Serializable enum of background fade states: fading in, in, fading out, out.
 */
using System;

[Serializable]
public enum BGState
{
	BG_FADE_IN,
	BG_IN,
	BG_FADE_OUT,
	BG_OUT
}

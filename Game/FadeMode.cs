/*
 * Serializable enum of five fade modes; FADE_COUNT equals five.
 */
using System;

[Serializable]
public enum FadeMode
{
	FADE_DESATURATE,
	FADE_BLUR_DESATURATE,
	FADE_TO_WHITE,
	FADE_FROM_SS,
	FADE_FROM_SS_FINAL_FRAME,
	FADE_COUNT
}

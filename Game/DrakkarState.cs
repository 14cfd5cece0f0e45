/*
 * Serializable enum of drakkar phases: none, intro, loop and outro.
 */
using System;

[Serializable]
public enum DrakkarState
{
	DRAKKAR_NONE,
	DRAKKAR_INTRO,
	DRAKKAR_LOOP,
	DRAKKAR_OUTRO
}

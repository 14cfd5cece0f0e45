/*
 * Serializable enum of assault phases: none, intro, run, final wave, end.
 */
using System;

[Serializable]
public enum AssaultState
{
	NONE,
	INTRO,
	RUN,
	FINAL_WAVE,
	END
}

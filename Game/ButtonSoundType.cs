/*
 * Serializable enum of two button sound kinds; SOUND_COUNT equals two.
 */
using System;

[Serializable]
public enum ButtonSoundType
{
	REGULAR_SOUND,
	BIG_SOUND,
	SOUND_COUNT
}

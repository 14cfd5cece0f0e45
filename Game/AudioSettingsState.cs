/*
 * Serializable enum of three audio settings states; COUNT equals three.
 */
using System;

[Serializable]
public enum AudioSettingsState
{
	AUDIO_ON,
	MUSIC_OFF,
	AUDIO_OFF,
	COUNT
}

/*
 * Serializable settings button names; COUNT is 8, one past DISCLAIMER.
 */
using UnityEngine;
using System;

[Serializable]
public enum SettingsButtonType
{
	PROFILES,
	HAND,
	CREDITS,
	ACHIEVEMENTS,
	LEADERBOARDS,
	RESTORE_IAP,
	AUDIO,
	DISCLAIMER,
	
	COUNT
}

/*
 * Serializable enum of HUD states covering out, entering, idle, pausing and leaving.
 */
using System;

[Serializable]
public enum HUD_State
{
	HUD_OUT,
	HUD_ENTER,
	HUD_IDLE,
	HUD_PAUSE_START,
	HUD_PAUSE,
	HUD_PAUSE_END,
	HUD_LEAVE
}

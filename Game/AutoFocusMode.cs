/*
 * Serializable enum of auto-focus modes: one shot, continuous or disabled.
 */
using System;

[Serializable]
public enum AutoFocusMode
{
	ONE_SHOT,
	CONTINUOUS,
	DISABLED
}

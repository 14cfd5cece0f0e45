/*
 * Serializable enum of five button kinds, from play to rate.
 */
using System;

[Serializable]
public enum ButtonType
{
	PLAY,
	SETUP,
	FACEBOOK,
	TWITTER,
	RATE
}

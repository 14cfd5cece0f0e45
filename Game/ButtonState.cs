/*
 * Serializable enum of button states: idle, hover and pressed.
 */
using System;

[Serializable]
public enum ButtonState
{
	IDLE,
	HOVER,
	PRESSED
}

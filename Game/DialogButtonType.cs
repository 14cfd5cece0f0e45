/*
 * Serializable enum of three dialog button kinds; COUNT equals three.
 */
using System;

[Serializable]
public enum DialogButtonType
{
	DIALOG_ACCEPT,
	DIALOG_ACCEPT_02,
	DIALOG_CANCEL,
	COUNT
}

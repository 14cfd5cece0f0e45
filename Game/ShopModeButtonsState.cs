/*
 * Serializable four-state enum for the shop mode buttons, DISABLED first at zero.
 */
using UnityEngine;
using System;

[Serializable]
public enum ShopModeButtonsState
{
	DISABLED,
	SHOW,
	WAIT_FOR_BUTTON,
	HIDE
};

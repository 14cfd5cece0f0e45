/*
 * Serializable names for lobby elements, buttons and texts; each COUNT equals the entries above
 * it, so 6, 4 and 2.
 */
using UnityEngine;
using System;

[Serializable]
public enum LobbyElement
{
	BOOSTER_SLOT_01,
	BOOSTER_SLOT_02,
	BOOSTER_SLOT_03,
	SELECT_BOOSTER,
	TAP_HERE_BUTTON,
	TAP_HERE_TEXT,
	
	COUNT
}

[Serializable]
public enum LobbyButton
{
	BOOSTER_01_BTN,
	BOOSTER_02_BTN,
	BOOSTER_03_BTN,
	START_BTN,
	
	COUNT
}

[Serializable]
public enum LobbyTextType
{
	SELECT_BOOSTERS_TEXT,
	TAP_HERE_TEXT,
	
	COUNT
}

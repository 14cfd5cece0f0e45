/*
 * Serializable enum of six drop-down buttons; COUNT equals six.
 */
using System;

[Serializable]
public enum DropDownButtonType
{
	PAUSE,
	RESUME,
	RESTART,
	MENU,
	MENU_RETURN,
	SHOP,
	COUNT
}

/*
 * Serializable enum of nine HUD modes, from fade to star count.
 */
using System;

[Serializable]
public enum HudMode
{
	FADE,
	HUD_DISABLED,
	BRIEFING,
	IN_GAME,
	PAUSE,
	SETTINGS,
	MENU_DROP_DOWN,
	SHOP_SHORTCUT,
	STAR_COUNT
}

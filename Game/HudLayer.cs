/*
 * Serializable enum of eight HUD layers, from fade to star count.
 */
using System;

[Serializable]
public enum HudLayer
{
	FADE,
	IN_GAME,
	MENU_PLANKS,
	DROP_DOWN,
	STARS,
	SETTINGS,
	SHOP_SHORTCUT,
	STAR_COUNT
}

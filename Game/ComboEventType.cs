/*
 * Serializable enum of four combo and height-bonus event kinds, numbered 0 to 3.
 */
using System;

[Serializable]
public enum ComboEventType
{
	ARROW_COMBO = 0,
	ROCK_COMBO = 1,
	HEIGHT_BONUS = 2,
	METEORITE_HEIGHT_BONUS = 3,
}

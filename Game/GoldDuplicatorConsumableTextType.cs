/*
 * Serializable enum with one gold-duplicator text field; COUNT equals one.
 */
using System;

[Serializable]
public enum GoldDuplicatorConsumableTextType
{
	CURRENT_COINS,
	COUNT
}

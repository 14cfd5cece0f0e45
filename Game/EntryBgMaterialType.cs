/*
 * Serializable enum of light and dark entry background materials; COUNT equals two.
 */
using System;

[Serializable]
public enum EntryBgMaterialType
{
	BG_LIGHT,
	BG_DARK,
	COUNT
}

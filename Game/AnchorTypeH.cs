/*
 * Serializable enum of horizontal anchor modes, from automatic alignment to none.
 */
using System;

[Serializable]
public enum AnchorTypeH
{
	ALIGN_AUTO,
	ALIGN_LEFT,
	ALIGN_RIGHT,
	ALIGN_CENTER,
	ALIGN_NONE
}

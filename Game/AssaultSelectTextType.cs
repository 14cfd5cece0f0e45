/*
 * Serializable enum naming two assault-select text fields; COUNT equals two.
 */
using System;

[Serializable]
public enum AssaultSelectTextType
{
	STAR_COUNT,
	STAGE_NAME,
	COUNT
}

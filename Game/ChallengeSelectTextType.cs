/*
 * Serializable enum naming two challenge-select text fields; COUNT equals two.
 */
using System;

[Serializable]
public enum ChallengeSelectTextType
{
	STAR_COUNT,
	STAGE_NAME,
	COUNT
}

/*
 * Serializable enum of three screen aspect ratios; COUNT equals three.
 */
using System;

[Serializable]
public enum AspectType
{
	ASPECT_4_3,
	ASPECT_3_2,
	ASPECT_16_9,
	COUNT
}

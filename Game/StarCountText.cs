/*
 * Serializable names for the star counter's two elements and its one text.
 */
using UnityEngine;
using System;

[Serializable]
public enum StarCountElement
{
	STAR,
	STAR_COUNT,
	
	COUNT
};
[Serializable]
public enum StarCountTextType
{
	STAR_COUNT_TEXT,
	
	COUNT
};

/*
 * Serializable enum of four element states; COUNT equals four.
 */
using System;
using UnityEngine;

[Serializable]
public enum ElementState
{
	IDLE,
	IN,
	OUT,
	DISABLED,
	COUNT
}

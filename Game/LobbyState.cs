/*
 * Serializable lobby states from NONE through OUT; COUNT is 5.
 */
using UnityEngine;
using System;

[Serializable]
public enum LobbyState
{
	NONE,
	IN,
	READY,
	BOOSTER_SELECT,
	OUT,
	
	COUNT
};

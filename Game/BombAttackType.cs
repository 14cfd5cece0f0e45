/*
 * Serializable enum with one bomb attack; ATTACK_COUNT equals one.
 */
using System;

[Serializable]
public enum BombAttackType
{
	ATTACK_01,
	ATTACK_COUNT
}

/*
 * Serializable enum of three balloon kinds; COUNT equals three.
 */
using System;

[Serializable]
public enum BalloonType
{
	COIN_BALLOON,
	RUBY_BALLOON,
	OTHER_BALLOON,
	COUNT
}

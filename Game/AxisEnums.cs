/*
 * Serializable axis choices: two up-vector enums with matching values, a rotation axis and a
 * vehicle axis.
 */
using UnityEngine;
using System;

[Serializable]
public enum MapUpVector
{
	Y_UP,
	Z_UP
}

[Serializable]
public enum UpVector
{
	Y_UP,
	Z_UP
}

[Serializable]
public enum RotAxis
{
	ROT_X,
	ROT_Y,
	ROT_Z
}

[Serializable]
public enum VehicleAxis
{
	X_AXIS,
	Y_AXIS,
	Z_AXIS
}

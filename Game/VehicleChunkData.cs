/*
 * Holds per-chunk settings: structural flag, hit points (default 25), projectile crushing.
 */
using System;
using UnityEngine;

[Serializable]
public class VehicleChunkData : MonoBehaviour {
	public bool isStructural;
	public float hitPoints = 25.0f;
	public bool crushProjectile;


}

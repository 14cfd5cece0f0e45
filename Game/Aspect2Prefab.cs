/*
 * Pairs a name and aspect value with a prefab, set in the inspector.
 */
using UnityEngine;
using System;


[System.Serializable]
public class Aspect2Prefab {
	public string name;
	public float aspect;
	public GameObject prefab;
}

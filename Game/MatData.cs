/*
 * Pairs two material references, srcMat and fadeMat, for inspector setup.
 */
using UnityEngine;
using System;


[System.Serializable]
public class MatData {
	public Material srcMat;
	public Material fadeMat;
}

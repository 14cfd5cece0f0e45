/*
 * Serializable holder pairing a scene object with a float factor and an active flag.
 */
using System;
using UnityEngine;

[Serializable]
public class ButtonData
{
    public GameObject obj;
    public float onFactor;
    public bool active;
}

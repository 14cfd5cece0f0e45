using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

/// <summary>
/// Hit result: point, transform and collider object.
/// </summary>
[System.Serializable]
public class SphereRayHit
{
    public UnityEngine.Vector3 point;
    public UnityEngine.Transform transform;
    public ColObject obj;
}

/*
 * A hit record holding a point, a transform and a ColObject, plus callback delegate types for hits
 * and spheres.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class SphereRayHit
{
    public UnityEngine.Vector3 point;
    public UnityEngine.Transform transform;
    public ColObject obj;

    public delegate bool RayHitCallback(SphereRayHit hit);
    public delegate bool ForEachCallback(ColSphereMgr.Sphere sphere);
}

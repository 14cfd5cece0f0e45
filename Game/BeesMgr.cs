/*
 * A SwarmItemManager that exposes itself through a static instance and holds three material
 * arrays, each sized three, the same as ProjectileMatType.COUNT.
 */
using System;
using UnityEngine;
using Boo.Lang;
using UnityScript.Lang;

[System.Serializable]
public class BeesMgr : SwarmItemManager
{
    [Serializable]
    public enum ProjectileMatType
    {
        PROJECTILE,
        PROJECTILE_02,
        DANGER_PROJECTILE,
        COUNT
    }
    [NonSerialized]
    public static BeesMgr instance;
    public UnityEngine.Material[] charLayerMat;
    public UnityEngine.Material[] projectileLayerMat;
    public UnityEngine.Material[] fgLayerMat;
    public BeesMgr()
    {
        this.charLayerMat = new UnityEngine.Material[3];
        this.projectileLayerMat = new UnityEngine.Material[3];
        this.fgLayerMat = new UnityEngine.Material[3];
    }
    public override void Awake()
    {
        // Each Awake overwrites instance, so the last BeesMgr to wake is the one reached through
        // it.
        instance = this;
    }
}

/*
 * Base class for objects that take part in the sphere collision system held by
 * ColSphereMgr.instance. A registered sphere is tracked by sphereIndex, which is -1 when there is
 * none. The sphere is added through Recycle or InitializeCol and removed through Clear or
 * DestroyCol. colLayer selects the manager layer used for removal, radius changes, sector updates
 * and raycasts, and those calls do nothing while the index or layer is negative. The other virtual
 * methods are default hit, targeting and prediction hooks for subclasses.
 */
using System;
using UnityEngine;


[Serializable]
public class ColObject : MatMgrObject {
	public int colLayer = -1;
	public int sphereIndex = -1;
	public int sphereSectorIndex = -1;
	public int sphereSectorPosIndex = -1;
	public Transform collision;
	public bool arrowProof = true;
	/// <summary>
	/// Takes the static default of 0.7 when the object is constructed.
	/// </summary>
	public float sphereRadius = defColRadius;
	[NonSerialized]
	public static float defColRadius = 0.7f;

	public Vector3 colPos = Vector3.zero;

	public bool canBeTargeted;

	public bool onGround = true;

	public override void Clear () {
		base.Clear ();
		ColObjectClear();
	}

	public virtual void ColObjectClear () {
		DestroyCol();
	}

	public virtual void DestroyCol () {
		if (ColSphereMgr.instance && sphereIndex >= 0) {
			if (colLayer >= 0) {
				ColSphereMgr.instance.colLayer[colLayer].RemoveSphere (sphereIndex);
			}
			// sphereIndex is cleared even when colLayer is negative, so the object counts as
			// unregistered either way.
			sphereIndex = -1;
		}
	}

	public override void Recycle () {
		base.Recycle ();
		ColObjectRecycle();
	}

	public virtual void ColObjectRecycle () {
		// The negative-index check prevents a second registration.
		if (sphereIndex < 0 && collision && ColSphereMgr.instance) {
			sphereIndex = ColSphereMgr.instance.AddSphere (collision, sphereRadius, this);
		}
	}

	public virtual void InitializeCol(Transform col) {
		// collision must be set before registering, because ColObjectRecycle uses it as the
		// sphere's transform.
		collision = col;
		ColObjectRecycle();
	}

	public virtual void Crush (Rock pRock, Vector3 impactDir ) {
	}
	
	public virtual void UpdateColSector (Vector3 pos) {
		if (colLayer >= 0) {
			// colPos is updated only when a layer is set.
			colPos = pos;
			ColSphereMgr.instance.colLayer[colLayer].UpdateSector (this);
		}
	}
	
	public virtual bool OnArrowHit (Arrow arrow, SphereRayHit sphereHit) {
		// An arrowProof object makes the arrow ricochet and returns false; otherwise it returns
		// true so the hit goes ahead.
		if (arrowProof) {
			arrow.StartRicochet (sphereHit.point, transform.position);
			return false;
		}
		return true;			
	}
	
	public virtual bool ForceOnArrowHit(Arrow arrow, SphereRayHit sphereHit) {
		return false;
	}

	public virtual bool HomingEnabled () {
		return false;
	}

	public virtual void SetRadius(float radius) {
		if (ColSphereMgr.instance && sphereIndex >= 0 && colLayer >= 0) {
			ColSphereMgr.instance.colLayer[colLayer].SphereSetRadius( sphereIndex, radius );
		}
	}
	
	public virtual bool Raycast(Vector3 rayStart, Vector3 rayDir, SphereRayHit hit, float length, float rayRadius, SphereRayHit.RayHitCallback callback) {
		// The short-circuit returns false without querying the manager when any precondition
		// fails.
		return ColSphereMgr.instance && sphereIndex >= 0 && colLayer >= 0 && ColSphereMgr.instance.colLayer[colLayer].Raycast( sphereIndex, rayStart, rayDir, hit, length, rayRadius, callback );
	}
	
	public virtual Vector3 GetAttackPos () {
		return transform.position;
	}
	
	public virtual bool IsOnGround () {
		return onGround;
	}
	
	public virtual Vector3 PredictPos(float timeToTarget)  {
		return GetAttackPos();
	}
	
	public virtual void ProcessExplosion( ExplosionData data ) {
	}

    public virtual void ProcessBolt( BoltData data )  {
	}
}

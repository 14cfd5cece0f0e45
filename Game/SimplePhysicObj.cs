/*
 * Moves an object each frame under constant downward gravity and constant spin while physics is
 * enabled, and can stop it on a floor height looked up by x position. FrameUpdate runs
 * UpdatePhysics before the base update. UpdatePhysics applies gravity and then rotation with one
 * shared smoothed delta, then refreshes the collision sector when colLayer is non-negative. Clear
 * resets the linear velocity and turns physics off.
 */
using UnityEngine;
using System;

[Serializable]
public class SimplePhysicObj : ColObject
{
[NonSerialized]
public static float g_SimplePhysicObjGravity = 19.6f;

[HideInInspector] public Vector3 velocity = new Vector3(0, 0, 0);
[HideInInspector] public Vector3 angularVelocity = new Vector3(0, 0, 0);
[HideInInspector] public bool physicsEnabled = false;
[HideInInspector] public bool checkFloorCol = true;
[HideInInspector] public float simpleBodyRadius = 0;

[HideInInspector] public Transform trans;

public override void Awake()
{
    trans = transform;
}

public override void Clear()
{
	base.Clear();
	ClearSimplePhysicObj();
}

public virtual void ClearSimplePhysicObj()
{
	velocity = new Vector3(0, 0, 0);
	// angularVelocity is left unchanged here.
	physicsEnabled = false;
}

public virtual void UpdateGravity()
{
	UpdateGravity(Time.smoothDeltaTime);
}

// returns true if finished falling (land on floor) when checkFloorCol==true
public virtual bool UpdateGravity(float timeDelta)
{
	// Velocity is updated before the move. For example, starting at rest with delta 0.1,
	// velocity.y becomes -1.96 and the object drops 0.196.
	velocity.y -= g_SimplePhysicObjGravity * timeDelta;
	Vector3 pos = trans.position;
	pos.x = trans.position.x + velocity.x * timeDelta;
	trans.position = pos;
	pos = trans.position;
	pos.y = trans.position.y + velocity.y * timeDelta;
	trans.position = pos;
	pos = trans.position;
	pos.z = trans.position.z + velocity.z * timeDelta;
	trans.position = pos;
	
	// The floor is only checked while falling or at rest, so an object moving upward is never
	// snapped down.
	if(checkFloorCol && velocity.y <= 0)
	{
		float floorHeight = SceneDefs.instance.GetFloorHeight(trans.position.x);
		// Lands once the body's lowest point (centre minus radius) is at or below the floor.
		if(floorHeight >= trans.position.y-simpleBodyRadius)
		{
			pos = trans.position;
			// Rests the body on the floor, its centre simpleBodyRadius above it; velocity is left
			// unchanged for the caller to reset.
			pos.y = floorHeight + simpleBodyRadius;
			trans.position = pos;
			return true;
		}
	}
	
	return false;
}

public virtual void UpdateAngularVelocity()
{
	UpdateAngularVelocity(Time.smoothDeltaTime);
}

public virtual void UpdateAngularVelocity(float timeDelta)
{
	if (angularVelocity.x != 0 || angularVelocity.y != 0 || angularVelocity.z != 0)
	    trans.Rotate(angularVelocity * timeDelta);
}

public virtual void UpdatePhysics()
{
	if(physicsEnabled)
	{
		float timeDelta = Time.smoothDeltaTime;
		// The landing result is ignored here, so with velocity unchanged the object is pulled down
		// and snapped back onto the floor each frame.
		UpdateGravity(timeDelta);
		UpdateAngularVelocity(timeDelta);
		
		if (colLayer >= 0)
		    UpdateColSector(trans.position);
	}
}

public override void FrameUpdate()
{
	UpdatePhysics();
	
    base.FrameUpdate();
}

}

/*
 * Rock variant that plays a bell impact sound on arrow hits and crushes, and sweeps its collision
 * from the mesh child's position.
 */
using UnityEngine;

[System.Serializable]
public class Bell : Rock {
	
	/// <summary>
	/// A negative sweepStepCount marks uninitialised data; the first call zeroes it and uses the
	/// first MeshRenderer child's transform as the sweep origin.
	/// </summary>
	public override void InitializeColData() {
		if(sweepStepCount < 0) {
			sweepStepCount = 0;
			MeshRenderer renderer = gameObject.GetComponentInChildren(typeof(MeshRenderer)) as MeshRenderer;
			if(renderer) sweepTrans 	= renderer.transform;
		}
	}
	
	public override bool ForceOnArrowHit(Arrow arrow, SphereRayHit sphereHit) {
		AudioMgr.instance.PlayClip(SoundType.BELL_ROCK_IMPACT, trans.position.x);
		return base.ForceOnArrowHit(arrow, sphereHit);
	}
	
	public override void OnCrush() {
		base.OnCrush();
		AudioMgr.instance.PlayClip(SoundType.BELL_ROCK_IMPACT, trans.position.x);
	}
	
	public override void UpdateCollision() {

		Vector3 sweepVec	= trans.position - prevPos;
		float magnitude		= sweepVec.magnitude;
		
		// A stationary frame runs no collision test and leaves prevPos unchanged.
		if(magnitude == 0.0f) return;
		
		if(magnitude != 0.0f) sweepVec /= magnitude;
		else sweepVec = new Vector3(1.0f, 0.0f, 0.0f);
		
		prevPos					= trans.position;
		
		// The swept sphere starts at the mesh child, runs along the unit direction for this
		// frame's distance, and uses half of sphereRadius.
		UpdateSphereCollision(sweepTrans.position, sweepVec, magnitude, sphereRadius * 0.5f);
	} // func
} // class

/*
 * Storm variant that gives each child cloud a StormyCloud component and drives it alongside the
 * base cloud motion.
 */
using UnityEngine;
using System;

[Serializable()]
public class InGameStormCloudMgr : InGameCloudMgr {
	public StormyCloud[] cloud;
	public float shakeCamFactor=1.5f;
	
	public override void  Start() {
		// cloud must exist before base.Start, because the warm-up calls the overridden SetupCloud,
		// which indexes cloud[i].
		cloud = new StormyCloud[transform.childCount];
		for (int i=0; i<transform.childCount; i++) {
			GameObject go = transform.GetChild(i).gameObject;
			cloud[i] = go.AddComponent(typeof(StormyCloud)) as StormyCloud;
			if (cloud[i] != null)
				cloud[i].Initialize( this, i);
		}
		base.Start();
	}

	public override void  UpdateClouds(float dTime) {	
		base.UpdateClouds(dTime);

		// Only clouds in flight get FrameUpdate.
		for (int i=0; i<cloud.Length; i++)
			if (!cloudReady[i]) cloud[i].FrameUpdate();
	}

	public override void  SetupCloud(int i) {	
		base.SetupCloud(i);
		if(cloud[i]) cloud[i].StartIdle();
	}

	/// <summary>
	/// Linear estimate of cloud i's position after timeToTarget seconds at its current x speed,
	/// with y and z unchanged. Example: x 10, speed -2 and 3 s give x 4.
	/// </summary>
	public virtual Vector3 PredictPos(int i, float timeToTarget)
	{
		Vector3 result = cloud[i].trans.position;
		result.x += cloudSpeed [i]*timeToTarget;
		return result;
	}
}

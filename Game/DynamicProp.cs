/*
 * Runs a prop with a short life. InitDynamicProp starts the material manager, sets the remaining
 * life to TTL and schedules FadeOut so that the fade finishes as the life ends. Each frame
 * advances matMgr, and Clear kills any attached arrows.
 */
using System;
using UnityEngine;

[Serializable]
public class DynamicProp : SimplePhysicObj {

	[NonSerialized]
	public static float TTL = 1.5f; //Time to live

	public virtual void DetachArrows(Transform from) {
		Arrow arrow = null;
		//Detach Arrow if any
		for (int c = from.childCount-1; c >= 0; --c) {
			Transform trans = from.GetChild(c);
			arrow = (Arrow)trans.gameObject.GetComponent(typeof(Arrow));
			if (arrow) {
				arrow.RequestKill();
			}
		}
	}
	
	public override void Clear () {
		base.Clear();
		//Detach Arrow if any
		DetachArrows(transform);
	}

	public virtual void InitDynamicProp () {
		InitMatMgr();
		_lifeSpanLeft = TTL;
		// The fade starts fadeOutTime before TTL runs out.
		Invoke("FadeOut", _lifeSpanLeft - MaterialFadeMgr.fadeOutTime);
	}
	
	public override void FrameUpdate () {
		matMgr.Update();
		base.FrameUpdate ();
	}
}

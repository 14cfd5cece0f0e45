/*
 * Gives a button a random wobble on select. OnSelect ignores repeats within cooldownTime seconds.
 * Punch restores the scale and rotation captured in Start, then PunchEx restarts named scale and
 * rotation punches through iTween.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class PunchOnSelectButton : ButtonEx {
	public static float cooldownTime = 0.1f;
	protected float lastSelect;
	protected Vector3 initScale;
	protected Vector3 initRot;

	public PunchOnSelectButton() {
		// Starting at -cooldownTime lets an early first select pass. For example, at time 0.05 the
		// gap is 0.15, which is above 0.1.
		lastSelect = -cooldownTime;
	}

	public override void Start () {
		base.Start();
		initScale = transform.localScale;
		initRot = transform.localEulerAngles;
	}

	public override void OnSelect() {
		if(Time.time - lastSelect <= cooldownTime) return;
		lastSelect = Time.time;
		Punch(gameObject);
	}

	public virtual void Punch(GameObject go) {
		transform.localScale = initScale;
		transform.localEulerAngles = initRot;
		PunchEx(go);
	}
	
	public virtual void PunchEx(GameObject go) { // les't directly go
		// Stopping by name keeps a new punch from stacking on one that is still running.
		iTween.StopByName(go, "PunchScale");
		iTween.StopByName(go, "PunchRot");
		
		Vector3 punch;
		punch.x = Random.Range(0.35f, 0.45f);
		punch.y = Random.Range(0.35f, 0.45f);
		punch.z = 0;
		iTween.PunchScale( go, new Hashtable(){ {"x", punch.x}, {"y", punch.x}, {"name", "PunchScale"}, {"time", 0.75f} } );
		
		punch.x = 0;
		punch.y = 0;
		punch.z = Random.Range(-20f, 20f);
		iTween.PunchRotation( go, new Hashtable(){ {"z", punch.z}, {"name", "PunchRot"}, {"time", 1.0f} } );
	}
}

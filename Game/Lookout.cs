using System;
using UnityEngine;

/// <summary>
/// The tutorials' lookout soldier, on the first child of a lookout prefab the scene instantiates.
/// It sleeps at its post or stands alert, talks through the scene's SoldierTalk, and at the end
/// runs off to the fortress (StartFlee) or slips away after a delay (StartHide); either way the
/// whole prefab is destroyed when it is gone, so the scene's reference turns null.
/// </summary>
[Serializable]
public class Lookout : Soldier
{
	[Serializable]
	public enum LookoutState
	{
		IDLE,
		ASLEEP,
		ALERT,
		FLEE,
		HIDE
	}

	public LookoutState state = LookoutState.IDLE;
	public float fleeSpeed = 6.0f;

	private float hideDelay;
	private float targetX;

	public virtual void StartAsleep()
	{
		state = LookoutState.ASLEEP;
		CrossFade("Sleep", 0.1f);
	}

	public virtual void StartAlert()
	{
		state = LookoutState.ALERT;
		CrossFade("Runner_Idle", 0.1f);
	}

	public virtual void FaceRight()
	{
		transform.localScale = new Vector3(-1f, transform.localScale.y, transform.localScale.z);
	}

	/// <summary>Soldier rigs look left; they are mirrored on x to look right.</summary>
	public virtual void FaceLeft()
	{
		transform.localScale = new Vector3(1f, transform.localScale.y, transform.localScale.z);
	}

	/// <summary>Runs to the fortress to give the alarm, then is gone.</summary>
	public virtual void StartFlee()
	{
		EndTalk();
		state = LookoutState.FLEE;
		FaceRight();
		CrossFade("Run", 0.1f);
		targetX = FleeTarget();
	}

	/// <summary>After delay seconds the lookout leaves its post out of sight.</summary>
	public virtual void StartHide(float delay)
	{
		EndTalk();
		state = LookoutState.HIDE;
		hideDelay = delay;
	}

	public virtual float FleeTarget()
	{
		if (Fortress.instance)
			return Fortress.instance.GetPos().x;
		if (SceneDefs.instance)
			return SceneDefs.instance.vMaxScene.x + 2;
		return trans.position.x + 20;
	}

	public override void Update()
	{
		UpdateMainAnimEvents();
		switch (state) {
			case LookoutState.FLEE:
				Vector3 pos = trans.position;
				pos.x = Mathf.Min(pos.x + fleeSpeed * Time.deltaTime, targetX);
				if (SceneDefs.instance)
					pos.y = SceneDefs.instance.GetFloorHeight(pos.x);
				trans.position = pos;
				if (pos.x >= targetX)
					Remove();
				break;
			case LookoutState.HIDE:
				hideDelay -= Time.deltaTime;
				if (hideDelay <= 0)
					Remove();
				break;
		}
	}

	/// <summary>Destroys the instantiated prefab this lookout sits in.</summary>
	public virtual void Remove()
	{
		Transform root = trans.parent ? trans.parent : trans;
		state = LookoutState.IDLE;
		Destroy(root.gameObject);
	}
}

/*
 * Runs a storm cloud owned by InGameStormCloudMgr. Initialize must run first: it stores the
 * manager and index, captures the scale and disables the component. StartIdle registers collision
 * and schedules trembles, and IDLE is the only state with per-frame work. An ordinary arrow hit
 * leaves the arrow flying. A forced hit starts the attack coroutine, which shakes the camera,
 * drops collision and triggers a bolt attack through SceneDefs. StartHidden reports the cloud to
 * the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class StormyCloud : ColObject {
	[Serializable]
	public enum StormyCloudState {
		HIDDEN = 0,
		IDLE,
		ATTACK,
		COUNT
	}
	Vector3 initScale;
	public Transform trans;
	InGameStormCloudMgr mgr = null;
	int cloudIndex = -1;
	
	/// <summary>
	/// COUNT as the start value matches none of the handled states until a Start method sets one.
	/// </summary>
	public StormyCloudState state = StormyCloudState.COUNT;

	public float hideMinTime = 1f, hideMaxTime = 5f;
	float hideTime = 0;

	public float time2Tremble;
	
	public override void Awake () {	
		trans = transform;
	}

	public override void Clear () {
		// Restores the scale captured in Initialize; base.Clear is not called here.
		trans.localScale = initScale;
	}

	public virtual void Initialize(InGameStormCloudMgr _mgr, int index) {
		mgr = _mgr;
		cloudIndex = index;
		initScale = gameObject.transform.localScale;
		enabled = false;
	}

	public override void FrameUpdate () {
		switch (state) {
		case StormyCloudState.IDLE:
			UpdateIdle();
			break;
		}
	}

	public virtual void StartHidden() {
		state = StormyCloudState.HIDDEN;
		// mgr is null until Initialize runs.
		if (mgr)
			mgr.CloudDestroyed(cloudIndex);
	}

	public virtual void StartIdle () {
		animation.Play ("Stormy_Cloud_Idle");
		state = StormyCloudState.IDLE;
		
		sphereRadius = 3;
		canBeTargeted = true;
		InitializeCol(trans);
		UpdateColSector(trans.position);

		time2Tremble = UnityEngine.Random.Range(0f, 3f);
	}

	public virtual void UpdateIdle () {
		// The collision sector follows the cloud's current position on every idle frame.
		UpdateColSector (trans.position);
		time2Tremble -= Time.deltaTime;
		if (time2Tremble <= 0)
			DoTremble();
	}

	public virtual void DoTremble () {
		animation.CrossFade("Stormy_Cloud_Tremble", 0.1f);
		animation.CrossFadeQueued("Stormy_Cloud_Idle", 0.1f, QueueMode.CompleteOthers, PlayMode.StopSameLayer);
		// The next tremble waits for both clips plus up to 3 s, for example 1 + 2 + 1.5 = 4.5 s.
		time2Tremble = animation["Stormy_Cloud_Tremble"].clip.length + animation["Stormy_Cloud_Idle"].clip.length + UnityEngine.Random.Range(0f, 3f);
	}

	public virtual IEnumerator StartAttack () {
		// mgr is used without a null check, so Initialize must have run.
		InputMgr.instance.ShakeCam(mgr.shakeCamFactor);
		state = StormyCloudState.ATTACK;
		DestroyCol();
		animation.Play("Stormy_Cloud_Thunder");
		SceneDefs.instance.BoltAttack(trans.position);
		// The coroutine ends after this wait without changing state; the cloud leaves ATTACK only
		// through OnAttackComplete or another Start method.
		yield return new WaitForSeconds(animation["Stormy_Cloud_Thunder"].clip.length);
	}

	public virtual void OnAttackComplete () {
		StartHidden();
	}
	
	public override bool OnArrowHit(Arrow arrow, SphereRayHit sphereHit) {
		// The arrow is set back to flying and false is returned, so it carries on past the cloud.
		arrow.state = Arrow.ArrowState.FLYING;
		return false;
	}
	
	public override bool ForceOnArrowHit(Arrow arrow, SphereRayHit sphereHit) {
		StartCoroutine(StartAttack());
		if (arrow)
			arrow.RequestKill();
		return false;
	}

	public override bool IsOnGround () {
		return false;
	}
	
	public override Vector3 PredictPos(float timeToTarget) {
		if (!mgr)
			return trans.position;
		// The manager predicts the position from this cloud's index.
		return mgr.PredictPos(cloudIndex, timeToTarget);
	}
}

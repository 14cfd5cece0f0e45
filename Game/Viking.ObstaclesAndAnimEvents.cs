/*
 * Runs a Viking's obstacle, path, wait, step-back, retreat, push and anger states, its special
 * deaths, and the animation clips that fire timed gameplay callbacks. The viking joins one
 * Obstacle at a time and keeps a separate nextObstacle ahead of it, found through SceneDefs by
 * obstacle index, so each new search resumes after the last known index. Start methods set the
 * state and cross-fade a clip, and the matching Update methods advance that state by
 * Time.deltaTime and usually hand control back to Decide when it ends. Animation methods register
 * callbacks at fixed times in seconds into a clip through SetMainEvent or SetMainEventData.
 */
using UnityEngine;
using System.Collections;

public partial class Viking : Character
{
	/// <summary>
	/// speedMult is drawn again in 0.85–1.15 on every call. With a ram, IgnoreObstacles is true, so
	/// the recompute clears nextObstacle and leaves it null.
	/// </summary>
	public virtual void SetRam( Ram ramObj,  int index,  Vector3 initPos) {
    if(ramObj != null)
        charTrophyData.SetProp(CharTrophyData.CharTrophyProp.HAS_RAM, 1);
    ram = ramObj;
    ramIndex = index;
    trans.position = initPos;
    trans.rotation = Quaternion.identity;
    speedMult = Random.Range(0.85f, 1.15f);
    if(ramObj != null)
        RecomputeNextObstacle();
}

/// <summary>
/// Assigning the current obstacle again does nothing, so the viking is never added twice. The old
/// obstacle is left before the new one is joined. A negative AddViking result means the new
/// obstacle refused the viking, so the link is dropped.
/// </summary>
public virtual void SetObstacle( Obstacle newObstacle) {
    if(newObstacle != obstacle) {
        if(obstacle)
            obstacle.RemoveViking(this);
        obstacle = newObstacle;
        if(obstacle && obstacle.AddViking(this) < 0)
            obstacle = null;
    }
}

public virtual void ClearObstacle() {
    SetObstacle(null);
}

/// <summary>
/// The search starts one index past the current nextObstacle, so repeated calls walk forward; for
/// example, a nextObstacle at index 2 searches from 3. When obstacles are ignored, nextObstacle is
/// left as it was, not cleared.
/// </summary>
public virtual void NextObstacle() {
    int index = 0;
    if(nextObstacle)
        index = nextObstacle.GetObstacleIndex()+1;
    if(!IgnoreObstacles() && SceneDefs.instance != null)
        nextObstacle = SceneDefs.instance.GetNearestObstacle(this, index);
}

/// <summary>
/// Clearing first makes NextObstacle search from index 0 instead of past the old target.
/// </summary>
public virtual void RecomputeNextObstacle() {
    nextObstacle = null;
    this.NextObstacle();
}

public virtual bool IgnoreObstacles() {
    // A ram or a vehicle always ignores obstacles; otherwise being airborne decides.
    return ram ? true : (vehicle ? true : airborne);
}

public virtual void OnObstacleArrived() {
    if(nextObstacle)
        nextObstacle.OnVikingArrived(this);
}

public virtual void OnAddedToObstacle( Obstacle obstacle) {
    // dist is positive when the obstacle lies ahead on x. For example, an obstacle at 10 and a
    // viking at 9.9 give 0.1, which starts the step-back, while 9.97 gives 0.03 and reports ready
    // at once.
    float dist = obstacle.GetPos() - trans.position.x;
    if(dist > 0.05f)
        this.StartCoroutine_Auto(ObstacleStepBack(obstacle, dist));
    else
        obstacle.OnVikingReady(this);
}

/// <summary>
/// The search resumes after the removed obstacle's index, or from 0 if it is gone or has a negative
/// index.
/// </summary>
public virtual void OnRemovedFromObstacle( Obstacle obstacle) {
    if(!IgnoreObstacles() && SceneDefs.instance)
        nextObstacle = SceneDefs.instance.GetNearestObstacle(this, (obstacle && obstacle.GetObstacleIndex() >= 0) ? obstacle.GetObstacleIndex()+1 : 0);
    else
        nextObstacle = null;
}

public virtual IEnumerator ObstacleStepBack( Obstacle obstacle,  float correctionDist) {
	// Without a target to step back to, this only refreshes nextObstacle and never reports ready.
	if(nextObstacle == null) {
		this.NextObstacle();
		yield break;
	}
	
	this.SetState(Viking.VikingState.OBSTACLE_STEP_BACK);
	this.CrossFade("StepBack_Attack_01", 0.1f);

	Vector2 vTargetPos = new Vector2();
	vTargetPos.x = nextObstacle.GetPos();
	vTargetPos.y = SceneDefs.instance.GetFloorHeight(vTargetPos.x);

	// The tween runs linearly for exactly the clip's length, so the move and the animation end
	// together.
	float backTime = anim["StepBack_Attack_01"].length;
	iTween.MoveTo(this.gameObject, new Hashtable	{
		{"x",vTargetPos.x},
		{"y",vTargetPos.y},
		{"easeType","linear"},
		{"time",backTime}		
		});
	
	yield return new WaitForSeconds(backTime + 0.05f);
		
	// Ready is reported only if nothing changed the state during the wait and the obstacle still
	// has a valid index.
	if(state == Viking.VikingState.OBSTACLE_STEP_BACK && obstacle && obstacle.GetObstacleIndex() >= 0) {
		iTween.Stop(this.gameObject);
		obstacle.OnVikingReady(this);
	}
}

/// <summary>
/// Speeds are zeroed before braking, so DoBrake starts from movingSpeed because lockedMovingSpeed
/// is now 0. The state must be set before the coroutine starts, because its loop runs only while
/// the state matches.
/// </summary>
public virtual void StartObstacleWait( bool brake) {
	meanVelocity = Vector3.zero;
	lockedMovingSpeed = 0;
	currentSpeed = 0;
	this.CrossFade("Attack_01_Idle", run2IdleBlendTime);
	this.SetState(Viking.VikingState.OBSTACLE_WAIT);
	if(brake)
		this.StartCoroutine_Auto(DoBrake(Viking.VikingState.OBSTACLE_WAIT));
	if(obstacle)
		obstacle.OnStartWait(this);
}

/// <summary>
/// Decelerates linearly to zero over run2IdleBlendTime. For example, speed 4 with a blend time of
/// 0.25 gives an accel of -16 per second, which stops in about 15 frames at 60 fps. The loop ends
/// early if the state changes. A starting speed at or below zero ends on the first step with
/// lockedMovingSpeed 0.
/// </summary>
public virtual IEnumerator DoBrake( Viking.VikingState targetState) {
	float speed;
	if (lockedMovingSpeed != 0) {
		speed = lockedMovingSpeed;
	} else {
		speed = movingSpeed;
	}

	if(speed != 0) {
		float accel = -speed / run2IdleBlendTime;
		lockedMovingSpeed = speed;
		while(state == targetState) {
			lockedMovingSpeed += accel * Time.deltaTime;
			if(!(lockedMovingSpeed > 0f)) {
				lockedMovingSpeed = 0;
				yield break;
			}
			
			UpdateRunning();
			yield return null;
		}
	}
}

public virtual void MoveTo( float posX) {
    this.MoveTo(posX, Viking.VikingState.OBSTACLE_WAIT);
}

/// <summary>
/// onMoveToState picks what UpdateMoveTo starts on arrival.
/// </summary>
public virtual void MoveTo( float posX,  Viking.VikingState _onMoveToState) {
	this.state = Viking.VikingState.MOVE_TO;
	this.CrossFadeQueued(this.GetRunAnim(), 0.1f);
	this.moveToTarget = posX;
	this.onMoveToState = _onMoveToState;
}

public virtual void UpdateMoveTo() {
    this.UpdateRunning();
	// Arrival is tested only as x reaching the target from below, so the target is expected to lie
	// to the right. The overshoot is snapped back to the exact target.
	if(trans.position.x >= moveToTarget) {
		Vector3 pos = trans.position;
		pos.x = moveToTarget;
		trans.position = pos;

		Viking.VikingState targetState = this.onMoveToState;

		if(targetState == Viking.VikingState.OBSTACLE_WAIT) {
			this.StartObstacleWait(false);
		} else if(targetState == Viking.VikingState.RANGED_ATTACK) {
			this.StartRangedAttack();
		} else if(targetState == Viking.VikingState.BOMB_ATTACK) {
			this.StartBombAttack();
		} else if(targetState == Viking.VikingState.TAUNT) {
			// A taunt that cannot start falls back to Decide.
			if(!this.StartTaunt(true, 1))
				this.Decide();
		}
	}
}

/// <summary>
/// Only a plainly running viking that carries, rides and hides nothing, and whose push type
/// matches, may push.
/// </summary>
public override bool CanPush( VikingSpawnPoint.VikingPushType vType) {
	return state == Viking.VikingState.RUNNING 
		&& ram == null
        && bombCount <= 0
		&& camouflage == null
		&& stolenPickObj == null
        && vehicle == null
		&& vikingPushType == vType;
}

public override void OnStartPush()
{
    base.OnStartPush();
    state = Viking.VikingState.VEHICLE_PUSH;
    CrossFade("PushShield", 0.1f);
    MovSpeed = 2f;
    // A pushing viking cannot also hold a bulwark slot.
    if (vehicleBulwark != null)
        vehicleBulwark.RemoveBulwarkViking(this);
}

public virtual void UpdateVehiclePush() {
	// A lost push vehicle hands control back to Decide.
	if(!pushVehicle)
        Decide();
	else
		this.UpdatePushPos();
}

public override void OnVehiclePushDestroyed() {
	SetPushVehicle(null);
    // The death impulse points opposite to the viking's facing (-right), with magnitude 20.
    this.StartDead(new Vector2(-trans.right.x,-trans.right.y) * 20f, null, Character.DamageType.STANDARD);
}

public override void OnVehiclePushStop() {
	SetPushVehicle(null);
	this.StartWait(2.5f);
}

public override void OnVehiclePushWait() {
    base.OnVehiclePushWait();
	this.CrossFade("Attack_01_Idle", 0.33f, PlayMode.StopAll);
}

public override void OnVehiclePushResume() {
	this.StartWait(1f);
}

/// <summary>
/// The target is _stepBackDist behind on x, raised to the floor height there. The move lasts the
/// clip's length.
/// </summary>
public virtual void StartStepBack(float _stepBackDist) {
	state =  Viking.VikingState.STEP_BACK;
	this.CrossFade("StepBack_Attack_01", 0.1f);
	stepBackInitPos = new Vector2(trans.position.x, trans.position.y);
	stepBackTarget.x = stepBackInitPos.x - _stepBackDist;
	stepBackTarget.y = SceneDefs.instance.GetFloorHeight(stepBackTarget.x);

	stepBackTime = anim["StepBack_Attack_01"].length;

	stepBackCurrentTime = stepBackTime;
}

public virtual void UpdateStepBack() {
	this.stepBackCurrentTime -= Time.deltaTime;		
	if(stepBackCurrentTime <= 0f) {
		trans.position = stepBackTarget;
		this.Decide();
	} else {
		// Lerp runs from the target back toward the start by the remaining fraction. For example,
		// a total of 1 s with 0.25 s left places the viking 75% of the way to the target.
		trans.position = Vector3.Lerp(stepBackTarget, stepBackInitPos, stepBackCurrentTime/stepBackTime);
	}
}

public virtual void StartWait() {
	this.StartWait(0);
}

/// <summary>
/// A time of 0 waits forever, because UpdateWait counts down only positive times.
/// </summary>
public virtual void StartWait(float time) {
	this.StartWait(time, "Attack_01_Idle");
}

public virtual void StartWait(float time,  string anim) {
	waitTime = time;
	this.state = Viking.VikingState.WAIT;
	this.CrossFade(anim, 0.1f, PlayMode.StopAll);
}

public virtual void UpdateWait() {
	if(waitTime > 0) {	
		waitTime -= Time.deltaTime;
		if(waitTime <= 0)
			Decide();
	}
}

/// <summary>
/// A null path is ignored and the state does not change. The viking snaps onto the nearest point of
/// the path.
/// </summary>
public virtual void StartFollowPath(SimplePath _path,  System.Action<Viking> _pathEndCallback) {
	if(_path) {
		this.state = Viking.VikingState.FOLLOW_PATH;
		this.CrossFade(this.GetRunAnim(), 0.1f);
		this.path = _path;
		this.pathEndCallback = _pathEndCallback;
		path.GetNearestPoint(trans.position, pointOnPath);
		trans.position = pointOnPath.point;
	}
}

/// <summary>
/// For a unit dir, tan is 1 on flat ground and 0 when vertical, so slopes slow the viking down to
/// min(minPathSpeed, MovSpeed). For example, MovSpeed 4, minPathSpeed 2 and dir 60° from horizontal
/// give a dot of 0.5 and a speed of 3.
/// </summary>
private float ComputePathSpeed() {
	float tan = Mathf.Abs(Vector2.Dot(pointOnPath.dir, Vector2.right));
	return Mathf.Lerp(Mathf.Min(minPathSpeed, MovSpeed), MovSpeed, tan);
}

public virtual void UpdateFollowPath() {
	Viking viking = this;
	if(!path)
        Decide();
	else {
		// A true result is treated as reaching the end of the path. The position is still written
		// after the callback or Decide runs.
		if(path.MoveOnPath(pointOnPath, viking.ComputePathSpeed() * Time.deltaTime)) {
			if((object)pathEndCallback != null)
				pathEndCallback(this);
			else
				Decide();
		}
		trans.position = pointOnPath.point;
		// Crossing the path direction with back gives an up vector perpendicular to the path in
		// the XY plane.
		Vector3 newUp = Vector3.Cross(pointOnPath.dir, Vector3.back);
		FaceRight();
		UpdateUpFromGroundNormal(newUp);
	}
}

/// <summary>
/// Only horizontal distance counts. Hit positions are recorded until the target array is full, but
/// kills are counted past that.
/// </summary>
public override void ProcessBolt( BoltData data) {
	float xDiff = trans.position.x - data.pos.x;
	float xDist = Mathf.Abs(xDiff);
	if(xDist < data.radius) {
		if(data.targetCount < data.target.Length)
			data.target[data.targetCount++] = trans.position ;
		// The speed scale grows with distance, from 0.1 at the centre to 1.1 at the edge. For
		// example, xDiff 2 and radius 4 give dist 0.5, with direction normalize(2, 10, 0), mostly
		// upward.
		float dist = xDist / data.radius;
		var newFlyDir = new Vector3(xDiff, 10f, 0);
		Vector2 flyDir = new Vector2(newFlyDir.normalized.x * (dist + 0.1f) * explosionFlySpeed * data.radius, newFlyDir.normalized.y * (dist + 0.1f) * explosionFlySpeed * data.radius);
		StartDeadFly(flyDir);
		StartDeadCommon();
		data.killCount++;
	}
}

/// <summary>
/// Fire damage always goes through OnHitCommon, and this always returns false.
/// </summary>
public override bool OnBurn( float damage) {
	this.OnHitCommon(damage, new Vector3(-1,0,0), Character.DamageType.FIRE);
	return false;
}

public virtual bool StartBurningDeath( bool dieAnim) {
	// StartDeadCommon runs even when no fire FX is available and the method returns false.
	StartDeadCommon();
    SwarmItem item = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.FIRE_VIKING);
	if(item) {
		// A pending FadeKill invoke is cancelled before FadeKill is called directly.
		this.CancelInvoke("FadeKill");
		this.burnt = true;
		this.FadeKill();
		if(dieAnim)
			this.CrossFade("Die", 0.1f, PlayMode.StopAll);
		item.transform.position = trans.position;
        item = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.BURNOUT);
		if(item) {
			AudioMgr.instance.PlayClip(SoundType.BURNOUT, trans.position.x);
			item.transform.parent = trans;
			// The burnout FX follows the viking, one unit above its origin.
			item.transform.localPosition = new Vector3(0f, 1f, 0f);
		}
		return true;
	}
	return false;
}

public virtual void NukeFreeze() {
	this.burnt = true;
	this.FadeKill();
	// Speed 0.1 nearly freezes the death pose.
	anim["Die"].speed = 0.1f;
    SwarmItem item = null;
    item = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.FIRE_VIKING);
    if (item)
        item.transform.position = trans.position;
}

public virtual bool StartNukeDeath( bool dieAnim) {
	StartDeadCommon();
	CancelInvoke("FadeKill");
	if(dieAnim) {
		this.CrossFade("Die", 0.1f, PlayMode.StopAll);
		float rand = Random.Range(0.8f, 1.2f);
		// 24/30 is 0.8 s of clip at speed 1, divided by rand because the clip plays at speed rand.
		// For example, rand 1.2 makes it 0.667 s.
		this.SetMainEvent(this.NukeFreeze, 24f / rand / 30f);
		anim["Die"].speed = rand;
	}
	return true;
}

public override void ProcessExplosion( ExplosionData data) {
	// Falloff uses squared distance. For example, sqrRadius 16 and sqrDist 4 give a scale of 0.75,
	// and a fly speed of 0.85 × explosionFlySpeed × 16.
	Vector2 diff = trans.position - data.pos;
	float sqrDist = diff.sqrMagnitude;
	if(sqrDist < data.sqrRadius) {
		float sqrDistScale = (data.sqrRadius - sqrDist) / data.sqrRadius;
		Vector2 flyDir = diff.normalized * (sqrDistScale + 0.1f) * explosionFlySpeed * data.sqrRadius;
		StartDeadFly(flyDir);
		if(data.burning)
			this.StartBurningDeath(false);
		else
			this.StartDeadCommon();
		data.killCount++;
	}
}

public virtual void StartRetreat() {
	// Retreating always reveals a hidden viking first.
	this.UnhideFromCamouflage();
	this.state = Viking.VikingState.RETREAT;
	this.CrossFade(this.GetRunAnim(), 0.1f, PlayMode.StopAll);
	this.FaceLeft();
}

public virtual void UpdateRetreat() {
	Vector3 pos = trans.position;
	// A viking more than one unit past the scene's left edge has left the scene, so it counts as
	// finishing the scene and is removed.
	if(pos.x < (SceneDefs.instance.vMinScene.x - 1f)) {
		if(SceneDefs.instance != null)
            SceneDefs.instance.AddTransientStat(Profile.TransientStat.FINISH_SCENE, 1);
        this.RequestKill();
    } else {
		int index = SceneDefs.instance.GetFloorIndex(pos.x);
		// An index at the last floor sample or beyond is also treated as off the scene.
		if(index < 0 || index >= SceneDefs.instance.groundHeightSampleCount - 1) {
			if(SceneDefs.instance != null)
                SceneDefs.instance.AddTransientStat(Profile.TransientStat.FINISH_SCENE, 1);
            this.RequestKill();
        } else {

			GroundHit floorHit = SceneDefs.instance.GetFloorHit(pos.x, index);
			// Being higher above the floor than g_fStartFallingHeight switches to falling.
			if(pos.y - floorHit.height > g_fStartFallingHeight)
				this.StartJumping(true);
			else {
				this.UpdateUpFromGroundNormal(floorHit.normal);
				this.UpdateRetreatFromGround(pos, floorHit.height);
			}
		}
	}
}

/// <summary>
/// Works like SetObstacle, but the add result is not checked, and each join sets the camouflage
/// trophy flag.
/// </summary>
public virtual void SetCamouflage( Camouflage newCamouflage) {
	if(newCamouflage != camouflage) {
		if(camouflage)
			camouflage.RemoveViking(this);

		camouflage = newCamouflage;
		if(camouflage) {
			charTrophyData.SetProp(CharTrophyData.CharTrophyProp.CAMOUFLAGE, 1);
			camouflage.AddViking(this);
		}
	}
}

public virtual void ClearCamouflage() {
	SetCamouflage(null);
}

public virtual void UnhideFromCamouflage() {
	// The bush sound plays only if the viking was actually hidden.
	if(camouflage)
		AudioMgr.instance.PlayClip(SoundType.ARROW_BUSH, trans.position.x );
	this.ClearCamouflage();
	InitCol();
}

public virtual void DropRock() {
	if(carriedRock) {
		// The rock is tossed mostly upward, with x in -5..5 and y in 10..15.
		Vector3 vel = new Vector3(Random.Range(-5f, 5f), Random.Range(10f, 15f), 0);
		carriedRock.Launch(vel);
		carriedRock = null;
	}
}

public virtual void ClearCarriedRock() {
	if(carriedRock) {
		carriedRock.RequestKill();
		carriedRock = null;
	}
}

public virtual void SetCarriedRock( Rock.RockType rockType) {
	// Any previous rock is killed, not dropped.
	this.ClearCarriedRock();
	carriedRock = (Rock) SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem((int)rockType);
	// The pooled rock is detached and its scale reset before it is attached to the shield.
	carriedRock.transform.parent = null;
	carriedRock.transform.localScale = Vector3.one;
	carriedRock.StartFetched(shield);
}

public virtual string GetRunAnim() {
	// Carrying bombs or a stolen object uses the carry run.
	return !(bombCount > 0 || stolenPickObj != null) ? "Run" : "CarryRun";
}

public virtual void StartKinematic() {
	this.state = Viking.VikingState.KINEMATIC;
	this.onGround = false;
}

public virtual void OnAngry() {
    base.Enrage();
    // Each call doubles MovSpeed.
    MovSpeed *= 2f;
}

public virtual void OnAngryDecide() {
	this.Decide();
}

public virtual void Shield_Tower_Impact( float blend,  PlayMode playMode,  QueueMode queue) {
	this.CrossFadeQueued("Shield_Tower_Impact", blend, playMode, queue);
	// Each callback pairs by position with a time in seconds into the clip; the last time is the
	// full clip length.
	this.SetMainEventData(new IBltFunction[]	{
		this.OnStepOnVikingBelow,
		this.OnEventShield_Tower_Impact_End
		}, new float[]	{
		0.0333333351f,
		currentAnimState.state.clip.length
		});
}

public virtual void Shield_Tower_Init( float blend) {
	this.CrossFade("Shield_Tower_Init", blend);
	this.SetMainEvent(this.OnEventShield_Tower_Init_End, currentAnimState.state.clip.length);
}

public virtual void Shield_Tower_Jump_Viking_2( float blend) {
	this.CrossFade("Shield_Tower_Jump_Viking_2", blend);
	this.SetMainEventData(new IBltFunction[]	{
		this.OnVikingTowerSlotReorder,
		this.OnStartBuildTowerStep2,
		this.OnLinkToVikingBelow,
		this.OnStepOnViking0,
		this.OnEventShieldTowerJump_End
		}, new float[]	{
		0.233333334f,
		0.433333337f,
		0.53333336f,
		0.6f,
		currentAnimState.state.clip.length
		});
}

public virtual void Shield_Tower_Jump_Viking_3( float blend) {
	this.CrossFade("Shield_Tower_Jump_Viking_3", blend);
	// Paired times may repeat; for example, the start step and the first reorder both sit at 0.5
	// s.
	this.SetMainEventData(new IBltFunction[]	{
		this.OnStartBuildTowerStep3,
		this.OnVikingTowerSlotReorder,
		this.OnStepOnViking0,
		this.OnVikingTowerSlotReorder,
		this.OnLinkToVikingBelow,
		this.OnStepOnViking1,
		this.OnEventShieldTowerJump_End
		}, new float[]	{
		0.5f,
		0.5f,
		0.76666665f,
		1f,
		1.3f,
		1.3f,
		currentAnimState.state.clip.length
		});
}

public virtual void Shield_Tower_Jump_Viking_4( float blend) {
	this.CrossFade("Shield_Tower_Jump_Viking_4", blend);
	this.SetMainEventData(new IBltFunction[]	{
		this.OnVikingTowerSlotReorder,
		this.OnStartBuildTowerStep3,
		this.OnStepOnViking0,
		this.OnVikingTowerSlotReorder,
		this.OnStepOnViking1,
		this.OnVikingTowerSlotReorder,
		this.OnStepOnViking2,
		this.OnBuildTowerStep4Ready,
		this.OnRestoreScale,
		this.OnClimbTop,
		this.OnInvade,
		this.OnEventShieldTowerJump4_End
		}, new float[]	{
		0.16666667f,
		0.433333337f,
		0.53333336f,
		0.733333349f,
		0.933333337f,
		1.2f,
		1.46666670f,
		1.66666663f,
		1.66666663f,
		1.9f,
		2.66666675f,
		currentAnimState.state.clip.length
		});
}

public virtual void Impact_Up_Squashed( float blend) {
	this.CrossFade("Impact_Up_Squashed", blend);
	this.SetMainEventData(new IBltFunction[]	{
		this.OnSquashLimit,
		this.OnSquashEnd
		}, new float[]	{
		0.0666666701f,
		currentAnimState.state.clip.length
		});
}

public virtual void Impact_Front_Soft( float blend) {
	this.CrossFade("Impact_Front_Soft", blend);
	this.SetMainEventData(new IBltFunction[]	{
		this.OnSpawnShield,
		this.OnLastBreathEnabled
		}, new float[]	{
		0.8333333f,
		1.5f
		});
}

public virtual float RegularThrow( float blend) {
	this.CrossFade("RegularThrow", blend);
	// Returning the clip length lets the caller time the whole throw.
	this.SetMainEvent(this.OnBombAttack, 0.366666672f);
	return currentAnimState.state.clip.length;
}

public virtual float RockReload( float blend) {
	// The reload reuses the throw clip and timing with a different callback.
	this.CrossFade("RegularThrow", blend);
	this.SetMainEvent(this.OnRockReload, 0.366666672f);
	return currentAnimState.state.clip.length;
}

public virtual float StrongThrow( float blend) {
	this.CrossFade("StrongThrow", blend);
	this.SetMainEvent(this.OnBombAttack, 0.366666672f);
	return currentAnimState.state.clip.length;
}

public virtual float RangedAttack_01( float blend) {
	this.CrossFade("RangedAttack_01", blend);
	this.SetMainEvent(this.OnRangedAttack, 0.3f);
	return currentAnimState.state.clip.length;
}

public virtual float RangedAttack_02( float blend) {
	this.CrossFade("RangedAttack_02", blend);
	this.SetMainEvent(this.OnRangedAttack, 0.53333336f);
	return currentAnimState.state.clip.length;
}

public virtual void ThrownByCatapult( float blend,  float attackSpeed) {
	this.CrossFade("ThrownByCatapult", blend);
	// The clip speed is changed after the cross-fade starts.
	currentMainAnimState.speed = attackSpeed;
	this.SetMainEventData(new IBltFunction[] { 
		this.OnCatapultLoaded, 
		this.OnCatapultLaunch }, new float[] { 
		1.0666667f, 
		1.2333333f});
}

public virtual void ThrownByCatapult_FlyWithShield( float blend) {
	this.CrossFade("ThrownByCatapult_FlyWithShield", blend);
	this.SetMainEvent(this.OnStartGlide, 0.466666669f);
}

public virtual void Impact_Back_ButtDown( float blend) {
	this.CrossFade("Impact_Back_ButtDown", blend);
	this.SetMainEvent(this.OnLastBreathEnabled, 1.43333328f);
}

public virtual void Impact_Back_RollFront( float blend) {
	this.CrossFade("Impact_Back_RollFront", blend);
	this.SetMainEvent(this.OnLastBreathEnabled, 0.8f);
}

public virtual void Die( float blend) {
	this.CrossFade("Die", 0.1f, PlayMode.StopAll);
	this.SetMainEvent(this.OnLastBreathEnabled, 1.06666672f);
}

public virtual void SkateEvents() {
	this.SetMainEvent(this.OnInsideFortress, 5.2f);
}

public virtual void ToAngry() {
	this.CrossFade("To_Angry", 0.1f);
	this.SetMainEventData(new IBltFunction[] { 
		this.OnAngry, 
		this.OnAngryDecide }, new float[] { 
		1.16666663f, 
		currentAnimState.state.clip.length});
}

public virtual void OrderRetreat() {
	// A dead or airborne viking only records the order for later.
	if(this.IsAlive() && this.onGround)
		this.StartRetreat();
	else
		this.retreatOrdered = true;
}

public virtual bool StartStealObj( PickObject _pickObj) {
	// Taking an object requires empty hands and a non-null object.
	if(stolenPickObj == null && stolenPickObj != _pickObj) {
		this.SpawnShield(Vector3.up * 3f);
		stolenPickObj = _pickObj;
		if(stolenPickObj) {
			stolenPickObj.StartPicked(arm_R, -trans.right);
			stolenPickObj.OnItemNoLongerAvailable();
			this.StartRunning();
			stolenPickObj.OnStolen(this);
			// True only when the object was taken.
			return true;
		}
	}
	return false;
}

public virtual void DropStolenPickObj() {
	if(stolenPickObj) {
		stolenPickObj.StartFly();
		stolenPickObj = null;
		shieldOn = false;
	}
}

public virtual void DestroyStolenPickObj() {
	if(stolenPickObj) {
		stolenPickObj.RequestKill();
		stolenPickObj = null;
		shieldOn = false;
	}
}

public virtual bool CanPickUpObjs() {
	return state == Viking.VikingState.RUNNING
		&& ram == null
		&& stolenPickObj == null
		&& carriedRock == null
		&& bombCount <= 0;
}

/// <summary>
/// The jump is overridden with a fixed upward 12 and a forward push of 1–2.
/// </summary>
public virtual void StartAmbush() {
	this.StartJumping(false);
	this.jumpVel = new Vector3(Random.Range(1f, 2f), 12f, 0f);
}

public override bool Enrage() {
	this.StartAngry();
	// Enraging always goes through StartAngry and returns false.
	return false;
}

public virtual void StartAngry() {
	// Each viking turns angry only once: it leaves its bulwark, vehicle and camouflage, and the
	// duel is counted.
	if(this.IsAlive() && this.angry == false && state != Viking.VikingState.TO_ANGRY) {
		this.angry = true;
		this.ClearVehicleBulwark();
		if(vehicle && vehicleIndex >= 0)
			vehicle.DropViking(vehicleIndex);
		this.ClearCamouflage();
		SceneDefs.instance.AddTransientStat(Profile.TransientStat.DUEL_INITIATED, 1);
		// A running viking plays To_Angry, whose event calls OnAngry; any other state applies it
		// at once.
		if(state == Viking.VikingState.RUNNING) {
			state = Viking.VikingState.TO_ANGRY;
			this.ToAngry();
		} else
			this.OnAngry();
	}
}

public virtual void UpdateToAngry() {
    UpdateCharHeight();
}

public virtual void Teleport( Vector3 targetPos) {
	trans.position = targetPos;
	// The search would otherwise continue from the pre-teleport index.
	this.RecomputeNextObstacle();
}

public virtual bool OnTaunt() {
	var vikingType = this.vikingType;
	string tauntAnim = null;

	// Weak warriors alternate between two taunts; regular, fast and strong warriors always use the
	// second; any other type cannot taunt.
	if(vikingType == VikingSpawnPoint.VikingType.WEAK_WARRIOR) {
		if(tauntIndex == 0) {
			tauntAnim = "Taunt_Idle_01";
			tauntIndex = 1;
		} else {
			tauntAnim = "Taunt_Idle_02";
			tauntIndex = 0;
		}
	} else if(vikingType == VikingSpawnPoint.VikingType.REGULAR_WARRIOR || vikingType == VikingSpawnPoint.VikingType.FAST_WARRIOR || vikingType == VikingSpawnPoint.VikingType.STRONG_WARRIOR) {
		tauntAnim = "Taunt_Idle_02";
	} else {
		return false;
	}
	if(playTauntSound)
		 AudioMgr.instance.PlayClip(SoundType.VIKING_TAUNT, trans.position.x);
	this.CrossFade(tauntAnim, 0.1f);
	// Idle is queued to follow the taunt once it completes.
	this.CrossFadeQueued("Attack_01_Idle", 0.1f, PlayMode.StopAll, QueueMode.CompleteOthers);
	tauntWaitTime = anim[tauntAnim].clip.length;
	// A tauntCount at or below 0 adds a random 1–3 s pause to the wait.
	if(tauntCount <= 0)
		tauntWaitTime += Random.Range(1f, 3f);
	return true;
}

public virtual bool StartTaunt( bool brake) {
	// -1 is passed as the taunt count.
	return StartTaunt(brake, -1, true);
}

public virtual bool StartTaunt( bool brake,  int _tauntCount) {
    return StartTaunt(brake, _tauntCount, true);
}

}

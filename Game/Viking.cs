/*
 * Runs one attacking viking as a state machine: it is wired to its bones once on Awake, registered
 * with the spawn point on Start when it was not spawned by one, and reset by ReInit each time it
 * spawns. Each running frame samples the ground from SceneDefs, moves the viking along x, and
 * either starts a fall or jump when the floor drops away or hands off to obstacle and siege
 * checks. Jumps share jumpVel and vikingGravity through UpdateGravity, and a landing goes through
 * OnJumpEnd to Decide, which picks the next state from the retreat order, the siege managers, a
 * pushed vehicle or a taunt. SetState runs ExitState before switching, so the cleanup for the old
 * state runs, while the Start methods here assign state directly. Tower waiting and climbing run
 * as coroutines that first step the viking back with iTween to the siege manager's melee distance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public partial class Viking : Character
{

	/// <summary>
	/// Selects which helmet and shield or barrel bones InitOnceViking looks up and the rock probe
	/// length; Start also passes it to the spawn point as an int type.
	/// </summary>
	public VikingSpawnPoint.VikingType vikingType = VikingSpawnPoint.VikingType.REGULAR_WARRIOR;
	public VikingSpawnPoint.VikingPushType vikingPushType = VikingSpawnPoint.VikingPushType.PUSH_SMALL;

	/// <summary>
	/// Current behaviour; ExitState switches on it to pick the cleanup for the state being left.
	/// </summary>
	public Viking.VikingState state;
	public float MovSpeed = 1;
	/// <summary>
	/// Base speed captured once in InitOnceViking, so InitMovSpeed always offsets from it and
	/// repeated calls do not add up.
	/// </summary>
	[HideInInspector] public float initMovSpeed = 1;
	public static float minPathSpeed = 2.5f;
	float MaxSpeed = 10;
	/// <summary>
	/// currentSpeed eases toward targetSpeed in the ground update and scales both movingSpeed and
	/// the run animation speed.
	/// </summary>
	float currentSpeed = 1;
	float targetSpeed = 1;

	[HideInInspector] public float speedMult = 1;

	public bool rangeAttackEnabled;
	public bool bombAttackEnabled;
	int bombCount;

	public bool helmetOn = true;
	public bool shieldOn = true;
	public bool canJumpProjectiles = true;

	float vikingGravity;
	/// <summary>
	/// Acceleration applied each frame to jumpVel.y by UpdateGravity and UpdateFall comes from the
	/// instance field vikingGravity, not from this static.
	/// </summary>
	public static float g_VikingGravity = 19.6f;
	/// <summary>
	/// UpdateRunning starts a jump once the viking is more than this above the floor sample, e.g. y
	/// 3.7 over floor 3.0 gives 0.7 &gt; 0.5.
	/// </summary>
	public static float g_fStartFallingHeight = 0.5f;

	bool initHelmetOn = true;
	bool initShieldOn = true;
	Vector3 shieldInitTrans;

	public float jumpForce = 5.0f;
	[HideInInspector] public Transform pHierarchyRoot;
	[HideInInspector] public Transform root;
	[HideInInspector] public Transform helmet;
	[HideInInspector] public Transform head;
	[HideInInspector] public Transform torso;
	[HideInInspector] public Transform shield;
	[HideInInspector] public Transform pelvis;
	[HideInInspector] public Transform arm_L;
	[HideInInspector] public Transform hand_L;
	[HideInInspector] public Transform arm_R;
	[HideInInspector] public Transform foreArm_L;
	[HideInInspector] public Transform foreArm_R;

	[HideInInspector] public Transform colFrame;
	/// <summary>
	/// When true, UpdateGravity does not land on a floor 1 unit or more above the viking, so it
	/// keeps falling.
	/// </summary>
	bool preventLargeHeightSteps = false;
	/// <summary>
	/// Jump velocity: x moves the viking sideways, y is pulled down by gravity each frame; z is not
	/// read here.
	/// </summary>
	[HideInInspector] public Vector3 jumpVel;
	/// <summary>
	/// While true, UpdateJumping clamps x so a jump cannot carry the viking past the fortress door.
	/// </summary>
	[HideInInspector] public bool collideAgainstDoor = true;
	/// <summary>
	/// One-shot flag: Decide reads and clears it so only the next decision can start a taunt.
	/// </summary>
	[HideInInspector] public bool tauntAfterJump = false;
	public static float inVehicleColRadius = 0.33f;
	public static float explosionFlySpeed = 1.5f;

	/// <summary>
	/// Length of the forward probe used to spot rocks and projectiles; InitOnceViking sets 5.5 for
	/// fast warriors and 2.5 otherwise.
	/// </summary>
	public float rockProbeLength = 2.5f;

	public SiegeMgr siegeMgr;
	/// <summary>
	/// A value of -1 means not assigned; Decide hands the viking to a siege manager only when its
	/// index is 0 or more.
	/// </summary>
	public int towerIndex=-1;
	public int climbIndex=-1;
	public int siegeIndex=-1;

	public SiegeMgr rangedSiegeMgr;
	public int rangedSiegeIndex=-1;
	public int rangedAttackSlot=-1;
	public float rangedAttackPos;

	public SiegeMgr bombSiegeMgr;
	public int bombSiegeIndex=-1;
	public int bombAttackSlot=-1;
	public float bombAttackPos;

	bool shieldTowerProtected;

	/// <summary>
	/// While set, UpdatePosParent keeps the viking at this transform plus an offset that eases from
	/// posParentOffset to posParentOffsetTarget over posParentOffsetMaxTime seconds.
	/// </summary>
	Transform posParent;
	Vector3 posParentOffset = Vector3.zero;
	Vector3 posParentOffsetTarget = Vector3.zero;
	float posParentOffsetTime;
	float posParentOffsetMaxTime = 1;

	bool bClimbing;
	bool bTowerClimbed;
	bool bClimbTerminalVelocity;
	bool bClimbCheckHeight;
	public Vector3 scale;
	[HideInInspector] public float lockedMovingSpeed;
	[HideInInspector] public Ram ram;
	[HideInInspector] public int ramIndex;
	Bounds boundsBak;
	[HideInInspector] public Airborne airborne;
	[HideInInspector] public int airborneIndex;
	[HideInInspector] public Vehicle vehicle;
	[HideInInspector] public int vehicleIndex;
	[HideInInspector] public Vehicle vehicleBulwark;
	[HideInInspector] public int vehicleBulwarkIndex;
	public VikingCatapult vikingCatapult;
	public int vikingCatapultIndex;
	bool lastBreathEnabled;

	public float doorDestroyCounter;

	[HideInInspector] public bool avoidProjectiles = true;
	float towerCheckMaxTime = 1;
	/// <summary>
	/// Countdown that limits UpdateTowerWait to one readiness check per towerCheckMaxTime seconds.
	/// </summary>
	float currentTowerCheckTime = 1;

	public int meleeAttackType;
	public static int vikingMeleeAttackCount;

	public int rangedAttackType;

	float rangeAttackDelay;

	public int bombAttackType;

	DeadState deadState;

	float startGlideTime;
	[HideInInspector] public Vector3 catapultTarget;
	public float catapultGravity = 9.8f;
	public float catapultTime;
	public bool catapultGlide;

	Vector2 glideAccel;
	Vector2 targetGlideVel;
	bool glideFall;
	float removeShelterCounter;
	public Obstacle obstacle;
	/// <summary>
	/// Negative while the viking is not in an obstacle queue; only then does the ground update test
	/// for reaching nextObstacle.
	/// </summary>
	public int vikingQueueIndex=-1;
	public Obstacle nextObstacle;
	float run2IdleBlendTime = 0.5f;

	[HideInInspector] public VikingState onMoveToState=VikingState.OBSTACLE_WAIT;
	[HideInInspector] public float moveToTarget;
	Vector2 stepBackTarget;
	Vector2 stepBackInitPos;
	float stepBackTime;
	float stepBackCurrentTime;
	float waitTime;

	[HideInInspector] public SimplePath path;
	[HideInInspector] public PointOnPath pointOnPath;
	[HideInInspector] public float pathSpeed;
	[HideInInspector] public System.Action<Viking> pathEndCallback;

	public Camouflage camouflage;
	public int camouflageIndex = -1;

	public Rock carriedRock;
	bool retreatOrdered;

	PickObject stolenPickObj;

	float tauntWaitTime;
	int tauntCount = -1;
	bool playTauntSound = true;
	public static int tauntIndex;

	int nextVehicleCatapultIndex;
	float time2Reload;

	public override VikingSpawnPoint.VikingType GetVikingType ()
	{
		return vikingType;
	}

	/// <summary>
	/// ExitState reads the old state, so it has to run before the field is overwritten.
	/// </summary>
	public virtual void SetState (VikingState newState)
	{
		ExitState ();
		state = newState;
	}

	public virtual void ExitState ()
	{
		// Only these states have cleanup; leaving any other state does nothing here, and both
		// tower states share ExitTower.
		if (state == VikingState.TOWER_WAIT) {
			ExitTowerWait ();
		} else if (state == VikingState.MELEE_ATTACK) {
			ExitMeleeAttack ();
		} else if (state == VikingState.RANGED_ATTACK) {
			ExitRangedAttack ();
		} else if (state == VikingState.BOMB_ATTACK) {
			ExitBombAttack ();
		} else if (state == VikingState.BUILD_TOWER || state == VikingState.CLIMB_TOWER) {
			ExitTower ();
		} else if (state == VikingState.AIRBORNE) {
			ExitAirborne ();
		} else if (state == VikingState.CATAPULT_GLIDE) {
			EndGlide ();
		}
	}

	/// <summary>
	/// Checks obj itself first, then each parent in turn, returning the first Viking found or null
	/// once the root has none, so a hit on a child collider still finds its viking.
	/// </summary>
	public static Viking GetVikingComponentInAncestors (GameObject obj)
	{
		GameObject current = obj;
		while (true) {
			Viking viking = (Viking)current.GetComponent (typeof(Viking));
			if (viking) {
				return viking;
			}
			if (!current.transform.parent) {
				return null;
			}
			current = current.transform.parent.gameObject;
		}
	}

	public override void Awake ()
	{
		base.Awake ();
		InitOnceViking ();
	}

	public override void Start ()
	{
		base.Start ();
		// A viking that did not come from a spawn point registers itself with the singleton and is
		// spawned there; its position is saved and written back, so whatever WarriorSpawn does to
		// it is undone.
		if (!spawnPoint) {
			spawnPoint = VikingSpawnPoint.instance;
			int type = (int)vikingType;
			Vector3 pos = trans.position;
			VikingSpawnPoint.instance.AddExternalItem (gameObject, type);
			VikingSpawnPoint.instance.WarriorSpawn (type, false, this);
			trans.position = pos;
		}
	}

	public override void OnAnimReady ()
	{
		SetAnimMgr ((AnimMgr)GlobalObj.instance.vikingAnimMgr.GetComponent (typeof(AnimMgr)));

		// Impact clips go on layer 1 with additive blending so they play on top of the current run
		// or idle clip instead of replacing it.
		AnimationState impactState = anim ["Impact"];
		if (impactState) {
			impactState.layer = 1;
			impactState.blendMode = AnimationBlendMode.Additive;
		}
		impactState = anim ["AssaultTower_Impact"];
		if (impactState) {
			impactState.layer = 1;
			impactState.blendMode = AnimationBlendMode.Additive;
		}

		// Keeps a copy of the animation's local bounds as they are at this point.
		boundsBak = new Bounds ();
		boundsBak.center = anim.localBounds.center;
		boundsBak.size = anim.localBounds.size;
		boundsBak.extents = anim.localBounds.extents;
		boundsBak.min = anim.localBounds.min;
		boundsBak.max = anim.localBounds.max;
	}

	public virtual void  InitOnceViking ()
	{
		base.InitOnce ();
		// The null check makes the bone lookup and the initMovSpeed capture run only on the first
		// call.
		if (pHierarchyRoot == null) {
			pHierarchyRoot = transform.FindChild ("Warrior_01");
			if (pHierarchyRoot) {
				root = pHierarchyRoot.Find ("Root");

				if (vikingType==VikingSpawnPoint.VikingType.FAST_WARRIOR) {
					rockProbeLength = 5.5f;
		  			helmet = root.Find("Head_01/Helmet_Fast");
				}
				else {
					rockProbeLength = 2.5f;
		  			helmet = root.Find("Head_01/Helmet");
				}
		  		head = root.Find ("Head_01");
		  		torso = root.Find ("Torso");
		  		// Bomb carriers use the barrel bone in the shield slot, so shield handling applies
		  		// to the barrel.
		  		if ((vikingType==VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR)||(vikingType==VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR)) 
					shield = root.Find ("Barrel");
				else
					shield = root.Find ("Shield");
		  		pelvis = root.Find ("Pelvis");
		  		arm_L = root.Find ("Arm_L");
		  		arm_R = root.Find ("Arm_R");
		  		foreArm_L = arm_L.Find ("ForeArm_L");
		  		foreArm_R = arm_R.Find ("ForeArm_R");
		  		hand_L = foreArm_L.Find ("Hand_L");
		  		colFrame = root.Find ("Collision");

		  		InitCol ();

		  		// A viking with no shield bone is marked shieldless, and initShieldOn below
		  		// records that as its starting state.
		  		if (shield) shieldInitTrans = shield.localPosition;
				else shieldOn = false;
		  
		  		arrowBone = pelvis;
		  
		  		initHelmetOn = helmetOn;
		  		initShieldOn = shieldOn;
			}

			initMovSpeed = MovSpeed;
		}
	}

	public virtual void  InitMovSpeed (float minOffset, float maxOffset)
	{
		// Random.Range on floats includes both ends, e.g. initMovSpeed 1 with offsets -0.2 and 0.3
		// gives a speed between 0.8 and 1.3.
		MovSpeed = initMovSpeed + UnityEngine.Random.Range (minOffset, maxOffset);
	}

	public virtual void  InitCol ()
	{
		InitializeCol (colFrame);
	}

	public virtual void  ReInit ()
	{
		// A bomb carrier comes out with his one barrel (OnBombAttack throws it).
		bombCount = bombAttackEnabled ? 1 : 0;
		InitMatMgr ();	
		
		InitializeAnim ();
		// A viking spawned in a vehicle idles, an airborne one keeps its animation, and any other
		// one starts running.
		if (anim) {
			if (vehicle) {
				StartVehicleIdle ();
			} else if (!airborne) {
				StartRunning ();
			}		
		}

		if (spawnPoint) {
			// Fade-in spawn: the viking is moved back 1 unit and the alpha range runs from its old
			// x to one unit past it, e.g. spawned at x 10 it stands at 9 with a range of 10 to 11.
			if (spawnPoint.lastAlphaRange) {
				float a = trans.position.x;
				float b = trans.position.x - 1;
				trans.position = new Vector3 (b, trans.position.y, trans.position.z);
				matMgr.SetAlphaRange (a, trans, a + 1);
			} else if (spawnPoint.lastUnderground) {
				float y = trans.position.y - 1.33f;
				trans.position = new Vector3 (trans.position.x, y, trans.position.z);
				StartAmbush ();
			}
		}
		NextObstacle ();
	}

	public virtual void  SetPosParent (Transform target)
	{
		posParent = target;
	}

	public virtual void  SetPosParentOffset (Transform target, float time)
	{
		// The offset is kept only in x and y, so following a parent never changes the viking's
		// depth.
		posParentOffset = trans.position - target.position;
		posParentOffset.z = 0;
		posParentOffsetMaxTime = time;
		// The timer starts full so the first UpdatePosParent uses posParentOffset unchanged.
		posParentOffsetTime = posParentOffsetMaxTime;
		posParentOffsetTarget = Vector3.zero;

		SetPosParent (target);
	}

	public virtual void  SetPosParentOffsetTarget (Transform target, float time, Vector3 rootOffset)
	{
		SetPosParentOffset (target, time);
		// Adding the gap between root plus rootOffset and the target makes the root land on the
		// target at the end, e.g. target x 5, viking 3, root 3.2 gives offsets -2 and -0.2, so the
		// viking ends at 4.8.
		Vector3 targetOffset = (target.position - (root.position + rootOffset));
		targetOffset.z = 0;
		posParentOffsetTarget = posParentOffset + targetOffset;
		posParentOffsetTarget.z = 0;
	}
 
	// The follow step: the offset eases from posParentOffset to posParentOffsetTarget as
	// posParentOffsetTime runs down, and the viking stands at posParent plus it, z kept.
	public virtual void  UpdatePosParent ()
	{
		if (!posParent)
			return;
		posParentOffsetTime = Mathf.Max (0, posParentOffsetTime - Time.deltaTime);
		// The ratio falls from 1 to 0, so the lerp moves from posParentOffset to the target; with
		// a 1 s max time, 0.25 s in is 25% of the way.
		Vector3 offset = Vector3.Lerp (posParentOffsetTarget, posParentOffset, posParentOffsetTime / posParentOffsetMaxTime);
		trans.position = new Vector3 (posParent.position.x + offset.x, posParent.position.y + offset.y, trans.position.z);
	}
 
	public virtual void  Snap2Root ()
	{
	}

	public virtual float  GetFloorHeight ()
	{
		return SceneDefs.instance.GetFloorHeight (trans.position.x);
	}

	public virtual void  StartJumping (bool bApplyForceUp)
	{
		// Dead vikings never jump; other states are overwritten directly, without ExitState.
		if (state == VikingState.DEAD) {
			return;
		}
		
		state = VikingState.JUMPING;
		
		if (armor >= 0 && anim) {
			CrossFadeQueued ("Jump", 0.1f);	
		}

		if (bApplyForceUp) {
			// Forward speed is 0.75 of the current run speed, e.g. MovSpeed 2 and currentSpeed 1.5
			// give jumpVel (2.25, 5).
			jumpVel = new Vector3 (0.75f * MovSpeed * currentSpeed, jumpForce, 0);
		}
		onGround = false;
	}

	public virtual void  UpdateFall ()
	{
		// Vertical motion only, with no landing test; the caller decides when the fall ends.
		float dt = Time.smoothDeltaTime;
		jumpVel.y -= vikingGravity * dt;

		float newY = trans.position.y + jumpVel.y * dt;
		trans.position = new Vector3 (trans.position.x, newY, trans.position.z);
	}

	/// <summary>
	/// Returns true on the frame the viking lands, after snapping it to the floor height.
	/// </summary>
	public virtual bool  UpdateGravity ()
	{
		float dt = Time.smoothDeltaTime;
		jumpVel.y -= vikingGravity * dt;
		float x = trans.position.x;
		float newX = x + jumpVel.x * dt;  
		float height, heightDiff;

		float newY = trans.position.y + jumpVel.y * dt;
		trans.position = new Vector3 (trans.position.x, newY, trans.position.z);
		
		// Below the wall top, crossing the wall's x limits bounces the viking back at a third of
		// its speed and skips this frame's x step, e.g. jumpVel.x 3 becomes -0.99; a dead viking
		// also turns and reverses its movingSpeed at 0.75.
		if (trans.position.y < Fortress.instance.fortressWallTop.y) {
			if ((jumpVel.x > 0 && x < Fortress.instance.fortressWallMinVikingX && newX >= Fortress.instance.fortressWallMinVikingX)
			    || (jumpVel.x < 0 && x > Fortress.instance.fortressWallMaxVikingX && newX <= Fortress.instance.fortressWallMaxVikingX)) {
				jumpVel.x *= -0.33f;
				if (state == VikingState.DEAD) {
					FaceReverse ();
					movingSpeed *= -0.75f;
				}
			} else {
				trans.position = new Vector3 (newX, trans.position.y, trans.position.z);
			}
		} else {
			trans.position = new Vector3 (newX, trans.position.y, trans.position.z);
		}
		
		// Landing is tested only while falling, so the first rising frames of a jump from the
		// ground do not land at once.
		if (jumpVel.y < 0) {
			height = SceneDefs.instance.GetFloorHeight (trans.position.x);
			heightDiff = height - trans.position.y;

			if (heightDiff >= 0 && (!preventLargeHeightSteps || Math.Abs (heightDiff) < 1)) {
				float finalY = height;
				trans.position = new Vector3 (trans.position.x, finalY, trans.position.z);

				onGround = true;
				return true;
	  		}    
		}
		return false;
	}

	public virtual void  UpdateJumping ()
	{
		// Siege areas are checked every airborne frame, and the door clamp runs after the gravity
		// step.
		SiegeMgr.CheckSiegeArea (this);
		if (UpdateGravity ()) {
			OnJumpEnd ();
		}
		if (collideAgainstDoor) {
			float doorX = Fortress.instance.GetPos ().x;
			if (trans.position.x > doorX) {
				trans.position = new Vector3 (doorX, trans.position.y, trans.position.z);
			}
		}
	
	}

	public virtual void  OnJumpEnd ()
	{
		// A viking whose armor fell below zero lands dead instead of choosing a new action.
		if (armor < 0) {
			state = VikingState.DEAD; 
		} else {
			Decide ();	
		}	
	}

	public virtual void  Decide ()
	{
		// The flag is cleared before the early return, so a dead or busy viking still drops it.
		bool bTauntAfterJump = tauntAfterJump;
		tauntAfterJump = false;
		if (!IsAlive () || state == VikingState.DESTROYING_OBJ) {
			return;
		}
	
		if (state == VikingState.CATAPULT_FLY) {
			if (trans.position.x > Fortress.instance.GetPos ().x) {
				OnInsideFortress ();
				return;
			}
		}

		// Priority: retreat, ranged siege slot, bomb siege slot, melee siege slot, pushing a
		// vehicle, taunting, then running; a failed taunt falls back to running.
		if (retreatOrdered) {
			StartRetreat ();
		} else if (rangedSiegeMgr && rangedSiegeIndex >= 0) {
			rangedSiegeMgr.OnRangedVikingReady (this);
		} else if (bombSiegeMgr && bombSiegeIndex >= 0) {
			bombSiegeMgr.OnBombVikingReady (this);
		} else if (siegeMgr && siegeIndex >= 0) {
			siegeMgr.OnVikingReady (this);
		} else if (pushVehicle) {
			OnStartPush ();
		} else if (bTauntAfterJump) {
			if (!StartTaunt (true, 1)) {
				StartRunning ();
			}
		} else {
			StartRunning ();
		}
	}
  

	public virtual void  StartDestroyDoors ()
	{
		state = VikingState.DESTROY_DOORS;
		// The counter starts at 0, so the first UpdateDestroyDoors call already opens the doors.
		doorDestroyCounter = 0;
	}

	public virtual void  UpdateDestroyDoors ()
	{
		doorDestroyCounter -= Time.deltaTime;
		if (doorDestroyCounter <= 0) {
			Fortress.instance.OnDoorsDestroyed (DoorOpenType.OPEN_NORMAL);		      
			StartLooting ();
		}
	}

	public virtual void  StartLooting ()
	{
		state = VikingState.LOOTING;
		CrossFade (GetRunAnim (), 0.1f);
	}

	public virtual void  UpdateLooting ()
	{
		UpdateRunning ();
	}

	public virtual void  StartRunning ()
	{
		state = VikingState.RUNNING;
		if (anim)
			CrossFade (GetRunAnim (), 0.1f, PlayMode.StopAll);	
	}

	public virtual bool  AvoidProjectilesDisabled ()
	{
		// If we are too close to the obstacle, skip avoid projectile step
		if (nextObstacle && nextObstacle.GetPos () - trans.position.x < 4 || state == VikingState.MOVE_TO || camouflage || ram || vehicleBulwark || !canJumpProjectiles || !avoidProjectiles) {
			return true;
		}

		return false;
	}

	public virtual void  AvoidProjectiles ()
	{
		if (AvoidProjectilesDisabled ())
			return;
			
		// The probe runs only if the viking's collision sector was touched this frame or the last,
		// then casts along its facing from 0.75 above its feet on collision layer 1.
		if (sphereSectorIndex >= 0) {
			ColSphereMgr.ColSphereLayer layer = ColSphereMgr.instance.colLayer [0];
			int lastFrame = layer.sectors [sphereSectorIndex].lastFrame;
			if (Time.frameCount - lastFrame <= 1) {
				Vector3 ray0 = new Vector3 (trans.position.x, trans.position.y, 0);
				ray0.y += 0.75f;
	      
				SphereRayHit hit = new SphereRayHit ();
	        
				if (ColSphereMgr.instance.colLayer [1].Raycast (ray0, trans.right, hit, rockProbeLength, 0)) {
					Rock rock = (Rock)hit.obj.gameObject.GetComponentInChildren (typeof(Rock));
					if (rock) {
						rock.OnJumpOver ();
						StartJumping (true);
						AudioMgr.instance.PlayClip (SoundType.VIKING_JUMP, trans.position.x);
					}
				}
			}
		}
	}

	public virtual void  CheckProjectile (Vector2 projectilePos, float projectileRadius)
	{
		Vector2 rayOrigin = new Vector2 (trans.position.x, trans.position.y + 0.75f);
		Vector2 rayDir = new Vector2 (trans.right.x, trans.right.y);	
		Vector2 diff = projectilePos - rayOrigin;
		// Clamping the projection to 0..rockProbeLength gives the nearest point on the probe
		// segment, e.g. origin (0,0.75) facing right with a stone at (2,1) of radius 0.5 gives
		// distSqr 0.0625 < 0.25, so it jumps.
		float p = Vector2.Dot (diff, rayDir);
		Vector2 line = rayOrigin + rayDir * (Mathf.Clamp (p, 0, rockProbeLength));
		Vector2 toStone = projectilePos - line;
		float distSqr = Vector2.Dot (toStone, toStone);
		if (distSqr < projectileRadius * projectileRadius) {
			StartJumping (true);
			AudioMgr.instance.PlayClip (SoundType.VIKING_JUMP, trans.position.x);
		}
	}

	public virtual void  UpdateRunningFromGround (Vector3 currentPos, float groundHitHeight)
	{
		// trans.right.y in -1..1 maps to 0..1, so climbing slows the target speed and descending
		// raises it; flat ground gives 0.5 and a target of 1.55.
		float airFactor = ((trans.right.y + 1) * 0.5f);

		targetSpeed = Mathf.Lerp (3.0f, 0.1f, airFactor);

		currentSpeed = Mathf.Lerp (currentSpeed, targetSpeed, Time.deltaTime * 0.8f);

		movingSpeed = 0.5f * MovSpeed * currentSpeed;
		// Lerp clamps its factor, so speeds from 1 to 2 map to the animation range and 1.55 gives
		// 1.025.
		currentMainAnimState.speed = Mathf.Lerp (0.75f, 1.25f, currentSpeed - 1);		// 0,75 -> 1.25
		currentMainAnimState.speed = currentMainAnimState.speed * speedMult;
		// Once at or past the obstacle's x, the viking is aligned to the floor there before
		// OnObstacleArrived takes over.
		if (nextObstacle && vikingQueueIndex < 0) {
			float targetX = nextObstacle.GetPos ();
			if (currentPos.x >= targetX) {
				int floorIndex = SceneDefs.instance.GetFloorIndex (currentPos.x);
				if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1) {
					GroundHit hit = SceneDefs.instance.GetFloorHit (currentPos.x, floorIndex);
					UpdateUpFromGroundNormal (hit.normal);
					currentPos.y = hit.height;
				}
				OnObstacleArrived ();
			}
		}
		// A nonzero lockedMovingSpeed replaces the slope-based speed.
		trans.position = new Vector3 (currentPos.x + (lockedMovingSpeed == 0 ? movingSpeed : lockedMovingSpeed) * Time.smoothDeltaTime, groundHitHeight, currentPos.z);
	}

	public virtual void  UpdateRetreatFromGround (Vector3 currentPos, float groundHitHeight)
	{
		float airFactor = ((trans.right.y + 1) * 0.5f);

		targetSpeed = Mathf.Lerp (3.0f, 0.1f, airFactor);
	
		currentSpeed = Mathf.Lerp (currentSpeed, targetSpeed, Time.deltaTime * 0.8f);

		movingSpeed = 0.5f * MovSpeed * currentSpeed;
		currentMainAnimState.speed = Mathf.Lerp (0.75f, 1.25f, currentSpeed - 1);		// 0,75 -> 1.25
		currentMainAnimState.speed = currentMainAnimState.speed * speedMult;

		// Same speed model as running, but moving toward lower x and with no obstacle test.
		trans.position = new Vector3 (currentPos.x - (lockedMovingSpeed == 0 ? movingSpeed : lockedMovingSpeed) * Time.smoothDeltaTime, groundHitHeight, currentPos.z);
	}

	public virtual void  UpdateRunning ()
	{
		Vector3 currentPos = trans.position;
		int floorIndex = SceneDefs.instance.GetFloorIndex (currentPos.x);
		// A position outside the sampled ground removes the viking instead of moving it.
		if (floorIndex < 0 || floorIndex >= SceneDefs.instance.groundHeightSampleCount - 1) {
			RequestKill ();
			return;
		}
	  
		GroundHit hit = SceneDefs.instance.GetFloorHit (currentPos.x, floorIndex);
		if (currentPos.y - hit.height > g_fStartFallingHeight) {
			StartJumping (true);	
			AudioMgr.instance.PlayClip (SoundType.VIKING_JUMP, trans.position.x);
		} else {
			UpdateUpFromGroundNormal (hit.normal);
			UpdateRunningFromGround (currentPos, hit.height);
			AvoidProjectiles ();
		}
		SiegeMgr.CheckSiegeArea (this);
	}

	public virtual void  StartTowerWait ()
	{
		// Without a siege manager, or when already waiting, the coroutine is not started a second
		// time.
		if (!siegeMgr || state == VikingState.TOWER_WAIT) {
			return;
		}
		StartCoroutine (DoStartTowerWait ());
	}

	IEnumerator DoStartTowerWait ()
	{
		state = VikingState.TOWER_WAIT;
	
		float targetDist = siegeMgr.MeleeAttackDistance (meleeAttackType);
		float dist2Wall = siegeMgr.transform.position.x - trans.position.x;
		// The viking steps back only when more than 0.25 off the melee distance, e.g. distance
		// 1.5, wall at x 10, viking at 8 gives -0.5 and a move to 8.5.
		float correctionDist = targetDist - dist2Wall;
		if (Mathf.Abs (correctionDist) > 0.25f) {
			CrossFade ("StepBack_Attack_01", 0.1f);

			Vector2 targetPos = siegeMgr.transform.position;
			targetPos.x -= targetDist;
			targetPos.y = SceneDefs.instance.GetFloorHeight (targetPos.x);

			float backTime = anim ["StepBack_Attack_01"].length;

			iTween.MoveTo (gameObject, new Hashtable {
				{
					"x",
					targetPos.x
				},
				{
					"y",
					targetPos.y
				},
				{
					"easeType",
					"linear"
				},
				{
					"time",
					backTime
				}
			});
		
			yield return new WaitForSeconds (backTime + 0.05f);
			// If the state changed during the step back, the tween is stopped and the idle is not
			// played.
			if (state != VikingState.TOWER_WAIT) {
                iTween.Stop( gameObject );
				yield break;
			}
		}

		// fall on ground
		UpdateCharHeight ();
		CrossFade ("Attack_01_Idle", 0.1f);
	}

	public virtual void  UpdateTowerWait ()
	{
		currentTowerCheckTime -= Time.deltaTime;
		if (currentTowerCheckTime <= 0) {
			currentTowerCheckTime = towerCheckMaxTime;
			// Only a viking holding a tower slot and not yet climbing, while nobody climbs and the
			// tower is ready, asks the manager for the next climber.
			if (towerIndex >= 0 && climbIndex < 0 && siegeMgr && siegeMgr.climbingVikingIndex < 0 && siegeMgr.IsTowerReady ()) {
				siegeMgr.NextClimbingViking ();
			}
		}
	}

	public virtual void  ExitTowerWait ()
	{
		// Stops every coroutine on this component, including a DoStartTowerWait still stepping
		// back.
		StopAllCoroutines ();
	}

	public virtual void  StartClimbTower ()
	{
		if (state == VikingState.CLIMB_TOWER) {
			return;
		}
		StartCoroutine (DoStartClimbTower ());
	}

	IEnumerator DoStartClimbTower ()
	{
		state = VikingState.CLIMB_TOWER;
		// fix rotation Z
		if (Mathf.Abs (trans.eulerAngles.z) > 3.5f) {
			iTween.RotateTo (gameObject, new Hashtable {
				{
					"z",
					0
				},
				{
					"easeType",
					"linear"
				},
				{
					"time",
					0.1f
				}
			});
			yield return new WaitForSeconds (0.11f);
		}
	
		bClimbing = false;
		bTowerClimbed = false;
		bClimbTerminalVelocity = false;

		// Climbing lines up at melee attack type 0's distance, whatever meleeAttackType is.
		float targetDist = siegeMgr.MeleeAttackDistance (0);
		float dist2Wall = siegeMgr.transform.position.x - trans.position.x;
		float correctionDist = targetDist - dist2Wall;
		if (Mathf.Abs (correctionDist) > 0.25f) {
			CrossFade ("StepBack_Attack_01", 0.1f);

			Vector2 targetPos = siegeMgr.transform.position;
			targetPos.x -= targetDist;
			targetPos.y = SceneDefs.instance.GetFloorHeight (targetPos.x);
		
			float backTime = anim ["StepBack_Attack_01"].length;
			iTween.MoveTo (gameObject, new Hashtable {
				{
					"x",
					targetPos.x
				},
				{
					"y",
					targetPos.y
				},
				{
					"easeType",
					"linear"
				},
				{
					"time",
					backTime
				}
			});

			yield return new WaitForSeconds (backTime + 0.05f);
			if (state != VikingState.CLIMB_TOWER) {
                iTween.Stop(gameObject);
				yield break;
			}
		}
		StartClimbAnim ();
		// Marked off the ground once the climb animation has started.
		onGround = false;
	}

	public virtual void  StartClimbAnim ()
	{
		StartCoroutine (DoStartClimbAnim ());
	}
}

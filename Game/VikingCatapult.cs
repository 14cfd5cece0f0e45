/*
 * Drives one giant viking enemy as a state machine. It runs toward the fortress and binds to a
 * catapult, which it pushes to an attack point and then feeds with thrown vikings or rocks on a
 * repeating timer. FrameLateUpdate calls one updater per state, while animation event timelines
 * (ThrowStone, ThrowViking, CatapultImpactAnim, ToAngry) call the callbacks that move it on, such
 * as OnVikingFetch, OnAttackEnd and OnCatapultImpactEnd. The fields catapult, linked2Catapult,
 * vikingCandidate, rock and vikingQueue are shared by nearly every method, and the Decide family
 * picks the next state from them. Awake must run InitTrans first, and ReInit sets up animation,
 * skin, material and collision before StartRun.
 */
using System;
using UnityEngine;

[Serializable]
public class VikingCatapult : Character {

	/// <summary>
	/// FrameLateUpdate calls a per-state updater for most values. DESTROYING_OBJ and TO_ANGRY have
	/// no case there, so in those states only the shared per-frame work runs.
	/// </summary>
	[Serializable]
	public enum VikingCatapultState {
		IDLE = 0,
		WAIT = 1,
		MOVE_TO_ATTACK_POINT = 2, // Moving to the attacking pos. (in a given x pos)
		CATAPULT_READY = 3, // At attacking pos. (waiting for the attack)
		CATAPULT_ATTACK = 4, // Attacking
		RUN = 5, // Running
		IMPACT = 6, // Receiving an impact
		PUSH = 7,
		DEAD = 8,
		RAM = 9,	// ramming a castle
		DESTROYING_OBJ = 10,
		RETREAT = 11, // Running away from catapult
		TO_ANGRY = 12 // it just happens once (at least for now...) when angry starts.
	}

	[Serializable]
	public enum MeshType {
		FRONT = 0,
		SIDE = 1,
		MESH_COUNT = 2
	}

	[Serializable]
	public enum AttackMode {
		ATTACK_NORMAL = 0,
		ATTACK_FAST = 1,
		ATTACK_FASTER = 2,
		ATTACK_FASTEST = 3
	}

//	INSPECTOR ATTRIBUTES
	public VikingCatapultState state = VikingCatapultState.IDLE;
	public MeshType meshType = MeshType.FRONT;
	/// <summary>
	/// Gates SelectTargetViking and the viking-request start in StartCatapultReady. When it is
	/// false, every throw falls back to a stone.
	/// </summary>
	public bool vikingFetchEnabled = true;
	/// <summary>
	/// Gates only the rock pickup in OnVikingFetch, so with both fetch flags off a throw picks up
	/// nothing.
	/// </summary>
	public bool rockFetchEnabled = true;
	/// <summary>
	/// Gates both starting and ticking viking requests, and ObstacleSetup turns it back on.
	/// </summary>
	public bool vikingRequestEnabled = true;

//	PRIVATE ATTRIBUTES
	private Transform root = null;
	/// <summary>
	/// The torso bone serves as the arrow bone, the collision sphere centre, the point for
	/// collision sector updates, and the parent for sticky arrows.
	/// </summary>
	private Transform torsoUp = null;
	private Transform helmet = null;
	private Transform handR = null;
	private Transform upperArmL = null;
	private Transform foreArmL = null;
	private IkArm ik = null;
	/// <summary>
	/// Once false, UpdateJoints zeroes the helmet scale on every frame and SpawnDynamicProp never
	/// drops it again. ClearVikingCatapult restores it.
	/// </summary>
	private bool helmetOn = true;
	/// <summary>
	/// Built once by InitSkinData with one slot per MeshType. A slot stays null when the child
	/// object is missing, which SetMesh checks.
	/// </summary>
	private SkinnedMeshRenderer[] mesh = null;

//	Moving attributes
	public bool fastAttackEnabled = false;
	/// <summary>
	/// Overwritten by StartRunAnim (2, 7 or 9), StartRetreat (6), OnStartPush (2) and OnRunLoop,
	/// doubled by Enrage, and reset from initMovSpeed on clear.
	/// </summary>
	public float MovSpeed = 2.0f;
	[HideInInspector]
	public float initMovSpeed = 2.0f;
	private float MaxSpeed = 4.0f;
	/// <summary>
	/// Eased toward targetSpeed each running frame; it scales both ground speed and animation
	/// speed.
	/// </summary>
	private float currentSpeed = 1.0f;
	private float targetSpeed = 1.0f;
	/// <summary>
	/// Arrow hits lower this to Profile.GetArrowSlowdown(). UpdateRun raises it back by one per
	/// second, capped at 1, and it scales run distance and animation speed.
	/// </summary>
	private float speedMult = 1.0f;
	/// <summary>
	/// Set by Enrage and by every rock Crush call. It makes RunRamEnabled true anywhere on the map.
	/// </summary>
	private bool enraged = false;

	// Attack data
	public AttackMode attackMode = AttackMode.ATTACK_NORMAL; // N, F, FF, FFF
	public static float arrowDamage = 0.1f;
	public static float rockDamage = 1.0f;
	[HideInInspector]
	public Catapult catapult = null;
	/// <summary>
	/// The rock held in the right hand between OnVikingFetch and OnCatapultRockRelease, or until
	/// dropped.
	/// </summary>
	private Rock rock = null;
	/// <summary>
	/// Cached in OnAnimReady from the ThrowViking and ThrowStone clips. Each stays 0 if its clip is
	/// missing.
	/// </summary>
	private float vikingLength = 0;
	private float stoneLength = 0;
	private GameObject leftHandObj = null;
	[NonSerialized]
	public static float[] attackModeSpeed = {1.0f, 1.0f,  1.15f, 1.25f};
	private GameObject ikArmObj = null;
	private IkArm ikArm = null;
	/// <summary>
	/// A negative value switches off automatic attacks and viking requests, since each use checks
	/// attackDelay &gt;= 0.
	/// </summary>
	public float attackDelay = 1.5f;	// static delay + (animLength - targetTime(delay))
	/// <summary>
	/// Extra wait added after the shorter of the two throw clips so that either kind of throw plus
	/// its wait spans the same time. Set in StartCatapultAttack.
	/// </summary>
	private float attackDelayOffset = 0;
	/// <summary>
	/// Period between viking requests, and requestVikingDelay below counts down to the next one.
	/// </summary>
	private float requestVikingMaxDelay = 0;
	private float requestVikingDelay = 0;
	public int maxVikings = 4;
	/// <summary>
	/// Slots for vikings spawned on request. A slot index is handed to the viking, and a null entry
	/// means the slot is free.
	/// </summary>
	public Viking[] vikingQueue = new Viking[4];
	private bool requestingVikings = false;
	/// <summary>
	/// Counts vikings that ran past the fetch point. It is reset only when a second miss stops
	/// requesting.
	/// </summary>
	private int missedVikingCount = 0;
	/// <summary>
	/// Read by UpdateRetreatFromGround, where a nonzero value replaces the computed retreat speed.
	/// </summary>
	public float lockedMovingSpeed = 0.0f;
	/// <summary>
	/// True while this viking is bound to its catapult. It controls the IK arm and snaps the x
	/// position to the catapult in UpdateMoveToAttackPointAux.
	/// </summary>
	private bool linked2Catapult = false;
	/// <summary>
	/// Seconds left until StartCatapultAttack while in CATAPULT_READY.
	/// </summary>
	public float nextAttack = 0;
	public Viking vikingCandidate = null;
	/// <summary>
	/// Last corpse position that did not cross a fortress wall edge. UpdateDead moves back to it.
	/// </summary>
	private Vector3 prevDeadPos = Vector3.zero;
	/// <summary>
	/// Set by OnCatapultReload; OnCatapultRelease_ clears it and fires the catapult.
	/// </summary>
	public bool catapultHeld = false;

	/// <summary>
	/// base.Awake runs first so that trans exists for InitTrans. initMovSpeed keeps the inspector
	/// speed so that ClearVikingCatapult and InitMovSpeed can restore and randomise it.
	/// </summary>
	public override void Awake() {
		base.Awake();
		arrowProof = false;
		InitTrans();
		sphereRadius = 1.8f;
		initMovSpeed = MovSpeed;
		InitOnce();
	}

	/// <summary>
	/// Static, so every giant shares one countdown of damaging arrow hits before the hurt sound
	/// plays again.
	/// </summary>
	public static int nextArrowHurt = 10;

	/// <summary>
	/// Randomises around the stored base. With initMovSpeed 2 and offsets -0.5 and 0.5, MovSpeed
	/// lands between 1.5 and 2.5.
	/// </summary>
	public virtual void InitMovSpeed(float minOffset, float maxOffset) {
		MovSpeed = initMovSpeed + UnityEngine.Random.Range(minOffset, maxOffset);
	}

	/// <summary>
	/// Runs only for an instance placed without a spawn point. It adopts the shared
	/// VikingSpawnPoint, registers with it under manager index 5, and spawns through it.
	/// </summary>
	public override void Start() {
		if (!spawnPoint) {
			spawnPoint = VikingSpawnPoint.instance;
			int mgrIndex = 5;
			VikingSpawnPoint.instance.AddExternalItem(gameObject, mgrIndex);
			VikingSpawnPoint.instance.SpawnAirborneWarrior(mgrIndex, this);
		}
	}

	/// <summary>
	/// Runs once, because root is non-null afterwards. The paths must match the rig. Find returns
	/// null for a missing bone, and the chained Finds that follow would then throw.
	/// </summary>
	public virtual void InitTrans() {
		if (root == null) {
			root = trans.Find("Root");
			rootLocomotionTrans = root.Find("Hips_joint");
			torsoUp = rootLocomotionTrans.Find("Torso_joint/Torso_Up_joint");
			helmet = rootLocomotionTrans.Find("Head_joint/Helmet_joint");
			handR = rootLocomotionTrans.Find("Arm_R_Joint_joint/Forearm_R_joint/Hand_R_joint");
			upperArmL = rootLocomotionTrans.Find("Arm_L_joint");
			foreArmL = upperArmL.Find("Forearm_L_joint");
			arrowBone = torsoUp;
		}
	}

	/// <summary>
	/// Builds the renderer array once, with the Front child active and the Side child hidden.
	/// meshType is reset to FRONT so that it matches the visible renderer.
	/// </summary>
	public virtual void InitSkinData() {
		if (mesh == null) {
			meshType = MeshType.FRONT;

			mesh = new SkinnedMeshRenderer[(int)MeshType.MESH_COUNT];

			Transform tr = root.Find("Front");
			if (tr) {
				mesh[0] = (SkinnedMeshRenderer)tr.gameObject.GetComponent(typeof(SkinnedMeshRenderer));
				tr.gameObject.SetActive(true);
			}
			tr = root.Find("Side");
			if (tr) {
				mesh[1] = (SkinnedMeshRenderer)tr.gameObject.GetComponent(typeof(SkinnedMeshRenderer));
				tr.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Both impact clips go on layer 1 with blending, so PlaySecondaryAnim("Impact") overlays the
	/// main-layer clip instead of replacing it. The throw clip lengths are cached for request
	/// timing and attack offsets.
	/// </summary>
	public override void OnAnimReady() {
		SetAnimMgr((AnimMgr)GlobalObj.instance.vikingCatapultAnimMgr.GetComponent(typeof(AnimMgr)));
		AnimationState state = anim["Impact"];
		if (state) {
			state.layer = 1;
			state.blendMode = AnimationBlendMode.Blend;
		}
		state = anim["Side_Impact"];
		if (state) {
			state.layer = 1;
			state.blendMode = AnimationBlendMode.Blend;
		}
		state = anim["ThrowViking"];
		if (state)
			vikingLength = state.length;
		state = anim["ThrowStone"];
		if (state)
			stoneLength = state.length;
	}

	/// <summary>
	/// Order matters: the material manager needs the mesh array from InitSkinData, and collision
	/// needs torsoUp from InitTrans. StartRun switches to the side mesh and running animation.
	/// </summary>
	public override void ReInit(Vector3 pos) {
		InitTrans();
		InitializeAnim();
		InitSkinData();
		InitMatMgr(mesh);
		InitializeCol(torsoUp);

		trans.position = pos;
		trans.rotation = Quaternion.identity;
		trans.localScale = Vector3.one;

		requestingVikings = false;

		SetMesh(MeshType.FRONT);

		StartRun();

		// When the spawn point flags lastAlphaRange, the giant is moved 1.5 units left and matMgr
		// gets the original x and x+1.5. For example, spawning at x 10 places it at 8.5 with range
		// 10 to 11.5.
		if (spawnPoint && spawnPoint.lastAlphaRange) {
			float max = trans.position.x;
			float min = trans.position.x - 1.5f;
			trans.position = new Vector3(min, trans.position.y, trans.position.z);
			matMgr.SetAlphaRange(max, trans, max +  1.5f);
		}
	}

	public override void Clear() {
		base.Clear();
		ClearVikingCatapult();
	}

	/// <summary>
	/// Unlinking first destroys the IK helpers. The held object is dropped before the queue is
	/// cleared, and coroutines are stopped before the speed, armour flags and rage are reset to
	/// defaults.
	/// </summary>
	public virtual void ClearVikingCatapult() {
		Link2Catapult(false);
		fastAttackEnabled = false;
		SetState(VikingCatapultState.DESTROYING_OBJ);

		helmetOn = true;
		OnFetchedObjDrop();
		ClearVikingQueue();
		ReleaseCatapult();
		DetachArrows();
		StopAllCoroutines();
		ClearCatapult();
		speedMult = 1.0f;
		MovSpeed = initMovSpeed;
		arrowProof = false;
		enraged = false;
	}

	public virtual void Link2Catapult(bool b) {
		linked2Catapult = b;
		// Turning the link on or off also creates or destroys the IK arm, so the two always change
		// together.
		EnableIK(linked2Catapult);
	}

	/// <summary>
	/// Enabling builds the IK objects only when the catapult has a push handle and no helper exists
	/// yet, so repeated calls do nothing. Disabling destroys both helper objects.
	/// </summary>
	public virtual void EnableIK(bool b) {
		if (b) {
			if (catapult && catapult.pushHandle && leftHandObj == null) {
				// A helper transform named as the left hand joint sits at a fixed offset in
				// forearm space and is the end of the IK chain that reaches for the catapult's
				// push handle.
				leftHandObj = new GameObject("Hand_L_joint");
				leftHandObj.transform.parent = foreArmL;
				leftHandObj.transform.localPosition = new Vector3(0.4294543f, -1.088935f, 0);

				ikArmObj = new GameObject("ikArm");
				ikArmObj.transform.parent = trans;
				ikArm = ikArmObj.AddComponent(typeof(IkArm)) as IkArm;
				if (ikArm) {
					ikArm.upperArm = upperArmL;
					ikArm.forearm = foreArmL;
					ikArm.hand = leftHandObj.transform;
					ikArm.target = catapult.pushHandle;
					ikArm.IsEnabled = true;
					ikArm.debug = false;
					ikArm.idleOptimization = false;
					ikArm.Initialize();
				}
				// The holder object is left inactive, but ikArm stays assigned, and
				// FrameLateUpdate calls CalculateIK whenever ikArm is set.
				ikArmObj.SetActive(false);
			}
		}
		else {
			if (ikArmObj) {
				ikArm = null;
				GameObject.Destroy(ikArmObj);
				ikArmObj = null;
			}
			if (leftHandObj) {
				GameObject.Destroy(leftHandObj);
				leftHandObj = null;
			}
		}
	}

	/// <summary>
	/// Tells the catapult it lost its viking before dropping the reference. SetCatapult(null) does
	/// not notify it.
	/// </summary>
	public virtual void ClearCatapult() {
		if (catapult) {
			catapult.OnVikingClear();
			catapult	= null;
		}
	}

	/// <summary>
	/// Does nothing when the mesh is already active. Any switch to a mesh other than SIDE also
	/// tears down the IK arm, so pushing IK exists only with the side mesh.
	/// </summary>
	public virtual void SetMesh(MeshType _meshType) {
		if (_meshType != meshType) {
			if (mesh[(int)meshType])
				mesh[(int)meshType].gameObject.SetActive(false);
			meshType = _meshType;
			if (mesh[(int)meshType])
				mesh[(int)meshType].gameObject.SetActive(true);
			if (_meshType != MeshType.SIDE)
				EnableIK(false);
		}
	}

	/// <summary>
	/// State logic runs first, then material, root and joints, and IK last, so the arm is solved on
	/// the frame's final pose.
	/// </summary>
	public override void FrameLateUpdate() {
		UpdateMainAnimEvents();
		switch(state) {
			case VikingCatapultState.IDLE:
				break;
			case VikingCatapultState.MOVE_TO_ATTACK_POINT:
				UpdateMoveToAttackPoint();
				break;
			case VikingCatapultState.CATAPULT_READY:
				UpdateCatapultReady();
				break;
			case VikingCatapultState.CATAPULT_ATTACK:
				UpdateCatapultAttack();
				break;
			case VikingCatapultState.RUN:
			case VikingCatapultState.RAM:
				UpdateRun();
				break;
			case VikingCatapultState.PUSH:
				UpdatePush();
				break;
			case VikingCatapultState.IMPACT:
				UpdateImpact();
				break;
			case VikingCatapultState.DEAD:
				UpdateDead();
				break;
			case VikingCatapultState.WAIT:
				UpdateWait();
				break;
			case VikingCatapultState.RETREAT:
				UpdateRetreat();
				break;
		}
		matMgr.Update();
		UpdateRoot();
		UpdateJoints();

		if (ikArm)
			ikArm.CalculateIK();
	}

	/// <summary>
	/// Must follow every position change so that the collision sector used by SelectTargetViking
	/// and collision tests stays current.
	/// </summary>
	public virtual void OnColMoved() {
		UpdateColSector(torsoUp.position);
	}

	/// <summary>
	/// Reapplied on each frame, after the state update, while the helmet is off.
	/// </summary>
	public virtual void UpdateJoints() {
		if (!helmetOn)
			helmet.transform.localScale = new Vector3(0, 0, 0);
	}

	public override bool IsAlive() {
		return state != VikingCatapultState.DEAD;
	}

	/// <summary>
	/// Many transitions assign state directly and so skip ExitState.
	/// </summary>
	public virtual void SetState(VikingCatapultState newState) {
		ExitState();
		state = newState;
	}

	public virtual void ExitState() {
	}

	// Viking (Catapult) Requesting
	public virtual void StartRequestVikings() {
		// Requests start only when the fetch point lies right of the spawn point's initial x;
		// otherwise any running request cycle is switched off.
		float fortPos = VikingSpawnPoint.instance.GetInitPos().x;
		float fetchPos = GetFetchPos();
		if (fetchPos > fortPos) {
			requestingVikings = true;

			// to avoid overlapping vikings throw...
			requestVikingDelay = attackDelay + ConstData.instance.vikingCatapultFetchTime;

			// The period uses the longer throw clip plus the attack delay. For example, a viking
			// clip of 2.0, a stone clip of 2.5 and a delay of 1.5 give one request every 4.0
			// seconds.
			requestVikingMaxDelay = Mathf.Max(vikingLength, stoneLength) + attackDelay;
			lockedMovingSpeed = (fetchPos - fetchPos)/requestVikingMaxDelay;
		}
		else
			requestingVikings = false;
	}

	/// <summary>
	/// Counts down each frame. When the state does not allow a request, the period is added on top
	/// of the overshoot, which keeps the cadence. RequestNewViking resets the timer to a full
	/// period when it runs.
	/// </summary>
	public virtual void UpdateNewVikingRequest() {
		if (vikingRequestEnabled && requestingVikings && SceneDefs.instance.VikingRequestEnabled()) {
			float deltaTime = Time.deltaTime;
			requestVikingDelay -= deltaTime;
			if (requestVikingDelay <= 0) {
				requestVikingDelay += requestVikingMaxDelay;
				if (RequestNewVikingEnabled())
					RequestNewViking();
			}
		}
	}

	/// <summary>
	/// Requests are made only while at the catapult: ready, attacking, or taking a hit.
	/// </summary>
	public virtual bool RequestNewVikingEnabled() {
		switch(state) {
			case VikingCatapultState.CATAPULT_READY:
			case VikingCatapultState.CATAPULT_ATTACK:
			case VikingCatapultState.IMPACT:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Needs a free queue slot and a non-full spawn manager 0. The spawned viking is stored in the
	/// slot, told the slot index and this giant, and set running toward the fetch point.
	/// </summary>
	public virtual void RequestNewViking() {
		requestVikingDelay = requestVikingMaxDelay;
		int i = GetVikingSlot();
		if (i >= 0 && !VikingSpawnPoint.instance.IsFull(0)) {
			Viking viking = VikingSpawnPoint.instance.WarriorSpawn(0, false) as Viking;
			if (viking) {
				SceneDefs.instance.NewVikingRequested();
				AddViking(i, viking);
				viking.SetVikingCatapult(this, i);
				viking.StartRunning();
			}
		}
	}

	/// <summary>
	/// Returns the first empty slot, or -1 when all four are taken.
	/// </summary>
	public virtual int GetVikingSlot() {
		for(int i = 0; i < vikingQueue.Length; i++)
			if (vikingQueue[i] == null)
				return i;
		return -1;
	}

	public virtual void AddViking(int i, Viking viking) {
		vikingQueue[i] = viking;
	}
	public virtual void RemoveViking(int i) {
		vikingQueue[i] = null;
	}

	/// <summary>
	/// Each queued viking is detached from this giant before its slot is emptied.
	/// </summary>
	public virtual void ClearVikingQueue() {
		for(int i = 0; i < vikingQueue.Length; i++)
			if (vikingQueue[i]) {
				vikingQueue[i].ClearVikingCatapult();
				vikingQueue[i] = null;
			}
	}

	/// <summary>
	/// A queued viking whose x has passed the fetch point is released as missed. Misses add up
	/// across calls, and the second one stops requesting and resets the count.
	/// </summary>
	public virtual void CheckVikingQueue() {
		for(int i = 0; i < vikingQueue.Length; i++)
			if (vikingQueue[i])
				if (vikingQueue[i].trans.position.x > GetFetchPos()) {
					vikingQueue[i].ClearVikingCatapult();
					vikingQueue[i] = null;
					missedVikingCount++;
					if (missedVikingCount > 1) {
						requestingVikings = false;
						missedVikingCount = 0;
					}
				}
	}

	/// <summary>
	/// The x at which vikings are picked up and the point all candidate distances are measured
	/// from.
	/// </summary>
	public virtual float GetFetchPos() {
		return trans.position.x + ConstData.instance.vikingCatapultFetchOffset;
	}

	/// <summary>
	/// Drops any held object first. The blend is shorter when the side mesh was already showing.
	/// Speed and clip follow one priority: linked push walk at 2, ram run at 9, otherwise plain run
	/// at 7.
	/// </summary>
	public virtual void StartRunAnim() {
		OnFetchedObjDrop();
		
		float blend = ((meshType != VikingCatapult.MeshType.SIDE) ? 0.25f : 0.1f);

		SetMesh(VikingCatapult.MeshType.SIDE);
		if (linked2Catapult)
			MovSpeed = 2;
		else if (RunRamEnabled())
			MovSpeed = 9;
		else
			MovSpeed = 7;
		if (linked2Catapult)
			CrossFade("WalkPushCatapult", blend, PlayMode.StopAll);
		else if (RunRamEnabled())
			CrossFade("Run_Naruto", blend, PlayMode.StopAll);
		else
			Run(blend);
	}

    public virtual void StartIdleAnim() {
    	SetMesh(VikingCatapult.MeshType.FRONT);
		CrossFade("Idle", 0.33f, PlayMode.StopAll);
    }

	/// <summary>
	/// Walks unlinked toward the catapult; UpdateMoveToAttackPointAux links on arrival at the bind
	/// distance.
	/// </summary>
	public virtual void StartMoveToCatapult() {
		if (catapult) {
			state = VikingCatapultState.MOVE_TO_ATTACK_POINT;
			Link2Catapult(false);
			StartRunAnim();
		}
	}

	/// <summary>
	/// The catapult starts moving first, then the giant links at once and walks pushing it.
	/// </summary>
	public virtual void StartMoveToAttackPoint(float catapultAttackPoint) {
		if (catapult) {
			catapult.StartMoveToAttackPoint(catapultAttackPoint);
			state = VikingCatapultState.MOVE_TO_ATTACK_POINT;
			Link2Catapult(true);
			StartRunAnim();
		}
	}

	/// <summary>
	/// Linked, x is pinned behind the catapult root, and the bind distance is shortened by tilt.
	/// Parallel up vectors (dot 1) give offset 0, dot 0.8 gives 3, and dot 0.5 gives 7.5 capped to
	/// 6. Unlinked, x advances by MovSpeed*dt. Reaching a catapult owned by another viking drops it
	/// and re-decides. Reaching its own catapult snaps and links, then either starts the catapult
	/// moving or returns true if the catapult is not in its move state. Only that arrival case
	/// returns true.
	/// </summary>
	public virtual bool UpdateMoveToAttackPointAux() {
		bool ret = false;
		Vector3 newPos = new Vector3();
		if (linked2Catapult) {
			if (catapult) {
				float dot = Mathf.Abs(Vector3.Dot(trans.up, catapult.trans.up));
				float adjOffset = Mathf.Min(Mathf.Lerp(15, 0, dot), 6);
				newPos.x = catapult._root.position.x - (ConstData.instance.vikingCatapultBindDistance - adjOffset);
			}
			else
				linked2Catapult = false;
		}
		else {
			newPos.x = trans.position.x + MovSpeed*Time.deltaTime;
			if (catapult)
				if (newPos.x >= catapult._root.position.x - ConstData.instance.vikingCatapultBindDistance)
				{
					if (catapult.vikingCatapult != this) {
						catapult = null;
						NoCatapultDecide();
					}
					else {
						newPos.x = catapult._root.position.x - ConstData.instance.vikingCatapultBindDistance;
						Link2Catapult(true);
						StartRunAnim();
						if (catapult.state == Catapult.CatapultState.MOVE_TO_ATTACK_POINT)
							catapult.SetMoving(true);
						else
							ret = true;
					}
				}
		}

		// Outside the sampled ground range the height is kept; otherwise the giant follows the
		// ground height and normal.
		int floorIndex = SceneDefs.instance.GetFloorIndex(newPos.x);
		if (floorIndex < 0 || floorIndex >= SceneDefs.instance.groundHeightSampleCount - 1)
			newPos.y = trans.position.y;
		else {
			GroundHit hit = SceneDefs.instance.GetFloorHit(newPos.x, floorIndex);
			newPos.y = hit.height;
			UpdateUpFromGroundNormal(hit.normal);
		}
		newPos.z = trans.position.z;
		trans.position = newPos;

		OnColMoved();
		return ret;
	}

	public virtual void UpdateMoveToAttackPoint() {
		if (UpdateMoveToAttackPointAux()) {
			EnableIK(false);
			StartCatapultReady();
		}
	}

	/// <summary>
	/// Accepted only from MOVE_TO_ATTACK_POINT or CATAPULT_ATTACK, and the false return lets
	/// OnCatapultImpactDecide fall back to walking. The next attack time is pulled in to meet a
	/// preselected viking. For example, with distance 6, locked speed 2 and fetch time 1, time =
	/// 6/2 - 1 = 2 seconds. A result below -0.33 keeps the default delay.
	/// </summary>
	public virtual bool StartCatapultReady() {
		if (state != VikingCatapultState.MOVE_TO_ATTACK_POINT && state != VikingCatapultState.CATAPULT_ATTACK)
			return false;
		EnableIK(false);
		if (vikingFetchEnabled && vikingRequestEnabled && !requestingVikings && attackDelay >= 0)
			StartRequestVikings();
		state = VikingCatapultState.CATAPULT_READY;
		// attack param setup
		if (attackDelay >= 0) {
			nextAttack = attackDelay + attackDelayOffset;
			SelectTargetViking(nextAttack + ConstData.instance.vikingCatapultFetchTime, true);
			if (vikingCandidate && vikingCandidate.lockedMovingSpeed > 0) {
				float dist = Mathf.Abs(GetFetchPos() - vikingCandidate.trans.position.x);
				if (dist > 0) {
					float time = dist / vikingCandidate.lockedMovingSpeed - ConstData.instance.vikingCatapultFetchTime;
					if (time >= -0.33f) // time threshold with which no more adjust is done.
						nextAttack = time;
				}
			}
		}
		StartIdleAnim();

		return true;
	}

	/// <summary>
	/// Losing the catapult while waiting sends the giant to NoCatapultDecide. With a negative
	/// attackDelay it only waits.
	/// </summary>
	public virtual void UpdateCatapultReady() {
		if (catapult == null) {
			linked2Catapult = false;
			NoCatapultDecide();
		}
		else if (attackDelay >= 0) {
			UpdateNewVikingRequest();

			nextAttack -= Time.deltaTime;
			if (nextAttack <= 0)
				StartCatapultAttack();
		}
	}

	/// <summary>
	/// Scans the giant's collision sector, then lower-indexed sectors, up to
	/// vikingCatapultCheckSectorCount sectors, and stops at the first sector with a match. Within a
	/// sector it picks the valid viking whose predicted x at time2Event is closest to the fetch
	/// point, inside 15 units when preselecting or 1.75 otherwise. It returns early, without the
	/// queue check, when fetching is off or the sector index is negative; with fetching off, the
	/// previous candidate is kept.
	/// </summary>
	public virtual void SelectTargetViking(float time2Event, bool preSelect) {
		if (!vikingFetchEnabled)
			return;
		OnColMoved();
		vikingCandidate = null;
		float minDist = (preSelect ? 15 : 1.75f);
		float candidateX = 0;
		int j;
		int i;
		int sct = sphereSectorIndex;
		if (sct < 0)
			return;
		ColSphereMgr.ColSphereLayer layer = ColSphereMgr.instance.colLayer[0];
		Viking viking = null;
		for(i = 0; i < ConstData.instance.vikingCatapultCheckSectorCount; i++) {
			for(j = layer.sectors[sct].sphereCount - 1; j >= 0; j--) {
				ColObject obj = layer.sphereArray[layer.sectors[sct].objIndex[j]].obj;
				viking = (Viking)obj.gameObject.GetComponent(typeof(Viking));
				if (viking && viking.ValidCatapultCandidate(NeedGliding())) {
					Vector3 vikingPred = viking.PredictPos(time2Event);
					float dist = Mathf.Abs(GetFetchPos() - vikingPred.x);
					if (dist < minDist) {
						minDist = dist;
						candidateX = viking.trans.position.x;
						vikingCandidate = viking;
					}
				}
			}
			if (vikingCandidate)
				break;
			if (--sct < 0)
				break;
		}

		// A preselected viking keeps its own speed. Otherwise its speed is locked to reach the
		// fetch point in time; for example, 3 units over a 1 second fetch time gives 3.
		if (vikingCandidate) {
			if (preSelect)
				vikingCandidate.lockedMovingSpeed = vikingCandidate.MovSpeed;
			else
				vikingCandidate.lockedMovingSpeed = Mathf.Abs(GetFetchPos() - candidateX) / time2Event;
		}

		CheckVikingQueue();
	}

	/// <summary>
	/// Unlocks the candidate's speed so it moves freely again.
	/// </summary>
	public virtual void ReleaseVikingCandidate() {
		if (vikingCandidate) {
			vikingCandidate.lockedMovingSpeed = 0;
			vikingCandidate = null;
		}
	}

	/// <summary>
	/// Forces a given viking as the target without checking the current state. The locked speed is
	/// signed: with the fetch point at 20, the viking at 18 and fetch time 0.5 it is 4, and a
	/// viking past the fetch point gets a negative speed.
	/// </summary>
	public virtual void StartCatapultAttack(Viking viking) {
		if (viking) {
			vikingCandidate = viking;
			vikingCandidate.lockedMovingSpeed = (GetFetchPos() - vikingCandidate.trans.position.x)/ConstData.instance.vikingCatapultFetchTime;
			if (Mathf.Abs(vikingCandidate.lockedMovingSpeed) > 0.05f && vikingCandidate.state != Viking.VikingState.RUNNING)
				vikingCandidate.StartRunning();
			state = VikingCatapultState.CATAPULT_ATTACK;
			ThrowViking(0.1f);
		}
	}

	/// <summary>
	/// Throws a viking when a candidate is within 1.75 units at fetch time, otherwise a stone. With
	/// a viking clip of 2.0 and a stone clip of 2.5, a viking throw adds 0.5 to the next wait and a
	/// stone throw adds 0.
	/// </summary>
	public virtual void StartCatapultAttack() {
		// Select target viking if it's possible
		SelectTargetViking(ConstData.instance.vikingCatapultFetchTime, false);
		state = VikingCatapultState.CATAPULT_ATTACK;
		if (vikingCandidate) {
			ThrowViking(0.1f);
			attackDelayOffset = Mathf.Max(stoneLength - vikingLength, 0);
		}
		else {
			ThrowStone(0.1f);
			attackDelayOffset = Mathf.Max(vikingLength - stoneLength, 0);
		}
	}

	/// <summary>
	/// The throw itself runs on animation events. Each frame here only handles a lost catapult and
	/// keeps requests ticking.
	/// </summary>
	public virtual void UpdateCatapultAttack() {
			if (catapult == null) {
				linked2Catapult = false;
				NoCatapultDecide();
			}
			else {
				UpdateNewVikingRequest();
			}
	}

	/// <summary>
	/// The vector's length is the hit force. Only a strong head-on hit uses the strong front
	/// animation. On the front mesh a side hit picks one of two stone-impact clips at about even
	/// odds and drops the held object. On the side mesh, a hit with force above 10 coming against
	/// trans.right plays Run_Impact; anything else switches to the front mesh. Every branch ends in
	/// OnCatapultImpactEnd.
	/// </summary>
	public virtual void StartImpact(Vector3 impactDir) {
		float force = impactDir.magnitude;
		impactDir /= force;
		float dot = Vector3.Dot(impactDir, trans.up);
		float adsDot = Mathf.Abs(dot);
		state = VikingCatapultState.IMPACT;
		StopAllCoroutines();
		// A hit stops viking requests and any pushing before the reaction animation starts.
		requestingVikings = false;

		OnStopPushingCatapult();
		SetPushVehicle(null);
		if (dot <= -ConstData.instance.squashImpactCos && force > ConstData.instance.squashMagnitude) { // impact from front (attacking)
			float blend = (meshType != VikingCatapult.MeshType.FRONT) ? 0.25f : 0.1f;
			SetMesh(VikingCatapult.MeshType.FRONT);
			CatapultImpactAnim("Impact_Strong_Up", blend);
		}
		else {	// impact from side
			if (meshType == VikingCatapult.MeshType.FRONT) {
				// use idle impact
				CatapultImpactAnim(UnityEngine.Random.Range(0, 1.0f) <= 0.5f ? "Impact_Stone_02" : "Impact_Stone", 0.1f);
				OnFetchedObjDrop();
			}
			else {
				float dotImpactRight = Vector3.Dot(impactDir, trans.right);
				if (force > 10.0f  && dotImpactRight < -0.7f) {
					CatapultImpactAnim("Run_Impact", 0.1f);
				}
				else {
					SetMesh(MeshType.FRONT);
					CatapultImpactAnim(UnityEngine.Random.Range(0, 1.0f) <= 0.5f ? "Impact_Stone_02" : "Impact_Stone", 0.25f);
				}
			}
		}
	}

	/// <summary>
	/// Keeps the giant on the ground while the impact animation plays. The attack timer keeps
	/// running but stops at zero.
	/// </summary>
	public virtual void UpdateImpact() {
		Vector3 currentPos = trans.position;
		int floorIndex = SceneDefs.instance.GetFloorIndex( currentPos.x );
		if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1)
		{
			GroundHit hit = SceneDefs.instance.GetFloorHit( currentPos.x, floorIndex );

			// Make him lay down altway...
			currentPos.y = hit.height;
			trans.position = currentPos;
			OnColMoved();
		}

		UpdateNewVikingRequest();
		nextAttack -= Time.deltaTime;
		if (nextAttack <= 0)
			nextAttack = 0;
	}

	public virtual void OnImpactEnd() {
		Decide();
	}

	/// <summary>
	/// Priority: push vehicle first, then a linked catapult (resume ready), then an unlinked
	/// catapult (walk to it), else NoCatapultDecide.
	/// </summary>
	public virtual void Decide() {
		if (pushVehicle)
			OnStartPush();
		else if (catapult) {
			if (linked2Catapult)
				StartCatapultReady();
			else
				StartMoveToCatapult();
		}
		else 
			NoCatapultDecide();
	}

	/// <summary>
	/// Runs left at speed 6, dropping whatever it held.
	/// </summary>
	public virtual void StartRetreat() {
		state = VikingCatapultState.RETREAT;
		OnFetchedObjDrop();
		MovSpeed = 6;
		Run(0.1f);
		FaceLeft();
	}

	/// <summary>
	/// Uses the running slope model on a flat run: right.y 0 gives a target of 1.55, right.y 1
	/// gives 0.1, and right.y -1 gives 3. currentSpeed eases toward it at 0.8 per second of frame
	/// time. Animation speed maps currentSpeed 1 to 2 onto 0.75 to 1.25, so 1.55 gives 1.025. The
	/// giant moves left, and a nonzero lockedMovingSpeed overrides the computed speed.
	/// </summary>
	public virtual void UpdateRetreatFromGround(Vector3 currentPos, float groundHitHeight) {
		float speedRatio = MovSpeed / MaxSpeed;
		speedRatio *= speedRatio;
		float dot = (trans.right.y + 1.0f) * 0.5f;
		targetSpeed = Mathf.Lerp(3, 0.1f, dot);
		currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, Time.deltaTime*0.8f);	// detail adj.
		movingSpeed = 0.5f * MovSpeed * currentSpeed;

		currentMainAnimState.speed = Mathf.Lerp(0.75f, 1.25f, currentSpeed - 1);
		// light speed effect
		currentMainAnimState.speed = currentMainAnimState.speed * speedMult;

		trans.position = new Vector3(currentPos.x - ((lockedMovingSpeed == 0) ? movingSpeed : lockedMovingSpeed) * Time.smoothDeltaTime, groundHitHeight, currentPos.z);
	}

	/// <summary>
	/// Removed once more than 2 units left of the scene's minimum x, or when outside the sampled
	/// ground.
	/// </summary>
	public virtual void UpdateRetreat() {
		Vector3 currentPos = trans.position;
		if (currentPos.x < SceneDefs.instance.vMinScene.x - 2) {
			Kill();
		}
		else {
			int floorIndex = SceneDefs.instance.GetFloorIndex(currentPos.x);
			if (floorIndex < 0 || floorIndex >= SceneDefs.instance.groundHeightSampleCount - 1) {
				Kill();
			}
			else {
				GroundHit hit = SceneDefs.instance.GetFloorHit( currentPos.x, floorIndex );
				UpdateUpFromGroundNormal(hit.normal);

				UpdateRetreatFromGround(currentPos, hit.height);
				OnColMoved();
			}
		}
	}

	public override int GetPoints() {
		return base.GetPoints() + ConstData.instance.largeVikingKillPoints;
	}

	/// <summary>
	/// The stat and StartCharDead happen only on the first death; the rest repeats on every call.
	/// The catapult is told of the death before ClearCatapult drops it. OnCatapultRelease cannot
	/// restart an attack here, because StartCatapultReady rejects DEAD. With the side mesh and a
	/// known direction, a hit along trans.right plays Side_DieFront; otherwise up.x picks the clip.
	/// Armour -1 and the debris layer keep it out of later hit logic, and fade removal follows
	/// after 3 seconds.
	/// </summary>
	public virtual void StartDead(Vector3 dir, bool computeDeathDir, DamageType damageType) {
		if (state != VikingCatapultState.DEAD) {
			SaveData.instance.AddGiantVikingStat(1);
			StartCharDead();
		}
		EnableIK(false);
		anim.Stop();
		OnStopPushingCatapult();

		if (catapult)
			catapult.OnVikingDead();

		SetPushVehicle(null);
		state = VikingCatapultState.DEAD;
		ReleaseVikingCandidate();
		OnCatapultRelease();
		OnFetchedObjDrop();
		ClearVikingQueue();

		if (meshType == MeshType.SIDE) {
			if (computeDeathDir) {
				float dot = Vector3.Dot(dir.normalized, trans.right);
				if (dot >= 0)
					CrossFade("Side_DieFront", 0.1f, PlayMode.StopAll);
				else
					CrossFade("Side_Die", 0.1f, PlayMode.StopAll);
			}
			else
				CrossFade((trans.up.x > 0) ? "Side_DieFront" : "Side_Die", 0.1f, PlayMode.StopAll);
		}
		else
			CrossFade("Die", 0.1f, PlayMode.StopAll);
		AudioMgr.instance.PlayClip(SoundType.LARGE_VIKING_KILL, trans.position.x);

		InvokeFadeKill(3.0f);

		StopAllCoroutines();
		armor = -1;
		SetLayer(GlobalObj.instance.debrisLayer);
		DestroyCol();
		ClearCatapult();
		prevDeadPos = trans.position;
	}

	/// <summary>
	/// Glues the body to the ground. Below the wall top, a step that crosses the left wall edge
	/// going right, or the right edge going left, is undone back to prevDeadPos. This is the same
	/// test as CheckWallCol.
	/// </summary>
	public virtual void UpdateDead() {
		Vector3 currentPos = trans.position;
		int floorIndex = SceneDefs.instance.GetFloorIndex(currentPos.x);
		if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1) {
			GroundHit hit = SceneDefs.instance.GetFloorHit( currentPos.x, floorIndex );
			// Make him lay down altway...
			currentPos.y = hit.height;
			trans.position = currentPos;

			UpdateUpFromGroundNormal(hit.normal);
			OnColMoved();

			if (trans.position.y < Fortress.instance.fortressWallTop.y) {
				if (prevPos.x < Fortress.instance.fortressWallMinLargeVikingX && trans.position.x >= Fortress.instance.fortressWallMinLargeVikingX)
					trans.position = prevDeadPos;
				else if (prevPos.x > Fortress.instance.fortressWallMaxLargeVikingX && trans.position.x <= Fortress.instance.fortressWallMaxLargeVikingX)
					trans.position = prevDeadPos;
				else
					prevDeadPos = trans.position;
			}
			else
				prevDeadPos = trans.position;
		}
	}

	/// <summary>
	/// Only a catapult that is still moving to its attack point is stopped and unlinked.
	/// </summary>
	public virtual void OnStopPushingCatapult() {
		if (catapult && catapult.state == Catapult.CatapultState.MOVE_TO_ATTACK_POINT) {
			catapult.SetMoving(false);
			Link2Catapult(false);
		}
	}

	public virtual void StartIdle() {
		state = VikingCatapultState.IDLE;
	}

	public virtual void StartRun() {
		state = VikingCatapultState.RUN;
		StartRunAnim();
	}

	/// <summary>
	/// Effective speed is MovSpeed*speedMult. With MovSpeed 7, speedMult 1 and currentSpeed settled
	/// at 1.55 on flat ground, the giant moves 0.5*7*1.55 = 5.425 units per second. Position uses
	/// smoothDeltaTime, while easing uses deltaTime.
	/// </summary>
	public virtual void UpdateRunningFromGround(Vector3 currentPos, float groundHitHeight) {
		float RealMovSpeed = MovSpeed * speedMult;
		float speedRatio = RealMovSpeed / MaxSpeed;
		speedRatio *= speedRatio;

		float dot = (trans.right.y + 1.0f) * 0.5f;
		targetSpeed = Mathf.Lerp(3, 0.1f, dot);
		currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, Time.deltaTime*0.8f);	// detail adj.
		movingSpeed = 0.5f * RealMovSpeed * currentSpeed;

		currentMainAnimState.speed = Mathf.Lerp(0.75f, 1.25f, currentSpeed - 1);
		// light speed effect
		currentMainAnimState.speed = currentMainAnimState.speed * speedMult;

		trans.position = new Vector3(currentPos.x + movingSpeed * Time.smoothDeltaTime, groundHitHeight, currentPos.z);
	}

	/// <summary>
	/// Outside the sampled ground the giant is removed. Otherwise the checks run in order. Within
	/// 6.5 units of an invadable fortress whose door one ram would break, it enters RAM. When doors
	/// are open and it is past the door, it invades and stops if that killed it. Within 1.5 units
	/// it rams, and it bounces back unless the door would fall to one ram. In RAM the first test
	/// fails, so the 1.5 unit ram still applies.
	/// </summary>
	public virtual void UpdateRun() {
		Vector3 currentPos = trans.position;
		int floorIndex = SceneDefs.instance.GetFloorIndex(currentPos.x);
		if (floorIndex < 0 || floorIndex >= SceneDefs.instance.groundHeightSampleCount - 1) {
			Kill();
		}
		else {
			GroundHit hit = SceneDefs.instance.GetFloorHit( currentPos.x, floorIndex );
			UpdateUpFromGroundNormal(hit.normal);

			UpdateRunningFromGround(currentPos, hit.height);
			OnColMoved();

			if (Fortress.instance.GetPos().x - trans.position.x <= 6.5f && 
				Fortress.instance.canBeInvaded && 
				Fortress.instance.GetDoorHP() <= ConstData.instance.vikingCatapultRamDamage && 
				state != VikingCatapultState.RAM) {
				StartRam();
			}
			else if (SceneDefs.instance.openDoors) {
				if (trans.position.x > Fortress.instance.GetOpenDoorPos().x) {
					Fortress.instance.OnInvaded(this);
					if (!IsAlive())
						return;
				}
			}
			else if (Fortress.instance.GetPos().x - trans.position.x <= 1.5f) {
				if (!Fortress.instance.canBeInvaded || Fortress.instance.GetDoorHP() > ConstData.instance.vikingCatapultRamDamage)
					StartImpact(-trans.right * 20);
				OnRam();
			}
			// Recovery from arrow slowdown: 0.5 returns to 1 after half a second.
			if (speedMult < 1.0f) {
				speedMult += Time.deltaTime;
				if (speedMult > 1.0f)
					speedMult = 1.0f;
			}
		}
	}

	public virtual void StartRam() {
		state = VikingCatapultState.RAM;
	}

	/// <summary>
	/// The thud plays for every arrow. A damaging hit counts down the shared nextArrowHurt and
	/// plays the hurt sound at zero, then picks a new count of 5 to 14. Sticky arrows are parented
	/// to the torso and pushed 1.1 along their right axis; other arrows ricochet. Returns true only
	/// when damage was applied.
	/// </summary>
	public override bool OnArrowHit(Arrow arrow, SphereRayHit sphereHit) {
		AudioMgr.instance.PlayArrowImpactThud(trans.position.x);

		bool playHitSound = false;
		if (base.OnArrowHit(arrow, sphereHit)) {
			if (OnArrowHit(arrow) && torsoUp != null) { // atribute damage & explode if needed
				if (nextArrowHurt <= 0) {
					AudioMgr.instance.PlayClip(SoundType.LARGE_VIKING_HURT, trans.position.x);
					nextArrowHurt = UnityEngine.Random.Range(5, 15);
				}
				else
					nextArrowHurt--;					
				
				if (arrow.Sticky()) {
					arrow.trans.parent = torsoUp;
					arrow.trans.position = arrow.trans.position + arrow.trans.right * 1.1f;
				}
				else
					arrow.StartRicochet(sphereHit.point, sphereHit.point);
				playHitSound = true;
			}
			else	// arrow has no damage
				arrow.StartRicochet(sphereHit.point, sphereHit.point, false);
		}
		return playHitSound;
	}

	/// <summary>
	/// Damage is 0.1 times the arrow's multiplier. An arrow kill is reported whenever armour ends
	/// at or below zero.
	/// </summary>
	public override bool OnArrowHit(Arrow pArrow) {
		bool b = OnHitCommon(arrowDamage * pArrow.arrowDamageMult, (Vector3)pArrow.velocity.normalized, pArrow.GetDamageType());
		if (armor <= 0)
			SceneDefs.instance.OnArrowKill(trans.position, pArrow);
		return b;
	}

	/// <summary>
	/// Has no effect once dead. Each hit slows the giant and lowers armour. A survivor plays the
	/// layer 1 Impact overlay from OnAnimReady, and otherwise the giant dies facing along
	/// trans.right with the direction not computed.
	/// </summary>
	public override bool OnHitCommon(float damage, Vector3 hitVel, DamageType damageType) {
		if (IsAlive()) {
			if (matMgr != null)
				matMgr.StartHighlight();
			speedMult = Mathf.Min(speedMult, Profile.GetArrowSlowdown());
			armor -= damage;
			if (armor > 0) {
				if (currentMainAnimState) {
					if (meshType == MeshType.SIDE)
						PlaySecondaryAnim("Impact", 0.1f);
					else
						PlaySecondaryAnim("Impact", 0.1f);
				}
			}
			else
				StartDead(trans.right, false, damageType);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Bees deal a tenth of their normal damage.
	/// </summary>
	public override void OnBeeAttack() {
		OnHitCommon(Bees.beeDamage * 0.1f, Vector3.left, DamageType.STING);
	}

	public override void Crush(Rock pRock, Vector3 impactDir) {
		CheckTint(pRock);
		// Rocks slower than the slow threshold explode without hurting him. With no rock, a slow
		// impact does nothing.
		if (pRock ? impactDir.magnitude >= pRock.GetSlowRockSpeed() : impactDir.magnitude >= ConstData.instance.slowRockSpeed)
			Crush(pRock, impactDir, false);
		else if (pRock)
			pRock.Explode(false);
	}

	/// <summary>
	/// Runs once per life. It releases the catapult, records both angry stats and plays To_Angry,
	/// whose events later call OnAngry then OnAngryDecide.
	/// </summary>
	public virtual void StartAngry() {
		if (IsAlive() && !angry && state != VikingCatapultState.TO_ANGRY) {
			ReleaseCatapult();
			angry = true;

			SceneDefs.instance.AddTransientStat(Profile.TransientStat.DESTROYED_BY_ARROWS_ANGRY_VIKINGS, 1);
			SceneDefs.instance.AddTransientStat(Profile.TransientStat.DESTROYED_BY_CATAPULT_ANGRY_VIKINGS, 1);

			state = VikingCatapultState.TO_ANGRY;

			ToAngry();
		}
	}

	public virtual void OnAngry() {
		Enrage();
	}

	public virtual void OnAngryDecide() {
		Decide();
	}

	/// <summary>
	/// Doubles the current MovSpeed, but the next StartRunAnim sets MovSpeed again. enraged keeps
	/// RunRamEnabled true from then on.
	/// </summary>
	public override bool Enrage() {
		angry = true;
		
		MovSpeed *= 2;
		enraged = true;
		SpawnRageFx();

		if (angryFx != null) {
			AudioMgr.instance.PlayClip(SoundType.FURIOUS_GIANT, trans.position.x);

			angryFx.transform.parent = trans;
			angryFx.transform.localPosition = new Vector3(1.3f, 2.6f, 0);
			angryFx.transform.localEulerAngles = new Vector3(0, 0, -11);
			angryFx.transform.localScale = Vector3.one;
		}
		return (true);
	}

	/// <summary>
	/// enraged is set even when the giant is dead or ramming, and hits during RAM or after death do
	/// no damage. A slow rock explodes harmlessly. A damaging rock may knock off the helmet, then
	/// either staggers the giant or kills it and credits the rock. A zero-damage rock explodes if
	/// weak, and an enraging one triggers impact and anger.
	/// </summary>
	public override void Crush(Rock pRock, Vector3 impactDir, bool spawnAllProps) {
		enraged = true;
		if (IsAlive() && state != VikingCatapultState.RAM) {
			AudioMgr.instance.PlayClip(SoundType.SOFT_ROCK_IMPACT, trans.position.x);
			float force = impactDir.magnitude;
			bool slowMoCrush = pRock ? (force < pRock.GetSlowRockSpeed()) : (force < ConstData.instance.slowRockSpeed);
			if (slowMoCrush && pRock != null) {
				pRock.Explode(false);
				return;
			}
			if (helmetOn && pRock != null && state != VikingCatapultState.DEAD)
				SpawnDynamicProp(null, ComputeDynamicPropVelocity());
			float damage = rockDamage * (!pRock ? 1 : pRock.CharDamageMultiplier());
			if (damage > 0) {
				if (matMgr != null)
					matMgr.StartHighlight();
				armor -= damage;
			}
			if (armor > 0) {
				if (damage > 0) {
					AudioMgr.instance.PlayClip(SoundType.LARGE_VIKING_HURT, trans.position.x);
					StartImpact(impactDir);
				}
				else if (pRock) {
					if (pRock.weak)
						pRock.Explode();
					if (pRock.enraging) {
						StartImpact(impactDir);
						StartAngry();
					}
				}
			}
			else {
				AudioMgr.instance.PlayClip(SoundType.LARGE_VIKING_KILL, trans.position.x);
				if (pRock != null)
					pRock.AddLargeVikingKill();
				StartDead(impactDir, true, DamageType.STANDARD);
			}
		}

		// Every rock that reaches this point is reflected. Crusher and rolling rocks keep their
		// motion; other non-kinematic rocks bounce back at a quarter speed, so x velocity 8
		// becomes -2.
		if (pRock != null) {
			pRock.Reflect();
			switch(pRock.rockType) {
				case Rock.RockType.CRUSHER_ROCK:
				case Rock.RockType.ROLLING_ROCK:
					return;
			}
			if (!pRock.rigidbody.isKinematic) {
				float f = pRock.rigidbody.velocity.x * -0.25f;
				Vector3 vel = pRock.rigidbody.velocity;
				vel.x = f;
				pRock.rigidbody.velocity = vel;
			}
		}
	}	

	/// <summary>
	/// Drops the helmet with a 25% chance, and only once.
	/// </summary>
	public virtual void SpawnDynamicProp(Arrow pArrow, Vector3 vVelocity) {
		float rnd = UnityEngine.Random.Range(0.0f, 1.0f);
		bool drop = helmetOn;

		if (drop && rnd > 0.75f) {
			helmetOn = false;
			SpawnDynamicProp(pArrow, 6, 3, helmet.transform, 1, vVelocity, false);
		}
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so this is true when enraged or when standing less than 16
	/// units left of the fortress.
	/// </summary>
	public virtual bool RunRamEnabled() {
		return (	enraged || 
					trans.position.x < Fortress.instance.GetPos().x && Fortress.instance.GetPos().x - trans.position.x < 16);
	}

	public virtual void OnBreakThroughDoorEnd() {
		StartRunAnim();
		anim.Stop("BreakThroughDoor");
	}

	/// <summary>
	/// Fired at time 0 of the Run clip. It switches to the ram run at speed 9 once RunRamEnabled
	/// holds.
	/// </summary>
	public virtual void OnRunLoop() {
		if (RunRamEnabled()) {
			MovSpeed = 9;
			CrossFade("Run_Naruto", 0.2f);
		}
	}

	/// <summary>
	/// An angry giant deals double ram damage, and the attack sound plays only when the fortress
	/// reports the hit.
	/// </summary>
	public virtual void OnRam() {
		if (Fortress.instance.OnMeleeHit(ConstData.instance.vikingCatapultRamDamage * (!angry ? 1 : 2), DoorOpenType.DESTROY_RAM))
			AudioMgr.instance.PlayClip(SoundType.LARGE_VIKING_ATTACK, trans.position.x);
	}

	/// <summary>
	/// Reacts only in catapult states. A giant still walking unlinked toward its catapult
	/// re-decides. Otherwise it switches to the side mesh and takes a 20 force hit against
	/// trans.right, which StartImpact turns into Run_Impact (force above 10, dot -1).
	/// </summary>
	public virtual void OnCatapultDestroyed() {
		switch(state) {
			case VikingCatapultState.MOVE_TO_ATTACK_POINT:
			case VikingCatapultState.CATAPULT_READY:
			case VikingCatapultState.CATAPULT_ATTACK:
				ReleaseCatapult();
				SetMesh(VikingCatapult.MeshType.SIDE);
				if (state != VikingCatapultState.MOVE_TO_ATTACK_POINT || linked2Catapult)
					StartImpact(-trans.right * 20);
				else
					NoCatapultDecide();
				break;
		}
	}

	/// <summary>
	/// A fetched viking takes priority, so only one held object is released per call.
	/// </summary>
	public virtual void OnFetchedObjDrop() {
		if (vikingCandidate) {
			vikingCandidate.OnFetchedVikingDrop();
			vikingCandidate = null;
		}
		else if (rock) {
			rock.StartDropped();
			rock = null;
		}
	}

	public virtual void OnDig() {
		AudioMgr.instance.PlayClip(SoundType.CATAPULT_DIG, trans.position.x);
	}

	/// <summary>
	/// True when the throw target lies beyond the fortress x. The target is the catapult obstacle's
	/// point when one exists, otherwise the fortress glider attack point.
	/// </summary>
	public virtual bool NeedGliding() {
		return ((catapult && catapult.catapultObstacle) ? (catapult.catapultObstacle.catapultTargetPoint.x > Fortress.instance.GetPos().x) : (Fortress.instance.gliderVikingAttackPos.x > Fortress.instance.GetPos().x));
	}

	/// <summary>
	/// Acts only during CATAPULT_ATTACK. A live candidate gets its launch target, gravity and time
	/// from the obstacle, or fortress defaults with time -1. It is moved to 0.2 in front of the
	/// right hand in z and starts its fetch at the mode speed. The catapult is then told, and the
	/// candidate released, even if it died. With no candidate a rock is taken from the rock manager
	/// into the right hand.
	/// </summary>
	public virtual void OnVikingFetch() {
		if (state == VikingCatapultState.CATAPULT_ATTACK)
			if (vikingCandidate) {
				if (vikingCandidate.IsAlive()) {
					if (catapult && catapult.catapultObstacle) {
						vikingCandidate.catapultTarget = catapult.catapultObstacle.catapultTargetPoint;
						vikingCandidate.catapultGravity = catapult.catapultObstacle.gravity;
						vikingCandidate.catapultTime = catapult.catapultObstacle.launchTime;
					}
					else {
						vikingCandidate.catapultTarget = Fortress.instance.gliderVikingAttackPos;
						vikingCandidate.catapultGravity = Viking.g_VikingGravity;
						vikingCandidate.catapultTime = -1;
					}
					vikingCandidate.catapultGlide = (vikingCandidate.catapultTarget.x > Fortress.instance.GetPos().x);
					float dstZ = handR.position.z - 0.2f;
					Vector3 vikingPos = vikingCandidate.trans.position;
					vikingPos.z = dstZ;
					vikingCandidate.trans.position = vikingPos;
					vikingCandidate.StartCatapultFetch(attackModeSpeed[(int)attackMode]);
				}
				if (catapult)
					catapult.OnVikingFetch(vikingCandidate);
				ReleaseVikingCandidate();
			}
			else if (rockFetchEnabled) {
				rock = SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem((int)Rock.RockType.AIRBORNE_ROCK) as Rock;
				if (rock) {
					rock.StartFetched(handR);
					rock.SetProjectileLayer(false);
				}
			}
	}

	public virtual void OnVikingLoad() {
	}

	/// <summary>
	/// The last event of each throw, at clip length. Normal mode restarts the ready cycle here, and
	/// faster modes have already done so.
	/// </summary>
	public virtual void OnAttackEnd() {
		if (state != VikingCatapultState.CATAPULT_READY)
			StartCatapultReady();
	}

	/// <summary>
	/// The attack mode decides which event restarts the cycle first. In ThrowStone, FASTEST
	/// restarts at OnCatapultRockRelease, FASTER at OnFasterAttackReady, FAST here and NORMAL at
	/// OnAttackEnd; later events then see CATAPULT_READY and skip.
	/// </summary>
	public virtual void OnFastAttackReady() {
		if (((int)attackMode) > 0 && state != VikingCatapultState.CATAPULT_READY)
			StartCatapultReady();
	}

	public virtual void OnFasterAttackReady() {
		if (((int)attackMode) > 1 && state != VikingCatapultState.CATAPULT_READY)
			StartCatapultReady();
	}

	public virtual void OnCatapultImpactEnd() {
		OnCatapultImpactDecide();
	}

	/// <summary>
	/// After an impact the state is IMPACT, so a linked giant's StartCatapultReady fails and it
	/// walks to the catapult instead. Arrival then links it again.
	/// </summary>
	public virtual void OnCatapultImpactDecide() {
		if (catapult) {
			if (linked2Catapult) {
				if (!StartCatapultReady())
					StartMoveToCatapult();
			}
			else
				StartMoveToCatapult();
		}
		else
			NoCatapultDecide();
	}

	/// <summary>
	/// Retreats only if the nearest obstacle is a catapult obstacle that demands it; otherwise it
	/// runs at the fortress.
	/// </summary>
	public virtual void NoCatapultDecide() {
		Obstacle o = SceneDefs.instance.GetNearestObstacle(transform.position.x, 0);
		if (o != null) {
			CatapultObstacle c = o as CatapultObstacle;
			if (c && c.GiantVikingMustRetreat()) {
				StartRetreat();
				return;
			}
		}
		StartRun();
	}

	/// <summary>
	/// Marks the catapult as held; OnCatapultRelease_ later clears the mark and fires at the mode
	/// speed.
	/// </summary>
	public virtual void OnCatapultReload() {
		catapultHeld = true;
		if (catapult)
			catapult.StartReload();
	}

	public virtual void OnCatapultRelease() {
		if (((int)attackMode) > 2 && state != VikingCatapultState.CATAPULT_READY)
			StartCatapultReady();
	}

	/// <summary>
	/// Hands the rock to the catapult, or drops it when the catapult is gone. The reference is
	/// cleared either way, so the rock is never released twice.
	/// </summary>
	public virtual void OnCatapultRockRelease() {
		if (rock) {
			if (catapult)
				catapult.SetRock(rock);
			else
				OnFetchedObjDrop();
			rock = null;
		}
		if (((int)attackMode) > 2 && state != VikingCatapultState.CATAPULT_READY)
			StartCatapultReady();
	}

	public virtual void OnCatapultRelease_() {
		if (catapultHeld) {
			catapultHeld = false;
			if (catapult)
				catapult.StartAttack(attackModeSpeed[(int)attackMode]);
		}
	}

	/// <summary>
	/// Only a running giant can be recruited, and only for hard pushes.
	/// </summary>
	public override bool CanPush(VikingSpawnPoint.VikingPushType vType) {
		return (state == VikingCatapultState.RUN && vType == VikingSpawnPoint.VikingPushType.PUSH_HARD);
	}

	public override void OnStartPush() {
		base.OnStartPush();
		state = VikingCatapultState.PUSH;
		SetMesh(MeshType.FRONT);
		CrossFade("WalkPushTower", 0.5f);
		MovSpeed = 2;
	}

	/// <summary>
	/// Loses the vehicle and re-decides, or follows it. Collision is refreshed only when
	/// UpdatePushPos reports movement.
	/// </summary>
	public virtual void UpdatePush() {
		if (!pushVehicle)
			Decide();
		else {
			UpdatePushSpeed();
			if (UpdatePushPos())
				OnColMoved();
		}
	}

	/// <summary>
	/// Wheel speed -50 or slower maps to animation speed 0.5, and -300 or faster to 1.55. For
	/// example, -175 gives 1.025.
	/// </summary>
	public virtual void UpdatePushSpeed() {
		float f = Mathf.InverseLerp(-50, -300, pushVehicle.currentWheelSpeed);
		currentMainAnimState.speed = Mathf.Lerp(0.5f, 1.55f, Mathf.Clamp(f, 0, 1));
	}

	/// <summary>
	/// The side mesh with a 20 force hit against trans.right produces Run_Impact, as in
	/// OnCatapultDestroyed.
	/// </summary>
	public override void OnVehiclePushDestroyed() {
		SetPushVehicle(null);
		SetMesh(MeshType.SIDE);
		StartImpact(-trans.right * 20);
	}

	/// <summary>
	/// Stands idle for 2.5 seconds, then re-decides through UpdateWait.
	/// </summary>
	public override void OnVehiclePushStop() {
		SetPushVehicle(null);
		StartWait(2.5f);
	}

	public override void OnVehiclePushWait() {
	}

	public override void OnVehiclePushResume() {
	}

	private float waitTime = 0;
	public virtual void StartWait(float time) {
		waitTime = time;
		state = VikingCatapultState.WAIT;
		SetMesh(VikingCatapult.MeshType.FRONT);
		CrossFade("Idle", 0.33f, PlayMode.StopAll);
	}

	public virtual void UpdateWait() {
		waitTime -= Time.deltaTime;
		if (waitTime <= 0)
			Decide();
	}

	/// <summary>
	/// Unlinks from the old catapult without notifying it, then registers itself with the new one.
	/// Passing null only releases.
	/// </summary>
	public virtual void SetCatapult(Catapult _catapult) {
		if (catapult) {
			Link2Catapult(false);
			catapult = null;
		}
		catapult = _catapult;
		if (catapult)
			catapult.SetVikingCatapult(this);
	}

	public virtual void ReleaseCatapult() {
		SetCatapult(null);
	}

	/// <summary>
	/// Starts already linked, so the arrival step in UpdateMoveToAttackPointAux is skipped.
	/// </summary>
	public virtual void ObstacleSetup() {
		Link2Catapult(true);
		vikingRequestEnabled = true;
	}

//	BOLT
	public override void ProcessBolt(BoltData data) {
		// Only horizontal distance counts, so height does not matter. The hit position is recorded
		// if the target array has room. The side mesh and a mostly upward normal tilted by dx
		// choose Side_DieFront or Side_Die.
		float dx = trans.position.x - data.pos.x;
		float absDx = Mathf.Abs(dx);
		if (absDx < data.radius) {
			if (data.targetCount < data.target.Length)
				data.target[data.targetCount++] = trans.position;
			SetMesh(MeshType.SIDE);
			Vector3 normal = new Vector3(dx, 10, 0);
			StartDead(normal.normalized, true, DamageType.ELECTRICITY);
			data.killCount++;
		}
	}

	/// <summary>
	/// The distance check is 2D and squared: with radius 3 (squared 9), an offset of (2,2) (squared
	/// 8) kills.
	/// </summary>
	public override void ProcessExplosion(ExplosionData data) {
		Vector2 dPos = (Vector2)(trans.position - data.pos);
		float sqrDist = dPos.sqrMagnitude;
		if (sqrDist < data.sqrRadius) {
			SetMesh(MeshType.SIDE);
			StartDead(dPos, true, DamageType.STANDARD);
			data.killCount++;
		}
	}

	/// <summary>
	/// Threat is armour times five.
	/// </summary>
	public override void ComputeThreatLevel() {
		threatLevel = armor * 5;
	}

	/// <summary>
	/// Returns 1 when a step crossed the wall's left edge going right, -1 when it crossed the right
	/// edge going left, and 0 otherwise or when at or above the wall top.
	/// </summary>
	public virtual int CheckWallCol() {
		if (trans.position.y < Fortress.instance.fortressWallTop.y) {
			if (prevPos.x < Fortress.instance.fortressWallMinLargeVikingX && trans.position.x >= Fortress.instance.fortressWallMinLargeVikingX)
				return 1;
			else if (prevPos.x > Fortress.instance.fortressWallMaxLargeVikingX && trans.position.x <= Fortress.instance.fortressWallMaxLargeVikingX)
				return -1;
		}
		return 0;
	}

	/// <summary>
	/// Queues the reaction clip and schedules OnCatapultImpactEnd at the length of the clip in
	/// currentAnimState.
	/// </summary>
	public virtual void CatapultImpactAnim(string animName, float blend)
	{
		CrossFadeQueued(animName, blend);
		SetMainEvent(OnCatapultImpactEnd, currentAnimState.state.clip.length);
	}

	/// <summary>
	/// Event times pair in order with the callbacks, and the last fires at clip length. Playback
	/// runs at the attack mode's speed. The sequence is dig, fetch, reload, rock release, then the
	/// three mode-gated ready points.
	/// </summary>
	public virtual void ThrowStone(float blend)
	{
		CrossFadeQueued("ThrowStone", blend, PlayMode.StopAll);
		currentMainAnimState.speed = attackModeSpeed[(int)attackMode];
		SetMainEventData(new IBltFunction[]{OnDig, OnVikingFetch, OnCatapultReload,OnCatapultRockRelease,OnFasterAttackReady,OnFastAttackReady, OnAttackEnd},
			new float[]{0.366666675f, 0.566666663f, 1.16666663f, 1.63333333f, 1.79999995f, 1.96666670f, currentAnimState.state.clip.length});
	}

	/// <summary>
	/// Same pattern as ThrowStone but without a dig, and with OnCatapultRelease instead of the rock
	/// release.
	/// </summary>
	public virtual void ThrowViking(float blend)
	{
		CrossFadeQueued("ThrowViking", blend, PlayMode.StopAll);
		currentMainAnimState.speed = attackModeSpeed[(int)attackMode];
		SetMainEventData(new IBltFunction[]{OnVikingFetch, OnCatapultReload, OnCatapultRelease, OnFasterAttackReady,OnFastAttackReady, OnAttackEnd}, new float[]{0.333333343f, 0.7f, 1.39999998f, 1.63333333f, 1.76666665f, currentAnimState.state.clip.length});
	}

	public virtual void Ram(float blend)
	{
		CrossFade("Ram", blend);
		SetMainEvent(OnRam, 0.233333334f);
	}

	/// <summary>
	/// The attack sound plays at the start, and the ram damage lands at the end of the clip.
	/// </summary>
	public virtual void BreakThroughDoor(float blend)
	{
		AudioMgr.instance.PlayClip(SoundType.LARGE_VIKING_ATTACK, trans.position.x);
		CrossFade("BreakThroughDoor", blend);
		SetMainEvent(OnRam, currentAnimState.state.clip.length);
	}

	public virtual void Run(float blend)
	{
		CrossFade("Run", blend, PlayMode.StopAll);
		SetMainEvent(OnRunLoop, 0);
	}

	/// <summary>
	/// Enrage fires partway through the clip, and the next state is chosen at its end.
	/// </summary>
	public virtual void ToAngry()
	{
		SetMesh(MeshType.SIDE);
		CrossFade("To_Angry", 0.1f);
		SetMainEventData(new IBltFunction[]{OnAngry, OnAngryDecide}, new float[]{1.36666667f, currentAnimState.state.clip.length});
	}

	public override void SpawnFadeFX()
	{
		// Two vanish effects sit 0.5 either side of the body, 1.5 above its origin.
		GlobalObj.SpawnDissapearFX(new Vector3(trans.position.x-0.5f, trans.position.y+1.5f, trans.position.z), trans.up, 4.5f);
		GlobalObj.SpawnDissapearFX(new Vector3(trans.position.x+0.5f, trans.position.y+1.5f, trans.position.z), trans.up, 4.5f);
	}

	public override VikingSpawnPoint.VikingType GetVikingType() {
		return VikingSpawnPoint.VikingType.LARGE_VIKING;
	}


}

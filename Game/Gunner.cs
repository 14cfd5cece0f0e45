/*
 * Runs one gunner that carries rocks from a heap to a slingshot, as a per-frame state machine.
 * FrameLateUpdate first processes animation events, then calls the Update method for the current
 * state. Each Start method sets the state, the animation and targetPos. Movement changes only x; y
 * comes from the fortress gunner path, and the sign of runSpeed sets the direction. Fortress hands
 * out gunnerIndex and slingshot slots, and calls back through OnSlingshotReady, Relocate,
 * OnInvaded and OnHiveHit. Animation events registered by Gunner_ReloadSlingShot and Turn_Around
 * drive the reload and turn-around steps.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Gunner : Soldier
{
	/// <summary>
	/// FrameLateUpdate has no case for WAIT_FOR_ROCK, SLINGSHOT_RELOCATE, RELOAD_SLINGSHOT or
	/// SCARE, so nothing runs each frame in those states; they end through callbacks or coroutines.
	/// </summary>
	[System.Serializable]
	public enum GunnerState
	{
		IDLE					= 0,
		SPAWN,
		GOTO_ROCK,
		GOTO_ROCK_STOP,
		WAIT_FOR_ROCK,
		GOTO_SLINGSHOT,
		GOTO_SLINGSHOT_STOP,
		WAIT_FOR_SLINGSHOT,
		SLINGSHOT_RELOCATE,
		RELOAD_SLINGSHOT,
		STUMBLE,
		FLEE,
		WAIT_FOR_UNHIDE,
		WAIT_STILL,
		DELAYED_RELOCATE,
		SCARE,
	}
	/// <summary>
	/// Shared by all gunners: the seconds a hidden gunner waits at the heap before it spawns again
	/// with a rock.
	/// </summary>
	[System.NonSerialized] public static float		maxTimeToUnhide		= 3.5f;
	/// <summary>
	/// SpawnRock does not assign this; only OnRockCarried and ForceSpawnCarriedRock set it, and
	/// dropping, releasing into the slingshot or ClearGunner clear it.
	/// </summary>
	private Rock									carriedRock;
	[HideInInspector] public Transform 				objTrans;
	/// <summary>
	/// X where the current run began; CheckSlingshotArrived measures the run length from it.
	/// </summary>
	private float 									initRunPos;
	/// <summary>
	/// StartFlee overwrites this with a random value between 5.5 and 8.5.
	/// </summary>
	private float									movSpeed			= 7.0f;
	public GunnerState								state;
	/// <summary>
	/// Direction sign: +1 moves x up toward the rock heap, -1 moves x down toward the slingshot.
	/// </summary>
	private float 									runSpeed;
	private Transform 								pHierarchyRoot;
	/// <summary>
	/// -1 means not registered with Fortress; DestroyGunner resets it so the gunner is removed only
	/// once.
	/// </summary>
	[HideInInspector] public int 					gunnerIndex			= -1;
	[HideInInspector] public float					targetPos;
	/// <summary>
	/// Countdown before the first run; StartSpawn sets it to gunnerIndex seconds, so gunners start
	/// one second apart.
	/// </summary>
	public float 									spawnWait;
	/// <summary>
	/// While true, StartGotoRock parks the gunner in WAIT_STILL instead of running.
	/// </summary>
	[HideInInspector] public bool					standStillAfterReload;
	private float									relocateDelay;
	private float									gunnerIdleCounter;
	private float									gunnerIdleNextAnim;
	/// <summary>
	/// Token: each reload, flee or scare bumps it, so an older
	/// DelayedRemoveGunnerFromSlingshotOffset finds a mismatch and does nothing.
	/// </summary>
	private int										removeGunnerFromSlingshotSequence;
	/// <summary>
	/// Seconds before a fleeing gunner turns around; a negative value means the turn has started.
	/// </summary>
	private float									reactionTime;
	/// <summary>
	/// Set by OnTurnAroundEnd; UpdateFlee moves the gunner only after this.
	/// </summary>
	private bool 									flee;
	/// <summary>
	/// Counted down only while positive during the flee run; -1 means no stumble is pending.
	/// </summary>
	private float 									stumbeTimer			= -1.0f;

	//hide unhide on hive hit
	private bool									hide;
	private float									timeToUnide			= maxTimeToUnhide;

	/// <summary>
	/// MESH_COUNT serves as "no mesh": OnRockCarried skips SetMesh when a rock carries that value.
	/// </summary>
	[System.Serializable]
	public enum MeshType
	{
		STANDARD		= 0,
		CURRY,
		MESH_COUNT
	}
	public MeshType									meshType			= MeshType.MESH_COUNT;
	private SkinnedMeshRenderer[] 					mesh;
	
	/// <summary>
	/// Looks up the model root once; FaceRocks and FaceSlingshot mirror it through its x scale.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		
		if(pHierarchyRoot == null)
		{
			pHierarchyRoot = transform.FindChild("Gunner_01");
			objTrans = pHierarchyRoot.FindChild("Root/Objects_01");
		}
	}

	public override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// The order matters: gunnerIndex must come from Fortress.AddGunner before StartSpawn, because
	/// the spawn stagger and depth offset depend on it. The uniform scale is random between 1.0 and
	/// 1.2.
	/// </summary>
	public virtual void ReInit(Vector3 pos, bool initWithRock)
	{
		Start();
		InitSkinData();
		SetMesh(MeshType.STANDARD);
		transform.position		= pos;
		gunnerIndex				= Fortress.instance.AddGunner(this);
		SetSlot(gunnerIndex);
		float scale = Random.Range(1.0f, 1.2f);
		trans.localScale		= new Vector3(scale, scale, scale);
		runSpeed				= -1.0f;
		StartSpawn(initWithRock);
	}

	public override void Clear()
	{
		base.Clear();
		ClearGunner();
	}

	public virtual void ClearGunner()
	{
		carriedRock = null;
		standStillAfterReload = false;
	}

	/// <summary>
	/// Empty hook; ReInit passes the new gunnerIndex to it.
	/// </summary>
	public virtual void SetSlot(int newSlot)
	{
	}

	public override void FrameUpdate()
	{
		base.FrameUpdate();
	}

	/// <summary>
	/// Events run before the state dispatch, so a callback that changes state, such as
	/// OnReloadSlingshotEnd, takes effect in the same frame.
	/// </summary>
	public override void FrameLateUpdate()
	{
		UpdateMainAnimEvents();
		switch(state)
		{
		case GunnerState.IDLE:					UpdateIdle();					break;
		case GunnerState.SPAWN:					UpdateSpawn();					break;
		case GunnerState.GOTO_ROCK:				UpdateGotoRock();				break;
		case GunnerState.GOTO_ROCK_STOP:		UpdateGotoRockStop();			break;
		case GunnerState.GOTO_SLINGSHOT:		UpdateGotoSlingshot();			break;
		case GunnerState.GOTO_SLINGSHOT_STOP:	UpdateGotoSlingshotStop();		break;
		case GunnerState.WAIT_FOR_SLINGSHOT:	break;
		case GunnerState.STUMBLE:				UpdateStumble();				break;
		case GunnerState.FLEE:					UpdateFlee();					break;
		case GunnerState.WAIT_FOR_UNHIDE:		UpdateWaitForUnhide();			break;
		case GunnerState.DELAYED_RELOCATE:		UpdateDelayedRelocate();		break;
		case GunnerState.WAIT_STILL:			break;
		}
	}

	public virtual void UpdateMovement()
	{
		UpdateMovement(1.0f);
	}

	/// <summary>
	/// Example: movSpeed 7, runSpeed -1, factor 0.5, smoothDeltaTime 0.02 and an improvement value
	/// of 1 move x by -0.07. z is kept, which preserves each gunner's depth offset.
	/// </summary>
	public virtual void UpdateMovement(float speedFactor)
	{
		Vector2 position = default(Vector2);
		position.x			= trans.position.x + movSpeed * runSpeed * speedFactor * Time.smoothDeltaTime * Profile.GetData(Profile.Improvement.RUNNER_SPEED);
		position.y			= Fortress.instance.gunnerPath.GetY(position.x);
		trans.position		= new Vector3(position.x, position.y, trans.position.z);
	}

	/// <summary>
	/// Keeps the scale magnitude but forces it positive; FaceSlingshot forces it negative and sets
	/// runSpeed to -1.
	/// </summary>
	public virtual void FaceRocks()
	{
		float scale = Mathf.Abs(pHierarchyRoot.transform.localScale.x);
		Vector3 pScale = pHierarchyRoot.transform.localScale; 
		pScale.x = scale;
		pHierarchyRoot.transform.localScale = pScale;
		runSpeed = 1.0f;
	}
	
	public virtual void FaceSlingshot()
	{
		float scale = -Mathf.Abs(pHierarchyRoot.transform.localScale.x);
		Vector3 pScale = pHierarchyRoot.transform.localScale;
		pScale.x = scale;
		pHierarchyRoot.transform.localScale = pScale;
		runSpeed = -1.0f;
	}

	/// <summary>
	/// Slows linearly with the current clip's progress: at normalizedTime 0.25 the step uses 0.75 ×
	/// speedFactor. Returns true once the clip reaches its end.
	/// </summary>
	public virtual bool UpdateRunStop(float speedFactor)
	{
		float normTime = currentMainAnimState.normalizedTime;
		if(normTime < 1.0f)
		{
			UpdateMovement((1.0f - normTime) * speedFactor);
			return false;
		}
		return true;
	}


	public virtual void StartIdle()
	{
		state = GunnerState.IDLE;
	}

	public virtual void UpdateIdle()
	{
	}

	/// <summary>
	/// The z offset layers gunners: index 3 sits 0.6 nearer than the base position. The rock branch
	/// sets no state itself; SpawnRock decides it.
	/// </summary>
	public virtual void StartSpawn(bool initWithRock)
	{
		if(initWithRock)
		{
			trans.position		= Fortress.instance.rockHeapPos;
			float z = trans.position.z - gunnerIndex * 0.2f;
			Vector3 pos = trans.position;		pos.z = z;		trans.position = pos;
			SpawnRock();
		}
		else
		{
			CrossFade("Runner_Idle", 0);
			state				= GunnerState.SPAWN;
			spawnWait			= gunnerIndex * 1.0f;
			trans.position		= Fortress.instance.gunnerSpawnPos;
			float z		= trans.position.z - gunnerIndex * 0.2f;
			Vector3 pos	= trans.position;		pos.z = z;		trans.position = pos;
			FaceRocks();
		}
	}

	public virtual void UpdateSpawn()
	{
		spawnWait		-= Time.deltaTime;
		if(spawnWait <= 0.0f)
			StartGotoRock();
	}

	public virtual void StartWaitStill()
	{
		CrossFade("Runner_Idle", 0.1f);
		state			= GunnerState.WAIT_STILL;
	}

	/// <summary>
	/// Clears the flag either way, but resumes running only if the gunner is actually parked.
	/// </summary>
	public virtual void ResetWaitStill()
	{
		standStillAfterReload	= false;
		if(state == GunnerState.WAIT_STILL)
			StartGotoRock();
	}

	public virtual void WaitStill2Flee()
	{
		standStillAfterReload	= false;
		if(state == GunnerState.WAIT_STILL)
			StartFlee(0, false);
	}
	
	/// <summary>
	/// The target is the heap x, capped at one unit past the scene's max x.
	/// </summary>
	public virtual void StartGotoRock()
	{
		if(standStillAfterReload)
		{
			StartWaitStill();
			return;
		}

		state				= GunnerState.GOTO_ROCK;
		initRunPos			= trans.position.x;
		CrossFade("Run", 0.1f);
		FaceRocks();

		// The gunner runs toward +x, so CheckRockArrived compares with >=.
		targetPos			= Mathf.Min(Fortress.instance.rockHeapPos.x, SceneDefs.instance.vMaxScene.x + 1);
	}

	public virtual void UpdateGotoRock()
	{
		UpdateMovement();
        CheckRockArrived();
	}

	public virtual void CheckRockArrived()
	{
		if(trans.position.x >= targetPos)
		{
			StartGotoRockStop();
		}
	}
	
	/// <summary>
	/// The rock is spawned at once, while the stop animation is queued.
	/// </summary>
	public virtual void StartGotoRockStop()
	{
		state				= GunnerState.GOTO_ROCK_STOP;
		CrossFadeQueued("RunObjects_Stop", 0.1f);
		SpawnRock();
	}
	
	/// <summary>
	/// A rock type of ROCK_COUNT or higher means no rock is available, so the gunner is removed. If
	/// the manager returns no rock, the state stays unchanged.
	/// </summary>
	public virtual void SpawnRock()
	{
		Rock.RockType type = SceneDefs.instance.GetRockType();

		if(type >= Rock.RockType.ROCK_COUNT)
		{
			DestroyGunner();
			return;
		}
		
		Rock rock			= SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem((int)type) as Rock;
		if(rock)
		{
			rock.StartPicked(this);
			rock.StartCarried();
			StartWaitForRock();
		}
	}

	/// <summary>
	/// Moves on once the stop clip has ended or x has reached targetPos, whichever comes first.
	/// </summary>
	public virtual void UpdateGotoRockStop()
	{
		if(!UpdateRunStop(1))
			if(trans.position.x < targetPos)
				return;
		StartWaitForRock();
	}

	/// <summary>
	/// The gunner goes on only if OnRockCarried has already set carriedRock; otherwise it idles
	/// until that callback arrives.
	/// </summary>
	public virtual void StartWaitForRock()
	{
		if(carriedRock)
		{
			StartGotoSlingshot();
		}
		else
		{
			state				= GunnerState.WAIT_FOR_ROCK;
			CrossFadeQueued("_Gunner_Idle", 1);
		}
	}

//normal run
	public virtual void StartGotoSlingshot()
	{
		// The guard keeps a gunner that is already running from reserving a second slot.
		if(state != GunnerState.GOTO_SLINGSHOT)
		{
			state				= GunnerState.GOTO_SLINGSHOT;
			initRunPos			= trans.position.x;
			CrossFade("RunObjects", 0.1f);
			FaceSlingshot();

			targetPos			= Fortress.instance.ReserveSlingshotSlot(gunnerIndex);
		}
	}
	
	/// <summary>
	/// targetPos always changes; a gunner still in GOTO_SLINGSHOT simply uses it at the next
	/// CheckSlingshotArrived, and only stopping or waiting gunners restart running.
	/// </summary>
	public virtual void Relocate(float newTargetPos, float delay)
	{
		targetPos				= newTargetPos;
		switch(state)
		{
		case GunnerState.GOTO_SLINGSHOT_STOP:
		case GunnerState.WAIT_FOR_SLINGSHOT:	
			StartDelayedRelocate(delay);		break;
		}
	}

	/// <summary>
	/// A delay of zero or less starts running at once, the same way UpdateDelayedRelocate does when
	/// its countdown ends. No new slot is reserved.
	/// </summary>
	public virtual void StartDelayedRelocate(float delay)
	{
		relocateDelay = delay;
		if(relocateDelay <= 0)
		{
			state				= GunnerState.GOTO_SLINGSHOT;
			initRunPos			= trans.position.x;
			CrossFade("RunObjects", 0.1f);
			FaceSlingshot();
		}
		else
			state				= GunnerState.DELAYED_RELOCATE;
	}

	public virtual void UpdateDelayedRelocate()
	{
		relocateDelay		-= Time.deltaTime;
		if(relocateDelay <= 0)
		{
			state				= GunnerState.GOTO_SLINGSHOT;
			initRunPos			= trans.position.x;
			CrossFade("RunObjects", 0.1f);
			FaceSlingshot();
		}
	}

	public virtual void UpdateGotoSlingshot()
	{
		UpdateMovement(0.5f);
        CheckSlingshotArrived();
	}

	/// <summary>
	/// The gunner runs toward -x and stops gunnerBrakeDist short of the target. Example: a run from
	/// x 10 to target 7 is 3 units long, which is over 2, so the brake clip plays.
	/// </summary>
	public virtual void CheckSlingshotArrived()
	{
		if(trans.position.x <= targetPos + Fortress.instance.gunnerBrakeDist)
		{
			StartGotoSlingshotStop(Mathf.Abs(targetPos - initRunPos) > 2f);
		}
	}

	public virtual void StartGotoSlingshotStop(bool brakeAnim)
	{
		state			= GunnerState.GOTO_SLINGSHOT_STOP;
		if(brakeAnim)
			CrossFadeQueued("RunObjects_Stop", 0.1f);
	}

	public virtual void UpdateGotoSlingshotStop()
	{
		if(!UpdateRunStop(0.5f))
			if(trans.position.x > targetPos)
				return;
		StartWaitForSlingshot();
	}

	/// <summary>
	/// Fortress learns of the arrival first; if the slingshot can take a rock now, Fortress is
	/// told, and otherwise the gunner plays a waiting clip.
	/// </summary>
	public virtual void StartWaitForSlingshot()
	{
		state			= GunnerState.WAIT_FOR_SLINGSHOT;
		Fortress.instance.OnGunnerArrivedSlingshot(this);
		if(SlingShot.instance.CanBeReloaded())
			Fortress.instance.OnSlingshotReadyToReload();
		else
			StartRockWaitAnim();
	}

	public virtual void StartRockWaitAnim()
	{
		if(carriedRock && carriedRock.burning)
			CrossFade("_Gunner_FireBall_Idle", 0.1f);
		else
			CrossFade("_Gunner_Idle_02", 0.1f);
	}

	/// <summary>
	/// Returns false when no rock could be obtained; in that case ForceSpawnCarriedRock may already
	/// have destroyed the gunner.
	/// </summary>
	public virtual bool StartReloadSlingshot()
	{
		ForceSpawnCarriedRock();
		if(carriedRock)
		{
			SlingShot.instance.Lock(carriedRock.rockType);
			state			= GunnerState.RELOAD_SLINGSHOT;
			Gunner_ReloadSlingShot(0.1f);
			StartCoroutine(DelayedRemoveGunnerFromSlingshotOffset());
			return true;
		}
		return false;
	}

	/// <summary>
	/// The delay moves from maxGunnerReloadDelay at factor 0 to minGunnerReloadDelay at factor 1.
	/// Only the newest sequence releases the slot offset.
	/// </summary>
	public virtual IEnumerator DelayedRemoveGunnerFromSlingshotOffset()
	{
		removeGunnerFromSlingshotSequence++;
		int currentSequence		= removeGunnerFromSlingshotSequence;
		float delay				= Mathf.Lerp(ConstData.instance.maxGunnerReloadDelay, ConstData.instance.minGunnerReloadDelay, Profile.GetGunnerReloadSpeedFactor());
		yield return new WaitForSeconds(delay);
		if(currentSequence == removeGunnerFromSlingshotSequence)
			Fortress.instance.RemoveGunnerFromSlingshotOffset(gunnerIndex, true);
	}

	public virtual void StartStumble()
	{
		StartCoroutine(DoStartStumble());
	}

	/// <summary>
	/// The state is saved and restored after the Stumble clip; during the clip UpdateStumble slides
	/// the gunner, and StartFlee ignores calls while in STUMBLE.
	/// </summary>
	private IEnumerator DoStartStumble()
	{
		DropRock();
		GunnerState nextState		= state;
		AnimationClip currentClip	= currentMainAnimState.clip;
		state				= GunnerState.STUMBLE;
		CrossFade("Stumble", 0.1f);
		yield return new WaitForSeconds(anim["Stumble"].length);
		state				= nextState;
		initRunPos			= trans.position.x;
		CrossFade("Run", 0.1f);
	}

	public virtual void UpdateStumble()
	{
		// Half speed, falling to zero as the Stumble clip ends.
		UpdateMovement((1.0f - currentMainAnimState.normalizedTime) * 0.5f);
	}

	public virtual void DropRock()
	{
		if(carriedRock)
		{
			carriedRock.StartDropped();
			carriedRock			= null;
		}
	}

	/// <summary>
	/// Unboxes the delay to a float with the Boo runtime helper, then flees with hiding enabled.
	/// </summary>
	public virtual void StartHide(object delay)
	{
		StartFlee(Boo.Lang.Runtime.RuntimeServices.UnboxSingle(delay), true);
	}

	public virtual void StartFlee(float delay)
	{
		StartFlee(delay, false);
	}

	/// <summary>
	/// ComputeStumble returns true when the roll is above 0.66, about one time in three.
	/// </summary>
	public virtual void StartFlee(float delay, bool _hide)
	{
		StartFlee(delay, ComputeStumble(), _hide);
	}

	/// <summary>
	/// hide is updated on every call; the rest runs once per flee. It frees the slingshot offset at
	/// once and cancels any pending delayed release.
	/// </summary>
	public virtual void StartFlee(float delay, bool stumble, bool _hide)
	{
		hide				= _hide;
		if(state != GunnerState.FLEE && state != GunnerState.STUMBLE)
		{
			removeGunnerFromSlingshotSequence++;
			Fortress.instance.RemoveGunnerFromSlingshotOffset(gunnerIndex, false);
			state			= GunnerState.FLEE;
			reactionTime	= delay;
			movSpeed		= Random.Range(5.5f, 8.5f);
			flee			= false;
			if(stumble)
				stumbeTimer	= Random.Range(0.0f, 0.33f); 
		}
	}

	/// <summary>
	/// Three phases: counting down reactionTime, then waiting for the turn-around clip to set flee,
	/// then running to the heap. Example: with a delay of 0.5, the turn starts once half a second
	/// has passed. On arrival, a hiding gunner waits and any other gunner is destroyed.
	/// </summary>
	public virtual void UpdateFlee()
	{
		if(reactionTime >= 0.0f)
		{
			reactionTime			-= Time.deltaTime;
			if(reactionTime < 0.0f)
			{
				runSpeed				= 1.0f;
				DestroyCol();
				float fadeTime			= 0.1f;
				Turn_Around(fadeTime);
				DropRock();
				targetPos			= Mathf.Min(Fortress.instance.rockHeapPos.x, SceneDefs.instance.vMaxScene.x + 1);
			}
		}
		else if(flee)
		{
			UpdateMovement();
			if(trans.position.x >= targetPos)
			{
				if(hide)
					StartWaitForUnhide();
				else
					DestroyGunner();
			}
			else if(stumbeTimer > 0.0f)
			{
				stumbeTimer		-= Time.deltaTime;
				if(stumbeTimer <= 0.0f)
					StartStumble();
			}
		}
	}

	/// <summary>
	/// RequestKill always runs; the Fortress removal runs only while gunnerIndex is non-negative.
	/// </summary>
	public virtual void DestroyGunner()
	{
		RequestKill();
		if(gunnerIndex >= 0)
		{
			Fortress.instance.RemoveGunner(this);
			gunnerIndex			= -1;
		}
	}

	/// <summary>
	/// An iterator, so it must run through StartCoroutine. It plays the turn clip directly, without
	/// the events Turn_Around registers, and switches to idle only if nothing changed the state
	/// during the clip.
	/// </summary>
	public virtual IEnumerator StartScare()
	{
		if(state != GunnerState.SCARE)
		{
			removeGunnerFromSlingshotSequence++;
			Fortress.instance.RemoveGunnerFromSlingshotOffset(gunnerIndex, false);
			state				= GunnerState.SCARE;
			AnimationState animState = anim["Turn_Around"];
			CrossFade("Turn_Around", 0.05f);
			DropRock();
			yield return new WaitForSeconds(animState.clip.length - 0.1f);
			if(state != GunnerState.SCARE)
				yield break;
			CrossFade("Runner_Idle", 0.1f);
		}
	}
	
	//hide unhide
	
	public virtual void StartWaitForUnhide()
	{
		state			= GunnerState.WAIT_FOR_UNHIDE;
		timeToUnide		= maxTimeToUnhide;
	}

	/// <summary>
	/// After maxTimeToUnhide seconds, the gunner respawns at the heap with a rock and keeps its
	/// gunnerIndex.
	/// </summary>
	public virtual void UpdateWaitForUnhide()
	{
		timeToUnide		-= Time.deltaTime;
		if(timeToUnide <= 0.0f)
		{
			StartSpawn(true);
		}
	}
	
	public virtual bool ComputeStumble()
	{
		return Random.Range(0.0f, 1.0f) > 0.66f;
	}

	//high level behaviour methods
	public virtual void OnInvaded(float delayTime)
	{
		StartFlee(delayTime);
	}
	
	public virtual void OnHiveHit(float delayTime)
	{
		StartHide(delayTime);
	}

	/// <summary>
	/// Only a gunner waiting at the slingshot reacts; the result tells the caller whether the
	/// reload began.
	/// </summary>
	public virtual bool OnSlingshotReady()
	{
		if(state == GunnerState.WAIT_FOR_SLINGSHOT)
			return StartReloadSlingshot();

		return false;
	}

	/// <summary>
	/// Unlike SpawnRock, this assigns carriedRock directly. It returns true only when a new rock
	/// was activated, and false when an existing active rock is kept.
	/// </summary>
	public virtual bool ForceSpawnCarriedRock()
	{
		if(carriedRock == null || carriedRock.IsInactive())
		if(SceneDefs.instance != null)
		{
			Rock.RockType type = SceneDefs.instance.GetRockType();

			if(type >= Rock.RockType.ROCK_COUNT)
			{
				DestroyGunner();
				return false;
			}
			
			carriedRock			= SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem((int)type) as Rock;
			if(carriedRock)
			{
				carriedRock.StartPicked(this);
				carriedRock.StartCarried();
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Passes the current clip time to the rock, then lets it go so the gunner leaves empty-handed.
	/// </summary>
	public virtual void OnReloadSlingshotRelease()
	{
		ForceSpawnCarriedRock();
		if(carriedRock)
		{
			carriedRock.ReloadSlingshot(currentMainAnimState.time);
			carriedRock		= null;
		}
	}

	public virtual void OnReloadSlingshotEnd()
	{
		StartGotoRock();
	}

	/// <summary>
	/// Continues toward the slingshot only if the gunner was waiting for this rock.
	/// </summary>
	public virtual void OnRockCarried(Rock rock)
	{
		carriedRock	= rock;
		if(rock.gunnerType != MeshType.MESH_COUNT)
			SetMesh(rock.gunnerType);
		if(state == GunnerState.WAIT_FOR_ROCK)
			StartGotoSlingshot();
	}

	public virtual void OnMidAirTurnAround()
	{
		FaceRocks();
	}
	
	/// <summary>
	/// Turns on the running phase of UpdateFlee.
	/// </summary>
	public virtual void OnTurnAroundEnd()
	{
		initRunPos		= trans.position.x;
		CrossFade("Run_Scared", 0.1f);
		flee			= true;
	}

	public virtual void OnDropRock()
	{
		DropRock();
	}

	/// <summary>
	/// False while spawning, stumbling, fleeing, scared or hidden; true in every other state,
	/// including WAIT_STILL and RELOAD_SLINGSHOT.
	/// </summary>
	public virtual bool ValidTarget()
	{
		bool valid = default(bool);
		switch(state)
		{
		case GunnerState.IDLE:
		case GunnerState.SPAWN:
	    case GunnerState.STUMBLE:
	    case GunnerState.FLEE:
	    case GunnerState.SCARE:
	    case GunnerState.WAIT_FOR_UNHIDE:
				valid = false;
			break;
		default:
				valid = true;
			break;
		}
		return valid;
	}

	/// <summary>
	/// Two events: the rock is released at 1/6, and the gunner returns to the heap at the clip's
	/// end.
	/// </summary>
	public virtual void Gunner_ReloadSlingShot(float blend)
	{
		CrossFade("Gunner_ReloadSlingShot", blend);
		SetMainEventData(new IBltFunction[]
		{
			OnReloadSlingshotRelease,
			OnReloadSlingshotEnd,
		},
		new float[]
		{
			1.0f/6.0f,
			currentAnimState.state.clip.length - 0.0f,
		});
	}

	/// <summary>
	/// The events fire in order: face the rocks, drop the rock, then start the scared run.
	/// Turn_AroundEx keeps only the facing change.
	/// </summary>
	public virtual void Turn_Around(float blend)
	{
		CrossFade("Turn_Around", blend);
		SetMainEventData(new IBltFunction[]
		{
			OnMidAirTurnAround,
			OnDropRock,
			OnTurnAroundEnd
		},
		new float[]
		{
			0.7f/3.0f,
			1.0f/3.0f,
			0.5f,
		});
	}
	
	public virtual void Turn_AroundEx(float blend)
	{
		CrossFade("Turn_Around", blend);
		SetMainEventData(new IBltFunction[]
		{
			OnMidAirTurnAround,
		},
		new float[]
		{
			0.7f/3.0f,
		});
	}

	public virtual void InitSkinData()
	{
	}


	public virtual void SetMesh(MeshType _meshType)
	{
	}

	/// <summary>
	/// Picks the talk clip by whether a rock is carried; EndTalk restores the matching idle clip
	/// only when talking was set.
	/// </summary>
	public override void StartTalk()
	{
		talking = true;
		if(carriedRock != null)
			CrossFade("_Gunner_Talk", 0.1f);
		else
			CrossFade("Talk", 0.1f);
	}

	public override void EndTalk()
	{
		if(talking)
		{
			talking = false;
			if(carriedRock != null)
				CrossFade("_Gunner_Idle", 1);
			else
				CrossFade("Runner_Idle", 1);
		}
	}

	public override Color GetTalkColor()
	{
		return ConstData.instance.gunnerColor;
	}

	public override SoundType GetSpeechType()
	{
		return SoundType.SOLDIER_SPEECH_02;
	}
}

/*
 * Drives one pooled projectile, either an arrow or a thrown princess object, from launch to
 * impact. Initialize takes a flight time from the distance and the per-type speed table, can
 * predict where a ColObject target will be, solves a ballistic launch velocity and sets FLYING.
 * FrameUpdate dispatches on state: UpdateFlying applies gravity, blends depth, steers homing
 * arrows and sweeps raycasts, passing impacts to OnHitCommon or OnArrowExplode. UpdateRicochet
 * reuses it with weaker gravity. Per-type behaviour comes from static arrays indexed by ArrowType,
 * so each table needs ARROW_COUNT entries in enum order.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Arrow : MatMgrObject
{
	[System.Serializable]
	public enum OnHitMode
	{
		STICK,
		BREAK,
		RICOCHET,
	}

	[System.Serializable]
	public enum ArrowType
	{
		NORMAL,
		FLAK,
		FIRECRACKER,
		BERSERKER,
		DOUBLE_ARROW,
		TRIPLE_ARROW,
		POWER_ARROW,
		PRINCESS_MIRROR,
		PRINCESS_BUST,
		PRINCESS_VASE,
		PRINCESS_FRUITS,
		PRINCESS_PLANT,
		PRINCESS_CANDELABRA,
		PRINCESS_GOBLET,
		/// <summary>
		/// ARROW_COUNT is 14 and sizes every per-type table below; the TOMATO alias after it reuses
		/// an existing value and does not change that count.
		/// </summary>
		ARROW_COUNT,
		// The first princess projectile, as PrincessProjectile names it.
		TOMATO = PRINCESS_MIRROR,
	};

	[System.Serializable]
	public enum ArrowPrefabType
	{
		NORMAL_ARROW,
		FLAK_ARROW,
		FIRECRACKER_ARROW,
		POWER_ARROW,
		PRINCESS_MIRROR_ARROW,
		PRINCESS_BUST_ARROW,
		PRINCESS_VASE_ARROW,
		PRINCESS_FRUITS_ARROW,
		PRINCESS_PLANT_ARROW,
		PRINCESS_CANDELABRA_ARROW,
		PRINCESS_GOBLET_ARROW,
		COUNT	
	};

	[System.Serializable]
	public enum ArrowState
	{
		IDLE,
		FLYING,
		HIT,
		RICOCHET,
		EXPLODED,
	};

	/// <summary>
	/// Incremented once per Initialize call and never reset, so each launched arrow gets a new
	/// GameObject name even when pooled objects are reused.
	/// </summary>
	static public int			arrow_UID		=	0;		//	Used to generate unique names
	public ArrowState			state			=	ArrowState.IDLE;
	public Transform			target;
	/// <summary>
	/// Current flight velocity in world units per second; UpdateFlying moves x and y by it each
	/// frame, while z is driven separately by the depth blend.
	/// </summary>
	public Vector2				velocity		=	new Vector3(0,0,0);
	public float				arrowDamageMult	=	1.0f;
	MovingObject				movingObject;
	/// <summary>
	/// Target that will be hit directly by ForceOnArrowHit when the flight time runs out; it is set
	/// only for targets that can be targeted and is cleared once the hit is delivered or the range
	/// clamp drops it.
	/// </summary>
	ColObject					colObjTarget;
	/// <summary>
	/// True when the hit on colObjTarget is delivered by counting down timeToExplode rather than by
	/// a raycast.
	/// </summary>
	bool						timedColObjAttack;
	bool						homing			=	false;
	/// <summary>
	/// Cleared during a ricochet so that a bouncing arrow no longer raycasts for new hits.
	/// </summary>
	bool						checkHit		=	true;
	/// <summary>
	/// Cleared during a ricochet so the spin from ricochetRotSpeed is not overwritten by
	/// re-aligning the arrow to its velocity.
	/// </summary>
	bool						updateArrowDir	=	true;

	float						initDepth;
	float						targetDepth;
	float						depthTimer;
	float						targetDepthTimer;
	/// <summary>
	/// Homing only steers when the target is closer than this xy distance, and the steering weight
	/// grows as the distance shrinks.
	/// </summary>
	float						autoTargetDistance	=	10.0f;
	
	public GameObject			ricochetPS;
	float						ricochetRotSpeed	=	1.0f;

	public ArrowType			arrowType			=	ArrowType.NORMAL;

	static public	float		explosionRadius		=	3.5f;
	/// <summary>
	/// Launch speeds in units per second, one per ArrowType; flight time is distance divided by
	/// this, so FLAK (75) and FIRECRACKER (50) arrive later than the 100-speed types over the same
	/// distance.
	/// </summary>
	static public float[]		arrowSpeed			=	new float[(int)ArrowType.ARROW_COUNT]
		{100.0f, 75.0f, 50.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f, 100.0f };
	/// <summary>
	/// FX_Type index per arrow type, used by StartRicochet and the BREAK hit path; SpawnHitFx skips
	/// negative entries, so 0 is a real effect index and -1 means none.
	/// </summary>
	static public int[]			hitFx				=	new int[(int)ArrowType.ARROW_COUNT]
		{ 0, 0, 0, 0, 0, 0, 0, (int)FX_Type.ARROW_RICOCHET_0, (int)FX_Type.ARROW_RICOCHET_1, (int)FX_Type.ARROW_RICOCHET_2, (int)FX_Type.ARROW_RICOCHET_3, (int)FX_Type.ARROW_RICOCHET_4, -1, -1};
	/// <summary>
	/// HUD_Loc index per arrow type, with -1 for NORMAL and the princess types.
	/// </summary>
	static public int[]			arrowHud			=	new int[(int)ArrowType.ARROW_COUNT]
		{ -1, (int)HUD_Loc.IDX_UPGRADE_H0, (int)HUD_Loc.IDX_UPGRADE_L0, (int)HUD_Loc.IDX_UPGRADE_M0, (int)HUD_Loc.IDX_UPGRADE_F0, (int)HUD_Loc.IDX_UPGRADE_P0, (int)HUD_Loc.IDX_UPGRADE_POWER0, -1, -1, -1, -1, -1, -1, -1 };
	/// <summary>
	/// Per-type multiplier; NORMAL is 1.0, FLAK 1.5, FIRECRACKER 3.0 and BERSERKER 0.0.
	/// </summary>
	static public float[]		arrowDelayMult		=	new float[(int)ArrowType.ARROW_COUNT]
		{ 1.0f, 1.5f, 3.0f, 0.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f };
	/// <summary>
	/// Profile stat credited per type in OnKill; MAX_ARROW_RANGE serves as the no-credit marker for
	/// the seven princess types.
	/// </summary>
	static public Profile.Stat[] onKillStat = new Profile.Stat[(int)ArrowType.ARROW_COUNT] 
		{	Profile.Stat.ARROW_KILL_NORMAL,	Profile.Stat.ARROW_KILL_BOMB,  Profile.Stat.ARROW_KILL_BOMB,  Profile.Stat.ARROW_KILL_NORMAL,  Profile.Stat.ARROW_KILL_NORMAL,  Profile.Stat.ARROW_KILL_NORMAL,  Profile.Stat.ARROW_KILL_NORMAL,
			Profile.Stat.MAX_ARROW_RANGE, Profile.Stat.MAX_ARROW_RANGE, Profile.Stat.MAX_ARROW_RANGE, Profile.Stat.MAX_ARROW_RANGE, Profile.Stat.MAX_ARROW_RANGE, Profile.Stat.MAX_ARROW_RANGE, Profile.Stat.MAX_ARROW_RANGE } ;

	/// <summary>
	/// When true (princess types), a hit on the projectile collision layer does not stop the
	/// projectile.
	/// </summary>
	static public bool[]		ignoreProjectileLayer	=	new bool[(int)ArrowType.ARROW_COUNT] 
		{ false, false, false, false, false, false, false, true, true, true, true, true, true, true } ;
	/// <summary>
	/// Random spin range in degrees per second; zero for the arrow types so they never rotate in
	/// flight, ±360 for the princess types.
	/// </summary>
	static public Vector2[]		angularSpeedLimit		=	new Vector2[(int)ArrowType.ARROW_COUNT]
		{ new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0), new Vector2(0, 0),
			new Vector2(-360.0f, 360.0f), new Vector2(-360.0f, 360.0f), new Vector2(-360.0f, 360.0f), new Vector2(-360.0f, 360.0f), new Vector2(-360.0f, 360.0f), new Vector2(-360.0f, 360.0f), new Vector2(-360.0f, 360.0f) };
	/// <summary>
	/// The five princess types from MIRROR to PLANT shatter on impact, CANDELABRA and GOBLET bounce
	/// off, and all arrow types stick.
	/// </summary>
	static public OnHitMode[]	onHitMode				=	new OnHitMode[(int)ArrowType.ARROW_COUNT]
		{ OnHitMode.STICK, OnHitMode.STICK, OnHitMode.STICK, OnHitMode.STICK, OnHitMode.STICK, OnHitMode.STICK, OnHitMode.STICK, OnHitMode.BREAK, OnHitMode.BREAK, OnHitMode.BREAK, OnHitMode.BREAK, OnHitMode.BREAK, OnHitMode.RICOCHET, OnHitMode.RICOCHET } ;
	static public ArrowPrefabType[] arrowPrefab			=	new ArrowPrefabType[(int)ArrowType.ARROW_COUNT]
		{ ArrowPrefabType.NORMAL_ARROW, ArrowPrefabType.FLAK_ARROW, ArrowPrefabType.FIRECRACKER_ARROW, ArrowPrefabType.NORMAL_ARROW, ArrowPrefabType.NORMAL_ARROW, ArrowPrefabType.NORMAL_ARROW, ArrowPrefabType.POWER_ARROW, 
		ArrowPrefabType.PRINCESS_MIRROR_ARROW, ArrowPrefabType.PRINCESS_BUST_ARROW, ArrowPrefabType.PRINCESS_VASE_ARROW, ArrowPrefabType.PRINCESS_FRUITS_ARROW, 
		ArrowPrefabType.PRINCESS_PLANT_ARROW, ArrowPrefabType.PRINCESS_CANDELABRA_ARROW, ArrowPrefabType.PRINCESS_GOBLET_ARROW } ;
	/// <summary>
	/// Lifespan in seconds given at launch; hitTTL replaces it on impact so stuck or bounced
	/// projectiles disappear after one second.
	/// </summary>
	static public float			arrowTTL				=	8.0f;		// Time to live
	static public float			hitTTL					=	1.0f;

	// For arrows that work based on times, like flak and firecracker
	float						timeToExplode;			// -1.0 when exploded
	/// <summary>
	/// For timed arrows, the point the arrow snaps to when timeToExplode reaches zero.
	/// </summary>
	Vector3						arrowTarget;

	public Transform trans;
	public Renderer render;
	public TrailRenderer trail;
	Material					arrowMat;

	/// <summary>
	/// Degrees per second applied about z in UpdateFlying; picked at random in Initialize from
	/// angularSpeedLimit.
	/// </summary>
	public float				angularSpeed	=	0;

	/// <summary>
	/// Caches the trail and transform; the trail can be absent, which Initialize checks before
	/// using it.
	/// </summary>
	public override void Awake()
	{
		trail			=	(TrailRenderer)gameObject.GetComponent(typeof(TrailRenderer));
		trans			=	transform;
	}

	/// <summary>
	/// Reads the shared material of the first Renderer found in this object or its children only
	/// once, then reuses the cached reference.
	/// </summary>
	public virtual void InitArrowMaterial()
	{
		if( arrowMat == null )
			arrowMat = ((Renderer)GetComponentInChildren(typeof(Renderer))).sharedMaterial;		
	}

	public virtual Material GetArrowMat()
	{
		InitArrowMaterial();
		return arrowMat;
	}

	/// <summary>
	/// Resets per-flight targeting and state so a pooled arrow starts from IDLE; Initialize sets
	/// the timing, depth and spin fields for the next launch.
	/// </summary>
	public override void Recycle()
	{
		base.Recycle();
		target				=	null;
		movingObject		=	null;
		colObjTarget		=	null;
		homing				=	false;
		checkHit			=	true;
		timedColObjAttack	=	false;
		updateArrowDir		=	true;
		state				=	ArrowState.IDLE;
		velocity			=	new Vector3(0,0,0);
	}

	/// <summary>
	/// Only FLYING and RICOCHET move the arrow; HIT and EXPLODED leave it where it is, while the
	/// material manager and base class still update every frame.
	/// </summary>
	public override void FrameUpdate()
	{
		switch( state )
		{
		case ArrowState.IDLE:
			break;
		case ArrowState.FLYING:
			UpdateFlying();
			break;
		case ArrowState.RICOCHET:
			UpdateRicochet();
			break;
		case ArrowState.HIT:
		case ArrowState.EXPLODED:
		default:
			// Noop
			break;
		}
		if( matMgr != null )
			matMgr.Update();
		base.FrameUpdate();
	}

	/// <summary>
	/// Called by Invoke one frame-length after Initialize so the trail starts drawing only after
	/// the arrow is at its launch position.
	/// </summary>
	public virtual void EnableTrail()
	{
		trail.time		=	0.15f;
	}

	/// <summary>
	/// Launches the arrow from its current position toward _vTargetPos, or toward pTarget when one
	/// is given, and finishes in FLYING. Order matters: the target is resolved first, then the
	/// flight time, then the launch velocity, and the range clamp runs last because it checks the
	/// computed velocity.
	/// </summary>
	public virtual void Initialize(Vector3 _vTargetPos, Transform pTarget)
	{
		if( trail != null )
		{
			// if this is not set to 0, the trail draws garbage
			trail.time			=	0.0f;
			Invoke("EnableTrail", 0.016f);
			// With a trail present the material manager is bound to the first child instead of
			// this object.
			InitMatMgr( trans.GetChild(0).gameObject );
		}
		else
			InitMatMgr();

		if( render == null )
		{
			render			=	(Renderer)gameObject.GetComponentInChildren(typeof(Renderer));
		}

	
		if( render ) render.enabled = true;

		// Example: with arrow_UID at 7 the object becomes "Arrow_7" and the counter moves to 8.
		gameObject.name = "Arrow_" + arrow_UID++;
		trans			=	transform;
		updateArrowDir	=	true;
		checkHit		=	true;
		
		_lifeSpanLeft	=	arrowTTL;
		target			=	pTarget;
		
		// Zero disables the depth blend in UpdateFlying unless a ColObject target sets it to the
		// flight time below.
		targetDepthTimer=	0;
		
		ColObject cTargetObj	=	null;
		Vector3 vTargetPos		=	_vTargetPos;

		if( pTarget )
		{
			cTargetObj		=	(ColObject)pTarget.GetComponent(typeof(ColObject));
			if( colObjTarget && !colObjTarget.canBeTargeted )	// Dying targets need to be ignored. Towers are okay.
			{
				colObjTarget	=	null;
				target			=	null;
				pTarget			=	null;
				movingObject	=	null;
			}
			else
			{
				// A target that cannot be targeted still supplies an aim position, but it is not
				// stored as colObjTarget, so no forced hit is scheduled for it.
				colObjTarget	=	(cTargetObj && cTargetObj.canBeTargeted) ? cTargetObj : null;
				if( cTargetObj )
				{
					movingObject	=	cTargetObj as MovingObject;
					vTargetPos		=	cTargetObj.GetAttackPos();
				}
				else
				{
					vTargetPos		=	pTarget.transform.position;
				}
				
				// Predict depth
				targetDepth		=	vTargetPos.z;
				// UpdateFlying blends z from initDepth to targetDepth over the flight time, so the
				// arrow arrives at the target's depth.
				initDepth		=	trans.position.z;
				
				depthTimer		=	0;
			}
		}
		else
		{
			movingObject	=	null;
			colObjTarget	=	null;
		}

		// Max range
		Vector3 vTargetDiff	=	(vTargetPos - trans.position);
		vTargetDiff.z		=	0;
		float fTargetDist	=	vTargetDiff.magnitude;		// R
		Vector2 pInitPos	=	new Vector2(trans.position.x, trans.position.y);
		float diffMagnitude	=	(pInitPos - new Vector2(vTargetPos.x, vTargetPos.y)).magnitude;
		float time			=	diffMagnitude / arrowSpeed[ (int)arrowType ];

		// Flak and firecracker arrows explode by timer at arrowTarget instead of on contact with
		// characters.
		if( IsTimed() )	// Precompute times, if flak or firecracker
		{
			timeToExplode	=	time;
			arrowTarget		=	vTargetPos;
		}
			
		// A valid ColObject target is hit by timer after the same flight time, regardless of
		// whether a raycast would reach it.
		if( colObjTarget )
		{
			timeToExplode	=	time;
			timedColObjAttack	=	true;
		}
		
		if( pTarget )
		{
			// Targets closer than noPredictionRange are not tracked in flight; farther ones are,
			// unless the ColObject disables homing.
			if( fTargetDist < InputMgr.instance.noPredictionRange )	// If the targeted position is near, use target position as is!
				homing		=	false;
			else
			{
				homing		=	true;
				if( cTargetObj )
					homing	=	cTargetObj.HomingEnabled();
			}

			if( cTargetObj )
			{
				targetDepthTimer	=	time;
				
				// Aims at where the target is predicted to be after the flight time, so a moving
				// target and the arrow arrive together.
				Vector3 vTargetPredictPos	=	cTargetObj.PredictPos(time);
			
				// A grounded target's predicted point is moved onto the terrain by casting down
				// from 1000 units above it against the ground layer; if the ray misses, the
				// prediction is kept.
				if( cTargetObj.IsOnGround() )		// Raycast to reflect un-linear ground terrain
				{
					// Set far upper coordinate
					Vector3 vRayOrigin		=	new Vector3(vTargetPredictPos.x, vTargetPredictPos.y, 0) + new Vector3(0, 1000.0f, 0);
					RaycastHit hitInfo		=	new RaycastHit();
					if( Physics.Raycast(vRayOrigin, new Vector3(0, -1.0f, 0), out hitInfo, Mathf.Infinity, (1 << GlobalObj.instance.groundLayer)  ) )
						vTargetPredictPos	=	hitInfo.point;
				}
				
				if( IsTimed() )
					arrowTarget	=	vTargetPredictPos;
				// The prediction is converted to Vector2 here, so its z is dropped; depth is
				// handled by the blend set up above.
				ComputeThrowVel( vTargetPredictPos, time );
			}
			else		// Where no prediction is needed!
				ComputeThrowVel( (Vector2)vTargetPos );
		}
		else
			ComputeThrowVel( (Vector2)vTargetPos );

		// The launch speed is capped per type. Arrows use the profile's ArrowRange and princess
		// objects use berserkerMaxAttackRange. A capped shot keeps its direction but cannot reach
		// the target on the planned time, so the timed direct hit is cancelled and it must land by
		// raycast.
		float fRange	=	0;
		switch( arrowType )
		{
			case ArrowType.NORMAL:
			case ArrowType.BERSERKER:

			case ArrowType.DOUBLE_ARROW:
			case ArrowType.TRIPLE_ARROW:

			case ArrowType.POWER_ARROW:
				fRange	=	Profile.ArrowRange();
				if( velocity.magnitude > fRange )
				{
					velocity				=	velocity.normalized * fRange;
					colObjTarget			=	null;
					movingObject			=	null;
					timedColObjAttack		=	false;
				}
				break;

			case ArrowType.PRINCESS_MIRROR:
			case ArrowType.PRINCESS_BUST:
			case ArrowType.PRINCESS_VASE:
			case ArrowType.PRINCESS_FRUITS:
			case ArrowType.PRINCESS_PLANT:
			case ArrowType.PRINCESS_CANDELABRA:
			case ArrowType.PRINCESS_GOBLET:
				fRange	=	ConstData.instance.berserkerMaxAttackRange;
				if( velocity.magnitude > fRange )
				{
					velocity				=	velocity.normalized * fRange;
					colObjTarget			=	null;
					movingObject			=	null;
					timedColObjAttack		=	false;
				}
				break;

			default:
				break;
		}

		// Princess objects launch silently; flak, firecracker and power arrows have their own
		// launch sound and every other type uses the normal one.
		switch( arrowType )
		{
			case ArrowType.FLAK:
				AudioMgr.instance.PlayClip( SoundType.FLAK_ARROW_SHOT );
				break;
			case ArrowType.FIRECRACKER:
				AudioMgr.instance.PlayClip( SoundType.FIRECRACKER_ARROW_SHOT );
				break;
			case ArrowType.POWER_ARROW:
				AudioMgr.instance.PlayClip( SoundType.POWER_ARROW_SHOT );
				break;
			case ArrowType.PRINCESS_MIRROR:
			case ArrowType.PRINCESS_BUST:
			case ArrowType.PRINCESS_VASE:
			case ArrowType.PRINCESS_FRUITS:
			case ArrowType.PRINCESS_PLANT:
			case ArrowType.PRINCESS_CANDELABRA:
			case ArrowType.PRINCESS_GOBLET:
				break;
			default:
				AudioMgr.instance.PlayClip( SoundType.NORMAL_ARROW_SHOT );
				break;
		}

		// The transform's right axis is kept opposite to the velocity, as UpdateFlying also does
		// while updateArrowDir is set.
		trans.right		=	velocity.normalized * -1.0f;

		// Rotation
		Vector2 vAngularSpdLimit	=	angularSpeedLimit[ (int)arrowType ];
		// Random.Range with equal bounds returns that value, so the arrow types get zero spin.
		angularSpeed	=	Random.Range(vAngularSpdLimit.x, vAngularSpdLimit.y);

		state			=	ArrowState.FLYING;
	}

	// Controlled from pillars and walls
	public virtual void StartFlying()
	{
		state				=	ArrowState.FLYING;
		checkHit			=	true;
		updateArrowDir		=	true;
		UpdateFlying();
	}
	
	/// <summary>
	/// Only the horizontal bounds are checked, with a one-unit margin on each side of the scene.
	/// </summary>
	public virtual bool CheckOutside()
	{
		return trans.position.x < (SceneDefs.instance.vMinScene.x - 1.0f) || trans.position.x > (SceneDefs.instance.vMaxScene.x + 1.0f);
	}

	public virtual void UpdateFlying()
	{
		// Normal flight uses full gravity; UpdateRicochet calls the overload with a reduced value.
		UpdateFlying( InputMgr.instance.gravity.y );
	}

	/// <summary>
	/// Moves the arrow one frame and tests for impacts. Gravity is added in two halves, one before
	/// and one after the position step, so the position moves with the average of the start and end
	/// velocities, which matches the parabola ComputeThrowVel solved for. Collision rays start at
	/// vPosition, the position before this frame's move, and run speed times deltaTime along the
	/// velocity, so they cover the segment just travelled.
	/// </summary>
	public virtual void UpdateFlying(float gravity)
	{
		Vector3 vPosition	=	trans.position;

		float fDeltaT	=	Time.deltaTime;
		// A zero or negative deltaTime, such as while paused, leaves the arrow untouched.
		if( fDeltaT <= 0 )
			return;

		// Rotate in flight
		if( angularSpeed != 0 )
			trans.Rotate(0, 0, angularSpeed * Time.deltaTime);	// Fixed rotation speed so that it looks cool

		// Update arrow y-velocity first
		velocity.y		+=	gravity * fDeltaT * 0.5f;

		SphereRayHit	rayHit			=	null;
		float			matchingDist	=	0;

		// x and y are written separately so z, which the depth blend owns, is left unchanged.
		float px		=	trans.position.x + velocity.x * fDeltaT;
		Vector3 v		=	trans.position;
		v.x				=	px;
		trans.position	=	v;
		
		float py		=	trans.position.y + velocity.y * fDeltaT;
		Vector3 v2		=	trans.position;
		v2.y			=	py;
		trans.position	=	v2;

		if( CheckOutside() )
		{
			// out of game
			RequestKill();
		}
		else
		{
			// Update depth
			if( targetDepthTimer != 0.0f && (depthTimer < targetDepthTimer) )
			{
				depthTimer				+=	fDeltaT;
				if( depthTimer >= targetDepthTimer )	// Force target depth
				{
					float pz		= targetDepth;
					Vector3 v3		= trans.position;
					v3.z			= pz;
					trans.position	= v3;
				}
				else
				{
					float deltaT		=	depthTimer / targetDepthTimer;
					float pz			=	Mathf.Lerp(initDepth, targetDepth, deltaT);
					Vector3 v4			=	trans.position;
					v4.z				=	pz;
					trans.position		=	v4;
				}
			}
			
			velocity.y				+=	gravity * fDeltaT * 0.5f;

			// Homing blends the velocity toward a vector that points at the target and has the
			// current speed, so it turns the arrow without changing its speed.
			if( homing && target )
			{
				Vector3 vTargetDiff	=	target.position - trans.position;
				vTargetDiff.z		=	0;
				float fTargetDist	=	vTargetDiff.magnitude;
				if( vTargetDiff.magnitude < autoTargetDistance )	// Only x & y is counted
				{
					if( movingObject )
					{
						// Target motion is estimated from the displacement since its previous
						// position, normalized and scaled by movingSpeed, then projected ahead by
						// the arrow's straight-line time to reach it; grounded targets have their
						// aim y put on the floor, and all aims are raised by 0.7.
						Vector2	vSpeed					=	(Vector2)(movingObject.trans.position - movingObject.prevPos);
						Vector3	vMove					=	new Vector3(vSpeed.x, vSpeed.y, 0).normalized * movingObject.movingSpeed;
						float	fArrowToTgtIntercept	=	PredictTime2XY( movingObject.trans.position, trans.position, velocity );
						Vector3	vMoveTarget				=	movingObject.trans.position + vMove * fArrowToTgtIntercept;

						if( movingObject.IsOnGround() )
							vMoveTarget.y		=	SceneDefs.instance.GetFloorHeight(vMoveTarget.x);

						vMoveTarget.y			+=	0.7f;

						vTargetDiff	=	new Vector3(vMoveTarget.x - trans.position.x, vMoveTarget.y - trans.position.y, 0).normalized * velocity.magnitude;
					}
					else
						vTargetDiff	=	vTargetDiff.normalized * velocity.magnitude;

					// The closer it gets to the target, the higher variation
					float fDelt	=	-( ( Mathf.Clamp(fTargetDist, 0, autoTargetDistance) - autoTargetDistance) / autoTargetDistance );	// [0, 1]

					fDelt		*=	0.25f;
					// Interpolate vTargetDiff & velocity, using delt = [0, 1] where 1 has the highest weight on vTargetDiff 

					velocity.x	=	Mathf.Lerp(velocity.x, vTargetDiff.x, fDelt);
					velocity.y	=	Mathf.Lerp(velocity.y, vTargetDiff.y, fDelt);

				}
			}

			// Left unchanged during a ricochet so the spin set by UpdateRicochet shows.
			if( updateArrowDir )
				trans.right		=	velocity.normalized * -1.0f;
			

			if( checkHit )
			{
				rayHit							=	new SphereRayHit();
				bool			bRayResult		=	false;
		
				Vector3 vCurrentPosition		=	vPosition;
			
				RaycastHit hitInfo				=	new RaycastHit();
	
				int layerMask				=	0;

				// Check parked vehicle 
				if( VikingSpawnPoint.instance.totalVehicleCount > 0 )
				{
					layerMask				=	(1 << GlobalObj.instance.vehicleLayer) | (1 << GlobalObj.instance.barricadeLayer);
					if (Physics.Raycast(new Vector3(vCurrentPosition.x, vCurrentPosition.y, 0), velocity, out hitInfo, velocity.magnitude * fDeltaT, layerMask))
					{
						// Explode flak, firecracker immediately
						if (ExplodeOnHit())
							OnArrowExplode();
						else
						{
							// OnHitCommon runs before the state is set because it may already
							// switch to RICOCHET or kill the arrow; the check below keeps a
							// ricochet from being overwritten by HIT.
							OnHitCommon();
		
							if( hitInfo.transform.gameObject.layer == GlobalObj.instance.vehicleLayer || hitInfo.transform.gameObject.layer == GlobalObj.instance.barricadeLayer )
							{
								Vehicle	vehicle	=	Vehicle.GetVehicleComponentInAncestors(hitInfo.transform.gameObject);
								if( vehicle )
								{
									// Only NORMAL arrows count toward the BLOCKED_HITS stat.
									if( arrowType == Arrow.ArrowType.NORMAL )
										SaveData.instance.CurrentProfile().AddStat((int)Profile.Stat.BLOCKED_HITS, 1);
									vehicle.OnArrowHit(this, hitInfo);
								}
							}
							else
							{
								// Now translate velocity to force
								if( hitInfo.transform.rigidbody )
									hitInfo.transform.rigidbody.AddForce( velocity.normalized * ConstData.instance.arrowVel2Force );

								if( state != ArrowState.RICOCHET )
									state			=	ArrowState.HIT;
								
								if( onHitMode[(int)arrowType] == OnHitMode.BREAK || onHitMode[(int)arrowType] == OnHitMode.RICOCHET )
								{
								}
								else
									AudioMgr.instance.PlayArrowImpactTwang(trans.position.x);

								// The arrow's facing is tilted a third of the way toward the
								// surface normal and then turned by up to 15 degrees either way,
								// so stuck arrows don't all sit at the same angle.
								trans.right		=	Vector3.Lerp(trans.right, hitInfo.normal, 0.33f).normalized;	// Adjust direction
								trans.Rotate(	0, 0, Random.Range(-15.0f, 15.0f)	);	// A bit deviate the angle!
							}
				
							// Snaps the arrow onto the hit point in x and y; the return after it
							// skips the timer checks for this frame.
							px				=	hitInfo.point.x;
							Vector3 v10		=	trans.position;
							v10.x			=	px;
							trans.position	=	v10;

							py				=	hitInfo.point.y;
							Vector3 v11		=	trans.position;
							v11.y			=	py;
							trans.position	=	v11;
						}
						return;
					}
				}
				
				if( state == ArrowState.FLYING )	// can change within the above if
				{
					// Don't need to check character collision if flak, firecracker or targetCharacter!
					if( !IgnoreCharacterCollision() )
					{
						matchingDist	=	velocity.magnitude * fDeltaT;
						// Characters are tested with a zero-radius ray over the distance moved
						// this frame; matchingDist is only set here.
						bRayResult	=	ColSphereMgr.instance.colLayer[(int)ColSphereMgr.ColLayer.CHAR_LAYER].Raycast(new Vector3(vCurrentPosition.x, vCurrentPosition.y, 0), velocity.normalized, rayHit, matchingDist, 0);
						if( bRayResult )
						{
							state		=	ArrowState.HIT;
							
							// On a character hit the arrow jumps to the character's transform; if
							// the hit point was off that centre, it is then shifted 0.9 units
							// along trans.right, which for non-spinning arrows points against the
							// flight direction.
							Vector2 lookatPosition	=	rayHit.transform.position;

							px			=	lookatPosition.x;
							Vector3 v12	=	trans.position;
							v12.x		=	px;
							trans.position	=	v12;

							py			=	lookatPosition.y;
							Vector3 v13	=	trans.position;
							v13.y		=	py;
							trans.position	=	v13;
							
							Vector2 dist		=	lookatPosition - (Vector2)rayHit.point;
							if(dist.x != 0 || dist.y != 0)
							{	
								px				=	trans.position.x + trans.right.x * 0.9f;
								Vector3 v14		=	trans.position;
								v14.x			=	px;
								trans.position	=	v14;
								
								py				=	trans.position.y + trans.right.y * 0.9f;
								Vector3 v15		=	trans.position;
								v15.y			=	py;
								trans.position	=	v15;
							}
						}
						else
						{
							// Projectile raycast
							if( ColSphereMgr.instance.colLayer[(int)ColSphereMgr.ColLayer.PROJECTILE_LAYER].Raycast(new Vector3(vCurrentPosition.x, vCurrentPosition.y, 0), velocity.normalized, rayHit, matchingDist, ConstData.instance.arrowProjectileRaycastRadius ) )
							{
								if( !ignoreProjectileLayer[(int)arrowType] )
									state		=	ArrowState.HIT;
							}
						}
					}
					
					if( state == ArrowState.HIT )
					{
						if( ExplodeOnHit() )
							OnArrowExplode();
						else
						{
							OnHitCommon();
		
							// Only hits whose object is a ColObject receive OnArrowHit; otherwise
							// the arrow still runs the common impact handling.
							ColObject go = rayHit.obj as ColObject;
							if (go)
							{
								if( arrowType == Arrow.ArrowType.NORMAL )
									SaveData.instance.CurrentProfile().AddStat((int)Profile.Stat.BLOCKED_HITS, 1);
								go.OnArrowHit(this, rayHit);
							}
						}
					}
					else if( velocity.y < 0 )
					{
						// Raycast from current to translated position
						if( SceneDefs.instance.GetFloorHeight(trans.position.x) >= trans.position.y )
						{
							if( Physics.Raycast(new Vector3(vCurrentPosition.x, vCurrentPosition.y, 0), velocity, out hitInfo, velocity.magnitude * fDeltaT, (1 << GlobalObj.instance.groundLayer)) )
							{
								// Explode flak, firecracker immediately
								if (ExplodeOnHit())
									OnArrowExplode();

								else
								{
									OnHitCommon();
									
									// If collider has rigidbody
									if( hitInfo.transform.rigidbody )
										hitInfo.transform.rigidbody.AddForce( velocity.normalized * ConstData.instance.arrowVel2Force );

									if( state != ArrowState.RICOCHET )
										state			=	ArrowState.HIT;
									
									if( onHitMode[(int)arrowType] == OnHitMode.BREAK || onHitMode[(int)arrowType] == OnHitMode.RICOCHET )
									{
									}
									else
										AudioMgr.instance.PlayArrowImpactTwang(trans.position.x);
									
									trans.right		=	Vector3.Lerp(trans.right, hitInfo.normal, 0.33f).normalized;	// Adjust direction
									trans.Rotate(	0, 0, Random.Range(-15.0f, 15.0f)	);	// A bit deviate the angle!
					
									px				=	hitInfo.point.x;
									Vector3 v16		=	trans.position;
									v16.x			=	px;
									trans.position	=	v16;

									py				=	hitInfo.point.y;
									Vector3 v17		=	trans.position;
									v17.y			=	py;
									trans.position	=	v17;
								}
								return;
							}
						}
					}
				}

			}
			
			// Timed arrows don't stop at the target by contact: once their flight time elapses
			// they are placed on the precomputed target point and exploded there.
			if( IsTimed() )		// Precomputed position!
			{
				timeToExplode	-=	fDeltaT;
				if( timeToExplode <= 0 )
				{
					trans.position	=	arrowTarget;
					OnArrowExplode();
				}
			}
			else if( colObjTarget )	// Arrow aims directly on target, so more refined collision detection is needed!
			{
				if( timedColObjAttack )
				{
					if( timeToExplode > 0 )
					{
						timeToExplode	-=	fDeltaT;
						// timeToExplode is set to -1 and colObjTarget cleared, so the forced hit
						// happens at most once per launch.
						if( timeToExplode < 0 )	// NOTE: Plays only once!
						{
							timeToExplode	=	-1.0f;
		
							OnHitCommon();
						
							if( rayHit == null )
								rayHit					=	new SphereRayHit();
							
							// ForceOnArrowHit receives a hit record built from the target itself,
							// with its transform position as the hit point, because no ray
							// produced one.
							rayHit.transform			=	colObjTarget.transform;
							rayHit.point				=	rayHit.transform.position;
							rayHit.obj					=	colObjTarget;
							
							colObjTarget.ForceOnArrowHit(this, rayHit);
							colObjTarget				=	null;
						}
					}
				}
				else if(colObjTarget.Raycast(new Vector3(vPosition.x, vPosition.y, 0), velocity.normalized, rayHit, matchingDist, 0, null))
				{
					OnHitCommon();
				
					if( rayHit == null )
						rayHit					=	new SphereRayHit();
					
					rayHit.transform			=	colObjTarget.transform;
					rayHit.point				=	rayHit.transform.position;
					rayHit.obj					=	colObjTarget;
					
					colObjTarget.ForceOnArrowHit(this, rayHit);
					colObjTarget				=	null;
				}
			}
		}
	}

	public virtual void StartRicochet(Vector3 hitPos, Vector3 targetPos)
	{
		StartRicochet(hitPos, targetPos, false);
	}

	/// <summary>
	/// The ricochet effect comes from the type's hitFx entry unless the four-argument overload
	/// names another.
	/// </summary>
	public virtual void StartRicochet(Vector3 hitPos, Vector3 targetPos, bool ricochetBack)
	{
		StartRicochet(hitPos, targetPos, ricochetBack, (FX_Type)hitFx[(int)arrowType]);
	}
	
	/// <summary>
	/// Only the first call has any effect while a ricochet is running. It stops homing and hit
	/// checks and damps the velocity. Example: velocity (40, -20) becomes (10, 12) when not
	/// bouncing back; with ricochetBack the x sign is flipped half the time and the spin runs the
	/// other way. Upward speed after the bounce is capped at 33.
	/// </summary>
	public virtual void StartRicochet(Vector3 hitPos, Vector3 targetPos, bool ricochetBack, FX_Type fxType)
	{
		if( state != ArrowState.RICOCHET )
		{
			state					=	ArrowState.RICOCHET;
			target					=	null;
			homing					=	false;
			checkHit				=	false;
			updateArrowDir			=	false;
			if( ricochetBack )
			{
				velocity.x			=	Random.Range(0.0f, 1.0f) <= 0.5f ? -velocity.x	*	0.25f : velocity.x * 0.25f;
				ricochetRotSpeed	=	-360 *	Random.Range(1.0f, 2.5f);
			}
			else
			{
				velocity.x			=	velocity.x * 0.25f;
				ricochetRotSpeed	=	360 *	Random.Range(1.0f, 2.5f);
			}
			velocity.y				=	-velocity.y * 0.6f;
			velocity.y				=	Mathf.Min(velocity.y, 33.0f);
			
			SpawnHitFx(fxType, hitPos);
		}
	}

	/// <summary>
	/// Negative effect indices mean no effect. The effect is placed at the hit's x and y but at the
	/// arrow's own z.
	/// </summary>
	public virtual void SpawnHitFx(FX_Type fxType, Vector3 hitPos)
	{
		if ((int)fxType >= 0)
		{
			SwarmItem si			=	GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem( (int)fxType );	// Ricochet
			if( si )
			{
				Vector3 vPos				=	si.transform.position;
				vPos.x						=	hitPos.x;
				si.transform.position		=	vPos;

				vPos						=	si.transform.position;
				vPos.y						=	hitPos.y;
				si.transform.position		=	vPos;

				// Force z-coord to the z-coordinate of the arrow.
				vPos						=	si.transform.position;
				vPos.z						=	trans.position.z;
				si.transform.position		=	vPos;
			}
		}
	}
	
	/// <summary>
	/// One-third gravity gives a slower, floatier fall; the ricochet spin is added on top of any
	/// angularSpeed rotation done in UpdateFlying.
	/// </summary>
	public virtual void UpdateRicochet()
	{
		UpdateFlying( InputMgr.instance.gravity.y * 0.33f );

		trans.Rotate(	0, 0, ricochetRotSpeed * Time.deltaTime	);
	}

	// Solve the two equations:
	// x=v0x·t
	// y=h+v0y·t+g·t^2 /2
	// ...where:
	// h - inital height of the arrow, equal to the height of the character knocking the arrow
	// g - gravitational acceleration
	[System.Serializable]
	public class QuadraticSolution
	{
		public float	neg;
		public float	pos;
	}
	
	/// <summary>
	/// Uses y = vy·t + g·t²/2 and x = vx·t to find the velocity that reaches vTargetPos after
	/// exactly time seconds. Example: dx 50, dy 0, gravity -20, time 0.5 gives d = 2.5, vy = 5 and
	/// vx = 100. The time is returned unchanged.
	/// </summary>
	public virtual float ComputeThrowVel(Vector2 vTargetPos, float time)
	{
		Vector2 trgPos	=	vTargetPos;
		Vector2 pos		=	(Vector2)trans.position;
	
		// t*Vy-0.5*g*t*t -> 0.5*g*t* t-2*Vy*t+2*Dy
		// 0 = 0.5 * g * t * t - 2 * vel0.y * t + 2 * dy;
		// After t is computed after equation, (dx = vel0.x*t) --> vel0.x = dx / t
		float d		=	trgPos.y - pos.y - (0.5f * InputMgr.instance.gravity.y * time * time);
		float vel0y	=	d / time;	// (trgPos.y - pos.y - 0.5f*gravity*t*t) / t;
		float vel0x	=	(trgPos.x - pos.x) / time;
		
		velocity.y	=	vel0y;
		velocity.x	=	vel0x;
		
		return time;
	}

	/// <summary>
	/// Same solution, but the time comes from the straight distance divided by the type's speed; a
	/// target at the arrow's own position gives zero time.
	/// </summary>
	public virtual float ComputeThrowVel(Vector2 vTargetPos)
	{
		Vector2 trgPos	=	vTargetPos;
		Vector2 pos		=	(Vector2)trans.position;
		float	range	=	(pos - trgPos).magnitude;
		float	time	=	range / arrowSpeed[(int)arrowType];
      
		// t*Vy-0.5*g*t*t -> 0.5*g*t* t-2*Vy*t+2*Dy
		// 0 = 0.5 * g * t * t - 2 * vel0.y * t + 2 * dy;
		// After t is computed after equation, (dx = vel0.x*t) --> vel0.x = dx / t
		float d		=	trgPos.y - pos.y - 0.5f * InputMgr.instance.gravity.y * time * time;
		float vel0y	=	d / time;	// (trgPos.y - pos.y - 0.5f*gravity*t*t) / t;
		float vel0x	=	(trgPos.x - pos.x) / time;

		velocity.y	=	vel0y;
		velocity.x	=	vel0x;

		return time;
	}

	/// <summary>
	/// Standard quadratic formula; returns false with the solution untouched when the discriminant
	/// is negative. Example: A 1, B -3, C 2 gives neg 1 and pos 2; when A is negative, neg is the
	/// larger root.
	/// </summary>
	public static bool QuadraticResolve(float A, float B, float C, QuadraticSolution solution)
	{
		float	D	=	B * B - 4 * A * C;
		if( D < 0 )
			return false;

		D			=	Mathf.Sqrt(D);
		solution.neg=	(-B - D) / (2 * A);
		solution.pos=	(-B + D) / (2 * A);

		return true;
	}
	
	/// <summary>
	/// Straight-line time in the x–z plane, ignoring gravity, or -1 when the velocity has no x–z
	/// part. Example: 30 units at speed 60 gives 0.5.
	/// </summary>
	public virtual float PredictTime2XZ(Vector3 pEndPos, Vector3 pInitPos, Vector3 pVel)
	{
		Vector3 vPosition	=	new Vector3(pEndPos.x - pInitPos.x, 0, pEndPos.z - pInitPos.z);
		Vector3 vVelocity	=	new Vector3(pVel.x, 0, pVel.z);
		return vVelocity.magnitude == 0 ? -1 : vPosition.magnitude / vVelocity.magnitude;
	}

	/// <summary>
	/// Same as PredictTime2XZ but in the x–y plane; homing uses it to project the target's movement
	/// ahead.
	/// </summary>
	public virtual float PredictTime2XY(Vector3 pEndPos, Vector3 pInitPos, Vector3 pVel)
	{
		Vector3 vPosition	=	new Vector3(pEndPos.x - pInitPos.x, pEndPos.y - pInitPos.y, 0);
		Vector3 vVelocity	=	new Vector3(pVel.x, pVel.y, 0);
		return vVelocity.magnitude == 0 ? -1 : vPosition.magnitude / vVelocity.magnitude;
	}

	/// <summary>
	/// Returns the time at which height fEndY is reached, or -1 if it never is. Example: start and
	/// end 0, upward speed 10, accel -10 gives roots 2 and 0; bMinPrefered selects 0 (leaving) and
	/// otherwise 2 (coming back down). A negative root is skipped in favour of the other one.
	/// </summary>
	public static float PredictTime2Height(float fEndY, float fInitY, float fInitSpeedY, bool bMinPrefered, float fAccel)
	{
		QuadraticSolution solution	=	new QuadraticSolution();

		// VY * t + 0.5f * accel * t * t + (initPos.y - endPos.y) = 0
		bool chk	=	QuadraticResolve(0.5f*fAccel, fInitSpeedY, fInitY - fEndY, solution);
		if(!chk)
			return -1;

		return	solution.neg < 0 ? solution.pos : (solution.pos < 0 ? solution.neg :
			(bMinPrefered ? Mathf.Min(solution.neg, solution.pos) : 
				Mathf.Max(solution.neg, solution.pos)));
	}
	
	// 0.5 * velY^2 / accelY
	public static float PredictMaxHeight(float initVelY, float accelY)
	{
		// Time to the apex is clamped at zero, so a body already moving down gets 0. Example:
		// velocity 10, accel -10 gives time 1 and height 5.
		float	fTime	=	Mathf.Max(initVelY / -accelY, 0);
		return	initVelY * fTime + 0.5f * accelY * fTime * fTime;
	}

	/// <summary>
	/// Constant-acceleration motion per axis. Example: from y 0 with velocity 10 and gravity -10,
	/// after 1 s y is 5.
	/// </summary>
	public static Vector3 PredictPos(Vector3 pCurrentPos, Vector3 pLinearVel, float fTime, Vector3 pGrav)
	{
		Vector3	pResult;

		pResult.x	=	pCurrentPos.x + pLinearVel.x * fTime + pGrav.x * 0.5f * fTime * fTime;
		pResult.y	=	pCurrentPos.y + pLinearVel.y * fTime + pGrav.y * 0.5f * fTime * fTime;
		pResult.z	=	pCurrentPos.z + pLinearVel.z * fTime + pGrav.z * 0.5f * fTime * fTime;

		return pResult;
	}

	/// <summary>
	/// Solves |pPrey - pHunter + pPreyVel·t| = fHunterSpeed·t as a quadratic in t; returns -1 when
	/// prey and hunter speeds are equal or there is no real solution. Example: hunter at the origin
	/// with speed 10 and a stationary prey 30 units away gives roots -3 and 3, and returns 3.
	/// </summary>
	public virtual float Intercept(Vector3 pHunter, float fHunterSpeed, Vector3 pPrey, Vector3 pPreyVel, bool bPreferMaxTime)
	{
		Vector3	v			=	pPrey - pHunter;
		float	a			=	Vector3.Dot(pPreyVel, pPreyVel);
		float	s2			=	fHunterSpeed * fHunterSpeed;
		float	aMinusS2	=	a - s2;
		float	vPreyDotV	=	Vector3.Dot(v, pPreyVel);
		float	d			=	vPreyDotV * vPreyDotV + (s2 - a) * Vector3.Dot(v, v);
		
		if( aMinusS2 == 0 || d < 0)
			return -1;
		
		float	sqrD		=	Mathf.Sqrt(d);
		
		float	t1			=	(-vPreyDotV + sqrD) / aMinusS2;
		float	t2			=	(-vPreyDotV - sqrD) / aMinusS2;

		return 
		 	t1 < 0 ? t2 : (t2 < 0 ? t1 : 
				(bPreferMaxTime ? Mathf.Max(t1, t2) : Mathf.Min(t1, t2)));
	}
	
	public virtual float InterceptXZ(Vector3 pHunter, float fHunterSpeed, Vector3 pPrey, Vector3 pPreyVel, bool bPreferMaxTime)
	{
		Vector3	pProjHunter		=	new Vector3(pHunter.x, 0, pHunter.z);
		Vector3	pProjPrey		=	new Vector3(pPrey.x, 0, pPrey.z);
		Vector3	pProjPreyVel	=	new Vector3(pPreyVel.x, 0, pPreyVel.z);

		return Intercept(pProjHunter, fHunterSpeed, pProjPrey, pProjPreyVel, bPreferMaxTime);
	}

	public virtual float InterceptXY(Vector3 pHunter, float fHunterSpeed, Vector3 pPrey, Vector3 pPreyVel, bool bPreferMaxTime)
	{
		Vector3	pProjHunter		=	new Vector3(pHunter.x, pHunter.y, 0);
		Vector3	pProjPrey		=	new Vector3(pPrey.x, pPrey.y, 0);
		Vector3	pProjPreyVel	=	new Vector3(pPreyVel.x, pPreyVel.y, 0);
		
		return Intercept(pProjHunter, fHunterSpeed, pProjPrey, pProjPreyVel, bPreferMaxTime);
	}

	// Tells where to aim for interception xy. Limited to linear movement!
	public virtual Vector3 ComputeInterception(Vector3 pTarget, Vector3 pTargetVel, Vector3 pAccel, float fSpeed)
	{
		if( fSpeed < 0 )
			fSpeed					=	velocity.magnitude;

		// Tells if target is moving
		float fTheTimeThatTargetWillCross	=	fSpeed == 0 ? 0 : (trans.position.x - pTarget.x) / fSpeed;

		// Hunter(arrow), speedH, Prey(MovingObject), velP, prefered time
		float	fTimeMinimal	=	Intercept
			( new Vector3(trans.position.x, trans.position.y, 0), fSpeed, pTarget, pTargetVel, false);
		
		Vector3	pInterceptMinimalPos	=	PredictPos(pTarget, pTargetVel,
			(fTimeMinimal < 0 ? fTheTimeThatTargetWillCross : fTimeMinimal), pAccel);
		
		float	fTimeMaximal	=	Intercept
			( new Vector3(trans.position.x, trans.position.y, 0), fSpeed, pTarget, pTargetVel, true);

		Vector3	pInterceptMaximalPos	=	PredictPos(pTarget, pTargetVel,
			(fTimeMaximal < 0 ? fTheTimeThatTargetWillCross : fTimeMaximal), pAccel);

		Vector3	pInterceptPos;

		// Unconditional target
		if( !((fTimeMinimal < 0 && fTimeMaximal < 0) ||
			(fTimeMinimal > 0 && fTimeMaximal > 0))	)
		{
			if( fTimeMinimal >= 0 )
				pInterceptPos	=	pInterceptMinimalPos;
			else
				pInterceptPos	=	pInterceptMaximalPos;
			
			return pInterceptPos;
		}

		// Prefer the lower intercept point
		if( pInterceptMaximalPos.y <= pInterceptMinimalPos.y )
			pInterceptPos	=	pInterceptMinimalPos;
		else
			pInterceptPos	=	pInterceptMaximalPos;
			
		return pInterceptPos;
	}

	// Arrow normal impact.. it can do different noises
	public virtual void OnHitCommon()
	{
		switch( onHitMode[(int)arrowType] )
		{
		case OnHitMode.BREAK:
			AudioMgr.instance.PlayClipEx(SoundType.PROJECTILE_CRASH, trans.position.x, 0.33f, AudioMgr.soundFrameDelay);

			SpawnHitFx((FX_Type)hitFx[(int)arrowType], trans.position);

			RequestKill();
			break;
		case OnHitMode.RICOCHET:
			AudioMgr.instance.PlayClipEx(SoundType.PROJECTILE_CLANG, trans.position.x, 0.33f, AudioMgr.soundFrameDelay);
			StartRicochet(trans.position, trans.position);
			_lifeSpanLeft							=	hitTTL;
			Invoke("FadeOut", hitTTL - MaterialFadeMgr.fadeOutTime);
			break;
		case OnHitMode.STICK:
		default:
			_lifeSpanLeft							=	hitTTL;
			Invoke("FadeOut", hitTTL - MaterialFadeMgr.fadeOutTime);
			break;
		}
	}

	/// <summary>
	/// EXPLODED makes FrameUpdate stop moving the arrow; only flak and firecracker have explosion
	/// effects, so other types stay where they are.
	/// </summary>
	public virtual void OnArrowExplode()
	{
		state				=	ArrowState.EXPLODED;

		switch( arrowType )
		{
		case ArrowType.FLAK:
			OnFlakArrowExplode();
			break;
		case ArrowType.FIRECRACKER:
			StartCoroutine( OnFirecrackerArrowExplode() );
			break;
		}
	}

	/// <summary>
	/// A single explosion of radius explosionRadius at the arrow's position; the arrow is released
	/// in the same call.
	/// </summary>
	public virtual void OnFlakArrowExplode()
	{
		SwarmItem si		=	GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.FLAK_EXPLOSION);
		if( si )
			si.transform.position	=	trans.position;
		AudioMgr.instance.PlayClip(SoundType.FLAK_EXPLOSION);
		RequestKill();
		SceneDefs.instance.ExplosionEvent(trans.position, explosionRadius, false, 0, true);
	}

	// Firecracker spawns small explosion in random places nearby
	public virtual IEnumerator OnFirecrackerArrowExplode()
	{
		// Relies on render having been found by Initialize.
		render.enabled				=	false;
		
		AudioMgr.instance.PlayClip(SoundType.FIRECRACKER_EXPLOSION);
		
		SwarmItem si		=	GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.FIRECRACKER_EXPLOSION);
		if( si )	si.transform.position	=	trans.position;
		
		// Center
		SceneDefs.instance.ExplosionEvent(trans.position, explosionRadius, false, 0, true);
		
		yield return new WaitForSeconds(0.33f);
		
		for(int i=0;i<8;i++)
		{
			Vector2 newPosition	=	Random.insideUnitCircle * explosionRadius * 1.5f;
			si				=	GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.FIRECRACKER_EXPLOSION_MINI);
			Vector3 newPos	=	trans.position;
			newPos.x		+=	newPosition.x;
			newPos.y		+=	newPosition.y;
			if( si )	si.transform.position	=	newPos;
			
			// Don't play mini explosion sound, as it gets really loud!

			SceneDefs.instance.ExplosionEvent(newPos, explosionRadius, false, 0, true);

			yield return new WaitForSeconds(0.05f);

		}

		RequestKill();

		SceneDefs.instance.ExplosionEvent(trans.position, explosionRadius );
	}

//////================================================================API
	public virtual	bool IsFlak()					=>	arrowType == Arrow.ArrowType.FLAK;

	public virtual	bool IsFirecracker()			=>	arrowType == Arrow.ArrowType.FIRECRACKER;

	/// <summary>
	/// An arrow with a direct colObjTarget skips character raycasts because its hit is delivered by
	/// the timer in UpdateFlying.
	/// </summary>
	public virtual bool IgnoreCharacterCollision()	=>	(IsFlak() || IsFirecracker() || colObjTarget != null);

	public virtual bool ExplodeOnHit()				=>	(IsFlak() || IsFirecracker());
	
	public virtual	bool IsTimed()					=>	(IsFlak() || IsFirecracker());

	/// <summary>
	/// Power arrows deal fire damage; every other type deals standard damage.
	/// </summary>
	public virtual Character.DamageType GetDamageType() { 
		Character.DamageType t;
		switch(arrowType)
		{
		case ArrowType.POWER_ARROW:
			t	=	Character.DamageType.FIRE;
			break;
		default:
			t	=	Character.DamageType.STANDARD;
			break;
		}
		return t;
	}

	public virtual bool Sticky()
	{
		// True only for the arrow types, since the princess types all break or ricochet.
		return onHitMode[(int)arrowType] == OnHitMode.STICK;
	}

	public virtual void OnKill()
	{
		// Princess types carry the MAX_ARROW_RANGE marker, so they add no kill count.
		if( onKillStat[(int)arrowType] != Profile.Stat.MAX_ARROW_RANGE )
			SaveData.instance.CurrentProfile().AddKillCount((int)onKillStat[(int)arrowType]);
	}
}

/*
 * Defines several siege vehicle behaviours built on Vehicle. Push-style vehicles drive toward a
 * target x and react once they reach it. The tank and auto transport restart their own wheels. The
 * ram is pushed and then released to strike the fortress, and the tower unloads its crew along a
 * path. The catapult walks through its states and uses a small timed-event scheduler tied to its
 * throw animations. Each frame Update calls UpdateVehicleState, then a per-type check that
 * compares the root transform's x with a target x; crossing that x leads to OnTargetArrived, OnRam
 * or OnMoveToAttackPointEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class AutoTransportVehicle : TowerVehicle
{
	/// <summary>
	/// No character pushes this vehicle: UpdatePusher restarts the wheels itself each frame. A
	/// destroyed vehicle only updates its material, and once ARRIVED nothing more runs.
	/// </summary>
	public override void Update()
	{
		if (vehicleState == VehicleState.DESTROYED)
		{
			VehicleMatUpdate();
		}
		else
		{
			UpdatePusher();
			UpdateVehicleState();
			if (pushState == PushState.MOVE_TO_TARGET)
			{
				UpdateMoveToTarget();
			}
			else if (pushState == PushState.ARRIVED)
			{
				return;
			}
		}
	}

	/// <summary>
	/// Arrival needs the root to have reached or passed moveTargetPoint and the vehicle to be
	/// balanced. For example, with a target of 40 and root x of 40.2, 40 - 40.2 = -0.2 is not above
	/// 0, so the vehicle arrives if it is balanced.
	/// </summary>
	public override void UpdateMoveToTarget()
	{
		if (!(moveTargetPoint - _root.position.x > 0) && IsBalanced())
		{
			OnTargetArrived();
		}
	}

	/// <summary>
	/// Replaces the pusher search and returns null on every path. When the vehicle is balanced but
	/// its wheels are stopped, as StartUnbalanced leaves them, it starts running again.
	/// </summary>
	public override Character UpdatePusher()
	{
		if (vehicleState == VehicleState.BALANCED && currentWheelSpeed == 0)
		{
			StartRun();
		}
		return null;
	}

	public virtual void StartRun()
	{
		LockPos(false);
		SetKinematic(false);
		SetWheelSpeed(pushWheelSpeed);
	}

	/// <summary>
	/// The state guard makes repeated calls harmless. prevVehicleState is recorded before
	/// vehicleState is overwritten, and the sound is skipped when _root is missing.
	/// </summary>
	public override void StartUnbalanced()
	{
		if (vehicleState != VehicleState.UNBALANCED)
		{
			prevVehicleState = vehicleState;
			StopCrew();
			SetWheelSpeed(0);
			vehicleState = VehicleState.UNBALANCED;
			if (_root)
			{
				AudioMgr.instance.PlayClip(SoundType.VEHICLE_UNBALANCED, _root.position.x);
			}
			if (!RuntimeServices.EqualityOperator(catapult, null))
			{
				StartCatapultIdle();
			}
		}
	}

	/// <summary>
	/// Only zeroes the wheel speed, so StartUnbalanced ends up setting it to 0 twice.
	/// </summary>
	public virtual void StopCrew()
	{
		SetWheelSpeed(0);
	}
}

[Serializable]
public class Catapult : Vehicle
{
	public enum CatapultState
	{
		IDLE,
		MOVE_TO_ATTACK_POINT,
		READY,
		RELOAD,
		ATTACK
	}

	/// <summary>
	/// Sizes the event arrays in the constructor, so a change to this static affects only catapults
	/// created afterwards.
	/// </summary>
	[NonSerialized]
	public static int mainEventMax = 2;

	public CatapultState state;

	public VikingCatapult vikingCatapult;

	public CatapultObstacle catapultObstacle;

	private Transform catapultTrans;

	private Transform spoonTrans;

	private HingeJoint spoonJoint;

	/// <summary>
	/// Stores the Catapult child's local position when InitializeTrans first runs.
	/// </summary>
	private Vector3 deltaTrans;

	[HideInInspector]
	public Transform pushHandle;

	[HideInInspector]
	public Transform rockTrans;

	public Rock rock;

	/// <summary>
	/// Raised by the OnAttack animation event and consumed by CheckAttackEvent in the same
	/// LateUpdate.
	/// </summary>
	private bool onAttack;

	public float attackPoint;

	/// <summary>
	/// Callbacks and trigger times are parallel arrays. Entries below mainEventDataCount are live,
	/// currentMainEvent is the next one to fire, and currentMainEventTime counts seconds since the
	/// schedule was set.
	/// </summary>
	protected Action[] mainEventCB;

	protected float[] mainEventTime;

	protected int mainEventDataCount;

	protected int currentMainEvent;

	protected float currentMainEventTime;

	public Catapult()
	{
		state = CatapultState.IDLE;
		mainEventCB = new Action[mainEventMax];
		mainEventTime = new float[mainEventMax];
	}

	/// <summary>
	/// Parents the rock to the Rock child of the spoon and resets its local transform so it sits
	/// exactly there. Passing null only clears the reference.
	/// </summary>
	public virtual void SetRock(Rock _rock)
	{
		rock = _rock;
		if (rock)
		{
			rock.trans.parent = rockTrans;
			rock.trans.localPosition = Vector3.zero;
			rock.trans.localRotation = Quaternion.identity;
			rock.trans.localScale = Vector3.one;
		}
	}

	/// <summary>
	/// The axis and vehicle type are set before base.Awake runs. The mixing transforms limit both
	/// throw clips to the spoon hierarchy.
	/// </summary>
	public virtual void Awake()
	{
		unbalanceAxis = VehicleAxis.Z_AXIS;
		vehicleType = VikingSpawnPoint.VehicleType.CATAPULT;
		base.Awake();
		InitializeTrans();
		InitializeSM();
		if (animation && spoonTrans)
		{
			animation["ThrowViking_Start"].AddMixingTransform(spoonTrans);
			animation["ThrowViking_End"].AddMixingTransform(spoonTrans);
		}
	}

	public virtual void InitializeSM()
	{
	}

	public virtual void ResetOffspringUpdate()
	{
	}

	/// <summary>
	/// Runs only while _root is unset, so the calls from Awake and OnInitVehicle do the work once.
	/// The hierarchy must contain Catapult, Catapult/Push_Handle, Spoon and Spoon/Rock. _root
	/// becomes the Catapult child, so every later position check uses that body.
	/// </summary>
	public virtual void InitializeTrans()
	{
		if (!_root)
		{
			trans = transform;
			catapultTrans = trans.Find("Catapult");
			spoonTrans = trans.Find("Spoon");
			rockTrans = spoonTrans.Find("Rock");
			pushHandle = catapultTrans.Find("Push_Handle");
			deltaTrans = catapultTrans.localPosition;
			_root = catapultTrans;
		}
	}

	public override void OnInitVehicle()
	{
		InitializeTrans();
		if (spoonTrans)
		{
			spoonJoint = spoonTrans.gameObject.GetComponent(typeof(HingeJoint)) as HingeJoint;
		}
	}

	/// <summary>
	/// Events fire first, so an OnAttack raised this frame launches the rock before the frame ends.
	/// </summary>
	public override void LateUpdate()
	{
		UpdateMainAnimEvents();
		CheckAttackEvent();
	}

	/// <summary>
	/// One-shot: the flag is cleared and the rock is launched from its current spoon position
	/// toward the fortress's airborne attack position. The reference is then dropped, so the next
	/// throw needs SetRock.
	/// </summary>
	public virtual void CheckAttackEvent()
	{
		if (onAttack)
		{
			onAttack = false;
			if (rock)
			{
				rock.StartCatapultAttack(rockTrans.position, Fortress.instance.airborneAttackPos);
				rock = null;
			}
		}
	}

	public virtual void UpdateLocalBounds()
	{
	}

	public virtual void OnVikingClear()
	{
		SetKinematic(false);
	}

	/// <summary>
	/// Plays the wind-up clip and schedules OnReloadEnd 0.7 s later. The state goes straight to
	/// READY.
	/// </summary>
	public virtual void StartReload()
	{
		AudioMgr.instance.PlayClip(SoundType.CATAPULT_RELOAD, _root.position.x);
		ThrowViking_Start(0.05f);
		state = CatapultState.READY;
	}

	/// <summary>
	/// attackSpeed scales only the clip. The event times 0.1667 s and 1.0667 s are counted with
	/// Time.deltaTime and do not change with it. onAttack is reset so a stale flag cannot launch
	/// early.
	/// </summary>
	public virtual void StartAttack(float attackSpeed)
	{
		AudioMgr.instance.PlayClip(SoundType.CATAPULT_ATTACK, _root.position.x);
		ThrowViking_End(0.05f, attackSpeed);
		state = CatapultState.ATTACK;
		onAttack = false;
	}

	public virtual void OnAttack()
	{
		onAttack = true;
	}

	public virtual void OnAttackEnd()
	{
	}

	public virtual void OnReloadEnd()
	{
		if (vikingCatapult)
		{
			vikingCatapult.OnCatapultRelease_();
		}
	}

	/// <summary>
	/// Notifies the obstacle and the viking, then drops any loaded rock, so nothing is left on a
	/// dead catapult.
	/// </summary>
	public override void OnDestroyed()
	{
		base.OnDestroyed();
		if (catapultObstacle)
		{
			catapultObstacle.OnCatapultDestroyed();
		}
		if (vikingCatapult)
		{
			vikingCatapult.OnCatapultDestroyed();
		}
		if (rock)
		{
			rock.StartDropped();
			rock = null;
		}
	}

	public virtual void OnVikingFetch(Viking viking)
	{
		if (catapultObstacle)
		{
			catapultObstacle.OnVikingFetch(viking);
		}
	}

	/// <summary>
	/// Places the catapult a bind distance further along x from the viking, at the same y and z,
	/// and turns it 180 degrees about y. For example, a viking at x 10 with a bind distance of 2
	/// puts the catapult at x 12. A null argument only clears the link.
	/// </summary>
	public virtual void SetVikingCatapult(VikingCatapult vc)
	{
		if (vikingCatapult)
		{
			vikingCatapult = null;
		}
		vikingCatapult = vc;
		if (vc)
		{
			float bindX = vc.trans.position.x + ConstData.instance.vikingCatapultBindDistance;
			float y = vc.trans.position.y;
			Vector3 position = vc.trans.position;
			Initialize(new Vector3(bindX, y, position.z));
			trans.rotation = Quaternion.identity;
			trans.Rotate(new Vector3(0, 180, 0));
		}
	}

	/// <summary>
	/// Only MOVE_TO_ATTACK_POINT has per-frame work. The other states advance through the animation
	/// callbacks and the viking.
	/// </summary>
	public virtual void Update()
	{
		UpdateVehicleState();
		CatapultState catapultState = state;
		if (catapultState == CatapultState.IDLE)
		{
		}
		else if (catapultState == CatapultState.MOVE_TO_ATTACK_POINT)
		{
			UpdateMoveToAttackPoint();
		}
		else
		{
			switch (catapultState)
			{
				case CatapultState.READY:
					break;
				case CatapultState.RELOAD:
					break;
				case CatapultState.ATTACK:
					break;
			}
		}
		VehicleMatUpdate();
	}

	/// <summary>
	/// The obstacle's own x becomes the attack point.
	/// </summary>
	public virtual void StartGotoObstacle(CatapultObstacle obstacle)
	{
		catapultObstacle = obstacle;
		StartMoveToAttackPoint(obstacle.transform.position.x);
	}

	public virtual void StartMoveToAttackPoint(float _attackPoint)
	{
		state = CatapultState.MOVE_TO_ATTACK_POINT;
		SetKinematic(false);
		SetMoving(true);
		attackPoint = _attackPoint;
	}

	/// <summary>
	/// Fires once the root reaches or passes attackPoint from below. With attackPoint 30, a root at
	/// 29.9 keeps moving and a root at 30 arrives.
	/// </summary>
	public virtual void UpdateMoveToAttackPoint()
	{
		if (!(_root.position.x < attackPoint))
		{
			OnMoveToAttackPointEnd();
		}
	}

	/// <summary>
	/// Stops the wheels and locks the position before telling the obstacle, then hands over to
	/// StartReady.
	/// </summary>
	public virtual void OnMoveToAttackPointEnd()
	{
		SetMoving(false);
		LockPos(true);
		if (catapultObstacle)
		{
			catapultObstacle.OnCatapultArrived();
		}
		StartReady();
	}

	public virtual void StartReady()
	{
		SetMoving(false);
		state = CatapultState.READY;
		if (vikingCatapult)
		{
			vikingCatapult.StartCatapultReady();
		}
	}

	/// <summary>
	/// The loop sound and the wheel speed are switched together, so a moving catapult is always
	/// audible and a stopped one is silent.
	/// </summary>
	public virtual void SetMoving(bool b)
	{
		if (b)
		{
			PlayLoop(SoundType.VEHICLE_MOVE);
			SetWheelSpeed(pushWheelSpeed);
		}
		else
		{
			StopLoop();
			SetWheelSpeed(0);
		}
	}

	/// <summary>
	/// Only pos.x is used. y is snapped to the scene floor height at that x and z is kept, after
	/// which the viking catapult is asked to follow.
	/// </summary>
	public virtual void SetPos(Vector2 pos)
	{
		float x = pos.x;
		Vector3 position = trans.position;
		position.x = x;
		trans.position = position;
		float floorHeight = SceneDefs.instance.GetFloorHeight(pos.x);
		position = trans.position;
		position.y = floorHeight;
		trans.position = position;
		if (vikingCatapult)
		{
			vikingCatapult.UpdateMoveToAttackPointAux();
		}
	}

	/// <summary>
	/// Clears the old obstacle's back-reference so it no longer points at this catapult.
	/// </summary>
	public virtual void SetCatapultObstacle(CatapultObstacle obstacle)
	{
		if (catapultObstacle)
		{
			catapultObstacle.catapult = null;
		}
		catapultObstacle = obstacle;
	}

	public virtual void OnVikingDead()
	{
		if (catapultObstacle)
		{
			catapultObstacle.OnVikingDead();
		}
		SetVikingCatapult(null);
	}

	public virtual void ThrowViking_Start(float blend)
	{
		mainEventDataCount = 0;
		animation.CrossFade("ThrowViking_Start", blend);
		SetMainEvent(OnReloadEnd, 0.7f);
	}

	public virtual void ThrowViking_End(float blend, float attackSpeed)
	{
		mainEventDataCount = 0;
		animation.CrossFade("ThrowViking_End", blend);
		animation["ThrowViking_End"].speed = attackSpeed;
		SetMainEventData(new Action[2]
		{
			OnAttack,
			OnAttackEnd
		}, new float[2] { 0.16666667f, 1.0666667f });
	}

	/// <summary>
	/// Several events can fire in one long frame. For example, with times 0.1667 and 1.0667 and
	/// elapsed time 1.1, OnAttack fires and then OnAttackEnd. The index advances before each
	/// callback, and the break after the last event stops the loop from reading past the live
	/// entries.
	/// </summary>
	public virtual void UpdateMainAnimEvents()
	{
		if (currentMainEvent >= mainEventDataCount)
		{
			return;
		}
		currentMainEventTime += Time.deltaTime;
		while (mainEventTime[currentMainEvent] <= currentMainEventTime)
		{
			int eventIndex = currentMainEvent;
			currentMainEvent++;
			if (currentMainEvent >= mainEventDataCount)
			{
				mainEventCB[eventIndex]();
				break;
			}
			mainEventCB[eventIndex]();
		}
	}

	/// <summary>
	/// Replaces any pending schedule with one event and restarts the clock at 0.
	/// </summary>
	public virtual void SetMainEvent(Action newEventCB, float eventTime)
	{
		mainEventCB[0] = newEventCB;
		mainEventTime[0] = eventTime;
		mainEventDataCount = 1;
		currentMainEvent = 0;
		currentMainEventTime = 0f;
	}

	/// <summary>
	/// The live count is the shorter of the two array lengths, and the clock restarts.
	/// </summary>
	public virtual void SetMainEventData(Action[] newEventCB, float[] eventTime)
	{
		int i;
		mainEventDataCount = Mathf.Min(newEventCB.Length, eventTime.Length);
		for (i = 0; i < mainEventDataCount; i++)
		{
			mainEventCB[i] = newEventCB[i];
			mainEventTime[i] = eventTime[i];
		}
		currentMainEvent = 0;
		currentMainEventTime = 0f;
	}
}

[Serializable]
public class DemolitionRock : MonoBehaviour
{
	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	/// <summary>
	/// Destroys the whole root hierarchy, not just this object.
	/// </summary>
	public virtual void Kill()
	{
		UnityEngine.Object.Destroy(transform.root.gameObject);
	}

	/// <summary>
	/// Crushes a viking found on the hit object or its ancestors, then mirrors the rock's velocity
	/// off a horizontal plane, so (3,-4,0) becomes (3,4,0). Hitting a Rock calls Crush.
	/// </summary>
	public virtual void OnCollisionEnter(Collision collision)
	{
		Viking vikingComponentInAncestors = Viking.GetVikingComponentInAncestors(collision.gameObject);
		if (vikingComponentInAncestors)
		{
			vikingComponentInAncestors.Crush(null, GetComponent<Rigidbody>().velocity);
			GetComponent<Rigidbody>().velocity = Vector3.Reflect(GetComponent<Rigidbody>().velocity, Vector3.up);
		}
		Rock rock = (Rock) collision.gameObject.GetComponent(typeof(Rock));
		if (rock)
		{
			Crush(collision);
		}
	}

	/// <summary>
	/// Reads the first contact, so the collision must have at one least contact. The value is the
	/// absolute normal component of the relative velocity times the rock's mass.
	/// </summary>
	public virtual void Crush(Collision col)
	{
		float f = Mathf.Abs(Vector3.Dot(col.contacts[0].normal, col.relativeVelocity) * GetComponent<Rigidbody>().mass);
	}
}

[Serializable]
public class PushVehicle : Vehicle
{
	public enum PushState
	{
		MOVE_TO_TARGET,
		ARRIVED
	}

	public PushState pushState;

	public bool lockOnArrive;

	public PushVehicle()
	{
		pushState = PushState.MOVE_TO_TARGET;
		lockOnArrive = true;
	}

	/// <summary>
	/// Does not look for a pusher; ShieldVehicle adds that step.
	/// </summary>
	public virtual void Update()
	{
		if (vehicleState == VehicleState.DESTROYED)
		{
			VehicleMatUpdate();
		}
		else
		{
			UpdateVehicleState();
			if (pushState == PushState.MOVE_TO_TARGET)
			{
				UpdateMoveToTarget();
			}
			else if (pushState == PushState.ARRIVED)
			{
				return;
			}
		}
	}

	/// <summary>
	/// ARRIVED stops Update from testing arrival again. The pushing character is released, and the
	/// position is locked only when lockOnArrive is set.
	/// </summary>
	public override void OnTargetArrived()
	{
		pushState = PushState.ARRIVED;
		if (pusherChar)
		{
			pusherChar.OnVehiclePushStop();
			pusherChar = null;
		}
		if (lockOnArrive)
		{
			LockPos(true);
		}
	}
}

[Serializable]
public class RamVehicle : Vehicle
{
	/// <summary>
	/// Distance before the fortress x at which the ram counts as a hit.
	/// </summary>
	public float ramOffset;

	public float stopPushingX;

	private bool pushRam;

	/// <summary>
	/// Forward distance covered since the current pusher took over.
	/// </summary>
	private float pushedMeters;

	private float ramPrevPos;

	public RamVehicle()
	{
		ramOffset = 5.5f;
		pushRam = true;
	}

	public virtual void Start()
	{
		base.Start();
		stopPushingX = SceneDefs.instance.ramReleasePoint;
		moveTargetPoint = stopPushingX;
		pushRam = true;
	}

	/// <summary>
	/// Left empty, so reaching moveTargetPoint does nothing here. Release is handled by
	/// UpdateMoveRam.
	/// </summary>
	public override void OnTargetArrived()
	{
	}

	/// <summary>
	/// Clearing pushRam stops UpdateMoveRam. The wheels keep pushWheelSpeed and the position is
	/// unlocked, so the ram rolls on by itself.
	/// </summary>
	public virtual void OnReleaseRam()
	{
		if (pusherChar)
		{
			pusherChar.OnVehiclePushStop();
			pusherChar = null;
		}
		pushRam = false;
		SetWheelSpeed(pushWheelSpeed);
		LockPos(false);
	}

	/// <summary>
	/// The fortress check runs every frame, both before and after release.
	/// </summary>
	public virtual void Update()
	{
		if (vehicleState == VehicleState.DESTROYED)
		{
			VehicleMatUpdate();
		}
		else
		{
			UpdateVehicleState();
			CheckRamFortress();
			if (pushRam)
			{
				UpdateMoveRam();
			}
		}
	}

	/// <summary>
	/// Counts only forward motion. From 10 to 10.4 adds 0.4, and moving back to 10.1 adds nothing.
	/// After more than 1.5 m, the ram is released once it is past stopPushingX and balanced.
	/// </summary>
	public virtual void UpdateMoveRam()
	{
		if (!alive)
		{
			return;
		}
		UpdatePusher();
		if (!pusherChar)
		{
			return;
		}
		float x = GetRootTrans().position.x;
		pushedMeters += Mathf.Max(x - ramPrevPos, 0f);
		ramPrevPos = x;
		if (pushedMeters <= 1.5f)
		{
			return;
		}
		if (!(_root.position.x <= stopPushingX) && IsBalanced())
		{
			OnReleaseRam();
		}
	}

	/// <summary>
	/// With the fortress at x 100 and an offset of 5.5, any root x of 94.5 or more calls OnRam,
	/// every frame it stays there.
	/// </summary>
	public virtual void CheckRamFortress()
	{
		float ramTargetX = Fortress.instance.GetPos().x - ramOffset;
		if (!(ramTargetX - GetRootTrans().position.x > 0))
		{
			OnRam();
		}
	}

	/// <summary>
	/// Acts only while the doors are closed. It applies a force of (-1250,350,0) to the root,
	/// destroys the vehicle with a leftward impulse and deals ram damage to the fortress.
	/// </summary>
	public virtual void OnRam()
	{
		if (Fortress.instance.DoorsClosed())
		{
			Vector3 vector = new Vector3(-25f, 7f, 0f);
			_root.GetComponent<Rigidbody>().AddForce(vector * 50f);
			OnVehicleDestroy(Vector3.left * 10f);
			Fortress.instance.OnMeleeHit(ConstData.instance.ramDamage, DoorOpenType.DESTROY_RAM);
		}
	}

	/// <summary>
	/// A new non-null pusher resets the distance baseline to the current root x.
	/// </summary>
	public override void OnCharPush(Character character)
	{
		base.OnCharPush(character);
		if (character)
		{
			ramPrevPos = GetRootTrans().position.x;
			pushedMeters = 0f;
		}
	}

	/// <summary>
	/// When the crew is ready, every viking in the crew gets the KAMIKAZEE trophy property set to
	/// 1.
	/// </summary>
	public override bool InitializeCrew()
	{
		bool crewReady = base.InitializeCrew();
		if (crewReady && !RuntimeServices.EqualityOperator(vikings, null))
		{
			int i;
			for (i = 0; i < vikings.Length; i++)
			{
				vikings[i].charTrophyData.SetProp(CharTrophyData.CharTrophyProp.KAMIKAZEE, 1);
			}
		}
		return crewReady;
	}
}

[Serializable]
public class ShieldVehicle : PushVehicle
{
	private HingeJoint shieldHinge;

	private bool targetArrived;

	/// <summary>
	/// The target is fortress x minus 5.5. It is computed again when a character starts pushing, in
	/// case the fortress was missing here.
	/// </summary>
	public virtual void Awake()
	{
		base.Awake();
		unbalanceAxis = VehicleAxis.Z_AXIS;
		ComputeMoveTarget();
	}

	public virtual void ComputeMoveTarget()
	{
		if (Fortress.instance != null)
		{
			moveTargetPoint = Fortress.instance.GetPos().x - 5.5f;
		}
	}

	/// <summary>
	/// Overridden empty, so the base vehicle's init behaviour does not run.
	/// </summary>
	public override void OnInitVehicle()
	{
	}

	public override void OnCharPush(Character character)
	{
		base.OnCharPush(character);
		if (character != null)
		{
			ComputeMoveTarget();
		}
	}

	public override void Initialize(Vector3 initPos)
	{
		base.Initialize(initPos);
		Transform transform = this.transform.Find("Shield_01");
		if (transform)
		{
			shieldHinge = transform.gameObject.GetComponent(typeof(HingeJoint)) as HingeJoint;
		}
	}

	/// <summary>
	/// The pusher is looked up only until the target is reached.
	/// </summary>
	public override void Update()
	{
		base.Update();
		if (!targetArrived)
		{
			UpdatePusher();
		}
	}

	public override void OnTargetArrived()
	{
		base.OnTargetArrived();
		targetArrived = true;
	}

	/// <summary>
	/// Returns false once the target is reached; otherwise the base class decides.
	/// </summary>
	public override bool CheckBulwarkCharactersEnabled()
	{
		bool result = !targetArrived;
		if (result)
		{
			result = base.CheckBulwarkCharactersEnabled();
		}
		return result;
	}
}

[Serializable]
public class TankVehicle : RamVehicle
{
	/// <summary>
	/// These are thresholds for CheckUnbalanceAngle. Below 0.94 the tank becomes unbalanced, above
	/// 0.96 it recovers, and below 0.75 it starts to drop. At 0.95 it keeps whichever state it
	/// already has.
	/// </summary>
	[NonSerialized]
	public static float tankVehicleUnbalanceAngle = 0.94f;

	[NonSerialized]
	public static float tankVehicleBalancedAngle = 0.96f;

	[NonSerialized]
	public static float tankVehicleUnbalanceDropAngle = 0.75f;

	private Transform ram;

	public float bobbingAmplitude;

	public Transform[] wheelFront;

	public TankVehicle()
	{
		bobbingAmplitude = 0.5f;
	}

	/// <summary>
	/// Runs on its own like the auto transport and checks for a fortress hit every frame. It has no
	/// push or release phase.
	/// </summary>
	public override void Update()
	{
		if (vehicleState == VehicleState.DESTROYED)
		{
			VehicleMatUpdate();
		}
		else
		{
			UpdatePusher();
			UpdateVehicleState();
			UpdateBobbing();
			CheckRamFortress();
		}
	}

	public override Character UpdatePusher()
	{
		if (vehicleState == VehicleState.BALANCED && currentWheelSpeed == 0)
		{
			StartRun();
		}
		return null;
	}

	public virtual void StartRun()
	{
		LockPos(false);
		SetKinematic(false);
		SetWheelSpeed(pushWheelSpeed);
	}

	/// <summary>
	/// Skips RamVehicle's crew marking and uses the plain vehicle crew setup.
	/// </summary>
	public override bool InitializeCrew()
	{
		return VehicleInitializeCrew();
	}

	/// <summary>
	/// Takes two passes, first counting the Front children of the wheels and then filling them in,
	/// so the array is exactly sized. If none are found, wheelFront keeps its previous value.
	/// </summary>
	public override void Initialize(Vector3 vehiclePos)
	{
		base.Initialize(vehiclePos);
		if (_root != null)
		{
			ram = _root.Find("Ram");
		}
		int frontCount = 0;
		int i;
		Transform transform;
		for (i = 0; i < wheel.Length; i++)
		{
			transform = wheel[i].transform.Find("Front");
			if (transform)
			{
				frontCount++;
			}
		}
		if (frontCount <= 0)
		{
			return;
		}
		wheelFront = new Transform[frontCount];
		frontCount = 0;
		i = 0;
		while (i < wheel.Length)
		{
			transform = wheel[i].transform.Find("Front");
			if (transform)
			{
				wheelFront[frontCount++] = transform;
			}
			i++;
		}
	}

	/// <summary>
	/// Runs only while balanced and moving. If no more than half the seats are crewed, the tank is
	/// destroyed; for example, 3 of 6 is enough. This check also prevents a division by zero.
	/// Otherwise the ram's local z becomes the amplitude plus the average local height of the
	/// crew's right forearms.
	/// </summary>
	public virtual void UpdateBobbing()
	{
		if (vehicleState != VehicleState.BALANCED || currentWheelSpeed == 0)
		{
			return;
		}
		int i = 0;
		float armHeightSum = 0f;
		for (i = 0; i < vikingCount; i++)
		{
			armHeightSum += vikings[i].transform.InverseTransformPoint(vikings[i].foreArm_R.position).y;
		}
		if ((float) vikingCount <= (float) vikings.Length * 0.5f)
		{
			OnVehicleDestroy(Vector3.down);
			return;
		}
		armHeightSum /= vikingCount;
		float z = bobbingAmplitude + armHeightSum;
		Vector3 localPosition = ram.localPosition;
		localPosition.z = z;
		ram.localPosition = localPosition;
	}

	/// <summary>
	/// Returns an empty enumerator, so this vehicle deals no crew damage.
	/// </summary>
	public override IEnumerator DamageVikings()
	{
		return (IEnumerator) UnityRuntimeServices.EmptyEnumerator;
	}

	/// <summary>
	/// Same as the ram's hit but weaker: a force of (-125,35,0) and a leftward impulse of 2.
	/// </summary>
	public override void OnRam()
	{
		if (Fortress.instance.DoorsClosed())
		{
			Vector3 vector = new Vector3(-25f, 7f, 0f);
			_root.GetComponent<Rigidbody>().AddForce(vector * 5f);
			OnVehicleDestroy(Vector3.left * 2f);
			Fortress.instance.OnMeleeHit(ConstData.instance.ramDamage, DoorOpenType.DESTROY_RAM);
		}
	}

	/// <summary>
	/// The impact direction is reduced to a tenth before the base kills the crew.
	/// </summary>
	public override void KillVikings(Vector2 impactDir)
	{
		base.KillVikings(impactDir * 0.1f);
	}

	public override void StartUnbalanced()
	{
		if (vehicleState != VehicleState.UNBALANCED)
		{
			prevVehicleState = vehicleState;
			StopCrew();
			SetWheelSpeed(0);
			vehicleState = VehicleState.UNBALANCED;
			if (_root)
			{
				AudioMgr.instance.PlayClip(SoundType.VEHICLE_UNBALANCED, _root.position.x);
			}
			if (!RuntimeServices.EqualityOperator(catapult, null))
			{
				StartCatapultIdle();
			}
		}
	}

	public virtual void StopCrew()
	{
		SetWheelSpeed(0);
	}

	public virtual void RestartCrew()
	{
		StartRun();
	}

	/// <summary>
	/// Restarts the wheels directly, then lets the catapult decide.
	/// </summary>
	public override void OnBalanced()
	{
		vehicleState = VehicleState.BALANCED;
		RestartCrew();
		CatapultDecide();
	}

	public override bool CheckUnbalanced()
	{
		if (_root == null)
		{
			return false;
		}
		float angle = CheckUnbalanceAngle();
		return angle < tankVehicleUnbalanceAngle;
	}

	/// <summary>
	/// Above 0.96 the tank is balanced again and below 0.75 it drops; between those values it
	/// waits.
	/// </summary>
	public override void UpdateUnbalanced()
	{
		float angle = CheckUnbalanceAngle();
		if (!(angle <= tankVehicleBalancedAngle))
		{
			OnBalanced();
		}
		else if (!(angle >= tankVehicleUnbalanceDropAngle))
		{
			OnUnbalanceDropStart();
		}
	}

	public override void LateUpdate()
	{
		base.LateUpdate();
		UpdateWheelFront();
	}

	/// <summary>
	/// Runs after base.LateUpdate and forces the world rotation of each front part to 180 degrees
	/// about y, whatever the wheels do.
	/// </summary>
	public virtual void UpdateWheelFront()
	{
		int i;
		for (i = 0; i < wheelFront.Length; i++)
		{
			wheelFront[i].eulerAngles = new Vector3(0, 180, 0);
		}
	}
}

[Serializable]
public class TowerVehicle : PushVehicle
{
	private HingeJoint doorHinge;

	private SimplePath path;

	public bool invadeOnArrive;

	public float toTargetOffset;

	/// <summary>
	/// Upper angle limit, in degrees, given to the door hinge on arrival.
	/// </summary>
	public float maxDoorLimit;

	public TowerVehicle()
	{
		invadeOnArrive = true;
		toTargetOffset = 5.5f;
		maxDoorLimit = 60f;
	}

	public virtual void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// The target is the fortress x minus toTargetOffset. The crew path comes from the Base/Path
	/// child.
	/// </summary>
	public virtual void Start()
	{
		base.Start();
		moveTargetPoint = Fortress.instance.GetPos().x - toTargetOffset;
		Transform transform = this.transform.FindChild("Base/Path");
		if (transform)
		{
			path = transform.gameObject.GetComponent(typeof(SimplePath)) as SimplePath;
		}
	}

	public virtual void InitializeDoor()
	{
		Transform transform = this.transform.Find("Door");
		if (transform)
		{
			doorHinge = transform.gameObject.GetComponent(typeof(HingeJoint)) as HingeJoint;
		}
	}

	public override void Initialize(Vector3 _initPos)
	{
		base.Initialize(_initPos);
		InitializeDoor();
	}

	/// <summary>
	/// Only vikings with a non-negative vehicleIndex react when the path ends.
	/// </summary>
	public virtual void OnVikingPathEndInvade(Viking viking)
	{
		if (viking && viking.vehicleIndex >= 0)
		{
			viking.StartVehicleJumpInvade();
		}
	}

	public virtual void OnVikingPathEnd(Viking viking)
	{
		if (viking && viking.vehicleIndex >= 0)
		{
			viking.Decide();
		}
	}

	/// <summary>
	/// Locks the position even when lockOnArrive is off. The door spring is released, the door is
	/// pushed right and its limit is widened. Idle crew are unparented and sent along the path;
	/// without a path the crew is dropped, except on war machines.
	/// </summary>
	public override void OnTargetArrived()
	{
		base.OnTargetArrived();
		LockPos(true);
		if (doorHinge)
		{
			doorHinge.useSpring = false;
			doorHinge.GetComponent<Rigidbody>().AddForceAtPosition(Vector3.right * 30f, doorHinge.transform.position);
			JointLimits limits = doorHinge.limits;
			limits.max = maxDoorLimit;
			doorHinge.limits = limits;
		}
		if (path)
		{
			int i = 0;
			while (i < vikingCount)
			{
				if (vikings[i].state == Viking.VikingState.VEHICLE_IDLE)
				{
					vikings[i].trans.parent = null;
					if (invadeOnArrive)
					{
						vikings[i].StartFollowPath(path, OnVikingPathEndInvade);
					}
					else
					{
						vikings[i].StartFollowPath(path, OnVikingPathEnd);
					}
				}
				i++;
			}
		}
		else if (vehicleType != VikingSpawnPoint.VehicleType.WAR_MACHINE)
		{
			StartCoroutine(DropAllVikings(new Vector2(0.1f, 0.25f)));
		}
	}
}

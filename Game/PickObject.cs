/*
 * Base for pickable items, run as a state machine that FrameLateUpdate drives. An item launched by
 * StartFly falls in FLY, bounces and bobs in READY, blends toward a carrier in PICKED, and is
 * parented in CARRIED. Side branches are DROPPED, RELEASED and NONE. SceneDefs counters are
 * shared: pickItemCount rises in StartFly and falls once in Pick, guarded by picked;
 * carriedPickItemCount is guarded by carried. When an item leaves play, every active runner is
 * told through the soldier manager's ForAllActiveItems.
 */
using System;
using UnityEngine;

[Serializable]
public class PickObject : SimplePhysicObj
{
	[Serializable]
	public enum PickObjLevelEndPolicy
	{
		AUTO_DESTROY,
		AUTO_PICK,
		IGNORE
	}

	[Serializable]
	public enum PickObjState
	{
		NONE,
		FLY,
		READY,
		PICKED,
		CARRIED,
		DROPPED,
		RELEASED
	}

	public Transform target;

	/// <summary>
	/// Starts true so that Pick before StartFly never decrements pickItemCount; StartFly sets it
	/// false.
	/// </summary>
	protected bool picked = true;

	/// <summary>
	/// Keeps carriedPickItemCount changing once per transition in each direction.
	/// </summary>
	protected bool carried;

	private float rotSpeed = 250f;

	protected bool rotate = true;

	public bool fakePickObj;

	public PickObjMgr.PickObjectPropType pickObjType = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;

	[HideInInspector]
	public bool infinite;

	public PickObjState state = PickObjState.NONE;

	/// <summary>
	/// Overwritten in UpdateReady at each bounce apex.
	/// </summary>
	private float readyAnimAmplitude = 1.5f;

	private float readyAnimFrequency = 2f;

	private float pickObjTTL = 10f;

	[NonSerialized]
	public static int maxBounceCount = 8;

	/// <summary>
	/// READY times out when readyAnimTime / readyAnimFrequency exceeds this; with frequency 2 that
	/// is after 24 s of bobbing.
	/// </summary>
	private int bounceCount = 12;

	private float readyHeight;

	private float readyAnimTime;

	private bool animEnd;

	public float pickTime;

	public float pickMaxTime = 1f;

	private float releaseTime;

	private float releaseTargetTime;

	private Vector3 releaseGravity;

	private Vector3 releaseVelocity;

	/// <summary>
	/// Caches the transform in trans, which every update uses.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		sphereRadius = 2f;
		trans = base.transform;
		simpleBodyRadius = 0.5f;
	}

	public override void Start()
	{
		base.Start();
	}

	public override void Clear()
	{
		base.Clear();
		ClearPickObject();
	}

	public virtual void SetCarried()
	{
		if (!carried)
		{
			carried = true;
			SceneDefs.instance.carriedPickItemCount++;
		}
	}

	public virtual void ResetCarried()
	{
		if (carried)
		{
			// Without a SceneDefs instance the counter is skipped, but the flag is still cleared.
			if (SceneDefs.instance)
			{
				SceneDefs.instance.carriedPickItemCount--;
			}
			carried = false;
		}
	}

	/// <summary>
	/// fakePickObj is cleared before Pick, so CanBePicked passes and a still-live item decrements
	/// pickItemCount.
	/// </summary>
	public virtual void ClearPickObject()
	{
		ResetCarried();
		infinite = false;
		state = PickObjState.NONE;
		target = null;
		fakePickObj = false;
		Pick();
	}

	public virtual void Pick()
	{
		if (!picked && CanBePicked() && SceneDefs.instance)
		{
			SceneDefs.instance.pickItemCount--;
			picked = true;
			DestroyCol();
		}
	}

	public virtual void Initialize(Vector3 initPos)
	{
		if (fakePickObj)
		{
			return;
		}
		// Items outside the scene's x range are killed at once.
		if (initPos.x > SceneDefs.instance.vMaxScene.x || initPos.x < SceneDefs.instance.vMinScene.x)
		{
			RequestKill();
			return;
		}
		// A spawn point within 2 of floor+0.5 snaps to it; floor 3, y 5 gives a gap of 1.5, so the
		// item is placed at y 3.5 with z 0.
		float groundY = SceneDefs.instance.GetFloorHeight(initPos.x);
		groundY += 0.5f;
		if (initPos.y - groundY <= 2f)
		{
			trans.position = new Vector3(initPos.x, groundY, 0f);
		}
		else
		{
			trans.position = initPos;
		}
		InitialState();
	}

	public virtual void InitialState()
	{
		StartFly();
	}

	public virtual float ToFortressOffset()
	{
		return 1.5f;
	}

	/// <summary>
	/// Chooses the horizontal speed so the item lands at a target x when it reaches the floor
	/// height. From x 20, with the fortress at 10 and a 1 s fall, the target is 8.5 and vx is
	/// -11.5.
	/// </summary>
	public virtual void StartFly()
	{
		state = PickObjState.FLY;
		Vector3 position = trans.position;
		float fortressX = Fortress.instance.GetPos().x;
		float floorHeight = 0f;
		float fallTime = 0f;
		float targetX = 0f;
		if (position.x >= fortressX)
		{
			floorHeight = SceneDefs.instance.GetFloorHeight(position.x);
			fallTime = Arrow.PredictTime2Height(floorHeight, position.y, 0, true, 0f - SimplePhysicObj.g_SimplePhysicObjGravity);
			if (fallTime > 0f)
			{
				targetX = Fortress.instance.GetPos().x - ToFortressOffset();
				velocity.x = (targetX - position.x) / fallTime;
			}
			else
			{
				velocity.x = -5f;
			}
		}
		// Items short of the fortress and at or right of the minimum runner x drift slightly; items
		// left of the minimum runner x get a computed velocity, capped at 5.
		else if (position.x >= SceneDefs.instance.GetMinRunnerX())
		{
			velocity.x = UnityEngine.Random.Range(-0.5f, 0f);
		}
		else
		{
			floorHeight = SceneDefs.instance.GetFloorHeight(SceneDefs.instance.GetMinRunnerX());
			fallTime = Arrow.PredictTime2Height(floorHeight, position.y, 0, true, 0f - SimplePhysicObj.g_SimplePhysicObjGravity);
			if (fallTime > 0f)
			{
				targetX = SceneDefs.instance.GetMinRunnerX() + 0.5f;
				velocity.x = Mathf.Min((targetX - position.x) / fallTime, 5f);
			}
			else
			{
				velocity.x = 5f;
			}
		}
		// Every launch gets an upward kick of 10 to 12.
		velocity.y = UnityEngine.Random.Range(10f, 12f);
		velocity.z = 0f;
		physicsEnabled = true;
		checkFloorCol = true;
		picked = false;
		ResetCarried();
		SceneDefs.instance.pickItemCount++;
		SceneDefs.instance.lastItem = this;
		rotSpeed = 250f;
	}

	public virtual void UpdateFly()
	{
		if (UpdateGravity(Time.smoothDeltaTime))
		{
			StartReady();
		}
	}

	/// <summary>
	/// Landing left of the minimum runner x starts the fall-away. Landing at or past the fortress
	/// is an immediate pickup. Otherwise the item gets a collider and bounces.
	/// </summary>
	public virtual void StartReady()
	{
		readyHeight = trans.position.y;
		physicsEnabled = false;
		state = PickObjState.READY;
		rotSpeed = 250f;
		if (trans.position.x < SceneDefs.instance.GetMinRunnerX())
		{
			animEnd = true;
			velocity.y = 0f;
		}
		else if (trans.position.x >= Fortress.instance.GetPos().x)
		{
			OnPickObjPicked();
		}
		else
		{
			InitializeCol(trans);
			UpdateColSector(trans.position);
			// Reflects vertical speed with 0.9 damping and caps the rise at 10; landing at -12
			// gives 10.8, capped to 10.
			velocity.y = (0f - velocity.y) * 0.9f;
			if (velocity.y > 10f)
			{
				velocity.y = 10f;
			}
			animEnd = false;
		}
	}

	/// <summary>
	/// Three phases: with animEnd set the item falls until 2 below readyHeight and is lost; while
	/// vy is non-zero it rises to the apex; after that it bobs on a cosine.
	/// </summary>
	public virtual void UpdateReady()
	{
		float deltaTime = Time.deltaTime;
		if (animEnd)
		{
			velocity.y -= SimplePhysicObj.g_SimplePhysicObjGravity * deltaTime;
			float y = trans.position.y + velocity.y * deltaTime;
			Vector3 position = trans.position;
			position.y = y;
			trans.position = position;
			if (trans.position.y < readyHeight - 2f)
			{
				OnWaitTooLong();
			}
		}
		else if (velocity.y != 0f)
		{
			velocity.y -= SimplePhysicObj.g_SimplePhysicObjGravity * deltaTime;
			float y = trans.position.y + velocity.y * deltaTime;
			Vector3 position = trans.position;
			position.y = y;
			trans.position = position;
			if (velocity.y <= 0f)
			{
				velocity.y = 0f;
				// The center is the midpoint of the apex and landing height + 0.66, and the
				// amplitude starts the cosine at the apex. Landing 4 with apex 6 gives center 5.33
				// and amplitude 0.67.
				readyHeight = (trans.position.y + (readyHeight + 0.66f)) * 0.5f;
				readyAnimAmplitude = trans.position.y - readyHeight;
				readyAnimTime = 0f;
			}
		}
		else
		{
			float y = readyHeight + readyAnimAmplitude * Mathf.Cos(readyAnimFrequency * readyAnimTime);
			Vector3 position = trans.position;
			position.y = y;
			trans.position = position;
			readyAnimTime += deltaTime;
			// Infinite items never time out.
			if (!infinite && readyAnimTime / readyAnimFrequency > (float)bounceCount)
			{
				OnReadyTimeout();
			}
		}
	}

	/// <summary>
	/// Starts the fall from rest; UpdateReady then calls OnWaitTooLong once the item is 2 below
	/// readyHeight.
	/// </summary>
	public virtual void OnReadyTimeout()
	{
		if (!animEnd)
		{
			animEnd = true;
			velocity.y = 0f;
		}
	}

	/// <summary>
	/// Pick runs before SetCarried so the live counter drops before the carried counter rises; then
	/// the collider is removed and a randomised pop begins the blend toward _target.
	/// </summary>
	public virtual void StartPicked(Transform _target, Vector2 dir)
	{
		Pick();
		SetCarried();
		state = PickObjState.PICKED;
		target = _target;
		pickTime = 0f;
		DestroyCol();
		physicsEnabled = true;
		velocity = dir * UnityEngine.Random.Range(2f, 0.1f);
		velocity.y += UnityEngine.Random.Range(10f, 12f);
		rotSpeed = 500f;
	}

	/// <summary>
	/// Tells the picker first, then tells every active runner that the item is gone.
	/// </summary>
	public virtual void StartPicked(Runner picker, Transform _target, Vector2 dir)
	{
		StartPicked(_target, dir);
		picker.DefItemPicked(this);
		OnItemNoLongerAvailable();
	}

	public virtual void OnItemNoLongerAvailable()
	{
		SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ForAllActiveItems(OnPickObjNoLongerAvailable, this, (int)SoldierType.SOLDIER_RUNNER);
	}

	/// <summary>
	/// A lost target kills the item. With pickMaxTime 1 and pickTime 0.25, the item sits 25% of the
	/// way from its free-flight position to the target.
	/// </summary>
	public virtual void UpdatePicked()
	{
		if (target == null)
		{
			RequestKill();
			return;
		}
		float deltaTime = Time.deltaTime;
		float blend = 0f;
		pickTime += deltaTime;
		// blend rises from 0 to 1 across pickMaxTime, blending the item's own motion into the
		// target's position; at 1 it becomes carried.
		blend = ((!(pickTime < pickMaxTime)) ? 1f : (pickTime / pickMaxTime));
		Vector3 freePos = trans.position + velocity * deltaTime;
		Vector3 position = default(Vector3);
		position.x = Mathf.Lerp(freePos.x, target.position.x, blend);
		position.y = Mathf.Lerp(freePos.y, target.position.y, blend);
		position.z = Mathf.Lerp(freePos.z, target.position.z, blend);
		trans.position = position;
		if (!(blend < 1f))
		{
			StartCarried();
		}
	}

	/// <summary>
	/// Only non-fake items in FLY or READY react; IGNORE does nothing.
	/// </summary>
	public virtual void OnLevelEndAutoPick()
	{
		if (!CanBePicked() || !CanBePickedState())
		{
			return;
		}
		PickObjLevelEndPolicy pickObjLevelEndPolicy = LevelEndPolicy();
		if (pickObjLevelEndPolicy == PickObjLevelEndPolicy.AUTO_DESTROY)
		{
			OnReadyTimeout();
		}
		else if (pickObjLevelEndPolicy == PickObjLevelEndPolicy.AUTO_PICK)
		{
			OnSuperPicked();
		}
	}

	public virtual void OnSuperPicked()
	{
		OnSuperPicked(null, null, Vector2.zero);
	}

	/// <summary>
	/// _target and dir are unused; picker may be null when this is called through the parameterless
	/// overload.
	/// </summary>
	public virtual void OnSuperPicked(Runner picker, Transform _target, Vector2 dir)
	{
		physicsEnabled = false;
		OnPickObjReleased(picker, 0f);
	}

	/// <summary>
	/// Parents to the target, resets local scale and zeroes local yaw.
	/// </summary>
	public virtual void StartCarried()
	{
		physicsEnabled = false;
		if (target)
		{
			trans.parent = target;
			trans.localScale = Vector3.one;
		}
		state = PickObjState.CARRIED;
		int yaw = 0;
		Vector3 localEulerAngles = trans.localEulerAngles;
		localEulerAngles.y = yaw;
		trans.localEulerAngles = localEulerAngles;
	}

	public virtual void UpdateCarried()
	{
	}

	/// <summary>
	/// Random pop with floor collision off and _lifeSpanLeft set to 1.5; it also counts as a lost
	/// item.
	/// </summary>
	public virtual void StartDropped()
	{
		state = PickObjState.DROPPED;
		velocity = new Vector3(UnityEngine.Random.Range(-5f, 5f), UnityEngine.Random.Range(10f, 12f), 0f);
		physicsEnabled = true;
		checkFloorCol = false;
		_lifeSpanLeft = 1.5f;
		trans.parent = null;
		rotSpeed = UnityEngine.Random.Range(-1250f, 1250f);
		if (SceneDefs.instance)
		{
			SceneDefs.instance.AddTransientStat(Profile.TransientStat.ITEMS_LOST, 1);
		}
	}

	public virtual void UpdateDropped()
	{
		UpdateGravity(Time.smoothDeltaTime);
	}

	public virtual void Animate()
	{
		if (rotate)
		{
			base.transform.Rotate(0f, rotSpeed * Time.deltaTime, 0f);
		}
	}

	/// <summary>
	/// PICKED spins before moving; CARRIED and RELEASED never spin.
	/// </summary>
	public override void FrameLateUpdate()
	{
		switch (state)
		{
		case PickObjState.FLY:
			UpdateFly();
			Animate();
			break;
		case PickObjState.READY:
			UpdateReady();
			Animate();
			break;
		case PickObjState.PICKED:
			Animate();
			UpdatePicked();
			break;
		case PickObjState.CARRIED:
			UpdateCarried();
			break;
		case PickObjState.DROPPED:
			UpdateDropped();
			Animate();
			break;
		case PickObjState.RELEASED:
			UpdateReleased();
			break;
		case PickObjState.NONE:
			break;
		}
	}

	public virtual bool ReleaseOffscreen()
	{
		return false;
	}

	/// <summary>
	/// Callback for ForAllActiveItems: obj is each runner, data is this item.
	/// </summary>
	public virtual bool OnPickObjNoLongerAvailable(object obj, object data)
	{
		PickObject pickObject = data as PickObject;
		if (obj as Runner)
		{
			(obj as Runner).OnPickObjKilled(pickObject);
		}
		return false;
	}

	/// <summary>
	/// Sets NONE first so no further state update runs, then kills the item, notifies runners and
	/// counts it lost.
	/// </summary>
	public virtual void OnWaitTooLong()
	{
		state = PickObjState.NONE;
		DestroyCol();
		RequestKill();
		SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ForAllActiveItems(OnPickObjNoLongerAvailable, this, (int)SoldierType.SOLDIER_RUNNER);
		if (SceneDefs.instance)
		{
			SceneDefs.instance.AddTransientStat(Profile.TransientStat.ITEMS_LOST, 1);
		}
	}

	public virtual void OnPickObjReleased(Runner runner, float offset)
	{
		StartReleased(runner, offset);
	}

	/// <summary>
	/// Shared end of every pickup path: records the stat, clears carried and kills the item.
	/// </summary>
	public virtual void OnPickObjPicked()
	{
		SaveData.instance.AddItemsPickedStat(1);
		ResetCarried();
		state = PickObjState.NONE;
		RequestKill();
	}

	public virtual bool CanBePicked()
	{
		return !fakePickObj;
	}

	public virtual bool CanBePickedState()
	{
		return state == PickObjState.FLY || state == PickObjState.READY;
	}

	/// <summary>
	/// Only living, non-airborne characters count as hostiles.
	/// </summary>
	public virtual bool CheckHostilesNearby(ColObject colObj)
	{
		Character character = colObj as Character;
		return character && character.IsAlive() && !(character as Airborne);
	}

	public virtual bool CheckSoldierRunning(object obj, object data)
	{
		return (obj as Runner && (obj as Runner).TryingToPickObj()) ? true : false;
	}

	/// <summary>
	/// Accepts the touch only when the item is pickable, no ground hostile is within 8 x, and the
	/// fortress accepts the touch. OnBalloonTouch is reached only when the earlier checks pass. On
	/// refusal, select feedback plays if a runner is already picking; otherwise error feedback
	/// plays when no hostiles are near. The return value is whether no hostiles are near.
	/// </summary>
	public virtual bool OnTouch()
	{
		SwarmItem swarmItem = null;
		bool hostilesNearby = Util.FindCharNearby(trans.position.x, 8f, CheckHostilesNearby);
		if (CanBePicked() && CanBePickedState() && !hostilesNearby && Fortress.instance.OnBalloonTouch())
		{
			AudioMgr.instance.PlayClip(SoundType.ITEM_SELECT);
			swarmItem = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.ITEM_SELECT);
			if (swarmItem)
			{
				swarmItem.transform.position = trans.position;
			}
			return true;
		}
		if (SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ForAllActiveItems(CheckSoldierRunning, null, (int)SoldierType.SOLDIER_RUNNER))
		{
			AudioMgr.instance.PlayClip(SoundType.ITEM_SELECT);
			swarmItem = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.ITEM_SELECT);
			if (swarmItem)
			{
				swarmItem.transform.position = trans.position;
			}
		}
		else if (!hostilesNearby)
		{
			AudioMgr.instance.PlayClip(SoundType.ITEM_ERROR);
			swarmItem = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.ITEM_ERROR);
			if (swarmItem)
			{
				swarmItem.transform.position = trans.position;
			}
		}
		return !hostilesNearby;
	}

	/// <summary>
	/// By default a release finishes the pickup at once; Coin overrides this with a flight.
	/// </summary>
	public virtual void StartReleased(Runner runner, float offset)
	{
		OnPickObjPicked();
	}

	/// <summary>
	/// Solves constant acceleration, v = (d - 0.5·g·t²)/t, per axis; repeated calls while RELEASED
	/// are ignored. From (0,0) to (-50,20) with t 0.75 and gravity (-200,-75), v comes to (8.33,
	/// 54.79).
	/// </summary>
	public virtual void ComputeReleased(Vector3 _target, float _releaseTime, Vector3 _gravity)
	{
		if (state != PickObjState.RELEASED)
		{
			state = PickObjState.RELEASED;
			trans.parent = null;
			releaseGravity = _gravity;
			Vector2 from = trans.position;
			Vector2 to = _target;
			releaseVelocity.x = (to.x - from.x - 0.5f * releaseGravity.x * _releaseTime * _releaseTime) / _releaseTime;
			releaseVelocity.y = (to.y - from.y - 0.5f * releaseGravity.y * _releaseTime * _releaseTime) / _releaseTime;
			releaseTime = 0f;
			releaseTargetTime = _releaseTime;
		}
	}

	/// <summary>
	/// Finishes the pickup once the elapsed time reaches releaseTargetTime; before that, speed is
	/// updated before position each frame.
	/// </summary>
	public virtual void UpdateReleased()
	{
		float deltaTime = Time.deltaTime;
		releaseTime += deltaTime;
		if (!(releaseTime < releaseTargetTime))
		{
			OnPickObjPicked();
			return;
		}
		releaseVelocity += releaseGravity * deltaTime;
		trans.position += releaseVelocity * deltaTime;
	}

	public virtual int ItemSlotCount()
	{
		return 1;
	}

	public virtual void OnStolen(Viking viking)
	{
	}

	public virtual PickObjLevelEndPolicy LevelEndPolicy()
	{
		return PickObjLevelEndPolicy.AUTO_DESTROY;
	}

	/// <summary>
	/// True only for items whose level-end policy is AUTO_PICK.
	/// </summary>
	public virtual bool AutoPickUpEnabled()
	{
		return LevelEndPolicy() == PickObjLevelEndPolicy.AUTO_PICK;
	}
}

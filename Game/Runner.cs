using System;
using UnityEngine;

/// <summary>
/// The fortress runner (third prefab of the soldier pool). Runners wait inside the fortress
/// (IDLE); the current one comes out to the fortress's wait position (WAIT_FOR_ORDERS) and waves
/// when loot lies on the field. A tap sends it out (RUN) to collect the items; it carries them
/// back (GOTO_FORTRESS) and hands them in when it reaches the fortress. A runner coming out of a
/// box is a reinforcement: it goes to the fortress and becomes an archer or a gunner there.
/// </summary>
[Serializable]
public class Runner : Soldier
{
	[Serializable]
	public enum RunnerState
	{
		IDLE,
		SPAWN,
		WAIT_FOR_ORDERS,
		RUN,
		WAIT_FOR_BOX,
		GOTO_FORTRESS,
		RETREAT,
		FLEE,
		SLEEP
	}

	[Serializable]
	public enum ReinforcementType
	{
		ARCHER,
		GUNNER,
		ANY
	}

	public RunnerState state = RunnerState.IDLE;
	[HideInInspector] public int runnerIndex = -1;
	[HideInInspector] public int carriedItemCount;

	public float runSpeed = 6.0f;
	/// <summary>Items a runner can carry at once.</summary>
	public int maxCarriedItems = 3;
	/// <summary>Seconds a runner stands by an opened box before going on.</summary>
	public float boxWaitTime = 1.0f;
	/// <summary>Seconds to arrive once the level is over.</summary>
	public float arriveCountDownTime = 1.0f;
	/// <summary>Items are carried on this bone (the runner itself when unset).</summary>
	public Transform carryBone;

	private bool reinforcement;
	private ReinforcementType reinforcementType;
	private PickObject targetItem;
	private PickObject[] carriedItems = new PickObject[8];
	private float stateTimer;
	private float targetX;

	/// <summary>Placed at pos, registered with the fortress and waiting inside it.</summary>
	public virtual void ReInit(Vector3 pos)
	{
		if (!trans)
			trans = transform;
		InitializeAnim();
		trans.position = pos;
		FaceLeft();
		state = RunnerState.IDLE;
		carriedItemCount = 0;
		targetItem = null;
		reinforcement = false;
		runnerIndex = Fortress.instance ? Fortress.instance.AddRunner(this) : -1;
		InitializeCol(trans);
		CrossFade("Runner_Idle", 0);
	}

	public override void Clear()
	{
		base.Clear();
		ReleaseFromFortress();
		DropCarriedItems();
		targetItem = null;
		state = RunnerState.IDLE;
	}

	public virtual void ReleaseFromFortress()
	{
		if (runnerIndex >= 0 && Fortress.instance)
			Fortress.instance.RemoveRunner(this);
		runnerIndex = -1;
	}

	/// <summary>Soldier rigs look left; they are mirrored on x to look right.</summary>
	public virtual void FaceLeft()
	{
		transform.localScale = new Vector3(1f, transform.localScale.y, transform.localScale.z);
	}

	public virtual void FaceRight()
	{
		transform.localScale = new Vector3(-1f, transform.localScale.y, transform.localScale.z);
	}

	public virtual float GetSpeed()
	{
		float mult = Profile.GetData(Profile.Improvement.RUNNER_SPEED);
		return runSpeed * (mult > 0 ? mult : 1);
	}

	/// <summary>Runs toward x; returns true once it is there.</summary>
	public virtual bool MoveTo(float x, float speedFactor)
	{
		Vector3 pos = trans.position;
		float step = GetSpeed() * speedFactor * Time.deltaTime;
		float diff = x - pos.x;
		bool arrived = Mathf.Abs(diff) <= step;
		pos.x = arrived ? x : pos.x + Mathf.Sign(diff) * step;
		if (SceneDefs.instance)
			pos.y = SceneDefs.instance.GetFloorHeight(pos.x);
		AddMeanVelocity(pos - trans.position);
		trans.position = pos;
		UpdateColSector(pos);
		return arrived;
	}

	////////////////////////////////////////
	// Orders

	/// <summary>The fortress picked this runner as the current one: it comes out to wait.</summary>
	public virtual void StartSpawn()
	{
		state = RunnerState.SPAWN;
		FaceLeft();
		CrossFade("Run", 0.1f);
	}

	public virtual void StartWaitForOrders(bool wave)
	{
		state = RunnerState.WAIT_FOR_ORDERS;
		FaceLeft();
		if (wave)
			OnStartWavingAnim();
		else
			CrossFade("Runner_Idle", 0.1f);
	}

	/// <summary>Sent out for the loot lying on the field.</summary>
	public virtual void StartRun()
	{
		state = RunnerState.RUN;
		FaceLeft();
		CrossFade("Run", 0.1f);
		if (Fortress.instance && Fortress.instance.GetRunner() == this)
			Fortress.instance.OnRunnerStartRun();
	}

	/// <summary>Goes back to the fortress; a reinforcement turns into the given soldier there.</summary>
	public virtual void StartGotoFortress(bool cheer, ReinforcementType type)
	{
		reinforcement = true;
		reinforcementType = type;
		StartGotoFortress();
		if (cheer)
			CrossFadeQueued("Waving", 0.1f);
	}

	public virtual void StartGotoFortress()
	{
		state = RunnerState.GOTO_FORTRESS;
		FaceRight();
		CrossFade(carriedItemCount > 0 ? "CarryRun" : "Run", 0.1f);
	}

	/// <summary>Stands by the box it opened until the reward is out.</summary>
	public virtual void StartWaitForBox()
	{
		state = RunnerState.WAIT_FOR_BOX;
		stateTimer = boxWaitTime;
		targetItem = null;
		CrossFade("Runner_Idle", 0.1f);
	}

	/// <summary>The runner leaves the fortress for good (fewer runners); index staggers the start.</summary>
	public virtual void StartFlee(int index)
	{
		ReleaseFromFortress();
		DropCarriedItems();
		state = RunnerState.FLEE;
		stateTimer = index * 0.25f;
		FaceRight();
		CrossFade("Run", 0.1f);
	}

	/// <summary>The level ended while it ran out: it comes back.</summary>
	public virtual void StartRunStop()
	{
		targetItem = null;
		StartGotoFortress();
	}

	/// <summary>The level ended while it carried loot home: the loot is handed in shortly.</summary>
	public virtual void StartArriveCountDown()
	{
		stateTimer = arriveCountDownTime;
		state = RunnerState.RETREAT;
	}

	public virtual void SeatAndSleep()
	{
		state = RunnerState.SLEEP;
		CrossFade("Sleep", 0.2f);
	}

	public virtual void OnStartWavingAnim()
	{
		CrossFade("Waving", 0.1f);
	}

	/// <summary>The fortress fell: after the delay the runner runs away.</summary>
	public virtual void OnInvaded(float delay)
	{
		StartFlee(0);
		stateTimer = delay;
	}

	/// <summary>A tap on the waiting runner sends it for the loot; true when taken.</summary>
	public virtual bool OnTouch()
	{
		if (state == RunnerState.WAIT_FOR_ORDERS && SceneDefs.instance && SceneDefs.instance.pickItemCount > 0) {
			StartRun();
			return true;
		}
		return false;
	}

	////////////////////////////////////////
	// Loot

	public virtual bool TryingToPickObj()
	{
		return state == RunnerState.RUN;
	}

	public virtual void DefItemPicked(PickObject item)
	{
		for (int i = 0; i < carriedItems.Length; i++) {
			if (carriedItems[i] == null) {
				carriedItems[i] = item;
				break;
			}
		}
		carriedItemCount += item.ItemSlotCount();
		if (targetItem == item)
			targetItem = null;
	}

	public virtual void OnPickObjKilled(PickObject item)
	{
		if (targetItem == item)
			targetItem = null;
	}

	/// <summary>The booster is usable while loot waits on the field.</summary>
	public virtual bool CheckRunnerBooster()
	{
		return SceneDefs.instance && SceneDefs.instance.pickItemCount > 0 && state != RunnerState.FLEE;
	}

	/// <summary>Super runner: every item on the field goes straight into the fortress.</summary>
	public virtual bool OnRunnerBooster()
	{
		if (!CheckRunnerBooster())
			return false;
		ForAllItems(SuperPickItem);
		return true;
	}

	public virtual bool SuperPickItem(object obj)
	{
		PickObject item = obj as PickObject;
		if (item && item.CanBePicked() && item.CanBePickedState())
			item.OnSuperPicked(this, GetCarryTrans(), Vector2.up);
		return false;
	}

	public virtual Transform GetCarryTrans()
	{
		return carryBone ? carryBone : trans;
	}

	/// <summary>The nearest item on the field this runner may still pick.</summary>
	public virtual PickObject FindItem()
	{
		bestItem = null;
		ForAllItems(CheckItem);
		return bestItem;
	}

	/// <summary>Loose items (the pick object pool) and boxes (the scene's box pool).</summary>
	public virtual void ForAllItems(Func<object, bool> callback)
	{
		PickObjMgr items = GlobalObj.instance ? PickObjMgr.GetMgr() : null;
		if (items)
			items.ForAllActiveItems(callback);
		SwarmItemManager boxes = SceneDefs.instance ? SceneDefs.instance.GetMgr((int)MgrType.BOX_MGR) : null;
		if (boxes)
			boxes.ForAllActiveItems(callback);
	}

	private PickObject bestItem;

	public virtual bool CheckItem(object obj)
	{
		PickObject item = obj as PickObject;
		if (item && item.CanBePicked() && item.CanBePickedState() && item.transform.position.x >= SceneDefs.instance.GetMinRunnerX()) {
			if (!bestItem || Mathf.Abs(item.transform.position.x - trans.position.x) < Mathf.Abs(bestItem.transform.position.x - trans.position.x))
				bestItem = item;
		}
		return false;
	}

	/// <summary>Hands the carried loot in at the fortress.</summary>
	public virtual void ReleaseCarriedItems()
	{
		float offset = 0;
		for (int i = 0; i < carriedItems.Length; i++) {
			if (carriedItems[i] != null) {
				carriedItems[i].OnPickObjReleased(this, offset);
				offset += 0.1f;
				carriedItems[i] = null;
			}
		}
		carriedItemCount = 0;
	}

	public virtual void DropCarriedItems()
	{
		for (int i = 0; i < carriedItems.Length; i++) {
			if (carriedItems[i] != null) {
				carriedItems[i].StartDropped();
				carriedItems[i] = null;
			}
		}
		carriedItemCount = 0;
	}

	/// <summary>
	/// At the fortress: loot is handed in; a reinforcement becomes a soldier and leaves the pool;
	/// a plain runner goes back inside and waits.
	/// </summary>
	public virtual void OnArriveFortress()
	{
		ReleaseCarriedItems();
		if (reinforcement) {
			reinforcement = false;
			if (Fortress.instance) {
				switch (reinforcementType) {
					case ReinforcementType.ARCHER:	Fortress.instance.OnArcherReinforcementsArrive();	break;
					case ReinforcementType.GUNNER:	Fortress.instance.OnGunnerReinforcementsArrive();	break;
					default:						Fortress.instance.OnReinforcementsArrive();			break;
				}
			}
			ReleaseFromFortress();
			RequestKill();
			return;
		}
		state = RunnerState.IDLE;
		FaceLeft();
		CrossFade("Runner_Idle", 0.1f);
	}

	////////////////////////////////////////

	public override void FrameLateUpdate()
	{
		UpdateMainAnimEvents();
		Fortress fortress = Fortress.instance;
		switch (state) {
			case RunnerState.IDLE:
				// With no runner out (or only this one, still inside), the fortress sends the next
				// waiting one.
				if (fortress && runnerIndex >= 0 && (fortress.GetRunner() == null || fortress.GetRunner() == this))
					fortress.OnRunnerStartRun();
				break;
			case RunnerState.SPAWN:
				if (MoveTo(fortress.runnerWaitPos, 1))
					StartWaitForOrders(SceneDefs.instance && SceneDefs.instance.pickItemCount > 0);
				break;
			case RunnerState.WAIT_FOR_ORDERS:
				if (SceneDefs.instance && SceneDefs.instance.pickItemCount > 0)
					fortress.OnStartWaving();
				break;
			case RunnerState.RUN:
				UpdateRun();
				break;
			case RunnerState.WAIT_FOR_BOX:
				stateTimer -= Time.deltaTime;
				if (stateTimer <= 0)
					StartRun();
				break;
			case RunnerState.GOTO_FORTRESS:
				if (MoveTo(fortress.GetPos().x, carriedItemCount > 0 ? 0.8f : 1))
					OnArriveFortress();
				break;
			case RunnerState.RETREAT:
				stateTimer -= Time.deltaTime;
				if (stateTimer <= 0 || MoveTo(fortress.GetPos().x, 1))
					OnArriveFortress();
				break;
			case RunnerState.FLEE:
				if (stateTimer > 0) {
					stateTimer -= Time.deltaTime;
					break;
				}
				if (MoveTo(fortress.runnerSpawnPos.x, 1.25f))
					RequestKill();
				break;
			case RunnerState.SLEEP:
				break;
		}
	}

	/// <summary>Runs to the nearest item and picks it; home when full or nothing is left.</summary>
	public virtual void UpdateRun()
	{
		if (!targetItem || !targetItem.CanBePickedState())
			targetItem = FindItem();
		if (!targetItem || carriedItemCount >= maxCarriedItems) {
			if (carriedItemCount > 0 || !targetItem)
				StartGotoFortress();
			return;
		}
		if (MoveTo(targetItem.transform.position.x, 1)) {
			PickObject item = targetItem;
			targetItem = null;
			item.StartPicked(this, GetCarryTrans(), Vector2.up);
		}
	}
}

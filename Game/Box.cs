/*
 * A pickable reward box that is carried, falls under physics, settles as a timed pickup, and then
 * opens to spawn its rewards. It registers itself with the box manager if it was not pooled. It
 * switches from FALLING to IDLE once it stops moving, and FrameLateUpdate drives both of those
 * states. Opening chooses between a booster coroutine, a normal coroutine and an auto-pickup
 * coroutine, and each spawns the rewards one by one before fading the box out. If the idle timer
 * runs out first, the box is counted as wasted instead.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Box : PickObject
{
	/// <summary>
	/// The order of the warrior entries is relied on by SpawnWarrior. It subtracts 12, the ordinal
	/// of REGULAR_WARRIOR, to index its VikingType table, so inserting or reordering members before
	/// or among the warrior entries breaks that mapping.
	/// </summary>
	[Serializable]
	public enum Reward
	{
		SILVER_COIN,
		GOLD_COIN,
		RUBY_COIN,
		FLAK_ARROW,
		FIRECRACKER_ARROW,
		BERSERKER_ARROW,
		DOUBLE_ARROW,
		TRIPLE_ARROW,
		POWER_ARROW,
		REINFORCEMENT_ARCHER,
		REINFORCEMENT_GUNNER,
		REINFORCEMENT_ANY,
		REGULAR_WARRIOR,
		FAST_WARRIOR,
		STRONG_WARRIOR,
		RANGE_WARRIOR,
		BOMB_STRONG_WARRIOR,
		BOMB_REGULAR_WARRIOR,
		DRAGON_EGG_TROPHY,
		SHEEP
	}

	[Serializable]
	public enum BoxState
	{
		CARRIED,
		FALLING,
		IDLE,
		OPEN,
		TIMEDOUT,
		NONE
	}

	/// <summary>
	/// The state is checked by FrameLateUpdate, CanBePickedState and OpenBox. OpenBox returns early
	/// for OPEN, CARRIED and TIMEDOUT.
	/// </summary>
	private BoxState boxState = BoxState.IDLE;

	[HideInInspector]
	public Rigidbody boxRigidBody;

	private Renderer closedBoxRenderer;

	private GameObject closedBox;

	private GameObject openBox;

	private GameObject openBoxCap;

	private SimplePhysicObj openBoxCapSP;

	private Transform[] lace = new Transform[2];

	/// <summary>
	/// This is set by ground collisions and cleared by UpdateFalling each time it is read.
	/// OnCollisionStay must keep setting it for the shorter idle delay to apply.
	/// </summary>
	private bool boxOnGround;

	private float idleTime;

	private Vector3 lastPos = Vector3.zero;

	private float ttl;

	/// <summary>
	/// A negative value means StartIdle uses ConstData.instance.boxTTL instead.
	/// </summary>
	public float customBoxTTL = -1f;

	public Reward[] reward;

	/// <summary>
	/// A value of -1 means no slot has been assigned yet. StartFalling requests one from
	/// VikingSpawnPoint only in that case.
	/// </summary>
	private int slot = -1;

	public override void Awake()
	{
		base.Awake();
		sphereRadius = 2f;
	}

	public override void Start()
	{
		base.Start();
		InitOnce();
		// A null manager means the box was placed directly rather than activated from the pool.
		// The transform is saved and restored around AddExternalItem so the placed position,
		// rotation, scale and parent survive registration.
		if (_swarmItemManager == null)
		{
			Vector3 position = base.transform.position;
			Quaternion rotation = base.transform.rotation;
			Vector3 localScale = base.transform.localScale;
			Transform parent = base.transform.parent;
			_swarmItemManager = SceneDefs.instance.GetMgr((int)MgrType.BOX_MGR);
			_swarmItemManager.AddExternalItem(base.gameObject, 0);
			base.transform.position = position;
			base.transform.rotation = rotation;
			base.transform.localScale = localScale;
			base.transform.parent = parent;
			ReInit();
			StartFalling();
			base.gameObject.SetActive(value: true);
		}
	}

	public override void ReInit()
	{
		if (SceneDefs.instance)
		{
			int points = ComputeSpawnedPoints();
			SceneDefs.instance.AddSpawnedPoints(points);
		}
	}

	/// <summary>
	/// Only coins and sheep contribute points; arrows, warriors, reinforcements and trophies add 0.
	/// For example, [SILVER_COIN, GOLD_COIN, FLAK_ARROW] yields the silver points plus the gold
	/// points.
	/// </summary>
	public virtual int ComputeSpawnedPoints()
	{
		int points = 0;
		int i = 0;
		while (i < reward.Length)
		{
			Reward reward = this.reward[i];
			if (reward == Reward.SILVER_COIN)
			{
				points += (int)PickObjMgr.GetPoints(PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
			}
			else if (reward == Reward.GOLD_COIN)
			{
				points += (int)PickObjMgr.GetPoints(PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD);
			}
			else if (reward == Reward.RUBY_COIN)
			{
				points += (int)PickObjMgr.GetPoints(PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY);
			}
			else if (reward == Reward.SHEEP)
			{
				points += (int)PickObjMgr.GetPoints(PickObjMgr.PickObjectPropType.PICK_OBJ_SHEEP);
			}
			i++;
		}
		return points;
	}

	public override void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.layer == GlobalObj.instance.groundLayer)
		{
			boxOnGround = true;
			// The centre of mass is lowered on landing so the box tends to settle upright.
			// StartFalling raises it to 0.9 again.
			SetupCoM(bottom: true);
		}
	}

	public override void OnCollisionStay(Collision collision)
	{
		if (collision.gameObject.layer == GlobalObj.instance.groundLayer)
		{
			boxOnGround = true;
		}
	}

	public virtual void SetupCoM(bool bottom)
	{
		if (boxRigidBody)
		{
			float comY;
			Vector3 centerOfMass;
			if (bottom)
			{
				comY = -0.1f;
				centerOfMass = boxRigidBody.centerOfMass;
				centerOfMass.y = comY;
				boxRigidBody.centerOfMass = centerOfMass;
			}
			else
			{
				comY = 0.9f;
				centerOfMass = boxRigidBody.centerOfMass;
				centerOfMass.y = comY;
				boxRigidBody.centerOfMass = centerOfMass;
			}
		}
	}

	public virtual void SetOpen(bool b)
	{
		closedBox.renderer.enabled = !b;
		openBox.renderer.enabled = b;
		openBoxCap.renderer.enabled = b;
	}

	/// <summary>
	/// The method is guarded by the rigidbody being null, so repeated calls from Start,
	/// StartCarried and StartFalling do the lookups only once. SetOpen assumes that all three child
	/// meshes were found.
	/// </summary>
	public override void InitOnce()
	{
		if (boxRigidBody == null)
		{
			boxRigidBody = GetComponent<Rigidbody>();
			InitMatMgr();
			closedBoxRenderer = GetComponent<Renderer>();
			Transform closedBoxTrans = trans.Find("Box_Surprise");
			if (closedBoxTrans)
			{
				closedBox = closedBoxTrans.gameObject;
			}
			Transform openBoxTrans = trans.Find("Box_Surprise_Open");
			if (openBoxTrans)
			{
				Transform openBaseTrans = openBoxTrans.Find("Box_Open_Base_Mesh");
				if (openBaseTrans)
				{
					openBox = openBaseTrans.gameObject;
				}
				Transform openTapeTrans = openBoxTrans.Find("Box_Open_Tape_Mesh");
				if (openTapeTrans)
				{
					openBoxCap = openTapeTrans.gameObject;
					openBoxCapSP = (SimplePhysicObj)openBoxCap.GetComponent(typeof(SimplePhysicObj));
				}
				SetOpen(b: false);
			}
		}
	}

	public virtual void EnablePhysics(bool b)
	{
		boxRigidBody.isKinematic = !b;
		boxRigidBody.detectCollisions = b;
	}

	public virtual void StartCarried(Transform boxRoot)
	{
		InitOnce();
		// Physics is disabled and the box is parented with a zeroed local transform so it follows
		// the carrier exactly.
		boxState = BoxState.CARRIED;
		EnablePhysics(b: false);
		trans.parent = boxRoot;
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
		SetOpen(b: false);
	}

	public virtual void StartFalling()
	{
		InitOnce();
		SetupCoM(bottom: false);
		trans.parent = null;
		// An existing slot is kept, so a box that falls again does not take a second slot.
		if (VikingSpawnPoint.instance && slot < 0)
		{
			SetSlot(VikingSpawnPoint.instance.GetSlot());
		}
		boxState = BoxState.FALLING;
		EnablePhysics(b: true);
	}

	/// <summary>
	/// The box counts as still when it moves 0.01 or less since the previous frame. Idle starts
	/// after 0.05 s of stillness if ground contact was reported, or after 0.15 s if it was not. Any
	/// larger movement resets the accumulated time.
	/// </summary>
	public virtual void UpdateFalling()
	{
		float magnitude = (trans.position - lastPos).magnitude;
		if (boxRigidBody && magnitude <= 0.01f)
		{
			float idleDelay = default(float);
			if (boxOnGround)
			{
				boxOnGround = false;
				idleDelay = 0.05f;
			}
			else
			{
				idleDelay = 0.15f;
			}
			idleTime += Time.deltaTime;
			if (idleTime > idleDelay)
			{
				StartIdle();
			}
		}
		else
		{
			idleTime = 0;
		}
		lastPos = trans.position;
	}

	public virtual void StartIdle()
	{
		// Boxes behind the minimum runner x are discarded, and boxes at or past the fortress x are
		// opened immediately with no picker. Only boxes between the two become pickable.
		if (!(trans.position.x >= SceneDefs.instance.GetMinRunnerX()))
		{
			boxState = BoxState.NONE;
			DestroyCol();
			FadeOut();
		}
		else if (!(trans.position.x < Fortress.instance.GetPos().x))
		{
			StartPicked(null, null, Vector2.up);
		}
		else
		{
			// For example, a customBoxTTL of -1 uses boxTTL. A customBoxTTL of 0 gives a ttl of 0,
			// which UpdateIdle never counts down, so that box never times out.
			ttl = ((!(customBoxTTL < 0f)) ? customBoxTTL : ConstData.instance.boxTTL);
			boxState = BoxState.IDLE;
			EnablePhysics(b: false);
			picked = false;
			InitializeCol(trans);
			UpdateColSector(trans.position);
			SceneDefs.instance.pickItemCount++;
			SceneDefs.instance.lastItem = this;
		}
	}

	public virtual void UpdateIdle()
	{
		// The guard makes OnWaitTooLong fire only once: on the frame the countdown crosses zero.
		if (!(ttl <= 0f))
		{
			ttl -= Time.deltaTime;
			if (ttl <= 0f)
			{
				OnWaitTooLong();
			}
		}
	}

	public virtual void AutoPickUp()
	{
		OpenBox(null, null, Vector2.zero, booster: false, autoPickUp: true);
	}

	public override void StartPicked(Runner picker, Transform _target, Vector2 dir)
	{
		OpenBox(picker, _target, dir, booster: false, autoPickUp: false);
	}

	public override void OnSuperPicked(Runner picker, Transform _target, Vector2 dir)
	{
		OpenBox(picker, _target, dir, booster: true, autoPickUp: false);
	}

	/// <summary>
	/// The state is set to OPEN before anything else, so a second pick during the reward coroutines
	/// returns early. FALLING and NONE boxes can still be opened.
	/// </summary>
	public virtual void OpenBox(Runner picker, Transform _target, Vector2 dir, bool booster, bool autoPickUp)
	{
		if (boxState == BoxState.OPEN || boxState == BoxState.CARRIED || boxState == BoxState.TIMEDOUT)
		{
			return;
		}
		boxState = BoxState.OPEN;
		Pick();
		SwarmItem effect = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.BOX_OPEN);
		if (effect)
		{
			effect.transform.position = trans.TransformPoint(new Vector3(0f, 1.25f, 0f));
		}
		SetOpen(b: true);
		LaunchCap();
		DestroyCol();
		// Boxes holding any warrior play the war-box opening sound instead of the normal one.
		AudioMgr.instance.PlayClip((!ContainsThreat()) ? SoundType.BOX_OPENING : SoundType.WARBOX_OPENING, trans.position.x);
		if (booster)
		{
			this.StartCoroutine_Auto(BoosterSpawnReward(picker, _target, dir));
		}
		else
		{
			this.StartCoroutine_Auto(DoSpawnReward(autoPickUp));
		}
		if (picker)
		{
			picker.StartWaitForBox();
		}
	}

	/// <summary>
	/// Only the first reinforcement entry raises an event, placed 3 units above the box; the loop
	/// breaks after it. A box with several reinforcement rewards therefore triggers one event.
	/// </summary>
	public virtual void ProcessSpecialEvent()
	{
		SpecialEventType specialEventType = SpecialEventType.COUNT;
		int i = 0;
		while (i < reward.Length)
		{
			Reward reward = this.reward[i];
			if (reward == Reward.REINFORCEMENT_ARCHER)
			{
				specialEventType = SpecialEventType.ARCHER_REINFORCEMENTS;
			}
			else if (reward == Reward.REINFORCEMENT_GUNNER)
			{
				specialEventType = SpecialEventType.GUNNER_REINFORCEMENTS;
			}
			else if (reward == Reward.REINFORCEMENT_ANY)
			{
				specialEventType = SpecialEventType.REINFORCEMENTS;
			}
			if (specialEventType != SpecialEventType.COUNT)
			{
				Vector3 position = trans.position;
				position.y += 3f;
				GlobalObj.instance.SpecialEvent(specialEventType, position);
				break;
			}
			i++;
		}
	}

	/// <summary>
	/// Each reward is spawned and immediately super-picked toward the picker's target, 0.05 s
	/// apart. The box fades 1.5 s after the last one.
	/// </summary>
	public virtual IEnumerator BoosterSpawnReward(Runner picker, Transform _target, Vector2 dir)
	{
		ProcessSpecialEvent();
		for (int i = 0; i < reward.Length; i++)
		{
			PickObject pickObject = SpawnReward(i, autoPickUp: false);
			if (pickObject)
			{
				pickObject.OnSuperPicked(picker, _target, dir);
			}
			yield return new WaitForSeconds(0.05f);
		}
		yield return new WaitForSeconds(1.5f);
		FadeOut();
	}

	public virtual IEnumerator DoSpawnReward(bool autoPickUp)
	{
		// Auto-pickup opening skips reinforcement events, matching SpawnReward, which spawns no
		// soldiers in that mode.
		if (!autoPickUp)
		{
			ProcessSpecialEvent();
		}
		for (int i = 0; i < reward.Length; i++)
		{
			SpawnReward(i, autoPickUp);
			yield return new WaitForSeconds(0.25f);
		}
		yield return new WaitForSeconds(1.5f);
		FadeOut();
	}

	public virtual void LaunchCap()
	{
		SimplePhysicObj simplePhysicObj = (SimplePhysicObj)openBoxCap.GetComponent(typeof(SimplePhysicObj));
		if (simplePhysicObj)
		{
			simplePhysicObj.physicsEnabled = true;
			simplePhysicObj.checkFloorCol = false;
			// Random.Range returns a value between its two arguments, so after scaling by 1.33 the
			// cap flies left at about 3.99 to 7.98 and up at about 9.31 to 13.3. It spins 100 to
			// 700 around z. checkFloorCol is off, so the cap does not stop on the floor.
			simplePhysicObj.velocity = new Vector3(UnityEngine.Random.Range(-3f, -6f), UnityEngine.Random.Range(7f, 10f), 0f) * 1.33f;
			simplePhysicObj.angularVelocity = 20f * new Vector3(0f, 0f, UnityEngine.Random.Range(5f, 35f));
		}
	}

	/// <summary>
	/// Returns the spawned pickup, or null for warriors, reinforcements, unknown values and
	/// anything skipped. In auto-pickup mode only coins and the dragon egg trophy are spawned, and
	/// each is then collected if it allows auto pickup or killed otherwise.
	/// </summary>
	public virtual PickObject SpawnReward(int i, bool autoPickUp)
	{
		PickObject pickObject = null;
		Reward reward = this.reward[i];
		if (reward == Reward.SILVER_COIN)
		{
			pickObject = SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
		}
		else if (reward == Reward.GOLD_COIN)
		{
			pickObject = SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD);
		}
		else if (reward == Reward.RUBY_COIN)
		{
			pickObject = SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY);
		}
		else if (reward == Reward.FLAK_ARROW)
		{
			pickObject = ((!autoPickUp) ? SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_FLAK) : null);
		}
		else if (reward == Reward.FIRECRACKER_ARROW)
		{
			pickObject = ((!autoPickUp) ? SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_FIRECRACKER) : null);
		}
		else if (reward == Reward.BERSERKER_ARROW)
		{
			pickObject = ((!autoPickUp) ? SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_BERSERKER) : null);
		}
		else if (reward == Reward.DOUBLE_ARROW)
		{
			pickObject = ((!autoPickUp) ? SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_DOUBLE_ARROW) : null);
		}
		else if (reward == Reward.TRIPLE_ARROW)
		{
			pickObject = ((!autoPickUp) ? SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_TRIPLE_ARROW) : null);
		}
		else if (reward == Reward.POWER_ARROW)
		{
			pickObject = ((!autoPickUp) ? SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_POWERUP_POWER_ARROW) : null);
		}
		else if (reward == Reward.SHEEP)
		{
			pickObject = ((!autoPickUp) ? SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_SHEEP) : null);
		}
		else if (reward == Reward.REGULAR_WARRIOR || reward == Reward.FAST_WARRIOR || reward == Reward.STRONG_WARRIOR || reward == Reward.RANGE_WARRIOR || reward == Reward.BOMB_STRONG_WARRIOR || reward == Reward.BOMB_REGULAR_WARRIOR)
		{
			if (!autoPickUp)
			{
				SpawnWarrior((int)this.reward[i]);
			}
			pickObject = null;
		}
		else if (reward == Reward.REINFORCEMENT_ARCHER)
		{
			if (!autoPickUp)
			{
				SpawnSoldier(i, Runner.ReinforcementType.ARCHER);
			}
			pickObject = null;
		}
		else if (reward == Reward.REINFORCEMENT_GUNNER)
		{
			if (!autoPickUp)
			{
				SpawnSoldier(i, Runner.ReinforcementType.GUNNER);
			}
			pickObject = null;
		}
		else if (reward == Reward.REINFORCEMENT_ANY)
		{
			if (!autoPickUp)
			{
				SpawnSoldier(i, Runner.ReinforcementType.ANY);
			}
			pickObject = null;
		}
		else if (reward == Reward.DRAGON_EGG_TROPHY)
		{
			pickObject = SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_DRAGON_EGG_TROPHY);
		}
		else
		{
			pickObject = null;
		}
		if (autoPickUp && pickObject != null)
		{
			if (pickObject.AutoPickUpEnabled())
			{
				pickObject.OnSuperPicked();
			}
			else
			{
				pickObject.RequestKill();
			}
		}
		return pickObject;
	}

	public virtual void SpawnWarrior(int i)
	{
		// FAST_WARRIOR (13) becomes index 1 here, which maps to VikingType.FAST_WARRIOR. The same
		// reduced index is later subtracted from slot.
		i -= UnityBuiltins.parseInt(12);
		VikingSpawnPoint.VikingType[] array = new VikingSpawnPoint.VikingType[6]
		{
			VikingSpawnPoint.VikingType.REGULAR_WARRIOR,
			VikingSpawnPoint.VikingType.FAST_WARRIOR,
			VikingSpawnPoint.VikingType.STRONG_WARRIOR,
			VikingSpawnPoint.VikingType.RANGE_WARRIOR,
			VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR,
			VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR
		};
		VikingSpawnPoint.VikingType vikingType = array[i];
		float distToFortress = Fortress.instance.GetPos().x - trans.position.x;
		if (vikingType == VikingSpawnPoint.VikingType.RANGE_WARRIOR || vikingType == VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR || vikingType == VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR)
		{
			// Ranged and bomb warriors become regular warriors when the box is closer than 20
			// units to the fortress. Other warriors within 1.5 units also drop a silver coin, and
			// the warrior is still spawned if there is room.
			if (!(distToFortress >= 20f))
			{
				vikingType = VikingSpawnPoint.VikingType.REGULAR_WARRIOR;
			}
		}
		else if (!(distToFortress >= 1.5f))
		{
			SpawnPickItem(PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER);
		}
		// When the spawn point is full for the type, nothing is spawned. The coin above may still
		// have been dropped.
		if (!VikingSpawnPoint.instance.IsFull((int)vikingType))
		{
			Vector3 position = trans.position;
			// The random z jitter of ±1 separates warriors that come from the same box.
			position.z += UnityEngine.Random.Range(-1f, 1f);
			Viking viking = VikingSpawnPoint.instance.WarriorSpawn((int)vikingType, false, null, true, position) as Viking;
			if (viking)
			{
				viking.trans.position = position;
				viking.InitMovSpeed(-1f, 1f);
				viking.tauntAfterJump = true;
				viking.StartJumping(true);
				viking.SetSlot(slot - i);
			}
		}
	}

	public virtual void SpawnSoldier(int i, Runner.ReinforcementType type)
	{
		SwarmItemManager mgr = SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR);
		Runner runner = mgr.ActivateItem((int)SoldierType.SOLDIER_RUNNER) as Runner;
		if (runner)
		{
			runner.ReInit(trans.position);
			float z = 0f;
			Vector3 position = runner.trans.position;
			position.z = z;
			runner.trans.position = position;
			// Range(0,1) > 0.66 makes the first argument true for roughly a third of soldiers.
			runner.StartGotoFortress(UnityEngine.Random.Range(0f, 1f) > 0.66f, type);
		}
	}

	public virtual PickObject SpawnPickItem(PickObjMgr.PickObjectPropType pickObj)
	{
		// The manager's item index is one less than the integer value of the prop type.
		PickObject pickObject = PickObjMgr.GetMgr().ActivateItem(UnityBuiltins.parseInt((int)pickObj) - 1) as PickObject;
		if (pickObject)
		{
			pickObject.Initialize(trans.position);
			// The pickup's initial velocity is amplified sideways and pushed back in z so rewards
			// scatter from the box.
			pickObject.velocity.x *= 5f;
			pickObject.velocity.z -= 2.5f;
			Coin coin = pickObject as Coin;
			if (coin)
			{
				Renderer renderer = coin.gameObject.renderer;
				if (renderer)
				{
					// Coins are given the material for their coinType from the manager's per-type
					// table.
					renderer.sharedMaterial = PickObjMgr.coinCharLayerMaterial[(int)coin.coinType];
				}
			}
		}
		return pickObject;
	}

	/// <summary>
	/// The cap's SimplePhysicObj is stepped here once LaunchCap enables it, so the cap keeps moving
	/// after the box leaves the FALLING and IDLE states.
	/// </summary>
	public override void FrameLateUpdate()
	{
		if (matMgr != null)
		{
			matMgr.Update();
		}
		switch (boxState)
		{
		case BoxState.FALLING:
			UpdateFalling();
			break;
		case BoxState.IDLE:
			UpdateIdle();
			break;
		}
		if (openBoxCapSP && openBoxCapSP.physicsEnabled)
		{
			openBoxCapSP.UpdatePhysics();
		}
	}

	public virtual void UpdateLace()
	{
	}

	public virtual void SetSlot(int newSlot)
	{
		// Layer setup runs only when the slot actually changes.
		if (newSlot != slot)
		{
			slot = newSlot;
			SceneDefs.SetupLayerTrans(base.transform, slot, (int)RenderLayer.CHARACTER);
		}
	}

	public override bool CanBePickedState()
	{
		return boxState == BoxState.IDLE;
	}

	public override void OnWaitTooLong()
	{
		boxState = BoxState.TIMEDOUT;
		base.OnWaitTooLong();
		// The remaining lifetime is set to the fade duration. The fade is started only if the
		// material manager is not already busy.
		_lifeSpanLeft = MaterialFadeMgr.fadeOutTime;
		if (matMgr.IsIdle())
		{
			matMgr.StartFadeOut();
		}
		OnWastedBox();
	}

	/// <summary>
	/// Each coin or arrow entry adds one to POWERUPS_INSIDE, and the box itself adds one to
	/// WASTED_BOXES. For example, [GOLD_COIN, FLAK_ARROW, SHEEP] adds 2 to POWERUPS_INSIDE.
	/// </summary>
	public virtual void OnWastedBox()
	{
		if (SceneDefs.instance)
		{
			SceneDefs.instance.AddTransientStat(Profile.TransientStat.WASTED_BOXES, 1);
		}
		int i = 0;
		while (i < reward.Length)
		{
			Reward reward = this.reward[i];
			switch (reward)
			{
			case Reward.SILVER_COIN:
			case Reward.GOLD_COIN:
			case Reward.RUBY_COIN:
			case Reward.FLAK_ARROW:
			case Reward.FIRECRACKER_ARROW:
			case Reward.BERSERKER_ARROW:
			case Reward.DOUBLE_ARROW:
			case Reward.TRIPLE_ARROW:
			case Reward.POWER_ARROW:
				if (SceneDefs.instance)
				{
					SceneDefs.instance.AddTransientStat(Profile.TransientStat.POWERUPS_INSIDE, 1);
				}
				break;
			}
			i++;
		}
	}

	/// <summary>
	/// Returns true as soon as any warrior reward is found. The result drives the opening sound and
	/// the fortress offset.
	/// </summary>
	public virtual bool ContainsThreat()
	{
		for (int i = 0; i < reward.Length; i++)
		{
			Reward reward = this.reward[i];
			switch (reward)
			{
			case Reward.REGULAR_WARRIOR:
			case Reward.FAST_WARRIOR:
			case Reward.STRONG_WARRIOR:
			case Reward.RANGE_WARRIOR:
			case Reward.BOMB_STRONG_WARRIOR:
			case Reward.BOMB_REGULAR_WARRIOR:
				return true;
			}
		}
		return false;
	}

	public override float ToFortressOffset()
	{
		float offset = base.ToFortressOffset();
		if (ContainsThreat())
		{
			// Boxes holding warriors are kept at least minBoxThreatOffset from the fortress.
			offset = Mathf.Max(offset, ConstData.instance.minBoxThreatOffset);
		}
		return offset;
	}

	public override PickObjLevelEndPolicy LevelEndPolicy()
	{
		return PickObjLevelEndPolicy.AUTO_PICK;
	}
}

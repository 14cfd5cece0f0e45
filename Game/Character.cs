using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the attackers (Viking, Airborne, VikingCatapult). armor is the unit's life: a hit takes
/// the damage off it, a hit that brings it to zero or below kills, and a dead unit keeps armor at -1
/// so IsAlive turns false and no further hit lands.
/// </summary>
[Serializable]
public class Character : MovingObject
{
	[Serializable]
	public enum DamageType
	{
		STANDARD,
		IMPACT,
		FIRE,
		NUKE,
		ELECTRICITY,
		STING
	}

	/// <summary>
	/// Hit points left. The spawner rolls it between vikingMinArmor and vikingMaxArmor (-1 keeps
	/// the prefab's); a negative value means dead.
	/// </summary>
	public float armor = 1;

	/// <summary>The prefab's armor, which the unit has again each time the pool hands it out.</summary>
	[HideInInspector] public float initArmor;

	/// <summary>Rock damage of a full-strength hit (times the rock's CharDamageMultiplier).</summary>
	[NonSerialized]
	public static float rockDamage = 1.0f;

	[HideInInspector] public bool burnt;
	[HideInInspector] public bool validBeeTarget = true;
	[HideInInspector] public bool angry;
	[HideInInspector] public SwarmItem angryFx;

	[HideInInspector] public Wave wave;
	[HideInInspector] public int waveIndex = -1;
	[HideInInspector] public int slot = -1;
	[HideInInspector] public VikingSpawnPoint spawnPoint;
	[HideInInspector] public Vehicle pushVehicle;
	[HideInInspector] public float threatLevel;
	[HideInInspector] public PickObjMgr.PickObjectPropType pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
	[HideInInspector] public CharTrophyData charTrophyData = new CharTrophyData();
	[HideInInspector] public Transform arrowBone;

	/// <summary>
	/// Runs once per object (from Awake): the unit keeps its transform and the trophy properties
	/// across pool reuse.
	/// </summary>
	public override void InitOnce()
	{
		if (!trans)
			trans = transform;
		if (charTrophyData == null)
			charTrophyData = new CharTrophyData();
		initArmor = armor;
	}

	public override void Start()
	{
	}

	public override void Recycle()
	{
		base.Recycle();
		armor = initArmor;
		burnt = false;
		angry = false;
		validBeeTarget = true;
		charTrophyData.Clear();
	}

	/// <summary>
	/// Back to the pool: the unit leaves its wave and vehicle and no longer counts as a threat.
	/// </summary>
	public override void Clear()
	{
		CancelInvoke("FadeKill");
		RemoveThreat();
		SetPushVehicle(null);
		DetachArrows();
		if (angryFx) {
			angryFx.RequestKill();
			angryFx = null;
		}
		wave = null;
		waveIndex = -1;
		base.Clear();
	}

	public virtual bool IsAlive()
	{
		return armor >= 0;
	}

	public virtual VikingSpawnPoint.VikingType GetVikingType()
	{
		return VikingSpawnPoint.VikingType.VIKING_COUNT;
	}

	////////////////////////////////////////
	// Facing: a unit looks along +x (right) unless turned half a turn around y.

	public virtual void FaceRight()
	{
		Vector3 e = trans.localEulerAngles;
		e.y = 0;
		trans.localEulerAngles = e;
	}

	public virtual void FaceLeft()
	{
		Vector3 e = trans.localEulerAngles;
		e.y = 180;
		trans.localEulerAngles = e;
	}

	public virtual void FaceReverse()
	{
		if (trans.right.x >= 0)
			FaceLeft();
		else
			FaceRight();
	}

	/// <summary>
	/// Tilts the unit so its up axis follows the ground normal, keeping the way it faces.
	/// </summary>
	public virtual void UpdateUpFromGroundNormal(Vector3 groundNormal)
	{
		float angle = (float)Math.Atan2(-groundNormal.x, groundNormal.y) * Mathf.Rad2Deg;
		Vector3 e = trans.eulerAngles;
		e.z = (trans.right.x >= 0) ? angle : -angle;
		trans.eulerAngles = e;
	}

	////////////////////////////////////////
	// Spawning

	public virtual void SetSlot(int newSlot)
	{
		if (newSlot != slot) {
			slot = newSlot;
			SceneDefs.SetupLayerTrans(trans, newSlot, 1);
		}
	}

	public virtual void ReInit(Vector3 pos)
	{
		InitMatMgr();
		InitializeAnim();
		trans.position = pos;
		onGround = true;
	}

	public virtual void ComputeThreatLevel()
	{
		threatLevel = Mathf.Max(armor, 0);
	}

	public virtual void RemoveThreat()
	{
		if (threatLevel > 0 && SceneDefs.instance) {
			SceneDefs.instance.RemoveThreat(threatLevel);
			threatLevel = 0;
		}
	}

	/// <summary>Points for a kill: the value of the reward the unit carries.</summary>
	public virtual int GetPoints()
	{
		return pickObj != PickObjMgr.PickObjectPropType.PICK_OBJ_NONE ? (int)PickObjMgr.GetPoints((PickObjMgr.PickObjectPropType)((int)pickObj - 1)) : 0;
	}

	public virtual float PanAttackHeuristicMult()
	{
		return 1.0f;
	}

	public virtual bool IsValidBerserkerTarget()
	{
		return IsAlive();
	}

	////////////////////////////////////////
	// Hits

	/// <summary>
	/// Takes damage off the armor. Returns false when the unit was already dead (the hit does not
	/// land), true otherwise; a hit that empties the armor kills.
	/// </summary>
	public virtual bool OnHitCommon(float damage, Vector3 hitVel, DamageType damageType = DamageType.STANDARD)
	{
		if (!IsAlive())
			return false;
		if (TakeDamage(damage))
			StartDead(hitVel, null, damageType);
		return true;
	}

	/// <summary>
	/// Takes damage off the armor of a living unit: it flashes and, while armor is left, plays its
	/// impact. True when the armor ran out (it is then -1); the caller starts the death.
	/// </summary>
	public virtual bool TakeDamage(float damage)
	{
		if (matMgr != null)
			matMgr.StartHighlight();
		armor -= damage;
		if (armor > 0) {
			if (currentMainAnimState)
				PlaySecondaryAnim("Impact", 0.1f);
			return false;
		}
		armor = -1;
		return true;
	}

	/// <summary>An arrow's damage, scaled by the arrow and by this unit's armor factor.</summary>
	public virtual bool OnArrowHit(Arrow pArrow)
	{
		bool hit = OnHitCommon(ConstData.instance.arrowBaseDamage * pArrow.arrowDamageMult * ComputeArmorFactor(), pArrow.velocity.normalized, pArrow.GetDamageType());
		if (hit && !IsAlive())
			SceneDefs.instance.OnArrowKill(trans.position, pArrow);
		return hit;
	}

	public virtual float ComputeArmorFactor()
	{
		return 1.0f;
	}

	public override void Crush(Rock pRock, Vector3 impactDir)
	{
		CheckTint(pRock);
		Crush(pRock, impactDir, false);
	}

	/// <summary>
	/// A rock (or, with no rock, a vehicle) runs into the unit. A player's rock counts a hit
	/// (NUM_HIT_BY_ROCK) and, once per rock, a rock that hit (ROCKS_HIT). Slow rocks only explode; a
	/// hit takes rockDamage times the rock's multiplier off the armor and kills when it runs out.
	/// </summary>
	public virtual void Crush(Rock pRock, Vector3 impactDir, bool spawnAllProps)
	{
		if (!IsAlive())
			return;
		CountRockHit(pRock);
		float force = impactDir.magnitude;
		if (pRock && force < pRock.GetSlowRockSpeed()) {
			pRock.Explode(false);
			return;
		}
		float damage = rockDamage * (!pRock ? 1 : pRock.CharDamageMultiplier());
		if (damage <= 0) {
			if (pRock && pRock.enraging)
				Enrage();
			if (pRock)
				pRock.Explode(false);
			return;
		}
		if (!TakeDamage(damage))
			return;
		DamageType damageType = (pRock && pRock.burning) ? DamageType.FIRE : DamageType.IMPACT;
		if (pRock)
			pRock.AddVikingKill();
		StartDead(impactDir, pRock, damageType);
	}

	public virtual void CountRockHit(Rock pRock)
	{
		if (pRock && pRock.rockOwner == Rock.RockOwner.PLAYER) {
			SaveData.instance.CurrentProfile().AddStat(Profile.Stat.NUM_HIT_BY_ROCK, 1);
			if (!pRock.hitCounted)
				SaveData.instance.CurrentProfile().AddStat(Profile.Stat.ROCKS_HIT, 1);
			pRock.hitCounted = true;
		}
	}

	/// <summary>
	/// The death of this unit; subclasses play their own death. This one only marks the unit dead
	/// and lets it fade.
	/// </summary>
	public virtual void StartDead(Vector2 impactDir, Rock pRock, DamageType damageType)
	{
		armor = -1;
		StartCharDead();
		DestroyCol();
		InvokeFadeKill(1.0f);
	}

	/// <summary>
	/// Bookkeeping common to every death, run once when the unit dies: points, threat, reward
	/// drop, the trophy check and the report to its wave.
	/// </summary>
	public virtual void StartCharDead()
	{
		validBeeTarget = false;
		if (wave)
			wave.OnObjDie(this, waveIndex);
		if (GlobalObj.instance) {
			GlobalObj.instance.AddCharPoints(GetPoints());
			GlobalObj.instance.TrophyOnDeath(this);
		}
		RemoveThreat();
		DropReward();
		SetPushVehicle(null);
	}

	/// <summary>The reward carried by the unit falls where it died, once.</summary>
	public virtual void DropReward()
	{
		if (pickObj != PickObjMgr.PickObjectPropType.PICK_OBJ_NONE) {
			PickObjMgr pickObjMgr = PickObjMgr.GetMgr();
			PickObject po = pickObjMgr ? pickObjMgr.ActivateItem((int)pickObj - 1) as PickObject : null;
			if (po)
				po.Initialize(trans.position);
			pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
		}
	}

	/// <summary>
	/// The unit left the field alive: it is no longer a threat, gives nothing and counts as
	/// escaped in its wave.
	/// </summary>
	public virtual void OnCharEscape()
	{
		if (wave)
			wave.OnObjEscape(this, waveIndex);
		RemoveThreat();
		pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
	}

	/// <summary>The unit got into the fortress.</summary>
	public virtual void OnInvade()
	{
		Fortress.instance.OnInvaded(this);
	}

	public virtual void InvokeFadeKill(float time)
	{
		CancelInvoke("FadeKill");
		Invoke("FadeKill", Mathf.Max(time, 0));
	}

	/// <summary>The corpse fades out (or burns out) and goes back to the pool when the fade ends.</summary>
	public virtual void FadeKill()
	{
		SpawnFadeFX();
		if (burnt)
			BurnOut(GetBurnOutTime());
		else
			FadeOut();
	}

	public virtual void SpawnFadeFX()
	{
	}

	public virtual float GetBurnOutTime()
	{
		return 1.0f;
	}

	/// <summary>Arrows stuck in the unit fall off with it.</summary>
	public virtual void DetachArrows()
	{
		if (!arrowBone)
			return;
		for (int i = arrowBone.childCount - 1; i >= 0; i--) {
			Arrow arrow = arrowBone.GetChild(i).GetComponent(typeof(Arrow)) as Arrow;
			if (arrow) {
				arrow.trans.parent = null;
				arrow.RequestKill();
			}
		}
	}

	/// <summary>A tinted rock leaves its colour on the unit it hits.</summary>
	public virtual void CheckTint(Rock pRock)
	{
		if (pRock && pRock.tintColor.a > 0 && matMgr != null)
			matMgr.SetPermanentBlend(pRock.tintColor);
	}

	public virtual Vector3 ComputeDynamicPropVelocity()
	{
		return new Vector3(UnityEngine.Random.Range(-2.0f, 2.0f), UnityEngine.Random.Range(6.0f, 9.0f), 0);
	}

	/// <summary>
	/// A loose part (helmet, shield) leaves the unit: a prop of the given DynamicPropType from the
	/// prop pool takes the part's place on the given render layer and flies off with the velocity;
	/// the arrow that knocked it off goes with it, and the part itself is hidden unless keepPart.
	/// </summary>
	public virtual DynamicProp SpawnDynamicProp(Arrow pArrow, int propType, int layer, Transform part, float scale, Vector3 velocity, bool keepPart)
	{
		if (!GlobalObj.instance || !part)
			return null;
		DynamicProp prop = GlobalObj.instance.mgr[(int)GlobalMgrType.DYNPROP_MGR].ActivateItem(propType) as DynamicProp;
		if (!prop)
			return null;
		Transform propTrans = prop.transform;
		propTrans.position = part.position;
		propTrans.rotation = part.rotation;
		propTrans.localScale = Vector3.one * scale;
		SceneDefs.SetupLayerTrans(propTrans, slot, layer);
		prop.velocity = velocity;
		prop.angularVelocity = new Vector3(0, 0, UnityEngine.Random.Range(-360.0f, 360.0f));
		prop.InitDynamicProp();
		if (pArrow)
			pArrow.trans.parent = propTrans;
		if (!keepPart)
			part.localScale = Vector3.zero;
		return prop;
	}

	////////////////////////////////////////
	// Fire and bees

	public virtual bool CanBeBurned()
	{
		return IsAlive() && !burnt;
	}

	/// <summary>Fire damage; returns true while the unit survives it.</summary>
	public virtual bool OnBurn(float damage)
	{
		if (!CanBeBurned())
			return false;
		OnHitCommon(damage, Vector3.left, DamageType.FIRE);
		return IsAlive();
	}

	public virtual void OnBeeAttack()
	{
		OnHitCommon(Bees.beeDamage, Vector3.left, DamageType.STING);
	}

	////////////////////////////////////////
	// Rage

	public virtual bool Enrage()
	{
		if (angry)
			return false;
		angry = true;
		SpawnRageFx();
		return true;
	}

	public virtual void SpawnRageFx()
	{
		if (angryFx || !GlobalObj.instance)
			return;
		angryFx = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.ANGRY_VIKING_DARK);
	}

	////////////////////////////////////////
	// Vehicle pushing

	public virtual bool CanPush(VikingSpawnPoint.VikingPushType pushType)
	{
		return false;
	}

	/// <summary>Links the unit to the vehicle it pushes (null to let go) and starts pushing.</summary>
	public virtual void SetPushVehicle(Vehicle vehicle)
	{
		if (pushVehicle == vehicle)
			return;
		Vehicle previous = pushVehicle;
		pushVehicle = vehicle;
		if (previous)
			previous.OnCharPushStop();
		if (pushVehicle && IsAlive())
			OnStartPush();
	}

	/// <summary>Spawned behind its vehicle: placed at the push position and pushing at once.</summary>
	public virtual void ForcePushVehicle(Vehicle vehicle)
	{
		pushVehicle = null;
		SetPushVehicle(vehicle);
		UpdatePushPos();
	}

	public virtual void OnStartPush()
	{
		if (pushVehicle)
			pushVehicle.OnCharPush(this);
	}

	/// <summary>Keeps the unit behind the vehicle; returns true when it moved.</summary>
	public virtual bool UpdatePushPos()
	{
		if (!pushVehicle)
			return false;
		Transform root = pushVehicle.GetRootTrans();
		if (!root)
			return false;
		Vector3 pos = trans.position;
		float x = root.position.x - pushVehicle.pushOffset;
		if (Mathf.Abs(pos.x - x) < 0.0001f)
			return false;
		AddMeanVelocity(new Vector3(x - pos.x, 0, 0));
		pos.x = x;
		if (SceneDefs.instance)
			pos.y = SceneDefs.instance.GetFloorHeight(x);
		trans.position = pos;
		return true;
	}

	public virtual void OnVehiclePushWait()
	{
		movingSpeed = 0;
	}

	public virtual void OnVehiclePushStop()
	{
		SetPushVehicle(null);
	}

	public virtual void OnVehiclePushResume()
	{
	}

	public virtual void OnVehiclePushDestroyed()
	{
		SetPushVehicle(null);
	}
}

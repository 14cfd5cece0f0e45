/*
 * Drives a pooled bee swarm through three states: held at a hive, hovering idle, and attacking one
 * character. A hive creates the swarm and calls StartInHive. StartIdle detaches it, and the idle
 * step of FrameUpdate then scans the character collision layer for nearby valid targets. For each
 * target in range, Attack pulls a fresh swarm from the bee manager and calls StartAttack on it. An
 * attacking swarm follows its target and stings on a repeating timer until the target's armor
 * drops below zero. A separate time-to-live counter fades the swarm out when it runs down.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Bees : ColObject {
	[System.NonSerialized]public static float	beeRotSpeed 		= 300.0f;
	[System.NonSerialized]public static float	defTTL				= 4.0f;
	[System.NonSerialized]public static float	beeDamage			= 1.0f;
	[System.NonSerialized]public static float	attackRadius		= 3.5f;
	
	[System.NonSerialized]public static float	DefTime2Attack		= 0.66f;
	[System.NonSerialized]public static float	beeIdleSinAmplitude	= 0.5f;
	
	/// <summary>
	/// ClearBees resets this to IN_HIVE, so the IDLE default only matters before the first clear.
	/// </summary>
	private BeeState			beeState			= BeeState.IDLE;
	
	[System.Serializable]
	public enum BeeState {
		IN_HIVE,
		IDLE,
		ATTACK,
	}
	
	/// <summary>
	/// Two child transforms that UpdateAnim spins in opposite directions; InitOnce or Update finds
	/// them by child name.
	/// </summary>
	private Transform[] 		bee					= new Transform[2];
	private Renderer 			hiveRender;
	private Character			targetChar;
	private Transform 			trans;
	
	/// <summary>
	/// Negative means no timeout is running; StartAttack only starts one when none is running
	/// already.
	/// </summary>
	private float 				TTL 				= -1.0f;
	[HideInInspector]public Hive	hive;
	
	[HideInInspector]public bool 		angryBees;
	
	private float initIdleHeight;
	public float beeIdleSinFrequency = 1.0f;
	private float time2Attack;
	
	public override void Awake() { trans = transform; }
	
	public override void Clear()				{ base.Clear();		ClearBees(); }
	public virtual void ClearBees() {
		beeState		= BeeState.IN_HIVE;
		hive			= null;
		targetChar		= null;
		angryBees		= false;
		TTL 			= -1.0f;
		// Restores the projectile-layer material that SetCharLayer swaps in during an attack.
		if(BeesMgr.instance && hiveRender) {
			hiveRender.sharedMaterial = BeesMgr.instance.projectileLayerMat[(int)BeesMgr.ProjectileMatType.PROJECTILE];
		}
	}
	
	public override void Recycle()			{ base.Recycle();	RecycleBees(); }
	public virtual void RecycleBees()			{ InitOnce(); }
	public override void InitOnce() {
		InitMatMgr();
		if(hiveRender == null) {
			hiveRender = gameObject.GetComponentInChildren(typeof(Renderer)) as Renderer;
			bee[0] = trans.FindChild("Hive_Bees_01");
			bee[1] = trans.FindChild("Hive_Bees_02");
		}
	}
	
	/// <summary>
	/// Re-resolves the renderer and bee children here because UpdateAnim dereferences all three
	/// every call.
	/// </summary>
	public override void Update() {
		if(hiveRender == null) {
			hiveRender = gameObject.GetComponentInChildren(typeof(Renderer)) as Renderer;
			bee[0] = trans.FindChild("Hive_Bees_01");
			bee[1] = trans.FindChild("Hive_Bees_02");
		}
		UpdateAnim();
	}
	
	public override void FrameUpdate() {
		UpdateAnim();
		UpdateTimeout();
		
		switch(beeState) {
		case BeeState.IN_HIVE:	UpdateInHive();		break;
		case BeeState.IDLE:		UpdateIdle();		break;
		case BeeState.ATTACK:	UpdateAttack();		break;
		}
		base.FrameUpdate();
	}
	
	public virtual void UpdateAnim() {
		if(hiveRender.isVisible) { 
			float deltaTime	= Time.deltaTime;
			// Only while visible; the whole swarm tumbles at a tenth of the rate, e.g. 300 * 0.1 =
			// 30 degrees per second about y and z, while each bee child spins at the full 300
			// degrees per second.
			trans.Rotate(0.0f, -beeRotSpeed * deltaTime * 0.1f, -beeRotSpeed * deltaTime * 0.1f);
			bee[0].Rotate(0.0f,  beeRotSpeed * deltaTime, 0.0f);
			bee[1].Rotate(0.0f, -beeRotSpeed * deltaTime, 0.0f);
		}
	}
	
	public virtual void Spawn(bool angry) {
		angryBees					= angry;
		// Starts at zero scale and grows to full size over 0.33 s through iTween.
		trans.localScale			= Vector3.zero;
		iTween.ScaleTo(gameObject, new Hashtable() {{"x", 1.0f}, {"y", 1.0f}, {"z", 1.0f}, {"time", 0.33f}});
	}
	
	public virtual void StartInHive(Hive _hive) {
		hive		= _hive;
		beeState	= BeeState.IN_HIVE;
	}
	
	
	public virtual void UpdateInHive() {
		if(hive) SetPosition(hive.trans.position);
	}
	
	
	public virtual void StartIdle() {
		// Repeat calls are no-ops, so the idle hover height is captured only once on entry.
		if(beeState != BeeState.IDLE) {
			if(hive) {
				hive.SetBees(null);
				hive	= null;
			}
			
			beeState	= BeeState.IDLE;
			
			float floorHeight = SceneDefs.instance.GetFloorHeight(trans.position.x);
			
			// Low floors lift the swarm: with attackRadius 3.5, any floor below 7 places it at
			// floor + 3.5, e.g. floor 2 gives y = 5.5.
			if(floorHeight < attackRadius * 2.0f) {
				trans.position = new Vector3(trans.position.x, floorHeight + attackRadius, trans.position.z);
			}
			initIdleHeight	= trans.position.y;
			// Every idle swarm becomes angry, which FindTargetChar requires before it scans.
			angryBees		= true;
		}
	}
	
	public virtual bool ValidBeeTarget(Character target) { return target != null && target.validBeeTarget; }
	
	/// <summary>
	/// Walks character-layer sectors from the swarm's own sector toward lower indices and calls
	/// Attack on each valid target within attackRadius. It stops after the first sector holding any
	/// valid target, even one out of range. It returns null on every path.
	/// </summary>
	public virtual Character FindTargetChar() {
		if(!angryBees) return null;
				
		Character character			= null;
		Character	target			= null;
		
		int sectorIndex = (int)ColSphereMgr.instance.colLayer[(int)ColSphereMgr.ColLayer.CHAR_LAYER].Pos2SectorIndex(trans.position.x);
		if(sectorIndex < 0) return null;
		
		// Number of sectors to scan; e.g. a sectorWidth of 2 gives 3.5 / 2 + 1 = 2.75, truncated
		// to 2.
		int halfHeightIndex = (int)(attackRadius / ColSphereMgr.instance.colLayer[(int)ColSphereMgr.ColLayer.CHAR_LAYER].sectorWidth + 1.0f);
		
		float attackRadiusSqr	= attackRadius * attackRadius;

		bool validTarget		= false;
		ColObject obj;
		Character ignoreTarget	= null;
		for(int i = 0; i < halfHeightIndex; ++i) {
			for(int j = (int)ColSphereMgr.instance.colLayer[(int)ColSphereMgr.ColLayer.CHAR_LAYER].sectors[sectorIndex].sphereCount - 1; j >= 0; --j) {
				obj 				=(ColObject) ColSphereMgr.instance.colLayer[(int)ColSphereMgr.ColLayer.CHAR_LAYER].sphereArray[ColSphereMgr.instance.colLayer[(int)ColSphereMgr.ColLayer.CHAR_LAYER].sectors[sectorIndex].objIndex[j]].obj;
				target				= obj.gameObject.GetComponent(typeof(Character)) as Character;
				
				if(ValidBeeTarget(target)) {
					validTarget		= true;
					
					// Assigning to a Vector2 drops z, so the range test uses only the x-y
					// distance.
					Vector2 vectorToTarget	= target.trans.position - trans.position;
					if(vectorToTarget.sqrMagnitude < attackRadiusSqr) Attack(target);
				}
			}
			
			sectorIndex--;
			if(validTarget || sectorIndex < 0) break;
		}
				
		return null;
	}
	
	public virtual void UpdateIdle() {
		FindTargetChar();
		
		// Bobs around the height captured in StartIdle, within ±0.5, with a period of 2π /
		// beeIdleSinFrequency seconds.
		float yPos = initIdleHeight + Mathf.Sin(Time.time * beeIdleSinFrequency) * beeIdleSinAmplitude;
		trans.position = new Vector3(trans.position.x, yPos, trans.position.z);
	}
	
	
	/// <summary>
	/// Leaves this swarm unchanged and sends a second swarm, item 0 from the bee manager pool, at
	/// the character.
	/// </summary>
	public virtual void Attack(Character character) {
		
		Bees newBees	= SceneDefs.instance.GetMgr((int)MgrType.BEE_MGR).ActivateItem(0) as Bees;
		if(newBees) {
			newBees.StartAttack(character);
			newBees.Spawn(true);
		}
	}
	
	/// <summary>
	/// Copies the world position and both bee children's local pose; both objects need their bee
	/// array filled first.
	/// </summary>
	public virtual void CloneTrans(Bees srcBees) {
		int i;
		
		trans.position = srcBees.trans.position;
		
		for(i = 0; i < bee.Length; ++i) {
			bee[i].localPosition 		= srcBees.bee[i].localPosition;
			bee[i].localEulerAngles		= srcBees.bee[i].localEulerAngles;
		}
	}
	
	public virtual void StartAttack(Character character) {
		
		if(beeState != BeeState.ATTACK) {
			beeState					= BeeState.ATTACK;
			// Clearing validBeeTarget makes ValidBeeTarget reject this character, so later scans
			// do not send another swarm to it.
			character.validBeeTarget	= false;
			
			targetChar					= character;
			// The first sting lands DefTime2Attack (0.66 s) after the attack starts.
			time2Attack					= DefTime2Attack;
			
			trans.position			= targetChar.GetAttackPos();
			if(TTL < 0.0f) StartTimeout();
			
			SetCharLayer();
		}
	}
	
	public virtual void SetCharLayer() {
		if(BeesMgr.instance) {
			hiveRender.sharedMaterial	= BeesMgr.instance.charLayerMat[(int)BeesMgr.ProjectileMatType.PROJECTILE];
		}
	}
	
	public virtual void UpdateAttack() {
		
		if(targetChar) {
			Vector3 pos		= targetChar.GetAttackPos();
			pos.y			+= 1.0f;
			pos.z			-= 0.1f;
			trans.position	= pos;
		}
		
		if(time2Attack <= 0.0f) return;
		
		time2Attack -= Time.deltaTime;
		if(time2Attack <= 0.0f) {
			targetChar.OnBeeAttack();
			
			// Armor below zero counts as a kill: it records BEE_KILL and schedules the fade.
			// Otherwise the timer restarts, stinging again every 0.66 s.
			if(targetChar.armor < 0.0f) {
				if(SceneDefs.instance) SceneDefs.instance.AddTransientStat(Profile.TransientStat.BEE_KILL, 1);
				OnTargetDead();
			}
			else {
				time2Attack = DefTime2Attack;
			}
		}
	}
	
	/// <summary>
	/// Invoke calls FadeOut by name after 2.5 s, so renaming FadeOut breaks this call.
	/// </summary>
	public virtual void OnTargetDead() { Invoke("FadeOut", 2.5f); }
	
	public override void FadeOut() {
		// Sets the remaining lifespan to the fade duration, starts the material fade only when
		// that manager is idle, and shrinks the swarm to zero scale over 0.33 s.
		_lifeSpanLeft				= MaterialFadeMgr.fadeOutTime;
		if(matMgr.IsIdle()) matMgr.StartFadeOut();
		iTween.ScaleTo(gameObject, new Hashtable() {{"x", 0.0f}, {"y", 0.0f}, {"z", 0.0f}, {"time", 0.33f}});
	}
	
	public virtual void StartTimeout() { TTL = defTTL; }

	public virtual void UpdateTimeout() {
		// FadeOut fires once, on the frame the counter crosses zero; e.g. defTTL 4 fades the swarm
		// about 4 s after StartTimeout.
		if(TTL <= 0.0f) return;
		
		TTL -= Time.deltaTime;
		if(TTL <= 0.0f) FadeOut();
	}
	
	public virtual void SetPosition(Vector3 pos) {
		
		float floorHeight	= SceneDefs.instance.GetFloorHeight(pos.x);
		// Any floor below 3.5 overrides the requested y with floor + 3.5.
		if(floorHeight < attackRadius) pos.y = floorHeight + attackRadius;
		
		trans.position		= pos;
	}
	
} // class

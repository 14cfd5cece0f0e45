/*
 * Rock that, on detonation, explodes, hides its mesh, and lights a wall of fire that travels along
 * the floor if it burst near the floor. Detonate starts the firewall timer and takes a firewall
 * effect from the global FX pool. Each FrameUpdate moves that emitter toward lower x along the
 * floor height and burns everything near its x. OnFirewallEnd runs on timeout or when the floor
 * steps sharply; it requests the kill and reports the kills gathered as a combo. The trail and
 * smoke particles are restored by InitPS and zeroed on ReloadSlingshot.
 */
using UnityEngine;

[System.Serializable]
public class BurningRock : Rock {
	
	[System.NonSerialized]public static float 	maxFirewallTime			= 1.25f;
	[System.NonSerialized]public static float 	maxFirewallLength		= 8.0f;
	[System.NonSerialized]public static float	maxFirewallFlameRadius	= 2.0f;
	[System.NonSerialized]public static float	maxFirewallFlameHeight	= 6.0f;
	[System.NonSerialized]public static float 	burningBaseDamage		= 10.0f;
	[System.NonSerialized]public static float	burningRockExplosionRadius= 3.0f;
	
	private ParticleSystem 	trail;
	private float			trailRate				= 3.0f;
	private ParticleSystem	smoke;
	private float 			smokeRate				= 2.0f;
	
	/// <summary>
	/// Negative means no firewall; FrameUpdate only counts down and moves flames while this is zero
	/// or more.
	/// </summary>
	private float 			fireWallTime			= -1.0f;
	private float 			fireWallStartX			= -1.0f;
	
	private SwarmItem		flameEmmiter;
	/// <summary>
	/// Kills summed over the firewall's life, passed to SetCombo when it ends and then reset.
	/// </summary>
	private int				fireKillCount;
	
	private float 			flameVelocity;
	
	public override void Start() {
		base.Start();
		InitPS();
	}
	
	public override void Clear() {
		base.Clear();
		ClearBurningRock();
	}
	
	public virtual void ClearBurningRock() {
		fireKillCount	= 0;
		fireWallTime	= -1.0f;
		if(flameEmmiter) flameEmmiter = null;
		if(render) render.gameObject.SetActive(true);
	}
	
	public override bool Detonate() {
		if(!detonated) {
			detonated			= true;

			Vector3 pos			= trans.position;
			float floorHeight	= SceneDefs.instance.GetFloorHeight(pos.x);
			// This vertical distance to the floor decides whether a firewall is lit (under 2.5).
			float deltaHeight	= Mathf.Abs(floorHeight - trans.position.y);
			
			AudioMgr.instance.PlayClip(SoundType.BURNING_ROCK_EXPLOSION);
			Explode(FX_Type.BURNING_ROCK_EXPLOSION);
			
			// The object's remaining life matches the firewall duration of 1.25 s.
			_lifeSpanLeft		= maxFirewallTime;
			
			/* Disable Rock */
			rigidbody.isKinematic		= true;
			rigidbody.detectCollisions	= false;
			
			render.gameObject.SetActive(false);
			
			SceneDefs.instance.ExplosionEvent(trans.position, burningRockExplosionRadius, true);
			
			if(deltaHeight < 2.5f) {
				fireWallTime			= maxFirewallTime;
				fireWallStartX		= trans.position.x - maxFirewallFlameRadius * 0.5f;
				// Flame speed is 8 / 1.25 = 6.4 units per second, applied toward decreasing x.
				flameVelocity		= maxFirewallLength / maxFirewallTime;
				/* Initialize Walls Of Fire */
				
				fireWallTime			= maxFirewallTime;

				flameEmmiter 			= GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.FIREWALL); 
				if(flameEmmiter) {
					flameEmmiter.transform.position = new Vector3(pos.x, floorHeight, pos.z);
					EnablePS(true);
				}
			}
		}
		// Returns false whether or not it detonated; the detonated flag makes repeat calls no-ops.
		return false;
	}
	
	public virtual void OnFirewallEnd() {
		
		fireWallTime					= -1.0f;
		
		RequestKill();
		
		if(fireKillCount > 0) {
			GlobalObj.instance.SetCombo((int)Profile.Stat.COMBO_KILLS, fireKillCount);
			fireKillCount				= 0;
		}
	}

	public override void FrameUpdate() {
		base.FrameUpdate();
		
		if(fireWallTime >= 0) {
			float deltaTime			= Time.deltaTime;
			fireWallTime				-= deltaTime;
			if(fireWallTime < 0) 	OnFirewallEnd();
			else {
				if(flameEmmiter) {
					Vector3 pos				= flameEmmiter.transform.position;
					float newPosX 				= pos.x - flameVelocity * deltaTime;
					float newFloorHeight		= SceneDefs.instance.GetFloorHeight(newPosX);
					// A floor change of more than 1 unit at the next x stops emission and ends the
					// firewall early. UpdateDamage still runs at the new x that frame.
					if(Mathf.Abs(newFloorHeight - pos.y) > 1.0f) {
						EnablePS(false);
						OnFirewallEnd();
					}
					else {
						flameEmmiter.transform.position	= new Vector3(newPosX, newFloorHeight, pos.z);
					}
					
					UpdateDamage(newPosX);
					
				}
			}
		}
	}
	
	/// <summary>
	/// Callback for ForAllColObjNearby. It burns living, burnable characters within
	/// maxFirewallFlameHeight (6) vertically of the flame point. Damage scales with frame time, 10
	/// per second, e.g. about 0.17 at 60 fps. It always returns false.
	/// </summary>
	public virtual bool BurnCharacter(ColObject colObj, object obj /* ExplosionData */) {
		
		Character target 	= colObj as Character;
		if( target &&
		   target.IsAlive() &&
		   target.CanBeBurned()) {
			float deltaHeight;
			ExplosionData explosionData = (obj as ExplosionData);
			if(explosionData != null) deltaHeight	= Mathf.Abs(explosionData.pos.y - target.trans.position.y);
			else									deltaHeight	= 0.0f;
			if(deltaHeight < maxFirewallFlameHeight) {
				float damage	= burningBaseDamage * Time.deltaTime;
				target.OnBurn(damage);
				// A target alive before this burn and dead after it counts as one kill for this
				// frame.
				if(!target.IsAlive())					explosionData.killCount++;
			}
		} // if : target
		
		return false;
	} // bool func
	
	public virtual void UpdateDamage(float meanX) {
		// A new record each frame, so killCount covers only this frame before it is added to the
		// profile and the firewall total.
		ExplosionData explosionData = new ExplosionData();
		explosionData.pos			= new Vector3(meanX, SceneDefs.instance.GetFloorHeight(meanX), trans.position.z);
		explosionData.radius		= maxFirewallFlameRadius;
		explosionData.sqrRadius		= maxFirewallFlameRadius * maxFirewallFlameRadius;
		explosionData.killCount		= 0;
		// Vehicles, characters and projectile-layer objects all get the same flame point and
		// radius of 2.
		VikingSpawnPoint.instance.ForAllVehicles(Vehicle.OnFlame, explosionData);
		
		Util.ForAllColObjNearby(meanX, maxFirewallFlameRadius, ColSphereMgr.ColLayer.CHAR_LAYER,		BurnCharacter, explosionData);
		Util.ForAllColObjNearby(meanX, maxFirewallFlameRadius, ColSphereMgr.ColLayer.PROJECTILE_LAYER,	BurnCharacter, explosionData);
		
		SaveData.instance.CurrentProfile().AddKillCount((int)Profile.WeaponKillIndex.KILLER_EXPLOSION, explosionData.killCount);
		fireKillCount += explosionData.killCount;
	} // func
	
	public virtual void EnablePS(bool b) {
		if(flameEmmiter == null) return;
		
		Component[] ps = null;
		ps = flameEmmiter.gameObject.GetComponentsInChildren(typeof(ParticleSystem));
		
		// Toggles emission on every ParticleSystem under the emitter; particles already emitted
		// are not removed.
		for(int i = 0; i < ps.Length; ++i) {
			ParticleSystem fpLine = ps[i] as ParticleSystem;
			if(fpLine) fpLine.enableEmission = b;
		}
	} // func
	
	
	public override void ReloadSlingshot(float timeOffset) {
		base.ReloadSlingshot(timeOffset);
		StopPS();
	}

	public virtual void InitPS() {
		// Reads the rates once from the "Rock/Particle System" and "Rock/Smoke" children, so they
		// can be restored after StopPS sets them to zero.
		if(trail == null) {
			Transform rockTrans = transform.Find("Rock");
			if(rockTrans) {
				Transform temp = rockTrans.Find("Particle System");
				if(temp) {
					trail		= temp.gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
					trailRate	= trail.emissionRate;
				}
				temp = rockTrans.Find("Smoke");
				if(temp) {
					smoke		= temp.gameObject.GetComponent(typeof(ParticleSystem)) as ParticleSystem;
					smokeRate	= smoke.emissionRate;
				}
			}
		}
		if(trail) trail.emissionRate = trailRate;
		if(smoke) smoke.emissionRate = smokeRate;
	}

	public virtual void StopPS() {
		if(trail) trail.emissionRate = 0;
		if(smoke) smoke.emissionRate = 0;
	}
	
	public override void Recycle() {
		base.Recycle();
		InitPS();
	}
} // class

/*
 * Rock that carries a bee swarm and releases it when it bursts. A hive placed in the scene
 * registers itself with the rock manager at Start. A loaded hive holds a swarm in place, and a
 * hive that strikes something gets angry bees with a timeout. Bursting by arrow, character
 * contact, Explode or an airborne hit detaches the swarm as a timed idle swarm and plays the hive
 * explosion.
 */
using UnityEngine;

[System.Serializable]
public class Hive : Rock {
	
	public Bees			bees;
	public AirborneAttackTarget		attackTarget;
	
	public override void Start() {
		base.Start();
		
		// Only for hives not yet pooled; the transform is saved and restored around
		// AddExternalItem so the scene placement is kept.
		if(_swarmItemManager == null) {
			Vector3 pos			= transform.position;
			Quaternion rot		= transform.rotation;
			Vector3 scale		= transform.localScale;
			Transform parent	= transform.parent;
			
			_swarmItemManager		= SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR);
			_swarmItemManager.AddExternalItem((GameObject) gameObject, (int)Rock.RockType.HIVE_ROCK);
			transform.position		= pos;
			transform.rotation		= rot;
			transform.localScale	= scale;
			transform.parent		= parent;
			
			StartIdle();
		}
	}
	
	public override void Clear() {
		base.Clear();
		ClearHive();
	}
	
	public virtual void ClearHive() {
		if(bees) {
			bees.RequestKill();
			bees = null;
		}
	}
	
	public virtual void SetBees(Bees _bees) {
		bees = _bees;
		// Clears the swarm's back reference only when it points to this hive.
		if(bees && bees.hive == this) bees.hive = null;
	}
	
	public virtual void CreateBees(bool angry) {
		if(bees == null) {
			bees		= SceneDefs.instance.GetMgr((int)MgrType.BEE_MGR).ActivateItem(0) as Bees;
			if(bees) {
				bees.Spawn(angry);
				bees.SetPosition(trans.position);
			}
		}
	} // func
	
	public override void OnCollisionEnter(Collision collision) {
		base.OnCollisionEnter(collision);
		// Each collision halves the velocity while the hive is simulated.
		if(!rigidbody.isKinematic) rigidbody.velocity = rigidbody.velocity * 0.5f;
		if(bees == null) {
			CreateBees(true);
			if(bees) {
				bees.StartInHive(this);
				bees.StartTimeout();
			}
		}
	} // func
	
	/// <summary>
	/// Creates a swarm if none exists, switches it to idle with a timeout, and drops ownership of
	/// it. StartIdle makes it angry whatever flag was passed.
	/// </summary>
	public virtual Bees CreateAndDetachBees(bool angryBees) {
		
		CreateBees(angryBees);
		if(bees) {
			Bees resultBees	= bees;
			resultBees.StartIdle();
			resultBees.StartTimeout();
			bees			= null;
			return			resultBees;
		}
		return null;
	} // func
	
	public override void OnObjTriggerEnter(GameObject other) {
		Character 	character	= other.GetComponent(typeof(Character)) as Character;
		
		if(character) {
			// The detached swarm's Attack sends a second pooled swarm at the touching character,
			// then the hive bursts.
			Bees newBees		= CreateAndDetachBees(true);
			if(newBees) {
				newBees.StartTimeout();
				newBees.Attack(character);
			}
			OnExplode();
		}
		else base.OnObjTriggerEnter(other);
	} // func
	
	public override bool OnArrowHit(Arrow arrow, SphereRayHit sphereHit) {
		AudioMgr.instance.PlayArrowImpactThud(trans.position.x);
		Explode();
		if(arrow) arrow.RequestKill();
		return false;
	}
	
	public override bool Explode() {
		if(RockCanExplode()) {
			CreateAndDetachBees(true);
			return OnExplode();
		}
		else return false;
	}
	
	public virtual bool OnExplode() {
		AudioMgr.instance.PlayClip(SoundType.HIVE_EXPLOSION);
		return base.Explode(FX_Type.HIVE_EXPLODE);
	}
	
	public override void Launch(Vector3 vel) { 
		base.Launch(vel);
	}
	
	public override void StartLoaded() {
		base.StartLoaded();
		CreateBees(false);
		if(bees) bees.StartInHive(this);
	}
	
	public override void OnAirborneAttackHit() {
		// Passes the bee lifetime (defTTL, 4 s) to the fortress and releases a swarm before
		// bursting.
		Fortress.instance.OnHiveHit(attackTarget, Bees.defTTL);
		CreateAndDetachBees(false);
		OnExplode();
	}
	
	public override void OnAirborneAttackMiss() {
		OnExplode();
	}
} // class

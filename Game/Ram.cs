/*
 * Drives a battering ram carried by a crew of vikings toward the fortress. Initialize scans the
 * Warrior_0N children to size the carrier slots and record their local positions. Each frame,
 * FrameUpdate caps the ram's speed at its slowest carrier, then FrameLateUpdate moves the ram,
 * tilts and lifts it to follow the ground and the carriers' arms, places the carriers, and checks
 * for rock hits and a fortress hit. The drop paths turn on rigidbody physics, spawn any reward and
 * schedule a fade-out, and ClearRam puts the ram back in its carried state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Ram : MatMgrObject {
	
	/// <summary>
	/// Sets how many names Initialize tries, Warrior_01 through Warrior_04; the real slot count can
	/// be lower.
	/// </summary>
	[NonSerialized]
	public static int maxRamVikings=4;
	
	[NonSerialized]
	public static float maxRamSpeed=10.0f;
	
	[HideInInspector]
	public PickObjMgr.PickObjectPropType pickObj=PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
	
	/// <summary>
	/// When RemoveViking is called with drop set, the ram falls once the crew shrinks to this count
	/// or below; with 0 it falls only when the last carrier leaves.
	/// </summary>
	public int vikingDropCount=0;
		
	[NonSerialized]
	public static Vector2 anchorOffset=new Vector2(1.0f,-0.18f);	

	[HideInInspector]
	public Transform trans;
	
	public VikingSpawnPoint spawnPoint;
	/// <summary>
	/// Sized to the number of warrior children found; only the first vikingCount entries are live
	/// carriers.
	/// </summary>
	Viking[] vikings;
	Vector3[] initPos;
	float[] sampleHeight;
	public int vikingCount;
	GameObject ram;
	[HideInInspector]
	public Transform ramTrans;
	Vector3 ramAttackOffset=new Vector3(0.0f,0.0f,0.0f);
	float ramLength,ramWidth;
	CapsuleCollider col;
	float ramTarget;
	Renderer render;
	
	public float movingSpeed=0;
	public int slot=-1;
	/// <summary>
	/// Cleared only by OnDrop and set again by ClearRam; while false, the ram neither moves nor
	/// checks for collisions.
	/// </summary>
	bool held=true;
	public float threatLevel=0.0f;
	Vector3 currentVelocity = Vector3.zero;
	float NormalSmooth=2.0f;

	public override void Start() {
	}
	
	public virtual void Initialize(Vector3 ramPos) {
		InitMatMgr();
		trans=transform;
		trans.position=ramPos;
		trans.rotation=Quaternion.identity;
		
		if(!render)
			render=(Renderer)GetComponentInChildren(typeof(Renderer));
		
		// Setup runs only while initPos is empty, so later calls on a configured ram just reset
		// its pose.
		if(initPos==null || initPos.Length<=0) { 
			Transform vikingTrans=null;
			ramTrans=transform.Find("Ram");
			ram=ramTrans.gameObject;
			ramTarget=Fortress.instance.GetPos().x;
			col=(CapsuleCollider)gameObject.GetComponent(typeof(CapsuleCollider));
			if(col) {
				ramWidth=col.radius;
				// Half the capsule height plus 0.2, used as the distance from centre to head; a
				// height of 4 gives 2.2.
				ramLength=col.height*0.5f+0.2f;
				ramAttackOffset=trans.right*ramLength*0.5f;
			}
			
			int i;
			int vk=0;
			// Counting stops at the first missing name, so children Warrior_01, 02 and 04 give two
			// slots.
			for(i=0;i<maxRamVikings;i++) {
				vikingTrans=trans.FindChild("Warrior_0"+(i+1));
				if(!vikingTrans) {
					break;
				}
				vk++;
			}
					
			if(vk>0) {
				vikings=new Viking[vk];
				initPos=new Vector3[vk];
				sampleHeight=new float[vk];
				for(i=0;i<vk;i++) {
					vikingTrans=trans.FindChild("Warrior_0"+(i+1));
					if(vikingTrans) {
						initPos[i]=vikingTrans.localPosition;
						Util.DestroyOffspring(vikingTrans.gameObject);
					}
				}	
			}
			if(rigidbody) 
				rigidbody.isKinematic=true;	
		}
	}
	
	public virtual void CheckRamAttack() {
		if(held) {
			if(Fortress.instance.DoorsClosed()) {
				// The head sits ramLength along the ram's right; at x=10, facing +x, with length
				// 2.2 it is 12.2, compared with the fortress x captured in Initialize.
				float ramHead=trans.position.x+trans.right.x*ramLength;
				if(ramHead>=ramTarget) {
					OnRamFortress();
				}
			}
		}		
	}
	
	public virtual void CheckRamRockCol() {
		if(held) {
			int i;
			// Layer 0 sectors serve as a cheap presence test: a sector touched this frame or last
			// counts as holding a rock. Only the ram's sector and the next one are checked, or
			// fewer near the array end.
			ColSphereMgr.ColSphereLayer layer=ColSphereMgr.instance.colLayer[0];
			int sIdx=(int)layer.Pos2SectorIndex(trans.position.x);
			bool hasRock=false;
			if(sIdx>=0) {
				int colSphereCount=Mathf.Min(2,layer.sectors.Length-sIdx);
				for(i=0;i<colSphereCount;i++) {
					int lastFrame=layer.sectors[sIdx].lastFrame;
					if(Time.frameCount-lastFrame<=1) {
						hasRock=true;
						break;
					}
					sIdx++;
				}
			}
			if(hasRock) {
				Vector3 ramPoint=new Vector3(trans.position.x,trans.position.y,0.0f);
				SphereRayHit sph=new SphereRayHit();
				if(ColSphereMgr.instance.colLayer[1].Raycast(ramPoint,trans.right,sph,ramLength,0.0f)) {
					Rock rock=(Rock)sph.obj.gameObject.GetComponentInChildren(typeof(Rock));
				    if(rock && rock.MovingRock()) {
						Vector3 vI=rock.rigidbody.velocity;
						bool moving=vI.magnitude>ConstData.instance.slowRockSpeed;
						// A fast rock that isn't weak kills the crew and bounces back; a slow or
						// weak rock just explodes.
						if(moving && !rock.weak) {
							OnImpactKill(vI*0.3f);
							rock.Reflect();
						} else
							rock.Explode(false);
					}
				}
			}		
		}			
	}
	
	public override void Clear() {
		base.Clear();
		ClearRam();
	}
	
	public virtual void ClearRam() {
		// Returns the ram to its carried, kinematic state and withdraws any threat it added to the
		// scene.
		held=true;
		movingSpeed=0.0f;
		vikingCount=0;
		if(rigidbody)
			rigidbody.isKinematic=true;		
		if(threatLevel>0 && SceneDefs.instance) {
			SceneDefs.instance.RemoveThreat(threatLevel);
			threatLevel=0.0f;
		}	
	}
	
	public override void FrameUpdate() {
		matMgr.Update();
		// Speed becomes the smallest of maxRamSpeed and every carrier's speed, then is written
		// back so they all march together; carriers at 6 and 8 lock to 6.
		if(held && vikingCount!=0) {
			movingSpeed=maxRamSpeed;
			int i;
			for(i=0;i<vikingCount;i++) 
				if(vikings[i].movingSpeed<movingSpeed)
					movingSpeed=vikings[i].movingSpeed;
			for(i=0;i<vikingCount;i++) 
				vikings[i].lockedMovingSpeed=movingSpeed;
		} else {
			movingSpeed=0.0f;
		}
		base.FrameUpdate();
	}
	public override void FrameLateUpdate( ) { UpdateTransform();}
	
	public virtual void UpdateUpFromGroundNormal(Vector3 groundNormal) {
		// Moves the up vector 20% toward the ground normal per call, which smooths the tilt; only
		// x and y are used, so the ram turns about z.
		Vector2 up=new Vector2(
			Mathf.Lerp( trans.up.x, groundNormal.x, 0.2f ),
			Mathf.Lerp( trans.up.y, groundNormal.y, 0.2f ) ); 
		trans.rotation=Quaternion.FromToRotation(Vector3.up, up);
	}
	
	public virtual void UpdateTransform() {
		if(held && vikingCount!=0) {
			Vector3 ramPoint=trans.position;
			float ofs=ramPoint.x+movingSpeed*Time.smoothDeltaTime;
			trans.position=new Vector3(ofs,trans.position.y,trans.position.z);
			//create ramp effect by checking the bottom of ram
			//assuming single segment of ground
			float floorBarrierBlockWidth=ramLength/(vikings.Length+1);
			float progressAlongRamp=ramPoint.x-ramLength;
			int baseHeightIdx;
			Vector2 accumGroundNormal=new Vector2(0.0f,0.0f);
			for(int i=0;i<vikings.Length+1;i++) {
				baseHeightIdx=SceneDefs.instance.GetFloorIndex(progressAlongRamp);
				// A sample off the floor range ends the update early: the ram has already moved in
				// x, but tilt, height, carrier placement and both hit checks are skipped.
				if(baseHeightIdx<0 || baseHeightIdx>=SceneDefs.instance.groundHeightSampleCount-1) {
					return;
				}
				GroundHit gh=SceneDefs.instance.GetFloorHit(progressAlongRamp,baseHeightIdx);
				accumGroundNormal+=(Vector2)gh.normal;
				progressAlongRamp+=floorBarrierBlockWidth;
			}
			accumGroundNormal/=vikings.Length;
			accumGroundNormal=accumGroundNormal.normalized;
			UpdateUpFromGroundNormal(accumGroundNormal.normalized);
			float yBase=SceneDefs.instance.GetFloorHeight(ramPoint.x);
			trans.position=new Vector3(trans.position.x,yBase,trans.position.z);
			// Raises the ram by the carriers' average local right-forearm height, so it rests at
			// arm level above the floor.
			float fornearmHeight=0.0f;
			for(int i=0;i<vikingCount;i++) {
				fornearmHeight+=vikings[i].transform.InverseTransformPoint(vikings[i].foreArm_R.position).y;
			}
			fornearmHeight/=vikingCount;
			trans.position=new Vector3(trans.position.x,trans.position.y+fornearmHeight,trans.position.z);
			Vector3 vikingPos;
			for(int i=0;i<vikingCount;i++) {				
				vikingPos=trans.TransformPoint(initPos[i]);
				// Each carrier takes its x from its slot on the tilted ram and its y from the
				// floor under it; z is left alone.
				vikings[i].trans.position=new Vector3(vikingPos.x,vikings[i].trans.position.y,vikings[i].trans.position.z);
				float yBaseViking=SceneDefs.instance.GetFloorHeight(vikingPos.x);				
				vikings[i].trans.position=new Vector3(vikings[i].trans.position.x,yBaseViking,vikings[i].trans.position.z);
			}
			CheckRamRockCol();
			CheckRamAttack();
			
		}
	}
	
	public virtual void AddViking(Viking viking) {
		// Capacity is checked against vikings.Length. A ram with fewer Warrior_0N children
		// than the maximum has a shorter array, or none at all.
		if(vikings==null || vikingCount>=vikings.Length) 
			return;
		// The new carrier takes the next free slot and is given that slot's world position.
		vikings[vikingCount]=viking;
		viking.SetRam(this,vikingCount,trans.TransformPoint(initPos[vikingCount]));
		vikingCount++;
	}
	
	public virtual void RemoveViking(Viking viking,bool drop) {
		if(viking.ram==this && viking.ramIndex>=0) {
 			if(vikingCount>0) {
				// The last carrier moves into the freed index, so slot order isn't kept; ramIndex
				// must be correct for this to work.
				Viking v=vikings[vikingCount-1];
				vikings[viking.ramIndex]=v;
				v.ramIndex=viking.ramIndex;
				-- vikingCount;
				if(drop && vikingCount<=vikingDropCount) {
					OnDrop();
					if(pickObj!=PickObjMgr.PickObjectPropType.PICK_OBJ_NONE) {
						DropReward();
					}
				}
			}
			viking.ramIndex=-1;
			viking.ram=null;
		}
	}

	public virtual void SetSlot(int newSlot) {
		if(newSlot!=slot) {
			slot=newSlot;
			int i=0;
			// The ram takes the base sorting slot and carriers take slot+2, +4 and so on, filled
			// in reverse index order when there are several.
			if(vikingCount<=1) {
				//normal layering
				SceneDefs.SetupLayerTrans(trans,newSlot,2);
				newSlot+=2;
				if(vikingCount>0)
					vikings[i].SetSlot(newSlot);
				newSlot+=2;
			} else {
				//use determined layering where viking are rendered correctly in the ram.
				SceneDefs.SetupLayerTrans(trans,newSlot,2);
				newSlot+=2;
				for(i=vikingCount-1;i>=0;--i) {
					vikings[i].SetSlot(newSlot);
					newSlot+=2;
				}
			}
		}
	}
	
	public virtual void OnImpactKill() {
		OnImpactKill(-(Vector2)trans.right);
	}
	
	public virtual void OnImpactKill(Vector2 impactDir) {
		AudioMgr.instance.PlayClip(SoundType.ROCK_VS_RAM,trans.position.x);
		// Carriers are told they left the ram, their deaths are staggered by a coroutine, and the
		// ram then drops with a 3x impulse without notifying them again.
		for(int i=vikingCount-1;i>=0;--i) 
			vikings[i].OnDropRam();
		KillVikings(impactDir);
		OnDrop(impactDir*3.0f,new Vector3(0.0f,0.0f,UnityEngine.Random.Range(-1.0f,1.0f)),false);
	}
	
	public virtual void KillVikings (Vector2 impactDir) {
		StartCoroutine(DoKillVikings(impactDir));
	}

	IEnumerator DoKillVikings(Vector2 impactDir) {
			for(int i=vikingCount-1;i>=0;--i) if(vikings[i].IsAlive()) {
				vikings[i].StartDead(new Vector2(impactDir.x*UnityEngine.Random.Range(0.8f,1.2f),impactDir.y+UnityEngine.Random.Range(-1.5f,2.5f)),null,Character.DamageType.STANDARD);
				// Waits about one frame at 30 fps between deaths.
				yield return new WaitForSeconds(0.033f);
			}
	}
	
	public virtual void OnDrop() {
		OnDrop(new Vector3(UnityEngine.Random.Range(-1.5f,1.5f),UnityEngine.Random.Range(3.5f,5.5f),0.0f),new Vector3(0.0f,0.0f,UnityEngine.Random.Range(-1.0f,1.0f)));
	}
	
	public virtual void OnDrop(Vector3 vel, Vector3 angularVel) {
		OnDrop(vel, angularVel, true);
	}

	public virtual void OnDrop(Vector3 vel, Vector3 angularVel,bool vikingsDrop) {
		// DropReward resets pickObj, so dropping again or calling DropReward later spawns nothing
		// more.
		DropReward();
		held=false;
		if(rigidbody!=null) {
			rigidbody.isKinematic=false;
			rigidbody.velocity=vel;
			rigidbody.angularVelocity=angularVel;	
		}
		if(vikingsDrop) {
			int i;
			for(i=0;i<vikingCount;i++) 
			  if(vikings[i].ram==this)
					vikings[i].OnDropRam();
		}
		_lifeSpanLeft=3.0f;
		// FadeKill is timed to start fadeOutTime before the 3-second lifespan ends, so the fade
		// finishes just as it expires.
		Invoke("FadeKill",_lifeSpanLeft-MaterialFadeMgr.fadeOutTime);
	}
	
	public virtual void  FadeKill() {
			FadeOut();
	}		
	
	public virtual void OnRamFortress() {
		Fortress.instance.OnMeleeHit(ConstData.instance.ramDamage, DoorOpenType.DESTROY_RAM);
		// If this hit opened the doors, the ram and crew carry on; if the doors are still closed,
		// the crew dies.
		if(Fortress.instance.DoorsClosed())
			OnImpactKill();
	}
	
	public virtual Viking GetViking(int i) {
		return vikings[i];	
	}
	
	public virtual int GetVikingCapacity() {
		return vikings.Length;
	}
	
	public virtual void UpdateShield(Viking viking) {
		int rIdx=viking.ramIndex;
		if(rIdx<0)
			return;
		// Only carriers more than 0.015 behind the ram in z are changed; their shield is centred
		// in x, pushed 0.16 in local z and lifted onto the ram's axis line.
		if((trans.position.z-viking.trans.position.z)>=-0.015f) 
			return;
		viking.shield.transform.localPosition=new Vector3(0.0f,viking.shield.transform.localPosition.y,viking.shield.transform.localPosition.z);
		viking.shield.transform.localPosition=new Vector3(viking.shield.transform.localPosition.x,viking.shield.transform.localPosition.y,
			viking.shield.transform.localPosition.z+0.16f);
		Vector2 sP=(Vector2)viking.shield.transform.position;
		Vector2 delP=sP-(Vector2)trans.position;
		float dotP=Vector2.Dot(delP,trans.right);
		Vector2 newP=trans.position+trans.right*dotP;
		viking.shield.transform.position=new Vector3(viking.shield.transform.position.x,
					newP.y,viking.shield.transform.position.z);
	}
		
	public virtual void DropReward() {
		if(pickObj!=PickObjMgr.PickObjectPropType.PICK_OBJ_NONE) {
			// The enum value minus one is used as the item index; pickObj is then cleared so the
			// reward can't spawn twice.
			PickObject po=PickObjMgr.GetMgr().ActivateItem((int)pickObj-1) as PickObject;
			if(po)
				po.Initialize(transform.position);
			pickObj=PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
		}
	}

	
	public virtual int GetPoints(){
		// Uses the same minus-one offset as DropReward and gives 0 when there is no reward.
		return pickObj!=PickObjMgr.PickObjectPropType.PICK_OBJ_NONE?(int)PickObjMgr.GetPoints((PickObjMgr.PickObjectPropType)((int)pickObj-1)):0;
	}

}

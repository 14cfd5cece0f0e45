/*
 * Drives three Viking behaviors: taunting, reloading a vehicle's catapults with rocks, and the
 * steps of building or climbing a siege tower. Taunt and reload work by state. A Start method sets
 * the state, an Update method counts a timer down with Time.deltaTime, and when the timer runs out
 * the code acts again or calls Decide. The tower methods are coroutines that first walk the Viking
 * to a set distance from siegeMgr, then play a pose, scale the Viking with iTween and report to
 * siegeMgr, checking the state after each wait. Reload shares nextVehicleCatapultIndex,
 * carriedRock and time2Reload across start, update and the animation callback.
 */
using System;
using System.Collections;
using UnityEngine;
using Object=UnityEngine.Object;

public partial class Viking : Character {
	
    /// <summary>
    /// Stores the count and the sound flag before calling OnTaunt, so OnTaunt sees them. Only if
    /// OnTaunt returns true does the Viking enter TAUNT, zero every speed and optionally start the
    /// DoBrake coroutine. Returns whether the taunt began.
    /// </summary>
    public virtual bool StartTaunt(bool brake, int _tauntCount, bool _playTauntSound) {
		tauntCount = _tauntCount;
		playTauntSound = _playTauntSound;
		if(OnTaunt()) {
			SetState(VikingState.TAUNT);
			
			meanVelocity = Vector3.zero;
			lockedMovingSpeed = 0;
			currentSpeed = 0;
			
			if(brake) StartCoroutine(DoBrake(VikingState.TAUNT));
			return true;
		}
		return false;
	}

    /// <summary>
    /// Example with tauntCount 2: the first expiry lowers it to 1 and taunts again, and the second
    /// lowers it to 0 and calls Decide. A count of 0 or less is never lowered, so taunts repeat
    /// until something else changes the state.
    /// </summary>
    public virtual void UpdateTaunt() {
        UpdateCharHeight();
		tauntWaitTime -= Time.deltaTime;
		if(tauntWaitTime <= 0) {
			if(tauntCount > 0) {
    			tauntCount--;
    			if(tauntCount <= 0) {
			        Decide();
			        return;
			    }
			}
			OnTaunt();
		}		
	}

	/// <summary>
	/// Returns a 0 multiplier while the Viking flies or glides from a catapult, otherwise 1.
	/// </summary>
	public override float PanAttackHeuristicMult() {
		if(state == VikingState.CATAPULT_FLY || state == VikingState.CATAPULT_GLIDE) return 0;
		return 1.0f;
	}

	/// <summary>
	/// Does nothing if already reloading. Without a vehicle that has at least one catapult it calls
	/// Decide instead. It sets the state directly rather than through SetState, and reloading
	/// starts again at catapult 0.
	/// </summary>
	public virtual void StartReloadVehicle() {
        if(state != VikingState.ROCK_RELOAD) {
        	if(vehicle && vehicle.GetCatapultCount() > 0) {
            	state = VikingState.ROCK_RELOAD;
        	    ComputeTime2Reload();
        	    CrossFade("Attack_01_Idle", 0.1f);
        	    nextVehicleCatapultIndex = 0;
        	} else {
        		Decide();
        	}
		}
	}
	
	/// <summary>
	/// Splits the vehicle cooldown across its catapults, so a 6 s cooldown with 3 catapults gives
	/// one reload every 2 s.
	/// </summary>
	public virtual void ComputeTime2Reload() {time2Reload = Vehicle.catapultCoolDownTime / vehicle.GetCatapultCount();}

	/// <summary>
	/// Gives the Viking an airborne rock, queues the reload animation and sets OnRockReload as the
	/// main event with a timing of 11/30. The returned clip length is ignored by
	/// UpdateReloadVehicle.
	/// </summary>
	public virtual float DoReloadVehicle() {
		SetCarriedRock(Rock.RockType.AIRBORNE_ROCK);
		CrossFadeQueued("RockReload", 0.1f);
		
        SetMainEvent(OnRockReload, 11.0f / 30.0f);
    
    	return currentAnimState.state.clip.length;
    }
    
    /// <summary>
    /// Cycles the index and wraps to 0. With 3 catapults it goes 0, 1, 2, 0.
    /// </summary>
    public virtual void NextVehicleCatapultIndex() {
    	if(vehicle) {
	    	nextVehicleCatapultIndex++;
	    	if(nextVehicleCatapultIndex >= vehicle.GetCatapultCount()) {
	    		nextVehicleCatapultIndex = 0;
	    	}
	    }
    }

    /// <summary>
    /// Hands the carried rock to the current catapult, moves to the next one and clears carriedRock
    /// so a second call does nothing. It then restarts the timer. If the vehicle is gone, it drops
    /// the rock and decides anew.
    /// </summary>
    public virtual void OnRockReload() {
    	if(vehicle) {
	    	if(carriedRock) {
		    	carriedRock.ReloadVehicle(0, vehicle, nextVehicleCatapultIndex);
		    	NextVehicleCatapultIndex();
		        carriedRock = null;
		        ComputeTime2Reload();
		    }
		    
		} else {
 			DropRock();
			Decide();
		}
    }
    
    /// <summary>
    /// The timer runs only while the current catapult can take a rock and the timer is still
    /// positive. Once DoReloadVehicle fires, time2Reload stays at or below zero until OnRockReload
    /// recomputes it, so each cycle starts one reload.
    /// </summary>
    public virtual void UpdateReloadVehicle() {
         if(!vehicle) {
         	Decide();
         	return;
         }
 
         if(vehicle.CanReloadCatapult(nextVehicleCatapultIndex) && time2Reload > 0) {
            time2Reload -= Time.deltaTime;
            if(time2Reload <= 0) {
             	DoReloadVehicle();
             }
         }
     }

#region Tower
	/// <summary>
	/// Example: dist 2, siegeMgr at x=10, Viking at 7.5 gives distReal 2.5 and deltaDist -0.5. That
	/// is past 0.25, so the Viking walks linearly to x=8 at floor height over the StepBack clip
	/// length. It then idles in TOWER_WAIT until other code changes the state.
	/// </summary>
	public IEnumerator Step0() {
		state = VikingState.TOWER_WAIT;
		
		float dist = siegeMgr.MeleeAttackDistance(meleeAttackType);
		
		float distReal = siegeMgr.transform.position.x - trans.position.x;
		float deltaDist = dist - distReal;
		
		if(Mathf.Abs(deltaDist) > 0.25f) {
			CrossFade("StepBack_Attack_01", 0.1f);
			Vector2 pos = siegeMgr.transform.position;
			pos.x -= dist;
			pos.y = SceneDefs.instance.GetFloorHeight(pos.x);
			float durationToMove = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "easeType", "linear", "time", durationToMove));
			yield return new WaitForSeconds(durationToMove + 0.05f);
		} 
		
		while(state == VikingState.TOWER_WAIT) {
			UpdateCharHeight();
			CrossFade("Attack_01_Idle", 0.1f);
			yield return  new WaitForSeconds(0.1f);
		}
		
		if(state != VikingState.TOWER_WAIT) iTween.Stop (gameObject);
	}

	/// <summary>
	/// Prepares a climber the same way as Step0. The loop keeps replaying the climb animation, off
	/// the ground, until Step1Climb or other code leaves CLIMB_TOWER.
	/// </summary>
	public IEnumerator Step0Climb() {
		state = VikingState.CLIMB_TOWER;
	
		// eulerAngles.z lies in 0 to 360, so a small negative tilt such as -2 reads as 358 and is
		// also leveled.
		if(Mathf.Abs(trans.eulerAngles.z) > 3.5f) {
			iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easeType", "linear", "time", 0.1f));
			yield return  new WaitForSeconds(0.11f);
		}
		
		bClimbing = false;
		bTowerClimbed = false;
		bClimbTerminalVelocity = false;
		
		float dist = siegeMgr.MeleeAttackDistance(meleeAttackType);
		
		float distReal = siegeMgr.transform.position.x - trans.position.x;
		float deltaDist = dist - distReal;
		
		if(Mathf.Abs(deltaDist) > 0.25f) {
			CrossFade("StepBack_Attack_01", 0.1f);
			Vector2 pos = siegeMgr.transform.position;
			pos.x -= dist;
			pos.y = SceneDefs.instance.GetFloorHeight(pos.x);
			float durationToMove = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "easeType", "linear", "time", durationToMove));
			yield return new WaitForSeconds(durationToMove + 0.05f);
		} 
		
		while(state == VikingState.CLIMB_TOWER) {
			StartClimbAnim();
			onGround = false;
			yield return  new WaitForSeconds(0.1f);
		}
		
		if(state != VikingState.CLIMB_TOWER) iTween.Stop (gameObject);
	}
	
	/// <summary>
	/// While climbing, the loop jumps once the tower has passed TOWER_START and climbIndex is at
	/// least 0, and polls every second before that. A negative climbIndex reports the Viking ready
	/// to siegeMgr and ends the loop. Without siegeMgr it only yields one frame.
	/// </summary>
	public IEnumerator Step1Climb() {
		if(siegeMgr) {
			while(state == VikingState.CLIMB_TOWER) {
				if(siegeMgr.towerStep > TowerStep.TOWER_START && climbIndex >= 0) {
					AudioMgr.instance.PlayClip(SoundType.VIKING_JUMP, trans.position.x);
					
					Shield_Tower_Jump_Viking_4(0.15f);
					bClimbing = true;
					bClimbCheckHeight = false;
					bTowerClimbed = false;
					bClimbTerminalVelocity = false;
					float durationToNextState = anim.animation["Shield_Tower_Jump_Viking_4"].length;
					// The scale ends 0.05 s before the clip but takes at least 0.1 s. A 0.5 s clip
					// scales over 0.45 s, and a 0.1 s clip over 0.1 s.
					iTween.ScaleTo(gameObject, iTween.Hash("x", SiegeMgr.towerVikingScale, "y", SiegeMgr.towerVikingScale, "time", Mathf.Max(0.1f, durationToNextState - 0.05f)));
					yield return new WaitForSeconds(durationToNextState);
				} else if(climbIndex >= 0) {
					yield return new WaitForSeconds(1);
				} else {
					siegeMgr.OnVikingReady(this);
					break;
				}
			}
		} else {
			yield return null;
		}
		
		if(state != VikingState.CLIMB_TOWER) iTween.Stop (gameObject);
	}
	
	/// <summary>
	/// The base Viking uses distance index 1 and a tighter 0.1 tolerance. After the init pose it
	/// starts towerViking[1] on its step and signals BuildTowerStep0Ready once the pose clip ends,
	/// unless the state has changed.
	/// </summary>
	public IEnumerator Step1() {
		state = VikingState.BUILD_TOWER;
		
		if(Mathf.Abs(trans.eulerAngles.z) > 3.5f) {
			iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easeType", "linear", "time", 0.1f));
			yield return  new WaitForSeconds(0.11f);
		}
		
		float dist = siegeMgr.MeleeAttackDistance(1);
		
		float distReal = siegeMgr.transform.position.x - trans.position.x;
		float deltaDist = dist - distReal;
		Vector2 pos = trans.position;
		
		if(Mathf.Abs(deltaDist) > 0.1f) {
			CrossFade("StepBack_Attack_01", 0.1f);
			pos = siegeMgr.transform.position;
			pos.x -= dist;
			pos.y = SceneDefs.instance.GetFloorHeight(pos.x);
			float durationToMove = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "easeType", "linear", "time", durationToMove));
			yield return new WaitForSeconds(durationToMove + 0.1f);
		} 
	
		if(state != VikingState.BUILD_TOWER) {
			iTween.Stop (gameObject);
			yield break;
		} else {
			// pos is the walk target, or the position read before the check when no walk was
			// needed.
			trans.position = new Vector3(pos.x, pos.y, trans.position.z);
			Shield_Tower_Init(0.15f);
		}
		
		siegeMgr.towerViking[1].StartBuildTowerStep1();
		
		float durationToNextState = anim.animation["Shield_Tower_Init"].length;
		iTween.ScaleTo(gameObject, iTween.Hash("x", SiegeMgr.towerVikingScale, "y", SiegeMgr.towerVikingScale, "time", Mathf.Max(0.1f, durationToNextState - 0.05f)));
		yield return new WaitForSeconds(durationToNextState);
		
		if(state != VikingState.BUILD_TOWER) {
			yield break;
		} else {
			siegeMgr.BuildTowerStep0Ready();
			yield return null;
		}
	}
	
	/// <summary>
	/// The second tier uses distance index 0, jumps with pose 2 and signals BuildTowerStep1Ready if
	/// still in BUILD_TOWER.
	/// </summary>
	public IEnumerator Step2() {
		state = VikingState.BUILD_TOWER;
	
		onGround = false;
	
		if(Mathf.Abs(trans.eulerAngles.z) > 3.5f) {
			iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easeType", "linear", "time", 0.1f));
			yield return  new WaitForSeconds(0.11f);
		}
		
		float dist = siegeMgr.MeleeAttackDistance(0);
		
		float distReal = siegeMgr.transform.position.x - trans.position.x;
		float deltaDist = dist - distReal;
		
		if(Mathf.Abs(deltaDist) > 0.25f) {
			CrossFade("StepBack_Attack_01", 0.1f);
			Vector2 pos = siegeMgr.transform.position;
			pos.x -= dist;
			pos.y = SceneDefs.instance.GetFloorHeight(pos.x);
			float durationToMove = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "easeType", "linear", "time", durationToMove));
			yield return new WaitForSeconds(durationToMove + 0.1f);
		} 
		
		if(state != VikingState.BUILD_TOWER) {
			iTween.Stop (gameObject);
			yield break;
		} else {
			AudioMgr.instance.PlayClip(SoundType.VIKING_JUMP, trans.position.x);
			
			Shield_Tower_Jump_Viking_2(0.15f);
			float durationToNextState = anim.animation["Shield_Tower_Jump_Viking_2"].length;
			iTween.ScaleTo(gameObject, iTween.Hash("x", SiegeMgr.towerVikingScale, "y", SiegeMgr.towerVikingScale, "time", Mathf.Max(0.1f, durationToNextState - 0.05f)));
			yield return new WaitForSeconds(durationToNextState);
		}
		
		if(state != VikingState.BUILD_TOWER) {
			yield break;
		} else {
			siegeMgr.BuildTowerStep1Ready();		
			yield return null;
		}
		
	}
	
	/// <summary>
	/// The third tier mirrors Step2 with pose 3 and signals BuildTowerStep2Ready.
	/// </summary>
	public IEnumerator Step3() {
		state = VikingState.BUILD_TOWER;
	
		onGround = false;
		
		if(Mathf.Abs(trans.eulerAngles.z) > 3.5f) {
			iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easeType", "linear", "time", 0.1f));
			yield return  new WaitForSeconds(0.11f);
		}
		
		float dist = siegeMgr.MeleeAttackDistance(0);
		
		float distReal = siegeMgr.transform.position.x - trans.position.x;
		float deltaDist = dist - distReal;
		
		if(Mathf.Abs(deltaDist) > 0.25f) {
			CrossFade("StepBack_Attack_01", 0.1f);
			Vector2 pos = siegeMgr.transform.position;
			pos.x -= dist;
			pos.y = SceneDefs.instance.GetFloorHeight(pos.x);
			float durationToMove = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "easeType", "linear", "time", durationToMove));
			yield return new WaitForSeconds(durationToMove + 0.1f);
		} 
		
		if(state != VikingState.BUILD_TOWER) {
			iTween.Stop (gameObject);
			yield break;
		} else {
			AudioMgr.instance.PlayClip(SoundType.VIKING_JUMP, trans.position.x);
			Shield_Tower_Jump_Viking_3(0.15f);
			float durationToNextState = anim.animation["Shield_Tower_Jump_Viking_3"].length;
			iTween.ScaleTo(gameObject, iTween.Hash("x", SiegeMgr.towerVikingScale, "y", SiegeMgr.towerVikingScale, "time", Mathf.Max(0.1f, durationToNextState - 0.05f)));
			yield return new WaitForSeconds(durationToNextState);
		}
		
		if(state != VikingState.BUILD_TOWER) {
			yield break;
		} else {
			siegeMgr.BuildTowerStep2Ready();
			yield return null;
		}
	}
	
	/// <summary>
	/// Only walks to targetDist from siegeMgr when off by more than 0.25. It sets no state and does
	/// not stop iTween.
	/// </summary>
	public IEnumerator Step10(float targetDist) {
		float distReal = siegeMgr.transform.position.x - trans.position.x;
		float deltaDist = targetDist - distReal;
		
		if(Mathf.Abs(deltaDist) > 0.25f) {
			CrossFade("StepBack_Attack_01", 0.1f);
			Vector2 pos = siegeMgr.transform.position;
			pos.x -= targetDist;
			pos.y = SceneDefs.instance.GetFloorHeight(pos.x);
			float durationToMove = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", pos.x, "y", pos.y, "easeType", "linear", "time", durationToMove));
			yield return new WaitForSeconds(durationToMove + 0.1f);
		} 
	}
#endregion
}

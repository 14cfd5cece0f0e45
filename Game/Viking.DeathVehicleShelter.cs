/*
 * Runs a viking through its death, catapult, airborne, vehicle and shelter states.
 * ComputeDeadState picks a death from the impact direction against the viking's up vector, the
 * rock's flags and the damage type; UpdateDead then applies gravity while airborne and, after
 * landing, hands each frame to the roll, ground-move or squash-run update. Each death ends through
 * InvokeFadeKill or RequestKill. The catapult path goes fetch, loaded, then a ballistic launch
 * that either lands or turns into a glide toward catapultTarget. Vehicle and shelter code parents
 * or releases the transform and ties lockedMovingSpeed to the carrier; jumpVel, meanVelocity and
 * deadState are shared across all these steps.
 */
using UnityEngine;
using System.Linq;

public partial class Viking : Character
{	
	/// <summary>
	/// Called when a DEAD_FLY landing is detected in UpdateDead. Fast vikings roll, slow ones play
	/// a plain landing. On ground steeper than vikingMaxSlope the roll is replaced by a new flight
	/// down the slope, and StartDeadFly sets deadState back to DEAD_FLY.
	/// </summary>
	public virtual void StartDeadRoll()
	{
		if (Mathf.Abs(meanVelocity.x) > 2.5f)
		{
			deadState = DeadState.DEAD_ROLL;		
			CrossFade("Impact_GoBack_Fall", 0.1f, PlayMode.StopAll);
			
			// One random t drives both animation speed and slide speed, so a faster clip goes with
			// a faster slide. For example, t = 0.5 gives an animation speed of 1.0 and a
			// movingSpeed of 0.875 × meanVelocity.x.
			float t = Random.Range(0.0f, 1.0f);
			currentMainAnimState.speed = Mathf.Lerp(0.85f, 1.15f, t);
			movingSpeed = meanVelocity.x * Mathf.Lerp(0.75f, 1.0f, t);
						
			Vector3 vPos = trans.position;
			int floorIdx = SceneDefs.instance.GetFloorIndex(vPos.x);
			GroundHit floorHit = SceneDefs.instance.GetFloorHit(vPos.x, floorIdx);
			// A smaller normal.y means steeper ground. The sign of normal.x picks the downhill
			// side, and the horizontal speed is re-signed to point that way.
			if (floorHit.normal.y <= ConstData.instance.vikingMaxSlope)
			{
				if (floorHit.normal.x >= 0.0f)
				{
					FaceLeft();
					meanVelocity.x = Mathf.Abs(meanVelocity.x);
					StartDeadFly(meanVelocity);
				}
				else
				{
					FaceRight();
					meanVelocity.x = -Mathf.Abs(meanVelocity.x);
					StartDeadFly(meanVelocity);
				}
			}
		}
		else
		{
			deadState = DeadState.DEAD_NORMAL;
			CrossFade("LandVertical", 0.1f, PlayMode.StopAll);
		}
		
		// The fade delay is the clip length times the playback speed, plus one second. With no
		// animation state the delay is just one second. For example, a 2 s clip at speed 1.1 gives
		// a delay of 3.2 s.
		InvokeFadeKill(((currentMainAnimState != null) ? currentMainAnimState.clip.length * currentMainAnimState.speed : 0) + 1.0f);
	}
	
	public override void SpawnFadeFX()
	{
		// The fade effect spawns 1.5 units above the pivot and is oriented by trans.up.
		GlobalObj.SpawnDissapearFX(new Vector3(trans.position.x, trans.position.y + 1.5f, trans.position.z), trans.up, 3);
	}
		
	public virtual void StartDeadSquashed()
	{	
		// This guard makes a second squash do nothing, so the event, the sound and the fade timer
		// fire once only.
		if (deadState != DeadState.DEAD_SQUASH)
		{
			GlobalObj.instance.SpecialEvent(SpecialEventType.SQUASH_KILL, trans.position);
			AudioMgr.instance.PlayClip(SoundType.SQUASH_KILL, trans.position.x);
			
			helmetOn = true;
			deadState = DeadState.DEAD_SQUASH;			
			Impact_Up_Squashed(0.1f);
			// The body grows to 1.33 scale. Negating MovSpeed reverses the later squash run,
			// because UpdateDeadSquashRun moves at 0.5 × MovSpeed × currentSpeed.
			trans.localScale = new Vector3(1.33f, 1.33f, 1.33f);
			MovSpeed *= -1;
			
			InvokeFadeKill(((currentMainAnimState != null) ? currentMainAnimState.clip.length : 0) + 3.0f);
		}
	}
	
	public virtual void StartDeadSquashedRun()
	{	
		deadState = DeadState.DEAD_SQUASH_RUN;
		CrossFade("Impact_Up_Squashed_Loop", 0.0f);	
		// Mirrors the model by negating the x scale, which turns the looped squash animation
		// around.
		transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);
	}
	
	/// <summary>
	/// Launches a dead body. Positive x faces left, but only x below -5 faces right, so small
	/// leftward hits keep the current facing. Strong horizontal hits play the go-back loop; weaker
	/// ones tilt the body at random and raise vikingGravity.
	/// </summary>
	public virtual void StartDeadFly(Vector2 impactDir)
	{
		if (impactDir.x > 0.0f)
			FaceLeft();
		else if (impactDir.x < -5.0f)
			FaceRight();
		
		deadState = DeadState.DEAD_FLY;		
		updateGravity = true;
		preventLargeHeightSteps = true;
		
		if (Mathf.Abs(impactDir.x) > 2.0f)
		{
			CrossFade("Impact_GoBack_Init", 0.1f);
			CrossFadeQueued("Impact_GoBack_Loop", 0.0f, PlayMode.StopAll, QueueMode.CompleteOthers);
		}
		else
		{
			SpawnShield(impactDir);
			CrossFade("FallingVertical", 0.1f);	
			// Random.Range with ints excludes the upper bound, so the extra tilt is from -33 to 32
			// degrees.
			trans.eulerAngles = new Vector3(trans.eulerAngles.x, trans.eulerAngles.y, trans.eulerAngles.z + Random.Range(-33, 33)); 
			vikingGravity = 29.4f;
		}
		
		// Both components are clamped to ±10, then 6 to 8 of upward speed is added and the result
		// is floored at 0. For example, an impact of (12, -15) gives x = 10, and y = -10 + 7 = -3,
		// which becomes 0.
		jumpVel.x = Mathf.Clamp(impactDir.x, -10.0f, 10.0f);			
		jumpVel.y = Mathf.Max(Mathf.Clamp(impactDir.y, -10.0f, 10.0f) + Random.Range(6.0f, 8.0f), 0.0f);
		
		onGround = false;
		// meanVelocity mirrors the launch velocity so StartDeadRoll can read the horizontal speed
		// on landing.
		meanVelocity = jumpVel;
	}
	
	public virtual void StartFall()
	{
		// Re-entering a fall that is already running would restart the common death setup and the
		// fade timer, so it returns early.
		if (state == VikingState.DEAD && deadState == DeadState.DEAD_FALL)
			return;
		
		StartDeadCommon();
		// The fade is armed after one second. UpdateDead then sends DEAD_FALL to UpdateFall
		// instead of the normal gravity step.
		InvokeFadeKill(1.0f);
		deadState = DeadState.DEAD_FALL;
		updateGravity = true;
		preventLargeHeightSteps = true;
		onGround = false;
		meanVelocity = jumpVel;
	}
		
	public virtual void StartDeadSoft(bool front)
	{
		deadState = DeadState.DEAD_GROUND_MOVE;
		if (front)
		{
			Impact_Front_Soft(0.1f);
		}
		else
		{
			// The integer range 0 to 3 picks one of four back-impact animations.
			int randIdx = Random.Range(0, 4);
			if (randIdx == 0)
				CrossFade("Impact_Back", 0.1f);
			else if (randIdx == 1)
				Impact_Back_ButtDown(0.1f);
			else if (randIdx == 2)
				Impact_Back_RollFront(0.1f);
			else if (randIdx == 3)
				CrossFade("Impact_Back_HeadToTheGround", 0.1f);
			else
				CrossFade("Impact_Back", 0.1f);
		}
		
		// The fade waits for the chosen clip plus one second, or one second with no animation
		// state.
		InvokeFadeKill(((currentMainAnimState != null) ? currentMainAnimState.clip.length : 0) + 1.0f);
	}
		
	public virtual void StartDeadNormal()
	{
		deadState = DeadState.DEAD_NORMAL;
		Die(0.1f);
		InvokeFadeKill(((currentMainAnimState != null) ? currentMainAnimState.clip.length : 0) + 1.0f);
	}
	
	/// <summary>
	/// Even odds between a soft death and a normal death. A non-positive dot with trans.right
	/// counts as a front hit.
	/// </summary>
	public virtual void StartGenericDeath(float rightAngle)
	{
		if (Random.Range(0.0f, 1.0f) >= 0.5f)
			StartDeadSoft(rightAngle <= 0.0f);
		else
			StartDeadNormal();
	}
	
	public virtual void StartGenericDeath()
	{
		// Running vikings can draw three outcomes, including the back soft death. Other states
		// draw only the normal death or the front soft death.
		int randType = Random.Range(0, (state == VikingState.RUNNING) ? 3 : 2);
		switch (randType)
		{			
	    case 0:
			StartDeadNormal();	
	      	break;
		case 1:
			StartDeadSoft(true);
	      	break;
		case 2:
			StartDeadSoft(false);
	      	break;
		default:
			StartDeadSoft(true);
			break;
		}
	}
	
	public virtual void StartArrowGenericDeath()
	{		
		// The floor is sampled 1.5 units ahead along the facing. For example, a current height of
		// 2.0 and a front height of 1.3 gives a drop of -0.7, which is below -0.5, so the viking
		// falls backwards.
		float frontPos = trans.position.x + trans.right.x * 1.5f;
		float currHeight = SceneDefs.instance.GetFloorHeight(trans.position.x);
		float frontHeight = SceneDefs.instance.GetFloorHeight(frontPos);
		
		if (frontHeight - currHeight < -0.5f)
			StartDeadSoft(false);
		else
			StartGenericDeath();
	}
	
	/// <summary>
	/// Chooses the death variant. Height above the floor decides whether the body is airborne or
	/// snapped to the floor. Fire and nuke deaths take priority when their starters return true.
	/// Grounded hits then fall into angular bands by cosAngle.
	/// </summary>
	public virtual void ComputeDeadState(Vector2 impactDir, Rock pRock, DamageType damageType)
	{ 
		deadState = DeadState.DEAD_NORMAL;
		
		float floorHeight = GetFloorHeight();
		// Far enough from the floor, in either direction, the body keeps gravity. Otherwise it is
		// placed exactly on the floor.
		if (Mathf.Abs(trans.position.y - floorHeight) >= ConstData.instance.minHeightHeight2FlyOnDeath)
		{
			updateGravity = true;
			preventLargeHeightSteps = true;
		}
		else
		{
			updateGravity = false;
			Vector3 tPos = trans.position;
			tPos.y = floorHeight;
			trans.position = tPos;
		}
		
		// cosAngle near -1 means the impact points straight down against the viking's up vector,
		// as when something lands on its head.
		float cosAngle = Vector3.Dot(impactDir.normalized, trans.up);
				
		if (updateGravity)
		{
			// Flight starts before the fire and nuke checks. If neither special death takes over,
			// the DEAD_FLY setup stays in place.
			StartDeadFly(impactDir);
			
			if ((pRock != null && pRock.burning) || damageType == DamageType.FIRE)
			{
				// Passes false here, while the grounded branch passes true to the same starters.
				if (StartBurningDeath(false))
					return;
			}
			else if (damageType == DamageType.NUKE)
			{
				if (StartNukeDeath(false))
					return;
			}
		}		
		else
		{
			if ((pRock != null && pRock.burning) || damageType == DamageType.FIRE)
			{
				if (StartBurningDeath(true))
					return;
			}
			else if (damageType == DamageType.NUKE)
			{
				if (StartNukeDeath(true))
					return;
			}
			
			float angle = Mathf.Abs(cosAngle);
			float rightAngle = Vector3.Dot(impactDir.normalized, trans.right);
			float magnitude = impactDir.magnitude;
			// The bands are tested in order, and only the first matching one applies. The
			// thresholds are compared as negative cosines, so a higher threshold means a narrower
			// cone around a straight-down hit.
			if (cosAngle <= -ConstData.instance.squashImpactCos)
			{
				if (pRock != null)
				{
					// A heavy rock always squashes. Other rocks need both enough impact magnitude
					// and canSquash. Hits with no rock use the arrow path.
					if (pRock.heavy || (magnitude > ConstData.instance.squashMagnitude && pRock.canSquash))
					{
						StartDeadSquashed();
					}
					else
					{
						StartGenericDeath(rightAngle);
					}
				}
				else
				{
					StartArrowGenericDeath();														
				}
			}
			else if (cosAngle <= -ConstData.instance.obliqueImpactCos)
			{
				if (pRock != null)
				{
					// Oblique hits squash only with heavy rocks, and only while squashMagnitude is
					// non-zero.
					if (pRock.heavy && ConstData.instance.squashMagnitude != 0)
					{
						StartDeadSquashed();
					}
					else
					{
						StartGenericDeath();
					}
				}
				else
				{
					StartArrowGenericDeath();
				}
			}
			else if (cosAngle <= -ConstData.instance.horizontalImpactCos)
			{
				// In the side band, strong rock hits launch the body. Weaker rock hits give a soft
				// death and slow the rock.
				if (pRock != null && magnitude > ConstData.instance.startFlyMagnitude)
				{
					StartDeadFly(impactDir);
				}
				else if (pRock != null)
				{
					StartDeadSoft(rightAngle <= 0.0f);
					// A non-kinematic rock keeps 10% of its horizontal speed; for example, 8
					// becomes 0.8. Its vertical speed is unchanged.
					if (!pRock.rigidbody.isKinematic)
					{
						float newX = pRock.rigidbody.velocity.x * 0.1f;
						Vector3 newVel = pRock.rigidbody.velocity;
						newVel.x = newX;
						pRock.rigidbody.velocity = newVel;
					}
				}
				else
				{
					StartArrowGenericDeath();
				}		
			}		
			else
			{
				// What remains are impacts not pointing down against up. Rocks launch the body,
				// and anything else gives the plain death.
				if (pRock != null)
				{
					StartDeadFly(impactDir);
				}
				else
				{
					StartDeadNormal();				
				}
			}
		}
	}
	
	/// <summary>
	/// Called every frame while dead. In the gravity phase it kills bodies that drop 3 units below
	/// the lowest floor. Otherwise it advances the state's ground update.
	/// </summary>
	public virtual void UpdateDead()
	{
		if (updateGravity)
		{
			if (trans.position.y < SceneDefs.instance.vMinFloor.y - 3.0f)
				RequestKill();
			else if (deadState == DeadState.DEAD_FALL)
				UpdateFall();
			else if (UpdateGravity())
			{
				updateGravity = false;
				
				switch (deadState)
				{
				case DeadState.DEAD_SQUASH_RUN:
					currentMainAnimState.speed = 1.0f;
					break;
				case DeadState.DEAD_FLY:
					StartDeadRoll();
					break;
				}
			}
		}
		else
		{
			switch (deadState)
			{
			case DeadState.DEAD_ROLL:
				UpdateDeadRoll();
				break;
			case DeadState.DEAD_GROUND_MOVE:
				UpdateDeadGroundMove();
				break;
			case DeadState.DEAD_SQUASH_RUN:
				UpdateDeadSquashRun();
				break;
			}
		}
	}
	
	/// <summary>
	/// Progress is the clip time over the clip length. The roll ends at 1.0 and settles into
	/// DEAD_NORMAL.
	/// </summary>
	public virtual void UpdateDeadRoll()
	{
		float dyn_Dead_Roll_Time = currentMainAnimState.time / currentMainAnimState.clip.length;
		
		if (dyn_Dead_Roll_Time >= 1.0f)
			deadState = DeadState.DEAD_NORMAL;
		else
		{
			Vector3 vPos = trans.position;	
			int floorIdx = SceneDefs.instance.GetFloorIndex(vPos.x);
			
			// The floor index must lie between 0 and sampleCount - 2; outside that range the body
			// is removed.
			if (floorIdx < 0 || floorIdx >= SceneDefs.instance.groundHeightSampleCount - 1)
				RequestKill();
			else
			{
				GroundHit floorHit = SceneDefs.instance.GetFloorHit(vPos.x, floorIdx);
				
				// Leaving the floor turns gravity back on. deadState stays DEAD_ROLL, so the roll
				// resumes once UpdateDead sees the landing.
				if (vPos.y - floorHit.height > g_fStartFallingHeight)
				{
					updateGravity = true;
					preventLargeHeightSteps = true;
				}
				else
				{
					float deltaTime = Time.smoothDeltaTime;
					float deltaY = floorHit.height - vPos.y;
					// vSpeed is 0 when normal.y is 0.7 or less and 1 when it is 0.8 or more, so
					// steep ground stops the slide.
					float vSpeed = Mathf.InverseLerp(0.7f, 0.8f, floorHit.normal.y);
					// The slide speed fades linearly to zero over the clip. For example,
					// movingSpeed 6, vSpeed 1 and normalizedTime 0.5 give 3 units per second.
					float deltaX = vPos.x + Mathf.Lerp(movingSpeed * vSpeed, 0.0f, currentMainAnimState.normalizedTime) * deltaTime;
					
					// Crossing a fortress wall bound in the direction of travel reverses the speed
					// and the facing instead of moving.
					if ((movingSpeed > 0.0f && vPos.x < Fortress.instance.fortressWallMinVikingX && deltaX >= Fortress.instance.fortressWallMinVikingX)||
						(movingSpeed < 0.0f && vPos.x > Fortress.instance.fortressWallMaxVikingX && deltaX <= Fortress.instance.fortressWallMaxVikingX))
					{
						movingSpeed *= -1;
						FaceReverse();
					}
					else
					{
						trans.position=new Vector3(deltaX, floorHit.height, vPos.z);						
						Vector2 dyn_Floor_V;
						// Each frame moves the up vector halfway toward the floor normal, which
						// smooths the tilt.
						dyn_Floor_V.x = Mathf.Lerp(trans.up.x, floorHit.normal.x, 0.5f);
						dyn_Floor_V.y = Mathf.Lerp(trans.up.y, floorHit.normal.y, 0.5f);
						trans.rotation = Quaternion.FromToRotation(Vector3.up, dyn_Floor_V);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Does not advance x itself. It checks the position reached since prevPos against the floor
	/// and the fortress walls, and undoes moves that break them.
	/// </summary>
	public virtual void UpdateDeadGroundMove()
	{
		if (CurrentLocomotionFinished())
			deadState = DeadState.DEAD_NORMAL;
		else
		{		
			Vector3 vPos = trans.position;	
			int floorIdx = SceneDefs.instance.GetFloorIndex(vPos.x);
			
			if (floorIdx < 0 || floorIdx >= SceneDefs.instance.groundHeightSampleCount - 1)
				RequestKill();
			else
			{
				GroundHit floorHit = SceneDefs.instance.GetFloorHit(vPos.x, floorIdx);
				float deltaY = vPos.y - floorHit.height;
				
				if (deltaY > g_fStartFallingHeight)
				{
					updateGravity = true;
					preventLargeHeightSteps = true;
				}
				else if (deltaY < 0 && floorHit.normal.y <= ConstData.instance.vikingMaxSlope)
				{
					trans.position = prevPos;
				}
				else if ((prevPos.x < Fortress.instance.fortressWallMinVikingX && vPos.x >= Fortress.instance.fortressWallMinVikingX) ||
						(prevPos.x > Fortress.instance.fortressWallMaxVikingX && vPos.x <= Fortress.instance.fortressWallMaxVikingX))
				{
					trans.position = prevPos;					
					FaceReverse();
				}
				else
				{
					UpdateUpFromGroundNormal(floorHit.normal);
					float floorY = floorHit.height;
					Vector3 tPos = trans.position;
					tPos.y = floorY;
					trans.position = tPos;
				}
			}
		}
	}
	
	/// <summary>
	/// Removes the body once it leaves the floor samples or reaches the spawn point's x.
	/// </summary>
	public virtual void UpdateDeadSquashRun()
	{
		Vector3 vPos = trans.position;	
		int floorIdx = SceneDefs.instance.GetFloorIndex(vPos.x);
		
		if (floorIdx < 0 || 
			floorIdx >= SceneDefs.instance.groundHeightSampleCount - 1 ||
			trans.position.x <= VikingSpawnPoint.instance.transform.position.x)
		{
			RequestKill();
		}
		else		
		{
			GroundHit floorHit = SceneDefs.instance.GetFloorHit(vPos.x, floorIdx);
			
			if (vPos.y - floorHit.height > g_fStartFallingHeight)		
				StartJumping(true);		
			else
			{
				UpdateUpFromGroundNormal(floorHit.normal);
				
				float speed = MovSpeed / MaxSpeed;
				speed *= speed;
				
				// slopeFactor maps trans.right.y from [-1, 1] to [0, 1]. The target speed is 3
				// when facing straight down, 0.1 when facing straight up, and about 1.55 on flat
				// ground.
				float slopeFactor = (trans.right.y + 1.0f) * 0.5f;
				targetSpeed = Mathf.Lerp(3, 0.1f, slopeFactor);
				
				// currentSpeed eases toward the target at a rate of 0.8 × deltaTime per frame.
				currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, Time.deltaTime * 0.8f);				
				movingSpeed = 0.5f * MovSpeed * currentSpeed;
		
				// The lerp parameter is clamped to [0, 1]. A currentSpeed of 1 gives an animation
				// speed of 0.75, and 2 or more gives 1.25, before speedMult is applied.
				currentMainAnimState.speed = Mathf.Lerp(0.75f, 1.25f, currentSpeed - 1);
				currentMainAnimState.speed = currentMainAnimState.speed * speedMult;
				
				trans.position = new Vector3(vPos.x + movingSpeed * Time.smoothDeltaTime, floorHit.height, vPos.z);
			}
		}
	}
		
	public virtual void StartAirborne()
	{
		state = VikingState.AIRBORNE;
		
		if (anim != null)
			CrossFade("Attack_01_Idle", 0.0f);
		
		if (airborne != null)
		{
			// Parenting lets the airborne object carry the viking.
			trans.parent = airborne.trans;
		}
	}
	
	public virtual void UpdateAirborne()
	{
	}
	
	public virtual void ExitAirborne()
	{
		ClearAirborne();
	}
	
	public virtual void ClearAirborne()
	{
		if (airborne != null)
		{
		   // Unparents only if the viking is still under this airborne, so a later parent set
		   // elsewhere is kept.
		   if (trans.parent == airborne.trans)
		 		trans.parent = null;
							
			airborne.RemoveViking(this);
		   	airborne = null;
			airborneIndex = -1;
		}
	}
	
	public virtual void SetAirborne(Airborne airborneObj, int index, Vector3 initPos)
	{
		airborne = airborneObj;
		airborneIndex = index;
		
		trans.position =initPos;
        trans.rotation = Quaternion.identity;
		
		// Each carried viking gets a random uniform scale between 0.9 and 1.1.
		float scaleFactor = Random.Range(0.9f, 1.1f);
		
		trans.localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
		onGround = false;
	}
	
	// CatapultDrop
		public virtual void OnFetchedVikingDrop()
	{	
		// The catapult slot is released first. Only fetched or loaded vikings then get their
		// collider back, since StartCatapultFetch destroyed it, and jump with meanVelocity.
		ClearVikingCatapult();
		
		switch (state)
		{
		case VikingState.CATAPULT_FETCH:
		case VikingState.CATAPULT_LOADED:
			InitCol();
			StartJumping(false);
			jumpVel = meanVelocity;
			break;
		}
	}
	
	public virtual void ClearVikingCatapult()
	{
		SetVikingCatapult(null, -1);
	}
	
	/// <summary>
	/// Frees any old slot before taking the new one. Passing null only clears, which resets
	/// lockedMovingSpeed to 0.
	/// </summary>
	public virtual void SetVikingCatapult(VikingCatapult vc, int vcIndex)
	{
		if (vikingCatapult != null)
		{
			vikingCatapult.RemoveViking(vikingCatapultIndex);			
			vikingCatapult = null;
			vikingCatapultIndex = -1;
			lockedMovingSpeed = 0;
		}
		
		if (vc != null)
		{
			vikingCatapult = vc;
			vikingCatapultIndex = vcIndex;
			lockedMovingSpeed = vc.lockedMovingSpeed;
		}		
	}
	
	public virtual bool ValidCatapultCandidate(bool glide)
	{
		// Gliding candidates must also have their shield on.
		bool isValid = IsAlive() && airborne == null && vehicle == null && onGround && !IsBuildingTower() && (!glide || shieldOn);
		
		return isValid;
	}
		
	/// <summary>
	/// Detaches the viking from sieges, ram, airborne, vehicle, camouflage and push vehicle, and
	/// drops its collider until launch calls InitCol. STUNTMAN is set here and reset on landing.
	/// </summary>
	public virtual void StartCatapultFetch(float attackSpeed)
	{
		FaceRight();
		
		charTrophyData.SetProp(CharTrophyData.CharTrophyProp.STUNTMAN, 1);		
		state = VikingState.CATAPULT_FETCH;
		
		ThrownByCatapult(0.1f, attackSpeed);
		DestroyCol();
		posParent = null;
		RemoveFromSiegeMgr();
		RemoveFromRangedSiegeMgr();
		RemoveFromBombSiegeMgr();
		
		ClearRam(true);
		ClearAirborne();
		ClearVehicle();
		
		if (camouflage != null)
			UnhideFromCamouflage();
		
		SetPushVehicle(null);
	}
	
	public virtual void OnCatapultLoaded()
	{
		StartCatapultLoaded();
	}
	
	public virtual void StartCatapultLoaded()
	{
		state = VikingState.CATAPULT_LOADED;
	}
	
	public virtual void OnCatapultLaunch()
	{
		StartCatapultLaunch();
	}
	
	public virtual void OnStartGlide()
	{
	}
	
	/// <summary>
	/// Solves a ballistic arc to catapultTarget from y = y0 + vy·t − g·t²/2. For example, a
	/// position of (0,0), a target of (10,2), t = 2 and g = 10 give vy = (2 + 20) / 2 = 11 and vx =
	/// 5. The glide time is half the flight time.
	/// </summary>
	public virtual void StartCatapultLaunch()
	{
		Vector2 v;
		v = default(Vector2);
		
		Vector3 target = catapultTarget;	
		Vector2 pos = (Vector2)trans.position;
		float deltaPos = (pos - (Vector2)target).magnitude;
		float time;
		time = default(float);
		
		if (catapultTime > 0)		
			time = catapultTime;		
		else		
			time = deltaPos / ConstData.instance.catapultVikingSpeed;
		
		v.y = (target.y - pos.y + 0.5f * catapultGravity * time * time) / time;
		v.x = (target.x - pos.x) / time;
		
		StartCatapultLaunch(v, time * 0.5f);
	}
	
	public virtual void StartCatapultLaunch(Vector3 velocity, float glideTime)
	{
		StartCatapultLaunch(velocity, glideTime, catapultGravity);
	}
	
	public virtual void StartCatapultLaunch(Vector3 velocity, float glideTime, float _catapultGravity)
	{
		catapultGravity = _catapultGravity;
		InitCol();
		
		onGround = false;
		state = VikingState.CATAPULT_FLY;
		SetRadius(ConstData.instance.vikingGlideSphereRadius);
		
		// A startGlideTime of -1 marks a plain jump with no glide. Only its sign is checked in
		// UpdateCatapultLaunch.
		if (catapultGlide)
		{
			CrossFade("ThrownByCatapult_Fly", 0.1f);
			startGlideTime = glideTime;
		}
		else
		{
			CrossFade("Jump", 0.1f);
			startGlideTime = -1;
		}
		
		jumpVel = velocity;
	}
	
	public virtual void UpdateCatapultLaunch()
	{ 
		float dt = Time.deltaTime;	
		jumpVel.y -= catapultGravity * dt;
		float floorHeight;	
		
		float x = trans.position.x + jumpVel.x * dt;
		Vector3 tPos = trans.position;
		tPos.x = x;
		trans.position = tPos;
		
		float y = trans.position.y + jumpVel.y * dt;
		Vector3 tPos2 = trans.position;
		tPos2.y = y;
		trans.position = tPos2;
		
		// Gliders switch to StartGlide at the apex, when vertical speed turns negative.
		// Non-gliders check for landing instead.
		if (startGlideTime >= 0)
		{
			if (jumpVel.y < 0)
				StartGlide();
		}
		else
		{
			floorHeight = SceneDefs.instance.GetFloorHeight(trans.position.x);
	
			if (floorHeight >= trans.position.y)
			{
				float newY = floorHeight;
				Vector3 tPos3 = trans.position;
				tPos3.y = newY;
				trans.position = tPos3;
				onGround = true;
				
				RecomputeNextObstacle();			
				charTrophyData.SetProp(CharTrophyData.CharTrophyProp.STUNTMAN, 0);
				
				if (HasBombs())
					OnBombDrop(true);
				else
					StartRunning();
			}
		}
	}
	
	/// <summary>
	/// The guard keeps the glide parameters from being drawn again. glideAccel.x brings the
	/// horizontal speed to zero over glideTime. For example, jumpVel.x 6 and glideTime 3 give -2
	/// per second.
	/// </summary>
	public virtual void StartGlide()
	{
		if (state == VikingState.CATAPULT_GLIDE)
			return;
		
		charTrophyData.SetProp(CharTrophyData.CharTrophyProp.GLIDER, 1);
		ThrownByCatapult_FlyWithShield(0.1f);
		
		glideFall = false;
		SetRadius(ConstData.instance.vikingGlideSphereRadius);
		state = VikingState.CATAPULT_GLIDE;
		
		float glideTime = ConstData.instance.vikingGlideTime * Random.Range(0.66f, 1.33f);	
		glideAccel.x = -jumpVel.x / glideTime;
		glideAccel.y = Random.Range(0.25f, 0.75f);
		
		targetGlideVel.x = 0;
		// The sink rate is set so the target height is reached in glideTime. glideAccel.y moves
		// the vertical speed up toward it.
		targetGlideVel.y = (catapultTarget.y - trans.position.y) / glideTime;	
	}
	
	public virtual void UpdateGlide()
	{	
		float dt = Time.deltaTime;
		float ya = glideFall ? vikingGravity * 2.0f : glideAccel.y;
		
		jumpVel.x += glideAccel.x * dt;
		// The clamp stops horizontal speed at targetGlideVel.x, which is 0.
		if (jumpVel.x < targetGlideVel.x)
			jumpVel.x = targetGlideVel.x;
		
		if (glideFall)
			jumpVel.y -= vikingGravity * dt;
		else
		{
			jumpVel.y += glideAccel.y * dt;		
			if (jumpVel.y >= targetGlideVel.y)
				jumpVel.y =  targetGlideVel.y;
		}
				
		float floorHeight;
		
		float x = trans.position.x + jumpVel.x * dt;
		Vector3 tPos = trans.position;
		tPos.x = x;
		trans.position = tPos;
		
		float y = trans.position.y + jumpVel.y * dt;
		
		Vector3 tPos2 = trans.position;
		tPos2.y = y;
		trans.position = tPos2;
		floorHeight = SceneDefs.instance.GetFloorHeight(trans.position.x);
		// Landing is when the floor is at or above the body. The collider radius is restored, and
		// the viking continues inside the fortress or re-decides.
		if (!(floorHeight < trans.position.y))
		{
			SetRadius(sphereRadius);
			float newY = floorHeight;
			Vector3 tPos3 = trans.position;
			tPos3.y = newY;
			trans.position = tPos3;
			onGround = true;
			RecomputeNextObstacle();
			
			charTrophyData.SetProp(CharTrophyData.CharTrophyProp.STUNTMAN, 0);
			charTrophyData.SetProp(CharTrophyData.CharTrophyProp.GLIDER, 0);
				
			if (trans.position.x > Fortress.instance.GetPos().x)
				OnInsideFortress();
			else
				Decide();
		}
		else if (!glideFall)
		{
			// Passing the fortress x in mid-glide switches to a fall at twice vikingGravity.
			if (trans.position.x > Fortress.instance.GetPos().x)
			{
				glideFall = true;
				CrossFade("Jump", 0.1f);
			}
		}
	}
		
	public virtual void EndGlide()
	{
		SetRadius(sphereRadius);
	}
	
	public virtual void StartVehicleIdle()
	{
		if (vehicle != null)
		{
			state = VikingState.VEHICLE_IDLE;
			vehicle.StartVehicleIdle(this);
		}
	}
	
	public virtual void UpdateVehicleIdle()
	{
		if (vehicle != null)
			vehicle.UpdateVehicleIdle(this);
		
		// A range warrior inside its siege range makes the vehicle drop every range viking.
		if (vikingType == VikingSpawnPoint.VikingType.RANGE_WARRIOR && SiegeMgr.CheckSiegeAreaRange(this))
			StartCoroutine(vehicle.DropAllRangeVikings());
	}
	
	public virtual void StartVehicleInvade()
	{
		trans.parent = null;
		
		StartRunning();
		state = VikingState.VEHICLE_INVADE;
		CrossFade(GetRunAnim(), 0.1f, PlayMode.StopAll);
	}
	
	public virtual void UpdateVehicleInvade()
	{
		Vector3 pos = trans.position;
		pos.y += 1.5f;
		
		RaycastHit hit;
		hit = default(RaycastHit);
		
		// Builds a bit mask from the layer index. The & 31 keeps the shift within the 32 layer
		// bits.
		int mask = 1 << (GlobalObj.instance.vehicleLayer & 31);
		bool hasHit = false;
		
		// The ray starts 1.5 units above the pivot and reaches 1 unit below it.
		if (Physics.Raycast(pos, -Vector3.up, out hit, 2.5f, mask))
		{
			if (hit.transform.gameObject != null)
			{
				hasHit = true;
				// A flat surface gives a slopeFactor of 1 and a speed of 6. A vertical surface
				// gives 0 and a speed of 0.33.
				float slopeFactor = Mathf.Abs(Vector2.Dot(hit.normal, Vector2.up));
				MovSpeed = Mathf.Lerp(0.33f, 6.0f, slopeFactor);
				
				UpdateUpFromGroundNormal(hit.normal);			
				UpdateRunningFromGround(trans.position, hit.point.y);
			}
		}
		else
		{
			// As a fallback, a ray cast backward from 1 unit ahead finds a wall-like part of the
			// vehicle.
			pos = trans.position + trans.right * 1.0f;
			if (Physics.Raycast(pos, -trans.right, out hit, 3.5f, mask) && hit.transform.gameObject != null)
			{
				hasHit = true;
				float slopeFactor = Mathf.Abs(Vector2.Dot(hit.normal, Vector2.up));
				MovSpeed = Mathf.Lerp(0.33f, 6.0f, slopeFactor);
				
				UpdateUpFromGroundNormal(hit.normal);			
				UpdateRunningFromGround(trans.position, hit.point.y);
			}	
		}
		
		// With no vehicle surface under or beside it, the viking jumps off.
		if (!hasHit)
		{
			collideAgainstDoor = false;
			StartVehicleJumpInvade();
		}
	}

	public virtual void StartVehicleJumpInvade()
	{
		ExitVehicle();
		trans.rotation = Quaternion.identity;
		
		state = VikingState.VEHICLE_JUMP_INVADE;
		CrossFade("Jump", 0.1f);
		// The horizontal launch speed is at least 5.
		jumpVel = new Vector3(Mathf.Max(5.0f, 0.75f * MovSpeed * currentSpeed), jumpForce, 0);
		onGround = false;
	}

	public virtual void UpdateVehicleJumpInvade()
	{
		if (UpdateGravity())
		{
			if (trans.position.x > Fortress.instance.GetPos().x)
				OnInsideFortress();
			else
				StartRunning();
		}
	}
	
	public virtual void ExitVehicle()
	{
		ClearVehicle();
	}
		
	/// <summary>
	/// Undoes SetVehicle: restores the default collider radius and the stored scale, and recomputes
	/// the next obstacle.
	/// </summary>
	public virtual void ClearVehicle()
	{
		if (vehicle != null)
		{
			SetRadius(ColObject.defColRadius);
			
		   	trans.parent = null;
			vehicle.RemoveViking(this);
		   	vehicle = null;
			vehicleIndex = -1;
					
			trans.localScale = scale;
			RecomputeNextObstacle();
		}
	}
	
	public virtual void SetVehicle(Vehicle vehicleObj, int index, Transform vehicleTrans)
	{
		vehicle = vehicleObj;
		vehicleIndex = index;
		
		if (vehicle != null)
			trans.parent = vehicleTrans;
		
		// The local transform is reset even when vehicleObj is null and no parent was set.
		trans.localPosition = Vector3.zero;
		trans.localRotation = Quaternion.identity;
		trans.localScale = Vector3.one;
		onGround = false;	
	}
	
	public virtual void OnVehicleUnablanceDrop(Vector3 dir)
	{
		// Only living vikings are thrown off. They leave the vehicle before flying so they are not
		// still parented.
		if (IsAlive())
		{
			ExitVehicle();
			StartDeadFly(dir);
			StartDeadCommon();
		}
	}
			
	public virtual void OnAddedToVehicleBulwark(Vehicle vehicle)
	{
		StartShelterRun();
	}
	
	public virtual void OnRemovedFromVehicleBulwark(Vehicle vehicle)
	{		
		// A viking that is pushing keeps its locked speed. Any other viking unlocks and
		// re-decides.
		if (state != VikingState.VEHICLE_PUSH)
		{
			lockedMovingSpeed = 0;
			Decide();
		}
	}
	
	public virtual bool CanShelter(Vehicle shelterVehicle)
	{
		// Only a running viking with no bulwark, no vehicle, no ram and non-negative locomotion
		// can shelter.
		return vehicleBulwark == null &&
			vehicle == null &&
			state == VikingState.RUNNING &&
			ram == null &&
			currentLocomotionMult >= 0;
	}
	
	public virtual void ClearVehicleBulwark()
	{
		if (vehicleBulwark != null)
		{		
			vehicleBulwark.RemoveBulwarkViking(this);	
			vehicleBulwark = null;
		}
	}
		
	public virtual void StartShelterRun()
	{
		StartRunning();
		SetState(VikingState.SHELTER_RUN);
	}
	
	/// <summary>
	/// The viking stays behind the bulwark root. Its speed follows the bulwark's forward speed,
	/// with negative speeds floored at 0, and it waits once that speed drops below 0.03.
	/// </summary>
	public virtual void UpdateShelterRun()
	{
		if (vehicleBulwark == null)
		{
			Decide();
		}
		else
		{	
			if (trans.position.x > vehicleBulwark.GetRootTrans().position.x)
			{
				vehicleBulwark.RemoveBulwarkViking(this);
			}
			else
			{
				lockedMovingSpeed = Mathf.Max(vehicleBulwark.meanVelocity.x, 0.0f);
				if (lockedMovingSpeed >= 0.03f)
					UpdateRunning();
				else
					StartShelterWait(true);
			}
		}
	}
	
	public virtual void StartShelterWait(bool brake)
	{
		// Clears all speed before waiting. The 1 to 1.5 s counter is how long the viking waits
		// before leaving.
		meanVelocity = Vector3.zero;
		lockedMovingSpeed = 0;
		currentSpeed = 0;
		
		CrossFade("Attack_01_Idle", run2IdleBlendTime);
		SetState(VikingState.SHELTER_WAIT);

		removeShelterCounter = Random.Range(1.0f, 1.5f);
		
		if (brake)
			StartCoroutine(DoBrake(VikingState.SHELTER_WAIT));
	}

	public virtual void UpdateShelterWait()
	{
		if (vehicleBulwark == null)
			Decide();
		// The vehicle moves on (the threshold UpdateShelterRun stops at): the viking runs with it.
		else if (vehicleBulwark.meanVelocity.x >= 0.03f)
			StartShelterRun();
		else
		{
			// Stopped too long, the viking leaves the shelter and goes on alone.
			removeShelterCounter -= Time.deltaTime;
			if (removeShelterCounter <= 0)
				vehicleBulwark.RemoveBulwarkViking(this);
		}
	}
}

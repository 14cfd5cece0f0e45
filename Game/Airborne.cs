/*
 * Drives a flying enemy that carries vikings with a stone, or a box, across the scene. A state
 * machine dispatched from FrameLateUpdate goes from WAIT through FLY and ATTACK, and ends in DEAD
 * then DROP_DEAD, in ABORT_ATTACK, or in an escape at the curve's end. Each frame the position
 * comes from UpdateLocomotion, which walks a source curve and an optional target curve and blends
 * them by srcCurveFactor, plus the eased sine and offset from UpdateOffset. Animation events set
 * by ThrowStone, DieOnDragon and DieByStone call back into OnThrowRock, OnDropRock, OnAttackEnd
 * and OnDieOnDragonEnd. Static counters shared by all instances start and stop one group
 * wing-sound loop.
 */
using UnityEngine;

[System.Serializable]
public class Airborne : Character {

    /// <summary>
    /// Top-level states; FrameLateUpdate calls the one Update method matching the current value
    /// each frame.
    /// </summary>
    [System.Serializable]
    public enum AirborneState
    {
        WAIT,
        FLY,
        ATTACK,
        DEAD,
        DROP_DEAD,
        ABORT_ATTACK
    }

    /// <summary>
    /// Flight animation choice; set only through the StartFly methods and UpdateFlyAnimation, and
    /// FLY_BACK reuses the Flying_Up clip.
    /// </summary>
    [System.Serializable]
    public enum FlyState
    {
        FLY_STRAIGHT,
        FLY_UP,
        FLY_DOWN,
        FLY_BACK,
        FLY_IDLE
    }

    /// <summary>
    /// Picks the spawn index in Start and the kill bonus in GetPoints.
    /// </summary>
    public VikingSpawnPoint.VikingType vikingType = VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR;
    /// <summary>
    /// RemoveViking kills the airborne through OnAirborneDown once vikingCount falls to or below
    /// this number.
    /// </summary>
    public   int  vikingDropCount  ;
    /// <summary>
    /// Sized in Initialize to the number of consecutive Warrior_0N children found; the first
    /// vikingCount entries are filled.
    /// </summary>
    Viking[]  vikings ;    // vikings being carried by airborne
     /// <summary>
     /// Local positions of those Warrior_0N children; AddViking turns the entry for the next slot
     /// into a world position for the new viking.
     /// </summary>
     Vector3[]  initPos  ;
    
    /// <summary>
    /// Upper bound on the carried vikings: Initialize searches at most this many children, and
    /// AddViking stops adding at this count.
    /// </summary>
    [System.NonSerialized]
    static public int  maxAirborneVikings = 4  ;
    

    [System.NonSerialized]
    static public float  explosionFlySpeed = 1.5f  ; 		// speed at which airborne flies away after being hit by explosion
    /// <summary>
    /// Handle of the shared group wing loop; -1 means no loop is playing.
    /// </summary>
    [System.NonSerialized]
    static public int  airborneGroupIndex = -1;
    [System.NonSerialized]
    static public int  dropCounter;
    
	/// <summary>
	/// Number of filled slots at the front of vikings; RemoveViking keeps the filled slots packed
	/// there.
	/// </summary>
	public  int  vikingCount  ;
	
	/// <summary>
	/// The source curve is walked incrementally: srcLocomotionValue holds the last sampled root
	/// translation, srcLocomotionTime the curve time reached, and srcLocomotionPos the resulting
	/// world position.
	/// </summary>
	public LocomotionCurve  srcLocomotion  ;
	protected Vector2  srcLocomotionValue =  Vector2. zero;
	protected float  srcLocomotionTime  ;
	protected Vector3  srcLocomotionPos =  Vector3. zero;
	
	/// <summary>
	/// Same bookkeeping for the target curve, which is advanced only while srcCurveFactor is above
	/// zero.
	/// </summary>
	public LocomotionCurve  targetLocomotion  ;
	protected Vector2  targetLocomotionValue = Vector2.zero  ;
	protected float  targetLocomotionTime  ;
	protected Vector3  targetLocomotionPos =  Vector3. zero;
	
	/// <summary>
	/// Blended curve position before UpdateOffset is added; each frame it is fed back as the start
	/// for the next UpdateLocomotion call.
	/// </summary>
	protected Vector3  finalLocomotionPos  ;
	
	/// <summary>
	/// Blend weight between the two curve positions: 0 follows the source curve only and 1 the
	/// target curve only.
	/// </summary>
	public float   srcCurveFactor;
	public bool   backwards;
	
	/// <summary>
	/// A special projectile held in the right hand instead of the standard stone; while it is set,
	/// FrameLateUpdate hides the stone bone.
	/// </summary>
	Rock   alternativeRock;
	/// <summary>
	/// ROCK_TYPE_COUNT means no alternative type was ever chosen; ClearAlternativeRock does not
	/// reset this, and CheckAttack tests it for HIVE_ROCK.
	/// </summary>
	Rock.RockType  alternativeRockType= Rock.RockType.ROCK_TYPE_COUNT ;
	
	public AirborneState  state = AirborneState.WAIT  ;
	public FlyState  flyState = FlyState.FLY_STRAIGHT;
	
	GameObject airborne;
    [HideInInspector]
    public Transform  airborneTrans;
    public Transform root;
    public Transform vikingRoot;
    public Transform dragonRoot;
    public Transform vikingTorso;
    public Transform wings;
    public Transform  rockTrans;
    public Transform  rightArmTrans;
    public Transform  boxRoot;
    
    /// <summary>
    /// The box currently carried; set by SpawnBox and released by DropBox or ClearAirborne.
    /// </summary>
    public Box box;
    /// <summary>
    /// When set, GetAttackDistance uses the combo-formation distance.
    /// </summary>
    public   bool  comboFormation;

    SkinnedMeshRenderer  sm;
    
    // modify the locomotion speed
	public float  curveSpeed = 1.0f  ;
	public float  curveStartSpeedFactor = 1.0f  ;		// lerp this to end
	public float  curveEndSpeedFactor = 1.0f  ;		// target speed is this, figure out accel
	public float  curveCurrentSpeed = 1.0f  ;			// current curve speed
	public float  curveTargetSpeed = 1.0f  ;			// target speed
	public float  curveAccel ;			// accel
    
    /// <summary>
    /// True while the standard stone is held; cleared when it is thrown, and set false in
    /// Initialize when a box was spawned instead.
    /// </summary>
    bool rock = true;
 	/// <summary>
 	/// True after StartRockDead knocks the viking off; the viking root then moves on its own in
 	/// UpdateVikingFall.
 	/// </summary>
 	bool  fallingViking  ;
    
    /// <summary>
    /// Counts down from delay in the WAIT state; at zero or below, StartFly runs.
    /// </summary>
    float  waitTimer ;
    public float  delay ;
    
    // starting and ending
	public float  srcSinAmplitude  ;
	public float  srcSinFrequency  ;
	public float  srcSinPhase  ;
	public Vector3  srcOffset = new Vector3(0,0,0 ) ;
	
    // total motion
	public float  targetSinAmplitude  ;
	public float  targetSinFrequency  ;
	public float  targetSinPhase  ;
	public Vector3  targetOffset = new Vector3(0,0,0 );
    
    // ease this in
	public float  targetDeltaMult = 1.0f  ; 		// over how much time should the target delta be eased in given a total srclocomotion

	public    bool  localSin ;
    
    [HideInInspector]
	 bool  attackEnabled =true;

    /// <summary>
    /// Seconds spent in DEAD before StartDropDead, counted only while the viking is not falling.
    /// </summary>
    public float  dieOnDragonTimer ;
    /// <summary>
    /// Last dragon bone position; UpdateDead takes the per-frame change of this bone as its motion
    /// sample.
    /// </summary>
    public Vector3  prevDragonPos ;
    
    Vector3  dragonRootDelta  ;
    
    /// <summary>
    /// Velocity of the whole airborne in DROP_DEAD and ABORT_ATTACK.
    /// </summary>
    Vector3  dropDeadVel  ;
    
    /// <summary>
    /// World-space velocity and position of the knocked-off viking root.
    /// </summary>
    Vector3  vikingRootVel  ;
    Vector3  vikingFallOffset  ;
    
    /// <summary>
    /// Death ends in RequestKill only after the dragon (root) and, if it is falling, the viking
    /// have each left the scene or crashed.
    /// </summary>
    bool  rootOffScreen   ;
    bool  vikingOffScreen ;
    
    /// <summary>
    /// Wing flap toggle used by UpdateDragonWings.
    /// </summary>
    float  wingTimer  ;
    bool  wingState = true;
    
    public   int  sampleCount =100 ;
    
    Hoop hoop;
    
    [System.NonSerialized]
    public static int  totalAirborneCount  ;
    
    /// <summary>
    /// Per-instance wing loop handle, used only by box carriers; -1 means none.
    /// </summary>
    int loopIndex = -1;

    public override void   Awake  (){
        InitOnce()  ;
        InitTrans   ()  ;
		// Default collision radius; StartFly picks 1.66 for an airborne holding a box when it sets
		// up collision.
		sphereRadius = 1.33f  ;
    }
    
    /// <summary>
    /// Moves curveCurrentSpeed toward curveTargetSpeed by curveAccel times the frame time and
    /// clamps at the target. For example, current 1, target 0.25, accel 0.5 and a 0.02 s frame give
    /// 0.99.
    /// </summary>
    public virtual void   UpdateSpeed   ()  {
		if ( curveTargetSpeed < curveCurrentSpeed ){
			curveCurrentSpeed -= curveAccel * Time. deltaTime;
			if ( curveCurrentSpeed < curveTargetSpeed )
				curveCurrentSpeed =  curveTargetSpeed ;
		} 
		else if ( curveTargetSpeed > curveCurrentSpeed ){
			curveCurrentSpeed += curveAccel * Time. deltaTime;
			if ( curveCurrentSpeed > curveTargetSpeed )
				curveCurrentSpeed =  curveTargetSpeed ;
		}
	}

    /// <summary>
    /// A time of zero snaps to the target and stops the ramp. Otherwise accel = (target -
    /// curveSpeed*time) / (2*time*time), using the base curveSpeed rather than the current speed:
    /// target 0.25, time 1 and curveSpeed 1 give (0.25-1)/2 = -0.375.
    /// </summary>
    public virtual void SetTargetSpeed(float targetSpeed, float time )
    {
		curveTargetSpeed =  targetSpeed ;
		if ( time == 0 ){
			curveCurrentSpeed = targetSpeed;
			curveAccel = 0;
			return;
		}
		curveAccel =  ( targetSpeed - curveSpeed * time)/ ( 2 * time * time );
	}


    /// <summary>
    /// The dot product with world down adds a gravity-like term: since the samples this class feeds
    /// to AddMeanVelocity are previous minus new position, a descent gives a negative dot and
    /// raises the speed, while a climb lowers it. The result is clamped between the ConstData
    /// limits and applied at once with no ramp. The zero check avoids normalizing a zero vector.
    /// </summary>
    public virtual void   UpdateTargetSpeed   ()  {
		if ( meanVelocity.x!=0 ||  meanVelocity.y !=0) {
		    float dp = Vector3.Dot(Vector3.down, meanVelocity.normalized);
			curveTargetSpeed -=  dp * ConstData.instance.airborneGravityRate *  Time. deltaTime;
            curveTargetSpeed = Mathf.Clamp(curveTargetSpeed, ConstData.instance.airborneMinSpeed, ConstData.instance.airborneMaxSpeed);
			curveCurrentSpeed =  curveTargetSpeed ;
		}
	}
	
    /// <summary>
    /// Eases the right axis 1% per call toward -meanVelocity, the direction of travel, then
    /// rebuilds the rotation from world right; the rate is per call, not per second.
    /// </summary>
    public virtual void   UpdateRotation   ()  {
        Vector2 vel = new Vector2();
        vel.x = Mathf.Lerp(trans.right.x, -meanVelocity.x, 0.01f);
        vel.y = Mathf.Lerp(trans.right.y, -meanVelocity.y, 0.01f);
		trans. rotation = Quaternion. FromToRotation( Vector3. right,  vel );
	}

    /// <summary>
    /// Runs only while root is unset and looks up the named bones; arrowBone is set to the torso,
    /// so arrows are matched against the torso joint.
    /// </summary>
    public virtual void   InitTrans   ()  {
        if (root == null)
        {
            root = trans.Find("Root");
            vikingRoot = root.Find("Viking_Hips_Joint");
            dragonRoot = root.Find("Dragon_Body_Joint");
                
            if (vikingRoot)
            {
                vikingTorso = vikingRoot.Find("Viking_Torso_Joint");
                rightArmTrans = vikingRoot.Find("Viking_R_Arm_Joint");
                rockTrans = rightArmTrans ? rightArmTrans.Find("Stone_Joint") : null;
            }
            wings = dragonRoot.Find("Dragon_Wings_Joint");
            arrowBone = vikingTorso;

            boxRoot = vikingRoot.Find("BoxSurprise");  //box is child of box Root
        }
    }
    
    /// <summary>
    /// With no spawn point assigned, the airborne was placed straight into the map and registers
    /// and spawns itself through VikingSpawnPoint; box carriers use the fixed index 7 and
    /// SpawnAirborneBox.
    /// </summary>
    public override void   Start   ()  {
		if (!spawnPoint){
            InitTrans();
			spawnPoint = VikingSpawnPoint.instance;

            if (!IsBoxCarrier())
            {
			    // when viking is placed in the map, these lines spawns it. 
			    int index = (int)vikingType;
			    VikingSpawnPoint.instance.AddExternalItem( gameObject, index );
			    VikingSpawnPoint.instance.SpawnAirborneWarrior(index, this);
            }
            else
            {
                int index = 7;
                VikingSpawnPoint.instance.AddExternalItem(gameObject, index);
			    VikingSpawnPoint.instance.SpawnAirborneBox(index, this, null);
            }
		}
	}

    
    /// <summary>
    /// Resets per-spawn state, builds the viking slots once, spawns a box when a BoxSurprise bone
    /// exists, and enters WAIT.
    /// </summary>
    public virtual void   Initialize   ( Vector3 airbornePos  ){
        InitTrans   ();
        InitializeAnim();
        InitMatMgr();
            
        if (!sm)
            sm = (SkinnedMeshRenderer)GetComponentInChildren(typeof(SkinnedMeshRenderer));
		// Skinning is skipped while off screen until StartRockDead turns it back on for the
		// falling viking.
		if( sm ) sm.updateWhenOffscreen = false;
		fallingViking = false;
        
        if (vikingRoot)
		    vikingRoot.localPosition = Vector3.zero;
		
		onGround = false;
        
		
        curveCurrentSpeed = 1;

		if(airborneTrans==null){
			Transform stuff = null;
			airborneTrans = transform.Find("Root");
			airborne = airborneTrans.gameObject;
			
			int i = 0;
			int viking=0;
			// Looks for Warrior_01 to Warrior_04 when the limit is 4; the first missing name stops
			// the count, so later children are ignored.
			for( i = 0; i < maxAirborneVikings; i++ ){ 
				stuff = airborneTrans.FindChild("Warrior_0"+(i+1));
				if( !stuff ) break;
				else viking ++;
			}
            
			if( viking > 0 ){
				vikings = new Viking[viking];
				initPos = new Vector3[viking];
				for( i = 0; i < viking; i++ ){ 
					stuff = airborneTrans.FindChild("Warrior_0"+(i+1));
					if( stuff ){
						initPos[i]= stuff.localPosition;
                        Util.DestroyOffspring(stuff.gameObject);
					}
				}
			}
		}
		
		// A carrier that got a box holds no stone, so it never attacks and flies with
		// Flying_NoStone.
		rock = !SpawnBox();   // boxcarrier don't spawn viking

        StartWait();
    }
    public virtual void   SetStandardRock   ()  {
		ClearAlternativeRock();
	}
	
    public virtual void   SetBombRock   ()  {
        SetAlternativeRock(Rock.RockType.ENEMY_BOMB);
	}
    public virtual void SetHiveRock()
    {
        SetAlternativeRock(Rock.RockType.HIVE_ROCK);
	}
	
    /// <summary>
    /// Does nothing without a stone bone. It takes a rock of the given type from the rock manager,
    /// makes it idle and non-projectile, and parents it to the right arm. Hive and bomb rocks get
    /// their own pose; other types keep the position they had.
    /// </summary>
    public virtual void SetAlternativeRock(Rock.RockType  rockType )
    {
        if (rockTrans)
    {
        alternativeRockType = rockType;
		    alternativeRock = SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem(  (int)rockType  ) as Rock ;
		    if( alternativeRock ){
			    alternativeRock.StartIdle();
			    alternativeRock.trans.localScale = Vector3.one;
			    alternativeRock.SetProjectileLayer(false);
			    alternativeRock.trans.parent = rightArmTrans;   
			    Rock.RockType  type = alternativeRock.rockType;
			    if( type ==  Rock.RockType.HIVE_ROCK )
			    {
				    alternativeRock.trans.localPosition = new Vector3 (-0.95f, 1, 0.2f);
				    alternativeRock.trans.localEulerAngles= new Vector3( 0, 180.0f, 33 );
			    }
			    else if( type == Rock.RockType.ENEMY_BOMB ) 
			    {
				    alternativeRock.trans.localPosition = new Vector3 (-1.139174f, 1.186887f, 0.2f);
				    alternativeRock.trans.localEulerAngles= new Vector3( 0, 180.0f, 78 );
			    }
		    }
	    }
	}

    /// <summary>
    /// Impact is set to play additively on layer 2, so it plays over the flight clips; Flying_Away
    /// is limited to the dragon body hierarchy, so it does not drive the viking bones.
    /// </summary>
    public override void   OnAnimReady   ()  {
		AnimationState s = anim[ "Impact" ];
		if( s ){
			s.layer = +2;
			s.blendMode = AnimationBlendMode. Additive;
		}
		s = anim[ "Flying_Away" ];
		if( s && dragonRoot ) s.AddMixingTransform(dragonRoot);
	}
     
    public override void   Clear   ()  {
        base.Clear();
		ClearAirborne();
		
	}
    public virtual void   ClearAlternativeRock   ()  {
        
		if( alternativeRock ){
			alternativeRock.RequestKill();
			alternativeRock = null;
		}
	}
	
    /// <summary>
    /// Resets the object for reuse: wing audio stops, the box is reported wasted and killed, any
    /// alternative rock is killed, and the stone bone scale is restored, since FrameLateUpdate may
    /// have set it to zero.
    /// </summary>
    public virtual void   ClearAirborne   ()  {
        StopWingsLoop();

		attackEnabled = true;
		comboFormation = false;
		SetHoop(null);
        
		if( box ){
			box.OnWastedBox();
			box.RequestKill();
			box = null;
		}
		ClearAlternativeRock();
		if( rockTrans ) rockTrans.localScale = Vector3.one;
		vikingCount = 0;
		DetachArrows ();
		ResetCurveLocomotion();
	}
    /// <summary>
    /// The new viking takes slot vikingCount and starts at the world position of that slot's
    /// Warrior child; calls beyond maxAirborneVikings are ignored.
    /// </summary>
    public virtual void   AddViking   ( Viking viking   ){
 		if( vikingCount >= maxAirborneVikings ) return;
		
		vikings[ vikingCount ] = viking;
		viking.SetAirborne( this, vikingCount, trans.TransformPoint( initPos[vikingCount] ) );
		viking.StartAirborne();
		vikingCount ++;
	}
    /// <summary>
    /// Swap-remove: the last filled slot moves into the freed one. With 3 vikings, removing slot 0
    /// moves slot 2 into slot 0 and leaves a count of 2. The removed viking's link is cleared even
    /// when the count is already zero.
    /// </summary>
    public virtual void   RemoveViking   ( Viking viking   ){
 		if( viking.airborne == this && viking.airborneIndex >= 0 ){
			if( vikingCount > 0 ){
				Viking temp = vikings[ vikingCount-1 ];
				vikings[ viking.airborneIndex ] = temp;
				temp.airborneIndex = viking.airborneIndex;
				
				vikingCount --;
				if( vikingCount <= vikingDropCount ) OnAirborneDown ();
			} 
			viking.airborneIndex = -1;
			viking.airborne = null;
		}
	}
    /// <summary>
    /// For carriers without a box, depthScale is scaled only while slots are assigned and is then
    /// restored. Vikings get consecutive slots from the last one back: newSlot 5 with two vikings
    /// gives vikings[1] slot 5 and vikings[0] slot 6. Nothing changes without SceneDefs.
    /// </summary>
    public override void   SetSlot   ( int newSlot   ){
		if( newSlot != slot ){
            if (SceneDefs.instance)
            {
                float scl = SceneDefs.instance.depthScale;
                if (!box)   // hack for the box carrier airborne: don't use depthscale
                    SceneDefs.instance.depthScale *= ConstData.instance.airborneDepthScaleMult; // hack until we fix the viking depth
                slot = newSlot;
                for (int i = vikingCount - 1; i >= 0; i--)
                    vikings[i].SetSlot(newSlot++);
                SceneDefs.instance.depthScale = scl;
            }
		}
	}
    /// <summary>
    /// Zeroes curve times and last samples, so the next walk starts at the beginning of both
    /// curves.
    /// </summary>
    public virtual void   ResetCurveLocomotion   ()  {
		finalLocomotionPos =  Vector3. zero;
		srcLocomotionValue.x =  0;
		srcLocomotionValue.y =  0;
		srcLocomotionTime =  0;
		targetLocomotionValue.x =  0;
		targetLocomotionValue.y =  0;
		targetLocomotionTime =  0;
	}
    /// <summary>
    /// finalLocomotionPos is set to the same point, so curve deltas accumulate from the new
    /// position.
    /// </summary>
    public virtual void   InitializeTrans   ( Vector3 newPos   ){
		trans.position =  newPos ;
		finalLocomotionPos = newPos;
		trans. rotation =  Quaternion. identity;
	}

    /// <summary>
    /// Empty, so the base root update does nothing here; position comes only from the curve code.
    /// </summary>
    public override void   UpdateRoot   ()  {
        
    }
    
    /// <summary>
    /// Animation events run before the state update, so a state changed by an event is updated in
    /// the same frame.
    /// </summary>
    public override void FrameLateUpdate()
    {
        UpdateMainAnimEvents();

        switch (state)
        {
            case AirborneState.WAIT:
                UpdateWait();
                break;
            case AirborneState.FLY:
                UpdateFly();
                break;
            case AirborneState.ATTACK:
                UpdateAttack();
                break;
            case AirborneState.DEAD:
                UpdateDead();
                break;
            case AirborneState.DROP_DEAD:
                UpdateDropDead();
                break;
            case AirborneState.ABORT_ATTACK:
                UpdateAbortAttack();
                break;
        }
        matMgr.Update();

        UpdateDragonWings();

        // Reads as (rockTrans && !rock) || alternativeRock != null, so the stone bone is hidden
        // after the stone is gone or while an alternative rock is shown.
        if (rockTrans && !rock || alternativeRock != null)
            rockTrans.localScale = new Vector3(0, 0, 0);
    }

    public virtual void StartWait()
    {
        state = AirborneState.WAIT;
        // With a delay of zero or less, UpdateWait starts flying on the next frame.
        waitTimer = delay;
    }

    public virtual void UpdateWait()
    {
        waitTimer -= Time.deltaTime;
        if (waitTimer <= 0)
            StartFly();
    }
    
    /// <summary>
    /// A negative colLayer means collision was never set up, so it is created once on the torso
    /// with a radius chosen by whether a box is held. The final zero-delta UpdateLocomotion samples
    /// the curves at their current time without advancing them, anchored at the current position.
    /// </summary>
    public virtual void StartFly()
    {
        PlayWingsLoop();
		InitializeAnim();
        InitTrans();
        state = AirborneState.FLY;
        if (backwards)
            FaceLeft();
        else
            FaceRight();
        StartFlyStraight();
		if(colLayer<0) {
			sphereRadius = box ? 1.66f : 1.33f;
			InitializeCol(  vikingTorso);
			UpdateAirborneColSector   ();
		}
        finalLocomotionPos = UpdateLocomotion(trans.position, 0);
    }

    public virtual void   StartFlyStraight   ()  {
		flyState = FlyState.FLY_STRAIGHT;
		if( rock ) CrossFade( "Flying_Straight", ConstData.instance.flySateChangeBlendTime );
		else  CrossFade( "Flying_NoStone", ConstData.instance.flySateChangeBlendTime );
	}

    public virtual void   StartFlyDown   ()  {
		flyState = FlyState.FLY_DOWN;
		CrossFade( "Flying_Down", ConstData.instance.flySateChangeBlendTime );
	}

    public virtual void   StartFlyUp   ()  {
		flyState = FlyState.FLY_UP;
		CrossFade( "Flying_Up", ConstData.instance.flySateChangeBlendTime );			
	}
    
    public virtual void   StartFlyIdle   ()  {
		flyState = FlyState.FLY_IDLE;
		CrossFade( "Flying_Idle", ConstData.instance.flySateChangeBlendTime );
	}

    public virtual void   StartFlyBack   ()  {
		flyState = FlyState.FLY_BACK;
		CrossFade( "Flying_Up", ConstData.instance.flySateChangeBlendTime );
	}

	
	
    /// <summary>
    /// Without a stone, Flying_NoStone is always used. Otherwise, because meanVelocity is reversed
    /// travel, the tests in order mean moving left (back), rising, falling, moving right
    /// (straight), and otherwise idle.
    /// </summary>
    public virtual void   UpdateFlyAnimation   ()  {
		if( !rock ){
			if( flyState != FlyState.FLY_STRAIGHT){
				flyState = FlyState.FLY_STRAIGHT;
				CrossFade( "Flying_NoStone", ConstData.instance.flySateChangeBlendTime );
			}
		} else if( meanVelocity.x > 0.1f )
		{
			if( flyState != FlyState.FLY_BACK) StartFlyBack();
		}
		else if( meanVelocity.y < -1 )
		{
			if( flyState != FlyState.FLY_UP  ) StartFlyUp();
		}
		else if( meanVelocity.y > 2 )
		{
			if( flyState != FlyState.FLY_DOWN ) StartFlyDown();
		}
		else if( meanVelocity.x < -0.1f )
		{
			if( flyState != FlyState.FLY_STRAIGHT) StartFlyStraight();
		}
		else if( flyState != FlyState.FLY_IDLE ) StartFlyIdle();
	}

    /// <summary>
    /// The curves advance by curveSpeed*curveCurrentSpeed*deltaTime. CheckCurveEnd may request a
    /// kill, but the rest of the frame still runs.
    /// </summary>
    public virtual void   UpdateFly   ()  {
		finalLocomotionPos = UpdateLocomotion( finalLocomotionPos, curveSpeed * curveCurrentSpeed * Time.deltaTime );
        Vector2 pos = finalLocomotionPos + UpdateOffset();
        CheckCurveEnd(pos.x);
        AddMeanVelocity(trans.position - (Vector3)pos);   //add velocity first before changing trans.position
        trans.position = pos;

		UpdateFlyAnimation();
		UpdateTargetSpeed ();

        UpdateAirborneColSector();
        CheckAttack();
	}

    public virtual float GetAttackDistance()
    {
		return comboFormation ? ConstData.instance.comboFormationAirborneAttackDistance: ConstData.instance.airborneAttackDistance ;
	}

    /// <summary>
    /// Attacks only with the stone held and attacks enabled, once the x distance to the fortress
    /// attack point is under the attack distance, which stays true past that point. Open doors
    /// block the attack unless the hive type was chosen.
    /// </summary>
    public virtual void   CheckAttack   ()  {

        if (rock && attackEnabled)
            if ((Fortress.instance.airborneAttackPos.x - trans.position.x) < GetAttackDistance())
                if (!SceneDefs.instance.openDoors || alternativeRockType == Rock.RockType.HIVE_ROCK)
                    StartAttack();
	}
    
    /// <summary>
    /// Progress along the source curve; it is not clamped and exceeds 1 after the end.
    /// </summary>
    public virtual float   ComputeCurveFactor   (){
        return srcLocomotionTime / srcLocomotion.Length();
    }
    
    /// <summary>
    /// Curves are applied as deltas: each call samples the curve at its stored time and adds the
    /// change since the last sample to newPos. Time then advances by timeDelta*speedFactor, so the
    /// sample uses the time reached on the previous call. speedFactor moves from
    /// curveStartSpeedFactor to curveEndSpeedFactor with progress; at progress 0.4 with factors 1
    /// and 0.5 it is 0.8. The end of the source curve calls OnCurveEnd.
    /// </summary>
    public virtual Vector3 UpdateLocomotion( Vector3 newPos, float timeDelta  ){
        float curveFactor =0;
        
        Vector2 loco;
        Vector2 delta;
        float  speedFactor;
        
        if (srcLocomotion){
            if ( srcLocomotionTime >= srcLocomotion.Length())
            {
                curveFactor = 1;
                speedFactor = curveEndSpeedFactor;
                OnCurveEnd();
            }
            else
            {
                curveFactor = srcLocomotionTime/ srcLocomotion.Length();
                speedFactor =  Mathf.Lerp( curveStartSpeedFactor, curveEndSpeedFactor, curveFactor);
                loco = srcLocomotion.ComputeRootTrans( srcLocomotionTime );
                delta = loco - srcLocomotionValue;
                srcLocomotionPos.x = newPos.x +  delta.x;
                srcLocomotionPos.y = newPos.y +  delta.y;
                srcLocomotionValue = loco;
                srcLocomotionTime +=  timeDelta*speedFactor ;
            }
        }
        else speedFactor = curveStartSpeedFactor;
        
        // The target curve shares the source curve's speedFactor and stops advancing at its own
        // end.
        if ( srcCurveFactor > 0 ){
            if (targetLocomotion)
            {
                if (targetLocomotionTime < targetLocomotion.Length())
                {
                    loco = targetLocomotion.ComputeRootTrans(targetLocomotionTime);
                    delta = loco - targetLocomotionValue;

                    targetLocomotionPos.x = newPos.x + delta.x;
                    targetLocomotionPos.y = newPos.y + delta.y;
                    targetLocomotionValue = loco;
                    targetLocomotionTime += timeDelta * speedFactor;
                }
            }
        }
        
        // Blends the two curve positions: factor 0.25 with source (10,2) and target (12,6) gives
        // (10.5,3).
        if (targetLocomotion)
            newPos = Vector3.Lerp( srcLocomotionPos, targetLocomotionPos, srcCurveFactor);
        else
            newPos = srcLocomotionPos;
        return newPos;
    }
    
    /// <summary>
    /// Progress is source curve time over its length, capped at 1 and taken as 0 without a source
    /// curve, then scaled by targetDeltaMult and clamped. Amplitude, frequency, phase and offset
    /// move from the source values to the target values with it. The sine is driven by progress,
    /// not time: with frequency 2 and phase 0 it runs one full period over the curve, peaking at
    /// progress 0.25.
    /// </summary>
    public virtual Vector3 UpdateOffset
        ()
    {
        float csf;
        if (srcLocomotion)
        {
            float time = srcLocomotionTime;
            if (time >= srcLocomotion.Length())
                csf = 1;
            else
                csf = time / srcLocomotion.Length();
        }

        else
            csf = 0;


        csf = Mathf.Clamp(csf * targetDeltaMult, 0, 1);
        
        float srcSinAmp =  Mathf.Lerp(  srcSinAmplitude,  targetSinAmplitude, csf);
        float srcSinFreq = Mathf.Lerp( srcSinFrequency, targetSinFrequency, csf);
        float srcSinPh =   Mathf.Lerp(   srcSinPhase, targetSinPhase,  csf);
        Vector3 offset = Vector3. Lerp ( srcOffset, targetOffset, csf);
        offset.y +=  srcSinAmp * Mathf.Sin( csf * Mathf.PI * srcSinFreq + srcSinPh );
        
        return offset;
    }

    public virtual void   EnableAttack   ( bool b   ){
        
		attackEnabled  = b;
	}
    public virtual bool   GetAttackEnabled   (){
        
		return attackEnabled;
	}
    /// <summary>
    /// ThrowStone sets the events that later call OnThrowRock and OnAttackEnd.
    /// </summary>
    public virtual void   StartAttack   ()  {
		state = AirborneState.ATTACK;
		ThrowStone(0.1f);
	}

    /// <summary>
    /// Same movement as UpdateFly, but speed ramps through UpdateSpeed, and there is no animation
    /// switching or attack check.
    /// </summary>
    public virtual void   UpdateAttack   ()  {
		finalLocomotionPos = UpdateLocomotion( finalLocomotionPos, curveSpeed * curveCurrentSpeed * Time.deltaTime );
        Vector2 pos = finalLocomotionPos + UpdateOffset();
        CheckCurveEnd(pos.x);

        AddMeanVelocity(trans.position - (Vector3)pos);   //add velocity first before changing trans.position
        trans.position = pos;
		UpdateSpeed();
        UpdateAirborneColSector();
	}
    
    /// <summary>
    /// Animation event; clearing rock makes it act once. A hive aims at a target from
    /// Fortress.ComputeAttackTarget, and other alternative rocks fly from their own position to the
    /// fortress attack point. Without an alternative rock, a new standard rock from the pool is
    /// launched from the stone bone. The alternative rock reference is dropped because the rock now
    /// flies free.
    /// </summary>
    public virtual void   OnThrowRock   (){
		if( rockTrans && rock ){
			rock = false;
			AudioMgr.instance.PlayClip(SoundType.AIRBORNE_ATTACK, trans.position.x );
			AudioMgr.instance.PlayClip(SoundType.AIRBORNE_ATTACK_ROCK, trans.position.x );
			if( alternativeRock ){
				Hive hive = alternativeRock as Hive;
				if (hive != null) {
					hive.attackTarget = Fortress.instance.ComputeAttackTarget ();
					alternativeRock.trans.parent = null;
					alternativeRock.trans.localScale = Vector3.one;
					hive.StartAirborneAttack (rockTrans.position, Fortress.instance.GetAttackTargetPos (hive.attackTarget), ConstData.instance.airborneAttackTime);
					
				} else {
					alternativeRock.trans.parent = null;
					alternativeRock.trans.localScale = Vector3.one;
					alternativeRock.StartAirborneAttack (alternativeRock.trans.position, Fortress.instance.airborneAttackPos, ConstData.instance.airborneAttackTime);
					
				}
				
				alternativeRock = null;
			}
			else {
				Rock r = SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem( (int)Rock.RockType.AIRBORNE_ROCK ) as Rock ; // Normal rock
				if( r ) r.StartAirborneAttack( rockTrans.position, Fortress.instance.airborneAttackPos, ConstData.instance.airborneAttackTime );
			}
		}

	}
    
    /// <summary>
    /// Animation event at the end of the throw clip; returns to normal flight.
    /// </summary>
    public virtual void   OnAttackEnd   ()  {
		state =  AirborneState.FLY;
		StartFlyStraight();
	}
    
    /// <summary>
    /// Only bodies with a BoxSurprise bone get a box, taken from item 0 of the box manager and
    /// carried on that bone.
    /// </summary>
    public virtual bool   SpawnBox   (){
		if( boxRoot ){
            box = SceneDefs.instance.GetMgr((int)MgrType.BOX_MGR).ActivateItem(0) as Box;
			if( box ){
				box.ReInit();
				box.StartCarried(boxRoot);
				return true;
			}	
		}
		return false;
	}

    /// <summary>
    /// Releases the box and picks its sideways speed by where it is. Within 3 units left of the
    /// fortress, or anywhere right of it, the speed makes it land at the fortress x minus
    /// ToFortressOffset: with fortress x 20, offset 1, box x 18 and a predicted fall time of 0.8 s,
    /// that is 1.25. Left of the runner limit it aims just past that limit, capped at 5. Elsewhere
    /// it drifts slightly left.
    /// </summary>
    public virtual void   DropBox   ()  {
		
		if( box ){
			box.StartFalling();
            float floorHeight, viewportYExtents, distX;
			
			Vector3 boxPos = box.transform.position;
			float tfx = Fortress.instance.GetPos().x;
			
			float dist = tfx - boxPos.x;
			
			if (dist < 3.0f)
            {
				// compute vel to throw up to earth
				
				floorHeight = SceneDefs.instance.GetFloorHeight (boxPos.x);
				viewportYExtents = 0;

				float time = Arrow.PredictTime2Height(floorHeight, boxPos.y, viewportYExtents, true, -SimplePhysicObj.g_SimplePhysicObjGravity);
													
					// A fall time of zero or less gives a fixed leftward push instead.
					if(  time > 0) {
						
						
						distX = (tfx-box.ToFortressOffset()) - boxPos.x;
						distX /= time;
						box.rigidbody.velocity = new Vector3 ( distX, box.rigidbody.velocity.y, box.rigidbody.velocity.z);
					}
				else {
							box.rigidbody.velocity = new Vector3 ( -5.0f, box.rigidbody.velocity.y, box.rigidbody.velocity.z);			
					}
			} else if (boxPos.x < SceneDefs.instance.GetMinRunnerX()) {
				floorHeight = SceneDefs.instance.GetFloorHeight(SceneDefs.instance.GetFloorHeight(SceneDefs.instance.GetMinRunnerX()));
				viewportYExtents = 0;
				float time = Arrow.PredictTime2Height(floorHeight, ( boxPos.y ), viewportYExtents, true, -SimplePhysicObj.g_SimplePhysicObjGravity);				
				if(  time > 0) {
					distX = (SceneDefs.instance.GetMinRunnerX()+0.5f- boxPos.x)  / time;
					distX = Mathf.Min( distX, 5 );
					box.rigidbody.velocity = new Vector3 ( distX, box.rigidbody.velocity.y, box.rigidbody.velocity.z);
				}
				else {
							box.rigidbody.velocity = new Vector3 ( 5.0f, box.rigidbody.velocity.y, box.rigidbody.velocity.z);			
					}
			

			} else {
                float distX2 = UnityEngine.Random.Range(-0.5f, 0.0f);
                box.rigidbody.velocity = new Vector3(distX2, box.rigidbody.velocity.y, box.rigidbody.velocity.z);
			}
			
			// The upward speed is then replaced by a random 3 to 4, and a random spin is added
			// before the box is let go.
			float velY = UnityEngine.Random.Range( 3.0f, 4.0f );
			box.rigidbody.velocity = new Vector3(  box.rigidbody.velocity.x, velY, box.rigidbody.velocity.z );
			box.boxRigidBody.AddTorque(new Vector3(0, 0, Random.Range(-100, 100)));
			box = null;
		}
	}
    
    /// <summary>
    /// Guarded so it runs once per death. It releases the hoop, drops the box, records the dragon
    /// bone for UpdateDead, tells each viking still linked here that its carrier is down, removes
    /// collision, counts the kill, then starts the base death.
    /// </summary>
    public virtual void   StartDead   ()  {
        
		if( state != AirborneState.DEAD ){
			state = AirborneState.DEAD;
			ReleaseHoop();
			DropBox();
			prevDragonPos = dragonRoot.position;
			
			for( int i = 0; i < vikingCount; i++ )
				if( vikings[i].airborne == this ) vikings[i].OnAirborneDown();
			vikingCount = 0;
			
			DestroyCol();
            SaveData.instance.CurrentProfile().AddKillCount((int)Profile.Stat.CS_AIRBORNE_KILLED);			
			StartCharDead();
		}
	}

    /// <summary>
    /// Fire and nuke damage try a burning death and fall back to DieOnDragon if no fire effect is
    /// available. vikingOffScreen is set because the viking stays on the dragon, so only the root
    /// needs to leave. FadeKill is scheduled at clip length times speed, minus the fade time, minus
    /// 2.75 s: a 6 s clip at speed 1 with a 1 s fade gives 2.25 s.
    /// </summary>
    public virtual void   StartArrowDead   (Character.DamageType  damageType   ){
		StartDead();
			
		switch( damageType ){
		case Character.DamageType.FIRE: case Character.DamageType.NUKE:
			if( !StartBurningDeath() )
				DieOnDragon(0.1f);
			break;
		default:
			DieOnDragon(0.1f);
			break;
		}
        		  
		SetTargetSpeed( 0.25f, 1 );
		currentMainAnimState.speed = Random.Range( 0.85f, 1.15f );		
		dieOnDragonTimer = Random.Range( 0.5f, 4.0f );		
		vikingOffScreen = true;
		rootOffScreen = false;
		Invoke("FadeKill",  (
							currentMainAnimState ? currentMainAnimState.clip.length * currentMainAnimState.speed : 0 )
							- MaterialFadeMgr.fadeOutTime - 2.75f );
	}

    /// <summary>
    /// Knocks the viking off: the impact direction is clamped to ±10 per axis, a random 6 to 8 is
    /// added upward and the result floored at 0, and z is set to 20. An impact of (-3,-12) with a
    /// roll of 7 gives (-3,0,20). While the viking falls, dieOnDragonTimer is not counted, and the
    /// DieByStone end event leads to DROP_DEAD.
    /// </summary>
    public virtual void   StartRockDead   ( Vector3 impactDir,  Character.DamageType damageType   ){
		StartDead();
        DieByStone(0.1f);
		SetTargetSpeed( 0, 0 );
		DetachArrows();
		currentMainAnimState.speed = Random.Range( 0.85f, 1.15f );		

		dieOnDragonTimer = 3.22f;
		vikingRootVel.x = Mathf.Clamp( impactDir.x, -10, 10 );
		vikingRootVel.y = Mathf.Max( Mathf.Clamp( impactDir.y, -10, 10 )  + Random.Range( 6.0f, 8.0f ), 0);
		vikingRootVel.z = 20;			
		vikingFallOffset = vikingRoot.position;
		fallingViking = true;
		vikingRoot.position = vikingFallOffset;
		vikingOffScreen = false;
		rootOffScreen = false;
		if( sm ) sm.updateWhenOffscreen = true;
		OnDropRock();
		Invoke("FadeKill",  (
							currentMainAnimState ? currentMainAnimState.clip.length * currentMainAnimState.speed : 0 )
							- MaterialFadeMgr.fadeOutTime - 1.0f );
	}
	
    /// <summary>
    /// Keeps following the curves while dying, but takes the motion sample from the dragon bone's
    /// movement (previous minus current) instead of updating the collision sector. Later DROP_DEAD
    /// motion therefore continues the animated body movement.
    /// </summary>
    public virtual void   UpdateDead   ()  {
		float delta = Time.deltaTime;
		
		if( fallingViking ) UpdateVikingFall();
		
		finalLocomotionPos = UpdateLocomotion( finalLocomotionPos, curveSpeed * curveCurrentSpeed * delta );
		Vector3 newPos = finalLocomotionPos + UpdateOffset();
		
		trans.position = newPos;
						
		// skip UpdateAirborneColSector() and instead update using dragon position delta
		dragonRootDelta = new Vector3( prevDragonPos.x-dragonRoot.position.x, prevDragonPos.y-dragonRoot.position.y, 0 );
		prevDragonPos = dragonRoot.position;
		
		AddMeanVelocity(dragonRootDelta);   //add velocity first before changing trans.position
		
		UpdateSpeed();
		
		if( !fallingViking ){
			dieOnDragonTimer -= delta;
			if( dieOnDragonTimer < 0 )
				StartDropDead();
		}
	}
    
    /// <summary>
    /// Drops whatever is in the hand: the alternative rock is detached and falls, or a pooled
    /// standard rock falls from the stone bone if the stone is still held.
    /// </summary>
    public virtual void   OnDropRock   (){
		if( alternativeRock ){
			alternativeRock.trans.parent = null;
			alternativeRock.StartAirborneDrop( rockTrans.position  );
			alternativeRock = null;
		} else if (rock && rockTrans) {
			Rock r = SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem( (int)Rock.RockType.AIRBORNE_ROCK ) as Rock ; // Normal rock
			if( r ) r.StartAirborneDrop( rockTrans.position );
		}
	}

    public virtual void   StartDropDead   ()  {
		state = AirborneState.DROP_DEAD;
		// Negating the reversed-travel mean velocity keeps the dragon moving the way it was
		// moving.
		dropDeadVel = new Vector3( -meanVelocity.x, -meanVelocity.y, 0 );
		rootOffScreen = false;
	}

    public virtual void   UpdateDropDead   ()  {
		float delta = Time.deltaTime;
		if( rootOffScreen ){
			if( !fallingViking || vikingOffScreen ) RequestKill();
		}
		else {
			// Vertical speed grows by 4.9 per second up to 5, so the dead dragon drifts upward
			// until it leaves the scene.
			dropDeadVel.y += delta * 9.8f *0.5f;
			if( dropDeadVel.y > 5 ) dropDeadVel.y = 5;
			if( UpdateDropDead(trans, dropDeadVel )){
				rootOffScreen = true;
				if( vikingOffScreen ) RequestKill();
			}
		}
		if( fallingViking ) UpdateVikingFall();
	}
    
    /// <summary>
    /// Moves the knocked-off viking under 19.6 units per second squared of downward acceleration.
    /// Once it is off screen it stays pinned at its last position. Going 10 units past either side
    /// ends it, and so does dropping more than 2 units below the floor height at its x.
    /// </summary>
    public virtual void   UpdateVikingFall   ()  {
		if( vikingOffScreen ){
			vikingRoot.position = vikingFallOffset;
			return;
		}
		
		float delta = Time.deltaTime;
		{
			vikingRootVel.y -= delta * 9.8f * 2;
			vikingFallOffset.x += vikingRootVel.x * delta;
			vikingFallOffset.y += vikingRootVel.y * delta;
			vikingFallOffset.z += vikingRootVel.z * delta;
			
			vikingRoot.position = vikingFallOffset;
			if( vikingRoot.position.x < SceneDefs.instance.vMinScene.x - 10 || vikingRoot.position.x > SceneDefs.instance.vMaxScene.x + 10 ){
				vikingOffScreen = true;
				if( rootOffScreen ) RequestKill();
			}
		}
        if (!vikingOffScreen)
        {
            float fh = SceneDefs.instance.GetFloorHeight(vikingRoot.position.x);
            if (fh - vikingRoot.position.y > 2)
                OnFallingVikingCrash();
        }
	}
	
    /// <summary>
    /// Puts a dust effect 2 units above the viking's position and treats the viking as gone,
    /// killing the airborne if the dragon already left.
    /// </summary>
    public virtual void OnFallingVikingCrash()
    {

        SwarmItem vik = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.BIG_DUST);
        if (vik)
        {
            vik.transform.position = vikingRoot.position;
            float fh2 = vik.transform.position.y + 2;
            Vector3 p = vik.transform.position;
            p.y = fh2;
            vik.transform.position = p;
        }
        vikingOffScreen = true;
        if (rootOffScreen)
            RequestKill();
    }

    /// <summary>
    /// Moves the transform by velocity times frame time, feeds the previous-minus-new sample, and
    /// returns true once the position is 8 above the scene top or 10 beyond either side.
    /// </summary>
    public virtual bool   UpdateDropDead   ( Transform transTarget, Vector3  targetVel   ){
		float delta = Time.deltaTime;
		Vector3 p;
		p.x = transTarget.position.x + targetVel.x*delta;
		p.y = transTarget.position.y + targetVel.y*delta;
		p.z = transTarget.position.z + targetVel.z*delta;
        AddMeanVelocity(new Vector3(transTarget.position.x - p.x, transTarget.position.y - p.y, 0));

        transTarget.position = p;
        
		return transTarget.position.y >= SceneDefs.instance.vMaxScene.y + 8
				|| ( transTarget.position.x < SceneDefs.instance.vMinScene.x - 10 || transTarget.position.x > SceneDefs.instance.vMaxScene.x + 10 );
	}
    
    /// <summary>
    /// Forces the vertical speed upward; UpdateAbortAttack then speeds the rise up by 9.8 per
    /// second, capped at 20, and kills the airborne as soon as it leaves the scene.
    /// </summary>
    public virtual void   StartAbortAttack   ()  {
		state = AirborneState.ABORT_ATTACK;
		dropDeadVel = new Vector3( -meanVelocity.x, Mathf.Abs(meanVelocity.y), 0 );
		rootOffScreen = false;
	}
    
    public virtual void   UpdateAbortAttack   ()  {
		float delta = Time.deltaTime;
		if( !rootOffScreen ){
			dropDeadVel.y += delta * 9.8f *1;
			if( dropDeadVel.y > 20 ) dropDeadVel.y = 20;
			if( UpdateDropDead(trans, dropDeadVel )){
				rootOffScreen = true;
				RequestKill();
			}
		}
		
	}

    /// <summary>
    /// Reached from RemoveViking when too few vikings remain.
    /// </summary>
    public virtual void OnAirborneDown()
    {
		StartDead();
	}

    /// <summary>
    /// Escape: records the stat, reports the escape, requests the kill and drops the hoop.
    /// </summary>
    public virtual void OnCurveEnd()
    {
		if (SceneDefs.instance != null)
			SceneDefs.instance.AddTransientStat(Profile.TransientStat.AIRBORNE_ESCAPE, 1);
		OnCharEscape();
		RequestKill();
		SetHoop(null);
	}
    
    /// <summary>
    /// The base overload decides whether the sphere was hit at all. On a hit, sticky arrows are
    /// parented to the torso at a fixed spot with a random tilt, and other arrows ricochet. With
    /// this class's OnArrowHit(Arrow) and OnHitCommon, the false branch comes only from a box
    /// carrier, which that call has already killed.
    /// </summary>
    public override bool OnArrowHit(Arrow arrow, SphereRayHit sphereHit)
    {
        if (IsBoxCarrier())
            AudioMgr.instance.PlayClip(SoundType.DRAGON_SOLO_HURT, trans.position.x);
        else
            AudioMgr.instance.PlayArrowImpactVsChar(trans.position.x);
        if (base.OnArrowHit(arrow, sphereHit))
        {
            if (OnArrowHit(arrow) && vikingTorso != null)
            {
                if (arrow.Sticky())
                {
                    arrow.trans.parent = vikingTorso;
                    arrow.trans.localPosition = new Vector3(-0.8f, 0, 0.25f);
                    Vector3 euler = arrow.trans.localEulerAngles;
                    euler.z = Random.Range(-20, 20);
                    arrow.trans.localEulerAngles = euler;
                }
                else
                    arrow.StartRicochet(sphereHit.point, sphereHit.point);
                return true;
            }
            else
            {
                arrow.StartRicochet(sphereHit.point, sphereHit.point, false);
                return false;
            }
        }

        else
        {
            // just hits the arrow, don't do anything
            return false;
        }
    }

    /// <summary>
    /// Rocks not owned by the player do nothing. Player rocks with no character damage explode, and
    /// enrage first if they are enraging. A burning rock counts as fire damage. Box carriers take
    /// the arrow-death path; others credit the kill to the rock and are knocked off their dragon.
    /// </summary>
    public override void Crush(Rock pRock, Vector3 impactDir)
    {
        CheckTint(pRock);
        if (pRock)
        {
            if (pRock.rockOwner != Rock.RockOwner.PLAYER)
                return;

            if (pRock.CharDamageMultiplier() <= 0 && pRock)
            {
                if (pRock.enraging)
                    Enrage();
                pRock.Explode(false);
                return;
            }
        }

        Character.DamageType damageType = pRock && pRock.burning ? Character.DamageType.FIRE : Character.DamageType.IMPACT;

        if (box)
        {
            AudioMgr.instance.PlayClip(SoundType.DRAGON_SOLO_HURT, trans.position.x);
            StartArrowDead(damageType);
        }
        else
        {

						pRock.AddAirborneKill();
            StartRockDead(impactDir, damageType);
        }
		
    }

    /// <summary>
    /// A factor of 1 leaves arrow damage unchanged.
    /// </summary>
    public override float ComputeArmorFactor()
    {
        return 1.0f;
    }

    /// <summary>
    /// A box carrier dies on any arrow hit. Otherwise the damage is the ConstData base times the
    /// arrow's multiplier and the armor factor. armor below zero afterwards means this hit killed
    /// it, which is reported to SceneDefs.
    /// </summary>
    public override bool OnArrowHit(Arrow pArrow)
    { 
        if( box )
        {
            StartArrowDead(pArrow.GetDamageType());
            return false;
        }
        
        bool bAlive = OnHitCommon(ConstData.instance.arrowBaseDamage * pArrow.arrowDamageMult * ComputeArmorFactor(), pArrow.velocity.normalized, pArrow.GetDamageType());
        if (armor < 0)
            SceneDefs.instance.OnArrowKill(trans.position, pArrow);
        return bAlive;
    }
    /// <summary>
    /// Health above zero plays the additive Impact clip. Otherwise armor is set to -1 so IsAlive
    /// turns false, and the arrow-death path runs: armor 1 hit for 1 reaches 0 and dies. Both
    /// branches return true.
    /// </summary>
    public override bool   OnHitCommon   ( float   damage ,  Vector3  hitVel,  Character.DamageType  damageType ){
        matMgr.StartHighlight();
		armor -= damage;
		if( armor > 0 ){
			PlaySecondaryAnim( "Impact", 0.1f );
			return true;
		}
		else {
			armor = -1;
			StartArrowDead(damageType);
			return true;
		}
	}

    public override bool IsAlive()
    {
		return armor >= 0;
	}
    /// <summary>
    /// End event of the DieByStone or DieOnDragon clip. With the viking knocked off, the dragon
    /// flies away into DROP_DEAD; otherwise the death loop plays and the speed is given a new ramp.
    /// </summary>
    public virtual void   OnDieOnDragonEnd   (){
		if( fallingViking  ) {
			CrossFade( "Flying_Away", 0.1f );
			StartDropDead();
		} else {
			CrossFade( "DieOnDragon_Loop", 0.05f );
			SetTargetSpeed( 1, 2 );
		}
	}
    public virtual void   UpdateAirborneColSector   ()  {
        Vector3 projected = InputMgr.instance.GetProjectedPos(vikingTorso.position, 0);
        UpdateColSector(projected);
	}
    /// <summary>
    /// Flips the wing pose every 30 ms. The interval is added to the leftover timer, so time
    /// carries over, but the pose flips at most once per frame.
    /// </summary>
    public virtual void   UpdateDragonWings   ()  {
		// just toggle between switching the bones's euler directly
		wingTimer -= Time.deltaTime;
		if( wingTimer <=0 ){
			wingTimer += 0.030f;
			wingState =! wingState;
		}
		if( wingState ) wings.localEulerAngles = new Vector3(  180, 0,25);
		else  wings.localEulerAngles = new Vector3(  0, 0,0);
	}
    public override  bool  HomingEnabled   (){
        return false;
    }
    /// <summary>
    /// Predicts a future position by advancing source curve time by the scaled lead time, sampling
    /// without advancing, and then restoring the saved samples and time. Past the curve's end it
    /// uses the current position, which avoids triggering OnCurveEnd. UpdateOffset runs before the
    /// time is restored, so the offset is the future one. The point is raised 0.7 units, given the
    /// torso's depth and projected.
    /// </summary>
    public override Vector3   PredictPos   (  float timeToTarget   ){
		// push the locomotion into the calculation 
        timeToTarget *= curveSpeed * curveCurrentSpeed;
		Vector2 srcLocomotionValue2 = srcLocomotionValue;
		Vector3 srcLocomotionPos2 = srcLocomotionPos ;
		Vector2 targetLocomotionValue2 = targetLocomotionValue;
		Vector3 targetLocomotionPos2 = targetLocomotionPos;
		srcLocomotionTime += timeToTarget;
        Vector3 futurePos = (srcLocomotion && srcLocomotionTime >= srcLocomotion.Length()) ? finalLocomotionPos : UpdateLocomotion(finalLocomotionPos, 0);
        srcLocomotionValue = srcLocomotionValue2;
        srcLocomotionPos = srcLocomotionPos2;
        targetLocomotionValue = targetLocomotionValue2;
        targetLocomotionPos = targetLocomotionPos2;
		Vector3 pos = futurePos+ UpdateOffset();
			
		srcLocomotionTime -= timeToTarget;
		return InputMgr.instance. GetProjectedPos( new Vector3( pos.x, pos.y+0.7f, vikingTorso.position.z), 0);
	}
    public override Vector3   GetAttackPos   (){
		return InputMgr.instance. GetProjectedPos(vikingTorso.position,0);
	}
    public virtual Viking   GetViking   ( int   i    ){
		
		return vikings[i];
	}
    /// <summary>
    /// The number of slots found in Initialize, not the number filled.
    /// </summary>
    public virtual int   GetVikingCapacity   (){
		
		return vikings.Length;
	}
    /// <summary>
    /// Only the x distance is tested against the radius. The position is recorded while the target
    /// array has room. Box carriers just die. Other hits fly mostly upward, faster the farther out
    /// they are: radius 4 and dx 2 give direction (2,10) normalized times 0.6*1.5*4, about
    /// (0.71,3.53).
    /// </summary>
    public override void   ProcessBolt   ( BoltData data   ){
        float dx = trans.position.x - data.pos.x;
        float adx = Mathf.Abs(dx);
        if (adx < data.radius)
        {
            if (data.targetCount < data.target.Length)
                data.target[data.targetCount++] = trans.position;
            if (box)
                StartDead();
            else
            {	// randomize the directional vel
                float relFactor = adx / data.radius;
                Vector3 relPos = new Vector3(dx, 10, 0);
                Vector2 vel = relPos.normalized * (relFactor + 0.1f) * explosionFlySpeed * data.radius;

                StartRockDead(vel, Character.DamageType.ELECTRICITY);
                data.killCount++;
            }
        }
    }

    

    /// <summary>
    /// Uses squared distances, so relFactor is 1 at the centre and 0 at the edge, and the speed
    /// scales with the squared radius. sqrRadius 9 and sqrDist 4 give about 0.656*1.5*9 ≈ 8.85 away
    /// from the centre, before StartRockDead clamps it.
    /// </summary>
    public override void ProcessExplosion(ExplosionData data)
    {
        Vector2 d = trans.position - data.pos;
        float sqrDist = d.sqrMagnitude;
        if (sqrDist < data.sqrRadius)
        {
            if (box)
                StartDead();
            else
            {	// randomize the directional vel
                float relFactor = (data.sqrRadius - sqrDist) / data.sqrRadius;
                Vector2 vel = d.normalized * (relFactor + 0.1f) * explosionFlySpeed * data.sqrRadius;
                StartRockDead(vel, data.burning ? Character.DamageType.FIRE : Character.DamageType.IMPACT);
                data.killCount++;
            }
        }
    }
    public override  bool   CanBeBurned   (){
        return false;
    }
    /// <summary>
    /// OnDieOnDragonEnd fires at the clip's length.
    /// </summary>
    public virtual void   DieByStone   ( float blend   ){
		AudioMgr.instance.PlayClip(SoundType.DRAGON_ROCK_KILL, trans.position.x);
		CrossFade( "DieByStone", blend );
		SetMainEvent( OnDieOnDragonEnd, currentAnimState.state.clip.length );
	}
    /// <summary>
    /// The rock is dropped 0.133 s in, and the clip-end handler runs at 3.333 s.
    /// </summary>
    public virtual void   DieOnDragon   ( float blend   ){
		CrossFade( "DieOnDragon", blend );
		SetMainEventData( new IBltFunction[]{OnDropRock, OnDieOnDragonEnd}, new float[] { 0.133333f, 3.33333f } );
	}
    /// <summary>
    /// The stone is released 0.533 s in, and flight resumes at the clip's end.
    /// </summary>
    public virtual void   ThrowStone   ( float blend   ){
		CrossFade( "ThrowStone", blend );
		SetMainEventData( new IBltFunction[]{OnThrowRock, OnAttackEnd}, new float[]{ 0.533333f, currentAnimState.state.clip.length } );
	}
    /// <summary>
    /// Any type other than the two airborne warriors gets the strong-warrior bonus.
    /// </summary>
    public override int   GetPoints   (){
        
        int basePoints = base.GetPoints();
		switch(vikingType){
		case VikingSpawnPoint.VikingType.REGULAR_AIRBORNE_WARRIOR:
			return basePoints + ConstData.instance.regularAirborneKillPoints;
		case VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR:
			return basePoints + ConstData.instance.strongAirborneKillPoints;
		default:
            return basePoints + ConstData.instance.strongAirborneKillPoints;
		}
	}
	
    /// <summary>
    /// Replacing a hoop kills the previous one; ReleaseHoop instead lets the current hoop go
    /// without killing it.
    /// </summary>
    public virtual void  SetHoop(Hoop  _hoop) {
		if( _hoop!=hoop ){
			if( hoop ) hoop.Kill();
			hoop = _hoop;
		}
	}
    public virtual void  ReleaseHoop() {
		if( hoop ){
			hoop.OnRelease();
			hoop = null;
		}
	}
    
    /// <summary>
    /// Adds a body only when none exists: kinematic, without gravity, with rotation and z frozen so
    /// it stays in the play plane.
    /// </summary>
    public virtual Rigidbody CreateHandleRigidbody (){
		Rigidbody rb = GetHandleRigidbody();
		if( rb == null ){
				rb = gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
				if( rb != null ){
				rb.useGravity = false;
				rb.isKinematic = true;
				rb.mass = 1.0f;
                rb.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
				return rb;
			}
		}
		return rb;
	}
 	
    public virtual Rigidbody   GetHandleRigidbody   (){
		return rigidbody;
	}
    public virtual void   OnHoop   (){
		ReleaseHoop();
	}
    
    public override VikingSpawnPoint.VikingType GetVikingType (){
		return vikingType;
	}
    
    /// <summary>
    /// Acts once. Doubling curveSpeed speeds up curve travel and also changes later SetTargetSpeed
    /// ramps. It then records stats and attaches the rage effect with a fixed pose.
    /// </summary>
    public override bool   Enrage   (){
		if( !angry ){
			curveSpeed *= 2;
			angry = true;
			SceneDefs.instance.AddTransientStat(Profile.TransientStat.AIRBORNE_ENRAGED, 1);
            SceneDefs.instance.AddTransientStat(Profile.TransientStat.VIKING_RAGE, 1);
			SpawnRageFx();
			if( angryFx != null ){
				AudioMgr.instance.PlayClip(SoundType.FURIOUS, trans.position.x );
				angryFx.transform.parent = trans;
				angryFx.transform.localPosition = new Vector3( 0.7f, 1.8f, 0 );
				angryFx.transform.localEulerAngles = new Vector3(0,0,-11);
				angryFx.transform.localScale = Vector3.one;
			}
			return true;
		}
		return false;
	}
    
    /// <summary>
    /// Box carriers own a loop attached to their transform; others join the shared group loop
    /// through the static counter.
    /// </summary>
    public virtual void   PlayWingsLoop   (){
        if (IsBoxCarrier())
        {
		    if ( loopIndex < 0 )
				loopIndex = AudioMgr.instance.PlayLoop(SoundType.DRAGON_SOLO, trans );
        }
        else
            AddAirborne ();
	}
    public virtual void   StopWingsLoop   (){
        if (!IsBoxCarrier())
            RemoveAirborne ();
		if( loopIndex >= 0 ){
			if(AudioMgr.instance!=null) AudioMgr.instance.StopLoop(loopIndex);
			loopIndex = -1;
		}
	}
    
    /// <summary>
    /// Returns true only for the call that starts the group loop.
    /// </summary>
    static public  bool   AddAirborne   (){
		totalAirborneCount ++;
		if( totalAirborneCount == 1 ){
			 PlayGroupLoop();
			 return true;
		}
		return false;
	}
	
    /// <summary>
    /// Returns true for any call that leaves the count at zero or below, which stops the loop.
    /// </summary>
    static public  bool   RemoveAirborne   (){
		totalAirborneCount --;
		if( totalAirborneCount <= 0 ){
			 StopGroupLoop();
			 return true;
		}
		return false;
	}
	
    static public  void   PlayGroupLoop   (){
		if( airborneGroupIndex < 0 )
			airborneGroupIndex = AudioMgr.instance.PlayLoop(SoundType.DRAGON_SOLO);
	}
	
    static public  void   StopGroupLoop   (){
		if( airborneGroupIndex >= 0 ){
			if(AudioMgr.instance!=null) AudioMgr.instance.StopLoop(airborneGroupIndex);
			airborneGroupIndex = -1;
		}
	}
    public override bool IsValidBerserkerTarget()
    {
        bool isValid = base.IsValidBerserkerTarget();
        if (isValid)
        {
            // for box airborne, just berserk the box instead
            isValid = !IsBoxCarrier();
        }
        return isValid;
    }
    /// <summary>
    /// Depends on the BoxSurprise bone, not on holding a box, so it stays true after DropBox.
    /// </summary>
    public virtual bool IsBoxCarrier()
    {
        return boxRoot != null;
    }

    /// <summary>
    /// The escape line is the larger of the scene's right edge plus 3.5 and the fortress x plus 20:
    /// edge 15 and fortress 10 give 30. Box carriers never escape this way.
    /// </summary>
    public virtual bool CheckCurveEnd(float newPosX)
    {
        float max = Mathf.Max(SceneDefs.instance.vMaxScene.x + 3.5f, Fortress.instance.GetPos().x + 20.0f);
        if ((!IsBoxCarrier()) && (newPosX > max))
        {
            OnCurveEnd();
            return true;
        }
        return false;
    }
    public override float GetBurnOutTime()
    {
        return 0.5f;
    }
    /// <summary>
    /// Burning damage goes through OnHitCommon as fire from the left; it always returns false.
    /// </summary>
    public override bool OnBurn(float damage)
    {
        OnHitCommon(damage, Vector3.left, Character.DamageType.FIRE);
        return false;
    }
    /// <summary>
    /// Box carriers are excluded, and without a fire effect it returns false so the caller uses
    /// DieOnDragon. Otherwise it drops the stone, cancels the scheduled FadeKill and calls it at
    /// once, and parents a burnout effect to the root.
    /// </summary>
    public virtual bool StartBurningDeath()
    {
        if ((IsBoxCarrier()))   // no effect on box carrier
            return false;

        SwarmItem i = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.FIRE_VIKING);
        if (i != null)
        {
            if (rock)   // drop rock
            {
                OnDropRock();
                rock = false;
            }
            PlaySecondaryAnim("Impact", 0.1f);
            CancelInvoke("FadeKill");
            burnt = true;

            FadeKill(); // this kills the airborne

            i.transform.position = trans.position;
            i = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.BURNOUT);
            if (i != null)
            {
                AudioMgr.instance.PlayClip(SoundType.BURNOUT, trans.position.x);  //only afterburn play sound
                i.transform.parent = root;
                i.transform.localPosition = new Vector3(0, 1, 0);
            }
            return true;	// death by burn
        }
        return false;
    }

    /// <summary>
    /// Zero removes this enemy from the pan-attack weighting.
    /// </summary>
    public override float PanAttackHeuristicMult()
    {
        return 0.0f;
    }
}

/*
 * Drives a pig-shaped rock through a small state machine: running along the sampled ground,
 * jumping or falling under its own gravity, rolling under physics until it can stand, and a dying
 * arc. FrameUpdate dispatches on pigState before the base rock update, and the Start methods
 * switch states. Ground collisions enter ROLL, a recovered roll or a landed jump re-enters RUN,
 * and hits on characters, vehicle contact or an arrow lead to DEAD through StartDead. speedMult,
 * currentSpeed and jumpVel carry motion between these states.
 */
using UnityEngine;
[System.Serializable]
public class Pig : Rock {
	[System.NonSerialized] 	
	public static int g_pigCounter;
	private Animation anim;
	private Transform pig;
	public float speedMult = 1.0f;

	[System.NonSerialized] 	
	public static float g_pigGravity = 9.8f * 2.0f;
	private bool pigOnGround;
	/// <summary>
	/// Set to maxInvulnerabilityTime by StartRun and counted down in UpdateRun; CheckAttack slows
	/// the pig only after it drops below zero.
	/// </summary>
	private float invulnerabilityTime;
	[System.NonSerialized] 	
	public static float g_minBalanceTTL = 8.0f;
	[HideInInspector]
	public Pig.PigState pigState = PigState.NONE;
	/// <summary>
	/// Its sign is the run direction, and StartRun rewrites that sign each time from the pig's side
	/// of the fortress.
	/// </summary>
	public float MovSpeed = -10;
	[System.NonSerialized] 	
	public static float g_pigRamDamage = 10f;
	[System.NonSerialized] 	
	public static float maxInvulnerabilityTime = 1.0f;
	public float heightOffset = 0.75f;
	private float MaxSpeed = 10;
	/// <summary>
	/// Eased toward targetSpeed each run frame, so slopes change speed gradually; it also scales
	/// jump and death velocities.
	/// </summary>
	private float currentSpeed = 1.0f;
	private float targetSpeed = 1.0f;
	private float movingSpeed;
	private Vector3 currentVelocity = new Vector3(0, 0, 0);
	private float NormalSmooth = 8;
	// Use this for initialization
	public override void  Start (){
		base.Start();
		// The transform is captured before registering with the rock manager and written back
		// afterwards, so the pig keeps its scene placement whatever registration does to it.
		if (_swarmItemManager == null) {
			Vector3 oldPos = this.transform.position;
			Quaternion oldRot = this.transform.rotation;
			Vector3 oldScale = this.transform.localScale;
			Transform oldParent = this.transform.parent;
			
			_swarmItemManager = SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR);
			_swarmItemManager.AddExternalItem(gameObject, 8);
			this.transform.position = oldPos;
			this.transform.rotation = oldRot;
			this.transform.localScale = oldScale;
			this.transform.parent = oldParent;
			
			StartRun();
		}
	}
	
	public override void  Clear (){
		base.Clear();
		ClearPig();
	}
	
	public virtual void  ClearPig (){
		pigOnGround = false;
		pigState = PigState.NONE;	
		speedMult = 1.0f;
		if(GlobalObj.instance)
			gameObject.layer = GlobalObj.instance.projectilesLayer;
		
		// Zeroing the centre of mass height undoes the lowering that UpdateRoll applies.
		if (rigidbody)
			rigidbody.centerOfMass = new Vector3(rigidbody.centerOfMass.x, 0, rigidbody.centerOfMass.z);
		
		MaxSpeed = 10; //default max speed is 10
		currentSpeed = 1;
		targetSpeed = 1;
		movingSpeed = 0;
	}

	public override void  Recycle (){
		base.Recycle();
		RecyclePig();
	}
	
	public virtual void  RecyclePig (){
		this.ReInit();	
	}
	
	public override void  OnCollisionEnter (Collision collision){
		base.OnCollisionEnter(collision);
		// Ground contact halves the current velocity and hands the pig to physics in ROLL.
		if(collision.gameObject.layer == GlobalObj.instance.groundLayer) {
			pigOnGround = true;
			rigidbody.velocity = rigidbody.velocity*0.5f;
			StartRoll();
		}
	}
	
	public override void OnCollisionStay (Collision collision){
		if(collision.gameObject.layer == GlobalObj.instance.groundLayer)
			pigOnGround = true;
	}
	
	public override void  OnObjTriggerEnter (GameObject other){
		base.OnObjTriggerEnter(other);
	}
	
	
	/// <summary>
	/// Returning false reports the hit as not consumed; the pig dies only if RockCanExplode allows
	/// it.
	/// </summary>
	public override bool OnArrowHit(Arrow arrow, SphereRayHit sphereHit){
		AudioMgr.instance.PlayArrowImpactThud(trans.position.x);
		this.Explode();
		return false;
	}
	
	public override bool  Explode (){
		if (this.RockCanExplode()) {
			AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_PIG_RELEASE);
			
			StartDead();
			return true;
		}
		return false;
	}
	
	public override void  StartLoaded (){
		base.StartLoaded();
	}
	
	public override void  ReInit (){
		// anim doubles as an "already set up" flag, so the child lookup and naming happen once per
		// object. Putting "Hit" on layer 1 lets it play over "Run".
		if (anim == null) {
			gameObject.name = "Piggie_" + g_pigCounter++;
			pig = trans.Find("Pig");
			if (pig) {
				anim = pig.gameObject.animation;
				AnimationState animState = anim["Hit"];
				if (animState) {
					animState.layer = 1;
				}
				
			}
		}
		if (pig)
			pig.localEulerAngles = new Vector3(0, 180, 0);
	}

	public override void  StartReleased (){
		base.StartReleased();
		if (pig)
		{
			pig.localEulerAngles = new Vector3(0, 180, 0);
		}
	
		DestroyCol();
	}
	
	public override void StartCarried ()
	{
		base.StartCarried();
		
		trans.localPosition = new Vector3(0.23f, 0.15f, -0.05f);
		trans.localEulerAngles = new Vector3(trans.localEulerAngles.x, trans.localEulerAngles.y, 120f);
	}

	public override void StartPicked (Gunner _target)
	{
	 	base.StartPicked(_target);
		if (anim != null)
		{
			anim.Play("Carried");
		}
	 	pigState = PigState.NONE;
	}
	
	public override void ReloadSlingshot (float timeOffset){
		base.ReloadSlingshot(timeOffset);
		pig.localEulerAngles = new Vector3(pig.localEulerAngles.x, 180, pig.localEulerAngles.z);
	}
	
	// Update is called once per frame
	public override void FrameUpdate (){
		// NONE has no pig-specific update; only the base rock update runs.
		switch(pigState){
		case Pig.PigState.RUN:
			UpdateRun();
			break;
		case Pig.PigState.JUMP:
			UpdateJump();
			break;
		case Pig.PigState.ROLL:
			UpdateRoll();
			break;
		case Pig.PigState.DEAD:
			UpdateDead();
			break;
		}
		base.FrameUpdate();
	}

	public virtual void  StartRun (){
		ReInit();		
		// The guard keeps a running pig from having its invulnerability, speed and direction
		// reset.
		if( pigState != PigState.RUN)
		{
			state = RockState.IDLE;
			invulnerabilityTime = maxInvulnerabilityTime;
			
			speedMult = 0.5f;
			ttl = -1;
			pigState = PigState.RUN;
			if(GlobalObj.instance)
				gameObject.layer = GlobalObj.instance.debrisLayer;
			if (rigidbody)
				rigidbody.centerOfMass = new Vector3(rigidbody.centerOfMass.x, 0, rigidbody.centerOfMass.z);
			
			// With collisions off and kinematic set, the position comes only from UpdateRun and
			// UpdateGravity.
			rigidbody.detectCollisions = false;
			rigidbody.isKinematic = true;
			
			if(trans.position.x < Fortress.instance.GetPos().x){
				pig.eulerAngles = new Vector3(pig.eulerAngles.x, 180, pig.eulerAngles.z); // flip pig around
				MovSpeed = -Mathf.Abs(MovSpeed); // send pig back left			
			}
			else{
				pig.eulerAngles = Vector3.zero; // flip pig around
				MovSpeed = Mathf.Abs(MovSpeed); // send pig right			
			}
			if(anim != null)
				anim.CrossFade("Run", 0.25f);
			AudioMgr.instance.PlayClip(SoundType.PIG_RUN, trans.position.x);
		}
	}

	public virtual void  UpdateRun (){
		if(invulnerabilityTime > 0){
			invulnerabilityTime -= Time.deltaTime;
		}
		// The localScale.x margin means a pig counts as gone only once it is fully past the
		// ground's end.
		if(CheckOutside()){ // pig ran off edge
			Kill ();
		}else{
			if( trans.position.x - trans.localScale.x >  SceneDefs.instance.groundRight ){ // pig ran off right edge
				Kill ();
			}else if ( trans.position.x + trans.localScale.x < SceneDefs.instance.groundLeft ){ // pig ran off left edge
				Kill ();
			}else{
				Vector3 currentPos = trans.position;
				
				int nextIndex = SceneDefs.instance.GetFloorIndex(currentPos.x);
				
				// GetFloorHit needs a following sample, so the index must stay below
				// groundHeightSampleCount - 1.
				if(nextIndex < 0 || nextIndex >= SceneDefs.instance.groundHeightSampleCount - 1){
					Kill();
				}else{
					GroundHit gHit = SceneDefs.instance.GetFloorHit(currentPos.x, nextIndex);	
					// With heightOffset 0.75 and scale 1, a pig more than 1.25 above the floor
					// sample leaves the ground and falls.
					if (currentPos.y - gHit.height > 0.5f + Mathf.Abs(heightOffset * trans.localScale.y))
					{
						StartJump(true);
					}
					else
					{	
						UpdateUpFromGroundNormal(gHit.normal);
						UpdateRunningFromGround(currentPos, gHit.height - heightOffset * trans.localScale.y);
						CheckAttack();
						UpdateSpeed();
					}
				}	
			}
		}
	}
	
	/// <summary>
	/// At 0.66 per second, recovery from StartRun's 0.5 to 1 takes about 0.76 s.
	/// </summary>
	public virtual void  UpdateSpeed (){
		if (speedMult < 1)
		{
			speedMult += Time.deltaTime * 0.66f;
			if (speedMult > 1)
				speedMult = 1;
		}
	}

	public virtual bool  IsValidCharacter (Character character){
		return character.IsAlive() && character.armor >= 0 && !(character is Airborne);
	}

	public virtual void  OnAttackChar (Character character){
		if(character && character.armor >= 0){
			AudioMgr.instance.PlayClip(SoundType.PIG_ROCK_IMPACT, trans.position.x);			
			character.OnHitCommon(g_pigRamDamage, Vector3.up * 5, Character.DamageType.STANDARD);
			if (!character.IsAlive())
			{
				SceneDefs.instance.AddTransientStat(Profile.TransientStat.NB_PIGS_SQUASHED, 1);
			}
		}
	}
	
	/// <summary>
	/// xDiff is signed, so any valid character whose x is greater than pigPos.x - checkDist and
	/// within 2 units vertically is hit. OnAttackChar runs for each match on every call.
	/// </summary>
	public virtual bool  CheckSectorThreat (int sectorIndex, float checkDist){
		bool characterInSector = false;
		ColSphereMgr.ColSphereLayer layer = ColSphereMgr.instance.colLayer[0];
		Vector2 pigPos = trans.position;
		ColSphereMgr.ColSphereLayer.SectorData pool = layer.sectors[sectorIndex];
		int numObjs = pool.sphereCount;
		if (numObjs > 0)
		{
			for (int i = 0; i < numObjs; ++i) {
				int objIndex = pool.objIndex[i];
				Character character = layer.sphereArray[objIndex].obj as Character;
				if(character && IsValidCharacter(character))
				{
					Vector2 charPos = layer.sphereArray[objIndex].transform.position;
					float xDiff = pigPos.x - charPos.x;
					if( xDiff < checkDist && Mathf.Abs(pigPos.y - charPos.y) < 2.0f ){
						OnAttackChar(character);
						characterInSector = true;
					}
				}
			}
		}
		return characterInSector;
	}
	
	/// <summary>
	/// Scans from the pig's sector leftward and stops at the first sector with no hit. Example:
	/// scale 1 gives checkDist 1.5; with sectorWidth 1, sectorsToCheck is 2, so from sector 5 it
	/// checks 5, 4 and 3.
	/// </summary>
	public virtual bool CheckAttack (){
		bool characterInSector = false;
		float checkDist = trans.localScale.x + 0.5f;
		float currentPosX = trans.position.x;
		ColSphereMgr.ColSphereLayer layer = ColSphereMgr.instance.colLayer[0];
		int nextIndex = (int)layer.Pos2SectorIndex(currentPosX);
			
		if(nextIndex >= 0){
			int sectorsToCheck = 1 + (int)(checkDist / layer.sectorWidth);
			int minCheckIndex = Mathf.Max(nextIndex - sectorsToCheck, 0);
			int i = nextIndex;
			for(; i >= minCheckIndex; --i){
				bool subDudeInSector = CheckSectorThreat(i, checkDist);
				if( !subDudeInSector || i < 0 ) {
					break;
				}
				characterInSector = characterInSector || subDudeInSector;
			}
		}
		
		// Starting from 1, consecutive hits give 0.62, 0.384 and 0.238, so the third kills the
		// pig. UpdateSpeed adds some speed back between frames.
		if(characterInSector && invulnerabilityTime < 0){
			speedMult *= 0.62f;
			if (speedMult < 0.25f)
				StartDead();
		}
		
		if (pigState != Pig.PigState.DEAD)
		{
			Vehicle vehicle = VikingSpawnPoint.instance.GetNearestVehicle(currentPosX);
			if (vehicle && vehicle.vehicleType != VikingSpawnPoint.VehicleType.BARRICADE)
			{
				// Contact counts once the pig is less than checkDist right of the vehicle's
				// rightmost point, or anywhere left of it.
				float checkX = currentPosX - vehicle.GetRightmostPos();
				if (checkX < checkDist)
				{
					AudioMgr.instance.PlayClip(SoundType.PIG_ROCK_IMPACT, trans.position.x);
					vehicle.OnRockHit(this, vehicle._root);
					StartDead();
				}
			}
		}
		
		return characterInSector;
	}
	
	/// <summary>
	/// StartJump(false) sets the "Carried" crossfade and JUMP, then DEAD replaces that state. With
	/// MovSpeed -10 and both factors 1, jumpVel is (7.5, 10, 0): a bounce back up and away from the
	/// run direction.
	/// </summary>
	public virtual void StartDead (){
		if (pigState != Pig.PigState.DEAD) {
			StartJump(false);
			pigState = PigState.DEAD;
			ttl = 0.33f;
			jumpVel = new Vector3(-0.75f * MovSpeed * speedMult * currentSpeed, 10, 0);
		}
	}
	
	public virtual void  UpdateDead (){
		UpdateGravity();
		trans.Rotate(0, 0, 150 * Time.deltaTime);
	}

	/// <summary>
	/// speedFact maps trans.right.y from -1..1 to 0..1. Flat ground gives 0.5, so targetSpeed is
	/// 1.55 and, with MovSpeed -10 and speedMult 1, the pig moves -7.75 units per second. Tilts
	/// toward right.y of 1 approach 0.1 and those toward -1 approach 3.
	/// </summary>
	public virtual void  UpdateRunningFromGround (Vector3 currentPos, float groundHitHeight){
		float effectiveMoveSpeed = MovSpeed * speedMult;
		float increaseSpeed = effectiveMoveSpeed / MaxSpeed;
		increaseSpeed *= increaseSpeed;
		
		float speedFact = (trans.right.y + 1) * 0.5f;
		targetSpeed = Mathf.Lerp(3, 0.1f, speedFact);
		currentSpeed = Mathf.Lerp(currentSpeed, targetSpeed, Time.deltaTime * 0.8f);
		movingSpeed = 0.5f * effectiveMoveSpeed * currentSpeed;
		
		// Keeps the run cycle in step with the slowdown from hits.
		anim["Run"].speed = speedMult;
		
		trans.position = new Vector3(currentPos.x + movingSpeed * Time.smoothDeltaTime, groundHitHeight, currentPos.z); 
	}
	
	/// <summary>
	/// Moving halfway to the ground normal each frame smooths the tilt over bumps in the ground
	/// samples.
	/// </summary>
	public virtual void UpdateUpFromGroundNormal (Vector3 groundNormal)
	{
		Vector2 up;
		up.x = Mathf.Lerp(trans.up.x, groundNormal.x, 0.5f);
		up.y = Mathf.Lerp(trans.up.y, groundNormal.y, 0.5f);
		trans.rotation = Quaternion.FromToRotation(Vector3.up, up);
	}
	
	private Vector3 jumpVel;			// Used to calculate the jump vectors.
	private float jumpForce = 10.0f;	// Determines how high the pig jumps.
	
	/// <summary>
	/// Without the upward force, jumpVel keeps its previous value, so callers such as StartDead set
	/// it afterwards. The takeoff speed uses currentSpeed but not speedMult.
	/// </summary>
	public virtual void StartJump (bool bApplyForceUp){
		pigState = PigState.JUMP;
		if (bApplyForceUp)
		{
			jumpVel = new Vector3(0.75f * MovSpeed * currentSpeed, jumpForce, 0);
		}
		
		anim.CrossFade("Carried", 0.1f);
	}

	/// <summary>
	/// Explicit integration with g_pigGravity of 19.6 puts the apex of a jump with vertical speed
	/// 10 about 0.51 s after takeoff. Landing is tested only while descending and snaps to the
	/// floor height, returning true.
	/// </summary>
	public virtual bool UpdateGravity (){
		float deltaTime = Time.smoothDeltaTime;
		jumpVel.y -= g_pigGravity * deltaTime;
		trans.position = new Vector3(trans.position.x + jumpVel.x * deltaTime, trans.position.y + jumpVel.y * deltaTime, trans.position.z);
		
		// Checks to see if the pig has landed.
		if (jumpVel.y < 0)
		{
			float groundHeight = SceneDefs.instance.GetFloorHeight(trans.position.x); 
			if (groundHeight >= trans.position.y)
			{
				trans.position = new Vector3(trans.position.x, groundHeight, trans.position.z); 
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Only JUMP returns to RUN on landing; UpdateDead ignores the result.
	/// </summary>
	public virtual void UpdateJump (){
		if (UpdateGravity())
		{
			StartRun();
		}
	}

	public virtual void StartRoll (){
		// Rolling lasts at least g_minBalanceTTL, even if ttl was lower.
		ttl = Mathf.Max(ttl, g_minBalanceTTL);
		pigState = PigState.ROLL;
	}

	// The part where the pig tries to stand on his feet.
	public virtual void UpdateRoll (){
		if(pigOnGround){
			pigOnGround = false; 
			
			if(rigidbody.centerOfMass.y > -0.75f){
				float newY = Mathf.Max(rigidbody.centerOfMass.y - Time.deltaTime * 0.5f, -0.75f);
				rigidbody.centerOfMass = new Vector3(rigidbody.centerOfMass.x, newY, rigidbody.centerOfMass.z);
			}
			
			if(rigidbody.velocity.sqrMagnitude < 30.0f){
				if(Mathf.Abs(rigidbody.angularVelocity.z) < 20.0f){	
					Vector3 currentPos = trans.position;
				
					var nextIndex = SceneDefs.instance.GetFloorIndex(currentPos.x);
					if (nextIndex >= 0 && nextIndex < SceneDefs.instance.groundHeightSampleCount - 1)
					{	
						GroundHit gHit = SceneDefs.instance.GetFloorHit(currentPos.x, nextIndex);
						float dot = Vector2.Dot(gHit.normal, trans.up);
						if( dot > 0.5f )	
							StartRun(); // Behaved pig runs again   	
					}
				}
			}
		}else {
			if (rigidbody.centerOfMass.y < 0)
			{
				var newY = Mathf.Min(rigidbody.centerOfMass.y + Time.deltaTime * 2.5f, 0);
				rigidbody.centerOfMass = new Vector3(rigidbody.centerOfMass.x, newY, rigidbody.centerOfMass.z);
			}
		}
	}

	
	/// <summary>
	/// Only running or jumping pigs count as attacking.
	/// </summary>
	public virtual bool Attacking() {
		return pigState == PigState.RUN || pigState == PigState.JUMP;
	}

	[System.Serializable]
	public enum PigState
	{ NONE, ROLL, RUN, JUMP, DEAD }
}

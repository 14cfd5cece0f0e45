/*
 * Runs a queue obstacle whose attack depends on a catapult that a spawned viking operates.
 * OnSceneReady arms a spawn timer, and Update counts it down to call SpawnNewCatapult, or
 * SpawnNewCatapultOperator when a catapult already exists. A new catapult is either placed next to
 * the obstacle and readied at once, or sent to it, with state WAIT_FOR_CATAPULT until
 * OnCatapultArrived. Attacks start from StartReady or OnVikingReady whenever ReadyToAttack holds.
 * When a catapult or its operator dies, the timer is re-armed while catapults remain. Once none
 * remain, IsDestroyed turns true and queued vikings are released, retreating or moving on
 * according to onDestroyPolicy.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CatapultObstacle : Obstacle
{
	public enum CatapultObstacleState{
		WAIT_FOR_SPAWN = 0,
		WAIT_FOR_CATAPULT,
		READY,
	}
	
	public enum OnDestroyPolicy
	{
		RETREAT_ON_DESTROY = 0,
		ATTACK_ON_DESTROY,
		ATTACK_IF_JUMP_ON_DESTROY,
		COUNT
	}
	
	public float queueStartOffset = 0.0f;
	/// <summary>
	/// Only values of 0 or more are copied into the timer. A delay of exactly 0 leaves the timer at
	/// 0, which Update treats as not running.
	/// </summary>
	public float autoSpawnCatapultDelay = -1.0f;
	public bool autoPlaceCatapult = true;
	/// <summary>
	/// -1 means unlimited. Each spawn decrements a positive count, and 0 with no live catapult
	/// makes IsDestroyed true.
	/// </summary>
	public int catapultCount = 1;
	public float catapultRespawnTime = 3.0f;
	public Vector3 catapultTargetPoint = new Vector3(0,0,0);
	public float launchTime = 3.0f;
	public float gravity = 9.8f;
	public Catapult catapult = null;
	public float attackDelay = 0.0f;
	
	public float threatLevel = 0.0f;
	
	public OnDestroyPolicy onDestroyPolicy = OnDestroyPolicy.RETREAT_ON_DESTROY;
	public bool vikingRequestEnabled = true;
	public bool forceDefInitPos = false;
	
	[HideInInspector]
	public float catapultSpawnTime = 0.0f;
	[HideInInspector]
	public float destructionTime = -1.0f;
	
	
	public CatapultObstacleState state = CatapultObstacleState.READY;
	
	public float catapultSpawnMaxTime = 0.0f;
	public float catapultSpawnCounter = 0; 
	/// <summary>
	/// Counts down in Update and fires a spawn when it crosses zero; zero or negative values mean
	/// idle.
	/// </summary>
	private float catapultSpawnTimer;
	// Use this for initialization
	public override void Start ()
	{
		base.Start();
	}
	
	public override void OnSceneReady ()
	{
		if(autoSpawnCatapultDelay >= 0.0){
			catapultSpawnTimer = autoSpawnCatapultDelay;
		}
		
		// Only a limited catapult supply adds threat; RemoveThreat takes it back when the count
		// runs out.
		if(catapultCount != -1){
			threatLevel = 1.0f;
			SceneDefs.instance.AddThreat(threatLevel);
		}
	}
	
	public virtual void RemoveThreat ()
	{
		// Resetting to 0 makes later calls no-ops, so the threat is removed once.
		if(threatLevel >= 1.0f){
			SceneDefs.instance.RemoveThreat(threatLevel);
			threatLevel = 0;
		}
	}
	
	public virtual void SpawnNewCatapult ()
	{
		// With catapultCount 1, the count drops to 0 and the threat is removed, but this last
		// catapult is still spawned.
		if(catapultCount == -1 || catapultCount > 0){
			if(catapultCount != -1){
				catapultCount--;
				if(catapultCount <= 0)
					RemoveThreat();
			}
			VikingSpawnPoint.TypeInitPosData data = VikingSpawnPoint.instance.Type2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING);
			// The obstacle's forceDefInitPos is applied to the large-viking init data only around
			// the spawn call; it is restored after the spawn.
			bool saveForceABSerr = data.forceDefInitPos;
			data.forceDefInitPos = forceDefInitPos;
			
			VikingCatapult vc = VikingSpawnPoint.instance.VikingCatapultSpawn(6) as VikingCatapult;
			if(vc){
				catapultSpawnTime = Time.time;
	
				catapult = vc.catapult;
				
				
				if(catapult){
					catapult.SetCatapultObstacle(this);
					vc.SetCatapult(catapult);
					vc.ObstacleSetup();
					vc.attackDelay = attackDelay;
					
					// Only the first spawn is auto-placed, 1.5 units right of the obstacle, and
					// its position is locked a second later. Clearing the flag makes later
					// catapults travel to the obstacle instead.
					if(autoPlaceCatapult){
						autoPlaceCatapult = false;
						catapult.SetPos(new Vector2(trans.position.x + 1.5f, trans.position.y));
						catapult.StartReady();
						Invoke("LockCatapult", 1.0f);
						// now the obstacle is ready also
						StartReady();
					}
					else if(catapult){
						// The obstacle stays not ready until the catapult reports arrival through
						// OnCatapultArrived.
						catapult.StartGotoObstacle(this);
						state = CatapultObstacleState.WAIT_FOR_CATAPULT;
					}
				}
			}
			
			data.forceDefInitPos = saveForceABSerr;
		}
	}
	
	public virtual void SpawnNewCatapultOperator ()
	{
		// Without a catapult a full spawn is needed; otherwise only a new operator is sent to the
		// existing one.
		if((catapult == null)){
			SpawnNewCatapult();
		}
		else{
			
			VikingSpawnPoint.TypeInitPosData data = VikingSpawnPoint.instance.Type2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING);
			bool saveForceABSerr = data.forceDefInitPos;
			data.forceDefInitPos = forceDefInitPos;
			
			// spawn a new catapult operator
			VikingCatapult vc = (VikingSpawnPoint.instance.VikingCatapultSpawn(6)) as VikingCatapult;
			if(vc != null){
				// An operator that came with a different catapult cannot serve this one, so it is
				// asked to kill itself.
				if(vc.catapult != catapult){
					// we cannot set catapult: requesting suicidal behavior
					vc.RequestKill();
				}
				else{
					vc.vikingRequestEnabled = vikingRequestEnabled;
					vc.attackDelay = attackDelay;
					vc.StartMoveToCatapult();
				}
			}
			
			data.forceDefInitPos = saveForceABSerr;
		}
	}
	
	public virtual bool GiantVikingMustRetreat ()
	{
		return onDestroyPolicy == OnDestroyPolicy.RETREAT_ON_DESTROY || onDestroyPolicy == OnDestroyPolicy.ATTACK_IF_JUMP_ON_DESTROY ;
	}
	
	public virtual bool VikingMustRetreat (Viking viking)
	{
		// Example: under ATTACK_IF_JUMP_ON_DESTROY, a viking with canJumpProjectiles true gets
		// false here and moves on instead of retreating.
		return onDestroyPolicy == OnDestroyPolicy.RETREAT_ON_DESTROY ||
				( onDestroyPolicy == OnDestroyPolicy.ATTACK_IF_JUMP_ON_DESTROY && !viking.canJumpProjectiles ) ;
	}
	
	public override void OnVikingArrived (Viking viking)
	{
		// A destroyed obstacle never queues arrivals; each one retreats or moves to its next
		// obstacle.
		if(IsDestroyed()){
			if(VikingMustRetreat(viking)){
					viking.OrderRetreat();
			}else{
				viking.NextObstacle();
				viking.Decide();
			}
		}
		else{
			base.OnVikingArrived (viking);
		}
	}
	
	public virtual void StartReady ()
	{
		state = CatapultObstacleState.READY;
		
		// The attack is given to the front viking of the queue.
		if(ReadyToAttack())
			catapult.vikingCatapult.StartCatapultAttack(vikings[0]);
	}
	
	public virtual void OnCatapultArrived ()
	{
		StartReady();
	}
	
	public virtual void OnVikingFetch (Viking viking)
	{
		if(viking.obstacle == this)
			viking.SetObstacle(null);
		else if(viking.nextObstacle == this)
			viking.NextObstacle();
	}
	
	public override void RemoveViking (Viking viking)
	{
		if(viking && vikingCount > 0){
			int index = viking.vikingQueueIndex;
			
			if(index >= 0){
				if(gameObject.activeInHierarchy){
					// Unity runs the coroutine up to its first yield right away, so it snapshots
					// the followers and reads the leaving viking's x before the shift below.
					// Example: removing slot 1 of 4 moves slot 2 to slot 1's x and slot 3 to slot
					// 2's old x. StartCoroutine needs an active object.
					StartCoroutine(UpdateVikingPositions(index + 1));
				}
				
				// then remove from the queue
				vikings[index] = null;
				viking.vikingQueueIndex = -1;
				
				// shift left
				for(int i = index; i < vikingCount - 1; i++){
					vikings[i] = vikings[i + 1];
					vikings[i].vikingQueueIndex = i;
				}
				
				vikingCount--;
				
				OnRemoveViking(viking);
			}
		}
	}
	
	public override void OnVikingReady (Viking viking)
	{
		base.OnVikingReady(viking);
		
		if(ReadyToAttack())
			catapult.vikingCatapult.StartCatapultAttack(vikings[0]);
	}
	
	public virtual bool ReadyToAttack ()
	{
		// Needs a queued viking, this obstacle READY, and a catapult whose operator is in
		// CATAPULT_READY.
		return vikingCount > 0 && state == CatapultObstacleState.READY && catapult != null && catapult.vikingCatapult != null && catapult.vikingCatapult.state == VikingCatapult.VikingCatapultState.CATAPULT_READY;
	}
	
	public virtual void Attack ()
	{ // override this
	}
	
	public virtual IEnumerator UpdateVikingPositions (int index)
	{
		// Nothing to do when no viking stands behind the removed one.
		if(vikingCount > index){
			
			int i;
			// save all the vikings in the dissolved queue
			Viking[] tmpVikings = new Viking[vikingCount - index];
			int tmpVikingCount = vikingCount;
			for(i = index; i < tmpVikingCount; i++)
				tmpVikings[i - index] = vikings[i];
			
			// take the actual viking
			float prevPos = vikings[index - 1].trans.position.x;
			// update tmpVikings
			for(i = 0; i < tmpVikingCount - index; i++){
				if(tmpVikings[i]){
					Viking.VikingState state = tmpVikings[i].state;
					
					// Waiting vikings are told to walk; walking ones only get a new target.
					// Vikings in other states are skipped and do not advance prevPos.
					if(state == Viking.VikingState.OBSTACLE_WAIT){
						tmpVikings[i].MoveTo(prevPos);
						prevPos = tmpVikings[i].trans.position.x;
					}
					else if(state == Viking.VikingState.MOVE_TO){
						tmpVikings[i].moveToTarget = prevPos;
						prevPos = tmpVikings[i].trans.position.x;
					}
					
					// give a little time interval before updating next viking
					yield return new WaitForSeconds(0.05f);
				}
			}
		}
	}
	
	public override float GetPos ()
	{
		// The queue tail sits behind the catapult bind point, shifted by the fetch offset and
		// queueStartOffset, and grows back by perVikingQueueOffset per queued viking.
		return trans.position.x - ConstData.instance.vikingCatapultBindDistance + ConstData.instance.vikingCatapultFetchOffset - vikingCount * perVikingQueueOffset + queueStartOffset;
	}
	
	public virtual void LockCatapult ()
	{
		if(catapult)
			catapult.LockPos(true);
	}
	
	public virtual void OnVikingDead ()
	{
		state = CatapultObstacleState.WAIT_FOR_SPAWN;
		
		// A catapult count of -1 also re-arms the timer, since it is not 0.
		if(catapultCount != 0 || catapult != null)
			catapultSpawnTimer = catapultRespawnTime;
	}
	
	public virtual bool IsDestroyed ()
	{
		return catapultCount == 0 && catapult == null;
	}
	
	public virtual void OnCatapultDestroyed ()
	{
		destructionTime = Time.time - catapultSpawnTime;
		
		catapult = null;
		state = CatapultObstacleState.WAIT_FOR_SPAWN;
		
		// With catapults left, only the respawn timer is set. Otherwise the queue is released, and
		// ReleaseVikings disables the component again when done.
		if(catapultCount == -1 || catapultCount > 0)
			catapultSpawnTimer = catapultRespawnTime;
		else if(vikingCount > 0){
			enabled = true;
			// release all vikings
			StartCoroutine(ReleaseVikings(false));
		}
	}
	
	
	
	public virtual void Update ()
	{
		// update catapult spawn timer
	
		if(catapultSpawnTimer > 0){
			catapultSpawnTimer -= Time.deltaTime;
			
			// Fires once per countdown, because the timer ends at zero or below and stays idle
			// until re-armed.
			if(catapultSpawnTimer <= 0){
				if(catapult == null)
					SpawnNewCatapult();
				else
					SpawnNewCatapultOperator();
			}
		}
	}
	
	public override float ComputeThreatLevel ()
	{
		return 1.0f;
	}
	
	public virtual IEnumerator ReleaseVikings(bool destroyAtEnd)
	{
		int i;
		// save all the vikings in the dissolved queue
		Viking[] tmpVikings = new Viking[vikingCount];
		// The queue is copied first because RemoveViking nulls the slots; removing from the back
		// avoids any shifting.
		int tmpVikingCount = vikingCount;
		for(i = 0; i < vikingCount; i++)
			tmpVikings[i] = vikings[i];
		
		// dissolve the queue
		for(i = vikingCount - 1; i >= 0; i--)
			RemoveViking(vikings[i]);
		
		for(i = 0; i < tmpVikingCount; i++){
			// Only vikings still waiting in the queue are given new orders, with their locked
			// speed cleared.
			if(tmpVikings[i] && tmpVikings[i].state == Viking.VikingState.OBSTACLE_WAIT){
				tmpVikings[i].lockedMovingSpeed = 0;
				if(VikingMustRetreat(tmpVikings[i]))
					tmpVikings[i].StartRetreat();
				else
					tmpVikings[i].Decide();
				
				// give a little time interval before updating next viking
				yield return new WaitForSeconds(0.05f);
			}
		}
		
		if(destroyAtEnd)
			Destroy(this);
		else
			enabled = false;
	}
	
	public override bool AcceptsViking (Viking viking)
	{
		// Beyond the base checks, the viking must be on the ground; a destroyed obstacle still
		// accepts it only if it must retreat.
		bool norm = 	base.AcceptsViking(viking);
		
		if(norm)
			norm = viking.onGround;
		
		if(norm){
			norm = !IsDestroyed();
			
			if(!norm){
				norm =	VikingMustRetreat(viking);
			}
		}
		
		return norm;
	}
	
	public override void OnStartWait (Viking viking)
	{
		// Handles a viking that starts waiting after the obstacle has become destroyed.
		if(viking != null && IsDestroyed()){
			if(VikingMustRetreat(viking)){
					viking.OrderRetreat();
			}else{
				viking.NextObstacle();
				viking.Decide();
			}
		}
	}
}

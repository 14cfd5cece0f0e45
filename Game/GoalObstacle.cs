using UnityEngine;

[System.Serializable]
public class GoalObstacle : BucketObstacle
{
	public enum GoalKeeperMode
	{
		DONT_SPAWN = 0,
		SPAWN_IN_GOAL,
	}
	
	public Vehicle goalStructure = null;
	public bool matchEnd = false;
	
	/// <summary>
	/// Zero or less means no limit on goals.
	/// </summary>
	public int maxGoalCount = -1;
	
	private int goalCount = 0;
	
	public GoalKeeperMode goalKeeperMode = GoalKeeperMode.DONT_SPAWN;
	
	// warrior goal cause stop
	public int goalKeeperCount = -1;
	
	
	[System.NonSerialized]
	public static bool isShuttingDown = false;

	public virtual void DestroyVehicle ()
	{
		// give the structure to the bucket: be careful because if destroy vehicle is called many times
		// then it'll never be assigned
		if(goalStructure)
			goalStructure.OnVehicleDestroy(Vector2.left); // it's an object explosion so the direction has not sense
	}
	
	public override void Start ()
	{
		// The structure is not a parent, so the base parent search would not find it.
		vehicle = goalStructure; // give it manually because of empty parent in this particular case
		base.Start();
		
		
		
		Viking v = null;
		switch(goalKeeperMode){
		case GoalKeeperMode.SPAWN_IN_GOAL:
			if(!VikingSpawnPoint.instance.IsFull((int)VikingSpawnPoint.VikingType.WARRIOR_LVL_1)){
				v = VikingSpawnPoint.instance.WarriorSpawn((int)VikingSpawnPoint.VikingType.WARRIOR_LVL_1, false) as Viking; // spawn warrior
				
				// The keeper is placed 2.5 units before the goal on the floor and aimed at this
				// post.
				if(goalKeeperMode == GoalKeeperMode.SPAWN_IN_GOAL){
					v.nextObstacle = this;
					v.trans.position = new Vector3(trans.position.x - 2.5f, SceneDefs.instance.GetFloorHeight(trans.position.x - 2.5f), v.trans.position.z);
				}
			}
			break;
		default:
			break;
		}
	}
	
	public virtual void OnApplicationQuit ()
	{
		// Stops keeper respawns while the queue is cleared during application exit.
		isShuttingDown = true;
	}
	
	public override void OnRemoveViking (Viking viking)
	{
		base.OnRemoveViking(viking);
		
		if(!isShuttingDown && (VikingSpawnPoint.instance != null) && goalKeeperCount != 0 && VikingSpawnPoint.instance != null){
			
			//if goal was scorded and not shutting down, respawn warrior
			if(!VikingSpawnPoint.instance.IsFull ((int)VikingSpawnPoint.VikingType.WARRIOR_LVL_1))
				VikingSpawnPoint.instance.WarriorSpawn((int)VikingSpawnPoint.VikingType.WARRIOR_LVL_1, false);
				
			if(goalKeeperCount > 0)
				goalKeeperCount--;
		}
	}
	
	public virtual void MatchEnd ()
	{
		DestroyVehicle();
		matchEnd = true;
		// Zeroed before the release so removed attackers do not trigger keeper respawns.
		goalKeeperCount = 0;
		
		StartCoroutine(ReleaseVikings(true));
	}
	
	public virtual bool ValidRock (Rock rock)
	{
		return rock.rockType == Rock.RockType.STANDARD_ROCK;
	}
	
	public virtual void OnTriggerEnter (Collider other)
	{
		GameObject go = other.gameObject;
		if(go != null){
			Rock rock = (Rock)go.GetComponentInChildren(typeof(Rock));
			if(rock != null && ValidRock(rock))
				OnGoalScored();
		}
	}
	
	public virtual void OnGoalScored ()
	{
		GlobalObj.instance.SpecialEvent(SpecialEventType.GOAL, trans.position);
		goalCount++;
		
		// Reaching the limit blows up the structure and removes this post, which clears its queue.
		if(maxGoalCount > 0 && goalCount >= maxGoalCount){
			DestroyVehicle();
			Destroy(this);
		}
	}
	
	public override void Update ()
	{
		base.Update();
	}
	
	public override void OnVikingReady (Viking viking)
	{
		// Unlike the base post, attackers here wait with the flag set.
		viking.StartObstacleWait(true);
	}
	
	public override bool AcceptsViking (Viking viking)
	{
		return !matchEnd ? base.AcceptsViking (viking) : false;
	}
}

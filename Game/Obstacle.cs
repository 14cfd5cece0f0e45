/*
 * Base class for places where vikings queue. Start registers with SceneDefs and with the nearest
 * ancestor Vehicle. The queue is the array vikings, with vikingCount filled slots from the front.
 * Each queued viking keeps its slot in vikingQueueIndex, which AddViking and RemoveViking keep in
 * sync before calling the OnAddViking and OnRemoveViking hooks. On destruction the queue is
 * cleared, characters that have this as their next obstacle are moved on, and the obstacle is
 * unregistered.
 */
using UnityEngine;

[System.Serializable]
public class Obstacle : MonoBehaviour
{
	[System.NonSerialized]
	public static int MAX_QUEUE = 50;
	/// <summary>
	/// Spacing between queue slots. Example: x 10 with 3 queued gives a tail position of 10 - 3 *
	/// 0.9 = 7.3.
	/// </summary>
	public float perVikingQueueOffset = 0.9f;
	public Viking[] vikings = new Viking[MAX_QUEUE];
	public int vikingCount = 0;
	public bool acceptsVikings = true; // used for bucket
	
	protected Transform trans;
	protected int obstacleIndex = -1;
	
	protected Vehicle vehicle; // a reference to the vehicle (if exists)
	
	public virtual void SetObstacleIndex (int i)
	{
		obstacleIndex = i;
	}
	
	public virtual int GetObstacleIndex ()
	{
		return obstacleIndex;
	}
	
	
	public virtual void Awake ()
	{
		trans = transform;
	}
	
	public virtual void Start ()
	{
		// add obstacle to sceneDefs
		SceneDefs.instance.AddObstacle(this);
		
		
		// check for vehicles
		Transform _parent = trans;
		// Climbs the parent chain until a Vehicle is found; a vehicle preset by a subclass skips
		// the search.
		while(_parent.parent && vehicle == null){
			_parent = _parent.parent;
			vehicle = _parent.GetComponent(typeof(Vehicle)) as Vehicle;
		}
		
		if(vehicle)
			vehicle.AddObstacle(this);
	}
	
	public virtual bool CharNextObstacle (ColObject candidate, object data)
	{
		Viking viking = candidate as Viking;
		Obstacle obstacle = data as Obstacle;
		if(viking && viking.nextObstacle == obstacle)
			viking.NextObstacle();
		return false;
	}
	
	
	public virtual void OnDestroy ()
	{
		OnObstacleDestroy();
	}
	
	public virtual void OnObstacleDestroy ()
	{
		acceptsVikings = false;
		ClearQueue();
		
		
		// Sector cleanup and unregistering happen only for obstacles given an index through
		// SetObstacleIndex.
		if(obstacleIndex >= 0 && SceneDefs.instance){
			// also check if there are vikings left in the queue
			// presuming we're into a bucket
			if(ColSphereMgr.instance != null){
				ColSphereMgr.ColSphereLayer colLayer = ColSphereMgr.instance.colLayer[0];
				
				if(colLayer != null){
					int sectorNum = colLayer.sectors.Length;
					
					if(sectorNum > 0){
						// check only the sector where we're in
						int index = (int)colLayer.Pos2SectorIndex(trans.position.x);
						
						if(index >= 0)
							Util.ForAllColObjInSectors(0, index, ColSphereMgr.ColLayer.CHAR_LAYER, CharNextObstacle, this);
					}
				}
			}
			
			// remove from sceneDefs
			SceneDefs.instance.RemoveObstacle(this);
		}
	}
	
	public virtual float GetPos ()
	{
		return trans.position.x - vikingCount * perVikingQueueOffset;
	}
	
	public virtual float GetPos (int index)
	{
		return trans.position.x - index * perVikingQueueOffset;
	}
	
	public virtual bool AcceptsVikings ()
	{
		return acceptsVikings && vikingCount < vikings.Length;
	}
	
	public virtual void OnVikingArrived (Viking viking)
	{
		if(viking){
			if(AcceptsVikings())
				viking.SetObstacle(this);
			else
				viking.NextObstacle();
		}
	}
	
	public virtual int AddViking (Viking viking)
	{
		// A full queue leaves everything unchanged and returns -1.
		if(vikingCount < vikings.Length){
			vikings[vikingCount] = viking;
			viking.vikingQueueIndex = vikingCount;
			viking.obstacle = this;
			vikingCount++;
			
			OnAddViking(viking);
			
			return viking.vikingQueueIndex;
		}
		
		return -1;
	}
	
	public virtual void RemoveViking (Viking viking)
	{
		if(viking && vikingCount > 0){
			int index = viking.vikingQueueIndex;
			
			// An index of -1 means the viking is not queued, so the call does nothing.
			if(index >= 0){
				// then remove from the queue
				vikings[index] = null;
				viking.vikingQueueIndex = -1;
				viking.obstacle = null;
				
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
	
	public virtual void SetQueueLength (int count)
	{
		// Shrinking first removes attackers past the new length, from the back.
		for(int i = vikingCount - 1; i >= count; i--)
			RemoveViking(vikings[i]);
		
		// The new array keeps the first count slots; growing keeps every slot and adds empty ones.
		Viking[] newVik = new Viking[count];
		for(int i = 0; i < Mathf.Min(newVik.Length, vikings.Length); i++)
			newVik[i] = vikings[i];
		
		vikings = newVik;
	}
	
	public virtual void ClearQueue ()
	{
		// Removing from the back means no slot ever has to shift.
		for(int i = vikingCount - 1; i >= 0; i--)
			RemoveViking(vikings[i]);
			
		vikingCount = 0;
	}
	
	public virtual void OnAddViking (Viking viking)
	{
		viking.OnAddedToObstacle(this);
	}
	
	public virtual void OnRemoveViking (Viking viking)
	{
		viking.OnRemovedFromObstacle(this);
	}
	
	public virtual void OnVikingReady (Viking viking)
	{
		viking.StartObstacleWait(false);
	}
	
	public virtual void OnSceneReady ()
	{
		// do nothing: override me
	}
	
	public virtual void OnDisabled ()
	{
		acceptsVikings = false;
		// Destroying the component triggers OnDestroy, which runs the full obstacle cleanup.
		Destroy(this);
	}
	
	// in vehicle, overrides the car behaviour
	public virtual bool AcceptsViking (Viking viking)
	{
		// Vikings with a ram are refused, as are any once the queue array is full.
		return viking.ram == null && vikingCount < vikings.Length;
	}
	
	public virtual void OnStartWait (Viking viking)
	{
		// just to be sure (because viking can die after AcceptsViking() check
	}
	
	public virtual float ComputeThreatLevel ()
	{
		// we don't consider obstacles separated by vehicles
		return 0;
	}
	
	public virtual bool IsVikingWaitingForObstacle (Viking viking)
	{
		return viking.state == Viking.VikingState.OBSTACLE_WAIT;
	}
}

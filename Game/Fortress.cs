/*
 * Runs the player's fortress as a scene-wide singleton: door hit points, the six slots each for
 * archers, runners and gunners, the runner's balloon, arrow power-ups and the switch to the
 * invaded state. Awake publishes the instance, Start finds child objects and measures the wall,
 * and OnSceneReady reads profile counts and spawn points; spawning and count changes must come
 * after OnSceneReady. Soldiers come from a pooled soldier manager, and the slot arrays are written
 * only by the Add and Remove methods, which hand out and free slot indices. A door hit runs
 * through OnMeleeHit, DamageDoor and OnDoorsDestroyed, ending in OnInvaded. Update ticks repair,
 * the arrow countdown, the warning timer and immunity; LateUpdate moves the balloon.
 */
using UnityEngine;
using System;

[Serializable]
public class Fortress : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object; OnExplosion
	/// and GetAttackTargetPos also go through it.
	/// </summary>
	[NonSerialized] public static Fortress   instance;
	[NonSerialized]
	public static float   repairDelay	= 1.0f;
	
    /// <summary>
    /// Door HP is stored as an integer scaled by this factor, so 100 HP is held as 10,000,000 and
    /// fractions of a point survive per-frame repair. Scaled values must stay below int.MaxValue,
    /// which limits HP to about 21,474.
    /// </summary>
    [NonSerialized] public static float g_doorPrecission = 100000.0f;
	/// <summary>
	/// Seconds of immunity that StartImmunity grants after an instant repair.
	/// </summary>
	[NonSerialized] public static float maxImmuneTimer = 1.5f;
	
	/// <summary>
	/// Autorepair delay countdown; UpdateDoor heals only once this is zero or below, and -1 means
	/// no delay is pending.
	/// </summary>
	private float 		repairTime				= -1.0f;
	
	/// <summary>
	/// Starting soldier counts, overwritten from the profile in OnSceneReady and ResetSoldierCount.
	/// </summary>
	private int 		archerInitCount 		= 1;
	private int 		runnerInitCount	 		= 1;
	private int 		gunnerInitCount			= 1;
	
	[HideInInspector]
	public SiegeMgr			siegeMgr;
	
	/// <summary>
	/// Render layer for each archer slot, indexed together with archerInitPos: slots 0 and 1 use
	/// the background prop layer and slots 2 to 5 the character layer.
	/// </summary>
	private RenderLayer[]	archerSlot 			= new RenderLayer[] { RenderLayer.ENV_BG_PROP, RenderLayer.ENV_BG_PROP, RenderLayer.CHARACTER, RenderLayer.CHARACTER, RenderLayer.CHARACTER, RenderLayer.CHARACTER };
	private Vector3[]		archerInitPos 			= new Vector3[6];
	/// <summary>
	/// Filled by AddArcher and cleared by RemoveArcher; archerCount counts the non-null entries, so
	/// entries can be null below archerCount.
	/// </summary>
	private Archer[]		archers					= new Archer[6];
	private int 			archerCount				= 0;
	/// <summary>
	/// Round-robin cursor advanced by SelectArcher.
	/// </summary>
	private int				currentArcher			= 0;
	public Arrow.ArrowType 	selectedArrow			= Arrow.ArrowType.NORMAL;
	[HideInInspector]
	public int 				arrowCount				= -1;
	[HideInInspector]
	public float			arrowTimeOut			= -1.0f;
	/// <summary>
	/// Full length of the current timed power-up, used as the denominator of the radial counter.
	/// </summary>
	private float			maxArrowTimeOut			= -1.0f;
	/// <summary>
	/// Last whole second written to the counter, so the text is only reformatted when the shown
	/// number changes.
	/// </summary>
	private int				lastArrowTimeOutSecs	= -1;
	public float			maxArrowVelocity 		= 100.0f;
	
	[HideInInspector]
	public float			spineAngleCompensation 	=   -50.0f;	
	
	[HideInInspector]
	public Vector3			runnerSpawnPos;
	[HideInInspector]
	public float			runnerWaitPos; 	
	[HideInInspector]
	public float			runnerBrakeDist 		= 2.5f;	
	[HideInInspector]
	public int				currentRunner			= 0;
	
	private Runner[]		runners					= new Runner[6];
	private int 			runnerCount				= 0;
	
	[HideInInspector]
	public Collider			fortressWall;
	[HideInInspector]
	public Vector2			fortressWallBottom;
	[HideInInspector]
	public Vector2			fortressWallTop;
	[HideInInspector]
	public Vector2			fortressWallDir;
	[HideInInspector]
	public float			fortressWallMinX;
	[HideInInspector]
	public float			fortressWallMaxX;
	[HideInInspector]
	public float			fortressWallMinVikingX;
	[HideInInspector]
	public float			fortressWallMaxVikingX;
	[HideInInspector]
	public float			fortressWallMinLargeVikingX;
	[HideInInspector]
	public float			fortressWallMaxLargeVikingX;
	
	private BalloonState	balloonState 			= BalloonState.BALLOON_IDLE;
	/// <summary>
	/// COUNT means no balloon chosen yet; UpdateBalloon only works on types below 3.
	/// </summary>
	private BalloonType		currentBalloonType		= BalloonType.COUNT;
	/// <summary>
	/// Indexed by (int)BalloonType and filled in Start from the Coin_Balloon, Ruby_Balloon and
	/// Other_Balloon children, in that order.
	/// </summary>
	private Balloon[]		balloon					= new Balloon[3];
	
	private Gunner[]		gunners					= new Gunner[6];
	private int 			gunnerCount				= 0;
	private int				currentGunner			= 0;	
	
	public float 			slingshotReloadGravity = -300.0f;
	public float 			rockHeapGravity = -300.0f;
	public float 			rockHeapTime = 1.25f;
	
	/// <summary>
	/// Slingshot queue: entry i holds the gunner slot standing at slingshot position i, or -1 when
	/// free.
	/// </summary>
	private int[]			gunnerSlingshotOffset 	= new int[6];
	[HideInInspector]
	public Path2D 			gunnerPath;
	[HideInInspector]
	public Vector3			gunnerSpawnPos;	
	[HideInInspector]
	public Vector3			rockHeapPos;	
    [HideInInspector]
    public float			gunnerBrakeDist 		= 2.5f;	
	
	/// <summary>
	/// A hit with this timer at zero shows the warning; each hit restarts it, and the warning is
	/// hidden when it runs out.
	/// </summary>
	private float			time2CalmDown = 0.0f;
	
	/// <summary>
	/// Starts at 100 HP in scaled units; Start overwrites it from GlobalObj.
	/// </summary>
	private SecureInt		doorHP 					= new SecureInt((int)(100*g_doorPrecission));
	public float 			ramDamage				= 100;
	
	public DoorState 			doorState 				= DoorState.CLOSED;
	private Animation			doorAnim;
	protected MultiMaterialFadeMgr doorMatMgr;
	private  Vector3 	fortressPos;
	private float 				doorOpenMinX;
	private float 				doorOpenMaxX;
	private GameObject          brokenDoor;
	private GameObject          door;
    
	[HideInInspector]
	public Vector3			airborneAttackPos;
	[HideInInspector]
	public Vector3			gliderVikingAttackPos;
	
    /// <summary>
    /// Characters currently counted inside the doorway; the door closes when the count returns to
    /// zero.
    /// </summary>
    public int inDoorCharCount = 0;
    private bool invaded = false;
    /// <summary>
    /// Must be true before the door takes melee damage or the fortress can be invaded.
    /// </summary>
    public bool canBeInvaded = false;
    private bool waving = false;
	
	private int 			gunnerRestoreCount 			= 0;
	private float			gunnerRestoreTimer 			= 0;
	private bool			gunnerHiveHitEnabled		= true;
	
	/// <summary>
	/// Starts at float.MinValue so the first OnReinforcements call always passes the five-second
	/// check.
	/// </summary>
	private float			lastReinforcementsTime		= float.MinValue;
	/// <summary>
	/// Cursor cycled through targets 0 to 3 by ComputeAttackTarget.
	/// </summary>
	private int				lastAttackedTarget			= 0;
    
	private Princess 		princess					= null;
	/// <summary>
	/// Seconds of immunity left; IsImmune is true while this is above zero.
	/// </summary>
	private float 			immuneTimer					= 0;

	
	/// <summary>
	/// Divides the stored integer and truncates: 4,999,999 stored reads as 49.99999, returned as
	/// 49.
	/// </summary>
	public virtual int GetDoorHP()
	{
		return (int)(doorHP.Get() / g_doorPrecission);
	}
	
	/// <summary>
	/// Scales then truncates: 37.5 HP is stored as 3,750,000.
	/// </summary>
	public virtual void SetDoorHP(float value)
	{
		doorHP.Set((int)(value * g_doorPrecission));
	}
	
	//#region Functions called from Unity
	
	public virtual void Awake()
	{
		// Done in Awake so other objects' Start methods can already use the instance.
		instance = this;	
	}
	
	public virtual void Start()
	{
		// Start expects this child to exist, as it is deactivated right away and later shown for
		// open-door scenes and ram or bomb breaks.
		brokenDoor = transform.FindChild("Fortress_2D_Doors_BreakMesh") ? transform.FindChild("Fortress_2D_Doors_BreakMesh").gameObject : null;
		brokenDoor.SetActive(false);
		
		// When the door child is absent, the fortress root's position is used and the door, its
		// animation and its material manager stay unset.
		Transform fortressObj = transform.FindChild("Fortress_2D_Doors");
		if (fortressObj != null) {
			door = fortressObj.gameObject;
			doorMatMgr = new MultiMaterialFadeMgr();
			doorMatMgr.Init(door);
			doorAnim = fortressObj.animation;
			fortressPos = fortressObj.position;
		}
		else {
			fortressPos = transform.position;
		}
		// Open-door scenes show the broken mesh from the start; DamageDoor also ignores all damage
		// in these scenes.
		if (SceneDefs.instance.openDoors) {
            brokenDoor.SetActive(true);
			door.SetActive(false);
		}
		
		// Fixed offsets from the door position where airborne and glider attackers aim.
		this.airborneAttackPos = new Vector3(fortressPos.x - 0.5f, fortressPos.y + 1.25f, 0);
		this.gliderVikingAttackPos = new Vector3(fortressPos.x + 6.0f, fortressPos.y, 0);
		
		// The doorway spans one unit either side of the door; InDoor tests it with strict bounds.
		doorOpenMinX = fortressPos.x - 1;
		doorOpenMaxX = fortressPos.x + 1;
		
		InitPrincess();
	
		// Init balloon
		GameObject balloonMgr = GameObject.Find("BalloonMgr");
		// The loop below indexes all three balloons, so all three children must be found under
		// BalloonMgr.
		if (balloonMgr)
		{
			Transform ballonNode = null;
			Transform myTransf   = balloonMgr.transform;
			if (myTransf)
			{
				ballonNode = myTransf.FindChild("Coin_Balloon");
				if (ballonNode) balloon[0] = (Balloon)ballonNode.gameObject.GetComponent(typeof(Balloon));
				ballonNode = myTransf.FindChild("Ruby_Balloon");
				if (ballonNode) balloon[1] = (Balloon)ballonNode.gameObject.GetComponent(typeof(Balloon));
				ballonNode = myTransf.FindChild("Other_Balloon");
				if (ballonNode) balloon[2] = (Balloon)ballonNode.gameObject.GetComponent(typeof(Balloon));
					
				for (int i=0; i<3; i++)
				{
					Component component;
					Component[] components = balloon[i].transform.gameObject.GetComponentsInChildren(typeof(SkinnedMeshRenderer));
					foreach (Component c in components)
					{
						component = c;
						SkinnedMeshRenderer smr = component as SkinnedMeshRenderer;
						// Skinned meshes get render queue 4000 and plain meshes 4001, Unity's
						// overlay range, so balloons draw over the scene with the plain parts
						// last.
						smr.sharedMaterial.renderQueue = 4000;
					}
					components = balloon[i].transform.gameObject.GetComponentsInChildren(typeof(MeshFilter));
					foreach (Component c in components)
					{
						component = c;
						MeshFilter mf = component as MeshFilter;
						mf.renderer.sharedMaterial.renderQueue = 4001;
					}
				}
				
				balloonState = BalloonState.BALLOON_IDLE;
				//--- Balloons out of visibility
				for (int i=0; i<myTransf.childCount; i++) myTransf.GetChild(i).gameObject.SetActive(false);
				myTransf.gameObject.SetActive(true);
			}
		}	
		
		//Gunner
		gunnerPath = (Path2D)transform.FindChild("GunnerData/Gunner_path").GetComponent(typeof(Path2D));
		
		// Every slingshot position starts free.
		for (int i=0; i<6; ++i) gunnerSlingshotOffset[i] = -1;
		
		// Set door HP
		SetDoorHP(GlobalObj.instance.GetDoorHP());
		GlobalObj.instance.ResetDoor();
		
		// Get all the fortress limits
		Transform colliderTransform = transform.Find("Fortress_2D_WallCollision");
		if (colliderTransform == null) colliderTransform = transform.Find("Fortress_Wall");
		if (colliderTransform)
		{
			fortressWall = colliderTransform.collider;
			
			fortressWallBottom.x = colliderTransform.transform.position.x;
			fortressWallBottom.y = fortressWall.bounds.min.y;
			
			fortressWallTop.x = fortressWallBottom.x;
			fortressWallTop.y = fortressWall.bounds.max.y;
			
			fortressWallDir = fortressWallTop - fortressWallBottom;
			
			// The ray starts one unit above the collider's pivot. For a collider at x = 5, the
			// first cast goes right from x = -995 to find the left face, and the second goes left
			// from x = 1005 to find the right face. Collider.Raycast only tests this one collider.
			Ray ray = new Ray();
			RaycastHit hit = new RaycastHit();
			ray.origin = colliderTransform.position;
			float y = ray.origin.y + 1.0f;
			Vector3 temp = ray.origin;
			temp.y = y;
			ray.origin = temp;
			temp = ray.origin;
			float minx = ray.origin.x - 1000.0f;
			temp.x = minx;
			ray.origin = temp;
			ray.direction = Vector3.right;
			fortressWallMinX = fortressWall.Raycast(ray, out hit, float.PositiveInfinity) ? hit.point.x : 0;
			float maxx = ray.origin.x + 2000.0f;
			temp = ray.origin;
			temp.x = maxx;
			ray.origin = temp;
			ray.direction = Vector3.left;
			fortressWallMaxX = fortressWall.Raycast(ray, out hit, float.PositiveInfinity) ? hit.point.x : 0;
			
			fortressWallMinVikingX = fortressWallMinX - 0.75f;
			fortressWallMaxVikingX = fortressWallMaxX - 0.75f;
			
			fortressWallMinLargeVikingX = fortressWallMinX - 2.4f;
			fortressWallMaxLargeVikingX = fortressWallMaxX - 2.4f;
		}
	}
	
	/// <summary>
	/// Distance to the nearest point on the vertical wall segment, not to the infinite line.
	/// </summary>
	public virtual float Dist2DToWall(Vector2 pos)
	{
		Vector2 v = Util.GetClosestPointToSegment(pos, fortressWallBottom, fortressWallTop);
		return (v - pos).magnitude;
	}
	
	/// <summary>
	/// Same as Dist2DToWall but skips the square root, for comparisons against squared radii.
	/// </summary>
	public virtual float SqrDist2DToWall(Vector2 pos)
	{
		Vector2 v = Util.GetClosestPointToSegment(pos, fortressWallBottom, fortressWallTop);
		return (v - pos).sqrMagnitude;
	}
	
	/// <summary>
	/// Reads the profile's improvement levels through ToString and int.Parse, then grows or shrinks
	/// the live soldier groups to match.
	/// </summary>
	public virtual void ResetSoldierCount()
	{	
		archerInitCount   = int.Parse(Profile.GetData(Profile.Improvement.ARCHERS).ToString());
		runnerInitCount   = int.Parse(Profile.GetData(Profile.Improvement.RUNNERS).ToString());
		gunnerInitCount   = int.Parse(Profile.GetData(Profile.Improvement.GUNNERS).ToString());
		
		SetArcherCount(archerInitCount);
		SetRunnerCount(runnerInitCount);
		SetGunnerCount(gunnerInitCount);
	}
	
	/// <summary>
	/// Must run before SpawnSoldiers, which relies on the counts and positions set here. Runners
	/// spawn 12 units past the scene's right edge at floor height.
	/// </summary>
	public virtual void OnSceneReady()
	{
		archerInitCount   = int.Parse(Profile.GetData(Profile.Improvement.ARCHERS).ToString());
		runnerInitCount   = int.Parse(Profile.GetData(Profile.Improvement.RUNNERS).ToString());
		gunnerInitCount   = int.Parse(Profile.GetData(Profile.Improvement.GUNNERS).ToString());
		
		// Runner
		runnerSpawnPos.x	= SceneDefs.instance.vMaxScene.x + 12;
		runnerSpawnPos.y	= SceneDefs.instance.GetFloorHeight(runnerSpawnPos.x);
		runnerSpawnPos.z 	= 0.2767124f;
		// Two-sided scenes make runners wait 14 units inside their spawn; otherwise they wait 8
		// units right of the door.
		if (SceneDefs.instance.twoSided)
			runnerWaitPos = runnerSpawnPos.x - 14;
		else
			runnerWaitPos = GetPos().x + 8.0f;
			
		gunnerSpawnPos = transform.FindChild("GunnerData/SpawnPos").position;
		rockHeapPos = transform.FindChild("GunnerData/RockHeap").position;
		
		siegeMgr = (SiegeMgr)transform.FindChild("SiegeMgr").gameObject.GetComponent(typeof(SiegeMgr));
		
		// Archer positions
		Transform archerData = transform.FindChild("ArcherData");
		if (archerData)
		{
			Transform archerObject;
			for (int i=0; i<6; ++i)
			{
				archerObject = archerData.FindChild("Archer_0" + (i+1));
				if (archerObject)
				{
					archerInitPos[i] = archerObject.position;
					Util.DestroyOffspring(archerObject.gameObject);
				}
			}
		}
	}
	
	//#endregion
	//---------------------------------------------------------
	//#region Soldiers init
	//---------------------------------------------------------
	
	public virtual void SpawnSoldiers()
	{
		SpawnArchers();
		SpawnRunners();
		SpawnGunners();
	}
	
	public virtual void SpawnArchers()
	{
		InitializeArchers(archerInitCount);
	}
	
	public virtual void SpawnRunners()
	{
		InitializeRunners(runnerInitCount);
	}
	
	public virtual void SpawnGunners()
	{
		InitializeGunners(gunnerInitCount, false);
	}
	
	/// <summary>
	/// With spawnWithRock set, each gunner's ReInit receives true.
	/// </summary>
	public virtual void SpawnGunners(bool spawnWithRock)
	{
		InitializeGunners(gunnerInitCount, spawnWithRock);
	}
	
	public virtual void InitializeArchers(int _archers)
	{
		for (int i=0; i<_archers; i++) InitializeArcher(i);
	}
	
	/// <summary>
	/// Returns null when the slot is taken. The index only picks the start position and layer; the
	/// archers array itself is written by AddArcher, which takes the first free slot.
	/// </summary>
	public virtual Archer InitializeArcher(int archerIndex)
	{
		if (archers[archerIndex] != null) return null;
		
		Archer archer = SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ActivateItem((int)SoldierType.SOLDIER_ARCHER) as Archer;
		if (archer)	archer.ReInit(archerInitPos[archerIndex], archerSlot[archerIndex]);
		return archer;
	}
	
	public virtual void InitializeRunners(int _runners)
	{	
		for (int i=0; i<_runners; i++) InitializeRunner(i);
	}
	
	public virtual Runner InitializeRunner(int runnerIndex)
	{	
		if (runners[runnerIndex] != null) return null;
		
		Runner runner = SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ActivateItem((int)SoldierType.SOLDIER_RUNNER) as Runner;
		if (runner)	runner.ReInit(runnerSpawnPos);
		return runner;
	}
	
	public virtual void InitializeGunners(int _gunners, bool initWithRock)
	{
		for (int i=0; i<_gunners; i++) InitializeGunner(i, initWithRock);
	}
	
	public virtual Gunner InitializeGunner(int gunnerIndex, bool initWithRock)
	{
		if (gunners[gunnerIndex] != null) return null;
		
		Gunner gunner = SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ActivateItem((int)SoldierType.SOLDIER_GUNNER) as Gunner;
		// Gunners line up 0.75 apart along x, so index 2 spawns at spawnPos.x + 1.5.
		if (gunner) gunner.ReInit(new Vector3(gunnerSpawnPos.x + gunnerIndex * 0.75f, gunnerSpawnPos.y, gunnerSpawnPos.z), initWithRock);
		return gunner;
	}
	
	//#endregion
	//---------------------------------------------------------
	//#region Soldiers count update
	//---------------------------------------------------------
	
	public virtual void SetArcherCount(int newArcherCount)
	{
		if (newArcherCount > archerCount)
		{
			for (int i=archerCount; i<newArcherCount; i++)
			{
				Archer archer = SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ActivateItem((int)SoldierType.SOLDIER_ARCHER) as Archer;
				if (archer)	archer.ReInit(archerInitPos[i], archerSlot[i]);
			}
		}
		else if (newArcherCount < archerCount)
		{
			for (int i=archerCount-1; i>=newArcherCount; i--)
			{
				if (archers[i])archers[i].StartHide(0);
			}
		}
	}
	
	/// <summary>
	/// Same scheme as SetArcherCount, but surplus gunners are sent away with StartFlee.
	/// </summary>
	public virtual void SetGunnerCount(int newGunnerCount)
	{		
		if (newGunnerCount > gunnerCount)
		{
			for (int i=gunnerCount; i<newGunnerCount; i++)
			{
				Gunner gunner = SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ActivateItem((int)SoldierType.SOLDIER_GUNNER) as Gunner;
				if (gunner)	gunner.ReInit(new Vector3(gunnerSpawnPos.x + i * 0.75f, gunnerSpawnPos.y, gunnerSpawnPos.z), false);
			}
		}
		else if (newGunnerCount < gunnerCount)
		{
			for (int i=gunnerCount-1; i>=newGunnerCount; i--)
			{
				if (gunners[i]) gunners[i].StartFlee(0);
			}
		}
	}

	public virtual int GetRunnerCount()
	{
		return runnerCount;
	}
	
	/// <summary>
	/// Same scheme as SetGunnerCount, for runners.
	/// </summary>
	public virtual void SetRunnerCount(int newRunnerCount)
	{		
		if (newRunnerCount > runnerCount)
		{
			for (int i=runnerCount; i<newRunnerCount; i++)
			{
				Runner runner = SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ActivateItem((int)SoldierType.SOLDIER_RUNNER) as Runner;
				if (runner)	runner.ReInit(runnerSpawnPos);
			}
		}
		else if (newRunnerCount < runnerCount)
		{
			for (int i=runnerCount-1; i>=newRunnerCount; i--)
			{
				if (runners[i]) runners[i].StartFlee(0);
			}
		}
	}

	
	//#endregion
	//---------------------------------------------------------
	//#region Attack
	//---------------------------------------------------------
		
	public virtual void OnDestroy()
	{
		if (instance == this) instance = null;
	}
	
	public virtual bool OnMeleeHit(float damage)
	{
		return OnMeleeHit(damage, DoorOpenType.DESTROY_NORMAL);
	}
	
    /// <summary>
    /// Both the public flag and the absence of immunity are needed, so an instant repair also
    /// blocks damage for a short time.
    /// </summary>
    public virtual bool CanBeInvaded()
    {
        return canBeInvaded && !IsImmune();
    }
    
	/// <summary>
	/// The hit animation plays whenever the door still stands, but damage needs an invadable
	/// fortress with HP left. Camera shake scales with damage (damage 20 gives twice the base
	/// shake), and bomb hits skip it. Returns true once the hit is passed on, even if DamageDoor
	/// then ignores it.
	/// </summary>
	public virtual bool OnMeleeHit(float damage, DoorOpenType destroyType)
	{
		if (doorState!=DoorState.DESTROYED)
		{
			doorAnim.CrossFade("Hit", 0);
			
			if (CanBeInvaded()&&GetDoorHP()>0)
		    {
				if (destroyType!=DoorOpenType.DESTROY_BOMB)
                {
					float cameraShake = ConstData.instance.fortressHitCameraShake * damage/5.0f*0.5f;
                    InputMgr.instance.ShakeCam(cameraShake);
                }
                
				if (time2CalmDown <= 0) GlobalObj.instance.ShowWarning();
                time2CalmDown = ConstData.instance.fortressTime2CalmDown;
                
				switch (destroyType)
				{
					case DoorOpenType.DESTROY_NORMAL:
						AudioMgr.instance.PlayClip(SoundType.DOOR_MELEE_ATTACK, fortressPos.x);
						break;
					case DoorOpenType.DESTROY_ROCK:
						AudioMgr.instance.PlayClip(SoundType.DOOR_ROCK_ATTACK, fortressPos.x);
						break;
					case DoorOpenType.DESTROY_RAM:
						AudioMgr.instance.PlayClip(SoundType.DOOR_RAM_ATTACK, fortressPos.x);
						break;
				}

				DamageDoor(damage, destroyType);
				
				return true;
			}
		}
		return false;
	}
	
	
	/// <summary>
	/// Stat 57 gets the floored damage, at least 1, so 0.4 damage still counts as 1. New HP comes
	/// from the truncated current HP: 50 HP and 12.7 damage give 37.3, stored as 37. A surviving
	/// door flashes; a door at zero or below is destroyed.
	/// </summary>
	public virtual void DamageDoor(float damage, DoorOpenType destroyType)
	{
		// In open-door scenes, or with the invincible cheat on, the door never takes damage.
		if (SceneDefs.instance.openDoors || GlobalObj.instance.GetCheat(Cheat.CHEAT_INVENCIBLE)) return;
		
		float realDmg = (float)Math.Floor(damage);
		SaveData.instance.CurrentProfile().AddStat(57, (int)(Mathf.Max(1,realDmg)));
		int newHP = (int)(GetDoorHP() - damage);
		SetDoorHP(newHP);
		
		if (newHP > 0)	doorMatMgr.StartHighlight();
		else			OnDoorsDestroyed(destroyType);
		
		// Each hit restarts the autorepair delay.
		if (Profile.AutorepairEnabled()) repairTime = repairDelay;
	}

	
	public virtual Vector3 GetPos()
	{
		return fortressPos;
	}
	
	
	/// <summary>
	/// Currently returns the same point as GetPos.
	/// </summary>
	public virtual Vector3 GetOpenDoorPos()
	{
		return fortressPos;
	}	

	//#endregion
	//---------------------------------------------------------
	//#region Soldier management
	//---------------------------------------------------------

    public virtual int AddArcher(Archer archer)
	{
		if (archerCount < 6)
		{
			for (int i=0; i<6; ++i)
			{
				if (archers[i] == null)
				{
					archers[i] = archer;
					archerCount++;
					return i;
				}
			}
		}
		return -1;
	}
	
	
	/// <summary>
	/// A negative archerIndex means the archer never got a slot, and nothing changes.
	/// </summary>
	public virtual void RemoveArcher(Archer archer)
	{	
		if (archerCount > 0)
		{
			int i = archer.archerIndex;
			if (i >= 0)
			{
				archers[i] = null;
				archerCount--;
			}
		}
	}

	
	/// <summary>
	/// Advances the rotation once and returns null if that slot is empty or its archer is not
	/// ready; other archers are not tried.
	/// </summary>
	public virtual Archer GetNextArcher()
	{
		Archer archer = archers[SelectArcher()];
		return archer && archer.IsReady() ? archer : null;
	}
	
	/// <summary>
	/// Wraps at archerCount rather than 6: with three archers the cursor goes 0, 1, 2, 0.
	/// </summary>
	public virtual int SelectArcher()
	{
		currentArcher++;
		if (currentArcher >= archerCount) currentArcher = 0;
		return currentArcher;
	}
	
	/// <summary>
	/// Same slot scheme as AddArcher.
	/// </summary>
	public virtual int AddRunner(Runner runner)
	{
		if (runnerCount < 6)
		{
			for (int i=0; i<6; ++i)
			{
				if (runners[i] == null)
				{
					runners[i] = runner;
					runnerCount++;
					return i;
				}
			}
		}
		return -1;
	}
	
	public virtual void RemoveRunner(Runner runner)
	{	
		if (runnerCount > 0)
		{
			int i = runner.runnerIndex;
			if (i >= 0)
			{
				runners[i] = null;
				runnerCount--;
			}
		}
	}
	
	/// <summary>
	/// Strict test, so an x exactly one unit from the door counts as outside.
	/// </summary>
	public virtual bool InDoor(float posX)
	{
		return posX < doorOpenMaxX && posX > doorOpenMinX; 
	}
	
	public virtual bool DoorsClosed()
	{
		return doorState == DoorState.CLOSED;
	}
	
	/// <summary>
	/// Each successful call counts one character in, and the caller must balance it with
	/// CheckLeaveDoor. Only a closed door plays the open animation and sound.
	/// </summary>
	public virtual bool CheckEnterDoor(float posX)
	{
		if (doorState != DoorState.DESTROYED && InDoor(posX))
		{
			inDoorCharCount++;
			if (doorState == DoorState.CLOSED)
			{
				doorState = DoorState.OPEN;
				doorAnim.CrossFade("Open",0.1f);
				AudioMgr.instance.PlayClip(SoundType.DOOR_OPEN, fortressPos.x);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns false when it handled a character leaving, and true otherwise: destroyed door,
	/// nobody counted, or still inside. The door closes when the count reaches zero.
	/// </summary>
	public virtual bool CheckLeaveDoor(float posX)
	{
		if (doorState != DoorState.DESTROYED && inDoorCharCount != 0 && !InDoor(posX))
		{
			inDoorCharCount--;
			if (inDoorCharCount <= 0 && doorState == DoorState.OPEN)
			{
				doorAnim.CrossFade("Close",0.1f);
				doorState = DoorState.CLOSED;
				AudioMgr.instance.PlayClip(SoundType.DOOR_CLOSE, fortressPos.x);
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Hands the run to the first idle runner and records its slot; currentRunner stays -1 if none
	/// is idle.
	/// </summary>
	public virtual void OnRunnerStartRun()
	{
		OnStopWaving();
		
		currentRunner = -1;	
		for (int i=0; i<6; ++i)
		{
			if (runners[i] != null && runners[i].state == Runner.RunnerState.IDLE)
			{
				runners[i].StartSpawn();
				currentRunner = runners[i].runnerIndex;
				return;
			}
		}
	}
	
	//#endregion
	//---------------------------------------------------------
	//#region Door
	//---------------------------------------------------------
	
	public virtual void OnDoorsDestroyed()
	{
		OnDoorsDestroyed(DoorOpenType.DESTROY_NORMAL);
	}
	
	/// <summary>
	/// Runs once, since later calls see the destroyed state. Ram and bomb breaks also show the
	/// broken mesh, and types not listed play no animation. OnInvaded still checks immunity and the
	/// invadable flag on its own.
	/// </summary>
	public virtual void OnDoorsDestroyed(DoorOpenType doorOpenType)
	{
		if (doorState!=DoorState.DESTROYED)
		{
			doorState = DoorState.DESTROYED;
			AudioMgr.instance.PlayClip(SoundType.DOOR_DESTROY, fortressPos.x);
			
			switch (doorOpenType)
			{
				case DoorOpenType.OPEN_NORMAL:
					{
					doorAnim.CrossFade("Open", 0);
					break;
					}
				case DoorOpenType.DESTROY_NORMAL:
				case DoorOpenType.DESTROY_ROCK:
					doorAnim.CrossFade("Breaks", 0);
					break;
				case DoorOpenType.DESTROY_RAM:
				case DoorOpenType.DESTROY_BOMB:
					brokenDoor.SetActive(true);
					doorAnim.CrossFade("BreaksByRam", 0);
				    break;

			}
			OnInvaded();
			
			if (siegeMgr) siegeMgr.OnDoorsDestroyed();
		}
	}

	public virtual bool DoorsDestroyed()
	{
		return doorState == DoorState.DESTROYED;
	}
	
	//#endregion
	//---------------------------------------------------------
	//#region Gunner management
	//---------------------------------------------------------

    public virtual int AddGunner(Gunner gunner)
	{
		if (gunnerCount < 6)
		{
			for (int i=0; i<6; i++)
			{
				if (gunners[i] == null)
				{
					gunners[i] = gunner;
					gunnerCount++;
					return i;
				}
			}
		}
		return -1;
	}
	
	
	/// <summary>
	/// Frees the gunner's slingshot position without moving the others up, then clears its slot.
	/// </summary>
	public virtual void RemoveGunner(Gunner gunner)
	{	
		if (gunnerCount > 0)
		{
			int i = gunner.gunnerIndex;
			if (i >= 0)
			{
				RemoveGunnerFromSlingshotQueue(i);
				RemoveGunnerFromSlingshotOffset(i);
				gunners[i] = null;
				gunnerCount--;
			}
		}
	}
	
	public virtual void RemoveGunnerFromSlingshotQueue(int gunnerIndex)
	{
	}
	
	
	public virtual int RemoveGunnerFromSlingshotOffset(int gunnerIndex)
	{
		return RemoveGunnerFromSlingshotOffset(gunnerIndex, false);
	}
	
	/// <summary>
	/// Clears the position held by this gunner. With relocate, every later entry shifts down one
	/// position and each moved gunner gets the new x plus a stagger rising 0.1 per gunner: [3,1,4]
	/// without gunner 1 becomes [3,4] with gunner 4 at position 1. With relocate the return value
	/// is 6 instead of the freed position, because the inner loop runs to the end.
	/// </summary>
	public virtual int  RemoveGunnerFromSlingshotOffset(int gunnerIndex, bool relocate)
	{
		float         	offsetX = 0;

        for (int i=0; i<6; ++i)
		{
			if (gunnerSlingshotOffset[i] == gunnerIndex)
			{
				gunnerSlingshotOffset[i] = -1;
				
				if (relocate)
				{
					for (i++; i<6; i++)
					{
						int gunnerAux = gunnerSlingshotOffset[i];
						gunnerSlingshotOffset[i-1] = gunnerAux;
						if (gunnerAux >= 0)
						{
							gunners[gunnerAux].Relocate(SlingshotOffset(i-1), offsetX);
							offsetX += 0.1f;
						}
					}
					gunnerSlingshotOffset[5] = -1;
				}
				return i;
			}
		}
		return -1;
	}
	
	public virtual Gunner GetNextGunner()
	{
		return gunners[SelectGunner()];
	}
	
	/// <summary>
	/// Wraps at gunnerCount, like SelectArcher.
	/// </summary>
	public virtual int SelectGunner()
	{
		currentGunner++;
		if (currentGunner >= gunnerCount) currentGunner = 0;
		return currentGunner;
	}

	/// <summary>
	/// Offers the reload to gunners in slingshot order and stops at the first whose
	/// OnSlingshotReady returns true.
	/// </summary>
	public virtual void OnSlingshotReadyToReload()
	{
		for (int i=0; i<gunnerSlingshotOffset.Length; i++)
		{
			int gunnerAux = gunnerSlingshotOffset[i];
			if (gunnerAux>=0)
			{
				Gunner gunner = gunners[gunnerAux];
			 	if (gunner && gunner.OnSlingshotReady())
					return;	
			}
		}
	}
	
	public virtual void OnGunnerArrivedSlingshot(Gunner gunner)
	{
	}
	
	/// <summary>
	/// Slot 2 sits at gunnerPath.minX + 2.45.
	/// </summary>
	public virtual float SlingshotOffset(int slot)
	{
		return gunnerPath.minX + 0.25f + slot * 1.1f;
	}
	
	/// <summary>
	/// Takes the first free position; when all are taken it returns minX without reserving
	/// anything.
	/// </summary>
	public virtual float ReserveSlingshotSlot(int gunnerIndex)
	{
		for (int i=0; i<6; ++i)
		{
			if (gunnerSlingshotOffset[i] == -1)
			{
				gunnerSlingshotOffset[i] = gunnerIndex;
				return SlingshotOffset(i);
			}
		}
		return gunnerPath.minX;
	}
    
	//#endregion
	//---------------------------------------------------------
	//#region Invaded
	//---------------------------------------------------------
	
	public virtual bool IsInvaded()
	{
		return invaded;
	}
	
	public virtual void OnInvaded()
	{
		OnInvaded(null);
	}

	/// <summary>
	/// During immunity, a living invader takes a 1000-point hit and nothing else happens. Otherwise
	/// the invasion runs at most once. Each soldier gets a delay that grows by 0.05 to 0.2 per
	/// soldier (for example 0.1, 0.25, 0.4), so they react one after another. The loops stop at the
	/// group counts, so with gaps in the array the highest filled slots are not reached.
	/// </summary>
	public virtual void OnInvaded(Character character)
	{
		if (IsImmune()) {
			if (character && character.IsAlive()) character.OnHitCommon(1000.0f, Vector3.up);
			return;
		}
		
        if (invaded == false && CanBeInvaded())
        {
        	StartCoroutine(GlobalObj.instance.PlayDefeat());
			
			if (SceneDefs.instance!=null)
				SceneDefs.instance.OnStopAmbient();
			SceneDefs.instance.OnInvaded();
			
        	GlobalObj.instance.OnInvaded();
        	
            invaded = true;
            
            SlingShot.instance.OnInvaded();
            
			float vikingOffset;		
			
			vikingOffset = 0;
			
			for (int i=0; i<archerCount; i++)
			{
				vikingOffset += UnityEngine.Random.Range(0.05f, 0.2f);	
				if (archers[i]) archers[i].OnInvaded(vikingOffset);	
			}

			vikingOffset = 0;
			
			for (int i=0; i<runnerCount; i++)
			{
				vikingOffset += UnityEngine.Random.Range(0.05f, 0.2f);	
				if (runners[i]) runners[i].OnInvaded(vikingOffset);	
			}
				
			vikingOffset = 0;
			
			for (int i=0; i<gunnerCount; i++)
			{
				vikingOffset += UnityEngine.Random.Range(0.05f, 0.2f);	
				if (gunners[i]) gunners[i].OnInvaded(vikingOffset);	
			}
        }
	}

	//#endregion
	//---------------------------------------------------------
	//#region Update
	//---------------------------------------------------------
	
	public virtual void Update()
	{	
		UpdateDoor();
		UpdateCounter();
		UpdateTime2CalmDown();
		UpdateImmunity();
	}
	
	public virtual void UpdateTime2CalmDown() 
	{
		if (time2CalmDown > 0) {
			time2CalmDown -= Time.deltaTime;
			if (time2CalmDown <= 0) {
				time2CalmDown = 0;
				GlobalObj.instance.HideWarning();
			}
		}
	}
			
	/// <summary>
	/// LateUpdate runs after every Update in the frame, so the balloon tracks the runner's position
	/// for this frame.
	/// </summary>
	public virtual void LateUpdate()
	{
		UpdateBalloon();
	}

	/// <summary>
	/// Ends a timed power-up and switches back to normal arrows; arrowCount is left unchanged.
	/// </summary>
	public virtual void HideCounter()
	{
		arrowTimeOut = 0;
        selectedArrow = Arrow.ArrowType.NORMAL;
		GlobalObj.instance.EnableCounter(false);
		GlobalObj.instance.EnableRadialCounter(false);
		GlobalObj.instance.DisablePowerUps();
	}
	
	/// <summary>
	/// Shows whole seconds rounded up: 2.3 seconds shows 3 and 0.4 shows 1. The radial counter
	/// fills as 1 minus remaining over total, so 2.5 of 10 seconds left gives 0.75.
	/// </summary>
	public virtual void UpdateCounter()
	{
		if (arrowTimeOut > 0)
		{		
			arrowTimeOut -= Time.deltaTime;
			if (arrowTimeOut <= 0)
				HideCounter();
			else
			{
				int t = (int)arrowTimeOut + 1;
				if (t != lastArrowTimeOutSecs)
				{
					lastArrowTimeOutSecs = t;
					GlobalObj.instance.SetCounter(lastArrowTimeOutSecs.ToString());
				}
				
				GlobalObj.instance.SetRadialCounter(1 - arrowTimeOut / maxArrowTimeOut);
				GlobalObj.instance.EnableCounter(true);
				GlobalObj.instance.EnableRadialCounter(true);
			}
		}
	}
	
	/// <summary>
	/// Repairs only a door with HP left, so a destroyed door stays down. The profile rate is
	/// doubled per second: rate 5 at 60 fps adds about 0.167 HP, or 16,666 stored units, a frame,
	/// which only survives because of the scaling. Healing waits for repairTime and stops at the
	/// profile maximum.
	/// </summary>
	public virtual void UpdateDoor()
    {
		if (doorMatMgr != null) doorMatMgr.Update();

        int currentDoorHP = doorHP.Get();
        if (currentDoorHP > 0)
        {
			float repairRate = Profile.RepairRate() * 2.0f;
			if (repairRate <= 0)
				return;	
			
            if (repairTime > 0)
            {  
                repairTime -= Time.deltaTime;
			}
			else 
			{
				float maxHP = Profile.GetFortressHP() * g_doorPrecission;
				if (currentDoorHP < maxHP)
				{
	            	currentDoorHP = (int)(currentDoorHP + Time.deltaTime * repairRate * g_doorPrecission);
					if (currentDoorHP > maxHP) currentDoorHP = (int)maxHP;
					doorHP.Set(currentDoorHP);
				}
			}
        }		
	}

	//#endregion
	//---------------------------------------------------------
	//#region Balloons and warnings
	//---------------------------------------------------------
	
	// balloons
	public virtual void UpdateBalloonScale()
	{
		float t = Mathf.InverseLerp(-180f, -33f, InputMgr.instance.currentCam.transform.position.z);
		float s = Mathf.Lerp(2.5f, 1f, t);
		Vector3 v = new Vector3(s, s, s);
		balloon[(int)currentBalloonType].transform.localScale = v;
	}

	public virtual int GetArcherCount()
	{
        return archerCount;
	}

	/// <summary>
	/// Returns null for out-of-range indices as well as for empty slots.
	/// </summary>
	public virtual Archer GetArcher(int i)
	{
        return i >= 0 && i < archers.Length ? archers[i] : null;
	}
	public virtual Gunner GetGunner(int i)
	{
        return i >= 0 && i < gunners.Length ? gunners[i] : null;
	}
	
	public virtual Runner GetRunner()
	{
        return currentRunner >= 0 && currentRunner < runners.Length ? runners[currentRunner] : null;
	}
	
	/// <summary>
	/// Works only when a balloon type is chosen and that balloon is active. It copies the current
	/// runner's x while the balloon is not ending and keeps its own y and z.
	/// </summary>
	public virtual void UpdateBalloon()
	{
		if ((int)currentBalloonType < 3 && balloon[(int)currentBalloonType].gameObject.activeInHierarchy)
		{
			if (currentRunner >= 0 && currentRunner < runners.Length && runners[currentRunner] != null && balloon[(int)currentBalloonType].ballonState != Balloon.BallonState.END)
			{
				float posx = runners[currentRunner].trans.position.x;
				Vector3 temp = balloon[(int)currentBalloonType].transform.position;
				temp.x = posx;
				balloon[(int)currentBalloonType].transform.position = temp;
			}
			UpdateBalloonScale();
		}
	}
	
	/// <summary>
	/// Needs a current runner and runs once until OnStopWaving. The balloon is chosen from the last
	/// picked item, falls back to the other balloon on the first wave, and is placed 0.2 units
	/// along the runner's local x.
	/// </summary>
	public virtual void OnStartWaving()
	{
        if (currentRunner < 0) return;        
        if (!waving)
		{
			waving = true;
	        // If there is no last pick-up item, the balloon type from the previous wave is reused,
	        // or the other balloon when there was no previous wave.
	        PickObject pickObject = SceneDefs.instance.lastItem;
			if (pickObject)
			{
				switch (pickObject.pickObjType)
				{
					case PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER :
					case PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_GOLD	:
						currentBalloonType = BalloonType.COIN_BALLOON;
						break;
					case PickObjMgr.PickObjectPropType.PICK_OBJ_RUBY :
						currentBalloonType = BalloonType.RUBY_BALLOON;
						break;
					default :
						currentBalloonType = BalloonType.OTHER_BALLOON;
						break;
				}
			}
			else if (currentBalloonType == BalloonType.COUNT) currentBalloonType = BalloonType.OTHER_BALLOON;
			Vector3 offset;
			offset.x = 0.2f;
			offset.y = 0;
			offset.z = 0;
			balloon[(int)currentBalloonType].transform.position = runners[currentRunner].trans.TransformPoint(offset);
			balloon[(int)currentBalloonType].gameObject.SetActive(true);
			balloon[(int)currentBalloonType].StartInit();
		}
	}
	
	/// <summary>
	/// Both the in and out events finish the same way, through OnBalloonInitEnd.
	/// </summary>
	public virtual void OnBalloonIn()
	{
			OnBalloonInitEnd();
	}		
	
	/// <summary>
	/// Starts the balloon's exit; OnBalloonEndEnd hides it when that finishes.
	/// </summary>
	public virtual void OnStopWaving()
	{
		if (waving)
		{
			waving = false;
			balloon[(int)currentBalloonType].StartEnd();
		}
	}
	
	public virtual void OnBalloonOut()
	{	
		OnBalloonInitEnd();
	}

	public virtual void OnBalloonInitEnd()
	{	
		balloon[(int)currentBalloonType].StartLoop();
		if (currentRunner >= 0)	runners[currentRunner].OnStartWavingAnim();
	}
	
	/// <summary>
	/// The checks run in order, so the runner is only touched when its slot is valid and filled;
	/// the result is the runner's OnTouch answer.
	/// </summary>
	public virtual bool OnBalloonTouch()
	{
		return currentRunner>=0 && !ReferenceEquals(runners,null) && currentRunner < runners.Length && runners[currentRunner] != null && runners[currentRunner].OnTouch();
	}
	
	public virtual void OnBalloonEndEnd()
	{
		balloon[(int)currentBalloonType].gameObject.SetActive(false);
	}

	/// <summary>
	/// Covers all six archer slots whatever archerCount is; the runner handler has an empty body.
	/// </summary>
	public virtual void HideAllSoldiers(float time)
	{
		for (int i=0; i<=5; i++)
		OnArcherHiveHit(i, time);
		OnGunnerHiveHit(time);
		OnRunnerHiveHit(time);
	}
	
	/// <summary>
	/// Each tower target maps to an archer slot pair (0-1, 2-3, 4-5), the same pairs
	/// ValidAttackTarget and GetAttackTargetPos use.
	/// </summary>
	public virtual void OnHiveHit(AirborneAttackTarget attackTarget, float beeTime)
	{
		switch (attackTarget)
		{
			case AirborneAttackTarget.BG_ARCHER_TOWER:
				OnArcherHiveHit(0, beeTime);
				OnArcherHiveHit(1, beeTime);
				break;
			case AirborneAttackTarget.FG_ARCHER_TOWER:
				OnArcherHiveHit(2, beeTime);
				OnArcherHiveHit(3, beeTime);
				break;
			case AirborneAttackTarget.MID_ARCHER_TOWER:
				OnArcherHiveHit(4, beeTime);
				OnArcherHiveHit(5, beeTime);
				break;
			case AirborneAttackTarget.GUNNERS:
				OnGunnerHiveHit(beeTime);
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Each archer gets its own random delay of 0.05 to 0.2 rather than a growing one, and only
	/// archers whose CanHideShow is true react.
	/// </summary>
	public virtual void OnArcherHiveHit(int archerIndex, float beeTime)
	{
		Archer archer = archers[archerIndex];
		if (archer && archer.CanHideShow()) archer.OnHiveHit(UnityEngine.Random.Range(0.05f, 0.2f), beeTime);
	}
	
	/// <summary>
	/// Delays grow from gunner to gunner; only the delay is passed on, and beeTime is not.
	/// </summary>
	public virtual void OnGunnerHiveHit(float beeTime)
	{	
		float vikingOffset = 0;
	
		for (int i=0; i<gunnerCount; i++)
		{
			vikingOffset += UnityEngine.Random.Range(0.05f, 0.2f);
			if (gunners[i]) gunners[i].OnHiveHit(vikingOffset);
		}
	}
	
	public virtual void OnRunnerHiveHit(float beeTime)
	{	
	}
	
	/// <summary>
	/// The new archer's position and layer come from slot archerCount, while AddArcher decides
	/// which array slot it actually fills.
	/// </summary>
	public virtual bool OnArcherReinforcementsArrive()
	{	
		if (archerCount < 6)
		{
			int i= archerCount;
			Archer archer = SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ActivateItem((int)SoldierType.SOLDIER_ARCHER) as Archer;
			if (archer)	archer.ReInit(archerInitPos[i], archerSlot[i]);
			return true;
		}
		else return false;
	}
	
	public virtual bool OnGunnerReinforcementsArrive()
	{	
		if (gunnerCount < 6)
		{
			int i= gunnerCount;
			Gunner gunner = SceneDefs.instance.GetMgr((int)MgrType.SOLDIER_MGR).ActivateItem((int)SoldierType.SOLDIER_GUNNER) as Gunner;
			if (gunner)	gunner.ReInit(new Vector3(gunnerSpawnPos.x + i * 0.75f, gunnerSpawnPos.y, gunnerSpawnPos.z), false);
			return true;
		}
		else return false;
	}

	/// <summary>
	/// Short-circuit order adds a gunner only when the archers are full: with 6 archers and 2
	/// gunners, the gunner spawns at slot 2's position.
	/// </summary>
	public virtual bool OnReinforcementsArrive()
	{	
		if (OnArcherReinforcementsArrive() || OnGunnerReinforcementsArrive())
		return true;
		return false;
	}
	

	/// <summary>
	/// Limits the power-up effect and sound to once every five seconds.
	/// </summary>
	public virtual void OnReinforcements()
	{
		if (Time.time - lastReinforcementsTime > 5.0f)
		{
			lastReinforcementsTime = Time.time;
			OnPowerUp();
			AudioMgr.instance.PlayClip(SoundType.USE_BOOSTER);
		}
	}
	
	/// <summary>
	/// A booster of the selected arrow type adds to what is left (10 arrows plus 5 gives 15);
	/// another type replaces it. Always returns true.
	/// </summary>
	public virtual bool OnArrowBooster(Arrow.ArrowType arrow, float _arrowCount, float timeOut)
	{
		if (arrow == selectedArrow)
		{
			_arrowCount += arrowCount;
			timeOut		+= arrowTimeOut;
		}
		SelectArrow(arrow, _arrowCount, timeOut);
		OnPowerUp();
		return true;
	}
	
	public virtual void SelectArrow(Arrow.ArrowType arrow, float _arrowCount)
	{
		SelectArrow(arrow, _arrowCount, 0);
	}
	
	/// <summary>
	/// A counted power-up takes priority in the display; otherwise a timed one records its full
	/// length for the radial counter. The power-up HUD is enabled only when the arrow's HUD entry
	/// is zero or above.
	/// </summary>
	public virtual void SelectArrow(Arrow.ArrowType arrow, float _arrowCount, float timeOut)
	{
		// If already counting must stop existing counter since it's not valid anymore
		if (timeOut <= 0 && arrowTimeOut > 0) HideCounter();
		
		int arrow_hud = Arrow.arrowHud[(int)arrow];
		if (arrow_hud >= 0) GlobalObj.instance.EnablePowerUp((HUD_Message)arrow_hud);
		
        selectedArrow = arrow;
		arrowCount 	  = (int)_arrowCount;
		arrowTimeOut  = timeOut;

		if (arrowCount > 0) 
		{
			GlobalObj.instance.SetCounter(ComputeArrowCount());
			GlobalObj.instance.EnableCounter(true);
		}
		else if (arrowTimeOut > 0)
		{
			maxArrowTimeOut = arrowTimeOut;
			int t = (int)arrowTimeOut + 1;
			lastArrowTimeOutSecs = t;
			GlobalObj.instance.SetCounter(lastArrowTimeOutSecs.ToString());
			GlobalObj.instance.EnableCounter(true);
		}
	}
	
	/// <summary>
	/// Shows volleys, not arrows: 7 arrows of the triple type show as 2.
	/// </summary>
	public virtual int ComputeArrowCount()
	{
        switch (selectedArrow)
		{
			case Arrow.ArrowType.DOUBLE_ARROW:
				return (int)(arrowCount / 2);
			case Arrow.ArrowType.TRIPLE_ARROW:
				return (int)(arrowCount / 3);
			default:
				return (int)(arrowCount);
		}
	}

	/// <summary>
	/// Only counted power-ups are consumed here; at zero the type returns to normal and the HUD is
	/// cleared, while timed power-ups expire in UpdateCounter.
	/// </summary>
	public virtual Arrow SpawnArrow()
	{
		Arrow arrow = SceneDefs.instance.GetMgr((int)MgrType.ARROW_MGR).ActivateItem((int)Arrow.arrowPrefab[(int)selectedArrow]) as Arrow;
		if (arrowCount > 0)
		{
			arrowCount--;
			if (arrowCount <= 0)
			{
				arrowCount = -1;	
				selectedArrow = Arrow.ArrowType.NORMAL;
				GlobalObj.instance.EnableCounter(false);
				GlobalObj.instance.DisablePowerUps();
			}
			else
			{
				GlobalObj.instance.SetCounter(ComputeArrowCount());
			}
		}
		return arrow;
	}
	
	/// <summary>
	/// Tests against a 2.5-unit vertical segment starting at the fortress position. Damage falls
	/// off with squared distance: radius 4 and distance 2 give (16 - 4) / 16 = 0.75 of the bomb
	/// damage. Results of 10 or less are dropped.
	/// </summary>
	public virtual void OnExplosion(Vector3 pos, float radius)
	{
		Vector3 fortressTop = GetPos();
		Vector3 fortressBottom;
		fortressBottom.x = fortressTop.x;
		fortressBottom.y = fortressTop.y + 2.5f;
		fortressBottom.z = fortressTop.z;
		
		float sqrDist = Util.GetSqrDistToSegment(pos, fortressTop, fortressBottom);
		float sqrRadius = radius * radius;
		
		if (sqrDist < sqrRadius)
		{
			float perc = Mathf.Clamp((sqrRadius - sqrDist) / (sqrRadius), 0, 1);
			float damage = ConstData.instance.bombAttackDamage*perc;
			if (damage > 10.0f) instance.OnMeleeHit(damage, DoorOpenType.DESTROY_BOMB);
		}
	}
	
	/// <summary>
	/// Moves the cursor at most four times to the next valid target; if none is valid it ends back
	/// on the target it started from and returns that.
	/// </summary>
	public virtual AirborneAttackTarget ComputeAttackTarget()
	{
		for (int i=0; i<4; i++)
		{
			lastAttackedTarget++;
			if (lastAttackedTarget >= 4) lastAttackedTarget = 0;
			if (ValidAttackTarget((AirborneAttackTarget)lastAttackedTarget)) break;
		}
		return (AirborneAttackTarget)lastAttackedTarget;
	}
	
	/// <summary>
	/// Plays one effect per tower with a valid archer in either slot of its pair, placed at the
	/// pair's first slot.
	/// </summary>
	public virtual void OnPowerUp()
	{
		SwarmItem powerUpEffect = null;
		
		if (archers[0] && archers[0].ValidArcher() || archers[1] && archers[1].ValidArcher())
		{
			powerUpEffect = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.POWER_UP);
			if (powerUpEffect) powerUpEffect.transform.position = archerInitPos[0];
		}

		if (archers[2] && archers[2].ValidArcher() || archers[3] && archers[3].ValidArcher())
		{
			powerUpEffect = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.POWER_UP);
			if (powerUpEffect) powerUpEffect.transform.position = archerInitPos[2];
		}

		if (archers[4] && archers[4].ValidArcher() || archers[5] && archers[5].ValidArcher())
		{
			powerUpEffect = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.POWER_UP);
			if (powerUpEffect) powerUpEffect.transform.position = archerInitPos[4];
		}
	}

	public virtual bool ValidAttackTarget(AirborneAttackTarget attackTarget)
	{
		if (archers == null) return false;
		
		switch (attackTarget)
		{
			case AirborneAttackTarget.BG_ARCHER_TOWER:
				return archers.Length > 0 && archers[0] != null && archers[0].ValidArcher() ||
						archers.Length > 1 && archers[1] != null && archers[1].ValidArcher();
			case AirborneAttackTarget.FG_ARCHER_TOWER:
				return archers.Length > 2 && archers[2] != null && archers[2].ValidArcher() ||
						archers.Length > 3 && archers[3] != null && archers[3].ValidArcher();
			case AirborneAttackTarget.MID_ARCHER_TOWER:
				return archers.Length > 4 && archers[4] != null && archers[4].ValidArcher() ||
						archers.Length > 5 && archers[5] != null && archers[5].ValidArcher();
			case AirborneAttackTarget.GUNNERS:
				for (int i=0; i<gunners.Length; i++) if (gunners[i] && gunners[i].ValidTarget()) return true;
				return false;
			default:
				return false;
		}		
	}
	
	/// <summary>
	/// Towers are aimed one unit above their first slot. Gunners get a random point within the
	/// first third of the path, measured from its last point toward its first, one unit up.
	/// </summary>
	public virtual Vector3 GetAttackTargetPos(AirborneAttackTarget attackTarget)
	{
		switch (attackTarget)
		{
			case AirborneAttackTarget.BG_ARCHER_TOWER:
				Vector3 pos = archerInitPos[0];
				pos.y += 1.0f;
				return pos;
			case AirborneAttackTarget.FG_ARCHER_TOWER:
				pos = archerInitPos[2];
				pos.y += 1.0f;
				return pos;
			case AirborneAttackTarget.MID_ARCHER_TOWER:
				pos = archerInitPos[4];
				pos.y += 1.0f;
				return pos;
			case AirborneAttackTarget.GUNNERS:
				float f = UnityEngine.Random.Range(0.0f, 0.33f);
				pos = Vector3.Lerp(gunnerPath.path[gunnerPath.pathCount-1], gunnerPath.path[0], f);
				pos.y += 1.0f;
				return pos;
			default:
				return instance.airborneAttackPos;
		}			
		
	}
	
	public virtual Vector3 GetArcherPos()
	{
		return archerInitPos[0];
	}
	
	public virtual bool IsImmune()
	{
		return immuneTimer > 0;
	}
	
	/// <summary>
	/// Compares against truncated HP, so 99.9 of 100 still counts as damaged. A repair fills the
	/// door to the maximum and starts immunity; without damage it returns false and nothing
	/// happens.
	/// </summary>
	public virtual bool OnFortressRepair()
	{
		// Instant repair if we can
		int fortressHP = (int)Profile.GetFortressHP();
		if (GetDoorHP() < fortressHP)
		{
			AudioMgr.instance.PlayClip(SoundType.FORTRESS_INSTANT_REPAIR);
			SetDoorHP(fortressHP);
			StartImmunity();
			return true;
		}
		return false;
	}
	
	public virtual void StartImmunity()
	{
		immuneTimer = maxImmuneTimer;
	}
	
	/// <summary>
	/// Clamped at zero so IsImmune turns false as soon as the time is used up.
	/// </summary>
	public virtual void UpdateImmunity()
	{
		if (immuneTimer > 0)
		{
			immuneTimer -= Time.deltaTime;
			if (immuneTimer < 0) immuneTimer = 0;
		}
	}
	
	
	public virtual Princess GetPrincess()
	{
		return princess;
	}
	
	/// <summary>
	/// The Princess child is optional; when found, it starts with StartPanic(false).
	/// </summary>
	public virtual void InitPrincess()
	{	
		Transform princessT = transform.Find("Princess");
		if (princessT != null)
		{
			princess = princessT.gameObject.GetComponent(typeof(Princess)) as Princess;
			if (princess) princess.StartPanic(false);
		}
	}
	
	public virtual void PrincessPanic()
	{
		PrincessPanic(false);
	}
	
	/// <summary>
	/// Every princess wrapper does nothing when no princess was found.
	/// </summary>
	public virtual void PrincessPanic(bool scream)
	{
		if (princess)
			princess.StartPanic(scream);
	}
	
	public virtual void PrincessTalk()
	{
		if (princess)
			princess.StartTalk();
	}
	public virtual void PrincessToPanic()
	{
		PrincessToPanic(false);
	}
	
	public virtual void PrincessToPanic(bool scream)
	{
		if (princess)
			princess.StartToPanic(scream);
	}
	
	public virtual void PrincessIdle()
	{
		if (princess)
			princess.StartIdle();
	}
	
	public virtual void PrincessBerserker()
	{
		if (princess)
			princess.StartBerserker();
	}
	//#endregion
}

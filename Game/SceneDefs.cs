/*
 * Holds the state of one assault scene and drives it frame by frame. Awake binds the scene to
 * GlobalObj and to the swarm managers it finds by name. Start sets up textures, boosters, weather
 * emitters, the sea and render queues, and OnSceneReady runs one short Invoke later to spawn
 * defenders and wake obstacles. Each Update ticks the managers, arrow combos, the assault state
 * machine, wind, rain, storm and sea, while floor queries interpolate a ground profile sampled
 * once into fixed arrays. Wind, rain and rock choice share one ListChangeMode scheme, and the
 * static instance field gives other scripts the live scene.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

[System.Serializable]
public class SceneDefs : MonoBehaviour{
	/// <summary>
	/// SmoothGroundNormals averages up to normalAverageCount-1 neighbours on each side of a sample,
	/// and repeats the whole pass normalSmoothIteration times.
	/// </summary>
	[NonSerialized]
	public static int normalAverageCount=10;
	[NonSerialized]
	public static int normalSmoothIteration=3;
	[NonSerialized]
	public static float g_TextReadTime = 3.0f;

	[NonSerialized]
	public static float g_WaitForPickTime = 2.5f;
	// Sort slot of each LayerDef for ComputeLayer, and the depth of the plane the coins and the player's bolts sit on.
	public static int[] g_Layer = new int[LayerDefs.g_RenderLayerQueue.Length];
	public const float BACK_FG_PLAYER_COIN = 0f;
	public SceneCategory [] sceneCategory;
	[HideInInspector]
	public bool waterLevel;
	/// <summary>
	/// Awake sets this to the newest scene. OnSceneDestroy clears it only while it still points at
	/// that object, so destroying an older scene does not wipe a newer scene's reference.
	/// </summary>
	[System.NonSerialized]
	public static SceneDefs instance;

	/// <summary>
	/// GameObject.Find looks these names up in Awake, and the position of each name is its index in
	/// mgr. Every MgrType value cast to int for GetMgr or LateUpdate therefore picks the manager at
	/// that position in this list.
	/// </summary>
	[System.NonSerialized]
	public static string[] mgrName=new string[]{
		"RockMgr",
		"BoxMgr",
		"BeeMgr",
		"ArrowMgr",
		"SoldierMgr",
		"BoltMgr",
		"PointsEventMgr"
	};

	/// <summary>
	/// InitializeCamouflageMgr indexes this list by stageIndex. With two entries, only stage
	/// indices 0 and 1 have a prefab path.
	/// </summary>
	[System.NonSerialized]
	public static string[] camouflageMgrName=new string[]{
		"spring/CamouflageMgr",
		"Autumn/CamouflageMgr"
	};

	public string[] processTexOverride;
	public string sceneName="Unnamed";
	public int stageIndex=-1;
	public int assaultIndex=-1;
	public int sceneParam=-1;

	[HideInInspector]
	public float						globalArcherDelayMult=1;

	public Profile.Booster []	sceneBooster;

	public bool verticalPanEnabled=true;
	public bool zoomAxisEnabled=false;
	public float zoomAxis=18;
	public float zoomAxisRadius=0;
	public float minCameraDistOverride=0;
	public float maxCameraDistOverride=0;
	public float maxSlingshotRangeOverride=-1;

	/// <summary>
	/// OnSceneReady matches these entries by index to VikingSpawnPoint.airborneTypeData. Null
	/// entries, and entries without airborneSrcOffsetOverride set, are skipped.
	/// </summary>
	public AirborneDataOverride [] airborneDataOverride;
	////////////////////////////
	//Start "script settings" for this object
	public bool intro=false;//if true, plays the intro after X seconds
	public bool openDoors=false;//if true, open the doors beofre the AI spawns
	public float maxHeightOffset=33;//up limit for the camera
	public float minHeightOffset=-8;//down limit for the camera
	public float fortressFocusLength=15;//the camera goes from the vikings to this distance in front of the fortress
	public float fortressFocusHeight=15;//the camera goes from the vikings to this distance in front of the fortress

	/// <summary>
	/// Total z span used by DepthIndex2Depth: layered objects are placed between +depthScale/2 and
	/// -depthScale/2.
	/// </summary>
	public float depthScale=10;

	[HideInInspector]
	public GameObject		sky;

	/// <summary>
	/// When set, UpdateSceneBounds ignores the fortress doors and ends the camera range 5 units
	/// inside the floor's right edge.
	/// </summary>
	public bool 			twoSided=false;

	//Limits of the valid floor for this scene
	[HideInInspector]
	public Vector3 vMaxFloor;
	[HideInInspector]
	public Vector3 vMinFloor;

	//Limits of the camera for this scene
	public Vector3 vMaxScene;
	/// <summary>
	/// UpdateSceneBounds rebuilds these camera limits together with vMaxScene. The Set*Scene
	/// methods move the wind emitter after changing them.
	/// </summary>
	public Vector3 vMinScene;


	/// <summary>
	/// Sets the number of ground samples between groundLeft and groundRight. The sample arrays
	/// below hold 1000 entries, so a value above 1000 would index past them.
	/// </summary>
	public int groundHeightSampleCount=1000;
	/// <summary>
	/// groundHeightIn holds the raycast height at each sample. groundHeightOut holds the height the
	/// segment leaving that sample starts from, and it equals the next sample's height when the
	/// step between them exceeds Viking.g_fStartFallingHeight. That makes the jump happen at the
	/// earlier sample instead of across a ramp.
	/// </summary>
	[HideInInspector]
	public float [] groundHeightIn=new float[1000];
	[HideInInspector]
	public float [] groundHeightOut=new float[1000];
	[HideInInspector]
	public Vector3 [] groundNormal=new Vector3[1000];

	/// <summary>
	/// These are the world x range where a downward ray hits the Ground layer and the spacing
	/// between samples. Awake treats groundLeft == groundRight, for example both still 0, as a
	/// scene whose ground was never sampled.
	/// </summary>
	[HideInInspector]
	public float 			groundLeft;
	[HideInInspector]
	public float 			groundRight;
	[HideInInspector]
	public float 			groundDelta;

	/// <summary>
	/// ComputeGroundHeight sets this just right of the first height step of at least one unit found
	/// walking left from the fortress. GetMinRunnerX returns the larger of this and vMinScene.x -
	/// 0.5.
	/// </summary>
	public float 			minRunnerX=float.MinValue;

	/// <summary>
	/// These count loose and carried pick items. The assault end checks require both to be zero or
	/// below, and DelayedVictory keeps waiting while pickItemCount is above zero.
	/// </summary>
	public int				pickItemCount=0;
	public int				carriedPickItemCount=0;

	[HideInInspector]
	public PickObject		lastItem;

	/// <summary>
	/// Holds the swarm managers in mgrName order, filled in Awake. Update, LateUpdate, GetMgr and
	/// SetEnabled index it without null checks, so every name must resolve before they run.
	/// </summary>
	SwarmItemManager[] mgr=new SwarmItemManager[mgrName.Length];

	/// <summary>
	/// InitializeCamouflageMgr binds this on first call. Update, ClearManagers and SetEnabled skip
	/// it while it is null.
	/// </summary>
	[HideInInspector]
	public SwarmItemManager camouflageMgr;

	public ProcessTexData	mainProcessTexData;
	public ProcessTexData[]	srcTextures;

	/// <summary>
	/// AddThreat and RemoveThreat change threatLevel without clamping. The end checks treat any
	/// value of zero or below as spent threat.
	/// </summary>
	public float			threatLevel=0;
	public float			targetThreatLevel=0;

	public int				spawnedPoints=0;

	public Color			fogColor=Color.white;
	public Vector2			fogRange=Vector2.zero;

	//True if the scene complety loads and Start() is executed. Used to avoid error because some objects are accesed from this instance and they may not be created yet 
	bool sceneReady=false;

	////////////////////////////
	//Debug parameters
	public bool		debugDrawLimits			 = true;
	public bool		debugDrawLayers			 = false;
	public bool		debugDrawGround			 = false;
	public bool		debugDrawFortressWalls	 = false;
	public bool		debugDrawRunnerRange	 = false;

	/// <summary>
	/// Sets the capacity of obstacles. AddObstacle keeps the first obstacleCount entries sorted by
	/// ascending x, and every stored obstacle carries its own index through SetObstacleIndex.
	/// </summary>
	[NonSerialized]
	public static int MAX_OBSTACLE=4;
	public Obstacle [] obstacles=new Obstacle[MAX_OBSTACLE];
	public int 		obstacleCount=0;

	////////////////////////////
	//Assault vars
	[NonSerialized]
	public static int maxBoltTargets=16;
	/// <summary>
	/// Every bolt uses this radius, both in BoltData and for the collision sector search.
	/// </summary>
	[NonSerialized]
	public static float defBoltRadius=10;

	/// <summary>
	/// Sets the longest gap in seconds between two arrow kills that still extends a combo.
	/// UpdateArrowCombo closes the combo once Time.time - lastKillTime reaches it.
	/// </summary>
	[NonSerialized]
	public static float arrowComboTime=0.33f;
	float 			lastKillTime=-1;//last time we killed a viking
	int 			arrowComboCount=0;//combo counter
	Vector3 		lastArrowComboPos;
	/// <summary>
	/// Stores the handle returned by GlobalObj.AddComboEvent and passes it back on the next kill,
	/// so the same combo event is updated. -1 means no event exists yet.
	/// </summary>
	int 			arrowComboIndex=-1;

	/// <summary>
	/// Sets the range, in seconds, of blend durations drawn for each automatic wind change.
	/// minWindBlend is also the default blend of SetWindType(WindType).
	/// </summary>
	[NonSerialized]
	public static float 	minWindBlend=1.33f;
	[NonSerialized]
	public static float 	maxWindBlend=2.50f;

	/// <summary>
	/// Sets the range, in seconds, of blend durations drawn for automatic rain changes.
	/// minRainBlend is also the default of SetRainStrength(RainStrength).
	/// </summary>
	[NonSerialized]
	public static float 	minRainBlend=1.5f;
	[NonSerialized]
	public static float 	maxRainBlend=3.0f;

	/// <summary>
	/// UpdateScene reads this state machine. OnSceneReady sets RUN, BunchSpawner can set
	/// FINAL_WAVE, and DelayedVictory, DelayedDefeat and OnAssaultEnd set END, after which the two
	/// delayed end methods do nothing.
	/// </summary>
	[HideInInspector]
	public AssaultState assaultState=AssaultState.NONE;
	////////////////////////////
	//Wind vars
	float windFrequencyScale=0.5f; //The frequency scale parameter for wind. This value is passed to the shaders slow for affecting vegetation movement
	Vector4 windDir=new Vector4(1,0,1,0); //The wind direction vector. This vector is passed to the shaders to get a common wind direction without the use of tangeng vectors which makes artists nightmare.
	[HideInInspector]
	public float windForce; //The magnitude of the force which is applied to the segments of the particle systems affected by wind.
	float fromWindFrequencyScale=0.5f;//private value for blending from FrequencyScale ot targetFrequencyScale
	Vector4 fromWindDir=Vector4.zero;//private value for blending from direction ot targetDirection
	float fromWindForce=0;//private value for blending from force ot targetForce
	float targetWindFrequencyScale=0.5f;//private value for blending to FrequencyScale
	Vector4 targetWindDir=Vector4.zero;//private value for blending to direction
	float targetWindForce=0;//private value for blending to force
	/// <summary>
	/// These hold the blend durations of the running wind coroutines. The direction keeps one
	/// duration per component, so its four channels blend independently.
	/// </summary>
	float targetWindFrequencyScaleTime=0;
	Vector4 targetWindDirTime=Vector4.zero;
	float targetWindForceTime=0;

	//The material following wind. Used to change the direction and frequencyScale in a common way
	public Material[]	windMaterial=new Material[1024];
	/// <summary>
	/// windMaterial receives _Wind and _FrequencyScale, and initializeWindMaterialNow replaces it
	/// with an array sized to the matching renderers. windMaterialCount is the write offset used
	/// when appending to it.
	/// </summary>
	public int 			windMaterialCount=0;

	ParticleSystem		windEmmiter;

	////////////////////////////
	//System runntime variables
	WindType			currentWindType=WindType.COUNT;//wind type is the type of combination between magnitude and direction of the wind. @see WindType
	public WindData[]	windData;
	/// <summary>
	/// Points to the windData entry in effect. SetWindDataList sets it to -1 for the sequence
	/// modes, so the first UpdateWind step lands on entry 0.
	/// </summary>
	int					currentWindData=0;
	public ListChangeMode windMode=ListChangeMode.NO_CHANGE;
	/// <summary>
	/// Holds the seconds left until the next automatic wind change. UpdateWind counts it down while
	/// windMode is not NO_CHANGE.
	/// </summary>
	float				nextWindChangeTime=-1;
	public float		minWindChangeTime=3;//lower limit for wind change time interval
	public float		maxWindChangeTime=10;//upper limit for wind change time interval

	/// <summary>
	/// Stores the per-renderer material copies made by SetupEnvRenderQueue. TrackInstancedMaterial
	/// records them, doubling the array when it is full, and DestroyInstancedMaterials frees them.
	/// instancedMaterialCount is the filled length.
	/// </summary>
	Material[] instancedMaterial=new Material[64];

	int instancedMaterialCount=0;

	////////////////////////////
	//Rain vars
	ParticleSystem	rainEmmiter;
	Animation		rainAnim;

	float 			fromRainStrength=0;
	float 			targetRainStrength=0;
	float 			targetRainStrengthTime=0;
	float			rainStrength=0; //The rain strength. It affects the particle emission rate.

	////////////////////////////
	//System runntime variables
	RainStrength	currentRainStrength=RainStrength.COUNT;
	public RainData[] rainData;
	int				currentRainData=0;
	public ListChangeMode 		rainMode=ListChangeMode.NO_CHANGE;
	float				nextRainChangeTime=-1;
	public float		minRainChangeTime=3;//lower limit for rain change time interval
	public float		maxRainChangeTime=10;//upper limit for rain change time interval

	////////////////////////////
	//System runntime variables for storm
	public StormData	stormData=new StormData();

	////////////////////////////
	//Sea Update material
	GameObject	sea;
	/// <summary>
	/// For each Sea child this keeps its shared material and, for three wave curves and the pan, a
	/// Vector3 of (current time, window start, window end). UpdateSeaMaterial advances and wraps
	/// these values.
	/// </summary>
	Material[] seaMaterial;
	Vector3[]	seaTimeCurve1;
	Vector3[]	seaTimeCurve2;
	Vector3[]	seaTimeCurve3;
	Vector3[]	seaPanTime;
	////////////////////////////
	//Rock vars

	public RockData[] rockData;
	/// <summary>
	/// This is the selection mode for GetRockType. For RANDOM_FROM_LIST each rockData weight must
	/// be a descending threshold, as built by InitializeRockData or DefRockSetup.
	/// </summary>
	public ListChangeMode	rockMode=ListChangeMode.NO_CHANGE;
	/// <summary>
	/// Marks the next entry for the sequence modes. SEQUENCE holds at the last entry and
	/// SEQUENCE_LOOP wraps to 0.
	/// </summary>
	public int		currentRockDataIndex=0;

	/// <summary>
	/// GetRockType raises this for every rock it lets through the cap, including rocks the
	/// slingshot predefines, and compares it with maxRockCount.
	/// </summary>
	[HideInInspector]
	public int		spawnedRocks=0;
	public int		maxRockCount=-1;// how many rocks to spawn this scene. If negative, unlimited

	////////////////////////////
	//Wait and see vars
	bool 			archersSpawned=false;
	/// <summary>
	/// These guards make SpawnArchers, SpawnGunners and SpawnRunners act once. HideArchers clears
	/// the archer guard so archers can be spawned again.
	/// </summary>
	bool 			gunnersSpawned=false;
	bool 			runnersSpawned=false;

	public AreaData []	areaData;
	public CustomCamData[]	camData;

	public float		catapultAttackPoint=0;
	public float		ramReleasePoint=21;
	
	////////////////////////////
	//Airborne vars
	public Vector3 airborneSpawnPos=new Vector3(0,0,0);
	
	////////////////////////////
	//Vicking Spawnpoint vars
	public VikingSpawnPoint.SpawnPosData[]		spawnPos;

	////////////////////////////
	//Star Goal management
	protected float				sceneTime;
	/// <summary>
	/// Holds the star callbacks and their arguments, read by GetGoalString and CheckStarGoal. The
	/// Setup*Star helpers write into this array, so it has to be allocated before they are called.
	/// </summary>
	protected StartManagementData[]	starManagementData;

	////////////////////////////
	//Warrior Wave vars
	public	waveData []				waveList;
	/// <summary>
	/// Points to the next waveList entry for SpawnNextWave. It advances even when the instantiated
	/// prefab has no Wave component.
	/// </summary>
	protected int					currentWaveIndex=0;
	/// <summary>
	/// Holds per-scene counters indexed by Profile.TransientStat and stays null until
	/// InitTransientStats. AddTransientStat ignores calls while it is null.
	/// </summary>
	protected int[]					transientStat;
	/// <summary>
	/// UseBooster raises this once per booster consumed in this scene.
	/// </summary>
	[HideInInspector]
	public int						usedBoosterCount=0;
	////////////////////////////
	//Ambient sound vars
	bool		windPlaying=false;
	/// <summary>
	/// This is the wind loop source: either this object's own AudioSource, when its clip name
	/// contains WindLoop, or a looping source added at volume 0 by CreateWindAudioSource.
	/// windPlaying records which fade was requested last.
	/// </summary>
	AudioSource		windAudioSource;

	////////////////////////////
	//Speech stuff
	protected int       		speechHandle=-1;

	/// <summary>
	/// Returns the manager at position i of mgrName. Callers pass a MgrType value cast to int.
	/// </summary>
	public virtual SwarmItemManager GetMgr(int i){ return mgr[i];}

	public virtual void ComputeStageAssault(){

	}

	/// <summary>
	/// The base scene reports -1. The method is virtual, so a scene class can return its own value.
	/// </summary>
	public virtual int ComputeChallenge(){
		return -1;
	}

	/// <summary>
	/// Publishes this as instance and makes sure GlobalObj exists. It adopts this scene's stage and
	/// assault only when the global indices are still negative, and samples the ground if it was
	/// never baked. It then binds and initializes the swarm managers and turns rock weights into
	/// thresholds. InitializeRockData rewrites the weights in place, so a second run would change
	/// the probabilities.
	/// </summary>
	public virtual void Awake(){

		instance=this;
		threatLevel=0;
		GlobalObj go=GlobalObj.ForceGlobalObjCreation();
		if (GlobalObj.instance.currentStageIndex < 0)
			GlobalObj.instance.currentStageIndex=stageIndex;
		if (GlobalObj.instance.currentLevelIndex < 0)
			GlobalObj.instance.currentLevelIndex=assaultIndex;

		// Equal edges, such as both still 0 in a scene that was never baked, mean no ground
		// samples exist yet.
		if (groundLeft == groundRight)
			ComputeGroundHeight();


		float msec=Util.GetCurrentMSec ();
		// Each name in mgrName must resolve to a scene object. GameObject.Find returns null
		// otherwise, and the chained GetComponent call would then throw.
		for (int i = 0; i < mgrName.Length; i++)
			mgr[i] = (SwarmItemManager)GameObject.Find (mgrName [i]).GetComponent (typeof(SwarmItemManager));

		for (int i = 0; i < mgrName.Length; i++)
			mgr[i].Initialize (1);
		Debug.Log("\n\n\nSceneDefs mgr initialize time: " + ((Util.GetCurrentMSec () - msec)/1000.0f) + "\n\n\n");

		InitializeRockData ();

	}

	/// <summary>
	/// Lazily binds the camouflage manager. It reuses an object named CamouflageMgr if the scene
	/// has one, otherwise it loads the stage's prefab from Resources (first setting a negative
	/// stageIndex to 0) and renames the instance so later lookups find it. Initialize runs only on
	/// the first binding, and later calls return the cached manager.
	/// </summary>
	public virtual SwarmItemManager InitializeCamouflageMgr(){
		if (camouflageMgr == null) {
			GameObject go = GameObject.Find ("CamouflageMgr");
			if (go == null) {
				if (stageIndex < 0)
					stageIndex = 0;
				go = UnityEngine.Object.Instantiate (Resources.Load (camouflageMgrName [stageIndex])) as GameObject;
				go.name = "CamouflageMgr";
			}
			camouflageMgr = go.GetComponent (typeof(SwarmItemManager)) as SwarmItemManager;
			if (camouflageMgr != null)
				camouflageMgr.Initialize (1);
		}

		return camouflageMgr;
	}

	public virtual void OnDestroy(){
		OnSceneDestroy ();
	}

	/// <summary>
	/// Clears the bound swarm managers and the camouflage manager, skipping any slot that is still
	/// null.
	/// </summary>
	public virtual void ClearManagers(){
		for (int i = 0; i < mgrName.Length; i++)
			if (mgr [i] != null)
				mgr [i].Clear ();
		if (camouflageMgr != null)
			camouflageMgr.Clear ();
	}

	/// <summary>
	/// Stops coroutines and speech, removes the wind emitter together with its material copy, and
	/// hides the progress bar and fortress repair. It then frees the render-queue material copies
	/// and the boosters, and releases instance only if it still refers to this scene.
	/// </summary>
	public virtual void OnSceneDestroy(){
		
		StopAllCoroutines();
		StopSpeech ();
		if (windEmmiter) {
			// Reading renderer.material yields the emitter's own material copy, created if needed,
			// and that copy is destroyed right away before the emitter object itself.
			DestroyImmediate (windEmmiter.renderer.material);
			Destroy (windEmmiter.gameObject);
			windEmmiter = null;
		}
		if (GlobalObj.instance != null) {
			GlobalObj.instance.DisableProgressBar ();
			GlobalObj.instance.DestroyFortressRepair ();
		}
		DestroyInstancedMaterials ();
		if (GlobalObj.instance != null)
			GlobalObj.instance.DestroyBoosters ();
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Runs after every Awake in the scene. It starts the audio loops and ambient sound, processes
	/// textures, installs boosters, and resets points unless the assault is endless. It then
	/// resolves and applies sceneParam, backs up stats, and fills the floor limits when they are
	/// degenerate. Finally it prepares input cameras, the weather emitters, the sea, render queues
	/// and storm, counts a play attempt, and starts or stops music.
	/// </summary>
	public virtual void Start () {
		AudioMgr.instance.PlayLoops(true);
		
		PlayAmbient ();
		
		GlobalObj.instance.ProcessTextures (mainProcessTexData, srcTextures);
		InitBoosters ();
		if (!GlobalObj.instance.IsEndlessAssault ())
			GlobalObj.instance.ResetPoints ();

		// A sceneParam set in the inspector is kept. A negative one is derived from the global
		// stage and level, and SetupSceneParam then keeps only the matching Assault_NN child.
		if (sceneParam < 0 && GlobalObj.instance.currentStageIndex >= 0 && GlobalObj.instance.currentLevelIndex >= 0)
			sceneParam = ConstData.instance.SceneParam (GlobalObj.instance.currentStageIndex, GlobalObj.instance.currentLevelIndex);
		SetupSceneParam ();
		GlobalObj.instance.BackupStats ();
		////////////////////////////////////
		// Compute the limits of the scene if they are not valid
		if (vMinFloor.x == vMaxFloor.x || vMinFloor.y == vMaxFloor.y)
			ComputeLimits (false);

		////////////////////////////////////
		//Init inputManagers cameras
		InputMgr.instance.InitializeCameraData ();

		////////////////////////////////////
		//Load wind emmiter and init values
		GameObject go=Util.GetWind();
		if (go)
			windEmmiter=(ParticleSystem)go.GetComponentInChildren(typeof(ParticleSystem));

		if (windEmmiter) { // Initialize emmision and common properties
			SetupWindEmmiterOnce();
			windEmmiter.enableEmission=false;
		}

		// InitializeWind runs 0.25 s later through Invoke. Until then currentWindType stays COUNT
		// and UpdateWind does nothing.
		Invoke ("InitializeWind", 0.25f);

		GameObject go2=Util.GetRain();
		if (go2) {
			rainEmmiter=(ParticleSystem)go2.GetComponentInChildren(typeof(ParticleSystem));
			rainAnim=go2.animation;
			// Rain starts on the calm clip. ForceWindType later crossfades the rain animation to
			// the clip that matches the chosen wind.
			rainAnim.Play ("Rain_NoWind");
			InitializeRain();
		}
		
		InitSeaMaterial();
		SetupEnvRenderQueue();
		// SetupEnvRenderQueue, called just above, may already have set sky from a BG_Far renderer
		// whose shader name contains sky. Util.GetStorm is used only when it did not.
		if (sky == null)
			sky=Util.GetStorm();
		if(sky!=null)
			stormData.Init (sky);
		// OnSceneReady follows 0.016 s later, about one frame at 60 fps, after every Start has
		// run.
		Invoke ("OnSceneReady", 0.016f);

		// The attempt counter lives in the current profile's entry for this stage and level. A
		// negative stage or level index skips it.
		if (GlobalObj.instance.currentStageIndex >= 0 && GlobalObj.instance.currentLevelIndex >= 0) {
			Profile p = SaveData.instance.CurrentProfile ();
			Profile.StageData sd = p.stageData [GlobalObj.instance.currentStageIndex];
			Profile.LevelData ld = sd.levelData [GlobalObj.instance.currentLevelIndex];
			ld.attempts++;
		}

		GlobalObj.instance.InitializeBooster();
		if (PlayMusicOnStartup()) {
			SetInGameTheme();
		} else {
			GlobalObj.instance.StopMusic();
		}
		InitProgressBar();
		InitFortressRepair();
	}

	/// <summary>
	/// Fortress repair is offered unless GlobalObj is missing or the current run is a challenge.
	/// </summary>
	public virtual bool FortressRepairEnabled(){
		bool b = GlobalObj.instance != null;
		if (b)
			b = !GlobalObj.instance.IsChallenge();
		return b;
	}

	/// <summary>
	/// Creates or removes the fortress repair feature through GlobalObj, depending on
	/// FortressRepairEnabled. It does nothing when no GlobalObj exists.
	/// </summary>
	public virtual void InitFortressRepair(){
		if (GlobalObj.instance != null) {
			if (FortressRepairEnabled())
				GlobalObj.instance.InitializeFortressRepair ();
			else
				GlobalObj.instance.DestroyFortressRepair ();
		}
	}
	public virtual void InitProgressBar(){
		if (GlobalObj.instance != null) {
			if (ProgressBarEnabled())
				GlobalObj.instance.EnableProgressBar ();
			else
				GlobalObj.instance.DisableProgressBar ();
		}
	}
	/// <summary>
	/// Adds a state to the global progress bar and returns it. It returns null when there is no
	/// GlobalObj or no progress bar. The stateIndex overloads address states by the index AddState
	/// handed out here.
	/// </summary>
	public virtual ProgressBarStateData AddProgressBarState(){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			int idx=GlobalObj.instance.progressBar.AddState ();
			return GlobalObj.instance.progressBar.GetState (idx);
		}
		return null;
	}
	public virtual ProgressBarStateData GetProgressBarState(int index){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			return GlobalObj.instance.progressBar.GetState (index);
		}
		return null;
	}
	public virtual void SetProgressBarMaxProgressBarDelta(float maxDelta){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			GlobalObj.instance.progressBar.maxProgressBarDelta = maxDelta;
		}
	}

	/// <summary>
	/// The overloads without stateIndex address state 0, the progress bar's first state.
	/// </summary>
	public virtual void SetProgressBarVikingCount(int targetVikingCount, float targetProgress){
		SetProgressBarVikingCount (targetVikingCount, targetProgress, 0);
	}
	
	
	public virtual void SetProgressBarVikingCount(int targetVikingCount, float targetProgress, int stateIndex){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			GlobalObj.instance.progressBar.GetState (stateIndex).StartVikingCount (targetVikingCount, targetProgress);
		}
	}
	
	public virtual void SetProgressBarVehicleCount(int targetVehicleCount, float targetProgress){
		SetProgressBarVehicleCount (targetVehicleCount, targetProgress, 0);
	}
	
	public virtual void SetProgressBarVehicleCount(int targetVehicleCount, float targetProgress, int stateIndex){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			GlobalObj.instance.progressBar.GetState (stateIndex).StartVehicleCount (targetVehicleCount, targetProgress);
		}
	}
	
	public virtual void SetProgressBarVikingCount(int targetVikingCount, VikingSpawnPoint.VikingType[] vikingType, float targetProgress){
		SetProgressBarVikingCount (targetVikingCount, vikingType, targetProgress, 0);
	}
	
	
	public virtual void SetProgressBarVikingCount(int targetVikingCount, VikingSpawnPoint.VikingType[] vikingType, float targetProgress, int stateIndex){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			GlobalObj.instance.progressBar.GetState (stateIndex).StartVikingCount (targetVikingCount, vikingType, targetProgress);
		}
	}
	


	/// <summary>
	/// With targetProgress left at its default of 1, the bar runs to full over targetTime seconds.
	/// </summary>
	public virtual void SetProgressBarTime(float targetTime, float targetProgress = 1f){
		SetProgressBarTime (targetTime, targetProgress, 0);
	}

	public virtual void SetProgressBarTime(float targetTime, float targetProgress, int stateIndex){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			GlobalObj.instance.progressBar.GetState (stateIndex).StartTime (targetTime, targetProgress);
		}
	}

	public virtual void PauseProgressBar(){
		PauseProgressBar (0);
	}

	public virtual void PauseProgressBar(int stateIndex){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			GlobalObj.instance.progressBar.GetState (stateIndex).Pause (true);
		}
	}

	public virtual void ResumeProgressBar(){
		ResumeProgressBar (0);
	}

	public virtual void ResumeProgressBar(int stateIndex){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			GlobalObj.instance.progressBar.GetState (stateIndex).Pause (false);
		}
	}
	/// <summary>
	/// Sets the progress cap. VehicleSpawner holds it at 0.99 while its vehicles are coming and
	/// sets it back to 1.0 afterwards.
	/// </summary>
	public virtual void SetMaxProgressBar(float max){
		if (GlobalObj.instance != null && GlobalObj.instance.progressBar != null) {
			GlobalObj.instance.progressBar.SetMaxProgress (max);
		}
	}
	/// <summary>
	/// The bar is shown only for regular assaults: it returns false without GlobalObj, in endless
	/// assaults and in challenges.
	/// </summary>
	public virtual bool ProgressBarEnabled(){
		bool b = GlobalObj.instance != null;
		if (b)
			b = !GlobalObj.instance.IsEndlessAssault ();
		if (b)
			b = !GlobalObj.instance.IsChallenge ();
		return b;
	}

	public virtual bool PlayMusicOnStartup(){
		return true;
	}

	/// <summary>
	/// Returns true here. An override that returns false stops OnSceneReady from calling
	/// SpawnSoldiers, leaving that call to the scene.
	/// </summary>
	public virtual bool OnSceneReadySpawnVikings(){
		return true;
	}

    /**
    OnSceneReady is the function called one frame after all the elements in the scene have been initialized. Since some checking is done at Start() function, we need to sinchronize elemenets
    */
	public virtual void OnSceneReady(){
		
		// We are ready to fight
		assaultState=AssaultState.RUN;


		////////////////////////////////////////
		//Initialize managers
		int i;
		// From here on AddObstacle calls OnSceneReady on new obstacles itself, because the
		// obstacle loop below has already run for the ones present now.
		sceneReady=true;
		InputMgr.instance.OnSceneReady();
		ColSphereMgr.instance.OnSceneReady();
		Fortress.instance.OnSceneReady();

		if (GlobalObj.instance.autoLevelEnabled)
		{
			GlobalObj.instance.AutoLevel(false);
		}

		////////////////////////////////
		//The first thing to do is to spawn the vikings. 
		if(OnSceneReadySpawnVikings())
			SpawnSoldiers();
		
		////////////////////////////////
		//Initialize obstacles
		VikingSpawnPoint.instance.OnSceneReady();

		for (i=0;i<obstacleCount;i++)
			obstacles[i].OnSceneReady();

		// Entries are matched by index to VikingSpawnPoint.airborneTypeData, so this array must
		// not be longer than that one. Only entries with airborneSrcOffsetOverride set replace the
		// minimum and maximum source offsets.
		if (airborneDataOverride != null) {
			for (i=0;i<airborneDataOverride.Length;i++) {
				if (airborneDataOverride[i] != null && airborneDataOverride[i].airborneSrcOffsetOverride) {
					VikingSpawnPoint.instance.airborneTypeData[i].srcOffsetMin=airborneDataOverride[i].airborneSrcOffsetMinOverride;
					VikingSpawnPoint.instance.airborneTypeData[i].srcOffsetMax=airborneDataOverride[i].airborneSrcOffsetMaxOverride;
				}
			}
		}
		
		if (GlobalObj.instance != null)
			GlobalObj.instance.OnSceneReady ();
	}
	
	/// <summary>
	/// Both short overloads end in the five-argument version with depthMult 1. Passing a null
	/// material only moves the transform.
	/// </summary>
	public static void SetupLayer(Transform trans, int slot, int layer){
		SetupLayer (trans, slot, layer, null);
	}
	
	public static void SetupLayer(Transform trans, int slot, int layer, Material mat){
		SetupLayer(trans,slot,layer,mat,1);
	}

	/// <summary>
	/// Maps a depth index linearly onto z. With depthScale 10, index 0 gives z 5, index
	/// 2.5*maxLayerSlots gives 0 and index 5*maxLayerSlots gives -5, so larger indices move toward
	/// negative z. It reads instance, so a live scene is required.
	/// </summary>
	static public float DepthIndex2Depth(int depth){
		const int kUmbralLimit = 5; // Umbral limit is 5, no more
		return (1.0f - ((float)depth/(kUmbralLimit*GlobalObj.maxLayerSlots)) - 0.5f)*instance.depthScale;
	}

	/// <summary>
	/// Places the transform exactly as SetupLayer does without touching any material. A negative
	/// slot is replaced by the middle slot, maxLayerSlots/2 truncated.
	/// </summary>
	public static void SetupLayerTrans(Transform trans, int slot, int layer){
		if (slot < 0)
			slot = (int)(GlobalObj.maxLayerSlots*0.5f);
		
		int depth=ComputeLayer(slot,layer);

		
		if (trans){
			float z=DepthIndex2Depth(depth);
			Vector3 vtemp=trans.position;
			vtemp.z=z;
			trans.position=vtemp;
		}
	}
	
	/// <summary>
	/// Moves trans to the z of its layer and slot. For a material whose renderQueue is above 1000,
	/// it sets the queue to the layer's base queue from LayerDefs.g_RenderLayerQueue minus the
	/// depth index. A larger depth index therefore gets a lower queue and is drawn earlier.
	/// Materials at 1000 or below keep their queue.
	/// </summary>
	public static void SetupLayer(Transform trans, int slot, int layer, Material mat, float depthMult){
		
		if (slot < 0)
			slot = (int)(GlobalObj.maxLayerSlots*0.5f);
		
		int depth=ComputeLayer(slot,layer);

		
		if (trans){
			float z=DepthIndex2Depth(depth);
			Vector3 vtemp=trans.position;
			vtemp.z=z;
			trans.position=vtemp;
		}

		if (mat && mat.renderQueue > 1000){
			mat.renderQueue=LayerDefs.g_RenderLayerQueue[layer]-depth;
		}
	}

	/// <summary>
	/// Returns layer*maxLayerSlots - slot, after mirroring slot to maxLayerSlots - slot and layer
	/// to 5 - layer when an InputMgr exists. For example, with maxLayerSlots = S, layer 1 and slot
	/// 10, the result is S - 10 without InputMgr and 4*S - (S - 10) = 3*S + 10 with it.
	/// </summary>
	public static int ComputeLayer(int slot, int layer){
		// Since we have no depth buffer in the viking game, we use the render queue for this, what means the higher index the more forward.
		// But in the 3d game, the index in the slot corresponds to the height siuation of the object in the tray
		// The higher position in the tray the closer it is to the near plane, so the higher the depth index the more behind is the object.
		// So, we need to align the depthIndex and the render queue of 2d objects so that the closer to the front is the objects the
		// greater the depth
		if (InputMgr.instance != null) {
			slot = GlobalObj.maxLayerSlots - slot;
			layer = 5 - layer;
		}
		return layer * GlobalObj.maxLayerSlots - slot;
	}

	/// Compute the depth bias, so that any viking in the floor goes over everything that has the same depth
	public static float ComputeDepthBias(int slot, float sign){
		// Slot 0 gives 2*sign, the middle slot (maxLayerSlots/2) gives 1*sign and slot
		// maxLayerSlots gives 0, so the bias falls linearly as the slot rises.
		return sign*(1-(((float)slot/GlobalObj.maxLayerSlots)-0.5f)*2);
	}

	/// <summary>
	/// Editor menu entry. It resamples the ground first, then recomputes floor limits from the
	/// fresh samples without rebuilding the camera bounds.
	/// </summary>
	[ContextMenu ("Compute Limits now")]
	public virtual void ComputeLimitsNow(){
		ComputeGroundHeight ();
		ComputeLimits (false);
	}

	public virtual void ComputeLimits() {
		ComputeLimits (true);
	}

	/// <summary>
	/// Floor x limits are copied from groundLeft and groundRight. Floor y limits are the minimum
	/// and maximum of the first groundHeightSampleCount heights, starting from float.MaxValue and
	/// float.MinValue so that any sample replaces them. With autoComputeBounds the camera bounds
	/// are then rebuilt from these limits.
	/// </summary>
	public virtual void ComputeLimits(bool autoComputeBounds) {

		vMinFloor.y=float.MaxValue;
		vMaxFloor.y=float.MinValue;
		int i=0;

		vMinFloor.x = groundLeft;
		vMaxFloor.x = groundRight;

		for (i=0;i<groundHeightSampleCount;i++){
			if (groundHeightIn[i]<vMinFloor.y)
				vMinFloor.y=groundHeightIn[i];
			if (groundHeightIn[i]>vMaxFloor.y)
				vMaxFloor.y=groundHeightIn[i];
		}
		if(autoComputeBounds )
			UpdateSceneBounds ();
	}

	/**
	Update every object in the scene
	*/

	public virtual void Update () {
		// sceneTime is the only scene clock here. It is the value GetSceneTime reports.
		sceneTime+=Time.deltaTime;

		// The managers tick only while GlobalObj.mgrUpdate is set. UpdateWind and UpdateRain check
		// the same flag themselves, while arrow combos, the assault state and the sea keep
		// advancing.
		if(GlobalObj.instance.mgrUpdate){
			for(int i=0;i<mgrName.Length;i++)
				mgr[i].FrameUpdate ();
			if (camouflageMgr != null)
				camouflageMgr.FrameUpdate ();
		}
		
		UpdateArrowCombo();
		UpdateScene();
		UpdateWind();
		UpdateRain ();
		if (stormData != null)
			stormData.UpdateStorm ();
		UpdateSeaMaterial ();
	}

	/// <summary>
	/// Only the rock, box, bee and soldier managers get FrameLateUpdate. The camouflage manager and
	/// the other managers do not.
	/// </summary>
	public virtual void LateUpdate(){
		if (GlobalObj.instance.mgrUpdate) {
			mgr[(int)MgrType.ROCK_MGR].FrameLateUpdate();
			mgr[(int)MgrType.BOX_MGR].FrameLateUpdate();
			mgr[(int)MgrType.BEE_MGR].FrameLateUpdate();
			mgr[(int)MgrType.SOLDIER_MGR].FrameLateUpdate();
		}
	}

	/// <summary>
	/// Bakes the ground profile by casting rays straight down from y = 1000 against the Ground
	/// layer. It walks left and then right from x = 0 in one-unit steps until a ray misses, at most
	/// 1000 steps each way, to find the edges. It then takes groundHeightSampleCount evenly spaced
	/// samples of height and 2D normal, derives groundHeightOut, finds minRunnerX and smooths the
	/// normals. If x = 0 is not over ground, the first ray misses and the edges keep their old
	/// values.
	/// </summary>
	[ContextMenu("Compute Ground height now")]
	public virtual void ComputeGroundHeight(){
		ComputeLimits (false);
		int i;
		Vector2 vcur=new Vector2(0,0);
		Vector3 vcur3=new Vector3(0,0,0);
		RaycastHit hit=new RaycastHit();

		int groundIndex=LayerMask.NameToLayer("Ground");
		// Each hit moves groundLeft to the x of that ray, so ground spanning -37.4 to 52 leaves
		// groundLeft at -37, the last integer step that still hit.
		for (i=0;i<1000;i++) {
			vcur3=new Vector3(vcur.x,vcur.y,0)+new Vector3(0,1000,0);
			if (!Physics.Raycast(vcur3,new Vector3(0,-1,0), out hit,float.PositiveInfinity,(1<<groundIndex))){
				break;
			}
			vcur.x-=1;
			groundLeft=hit.point.x;
		}
		

		vcur.x=0;
		for (i=0;i<1000;i++) {
			vcur3=new Vector3(vcur.x,vcur.y,0)+new Vector3(0,1000,0);
			if (!Physics.Raycast(vcur3,new Vector3(0,-1,0), out hit, float.PositiveInfinity,(1<<groundIndex))){
				break;
			}
			
			vcur.x+=1;
			groundRight=hit.point.x;
		}

		// For example, edges -37 and 52 with 1000 samples give groundDelta 0.089, with sample i at
		// -37 + 0.089*i. A miss ends the loop, leaving the later entries from the previous bake.
		groundDelta=(groundRight-groundLeft)/groundHeightSampleCount;
		for (i=0;i<groundHeightSampleCount;i++) {
			vcur3=new Vector3(groundLeft+i*groundDelta,1000,0);
			if (!Physics.Raycast(vcur3,new Vector3(0,-1,0), out hit,float.PositiveInfinity,(1<<groundIndex))){
				break;
			}

			
			groundHeightIn[i]=hit.point.y;
			groundNormal[i]=new Vector3(hit.normal.x,hit.normal.y,0).normalized;
			// Example with a falling threshold of 2: heights 5, 5, 9 give Out[1] = 9, because the
			// step of 4 exceeds it. The floor then stays at 5 up to sample 1 and is 9 from there
			// on. A step of 1 would keep Out[1] = 5 and produce a slope.
			if (i>0){
				int prev=i-1;
				float prevHeight=groundHeightIn[prev];
				if (Mathf.Abs(groundHeightIn[i]-prevHeight) > Viking.g_fStartFallingHeight)
					groundHeightOut[prev]=groundHeightIn[i];
				else
					groundHeightOut[prev]=groundHeightIn[prev];
			}
		}
		// Sample 0 has no earlier neighbour, so its outgoing height is its own raycast height.
		groundHeightOut[0]=groundHeightIn[0];

		// Walks left from the fortress x in groundDelta steps and stops at the first step whose
		// height differs by at least 1 from the previous step. minRunnerX is then set one sample
		// plus 0.5 to the right of that point. Without a fortress, or with no such step, it stays
		// at groundLeft.
		minRunnerX=groundLeft;
		Fortress fortress=Util.GetFortress();

		if (fortress) {
			float xPos=fortress.transform.position.x;
			float prevHeight=0;

			prevHeight=GetFloorHeight(xPos);
			while(xPos>=groundLeft) {
				float height=GetFloorHeight(xPos);
				float  delta=height-prevHeight;
				if (Mathf.Abs(delta)>=1) {
					minRunnerX=xPos+groundDelta+0.5f;
					break;
				}
				xPos-=groundDelta;
				prevHeight=height;
			}
		}

		SmoothGroundNormals ();

	}

	/// <summary>
	/// Blurs groundNormal along the ground. For each sample it adds up to normalAverageCount-1
	/// neighbours on each side into normal, divides by the number of neighbours used, and stores
	/// the normalized result when it is not near zero. Results go into a separate array, so every
	/// pass reads the normals of the previous pass.
	/// </summary>
	public virtual void SmoothGroundNormals(){
		// We need to store the results in a temporal vector to avoid inconsistency in the neighborhood
		Vector3 [] temporalVector = new Vector3[groundNormal.Length];
		Vector3 normal=Vector3.zero;
		int humps;
		int i=0,j;
		float weight=1;
		int index;
		

		for (j=0;j<normalSmoothIteration;j++){
			
			for (i=0;i<temporalVector.Length;i++){
				int 	totalWeight=0;//Accumulated normalizing weight
				////////////////////////////////////////////////////
				//first we add all items smaller than us
				for(humps=1;humps<normalAverageCount;humps++) {
					// The weight falls linearly with distance. With the default count of 10, the
					// nearest neighbour weighs 1.0, the fifth 0.6 and the ninth 0.2. The sample
					// itself is not included.
					weight=1f-((float)(humps-1)/normalAverageCount);

					index=i-humps;
					if (index >= 0 && index<temporalVector.Length){
						normal+=groundNormal[index]*weight;
						totalWeight+=1;
					}

				}
				////////////////////////////////////////////////////
				//Then we add all items bigger than us
				for(humps=1;humps<normalAverageCount;humps++) {
					weight=1f-((float)(humps-1)/normalAverageCount);
					
					index=i+humps;
					if (index >= 0 && index<temporalVector.Length){
						normal+=groundNormal[index]*weight;
						totalWeight+=1;
					}
				}


				// Near the ends fewer neighbours exist. With the default count, sample 0 has only
				// the nine on its right, so totalWeight is 9 there instead of 18 in the middle.
				normal=normal/totalWeight;

				//Since the resulting normal will be normalized, we only acept normals with a minimum precision 
				if (Mathf.Abs(normal.x) > float.Epsilon ||
				    Mathf.Abs(normal.y) > float.Epsilon ||
				    Mathf.Abs(normal.z) > float.Epsilon)
					temporalVector[i]=normal.normalized;
			}

			// Copying back only after all samples are done keeps each pass from mixing old and new
			// values.
			for (i=0;i<groundNormal.Length;i++){
				groundNormal[i]=temporalVector[i];
			}
		}
	}

	/// Updates the scene bounds. Based on the fortress doors and spawn point
	public virtual void UpdateSceneBounds() {

		// On one-sided scenes with a fortress, vMaxScene.x sits fortressFocusLength past the
		// fortress doors. Otherwise it sits 5 units inside the floor's right edge. vMinScene.x is
		// 5 units right of the viking spawn point. The y bounds add the height offsets to the
		// floor range, so a floor of -2..10 with the defaults 33 and -8 gives -10..43.
		Fortress fortress=Util.GetFortress();
		Transform transFortressDoors;
		if (twoSided== false && fortress){
				transFortressDoors=fortress.transform.FindChild("Fortress_2D_Doors");
			vMaxScene.x=transFortressDoors.transform.position.x+fortressFocusLength;
		}
		else {
			vMaxScene.x=vMaxFloor.x-5;
		}

		VikingSpawnPoint spawnPoint=Util.GetVikingSpawnPoint();
		vMinScene.x=spawnPoint.transform.position.x+5;
		
		vMaxScene.y=vMaxFloor.y+maxHeightOffset;
		vMinScene.y=vMinFloor.y+minHeightOffset;
	}
	
	/**
	Recompute the airbornSpawnPos vector. It is called from the editor when the minScene variable is updated
	*/
	
	[ContextMenu ("Compute Airborne Pos")]
	public virtual void ComputeAirbornePos() {
		// Starts 2 units left of vMinScene.x and 15 above the floor there, clamped to at most 2
		// below vMaxScene.y and at least 2 above vMinScene.y, then converts the point to this
		// object's local space. For example, a floor of 2 and a scene y range of -10..43 give y =
		// min(17, 41) = 17, which max(-8, 17) keeps.
		airborneSpawnPos=vMinScene;
		airborneSpawnPos.x=airborneSpawnPos.x-2;
		airborneSpawnPos.y=GetFloorHeight(airborneSpawnPos.x);
		float maxY=vMaxScene.y-2.0f;
		float desiredY=Mathf.Min(airborneSpawnPos.y+15,maxY);
		airborneSpawnPos.y=Mathf.Max(vMinScene.y+2,desiredY);
		airborneSpawnPos=transform.InverseTransformPoint(airborneSpawnPos);

	}

	/**
	Returns the sample index of the floor for a given x position
	*/
	public virtual int GetFloorIndex(float targetPosX){
		// Truncates toward zero, so an x just left of groundLeft still yields 0 and x =
		// groundRight yields groundHeightSampleCount. For example, edges -100 and 100 with 1000
		// samples put x = 0 at index 500.
		return (int)((targetPosX-groundLeft) / (groundRight-groundLeft) * groundHeightSampleCount);
	}

    /// <summary>
    /// Interpolates like GetFloorHeight(x) but takes the index from the caller. The index must come
    /// from GetFloorIndex for the same x, so that delta lies between 0 and 1. Index 0 or below
    /// returns groundHeightIn[0] without interpolating, and the last index or above returns
    /// groundHeightOut of the last sample.
    /// </summary>
    public virtual float GetFloorHeight(float targetPosX, int index) {
        float delta, retVal;
        int max = groundHeightSampleCount - 1;

        if (index >= max)
            retVal = groundHeightOut[max];
        else
            if (index <= 0)
                retVal = groundHeightIn[0];
            else {
                float indexF = groundLeft + (groundDelta * index);
                float nextIndexF = groundLeft + (groundDelta * (index + 1));
                delta = (targetPosX - indexF) / (nextIndexF - indexF);
                // Blends from the height leaving sample index to the height arriving at the next
                // sample, so a drop marked in groundHeightOut becomes a flat segment and not a
                // ramp.
                retVal = Mathf.Lerp(groundHeightOut[index], groundHeightIn[index + 1], delta);
            }
        return retVal;
    }

	/// <summary>
	/// Computes the height as GetFloorHeight(x, index) does, plus a normal blended between the two
	/// bracketing samples and renormalized. Unlike that method, index 0 is interpolated here; only
	/// negative indices take sample 0 directly.
	/// </summary>
	public virtual GroundHit GetFloorHit(float targetPosX, int index)
    {
        GroundHit result = new GroundHit();
        float delta;
        int max = groundHeightSampleCount - 1;

        if (index >= max)
		{
			result.height = groundHeightOut[max];
			result.normal = groundNormal[max];
		}
        else
            if (index < 0)
			{
				result.height = groundHeightIn[0];
				result.normal = groundNormal[0];
			}
			else
			{
				float indexF	  = groundLeft + (groundDelta * index);
				float nextIndexF  = groundLeft + (groundDelta * (index + 1));
				delta		  = (targetPosX - indexF) / (nextIndexF - indexF);
				result.height	  = Mathf.Lerp(groundHeightOut[index], groundHeightIn[index + 1], delta);

				Vector3 ini		  = groundNormal[index];
				Vector3 nex		  = groundNormal[index + 1];
				result.normal	  = new Vector3(Mathf.Lerp(ini.x, nex.x, delta),
													Mathf.Lerp(ini.y, nex.y, delta),
													Mathf.Lerp(ini.z, nex.z, delta)).normalized;
			}
        return result;
    }
	/// <summary>
	/// Main floor query. An x left of groundLeft takes the first sample and an x at or past
	/// groundRight takes groundHeightOut of the last sample. Anything between finds its sample with
	/// GetFloorIndex and interpolates. For example, groundLeft 0, groundDelta 0.5 and x = 1.2 give
	/// index 2, delta (1.2 - 1.0)/0.5 = 0.4 and height Lerp(Out[2], In[3], 0.4).
	/// </summary>
	public virtual float GetFloorHeight(float targetPosX){
		float delta, retVal;
		int max=groundHeightSampleCount-1;
		int index;
		if (targetPosX < groundLeft)
			retVal=groundHeightIn[0];
		else 
		if( targetPosX >= groundRight)
			retVal=groundHeightOut[max];
		else
		{
			index=GetFloorIndex(targetPosX);
			if (index >= max)
				retVal=groundHeightIn[max];
			else {
				float indexF=groundLeft+(groundDelta*index);
				float nextIndexF=groundLeft+(groundDelta*(index+1));
				delta=(targetPosX-indexF)/(nextIndexF-indexF);
				retVal=Mathf.Lerp(groundHeightOut [index], groundHeightIn[index+1], delta);
			}
		}
		return retVal;
	}

	public virtual void ComputeTex(ProcessTexData texIn){
	}
	/// <summary>
	/// Every sample reports GROUND_NORMAL unless a scene class overrides this.
	/// </summary>
	public virtual GroundType GetGroundType(int groundIndex){
		return GroundType.GROUND_NORMAL;
	}
#region invasion the castle
	/// <summary>
	/// Records the invasion stat, turns input off and widens the camera limit by 10 to the right.
	/// It hands InputMgr.CamFocus a point 3 left of and 1 above the fortress, a point 22 right of
	/// and 36 above it, and a time of 2.0, then starts DoInvade.
	/// </summary>
	public virtual void OnInvaded(){
		// Publish the invasion stat
		SaveData.instance.CurrentProfile ().AddStat ((int)Profile.Stat.INVASION_COUNT, 1);

		/////////////////////////////////
		//Disable input, as the assault has ended when invaded
		InputMgr.instance.InputEnabled (false);
		////////////////////////
		// Change the limit of the camera, assuming a max posX of the fortress
		vMaxScene.x += 10;
		////////////////////////
		// Change the focus to the middle of the fortress
		Vector3 targetPos = Fortress.instance.GetPos();
		targetPos.x += 22;
		targetPos.y += 36;

		Vector3 focusPos = Fortress.instance.GetPos();
		focusPos.x -= 3;
		// Subtracting -1 raises the focus point by one unit.
		focusPos.y -= -1f;
		InputMgr.instance.CamFocus(focusPos,targetPos,2.0f,false);

		////////////////////////
		StartCoroutine("DoInvade");

	}

	/// <summary>
	/// Defeat follows 1.5 s later through DelayedDefeat, which marks the assault as ended at once.
	/// </summary>
	public virtual void DoInvade(){
		DelayedDefeat(1.5f);
	}

#endregion
	////////////////////////////////////////
	//Obstacle management

	public virtual int AddObstacle(Obstacle obstacle){
		// Inserts the obstacle so the array stays sorted by ascending x, renumbering every shifted
		// entry. With obstacles at x 10 and 30, one at x 20 lands at index 1 and the x-30 obstacle
		// moves to 2. When MAX_OBSTACLE obstacles are already present, nothing is stored and 0 is
		// returned.
		int idx=0;
	
		if (obstacleCount < MAX_OBSTACLE) {
			int i;
			
			for( i=0;i<obstacleCount;i++)
				if (obstacle.transform.position.x < obstacles[i].transform.position.x)
					break;
			for(int j=obstacleCount;j>i;j-- ){
				obstacles[j]=obstacles[j-1];
				obstacles[j].SetObstacleIndex(j);
			}
			obstacles[i]=obstacle;
			obstacle.SetObstacleIndex(i);
			obstacleCount++;
			if (sceneReady)
				obstacle.OnSceneReady();

			idx=i;
		}
		return idx;
	}

	/// <summary>
	/// Closes the gap left by the obstacle, renumbering the entries after it. It marks the removed
	/// obstacle with index -1, so removing it again is ignored.
	/// </summary>
	public virtual void RemoveObstacle(Obstacle obstacle){
		if (obstacleCount > 0) {
			int idx=obstacle.GetObstacleIndex();
			if (idx >= 0) {
				for(int j=idx;j<obstacleCount-1;j++ ){
					obstacles[j]=obstacles[j+1];
					obstacles[j].SetObstacleIndex(j);
				}
				
				obstacle.SetObstacleIndex(-1);
				obstacleCount--;
			}
		}
	}	

	/// <summary>
	/// Because the array is sorted by x, the first obstacle from initObstacleIndex on that lies
	/// right of the viking and accepts it is the closest such obstacle ahead. It returns null when
	/// there is none.
	/// </summary>
	public virtual Obstacle GetNearestObstacle(Viking viking, int initObstacleIndex){
		float 	posX=viking.transform.position.x;
	
		for(int i=initObstacleIndex;i<obstacleCount;i++)
			if (obstacles[i].transform.position.x > posX && obstacles[i].AcceptsViking(viking))
				return obstacles[i];
		return null;
	}

	/// <summary>
	/// Works like the viking overload but uses a plain x and skips the acceptance check.
	/// </summary>
	public virtual Obstacle GetNearestObstacle(float posX, int initObstacleIndex){
		for(int i=initObstacleIndex;i<obstacleCount;i++)
			if (obstacles[i].transform.position.x > posX)
				return obstacles[i];
		return null;
	}

	/*
		OnWaveEnd is called when a wave end, either by the destruction of the wave itself or by the end of the entire enemy wave
	*/
	public virtual void OnWaveEnd(Wave wave, bool destroyed){

	}
	
	/// OnWaveCreated is called when a wave is created
	public virtual void OnWaveCreated(Wave wave){
	
	}

	////////////////////////////////////////
	//Level Specific explosion and collision

	/**
	Called by Rock after explosition to check what objects collide with this explosion
	*/
	public virtual void ColLayerExplosionEvent(Vector3 pos, float radius, ExplosionData explosion, ColSphereMgr.ColLayer layer) {
		
		// Uses the collision layer's sector grid. It finds the sector under pos.x and visits
		// nearby sectors from the right-hand end back to the left, each sector's spheres from last
		// to first, and passes the explosion to every object's ProcessExplosion. A negative sector
		// index skips the search.
		ColObject obj=null;
		// Compute the sector to search for, and iterate through all the objects in the sector, from back to front
		ColSphereMgr.ColSphereLayer colLayer = ColSphereMgr.instance.colLayer [(int)layer];
		int sectorIdx=(int)colLayer.Pos2SectorIndex(pos.x);
		if (sectorIdx >= 0) {
			// The span on each side is half of radius/sectorWidth + 1, at least one sector. For
			// example, radius 10 with sector width 4 gives inc 3 and sectors idx-1 to idx+1, while
			// radius 20 gives inc 6 and three sectors each way. The span is clamped to the grid.
			int inc=(int)(radius/colLayer.sectorWidth+1);
			int sectorMax=Mathf.Min(sectorIdx+Mathf.Max (1, inc/2),colLayer.sectors.Length-1);
			int sectorMin=Mathf.Max(sectorIdx-Mathf.Max (1, inc/2),0);
			int obji;
			int i;
			float sqLimit=radius*radius;
			for (obji=sectorMax;obji >= sectorMin; obji--)
				for(i=colLayer.sectors[obji].sphereCount-1;i>=0;i--){
					obj=colLayer.sphereArray[colLayer.sectors[obji].objIndex[i]].obj;
					obj.ProcessExplosion(explosion);
				}
		}
	}

	public virtual void ExplosionEvent(Vector3 pos, float radius){
		ExplosionEvent (pos, radius, false);
	}

	public virtual void ExplosionEvent(Vector3 pos, float radius, bool burning){
		ExplosionEvent (pos,radius,burning,1.0f,true);
	}

	/// <summary>
	/// Builds one ExplosionData shared by every receiver, so killCount adds up across all of them.
	/// Vehicles go first, then characters, then projectiles when destroyProjectiles is set, then
	/// the fortress with half the radius times the multiplier, skipped at 0. The total kills are
	/// recorded as explosion kills and as a combo. The camera shakes by half the radius.
	/// </summary>
	public virtual void ExplosionEvent(Vector3 pos, float radius, bool burning, float fortressDamageMultiplier, bool destroyProjectiles){
		
		////////////////////////////////
		//Create the explosion data
		InputMgr.instance.ShakeCam (radius * 0.5f);
		ExplosionData explosion=new ExplosionData();
		explosion.pos = pos;
		explosion.radius=radius;
		explosion.sqrRadius=radius*radius;
		explosion.killCount=0;
		explosion.burning=burning;
		
		VikingSpawnPoint.instance.ForAllVehicles(Vehicle.OnExplosion,explosion);
		
		ColLayerExplosionEvent (pos, radius, explosion, ColSphereMgr.ColLayer.CHAR_LAYER);
		if (destroyProjectiles)
			ColLayerExplosionEvent (pos, radius, explosion, ColSphereMgr.ColLayer.PROJECTILE_LAYER);
		if (fortressDamageMultiplier != 0)
			Fortress.instance.OnExplosion (pos, radius * 0.5f * fortressDamageMultiplier);
		SaveData.instance.CurrentProfile().AddKillCount((int)Profile.WeaponKillIndex.KILLER_EXPLOSION,explosion.killCount);
		GlobalObj.instance.SetCombo((int)Profile.Stat.COMBO_KILLS, explosion.killCount);
	}

	////////////////////////////////////////
	//Lightning bolts
	public virtual void BoltAttack(){
		// Picks a random x across the foreground sky rectangle the storm computes, and strikes
		// from that rectangle's top edge at z 0.
		stormData.ComputeFgSkyData (0);
		Vector3 pos=new Vector3(
			UnityEngine.Random.Range(stormData.vFgSkyLeftUp.x,stormData.vFgSkyRightDown.x),
			stormData.vFgSkyLeftUp.y,
			0
		);
		BoltAttack (pos);
	}
	
	/// <summary>
	/// Processes projectiles, then vehicles, then characters, each adding targets and kills to the
	/// same BoltData. The storm then draws lightning from pos to the collected targets.
	/// </summary>
	public virtual void BoltAttack(Vector3 pos){
		BoltData bolt = new BoltData();

		bolt.pos = pos;
		bolt.radius=defBoltRadius;
		bolt.killCount=0;
			
		ColLayerBoltEvent(pos, defBoltRadius, bolt, ColSphereMgr.ColLayer.PROJECTILE_LAYER);
		VikingSpawnPoint.instance.ForAllVehicles(Vehicle.OnBolt,bolt);
		ColLayerBoltEvent(pos, defBoltRadius, bolt, ColSphereMgr.ColLayer.CHAR_LAYER);
		SaveData.instance.CurrentProfile().AddKillCount((int)Profile.WeaponKillIndex.KILLER_BOLT,bolt.killCount);
		// When no receiver took the strike, a ground point is added as the only target. Its offset
		// from pos.x is an integer from -6 to 5, because the int overload of Random.Range excludes
		// its maximum.
		if (bolt.targetCount <= 0) {

			float targetX=pos.x + UnityEngine.Random.Range (-6, 6);
			bolt.target [0] = new Vector3(targetX, GetFloorHeight(targetX),0);
			bolt.targetCount++;
		}
		stormData.DoFgLightning (pos, bolt.target, bolt.targetCount);
	}

	/// <summary>
	/// Sweeps the sectors exactly as ColLayerExplosionEvent does, passing the bolt to each object
	/// through ProcessBolt.
	/// </summary>
	public virtual void ColLayerBoltEvent(Vector3 pos, float radius, BoltData bolt, ColSphereMgr.ColLayer layer) {
		
		ColObject obj=null;
		// Compute the sector to search for, and iterate through all the objects in the sector, from back to front
		ColSphereMgr.ColSphereLayer colLayer = ColSphereMgr.instance.colLayer [(int)layer];
		int sectorIdx=(int)colLayer.Pos2SectorIndex(pos.x);
		if (sectorIdx >= 0) {
			int inc=(int)(radius/colLayer.sectorWidth+1);
			int sectorMax=Mathf.Min(sectorIdx+Mathf.Max (1, inc/2),colLayer.sectors.Length-1);
			int sectorMin=Mathf.Max(sectorIdx-Mathf.Max (1, inc/2),0);
			int obji;
			int i;
			float sqLimit=radius*radius;
			for (obji=sectorMax;obji >= sectorMin; obji--)
				for(i=colLayer.sectors[obji].sphereCount-1;i>=0;i--){
					obj=colLayer.sphereArray[colLayer.sectors[obji].objIndex[i]].obj;
					obj.ProcessBolt(bolt);
				}
		}
	}


	////////////////////////////////////////
	//Show the points for each kill

	public virtual void OnArrowKill(Vector3 pos, Arrow arrow){
		// Counts the kill, through the arrow when one is given and otherwise directly as an arrow
		// kill, then feeds the combo. A first kill starts a combo and a kill within arrowComboTime
		// extends it; a later kill seen before UpdateArrowCombo closes the combo ends it without
		// starting a new one. With 0.33 s, kills at 0.0 and 0.2 s make a combo of 2,
		// UpdateArrowCombo closes it once 0.53 s is reached, and a kill at 0.6 s starts afresh.
		if (arrow != null)
			arrow.OnKill ();
		else
			SaveData.instance.CurrentProfile().AddKillCount((int)Profile.WeaponKillIndex.KILLER_ARROW);
		// Arrow combo modification
		if (arrowComboCount <= 0)
			OnArrowComboUpdate (pos);
		else {
			if (Time.time - lastKillTime < arrowComboTime)
				OnArrowComboUpdate(pos);
			else
				OnArrowComboEnd ();

		}

	}

	/// <summary>
	/// Counting starts with the first kill, but the combo event is created from the second kill on.
	/// Its index is passed back on later kills, so the same event is updated.
	/// </summary>
	public virtual void OnArrowComboUpdate(Vector3 pos) {
		arrowComboCount++;
		lastKillTime=Time.time;

		lastArrowComboPos=pos;

		// Only show combo text and count when you do at least 2 kills
		if (arrowComboCount >= 2)
			arrowComboIndex=GlobalObj.instance.AddComboEvent(arrowComboIndex, ComboEventType.ARROW_COMBO, arrowComboCount, pos, false);
	}

	/// <summary>
	/// Reports the end only when a visible combo exists (two or more kills). It then resets the
	/// counter, index and time so the next kill starts fresh.
	/// </summary>
	public virtual void OnArrowComboEnd() {
		if (GlobalObj.instance && arrowComboCount >= 2)
			GlobalObj.instance.OnComboEventEnd(arrowComboIndex, ComboEventType.ARROW_COMBO, arrowComboCount, lastArrowComboPos);
		arrowComboIndex=-1;
		arrowComboCount=0;
		lastKillTime=-1;
	}

	public virtual void UpdateArrowCombo(){
		if (arrowComboCount > 0)
		{
			if (Time.time - lastKillTime >= arrowComboTime)
				OnArrowComboEnd();
		}
	}

	/// <summary>
	/// Records the kill. When the rock has killed more than one and allows combos, it creates or
	/// updates the combo event through rock.comboIndex and returns its index; otherwise it returns
	/// -1.
	/// </summary>
	public virtual int OnRockKill(Rock rock) {
		SaveData.instance.CurrentProfile().AddKillCount((int)Profile.WeaponKillIndex.KILLER_ROCK);
		if (rock.killCount > 1 && rock.ComboEnabled()) {
		
			return GlobalObj.instance.AddComboEvent(rock.comboIndex, ComboEventType.ROCK_COMBO, rock.killCount, rock.transform.position, false);
		}
		return -1;
	}

	////////////////////////////////////////
	//Add and remove threat condition. May vary from scene to scene
	public virtual void AddThreat(float threatFactor){
		// No clamping is done, so RemoveThreat can drive threatLevel below zero, and the end
		// checks treat that like zero.
		threatLevel+=threatFactor;
	}
	
	public virtual void RemoveThreat(float threatFactor){
		threatLevel-=threatFactor;
	}
	
	public virtual void SetEnabled(bool b){
		for (int i = 0; i < mgrName.Length; i++)
			mgr [i].gameObject.SetActive (b);
		if (camouflageMgr != null)
			camouflageMgr.gameObject.SetActive (b);
	}

	/// <summary>
	/// Unity calls this with false when the app comes back from the background, and only that case
	/// is forwarded to GlobalObj.
	/// </summary>
	public virtual void OnApplicationPause(bool paused){
		if (!paused && GlobalObj.instance != null)
			GlobalObj.instance.OnBackFromBG ();
	}
#region assault end
	/// <summary>
	/// Setting NONE makes UpdateScene idle. It also lets DelayedVictory or DelayedDefeat act again,
	/// because they only test for END.
	/// </summary>
	public virtual void OnAbortScene(){
		assaultState=AssaultState.NONE;
	}


	////////////////////////////////////////
	//Assault management functions
	public virtual void CheckAssaultEnd() {
		// Victory needs zero or negative threat and no loose or carried pick items. This check
		// ignores the spawn pools, which CheckPoolAssaultEnd also requires to be empty.
		if (threatLevel <= 0 && pickItemCount <=0 && carriedPickItemCount <= 0)
			DelayedVictory ();
	}

	public virtual void DelayedVictory(){


		StartCoroutine(DelayedVictory(1.5f));
	}
	/// <summary>
	/// Sets END before waiting, so later calls return at once. It disables fortress repair, runs
	/// the progress bar to full over the delay, waits delayTime seconds and then every frame while
	/// pick items remain, and only then reports victory.
	/// </summary>
	public virtual IEnumerator DelayedVictory(float delayTime){
		if (assaultState != AssaultState.END) {// In case anything else allready set this no do it again
			if (GlobalObj.instance != null)
				GlobalObj.instance.SetFortressRepairEnabled (false);
			assaultState = AssaultState.END;
			SetProgressBarTime (delayTime, 1);
			yield return new WaitForSeconds (delayTime);
			while (pickItemCount > 0) {
				yield return null;
			}
			OnAssaultEndVictory ();
		}
	}
	
	public virtual void DelayedDefeat(){
		
		
		DelayedDefeat(0.5f);
	}
	
	/// <summary>
	/// Marks END at once and calls OnAssaultEndDefeat after delayTime through Invoke. Since
	/// DelayedVictory makes the same END check, whichever of the two runs first is the only end
	/// these methods schedule.
	/// </summary>
	public virtual void DelayedDefeat(float delayTime){
		if (assaultState != AssaultState.END) {// In case anything else allready set this no do it again
			assaultState = AssaultState.END;

			Invoke("OnAssaultEndDefeat",delayTime);
		}
	}
	
	public virtual void OnAssaultEndVictory(){
		GlobalObj.instance.OnLevelEnd (true);
	}
	
	public virtual void OnAssaultEndDefeat(){
		GlobalObj.instance.OnLevelEnd (false);
	}
	
	/// <summary>
	/// Callback for ForAllActiveItems over the soldier manager, returning false for every item. A
	/// runner heading to the fortress or retreating with loot starts its arrive countdown, and a
	/// runner still in RUN starts stopping.
	/// </summary>
	public virtual bool OnFinishAssault (object obj, object data) {
		PickObject item = data as PickObject;
		
		if (obj as Runner) {
			Runner v = obj as Runner;
			Runner.RunnerState state = v.state;
			if ((state == Runner.RunnerState.GOTO_FORTRESS) || (state == Runner.RunnerState.RETREAT)) {
				if (v.carriedItemCount > 0) {
					v.StartArriveCountDown();
				}
			} else 
			if (state == Runner.RunnerState.RUN) {
				v.StartRunStop();
			}
		}
		return false; 
	}
	
	/// <summary>
	/// Each pickable item and box is told to collect itself after a random 0 to 0.45 s delay, which
	/// staggers the pickups.
	/// </summary>
	public virtual void AutoPickUpAll() {
		PickObjMgr.GetMgr().ForAllActiveItems(AutoPickUpItem);
		GetMgr((int)MgrType.BOX_MGR).ForAllActiveItems(AutoPickUpItemBox);
	}

	public virtual bool AutoPickUpItem(object _obj){
		PickObject item = _obj as PickObject;
		if (item != null && item.CanBePicked() && item.CanBePickedState())
			item.Invoke("OnLevelEndAutoPick", UnityEngine.Random.Range (0f, 0.45f));
		return false;
	}

	public virtual bool AutoPickUpItemBox(object obj) {
		Box item = obj as Box;

		if (item)
			item.Invoke("AutoPickUp", UnityEngine.Random.Range(0f,0.45f));
		
		return false;
	}


#endregion

	/// <summary>
	/// Runs every frame in FINAL_WAVE. Once threat is spent and both spawn pools are empty, carried
	/// loot with no loose items sends the runners home through OnFinishAssault, and otherwise
	/// victory is scheduled when no loose items remain. In that condition the remaining items are
	/// auto-collected on every call.
	/// </summary>
	public virtual void CheckPoolAssaultEnd() {
		if (threatLevel <= 0 && VikingSpawnPoint.instance.GetPooledCharsLeft() <= 0
		    &&VikingSpawnPoint.instance.GetPooledVehiclesLeft() <= 0){
			if (pickItemCount <= 0) {
				if (carriedPickItemCount > 0)
					// Finish assault means that runners are bringing the carried loot home
					instance.GetMgr((int)MgrType.SOLDIER_MGR).ForAllActiveItems(OnFinishAssault,this,2);
				else if (pickItemCount <= 0)
					DelayedVictory();
			}
			AutoPickUpAll();
		}
	}

	public virtual void OnAssaultEnd(){
		assaultState = AssaultState.END;
	}

	/// <summary>
	/// Only FINAL_WAVE does work here. RUN, END and NONE do nothing.
	/// </summary>
	public virtual void UpdateScene(){
		switch (assaultState) {
			case AssaultState.RUN:{
			}break;
			case AssaultState.FINAL_WAVE:{
				// Check for the end assault and then end it 
				////////////////////////////////////
				CheckPoolAssaultEnd();
			}break;
			case AssaultState.END:{
			}break;
		}
	}

	////////////////////////////////////////
	//Wind material functions
	[ContextMenu("InitializeWindMaterial now")]
	public virtual void initializeWindMaterialNow(){
		// Shader.Find returns null for a shader that is not loaded, and the material scans skip
		// null entries.
		Shader[] targetShader=new Shader[4];
		targetShader[0]=Shader.Find("viking/animated/grass");
		targetShader[1]=Shader.Find("viking/animated/grass_autumn");
		targetShader[2]=Shader.Find("viking/animated/grass_color_blend");
		targetShader[3]=Shader.Find("viking/animated/fog/fog_grass");
		initializeWindMaterialNow(targetShader);
	}

	/// <summary>
	/// Makes two passes over Environment and Fortress. The first counts matching renderers to size
	/// windMaterial, and the second fills it. The count includes disabled renderers while the fill
	/// skips them, so trailing slots can stay null. With no match, the old array stays and
	/// windMaterialCount is 0.
	/// </summary>
	public virtual void initializeWindMaterialNow(Shader[] targetShader){
		windMaterialCount=0;
		windMaterialCount+=ComputeMaterialsUsingShader(GameObject.Find("Environment"),targetShader);
		windMaterialCount+=ComputeMaterialsUsingShader(GameObject.Find("Fortress"),targetShader);
		if (windMaterialCount > 0) {
			windMaterial=new Material[windMaterialCount];
			windMaterialCount=0;
			initializeWindMaterial(targetShader);
		}
	}

	/// <summary>
	/// Appends from windMaterialCount on without resizing. AddAllMaterialsUsingShader stops when
	/// the array is full.
	/// </summary>
	public virtual void initializeWindMaterial(){
		Shader[] targetShader=new Shader[4];
		targetShader[0]=Shader.Find("viking/animated/grass");
		targetShader[1]=Shader.Find("viking/animated/grass_autumn");
		targetShader[2]=Shader.Find("viking/animated/grass_color_blend");
		targetShader[3]=Shader.Find("viking/animated/fog/fog_grass");
		initializeWindMaterial(targetShader);
	}

	public virtual void initializeWindMaterial(Shader[] targetShader){
		windMaterialCount+=AddAllMaterialsUsingShader(GameObject.Find("Environment"),windMaterial,windMaterialCount,targetShader);
		windMaterialCount+=AddAllMaterialsUsingShader(GameObject.Find("Fortress"),windMaterial,windMaterialCount,targetShader);
	}

	/// <summary>
	/// Counts renderers under go, enabled or not, whose shared material uses any target shader.
	/// Each renderer counts once even if several shaders would match.
	/// </summary>
	public static int ComputeMaterialsUsingShader(GameObject go, Shader[] targetShader){
		int count=0;
		if (go) {
			Component[] rcomponent=go.GetComponentsInChildren(typeof(Renderer));
			int i;
			int j;
			for (i=0;i<rcomponent.Length;i++){
				Renderer renderer=rcomponent[i] as Renderer;
				Material mat=renderer.sharedMaterial;
				if (mat) {
					for (j=0;j<targetShader.Length;j++)
						if (targetShader[j] && mat.shader == targetShader[j]) {
							count++;
							break;
						}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Writes the matching shared materials of enabled renderers into materialList from
	/// materialListOffset on and returns how many it wrote, stopping early when the list is full.
	/// Because shared materials are stored, a later property change reaches every renderer using
	/// them.
	/// </summary>
	public static int AddAllMaterialsUsingShader(GameObject go, Material[] materialList, int materialListOffset, Shader[] targetShader){
		int count=0;
		if (go) {
			Component[] rcomponent=go.GetComponentsInChildren(typeof(Renderer));
			int i;
			int j;
			for (i=0;i<rcomponent.Length;i++){
				Renderer renderer=rcomponent[i] as Renderer;
				if (renderer.enabled) {
					Material mat=renderer.sharedMaterial;
					if (mat) {
						for (j=0;j<targetShader.Length;j++)
							if (targetShader[j] && mat.shader == targetShader[j]) {
								if (materialListOffset+count >= materialList.Length)
									return count;
								materialList[materialListOffset+count]=mat;
								count++;
								break;
							}
					}
				}
			}
		}
		return count;
	}

	public virtual bool IsWindyStage(){
		for (int i=0;i<windData.Length;i++){
			if (windData[i].windType == WindType.TO_FORTRESS_STRONG ||
			    windData[i].windType == WindType.TO_FORTRESS_HURICANE ||
			    windData[i].windType == WindType.FROM_FORTRESS_STRONG ||
			    windData[i].windType == WindType.FROM_FORTRESS_HURICANE)
				return true;
		}
		return false;
	}

	public virtual void SetWind(Vector4 _windDir, float windTime){
		SetWind(_windDir, windFrequencyScale, windTime);
	}

	/// <summary>
	/// Blends the four direction channels and the frequency scale independently, each over
	/// windTime. A channel already at its target is left alone.
	/// </summary>
	public virtual void SetWind(Vector4 _windDir, float _frequencyScale, float windTime){
		ChangeWindDirX(_windDir.x, windTime);
		ChangeWindDirY(_windDir.y, windTime);
		ChangeWindDirZ(_windDir.z, windTime);
		ChangeWindDirW(_windDir.w, windTime);
		ChangeWindFrequencyScale(_frequencyScale, windTime);
	}

	/// <summary>
	/// A windTime of zero or less sets the value at once. For example, a blend from 0 to 5 over 2 s
	/// gives SmoothStep values of about 0.78 at 0.5 s and 2.5 at 1 s.
	/// </summary>
	public virtual void ChangeWindForce(float newValue, float windTime) {
		if (windForce != newValue) {
			// Stops any running blend first, so two coroutines never fight over windForce.
			// StopCoroutine by name only stops coroutines started by name, so this one is started
			// by name as well.
			StopCoroutine("DoChangeWindForce");
			if (windTime > 0) {
				fromWindForce			= windForce;
				targetWindForce			= newValue;
				targetWindForceTime		= windTime;
				
				StartCoroutine("DoChangeWindForce");
			}
			else
				SetWindForce(newValue);
		}
	}

	/// <summary>
	/// Advances once per frame. The final assignment lands exactly on the target even when the last
	/// frame passed the duration.
	/// </summary>
	public virtual IEnumerator DoChangeWindForce() {
		float time=0;
		while (time< targetWindForceTime) {
			SetWindForce(Mathf.SmoothStep(fromWindForce,targetWindForce,time/targetWindForceTime));
			time+=Time.deltaTime;
			yield return null;
		}
		SetWindForce(targetWindForce);
	}

	/// <summary>
	/// The Set* methods skip a value that is already current. The Force* methods always write, and
	/// for the direction and frequency scale they also push the value to the materials.
	/// </summary>
	public virtual void SetWindForce(float newValue) {
		if (newValue != windForce)
			ForceWindForce(newValue);
	}

	public virtual void ForceWindForce(float newValue) {
		windForce=newValue;
	}

	/// <summary>
	/// Uses the same pattern as ChangeWindForce for one channel, so changing x does not cancel a
	/// blend running on y, z or w.
	/// </summary>
	public virtual void ChangeWindDirX(float newValue, float windTime) {
		if (windDir.x != newValue) {
			StopCoroutine("DoChangeWindDirX");
			if (windTime > 0) {
				fromWindDir.x			= windDir.x;
				targetWindDir.x			= newValue;
				targetWindDirTime.x		= windTime;
				
				StartCoroutine("DoChangeWindDirX");
			}
			else
				SetWindDirX(newValue);
		}
	}

	public virtual IEnumerator DoChangeWindDirX() {
		float time=0;
		while (time< targetWindDirTime.x) {
			SetWindDirX(Mathf.SmoothStep(fromWindDir.x,targetWindDir.x,time/targetWindDirTime.x));
			time+=Time.deltaTime;
			yield return null;
		}
		SetWindDirX(targetWindDir.x);
	}

	public virtual void SetWindDirX(float newValue) {
		if (newValue != windDir.x)
			ForceWinDirX(newValue);
	}

	/// <summary>
	/// Each channel write pushes the whole vector to the wind materials, so a blend of all four
	/// channels updates them up to four times per frame.
	/// </summary>
	public virtual void ForceWinDirX(float newValue) {
		windDir.x=newValue;
		UpdateWindDirMat();
	}

	public virtual void ChangeWindDirY(float newValue, float windTime) {
		if (windDir.y != newValue) {
			StopCoroutine("DoChangeWindDirY");
			if (windTime > 0) {
				fromWindDir.y			= windDir.y;
				targetWindDir.y			= newValue;
				targetWindDirTime.y		= windTime;
				
				StartCoroutine("DoChangeWindDirY");
			}
			else
				SetWindDirY(newValue);
		}
	}

	public virtual IEnumerator DoChangeWindDirY() {
		float time=0;
		while (time< targetWindDirTime.y) {
			SetWindDirY(Mathf.SmoothStep(fromWindDir.y,targetWindDir.y,time/targetWindDirTime.y));
			time+=Time.deltaTime;
			yield return null;
		}
		SetWindDirY(targetWindDir.y);
	}

	public virtual void SetWindDirY(float newValue) {
		if (newValue != windDir.y)
			ForceWinDirY(newValue);
	}

	public virtual void ForceWinDirY(float newValue) {
		windDir.y=newValue;
		UpdateWindDirMat();
	}

	public virtual void ChangeWindDirZ(float newValue, float windTime) {
		if (windDir.z != newValue) {
			StopCoroutine("DoChangeWindDirZ");
			if (windTime > 0) {
				fromWindDir.z			= windDir.z;
				targetWindDir.z			= newValue;
				targetWindDirTime.z		= windTime;
				
				StartCoroutine("DoChangeWindDirZ");
			}
			else
				SetWindDirZ(newValue);
		}
	}

	public virtual IEnumerator DoChangeWindDirZ() {
		float time=0;
		while (time< targetWindDirTime.z) {
			SetWindDirZ(Mathf.SmoothStep(fromWindDir.z,targetWindDir.z,time/targetWindDirTime.z));
			time+=Time.deltaTime;
			yield return null;
		}
		SetWindDirZ(targetWindDir.z);
	}

	public virtual void SetWindDirZ(float newValue) {
		if (newValue != windDir.z)
			ForceWinDirZ(newValue);
	}

	public virtual void ForceWinDirZ(float newValue) {
		windDir.z=newValue;
		UpdateWindDirMat();
	}

	public virtual void ChangeWindDirW(float newValue, float windTime) {
		if (windDir.w != newValue) {
			StopCoroutine("DoChangeWindDirW");
			if (windTime > 0) {
				fromWindDir.w			= windDir.w;
				targetWindDir.w			= newValue;
				targetWindDirTime.w		= windTime;
				
				StartCoroutine("DoChangeWindDirW");
			}
			else
				SetWindDirW(newValue);
		}
	}

	public virtual IEnumerator DoChangeWindDirW() {
		float time=0;
		while (time< targetWindDirTime.w) {
			SetWindDirW(Mathf.SmoothStep(fromWindDir.w,targetWindDir.w,time/targetWindDirTime.w));
			time+=Time.deltaTime;
			yield return null;
		}
		SetWindDirW(targetWindDir.w);
	}

	public virtual void SetWindDirW(float newValue) {
		if (newValue != windDir.w)
			ForceWinDirW(newValue);
	}

	public virtual void ForceWinDirW(float newValue) {
		windDir.w=newValue;
		UpdateWindDirMat();
	}

	public virtual void ChangeWindFrequencyScale(float newValue, float windTime) {
		if (windFrequencyScale != newValue) {
			StopCoroutine("DoChangeWindFrequencyScale");
			if (windTime > 0) {
				fromWindFrequencyScale			= windFrequencyScale;
				targetWindFrequencyScale		= newValue;
				targetWindFrequencyScaleTime	= windTime;
				
				StartCoroutine("DoChangeWindFrequencyScale");
			}
			else
				SetWindFrequencyScale(newValue);
		}
	}

	public virtual IEnumerator DoChangeWindFrequencyScale() {
		float time=0;
		while (time< targetWindFrequencyScaleTime) {
			SetWindFrequencyScale(Mathf.SmoothStep(fromWindFrequencyScale,targetWindFrequencyScale,time/targetWindFrequencyScaleTime));
			time+=Time.deltaTime;
			yield return null;
		}
		SetWindFrequencyScale(targetWindFrequencyScale);
	}

	public virtual void SetWindFrequencyScale(float newValue) {
		if (newValue != windFrequencyScale)
			ForceWinFrequencyScale(newValue);
	}

	public virtual void ForceWinFrequencyScale(float newValue) {
		windFrequencyScale=newValue;
		UpdateWindFrequencyScaleMat();
	}

	/// <summary>
	/// Walks the full windMaterial length, skipping null slots. The cost grows with the array size,
	/// which is 1024 until initializeWindMaterialNow resizes it.
	/// </summary>
	public virtual void UpdateWindDirMat(){
		if (windMaterial != null) {
			for (int i=0;i<windMaterial.Length;i++)
				if (windMaterial[i] != null)
					windMaterial[i].SetVector("_Wind",windDir);
		}
	}

	public virtual void UpdateWindFrequencyScaleMat(){
		if (windMaterial != null) {
			for (int i=0;i<windMaterial.Length;i++)
				if (windMaterial[i] != null)
					windMaterial[i].SetFloat("_FrequencyScale",windFrequencyScale);
		}
	}

	public virtual void SetWindType(WindType _windType){
		SetWindType (_windType, minWindBlend);
	}

	/// <summary>
	/// Ignores a request for the type that is already current. ForceWindType, by contrast, applies
	/// a type even when it is unchanged.
	/// </summary>
	public virtual void SetWindType(WindType _windType, float changeTime){
		if (currentWindType != _windType) {
			currentWindType = _windType;
			ForceWindType(_windType, changeTime);
		}
	}

	/// <summary>
	/// Creates the wind particle system when none is bound. It looks for the scene's wind object
	/// and otherwise instantiates GlobalObj.windPrefab under this transform, loading a temporary
	/// GlobalObj from Resources when none exists. A wind object without a ParticleSystem is
	/// destroyed. The emitter is then placed for the current wind type and tinted.
	/// </summary>
	[ContextMenu("InitializeWindPS")]
	public virtual void InitializeWindPS(){
		if (windEmmiter == null) {
			GameObject go=Util.GetWind();
			GlobalObj globalObj=GlobalObj.instance;
			bool createdGlobalObj=false;
			if (globalObj == null) {
				GameObject globalGo=UnityEngine.Object.Instantiate(Resources.Load("Prefabs/GlobalObj")) as GameObject;
				if (globalGo)
					globalObj=globalGo.GetComponent(typeof(GlobalObj)) as GlobalObj;
				createdGlobalObj=true;
			}
			if (!go && globalObj && globalObj.windPrefab) {
				go=(GameObject)UnityEngine.Object.Instantiate(globalObj.windPrefab);
				if (go) {
					go.transform.parent=transform;
					go.transform.localPosition=Vector3.zero;
				}
			}
			if (createdGlobalObj)
				Destroy(globalObj);
			if (go) {
				windEmmiter=(ParticleSystem)go.GetComponentInChildren(typeof(ParticleSystem));
				if (!windEmmiter)
					Destroy(go);
			}
			PlaceWindEmmiter();
			SetupWindEmmiterOnce();
		}
	}

	/// <summary>
	/// Tints the emitter's shared material with the ambient colour, taken from RenderSettings when
	/// mainProcessTexData.ambientColorFromRender is set and from mainProcessTexData.ambientColor
	/// otherwise. The shared material is changed, so other users of it are tinted too.
	/// </summary>
	public virtual void SetupWindEmmiterOnce(){
		if (windEmmiter) {
			Material mat=windEmmiter.renderer.sharedMaterial;
			Color tint=mainProcessTexData.ambientColorFromRender?RenderSettings.ambientLight:mainProcessTexData.ambientColor;
			mat.SetColor("_Tint",tint);
		}
	}

	public virtual bool IsStrongWind(){
		switch (currentWindType) {
			case WindType.TO_FORTRESS_STRONG:
			case WindType.TO_FORTRESS_HURICANE:
			case WindType.FROM_FORTRESS_STRONG:
			case WindType.FROM_FORTRESS_HURICANE:
				return true;
		}
		return false;
	}

	/// <summary>
	/// Puts the emitter at mid camera height and z -35. It sits 5 units left of vMinScene.x for
	/// calm and toward-fortress winds and 5 units right of vMaxScene.x for winds from the fortress.
	/// With a scene y range of -10..43 it sits at y 16.5.
	/// </summary>
	public virtual void PlaceWindEmmiter(){
		if (windEmmiter) {
			Vector3 pos=new Vector3();
			pos.y=Mathf.Lerp(vMaxScene.y,vMinScene.y,0.5f);
			pos.z=-35;
			switch (currentWindType) {
				case WindType.NO_WIND:
				case WindType.SOFT_BREEZE:
				case WindType.TO_FORTRESS_SOFT:
				case WindType.TO_FORTRESS_STRONG:
				case WindType.TO_FORTRESS_HURICANE:{
					pos.x=vMinScene.x-5;
					Vector3 angles=windEmmiter.transform.eulerAngles;
					angles.y=90;
					windEmmiter.transform.eulerAngles=angles;
				}break;
				case WindType.FROM_FORTRESS_SOFT:
				case WindType.FROM_FORTRESS_STRONG:
				case WindType.FROM_FORTRESS_HURICANE:{
					pos.x=vMaxScene.x+5;
					Vector3 angles=windEmmiter.transform.eulerAngles;
					angles.y=90;
					windEmmiter.transform.eulerAngles=angles;
				}break;
			}
			windEmmiter.transform.position=pos;
		}
	}

	/// <summary>
	/// Applies a wind type in full even when it is already current. The calm types silence the wind
	/// sound and particles, while the soft, strong and hurricane pairs enable them with sign +1
	/// toward the fortress and -1 away from it. Across those three, _Wind.x is 3, 3.5 and 15 times
	/// the sign, force is 0, 5 and 15, emission is 1, 4 and 9 per second, and particle speed is 12,
	/// 24 and 50. Rain crossfades to the matching clip over changeTime.
	/// </summary>
	public virtual void ForceWindType(WindType _windType, float changeTime){
		float sign=0;
		currentWindType=_windType;

		switch (currentWindType) {
			case WindType.NO_WIND:{
				PlayWind(false);
				if (windEmmiter) {
					windEmmiter.enableEmission=false;
					windEmmiter.emissionRate=0;
				}
				SetWind(new Vector4(0,0,0.01f,0), windFrequencyScale, changeTime);
				ChangeWindForce(0, changeTime);
				if (rainAnim) {
					rainAnim.CrossFade("Rain_NoWind", changeTime);
					rainEmmiter.startLifetime=0.4f;
				}
			}break;
			case WindType.SOFT_BREEZE:{
				PlayWind(false);
				if (windEmmiter) {
					windEmmiter.enableEmission=false;
					windEmmiter.emissionRate=0;
				}
				SetWind(new Vector4(0,0,0.1f,0), windFrequencyScale, changeTime);
				ChangeWindForce(0, changeTime);
				if (rainAnim) {
					rainAnim.CrossFade("Rain_SoftBreeze", changeTime);
					rainEmmiter.startLifetime=0.4f;
				}
			}break;
			case WindType.TO_FORTRESS_SOFT:
			case WindType.FROM_FORTRESS_SOFT:{
				PlayWind(true);
				InitializeWindPS();
				sign=(currentWindType == WindType.TO_FORTRESS_SOFT)?1:-1;
				if (windEmmiter) {
					windEmmiter.enableEmission=true;
					windEmmiter.emissionRate=1;
					windEmmiter.startSpeed=12*sign;
					windEmmiter.startLifetime=9;
					PlaceWindEmmiter();
				}
				SetWind(new Vector4(3*sign,0,0.25f,0), windFrequencyScale, changeTime);
				ChangeWindForce(0, changeTime);
				if (rainAnim) {
					rainAnim.CrossFade((currentWindType == WindType.TO_FORTRESS_SOFT)?"Rain_ToFortressSoft":"Rain_FromFortressSoft", changeTime);
					rainEmmiter.startLifetime=0.5f;
				}
			}break;
			case WindType.TO_FORTRESS_STRONG:
			case WindType.FROM_FORTRESS_STRONG:{
				PlayWind(true);
				InitializeWindPS();
				sign=(currentWindType == WindType.TO_FORTRESS_STRONG)?1:-1;
				if (windEmmiter) {
					windEmmiter.enableEmission=true;
					windEmmiter.emissionRate=4;
					windEmmiter.startSpeed=24*sign;
					windEmmiter.startLifetime=5;
					PlaceWindEmmiter();
				}
				SetWind(new Vector4(3.5f*sign,0,0.5f,0), windFrequencyScale, changeTime);
				ChangeWindForce(5*sign, changeTime);
				if (rainAnim) {
					rainAnim.CrossFade((currentWindType == WindType.TO_FORTRESS_STRONG)?"Rain_ToFortressStrong":"Rain_FromFortressStrong", changeTime);
					rainEmmiter.startLifetime=0.6f;
				}
			}break;
			case WindType.TO_FORTRESS_HURICANE:
			case WindType.FROM_FORTRESS_HURICANE:{
				PlayWind(true);
				InitializeWindPS();
				sign=(currentWindType == WindType.TO_FORTRESS_HURICANE)?1:-1;
				if (windEmmiter) {
					windEmmiter.enableEmission=true;
					windEmmiter.emissionRate=9;
					windEmmiter.startSpeed=50*sign;
					windEmmiter.startLifetime=2.5f;
					PlaceWindEmmiter();
				}
				if (rainAnim) {
					rainAnim.CrossFade((currentWindType == WindType.TO_FORTRESS_HURICANE)?"Rain_ToFortressHuricane":"Rain_FromFortressHuricane", changeTime);
					rainEmmiter.startLifetime=0.7f;
				}
				SetWind(new Vector4(15*sign,0,0.15f,0), windFrequencyScale, changeTime);
				ChangeWindForce(15*sign, changeTime);
			}break;
			default:{
			}break;
		}
	}

	/// <summary>
	/// Editor bake: clears sceneParam, resamples the ground and floor limits, and rebuilds the wind
	/// material list.
	/// </summary>
	[ContextMenu("BakeObj")]
	public virtual void BakeObj(){
		sceneParam=-1;
		ComputeLimitsNow();
		initializeWindMaterialNow();
	}

	/// <summary>
	/// Works like the menu bake but restores the minRunnerX that was set before, which
	/// ComputeGroundHeight would otherwise overwrite.
	/// </summary>
	public virtual void BakeObj(string _sceneName){
		float oldMinRunnerX=minRunnerX;
		sceneName=_sceneName;
		sceneParam=-1;
		ComputeGroundHeight();
		minRunnerX=oldMinRunnerX;
		ComputeLimits(false);
		initializeWindMaterialNow();
	}

	/// <summary>
	/// Each setter ends in UpdateMinMaxScene, which moves the wind emitter to the new edges.
	/// </summary>
	public virtual void SetMinMaxScene(Vector3 newMinScene, Vector3 newMaxScene){
		vMinScene=newMinScene;
		vMaxScene=newMaxScene;
		UpdateMinMaxScene();
	}

	public virtual void SetMinScene(Vector3 newMinScene){
		vMinScene=newMinScene;
		UpdateMinMaxScene();
	}

	public virtual void SetMaxScene(Vector3 newMaxScene){
		vMaxScene=newMaxScene;
		UpdateMinMaxScene();
	}

	public virtual void UpdateMinMaxScene(){
		PlaceWindEmmiter();
	}

	/// <summary>
	/// Invoked 0.25 s after Start. It collects the wind materials and picks the first type for
	/// windMode. An empty list falls back to a soft breeze and stops changes, RANDOM draws any type
	/// from NO_WIND up to but not including COUNT, RANDOM_FROM_LIST draws a random entry, and the
	/// sequences take entry 0. The type is then applied with zero blend time.
	/// </summary>
	public virtual void InitializeWind(){
		initializeWindMaterialNow();

		switch (windMode) {
			case ListChangeMode.NO_CHANGE:{
				if (windData == null || windData.Length <= 0) {
					currentWindType=WindType.SOFT_BREEZE;
					windMode=ListChangeMode.NO_CHANGE;
				}
				else {
					currentWindType	= windData[0].windType;
				}
			}break;
			case ListChangeMode.RANDOM:{
				nextWindChangeTime		= UnityEngine.Random.Range(minWindChangeTime, maxWindChangeTime);
				currentWindType			= (WindType)UnityEngine.Random.Range((int)WindType.NO_WIND, (int)WindType.COUNT);
			}break;
			case ListChangeMode.RANDOM_FROM_LIST:{
				if (windData == null || windData.Length <= 0) {
					currentWindType=WindType.SOFT_BREEZE;
					windMode=ListChangeMode.NO_CHANGE;
				}
				else {
					currentWindData			= UnityEngine.Random.Range (0, windData.Length);
					nextWindChangeTime		= UnityEngine.Random.Range(windData[currentWindData].minWindTime, windData[currentWindData].maxWindTime);
					currentWindType			= windData[currentWindData].windType;
				}
			}break;
			case ListChangeMode.SEQUENCE:
			case ListChangeMode.SEQUENCE_LOOP:{
				if (windData == null || windData.Length <= 0) {
					currentWindType=WindType.SOFT_BREEZE;
					windMode=ListChangeMode.NO_CHANGE;
				}
				else {
					currentWindData			= 0;
					nextWindChangeTime		= UnityEngine.Random.Range(windData[currentWindData].minWindTime, windData[currentWindData].maxWindTime);
					currentWindType			= windData[currentWindData].windType;
				}
			}break;
			default:{
				
			}break;
		}
		ForceWindType(currentWindType,0);
	}

	/// <summary>
	/// Counts nextWindChangeTime down and switches type when it reaches zero. The blend time is
	/// drawn from minWindBlend..maxWindBlend. In the list modes a draw that is not shorter than the
	/// next interval is cut to half the interval (next 2.0 s with a draw of 2.2 gives 1.0 s); in
	/// RANDOM it is capped at the interval.
	/// </summary>
	public virtual void UpdateWind(){
		if (currentWindType >= WindType.COUNT || !GlobalObj.instance.mgrUpdate)
			return;

		float delta;

		switch (windMode) {
			case ListChangeMode.NO_CHANGE:{
				return;
			}
			case ListChangeMode.RANDOM:{
				nextWindChangeTime-=Time.deltaTime;
				if (nextWindChangeTime <= 0) {
					nextWindChangeTime = UnityEngine.Random.Range (minWindChangeTime, maxWindChangeTime);
					SetWindType((WindType)UnityEngine.Random.Range((int)WindType.NO_WIND, (int)WindType.COUNT)
						, Mathf.Min(UnityEngine.Random.Range(minWindBlend, maxWindBlend), nextWindChangeTime));
				}
			}break;
			case ListChangeMode.RANDOM_FROM_LIST:{
				nextWindChangeTime-=Time.deltaTime;
				if (nextWindChangeTime <= 0) {
					// Drawing the current entry again advances to the next one, modulo the list
					// length, so with two or more entries the chosen entry changes every time.
					int windDataIndex=UnityEngine.Random.Range(0, windData.Length);
					if (windDataIndex == currentWindData) 
						currentWindData=(currentWindData+1)%windData.Length;
					else
						currentWindData=windDataIndex;
					nextWindChangeTime = UnityEngine.Random.Range (windData[currentWindData].minWindTime, 
					                                               windData[currentWindData].maxWindTime);
					Debug.Log("WindType: " + currentWindData + " Time: " + nextWindChangeTime);
					delta=UnityEngine.Random.Range(minWindBlend, maxWindBlend);
					if (delta>=nextWindChangeTime) delta=nextWindChangeTime*0.5f;
					SetWindType(windData[currentWindData].windType, delta);
				}
			}break;
			case ListChangeMode.SEQUENCE:
			case ListChangeMode.SEQUENCE_LOOP:{
				nextWindChangeTime-=Time.deltaTime;
				if (nextWindChangeTime <= 0) {
					// In SEQUENCE the index runs past the end and no further change is made, while
					// SEQUENCE_LOOP wraps to 0.
					currentWindData++;
					if (windMode == ListChangeMode.SEQUENCE_LOOP && currentWindData>=windData.Length) currentWindData=0;
					if (currentWindData < windData.Length) {
						nextWindChangeTime = UnityEngine.Random.Range (windData[currentWindData].minWindTime, 
						                                               windData[currentWindData].maxWindTime);
						delta=UnityEngine.Random.Range(minWindBlend, maxWindBlend);
						if (delta>=nextWindChangeTime) delta=nextWindChangeTime*0.5f;
						SetWindType(windData[currentWindData].windType, delta);
					}
				}
			}break;
			default:{
				
			}break;
		}
	}

	/// <summary>
	/// Pushes the viking spawn point and the wind object left so each sits at least 5 units left of
	/// vMinScene.x. The wind object is also centred vertically in the camera range.
	/// </summary>
	public virtual void UpateBoundedObjects() {
		
		VikingSpawnPoint viking = Util.GetVikingSpawnPoint();
		
		if (viking) {
			if (viking.transform.position.x + 5 > vMinScene.x) {
				viking.transform.position = new Vector3 (vMinScene.x - 5, viking.transform.position.y, viking.transform.position.z);
			}
		}

		GameObject wind=Util.GetWind ();
		if (wind) {
			if (wind.transform.position.x + 5 > vMinScene.x) {
				wind.transform.position = new Vector3 (vMinScene.x - 5, (vMinScene.y+vMaxScene.y)*0.5f, wind.transform.position.z);
			}
		}
	}

	/// <summary>
	/// Doubles the array when it is full, so tracking never drops a material copy.
	/// </summary>
	void TrackInstancedMaterial(Material mat){
		if (instancedMaterialCount >= instancedMaterial.Length)
			Array.Resize(ref instancedMaterial, instancedMaterial.Length*2);
		instancedMaterial[instancedMaterialCount++]=mat;
	}

	/// <summary>
	/// Destroys each tracked copy immediately and clears its slot, so a second call finds only null
	/// slots.
	/// </summary>
	public virtual void DestroyInstancedMaterials(){
		for (int i=0;i<instancedMaterialCount;i++)
			if (instancedMaterial[i]) {
				DestroyImmediate(instancedMaterial[i]);
				instancedMaterial[i]=null;
			}
	}

	/// <summary>
	/// Environment layers get render queues in steps of 100 starting at 100: fortress opaque,
	/// ground fill, near clouds, BG fill, mid and low clouds, far clouds plus 200, then far
	/// background with the moon at +100 and the sky at +200. Each renderer.material access makes a
	/// per-renderer copy, which is recorded so DestroyInstancedMaterials can free it.
	/// </summary>
	public virtual void SetupEnvRenderQueue(){
		float defRenderQueue = 100;
		int i;
		int renderQueue;
		renderQueue=(int)defRenderQueue;
		Component[] 		rcomponent;
		Renderer			renderer=null;

		rcomponent=Fortress.instance.gameObject.GetComponentsInChildren (typeof(Renderer));
		for(i = 0; i < rcomponent.Length; i++) {
			renderer = rcomponent[i] as Renderer;
			// renderer.material makes this renderer's own copy on first access and returns that
			// same copy afterwards. The queue set here and the material tracked are therefore one
			// object.
			if (renderer && renderer.sharedMaterial) {
				Shader shader=renderer.sharedMaterial.shader;
				// Only fortress materials whose shader name contains opaque get the first queue,
				// 100.
				if(shader.name.Contains("opaque")){
					renderer.material.renderQueue=(renderQueue);
					TrackInstancedMaterial(renderer.material);
				}
			}
		}
		renderQueue+=100;
		GameObject environment=GameObject.Find("Environment");
		if (environment != null) {
			Transform groundTrans=environment.transform.Find ("Ground/_fill");
			if (groundTrans){
				renderer=(Renderer)groundTrans.GetComponent(typeof(Renderer));
				if (renderer){
					renderer.material.renderQueue=(renderQueue);
					TrackInstancedMaterial(renderer.material);
				}
			}
			renderQueue+=100;
			Transform bgTrans=environment.transform.Find ("CloudMgr/BG_Near_Cloud_Mgr_Day");
			if (bgTrans) {
				rcomponent=bgTrans.gameObject.GetComponentsInChildren (typeof(Renderer));
				for (i = 0; i < rcomponent.Length; i++) {
					renderer = rcomponent [i] as Renderer;
					if (renderer && renderer.gameObject.name.Contains ("Fill")) {
						renderer.material.renderQueue = (renderQueue);
						TrackInstancedMaterial(renderer.material);
					}
				}
			}
			renderQueue+=100;
			bgTrans=environment.transform.Find ("BG");
			if (bgTrans) {
				rcomponent=bgTrans.gameObject.GetComponentsInChildren (typeof(Renderer));
				for (i = 0; i < rcomponent.Length; i++) {
					renderer = rcomponent [i] as Renderer;
					if (renderer && renderer.sharedMaterial && renderer.sharedMaterial.shader.name.Contains ("_fill")) {
						renderer.material.renderQueue = (renderQueue);
						TrackInstancedMaterial(renderer.material);
					}
				}
			}
			renderQueue+=100;
			bgTrans=environment.transform.Find ("CloudMgr/BG_Mid_Cloud_Mgr_Day");
			if (bgTrans) {
				rcomponent=bgTrans.gameObject.GetComponentsInChildren (typeof(Renderer));
				for (i = 0; i < rcomponent.Length; i++) {
					renderer = rcomponent [i] as Renderer;
					if (renderer && renderer.gameObject.name.Contains ("Fill")) {
						renderer.material.renderQueue = (renderQueue);
						TrackInstancedMaterial(renderer.material);
					}
				}
			}

			// Low clouds share the mid clouds' queue, 500, because renderQueue is not raised
			// between the two blocks.
			bgTrans=environment.transform.Find ("CloudMgr/BG_Low_Cloud_Mgr");
			if (bgTrans) {
				rcomponent=bgTrans.gameObject.GetComponentsInChildren (typeof(Renderer));
				for (i = 0; i < rcomponent.Length; i++) {
					renderer = rcomponent [i] as Renderer;
					if (renderer && renderer.gameObject.name.Contains ("Fill")) {
						renderer.material.renderQueue = (renderQueue);
						TrackInstancedMaterial(renderer.material);
					}
				}
			}

			bgTrans=environment.transform.Find ("CloudMgr/BG_Far_Cloud_Mgr_Day");
			if (bgTrans) {
				rcomponent=bgTrans.gameObject.GetComponentsInChildren (typeof(Renderer));
				for (i = 0; i < rcomponent.Length; i++) {
					renderer = rcomponent [i] as Renderer;
					if (renderer && renderer.gameObject.name.Contains ("Fill")) {
						// Far cloud fills get 700, two steps above the mid clouds. That equals the
						// queue the moon gets below, after renderQueue moves to 600 for BG_Far.
						renderer.material.renderQueue = (renderQueue+200);
						TrackInstancedMaterial(renderer.material);
					}
				}
			}
			renderQueue+=100;
			bgTrans=environment.transform.Find ("BG_Far");
			if (bgTrans) {
				rcomponent=bgTrans.gameObject.GetComponentsInChildren (typeof(Renderer));
				for (i = 0; i < rcomponent.Length; i++) {
					renderer = rcomponent [i] as Renderer;
					if (renderer && renderer.sharedMaterial && renderer.sharedMaterial.shader.name.Contains ("_fill")) {
						renderer.material.renderQueue = (renderQueue);
						TrackInstancedMaterial(renderer.material);
					}
				}

				for (i = 0; i < rcomponent.Length; i++) {
					renderer = rcomponent [i] as Renderer;
					if (renderer && renderer.sharedMaterial && renderer.sharedMaterial.shader.name.Contains ("Moon")) {
						renderer.material.renderQueue = (renderQueue+100);
						TrackInstancedMaterial(renderer.material);
						break;
					}
				}

				for (i = 0; i < rcomponent.Length; i++) {
					renderer = rcomponent [i] as Renderer;
					if (renderer && renderer.sharedMaterial && renderer.sharedMaterial.shader.name.Contains ("sky")) {
						sky=renderer.gameObject;
						renderer.material.renderQueue = (renderQueue+200);
						TrackInstancedMaterial(renderer.material);
						break;
					}
				}


			}
			Transform sun=environment.transform.Find ("Sun/Sun");
			if (sun) {
				renderer=(Renderer)sun.gameObject.GetComponent(typeof(Renderer));
				if (renderer){
					// The sun's colour is scaled to a fifth in red, green and blue, with alpha
					// unchanged, on its own material copy.
					Color color=renderer.material.GetColor("_Color");
					color.r/=5;
					color.g/=5;
					color.b/=5;
					renderer.material.SetColor("_Color",color);
				}
			}
		}
	}

	////////////////////////////////////
	//Rain functions
	public virtual bool IsRainyStage(){
		for (int i=0;i<rainData.Length;i++){
			if (rainData[i].rainStrength != RainStrength.NO_RAIN)
				return true;
		}
		return false;
	}
	
	public virtual void SetRainStrength(RainStrength _rainStrength){
		SetRainStrength (_rainStrength, minRainBlend);
	}
	
	public virtual void SetRainStrength(RainStrength _rainStrength, float changeTime){
		if (currentRainStrength != _rainStrength) {
			currentRainStrength = _rainStrength;
			ForceRainStrength(_rainStrength, changeTime);
		}
	}
	
	/// <summary>
	/// Maps the strength to emission rates of 0, 10, 25 and 100 particles per second, blended over
	/// 0.75 s. It does nothing without a rain emitter.
	/// </summary>
	public virtual void ForceRainStrength(RainStrength _rainStrength, float changeTime){
		float delta = 0;
		currentRainStrength = _rainStrength;
		
		switch (currentRainStrength) {
			case RainStrength.NO_RAIN:{
				if (rainEmmiter)
					ChangeRainStrength(0,0.75f);
				break;
			}
			case RainStrength.SOFT_RAIN:{
				if (rainEmmiter)
					ChangeRainStrength(10,0.75f);
				break;
			}
			case RainStrength.MEDIUM_RAIN:{
				if (rainEmmiter)
					ChangeRainStrength(25,0.75f);
				break;
			}
			case RainStrength.HEAVY_RAIN:{
				if (rainEmmiter)
					ChangeRainStrength(100,0.75f);
				break;
			}
			default:{
				break;
			}
		}
	}
	
	/// <summary>
	/// A rainTime of zero or less applies the value at once. Otherwise it blends with SmoothStep,
	/// as the wind channels do.
	/// </summary>
	public virtual void ChangeRainStrength(float newValue, float rainTime) {
		if (rainStrength != newValue) {
			StopCoroutine("DoChangeRainStrength");
			if (rainTime > 0) {
				fromRainStrength 			= rainStrength;
				targetRainStrength 			= newValue;
				targetRainStrengthTime		= rainTime;
				
				StartCoroutine(DoChangeRainStrength());
			}
			else
				SetRainStrength(newValue);
		}
	}
	
	public virtual IEnumerator DoChangeRainStrength() {
		float time=0;
		while (time< targetRainStrengthTime) {
			SetRainStrength(Mathf.SmoothStep(fromRainStrength,targetRainStrength,time/targetRainStrengthTime));
			time+=Time.deltaTime;
			yield return null;
		}
		SetRainStrength(targetRainStrength);
	}
	
	public virtual void SetRainStrength(float newValue) {
		if (newValue != rainStrength)
			ForceRainStrength(newValue);
	}
	
	/// <summary>
	/// Emission is switched off at exactly 0, so faded-out rain stops emitting. rainStrength is
	/// stored only while an emitter exists.
	/// </summary>
	public virtual void ForceRainStrength(float newValue) {
		if (rainEmmiter) {
			rainStrength=newValue;
			rainEmmiter.enableEmission=rainStrength>0;
			rainEmmiter.emissionRate=rainStrength;
		}
	}
	
	/// <summary>
	/// Follows the same timing scheme as UpdateWind, driven by rainData, rainMode and the rain
	/// blend range.
	/// </summary>
	public virtual void UpdateRain(){
		if (!rainEmmiter || currentRainStrength >= RainStrength.COUNT)
			return;
		
		if (!GlobalObj.instance.mgrUpdate)
			return;
		
		float delta;
		
		switch (rainMode) {
			case ListChangeMode.NO_CHANGE:{
				return;
			}
			case ListChangeMode.RANDOM:{
				nextRainChangeTime-=Time.deltaTime;
				if (nextRainChangeTime <= 0) {
					nextRainChangeTime = UnityEngine.Random.Range (minRainChangeTime, maxRainChangeTime);
					SetRainStrength((RainStrength)UnityEngine.Random.Range((int)RainStrength.NO_RAIN, 
					                                                       (int)RainStrength.COUNT)
						, Mathf.Min(UnityEngine.Random.Range(minRainBlend, maxRainBlend), nextRainChangeTime));
				}
			}break;
			case ListChangeMode.RANDOM_FROM_LIST:{
				nextRainChangeTime-=Time.deltaTime;
				if (nextRainChangeTime <= 0) {
					// The local rainData holds the drawn index, and the list itself is reached
					// through this.rainData.
					int rainData=UnityEngine.Random.Range(0, this.rainData.Length);
					if (rainData == currentRainData) 
						currentRainData=(currentRainData+1)%this.rainData.Length;
					else
						currentRainData=rainData;
					nextRainChangeTime = UnityEngine.Random.Range (this.rainData[currentRainData].minRainTime, 
					                                               this.rainData[currentRainData].maxRainTime);
					delta=UnityEngine.Random.Range(minRainBlend, maxRainBlend);
					if (delta>=nextRainChangeTime) delta=nextRainChangeTime*0.5f;
					SetRainStrength(this.rainData[currentRainData].rainStrength, delta);
				}
			}break;
			case ListChangeMode.SEQUENCE:
			case ListChangeMode.SEQUENCE_LOOP:{
				nextRainChangeTime-=Time.deltaTime;
				if (nextRainChangeTime <= 0) {
					currentRainData++;
					if (rainMode == ListChangeMode.SEQUENCE_LOOP && currentRainData>=this.rainData.Length) currentRainData=0;
					if (currentRainData < this.rainData.Length) {
						nextRainChangeTime = UnityEngine.Random.Range (this.rainData[currentRainData].minRainTime, 
						                                               this.rainData[currentRainData].maxRainTime);
						delta=UnityEngine.Random.Range(minRainBlend, maxRainBlend);
						if (delta>=nextRainChangeTime) delta=nextRainChangeTime*0.5f;
						SetRainStrength(this.rainData[currentRainData].rainStrength, delta);
					}
				}
			}break;
			default:{
				
			}break;
		}
	}
	
	/// <summary>
	/// Chooses the starting strength with the same rules as InitializeWind, falling back to NO_RAIN
	/// for an empty list, and applies it through ForceRainStrength.
	/// </summary>
	public virtual void InitializeRain(){
		if (!rainEmmiter)
			return;
		
		switch (rainMode) {
			case ListChangeMode.NO_CHANGE:{
				if (rainData == null || rainData.Length <= 0) {
					currentRainStrength=RainStrength.NO_RAIN;
					rainMode=ListChangeMode.NO_CHANGE;
				}
				else {
					currentRainStrength	= rainData[0].rainStrength;
				}
			}break;
			case ListChangeMode.RANDOM:{
				nextRainChangeTime		= UnityEngine.Random.Range(minRainChangeTime, maxRainChangeTime);
				currentRainStrength		= (RainStrength)UnityEngine.Random.Range((int)RainStrength.NO_RAIN, (int)RainStrength.COUNT);
			}break;
			case ListChangeMode.RANDOM_FROM_LIST:{
				if (rainData == null || rainData.Length <= 0) {
					currentRainStrength=RainStrength.NO_RAIN;
					rainMode=ListChangeMode.NO_CHANGE;
				}
				else {
					currentRainData			= UnityEngine.Random.Range (0, rainData.Length);
					nextRainChangeTime		= UnityEngine.Random.Range(rainData[currentRainData].minRainTime, rainData[currentRainData].maxRainTime);
					currentRainStrength		= rainData[currentRainData].rainStrength;
				}
			}break;				
			case ListChangeMode.SEQUENCE:
			case ListChangeMode.SEQUENCE_LOOP:{
				if (rainData == null || rainData.Length <= 0) {
					currentRainStrength=RainStrength.NO_RAIN;
					rainMode=ListChangeMode.NO_CHANGE;
				}
				else {
					currentRainData			= 0;
					nextRainChangeTime		= UnityEngine.Random.Range(rainData[currentRainData].minRainTime, rainData[currentRainData].maxRainTime);
					currentRainStrength		= rainData[currentRainData].rainStrength;
				}
			}break;	
			default:{
				
			}break;
		}
		ForceRainStrength(currentRainStrength,0);
	}
	
	public virtual bool IsStormy() {
		return stormData.IsStormy ();
	}
	
	/// <summary>
	/// For example, sceneParam 3 activates the AssaultData child named Assault_03 recursively and
	/// destroys the offspring of every other child. A negative sceneParam or a missing AssaultData
	/// object leaves the scene as it is.
	/// </summary>
	public virtual void SetupSceneParam() {
		if (sceneParam < 0)
			return;
		
		GameObject go=GameObject.Find ("AssaultData");
		if (go != null) {
			string childName="Assault_"+sceneParam.ToString("00");
			int j;
			Transform trans=go.transform;
			for (j = 0; j < trans.childCount; j++) {
				Transform c=trans.GetChild(j);
				if (c.name==childName) Util.SetActiveRecursively(c.gameObject, true);
				else Util.DestroyOffspring(c.gameObject);
			}
		}
	}
	
	/// <summary>
	/// For each Sea child, takes the y and z components a and b of _Curve1.._Curve3 and stores a
	/// time window from -b/a to (2π - b)/a, over which a*t + b goes from 0 to 2π. The pan window
	/// runs from 0 to 1/_VSpeed. For example, a = 2 and b = π give a window from -π/2 to π/2. Each
	/// timer starts at 0.
	/// </summary>
	public virtual void InitSeaMaterial(){
		sea=GameObject.Find("Sea");
		if (sea != null) {
			int i;
			seaMaterial=new Material[sea.transform.childCount];
			seaTimeCurve1=new Vector3[sea.transform.childCount];
			seaTimeCurve2=new Vector3[sea.transform.childCount];
			seaTimeCurve3=new Vector3[sea.transform.childCount];
			seaPanTime=new Vector3[sea.transform.childCount];
			Vector4 times=new Vector4();
			float vspeed;
			for (i=0;i<sea.transform.childCount;i++){
				Transform child=sea.transform.GetChild(i);
				seaMaterial[i]=child.gameObject.renderer.sharedMaterial;
				
				times=seaMaterial[i].GetVector("_Curve1");
				seaTimeCurve1[i].x=0;
				seaTimeCurve1[i].y=-times.z/times.y;
				seaTimeCurve1[i].z=(2*Mathf.PI-times.z)/times.y;
				
				times=seaMaterial[i].GetVector("_Curve2");
				seaTimeCurve2[i].x=0;
				seaTimeCurve2[i].y=-times.z/times.y;
				seaTimeCurve2[i].z=(2*Mathf.PI-times.z)/times.y;

				times=seaMaterial[i].GetVector("_Curve3");
				seaTimeCurve3[i].x=0;
				seaTimeCurve3[i].y=-times.z/times.y;
				seaTimeCurve3[i].z=(2*Mathf.PI-times.z)/times.y;
				
				vspeed=seaMaterial[i].GetFloat("_VSpeed");
				seaPanTime[i].x=0;
				seaPanTime[i].y=0;
				seaPanTime[i].z=1.0f/vspeed;
			}
		}
	}
	
	/// <summary>
	/// Advances each timer by 0.05 × deltaTime. Once a timer reaches its window end, it subtracts
	/// the window length, so it cycles inside the window instead of growing; in the window
	/// -π/2..π/2, x = 1.6 wraps to about -1.54. The four timers are written to the shared
	/// material's Time vector.
	/// </summary>
	public virtual void UpdateSeaMaterial(){
		if (sea == null)
			return;
		
		int i;
		Vector4 times=new Vector4();
		float delta=Time.deltaTime*0.05f;
		for (i=0;i<seaMaterial.Length;i++){

			seaTimeCurve1[i].x+=delta;
			if (seaTimeCurve1[i].x>=seaTimeCurve1[i].z) seaTimeCurve1[i].x-=(seaTimeCurve1[i].z-seaTimeCurve1[i].y);
			
			seaTimeCurve2[i].x+=delta;
			if (seaTimeCurve2[i].x>=seaTimeCurve2[i].z) seaTimeCurve2[i].x-=(seaTimeCurve2[i].z-seaTimeCurve2[i].y);
			
			seaTimeCurve3[i].x+=delta;
			if (seaTimeCurve3[i].x>=seaTimeCurve3[i].z) seaTimeCurve3[i].x-=(seaTimeCurve3[i].z-seaTimeCurve3[i].y);
			
			seaPanTime[i].x+=delta;
			if (seaPanTime[i].x>=seaPanTime[i].z) seaPanTime[i].x-=(seaPanTime[i].z-seaPanTime[i].y);
			
			times.x=seaTimeCurve1[i].x;
			times.y=seaTimeCurve2[i].x;
			times.z=seaTimeCurve3[i].x;
			times.w=seaPanTime[i].x;
			seaMaterial[i].SetVector("Time",times);
		}
	}

	/// <summary>
	/// Turns the inspector weights into descending thresholds: each is normalized, then replaced by
	/// 1 minus the running sum. For example, weights 2, 1, 1 become 0.5, 0.25, 0.25 and then the
	/// thresholds 0.5, 0.25, 0.
	/// </summary>
	public virtual void InitializeRockData(){
		if (rockData.Length <= 0)
			return;
		int i;
		
		float totalWeight=0;
		for (i=0;i<rockData.Length;i++){
			totalWeight+=rockData[i].weight;
		}
		
		float current=1.0f;
		for (i=0;i<rockData.Length;i++){
			rockData[i].weight=rockData[i].weight/totalWeight;
			current-=rockData[i].weight;
			rockData[i].weight=current;
		}
	}
	
	/// <summary>
	/// Returns COUNT once maxRockCount rocks are out; a negative maximum means no cap. The counter
	/// rises before the slingshot is asked, so predefined rocks count too. Otherwise NO_CHANGE
	/// takes entry 0, RANDOM_FROM_LIST draws against the thresholds, SEQUENCE walks and holds the
	/// last entry, and SEQUENCE_LOOP wraps. RANDOM mode and an empty list reach the last line.
	/// </summary>
	public virtual Rock.RockType GetRockType() {
		if (maxRockCount >= 0 && spawnedRocks >= maxRockCount)
			return Rock.RockType.COUNT;
		
		spawnedRocks++;
		
		// First of all, the slingshot can predefine the rock to launch
		Rock.RockType  type=SlingShot.instance.GetRockType();
		
		if (type < Rock.RockType.COUNT)
			return type;
		
		////////////////////////////
		//No specific type was defined, so generate a random type
		if (rockData != null && rockData.Length > 0){
			Rock.RockType retVal=Rock.RockType.STANDARD_ROCK;
			bool useSequence=true;
			
			switch (rockMode) {
			case ListChangeMode.NO_CHANGE:{
				retVal					= rockData[0].rockType;
			}break;
			case ListChangeMode.RANDOM_FROM_LIST:{
				// With thresholds 0.5, 0.25 and 0, a draw of 0.7 picks entry 0, 0.3 picks entry 1
				// and 0.1 keeps the preset last entry, for chances of 50, 25 and 25 percent.
				float value		= UnityEngine.Random.Range(0.0f,1.0f);
				int	i;
				int count		= rockData.Length-1;
				retVal			= rockData[count].rockType;
				for (i = 0; i < count; i++)
					if (value >= rockData[i].weight)
					{
						retVal=rockData[i].rockType;
						break;
					}
			}break;
			case ListChangeMode.SEQUENCE:{
				retVal			= rockData[currentRockDataIndex].rockType;
				
				if (currentRockDataIndex < (rockData.Length - 1)) 
					currentRockDataIndex++;
			}break;
			case ListChangeMode.SEQUENCE_LOOP:{
				retVal			= rockData[currentRockDataIndex].rockType;
				
				currentRockDataIndex++;
				if (currentRockDataIndex >= rockData.Length)
					currentRockDataIndex=0;
			}break;
			default:{
				useSequence=false;
			}break;
			}
			
			if (useSequence) 
			{
				return retVal;
			}
		}
		return (rockMode==ListChangeMode.RANDOM)?
			(Rock.RockType)UnityEngine.Random.Range((int)Rock.RockType.STANDARD_ROCK, 
			                                              (int)Rock.RockType.COUNT):
				Rock.RockType.STANDARD_ROCK;
	}
	
	/// <summary>
	/// Sums the arrow, rock and misc capacities over a 60 s window. The misc part is 0 in this
	/// class.
	/// </summary>
	public virtual float ComputeDamageCapacity() {
		float damageCapacity=0;
		damageCapacity=ComputeArrowDamageCapacity(60);
		damageCapacity+=ComputeRockDamageCapacity(60);
		damageCapacity+=ComputeMiscDamageCapacity(60);
		
		return damageCapacity;
	}
	
	/// <summary>
	/// Compute arrow damage capacity for the initial setup
	/// </summary>
	/// <returns>The initial arrow damage capacity.</returns>
	/// <param name="secs">The time window</param>
	public virtual float ComputeArrowDamageCapacity(float secs) {
		// Computes (1 / attraction rate) × secs × attraction damage. A rate of 2 and damage of 3
		// over 60 s give 0.5 × 60 × 3 = 90.
		float arrowInterval=1/Profile.GetData (Profile.Improvement.DATA_ATTRACTION_RATE);
		float arrowsPerSecond=arrowInterval*secs;
		return arrowsPerSecond*Profile.GetData(Profile.Improvement.DATA_ATTRACTION_DAMAGE);
	}
	

	/// <summary>
	/// Compute rock damage capacity for the initial setup
	/// </summary>
	/// <returns>The initial rock damage capacity.</returns>
	/// <param name="secs">The time window</param>
	public virtual float ComputeRockDamageCapacity(float secs) {
		// Rock interval decreases every level, shooting more rocks per second
		float normalizedIndex=(Profile.GetData(Profile.Improvement.DATA_ROCK_DAMAGE)-1)/(6.0f-1);
		// The rock damage value also sets the interval: value 1 gives 4 s and value 6 gives 0.5 s,
		// and Lerp clamps outside that range. Over 60 s that is 60 × 0.25 × 1 = 15 at value 1 and
		// 60 × 2 × 6 = 720 at value 6.
		float rockInterval=Mathf.Lerp(4,0.5f, normalizedIndex);
		float rockSpb=1/rockInterval;
		
		return secs*rockSpb*Profile.GetData(Profile.Improvement.DATA_ROCK_DAMAGE);
	}
	
	
	public virtual float ComputeMiscDamageCapacity(float time) {
		float	seconds=0;

		return seconds;
	}
	
	public virtual void OnSkipHit() {
		
	}
	
	
	/// <summary>
	/// Spawns groups one after another. For step i only vikingTypeList[i] may spawn and its
	/// maxSpawnCount is set to bunchSize[i]; the step then waits bunchDelay[i] seconds and until
	/// that count is 0 or below. vikingTypeList and bunchDelay must be at least as long as
	/// bunchSize. With endAssault set, the state moves to FINAL_WAVE so UpdateScene starts checking
	/// for the end.
	/// </summary>
	public virtual IEnumerator BunchSpawner(int[] bunchSize, VikingSpawnPoint.VikingType[] vikingTypeList, float[] bunchDelay, bool endAssault) {
		int i;
		float attackDelay=4;
		
		Wave	wave=null;
		WarriorWave 	warriorWave=null;
		Vehicle			vehicle=null;
		VikingSpawnPoint.instance.ComputeDefSpawnPos (true);
		VikingSpawnPoint.instance.DisableAllPrefabs ();
		VikingSpawnPoint.instance.movSpeedOffset = 0.1f;
		for (i = 0; i < bunchSize.Length; i++) {
			VikingSpawnPoint.instance.DisableAllPrefabsExcept(vikingTypeList[i]);
			Debug.Log("Step: "+i);


			VikingSpawnPoint.instance.prefabData[(int)vikingTypeList[i]].maxSpawnCount=bunchSize[i];
			
			yield return new WaitForSeconds(bunchDelay[i]);
			while(VikingSpawnPoint.instance.prefabData[(int)vikingTypeList[i]].maxSpawnCount > 0) yield return null;
			
			
		}
		if (endAssault)
			assaultState=AssaultState.FINAL_WAVE;
	}
	
	/// <summary>
	/// Returns the plain sum of the delays; for example, 2, 3.5 and 1 give 6.5.
	/// </summary>
	public static float ComputeWarriorWaveDelay (float[] waveDelay) {
		int i;
		float initialDelay=0;
		for (i=0;i<waveDelay.Length;i++) initialDelay+=waveDelay[i];
		return initialDelay;
	}
	
	/// <summary>
	/// Runs the waves in order, each wrapped in Util.WaitForWave with its delay and minimum
	/// percentage, and finishes each one before starting the next. Only waveSeries and waveDelay
	/// are compared in length, so waveMinPercentage must be at least as long.
	/// </summary>
	public virtual IEnumerator AutoWarriorWave(WaveSpawner.WaveData[] waveSeries, float[] waveDelay, float[] waveMinPercentage)
	{
		if (waveSeries.Length != waveDelay.Length)
			yield break;
		int i;
		for (i=0;i < waveSeries.Length;i++)
			yield return StartCoroutine(Util.WaitForWave(WaveSpawner.instance.SpawnWarriorWave(waveSeries[i]), waveDelay[i], waveMinPercentage[i]));
	}
	
	/// <summary>
	/// Behaves like the other overload after counting initialDelay down frame by frame. The length
	/// check happens before the wait.
	/// </summary>
	public virtual IEnumerator AutoWarriorWave(float initialDelay,WaveSpawner.WaveData[] waveSeries, float[] waveDelay, float[] waveMinPercentage)
	{
		if (waveSeries.Length != waveDelay.Length)
			yield break;
		while(initialDelay > 0) {
			initialDelay-=Time.deltaTime;
			yield return null;
		}
		int i;
		for (i=0;i < waveSeries.Length;i++)
			yield return StartCoroutine(Util.WaitForWave(WaveSpawner.instance.SpawnWarriorWave(waveSeries[i]), waveDelay[i], waveMinPercentage[i]));
	}

	////////////////////////////////////////
	// Inserts a new present in the path of the running vikings and runners
	public virtual Box SpawnPresent(Box.Reward[] reward){
		return SpawnPresent(reward,8);
	} 
	
	/// <summary>
	/// Places the box toFortressLength left of the fortress but not left of GetMinRunnerX, on the
	/// floor. The reward array is copied entry by entry, so replacing entries in the caller's array
	/// later does not affect the box. It returns null when the box manager yields no Box.
	/// </summary>
	public virtual Box SpawnPresent(Box.Reward[] reward, float toFortressLength){
		// Compute the pos where the gift will be spawned
		float posX=Fortress.instance.GetPos().x - toFortressLength;

		posX=Mathf.Max (posX, GetMinRunnerX());
		Box retVal = (instance.GetMgr((int)MgrType.BOX_MGR).ActivateItem(0)) as Box;
		if (retVal) {
			retVal.reward=new Box.Reward[reward.Length];
			for (int i=0;i<retVal.reward.Length;i++) retVal.reward[i]=reward[i];
			retVal.transform.position=new Vector3(posX,GetFloorHeight(posX),retVal.transform.position.z);
		}
		return retVal;
	}
	
	/// <summary>
	/// Replaces the wind list and mode. For the sequence modes it sets the timer to 0 and the index
	/// to -1, so the next UpdateWind moves to entry 0 at once. Other modes keep their current timer
	/// and index.
	/// </summary>
	public virtual void SetWindDataList(WindData[] windDataSetup, ListChangeMode listModeSetup) {
		windData=new WindData[windDataSetup.Length];
		for (int i=0;i<windData.Length;i++)
			windData[i]=windDataSetup[i];
		windMode=listModeSetup;
		switch (windMode) {
		case ListChangeMode.SEQUENCE:
		case ListChangeMode.SEQUENCE_LOOP:{
			nextWindChangeTime=0;
			currentWindData=-1;
		}break;
		}
	}
	
	/// <summary>
	/// Takes the weights as given, without running InitializeRockData, so they must already be
	/// descending thresholds for RANDOM_FROM_LIST.
	/// </summary>
	public virtual void SetRockDataList(RockData[] rockDataSetup, ListChangeMode listModeSetup) {
		rockData=new RockData[rockDataSetup.Length];
		for (int i=0;i<rockData.Length;i++)
			rockData[i]=rockDataSetup[i];
		rockMode=listModeSetup;
	}
	
	public virtual void ReplaceRockData(Rock.RockType find, Rock.RockType replaceTo) {
		for (int i=0;i<rockData.Length;i++)
			if (rockData[i].rockType == find)
				rockData[i].rockType=replaceTo;
	}
	
	/// <summary>
	/// Yields every frame until threat is at or below targetThreat and no characters remain in the
	/// spawn pool.
	/// </summary>
	public virtual IEnumerator WaitForCharSpawnEndAndThreatLEqual(float targetThreat) {
		while(threatLevel > targetThreat ||
		      VikingSpawnPoint.instance.GetPooledCharsLeft()>=1
		)
			yield return null;
	}

	/// <summary>
	/// Adds the same wait for the vehicle pool to the character check.
	/// </summary>
	public virtual IEnumerator WaitForSpawnEndAndThreatLEqual(float targetThreat) {
		while(threatLevel > targetThreat ||
			  VikingSpawnPoint.instance.GetPooledCharsLeft()>=1 ||
		      VikingSpawnPoint.instance.GetPooledVehiclesLeft()>=1
		      )
			yield return null;
	}

	public virtual IEnumerator WaitForThreatLEqual(float delay, float targetThreat) {
		// Put a threatlevel limit higher than the one you want to query
		// If you are on the limit between 0.1 and 0, you may not know if you are below or above 0
		while (delay > 0) {
			delay-=Time.deltaTime;
			yield return null;
		}
		while(threatLevel > targetThreat)
			yield return null;
	}	
	
	public virtual IEnumerator WaitForThreatLEqual(float targetThreat) {
		// Put a threatlevel limit higher than the one you want to query
		// If you are on the limit between 0.1 and 0, you may not know if you are below or above 0
		while(threatLevel > targetThreat)
			yield return null;
	}	

	/// <summary>
	/// Waits minDelay unconditionally, then up to delay more seconds, ending early once threat is
	/// at or below the target. Unlike WaitForThreatLEqual, it gives up when delay runs out.
	/// </summary>
	public virtual IEnumerator WaitForThreatLEqualEx(float minDelay, float delay, float targetThreat) {
		// Put a threatlevel limit higher than the one you want to query
		// If you are on the limit between 0.1 and 0, you may not know if you are below or above 0
		while (minDelay > 0) {
			minDelay-=Time.deltaTime;
			yield return null;
		}

		while (delay > 0) {
			delay-=Time.deltaTime;
			if (threatLevel <= targetThreat)
				break;
			yield return null;
		}
	}	
	
	/// <summary>
	/// Ends at whichever comes first: maxTime seconds, or threat at or below targetThreat.
	/// </summary>
	public virtual IEnumerator WaitForSecondsOrThreatLEqual(float maxTime, float targetThreat) {
		// Put a threatlevel limit higher than the one you want to query
		// If you are on the limit between 0.1 and 0, you may not know if you are below or above 0
		while(maxTime > 0) {
			if (threatLevel <= targetThreat)
				break;
			maxTime-=Time.deltaTime;
			yield return null;
		}
	}	
	
	public virtual void SpawnArchers(){
		if (!archersSpawned) {
			Fortress.instance.SpawnArchers();
			archersSpawned=true;
		}
	}

	/// <summary>
	/// Sets the fortress archer count to 0 and clears the guard, so SpawnArchers works again.
	/// </summary>
	public virtual void HideArchers(){
		if (archersSpawned) {
			Fortress.instance.SetArcherCount(0);
			archersSpawned=false;
		}
	}

	public virtual void SpawnGunners(){
		SpawnGunners (false);
	}

	public virtual void SpawnGunners(bool spawnInRock){
		if (!gunnersSpawned) {
			Fortress.instance.SpawnGunners(spawnInRock);
			gunnersSpawned=true;
		}
	}
	
	public virtual void SpawnRunners(){
		if(!runnersSpawned) {
			Fortress.instance.SpawnRunners();
			runnersSpawned=true;
		}
	}
	
	public virtual void SpawnSoldiers() {
		SpawnSoldiers(false);
	}

	public virtual void SpawnSoldiers(bool b){
		SpawnArchers();
		SpawnGunners(b);
		SpawnRunners();
	}
	
	public virtual void AddSpawnedPoints(int points){
		spawnedPoints+=points;
	}
	
	/// <summary>
	/// Every areaData entry bound to this CheckArea counts the visit, so one area can feed several
	/// stars.
	/// </summary>
	public virtual void OnCheckArea(CheckArea checkArea) {
		for (int i=0;i<areaData.Length;i++)
			if (areaData[i].checkArea == checkArea)
				areaData[i].reachCount++;
	}
	
	/// <summary>
	/// Returns the visit count of the first entry for this star, or 0 when no entry has that star
	/// index.
	/// </summary>
	public virtual int CheckAreaAccessGoal(int starIndex) {
		for (int i=0;i<areaData.Length;i++)
			if (areaData[i].starIndex == starIndex) {
				return areaData[i].reachCount;
			}
		return 0;
	}

	public virtual float GetMinRunnerX() {
		return Mathf.Max(minRunnerX,vMinScene.x - 0.5f);
	}
	
	/// <summary>
	/// Appends the main camera's current pose as a new camera entry named Camera_N, where N is the
	/// old list length. The list is rebuilt one entry larger on each call.
	/// </summary>
	public virtual void AddCurrentCam() {
		Camera cam=GameObject.Find ("Main Camera").camera;
		
		if (cam) {
			CustomCamData[] newCamData=new CustomCamData[camData.Length+1];
			int i;
			for (i=0;i<camData.Length;i++) newCamData[i]=camData[i];
			newCamData[camData.Length]=new CustomCamData();
			newCamData[camData.Length].name="Camera_"+camData.Length;
			newCamData[camData.Length].camPos=cam.transform.position;
			newCamData[camData.Length].camRot=cam.transform.eulerAngles;
			newCamData[camData.Length].freeCam=false;
			camData=newCamData;
		}
	}
	
	public virtual void SetCurrentCam(string camName) {
		SetCurrentCam (camName, InputMgr.setCamTime);
	}

	public virtual void SetCurrentCam(string camName, float time) {
		if (InputMgr.instance == null)
			return;
		int camIndex=FindCam(camName);
		if (camIndex >= 0)
			InputMgr.instance.SetCurrentCam(camData[camIndex], time);
	}
	
	/**
	This function is used to find a cam by its name (camName)
	*/
	
	public virtual int FindCam(string camName) {
		for (int i=0;i<camData.Length;i++)
			if (camData[i].name == camName)
				return i;
		return -1;
	}

	public virtual VikingSpawnPoint.SpawnPosData	GetSpawnPos(int i) {return spawnPos[i];}
	public virtual int	GetSpawnPosCount() {return spawnPos.Length;}

	/// <summary>
	/// Level index 0 gives 0.33, 15 gives 0.665, and 30 or above gives 1.
	/// </summary>
	public virtual float ComputeBoxCarrierSpeedMult() {
		float f=Mathf.InverseLerp(0,30,GlobalObj.instance.currentLevelIndex);
		return Mathf.Clamp01(Mathf.Lerp(0.33f,1,f));
		
	}
	
	public virtual float ComputeRangedAttackDelay() {
		return ConstData.instance.GetRangeAttackDelay(stageIndex,assaultIndex);
	}
	
	public virtual bool VikingRequestEnabled() {
		return true;
	}
	
	public virtual void NewVikingRequested () {
	}
	
	public virtual float GetSceneTime() {
		return sceneTime;
	}
	
	/// <summary>
	/// Uses star i's callback when the index is inside the array and a callback is set. Otherwise
	/// it returns Goal followed by the index, for example Goal2.
	/// </summary>
	public virtual string GetGoalString(int i) {
		if (starManagementData != null && i < starManagementData.Length
		    && starManagementData [i].getGoalStringCB != null)
			return starManagementData [i].getGoalStringCB (starManagementData [i].getGoalStringData);
		else
			return "Goal" + i; // Give no match, but avoid exceptions
	}
	/// <summary>
	/// A star whose index is outside the array, or that has no check callback, reports true.
	/// </summary>
	public virtual bool CheckStarGoal(int i, ConstData.StarData starData) {
		if (starManagementData != null && i < starManagementData.Length
		    && starManagementData[i].checkStarGoalCB != null)
			return starManagementData [i].checkStarGoalCB (starManagementData [i].checkStarGoalObject, starData);
		else
			return true; // Give a match, but avoid exceptions
	}
	
	protected virtual string CatapultTimeGoalString(object @object) {
		return "#SCENE_CUSTOM_TIMED_CATAPULT_KILL";
	}
	
	/// <summary>
	/// A negative destructionTime fails the goal. Otherwise the time is truncated to whole seconds,
	/// so 12.9 becomes 12, before GlobalObj.StarCompare checks it against the star's equation and
	/// count.
	/// </summary>
	protected virtual bool CheckCatapultTime(object @object, ConstData.StarData starData) 
	{
		CatapultObstacle catapult=@object as CatapultObstacle;
		return (catapult != null && 
			catapult.destructionTime >= 0 && 
			GlobalObj.StarCompare(((int)catapult.destructionTime), starData.equation, starData.count));
	}
	
	/// <summary>
	/// A missing object or component leaves target null, and the check then fails.
	/// </summary>
	protected virtual void SetupCatapultObstacleTimedDestructionStar (string name, int targetStar) {
		GameObject go=GameObject.Find(name);
		CatapultObstacle target=null;
		if (go!=null) target=go.GetComponent(typeof(CatapultObstacle)) as CatapultObstacle;
		
		starManagementData[targetStar]=new StartManagementData(CatapultTimeGoalString,target,CheckCatapultTime,target);
	}
	
	/*
	 * Vehicle Destructions
	 */
	
	protected virtual string VehicleDestroyGoalString(object @object) {
		return "#VEHICLE_DESTROY_FEAT";
	}
	
	/// <summary>
	/// A missing vehicle counts as met, just like a destroyed one.
	/// </summary>
	protected virtual bool CheckVehicleDestroyGoal(object @object, ConstData.StarData starData) 
	{
		Vehicle vd=@object as Vehicle;
		
		return (vd == null || vd.IsDestroyed());
	}
	
	protected virtual void SetupVehicleDestroyStar (string name, int targetStar) {
		GameObject go=GameObject.Find(name);
		Vehicle target=null;
		if (go!=null) target=go.GetComponent(typeof(Vehicle)) as Vehicle;
		
		starManagementData[targetStar]=new StartManagementData(VehicleDestroyGoalString,null,CheckVehicleDestroyGoal,target);
	}

	protected virtual string BarricadeDestroyGoalString(object @object) {
		return "#BARRICADE_DESTROY_FEAT";
	}

	protected virtual void SetupBarricadeDestroyStar (string name, int targetStar) {
		GameObject go=GameObject.Find(name);
		Vehicle target=null;
		if (go!=null) target=go.GetComponent(typeof(Vehicle)) as Vehicle;
		
		starManagementData[targetStar]=new StartManagementData(BarricadeDestroyGoalString,null,CheckVehicleDestroyGoal,target);
	}
	protected virtual Wave SpawnNextWave() {
		return SpawnNextWave (VikingSpawnPoint.VikingType.VIKING_COUNT, Vector3.zero);
	}
	
	/// <summary>
	/// Instantiates the next wave prefab and resets its state to NO_STATE before
	/// WaveSpawner.InitializeWave sets it up. It returns null past the end of waveList or when the
	/// prefab lacks a Wave.
	/// </summary>
	protected virtual Wave SpawnNextWave(VikingSpawnPoint.VikingType forceVikingType, Vector3 offset) {
		if(currentWaveIndex < waveList.Length){
			waveData desc=waveList[currentWaveIndex];
			GameObject go=(GameObject)GameObject.Instantiate(desc.wave);
			currentWaveIndex++;
			if (go) {
				Wave wave=null;
				wave=go.GetComponent(typeof(Wave)) as Wave;
				if (wave) {
					wave.State=SwarmItem.STATE.NO_STATE;
					return WaveSpawner.InitializeWave(wave,desc.pickObj,forceVikingType, offset);
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Waits until maxTime has elapsed or the threat drops to minThreat, then spawns the next wave of the wave list
	/// </summary>
	/// <param name="maxTime">Max wait before spawning the next wave</param>
	/// <param name="minThreat">Spawn the next wave early if threat is &lt;= minThreat (ignored if negative)</param>
	protected virtual void WaitSpawnNextWave(float maxTime, float minThreat = -1f) {
		StartCoroutine(WaitSpawnNextWave(maxTime, minThreat, VikingSpawnPoint.VikingType.VIKING_COUNT, Vector3.zero));
	}
	/// <summary>
	/// The wave is spawned when the wait ends, whether by timeout or by threat.
	/// </summary>
	protected virtual IEnumerator WaitSpawnNextWave(float maxTime, float minThreat, VikingSpawnPoint.VikingType forceVikingType, Vector3 offset) {
		while(maxTime > 0) {
			if (minThreat >= 0 && threatLevel <= minThreat) {
				break;
			}
			maxTime-=Time.deltaTime;
			yield return null;
		}
		
		SpawnNextWave(forceVikingType, offset);
	}
	
	/// <summary>
	/// Spawns waves one at a time, waiting on each through Util.WaitForWave with 20 and 0. A spawn
	/// that returns null moves straight on to the next wave.
	/// </summary>
	public virtual IEnumerator DefSpawnAllWaves() {
		for (int i=0;i<waveList.Length;i++) {
			Wave wave=SpawnNextWave();
			if (wave)
				yield return StartCoroutine(Util.WaitForWave(wave,20,0));
		}
	}
	//////////////////////////////////////////////////////////
	// Rock setup
	//////////////////////////////////////////////////////////
	static public Rock.RockType NewRockOnAsasult(int assaultIndex) {
		// Relies on assault2Rock being in ascending assault order and stops at the first entry
		// past assaultIndex. Assault 19 returns CRUSHER_ROCK, while assault 20 meets 23 first and
		// returns COUNT.
		for (int i = 0; i < assault2Rock.Length; i++) {
			int assault=assault2Rock[i].assault;
			if (assault == assaultIndex)
				return assault2Rock[i].rock;
			else if (assault > assaultIndex)
				return Rock.RockType.COUNT;
		}
		return Rock.RockType.COUNT;
	}
	
	/// <summary>
	/// Returns -1 for a rock with no entry, such as STANDARD_ROCK.
	/// </summary>
	static public int ComputeRockAssaultIndex(Rock.RockType rockType) {
		for (int i = 0; i < assault2Rock.Length; i++) {
			if (assault2Rock[i].rock == rockType)
				return assault2Rock[i].assault ;
		}
		return -1;
	}

	/// <summary>
	/// For example, PIG_ROCK, listed at assault 13, becomes available once the profile's last won
	/// assault index is 13 or more. No won assault, or no table entry, means unavailable.
	/// </summary>
	static public bool IsRockAvailable(Rock.RockType rockType) {
		int existAssaultIndex=ComputeRockAssaultIndex(rockType);
		if (existAssaultIndex < 0)
			return false;
		Profile profile=SaveData.instance.CurrentProfile();
		int lastWonAssaultIndex=profile.GetLastWonAssaultIndex();
		if (lastWonAssaultIndex < 0)
			return false;
		return lastWonAssaultIndex >= existAssaultIndex;
	}

	/// <summary>
	/// DefRockSetup indexes this array by Profile.Projectile value, so its order has to follow that
	/// enum.
	/// </summary>
	[NonSerialized]
	static public Rock.RockType[] projectile2Rock=new Rock.RockType[]{
		Rock.RockType.EXPLOSIVE_ROCK,Rock.RockType.PIG_ROCK,Rock.RockType.CRUSHER_ROCK,
		Rock.RockType.CACTUS,Rock.RockType.STATUE,Rock.RockType.ROLLING_ROCK,
		Rock.RockType.RUBBLE_ROCK,
		Rock.RockType.BELL,Rock.RockType.BURNING_ROCK,Rock.RockType.HIVE_ROCK,
		Rock.RockType.ANVIL
	};
	//This should correspond to the enum order
	[NonSerialized]
	static public Assault2Rock[] assault2Rock=new Assault2Rock[]{
		new Assault2Rock(7	,Rock.RockType.EXPLOSIVE_ROCK	,0.05f),
		new Assault2Rock(13	,Rock.RockType.PIG_ROCK		,1/15.0f),
		new Assault2Rock(19	,Rock.RockType.CRUSHER_ROCK	,1/15.0f),
		new Assault2Rock(23	,Rock.RockType.CACTUS		,1/15.0f),
		new Assault2Rock(26	,Rock.RockType.STATUE		,1/15.0f),
		new Assault2Rock(28	,Rock.RockType.ROLLING_ROCK	,1/15.0f),
		new Assault2Rock(39	,Rock.RockType.RUBBLE_ROCK	,1/10.0f),
		new Assault2Rock(45	,Rock.RockType.BELL		,1/15.0f),
		new Assault2Rock(54	,Rock.RockType.BURNING_ROCK	,1/15.0f),
		new Assault2Rock(59	,Rock.RockType.HIVE_ROCK	,1/15.0f),
		new Assault2Rock(68	,Rock.RockType.ANVIL		,1/15.0f)
	};
	
	public virtual void DefRockSetup() {
		DefRockSetup(true);
	}

	public virtual void DefRockSetup(bool pigsEnabled) {
		int assaultIndex=0;
		// ConstData converts the stage and assault pair into an absolute assault index.
		int currentAssaultIndex=ConstData.instance.StageAssault2AbsoluteIndex(stageIndex,this.assaultIndex);
		DefRockSetup(currentAssaultIndex, pigsEnabled);
	}

	/// <summary>
	/// Builds a RANDOM_FROM_LIST rock table from the profile. Each owned projectile, leaving out
	/// the pig rock when pigsEnabled is false, gets chance delta × its level power ×
	/// bestCaseCorrector. delta spreads 1 - stdRockDefChance over all Profile.Projectile values,
	/// and the corrector moves from projectileChanceCorrector.x toward .y as the player's total
	/// projectile levels approach the maximum.
	/// </summary>
	public virtual void DefRockSetup(int currentAssaultIndex, bool pigsEnabled) {
		int i;
		////////////////////////////////
		//Get info about the player
		Profile			profile=SaveData.instance.CurrentProfile();
		//////////////////////////
		//Compute total projectiles bought by the user
		int	projectileCount=profile.GetProjectileCount();
		
		// Remove 1 if we do not have access to the pig rock
		if (profile.HasProjectile ((int)Profile.Projectile.PIG_ROCK) && !pigsEnabled)
			projectileCount--;

		float totalLevelCount = ((float)profile.ProjectileTotalLevelCount());
		float mergedLevels = ((float)ConstData.instance.ProjectileTotalLevelCount());
		// Compute the rate between the number of levels the user has and the number of levels of all the available projectiles
		float normalizedIndex = totalLevelCount / mergedLevels;
		float bestCaseCorrector = Mathf.Lerp(ConstData.instance.projectileChanceCorrector.x, ConstData.instance.projectileChanceCorrector.y, normalizedIndex);

		// ArcheryRate is the chance that the shot is not a standard rock
		float archeryRate		=1- ConstData.instance.stdRockDefChance;
		// Base chance of each projectile
		float delta				= archeryRate*(1f/(int)Profile.Projectile.COUNT);

		Profile.Projectile[] availableProj=new Profile.Projectile[projectileCount];
		int projInc=0;
		for (i=0;i<(int)Profile.Projectile.COUNT;i++)
			if (profile.HasProjectile(i) && !(i == (int)Profile.Projectile.PIG_ROCK && !pigsEnabled))
				availableProj[projInc++]=(Profile.Projectile)i;

		// Compute the cumulative probabilities, proportional to the projectile levels
		RockData[] setup=new RockData[projectileCount+1];
		float	   chance=0.0f;
		// Iterate through the list of the projectiles
		if (setup.Length > 1) {
			int j=0;
			// Entries are filled from the end backwards, each taking the running sum as its
			// threshold, capped at 1. For example, chances 0.1 for A and 0.2 for B give (A, 0),
			// (B, 0.1) and (STANDARD, 0.3), which GetRockType turns into 10, 20 and 70 percent.
			for (i=setup.Length-1;i>0;i--) {
				int 	roofData=(int)availableProj[j++];
				Rock.RockType rock=projectile2Rock[roofData];
				Profile.ImprovementData	roofImpData=ConstData.instance.projectile[roofData];
				int roofLevel=profile.GetProjectileLevel(roofData);
				float	 roofPower=roofImpData.data[roofLevel].value;
				
				float    roofChance=delta*roofPower*bestCaseCorrector;
				
				setup[i]=new RockData(rock,
				                  chance);
				chance+=roofChance;
				
				if (chance > 1.0) chance=1.0f;
			}
		}
		setup[0]=new RockData(Rock.RockType.STANDARD_ROCK,
							  chance);
		SetRockDataList(setup, ListChangeMode.RANDOM_FROM_LIST);
	}

	public virtual void EaRockSetup() {
		return;
	}
	
	/// <summary>
	/// Counts delay down frame by frame, then starts VehicleSpawner with spawn times of 3.5 to 4.5
	/// s.
	/// </summary>
	public virtual IEnumerator WaitVehicleSpawner(float delay, VikingSpawnPoint.VehicleType[] vehicleList, float vehicleSpawnDelay) {
		while (delay > 0) {
			delay-=Time.deltaTime;
			yield return null;
		}
		StartCoroutine(VehicleSpawner(vehicleList,vehicleSpawnDelay,3.5f,4.5f));
	}

	public virtual void VehicleSpawner(VikingSpawnPoint.VehicleType[] vehicleList, float vehicleSpawnDelay) {
		StartCoroutine(VehicleSpawner(vehicleList,vehicleSpawnDelay,3.5f,4.5f));
	}

	/// <summary>
	/// Holds the progress cap at 0.99 while it runs and opens prefab slot 6 with an unlimited count
	/// and the given spawn time range. It spawns the listed vehicles one at a time, moving on when
	/// the current one is destroyed, failed to spawn, or vehicleSpawnDelay has passed. Afterwards
	/// slot 6 gets a count of 0 and the cap returns to 1.0.
	/// </summary>
	protected virtual IEnumerator VehicleSpawner(VikingSpawnPoint.VehicleType[] vehicleList, float vehicleSpawnDelay, float fMinSpawnTime, float fMaxSpawnTime) {
		SetMaxProgressBar (0.99f);
		VikingSpawnPoint.instance.prefabData[6].maxSpawnCount = -1;
		VikingSpawnPoint.instance.prefabData[6].fSpawnMinTime = fMinSpawnTime;
		VikingSpawnPoint.instance.prefabData[6].fSpawnMaxTime = fMaxSpawnTime;
		VikingSpawnPoint.instance.prefabData[6].spawnDisabled = false;

		for (int i = 0; i < vehicleList.Length; i++) {
			float timeDelta = vehicleSpawnDelay;
			Vehicle vehicle=VikingSpawnPoint.instance.SpawnVehicle ((int)vehicleList [i]);

			while ((vehicle != null && !vehicle.IsDestroyed())) {
				timeDelta-=Time.deltaTime;
				if (timeDelta <= 0) // If the wait time has finished, just break in order to spawn the next one
					break;
				yield return null;
			}
		}

		VikingSpawnPoint.instance.prefabData[6].maxSpawnCount = 0;
		SetMaxProgressBar (1.0f);


	}

	/// <summary>
	/// Spawns the vehicle, then lines the listed vikings up behind it with camouflage switched off.
	/// The first stands 7 units left of the vehicle root and each next one 0.75 further (7, 7.75,
	/// 8.5), snapped to the floor and set running, and the previous camouflage setting is restored.
	/// Nothing else spawns if the vehicle fails.
	/// </summary>
	public virtual void ShieldSpawn(VikingSpawnPoint.VehicleType shieldType, VikingSpawnPoint.VikingType[] list) {
		Vehicle v=VikingSpawnPoint.instance.SpawnVehicle((int)shieldType);
		if (v != null) {
			int oldCamouflageEnabled = VikingSpawnPoint.instance.camouflageEnabled;
			VikingSpawnPoint.instance.camouflageEnabled=0;
			float delta=7.0f;
			for (int i=0;i<list.Length;i++){
				Viking viking=VikingSpawnPoint.instance.SpawnPrefab((int)list[i]) as Viking;
				if (viking != null) {
					viking.trans.position=
						new Vector3(v.GetRootTrans().position.x-delta,viking.trans.position.y,viking.trans.position.z);
					float ntval=GetFloorHeight(viking.trans.position.x);
					viking.trans.position=
						new Vector3(viking.trans.position.x,
						            ntval,
						            viking.trans.position.z);
					viking.StartRunning();
					delta+=0.75f;
				}
			}
			VikingSpawnPoint.instance.camouflageEnabled=oldCamouflageEnabled;
		}
	}

	public virtual bool GetTransientStatEnabled() {
		return (transientStat != null) && (transientStat.Length > 0);
	}
	public virtual int GetTransientStat(Profile.TransientStat stat) {
		return transientStat [(int)stat];
	}

	/// <summary>
	/// Zeroes one counter per TransientStat value and asks GlobalObj to back them up.
	/// </summary>
	public virtual void InitTransientStats() {
		transientStat = new int[(int)Profile.TransientStat.COUNT];
		for (int i = 0; i < (int)Profile.TransientStat.COUNT; i++)
			transientStat [i] = 0;
		if (GlobalObj.instance != null)
			GlobalObj.instance.BackupTransientStats();
	}

	public virtual void AddTransientStat(Profile.TransientStat stat, int count) {
		if (transientStat != null)
			transientStat[(int)stat] += count;
	}

	/// <summary>
	/// Sets the glow y offset of the first source texture named Arrow to 0.015.
	/// </summary>
	[ContextMenu("AdjustArrowTint")]
	public virtual void AdjustArrowTint() {

		for (int i=0;i<srcTextures.Length;i++)
			if (srcTextures[i].texName=="Arrow"){
				srcTextures[i].glowOffset.y=0.015f;
				break;
			}
	}

	public virtual bool HasCategory(SceneCategory category){
		for (int i=0;i<sceneCategory.Length;i++){
			if (sceneCategory[i] == category)
				return true;
		}
		return false;
	}

	/// <summary>
	/// BRIGHT_BG wins, then DARK_BG, then day scenes, so a scene tagged both BRIGHT_BG and DARK_BG
	/// returns true.
	/// </summary>
	public virtual bool IsDarkAngryFx(){
		return
			HasCategory(SceneCategory.BRIGHT_BG)?
				true:
				(
				HasCategory(SceneCategory.DARK_BG)?
					false:
					HasCategory(SceneCategory.DAY)
				);
	}

	public virtual bool IsDayLevel(){
		return HasCategory(SceneCategory.DAY);
	}

	public virtual bool IsFoggy(){
		return HasCategory(SceneCategory.FOG);
	}

	public virtual bool IsDark(){
		return HasCategory(SceneCategory.DARK);
	}

	public virtual bool IsDawn(){
		return HasCategory(SceneCategory.DAWN);
	}

	/// <summary>
	/// Copies the profile's selected boosters into sceneBooster, in order and without NO_BOOSTER
	/// slots, after a counting pass sizes the array. With none selected, sceneBooster keeps its
	/// previous value.
	/// </summary>
	public virtual void InitBoosters(){
		int i;
		Profile profile = null;
		profile = SaveData.instance.CurrentProfile();
		int actualBoosters=0;
		for (i = 0; i < profile.selectedBooster.Length; i++)
			if (profile.selectedBooster[i] != Profile.Booster.NO_BOOSTER)
				actualBoosters++;
		
		if (actualBoosters > 0) {
			sceneBooster=new Profile.Booster[actualBoosters];
			actualBoosters=0;
			for (i=0;i<profile.selectedBooster.Length;i++)
				if (profile.selectedBooster[i] != Profile.Booster.NO_BOOSTER)
					sceneBooster[actualBoosters++]=profile.selectedBooster[i];
			GlobalObj.instance.InitializeBooster();
		}
		
	}
	
	/// <summary>
	/// Consumes the booster in the profile, saving at once when ConstData asks for it. It shrinks
	/// sceneBooster by one and hides the booster manager when it empties, then logs an OnBooster
	/// event with the type name and counts the use. It does nothing when no scene boosters are
	/// left.
	/// </summary>
	public virtual void UseBooster(int booster) {
		if (sceneBooster == null || sceneBooster.Length <= 0)
			return;
		
		int i;
		Profile profile = SaveData.instance.CurrentProfile();

		if (profile.UseBooster((int)booster) && ConstData.instance.saveBoosterUsageImmediatelly) {
			SaveData.instance.Save();
		}
		////////////////////////////////
		//Update the booster allow array
		int newCount=sceneBooster.Length-1;
		if (newCount > 0) {
			Profile.Booster[] newBooster=new Profile.Booster[newCount];
			
			newCount=0;
			for (i=0;i<profile.selectedBooster.Length;i++)
				if ((int)sceneBooster[i] != booster) {
					newBooster[newCount++]=sceneBooster[i];
					if (newCount >= newBooster.Length)
						break;
				}
			
			sceneBooster=newBooster;
		}
		else{
			sceneBooster=null;
			GlobalObj.instance.ShowBoosterMgr(false);
		}

		Dictionary<string, string> bg = new Dictionary<string, string>();
		Profile.Booster type = (Profile.Booster)booster;
		bg.Add("Type", type.ToString());
		GenericEvent.LogEvent("OnBooster", bg);
		usedBoosterCount++;
	}
	
	///////////////////////////////////////
	//Ambient sound control

	public virtual void PlayAmbient() {
		if (!SaveData.instance.CurrentProfile().AudioEnabled())
			return;
		
		if(this.audio)
			this.audio.Play();			
	}
	
	/// <summary>
	/// Crossfades between the ambient clip on this object's AudioSource and the wind loop. Requests
	/// that match windPlaying are ignored, and a fade runs only when the wind source is a separate
	/// component, after the running fade is stopped. Without an AudioSource on this object it does
	/// nothing.
	/// </summary>
	public virtual void PlayWind(bool b) {
		if (this.gameObject.audio!= null)
		{
			if (b && !windPlaying) {
				windPlaying=true;
				CreateWindAudioSource();
				if (windAudioSource && windAudioSource != this.gameObject.audio) {
					StopWindAudioCoroutines();
					StartCoroutine("FadeInWind");
				}
			}
			else if (!b && windPlaying) {
				windPlaying=false;
				if (windAudioSource && windAudioSource != this.gameObject.audio) {
					StopWindAudioCoroutines();
					StartCoroutine("FadeOutWind");
				}
				
			}	
		}
	}
	
	/// <summary>
	/// Raises wind volume by 2 per second, so 0 to 1 takes 0.5 s, while setting the ambient source
	/// to 1 minus the wind volume. At full volume the ambient source is stopped. The fade quits
	/// early when windPlaying turns false.
	/// </summary>
	public virtual IEnumerator FadeInWind() {
		if (!windAudioSource.isPlaying)
			windAudioSource.Play();
		while (true) {
			windAudioSource.volume+=Time.deltaTime*2.0f;
			if (windAudioSource.volume >= 1.0f) {
				windAudioSource.volume=1.0f;
				if (this.gameObject.audio && this.gameObject.audio != windAudioSource) {
					this.gameObject.audio.volume=0.0f;
					this.gameObject.audio.Stop();
				}
				
				yield break;
			}
			if (this.gameObject.audio && this.gameObject.audio != windAudioSource)
				this.gameObject.audio.volume=1.0f-windAudioSource.volume;
			
			yield return null;
			
			if (!windPlaying)
				yield break;
		}
	}
	
	/// <summary>
	/// Mirrors FadeInWind: it restarts the ambient source if it is silent, lowers wind volume by 2
	/// per second and stops the wind at 0. It quits early when windPlaying turns true.
	/// </summary>
	public virtual IEnumerator FadeOutWind() {
		if (this.gameObject.audio != windAudioSource &&  this.gameObject.audio && !this.gameObject.audio.isPlaying)
			this.gameObject.audio.Play();
		while (true) {
			windAudioSource.volume-=Time.deltaTime*2.0f;
			if (windAudioSource.volume <= 0.0f) {
				windAudioSource.volume=0.0f;
				windAudioSource.Stop();
				if (this.gameObject.audio && this.gameObject.audio != windAudioSource)
					this.gameObject.audio.volume=1.0f;
				
				yield break;
			}
			if (this.gameObject.audio && this.gameObject.audio != windAudioSource)
				this.gameObject.audio.volume=1.0f-windAudioSource.volume;
			
			yield return null;
			
			if (windPlaying)
				yield break;
		}
	}
	
	public virtual void StopWindAudioCoroutines(){
		StopCoroutine("FadeInWind");
		StopCoroutine("FadeOutWind");
	}
	
	/// <summary>
	/// Reuses this object's AudioSource when its clip name contains WindLoop. Otherwise it adds a
	/// looping source for AudioMgr.windClip that starts at volume 0, so FadeInWind can ramp it up.
	/// </summary>
	public virtual void CreateWindAudioSource(){
		if (!windAudioSource) {
			if (this.audio && this.audio.clip && this.gameObject.audio.clip.name.Contains("WindLoop")) {
				windAudioSource=this.gameObject.audio as AudioSource;
			}
			else if (AudioMgr.instance.windClip) {
				windAudioSource=this.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
				if (windAudioSource != null) {
					windAudioSource.clip=AudioMgr.instance.windClip;
					windAudioSource.mute=false;
					windAudioSource.bypassEffects=false;
					windAudioSource.playOnAwake=false;
					windAudioSource.loop=true;
					windAudioSource.priority=128;
					windAudioSource.volume=0.0f;
					windAudioSource.pitch=1.0f;
				}
			}
		}
	}

	/// Stops the speech
	public virtual void StopSpeech()
	{
		// A speechHandle of -1 means no speech loop is running.
		if ((speechHandle >= 0) && (AudioMgr.instance))
		{
			AudioMgr.instance.StopLoop(speechHandle);
			speechHandle=-1;
		}
	}
	
	/// Starts the speech
	public virtual void StartSpeech(SoundType type)
	{
		StopSpeech();
		if(AudioMgr.instance)
			speechHandle=AudioMgr.instance.PlayHandle(type);
	}
	
	public virtual void SetInGameTheme() {
		// Theme index 0 selects the track Vikings_loop_music_1, because one is added to the
		// converted index.
		int audio_track = Convert.ToInt32(GlobalObj.instance.GetCurrentInGameTheme()) + 1;
		GlobalObj.instance.SetMusic("Vikings_loop_music_" + audio_track, true, ConstData.instance.inGameThemeFadeInTime);
	}

	public virtual void OnStopAmbient() {
		if (this.audio)
			this.audio.Stop();
	}
	
	public virtual void OnSave() {
	}

	public virtual void Main() {
	}
}

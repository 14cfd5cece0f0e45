/*
 * Holds serializable data containers for the game scene: tuning for textures, wind, rain, rocks,
 * areas and star goals, plus counters for explosions and bolts. StormData is the class with most
 * behavior. Init binds it to a sky object's Animation and builds bolt materials. UpdateStorm is
 * polled to count down a random timer and fire background lightning, and MultiStrike builds a main
 * bolt plus sub-bolts from the bolt manager's pool. Strike positions come from ComputeFgSkyData,
 * which writes the shared vFg fields that the lightning methods read right after. Init must run
 * first, since IsStormy stays false until it finds an Animation.
 */
using System;
using UnityEngine;

[Serializable]
public class AirborneDataOverride {
  public bool airborneSrcOffsetOverride = false;
  public Vector3 airborneSrcOffsetMinOverride = Vector3.zero;
  public Vector3 airborneSrcOffsetMaxOverride;
}

[Serializable]
public class ProcessTexData {
  public String texName;
  public bool ambientColorFromRender = true;
  public Color ambientColor = Color.white;
  public Color rimColor = Color.yellow;
  public float minRim = 1.0f;
  public float maxRim;
  public float rimFactor = 1.0f;
  public Vector4 glowOffset = new Vector4(0.004f,0.004f,0f,0f);
  public Color colorR = Color.white;
  public Color colorG = Color.white;
  public Color colorB = Color.white;
  public float desaturation = 0f;
  public Color blendColor = new Color(1f,1f,1f,0f);
}

[Serializable]
public class GroundHit {
	public float height;
	public Vector3 normal;
}

[Serializable]
public class ExplosionData {
  public Vector3 pos;
  public float radius;
  /// <summary>
  /// Set independently of radius; nothing in this class derives one from the other, so code that
  /// fills one must fill the other to match.
  /// </summary>
  public float sqrRadius;
  public int killCount;
  public bool burning;
  public virtual void  AddKill (){
		killCount++;
	}
}

[Serializable]
public class BoltData {
  public Vector3 pos;
  public float radius;
  /// <summary>
  /// The array always has six slots; targetCount is a separate field, so the array length is not
  /// the number of targets.
  /// </summary>
  public Vector3[] target = new Vector3 [6];
  public int targetCount;
  public int killCount;
  public virtual void  AddKill (){
		killCount++;
	}
}

[Serializable]
public class WindData {
  public float minWindTime = 3.0f;
  public float maxWindTime = 10.0f;
  public WindType windType = WindType.SOFT_BREEZE;
  public WindData () {}
  public WindData( WindType  _windType, float  _minWindTime, float  _maxWindTime ){
		minWindTime = _minWindTime;
		maxWindTime = _maxWindTime;
		windType = _windType;
	}
}

[Serializable]
public class RainData {
  public float minRainTime = 3.0f;
  public float maxRainTime = 10.0f;
  public RainStrength rainStrength = RainStrength.NO_RAIN;
}

[Serializable]
public class StormData {
  [NonSerialized]
  public static String[] stormAnimName = new String [] {"idle","soft_lightning_01","strong_lightning_01","far_lightning_01","far_lightning_02"}; 
  [NonSerialized]
  public static SoundType[] stormAudio = new SoundType [] {SoundType.SOUND_COUNT,SoundType.LIGHTNING_BG,SoundType.LIGHTNING_FG,SoundType.LIGHTNING_BG,SoundType.LIGHTNING_BG}; 
  Animation stormAnim = null;
  /// <summary>
  /// Stays -1 until ComputeNextLightning runs in Init; UpdateStorm only counts it down while the
  /// storm is active.
  /// </summary>
  public float timeToLightning = -1;
  public bool bgBoltEnabled = true;
  public float minLightningTime = 3.0f;
  public float maxLightningTime = 6.0f;
  /// <summary>
  /// Fractions of the main bolt's segment count between which a sub-bolt branches off; see
  /// MultiStrike for a worked value.
  /// </summary>
  public float minSubBoltStartFactor = 0.33f;
  public float maxSubBoltStartFactor = 0.66f;
  public float boltLoopTime = 0.33f;
  public StormMode[] lightningList;
  public Material BG_BoltMaterial;
  public Material FG_BoltMaterial;
  GameObject sky=null;
  Texture boltTex;
  public float bgBoltWidth = 0.15f;
  public float fgBoltWidth = 0.75f;
  public float bgSubBoltWidth = 0.05f;
  public float fgSubBoltWidth = 0.25f;
  StormMode stormAnimMode;

  [HideInInspector]
  public Vector3 vBgSkyLeftUp = Vector3.zero;
  [HideInInspector]
  public Vector3 vBgSkyRightDown = Vector3.zero;
  [HideInInspector]
  public Vector3 vFgSkyLeftUp = Vector3.zero;
  [HideInInspector]
  public Vector3 vFgSkyRightDown = Vector3.zero;

  public virtual bool IsStormy (){
		return stormAnim != null;
	}

  /// <summary>
  /// Releases the texture loaded by Init; nulling the field keeps a second call from unloading it
  /// again.
  /// </summary>
  public virtual void  OnDestroy (){
  if(boltTex != null){
  		Resources.UnloadAsset(boltTex);
    boltTex = null;
    }
  }
 
  /// <summary>
  /// With no sky or no Animation, nothing else is set and the storm stays idle. Materials are only
  /// built when none were assigned, so assigned ones take priority. ComputeNextLightning here arms
  /// the first strike.
  /// </summary>
  public virtual void  Init ( GameObject _sky  ){
		sky = _sky;
		if(sky != null)
		{
			stormAnim = (sky.animation as Animation);
			if (stormAnim) {
				boltTex = Resources.Load ("EnvTex/Bolt_TGA", typeof(Texture2D)) as Texture2D;
				stormAnim.Stop ();
				
				ComputeNextLightning ();
				
				int id;
				if (BG_BoltMaterial == null) {
				BG_BoltMaterial = new Material (Shader.Find ("viking/fx/bolt"));
				BG_BoltMaterial.SetTexture ("_MainTex", boltTex);
				id = SceneDefs.ComputeLayer (SceneDefs.g_Layer [(int)LayerDef.SKY], 4);
				// Background bolts draw one queue slot after the scene layer.
				BG_BoltMaterial.renderQueue = LayerDefs.g_RenderLayerQueue [(int)LayerDef.SCENE] + 1;
				}
				
				if (FG_BoltMaterial == null) {
				FG_BoltMaterial = new Material (Shader.Find ("viking/fx/bolt"));
				FG_BoltMaterial.SetTexture ("_MainTex", boltTex);
				id = SceneDefs.ComputeLayer (SceneDefs.g_Layer [(int)LayerDef.SCENE], 2);
				// Foreground bolts draw id slots before the HUD queue, so the HUD stays on top.
				FG_BoltMaterial.renderQueue = LayerDefs.g_RenderLayerQueue [(int)LayerDef.HUD] - id;
				}
			}
		}
	}

  public virtual void  UpdateStorm (){
		// Only advances while mgrUpdate is true, so the countdown halts when the managers stop
		// updating.
		if (IsStormy() && GlobalObj.instance.mgrUpdate) {
			timeToLightning -= Time.deltaTime;
			if (timeToLightning <= 0) {
				StormMode strike;
				if (lightningList.Length > 0) strike = lightningList[UnityEngine.Random.Range(0,lightningList.Length)];
				else strike = (StormMode)UnityEngine.Random.Range(1,(int)StormMode.COUNT);
				DoBgLightning(strike);
				ComputeNextLightning();						
				}
			}
		}

  public virtual void  DoBgLightning ( StormMode mode  ){
  	// Modes at or above COUNT are ignored; the animation and sound play even when bgBoltEnabled is
  	// false.
  	if (stormAnim != null && mode < StormMode.COUNT) {
  		int id;
	if (bgBoltEnabled) {

	  ComputeFgSkyData(SceneDefs.BACK_FG_PLAYER_COIN);
	  // Starts on the top edge of the camera rectangle projected at depth BACK_FG_PLAYER_COIN, and
	  // sends one to three targets down to the scene's floor height.
	  Vector3 vStrike = new Vector3(UnityEngine.Random.Range(vFgSkyLeftUp.x,vFgSkyRightDown.x),vFgSkyLeftUp.y,SceneDefs.BACK_FG_PLAYER_COIN);
	  int targetCount = UnityEngine.Random.Range(1,4);
	  var target = new Vector3[targetCount];
	  for(id=0;id<target.Length;id++){
		  target[id]=new Vector3(UnityEngine.Random.Range(vFgSkyLeftUp.x,vFgSkyRightDown.x),SceneDefs.instance.vMinFloor.y,SceneDefs.BACK_FG_PLAYER_COIN);
			}		
	  MultiStrike(vStrike, target, target.Length, true);
	}
		PlayStormAnim(mode);
	}
}

  public virtual void  PlayStormAnim ( StormMode mode  ){
		// No bounds check here, so callers must pass a mode below COUNT.
		stormAnim.Play (stormAnimName[(int)mode]);
	if (stormAudio[(int)mode] != SoundType.SOUND_COUNT) AudioMgr.instance.PlayClip(stormAudio[(int)mode]);
	}

  public virtual void DoDelayedLightning (float delayTime ){
  }

  public virtual void  DoFgLightning (){
		int id;
	
		// Same sampling as the background strike but at depth 0, with targets on the rectangle's
		// bottom edge instead of the floor.
		ComputeFgSkyData(0);
		Vector3 vStrike = new Vector3(UnityEngine.Random.Range(vFgSkyLeftUp.x,vFgSkyRightDown.x),vFgSkyLeftUp.y,0);
		int targetCount = UnityEngine.Random.Range(1,4);
		var target = new Vector3[targetCount];
		for(id=0;id<target.Length;id++){
			target[id]=new Vector3(UnityEngine.Random.Range(vFgSkyLeftUp.x,vFgSkyRightDown.x),vFgSkyRightDown.y,0);
			}
	
		DoFgLightning(vStrike,target,target.Length);
	}

  public virtual void  DoFgLightning ( Vector3 startPos  ,   Vector3[] endPos  ,   int  targetCount  ){
		Bolt bg = MultiStrike(startPos, endPos, targetCount, false);
		// Every foreground strike uses the STRONG_LIGHTNING_01 animation and sound.
		PlayStormAnim(StormMode.STRONG_LIGHTNING_01);

	}

  public virtual void  ComputeNextLightning (){
		// Float Random.Range includes both ends, so the defaults give a gap of 3 to 6 seconds.
		timeToLightning = UnityEngine.Random.Range(minLightningTime,maxLightningTime);
		}

  public virtual Bolt Strike ( Vector3 start  ,   Vector3 target  ,   bool  bg  ){
		Vector3[] targets = new Vector3[1];
		targets[0]= target;
		Bolt bolt = MultiStrike (start, targets, targets.Length, bg);
		return bolt;
		}

	
  /// <summary>
  /// Returns null when targetCount is zero or less, or as soon as the pool has no bolt or sub-bolt
  /// to give. Target 0 gets the main bolt; each further target gets a sub-bolt that starts at
  /// Vector3.zero and is attached to the main bolt at a segment index.
  /// </summary>
  public virtual Bolt MultiStrike ( Vector3 start  ,   Vector3[] target  ,   int  targetCount  ,   bool  bg  ){
		
		if (targetCount > 0) {
		
		int id;
		SwarmItemManager mgr = SceneDefs.instance.GetMgr((int)MgrType.BOLT_MGR);
		
		Bolt bolt = mgr.ActivateItem((int)Bolt.BoltMode.STANDARD_BOLT) as Bolt;
		if (!bolt) {
			Debug.Log("Out of bolts!!!!!!");
			return null;
		}

	
		Bolt mainBolt = bolt;
		
		// One to three branches, since the integer upper bound is exclusive; the main bolt and
		// every sub-bolt share this value.
		int numBranches = UnityEngine.Random.Range(1,4);
		float loopTime = boltLoopTime;
	
    	bolt.InitBolt (bg ? BG_BoltMaterial : FG_BoltMaterial);
    	
		if(bg){
		bolt.lineStartWidth =bgBoltWidth;
		bolt.lineEndWidth = bgBoltWidth;
		}else{
		bolt.lineStartWidth = fgBoltWidth;
		bolt.lineEndWidth = fgBoltWidth;
		}
	
		bolt.SetLoopCount(loopTime,numBranches);
		bolt.Strike(start,target[0]);
	
		for( id=1; id<targetCount; id++ ){
			
		bolt = mgr.ActivateItem((int)Bolt.BoltMode.SUB_BOLT) as Bolt;
		if (!bolt) {
			Debug.Log("Out of Sub-bolts!!!!!!");
			return null;
		}
		// With 30 segments and the default factors, iMin = (int)9.9 = 9 and iMax = (int)19.8 = 19,
		// so the branch segment is 9 to 18.
		int iMin = (int)(((float)mainBolt.currentSegmentCount) * minSubBoltStartFactor);
		int iMax = (int)(((float)mainBolt.currentSegmentCount) * maxSubBoltStartFactor);
		
		int colStrike = UnityEngine.Random.Range(iMin,iMax);
	
    	bolt.InitBolt (bg ? BG_BoltMaterial : FG_BoltMaterial);
	
		if(bg){
		bolt.lineStartWidth =bgSubBoltWidth;
		bolt.lineEndWidth = bgSubBoltWidth;
		}else{
		bolt.lineStartWidth = fgSubBoltWidth;
		bolt.lineEndWidth = fgSubBoltWidth;
		}
    	bolt.SetLoopCount(loopTime,numBranches);
    	bolt.Strike(Vector3.zero,target[id]);
    	mainBolt.AddSubBolt(bolt,colStrike);
		}
		
    	
    	// Only foreground strikes spawn a hit effect, at the first target.
    	if (!bg)  {
			SwarmItem si = (GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR]).ActivateItem((int)FX_Type.BOLT_HIT);
			if (si) si.transform.position = target[0];
			}
    	// Runs after all sub-bolts are attached, so the first update includes them.
    	mainBolt.UpdateBolt();
    	return mainBolt;
    	} else
		  return null;
	
	}

  public virtual float BGBoltDepth(){
		// One unit in front of the sky object's z, or 2000 when there is no sky.
		return ((sky != null) ? sky.transform.position.z-1f : 2000);
		}

  public virtual void  ComputeBgSkyData (){
  	if (sky != null) {
  		Camera currentCam = InputMgr.instance.currentCam;
  		
		float vfov = (currentCam.fieldOfView * Mathf.Deg2Rad);
		// Derives horizontal FOV from vertical FOV and aspect: 60° and 16:9 give tan 30° × 1.778 ≈
		// 1.026, so hfov ≈ 2 × 45.7° ≈ 91.5°.
		float hfov = 2f * Mathf.Atan(Mathf.Tan(vfov * 0.5f) * currentCam.aspect);
		Vector3 vPos = currentCam.transform.position;
		float vDist = currentCam.farClipPlane;
		float vHalfWidth = (vDist * Mathf.Tan(hfov * 0.5f));
		float vHalfHeight = (vDist * Mathf.Tan(vfov * 0.5f));

		// The corners are taken on the far clip plane, then rays from the camera through them are
		// cut by the plane z = BGBoltDepth().
		Vector3 vCenter  = vPos + (currentCam.transform.forward * vDist);
		Vector3 vTop    = vCenter + (currentCam.transform.up * vHalfHeight);
		Vector3 vBottom = vCenter - (currentCam.transform.up * vHalfHeight);
		Vector3 vLeftTop = (vTop - (currentCam.transform.right * vHalfWidth));
		Vector3 vRightBottom = (vBottom + (currentCam.transform.right * vHalfWidth));
		
		float resultT = 10000;
		// Normal (0,0,-1) through a point at that z gives the plane of constant z.
		Plane ourPlane = new Plane(new Vector3(0,0,-1),new Vector3(0,0,BGBoltDepth()));

		Ray myRay = new Ray(vPos,vLeftTop - vPos);

		// A corner is only updated when its ray hits the plane; otherwise the field keeps its
		// previous value.
		if (ourPlane.Raycast(myRay, out resultT)) vBgSkyLeftUp = myRay.GetPoint(resultT);

		myRay = new Ray(vPos,vRightBottom - vPos);

		if (ourPlane.Raycast(myRay, out resultT)) vBgSkyRightDown = myRay.GetPoint(resultT);
	
		}
	
  }
 
  /// <summary>
  /// Same projection as ComputeBgSkyData, but for any depth and into the vFg fields that
  /// DoBgLightning and DoFgLightning sample right after calling it.
  /// </summary>
  public virtual void  ComputeFgSkyData ( float depth  ){
  	if (sky != null) {
  		Camera currentCam = InputMgr.instance.currentCam;
		float vfov = (currentCam.fieldOfView * Mathf.Deg2Rad);
		float hfov = 2f * Mathf.Atan(Mathf.Tan(vfov * 0.5f) * currentCam.aspect);
		Vector3 vPos = currentCam.transform.position;
		float vDist = currentCam.farClipPlane;
		float vHalfWidth = (vDist * Mathf.Tan(hfov * 0.5f));
		float vHalfHeight = (vDist * Mathf.Tan(vfov * 0.5f));

		Vector3 vCenter  = vPos + (currentCam.transform.forward * vDist);
		Vector3 vTop    = vCenter + (currentCam.transform.up * vHalfHeight);
		Vector3 vBottom = vCenter - (currentCam.transform.up * vHalfHeight);
		Vector3 vLeftTop = (vTop - (currentCam.transform.right * vHalfWidth));
		Vector3 vRightBottom = (vBottom + (currentCam.transform.right * vHalfWidth));
		
		float resultT = 10000;
		Plane ourPlane = new Plane(new Vector3(0,0,-1),new Vector3(0,0,depth));

		Ray myRay = new Ray(vPos,vLeftTop - vPos);

		if (ourPlane.Raycast(myRay, out resultT)) vFgSkyLeftUp = myRay.GetPoint(resultT);

		myRay = new Ray(vPos,vRightBottom - vPos);

		if (ourPlane.Raycast(myRay, out resultT)) vFgSkyRightDown = myRay.GetPoint(resultT);
		}
  }

}

[Serializable]
public class RockData {
	public float weight;
	public Rock.RockType rockType;
	public	RockData ( Rock.RockType  _rockType, float  _weight = 0f ){
		// These defaults are overwritten by the parameters at once, so weight ends as _weight,
		// which is 0 when omitted.
		weight = 1f;
		rockType = Rock.RockType.STANDARD_ROCK;
		weight = _weight;
		rockType = _rockType;
	}
}
// ---- Area Structures ----

[Serializable]
public class AreaData {
		public CheckArea checkArea;
		public int starIndex;
		public int reachCount;
		public AreaData() {
			// starIndex starts at -1, below any array index, while reachCount starts at 0.
			starIndex = -1;
		}	
	}
	
// ---- StartManagement Structures ----

[Serializable]
public class StartManagementData {
		public GetGoalString getGoalStringCB = null;
		public System.Object getGoalStringData;
		public CheckStarGoal checkStarGoalCB = null;
		public System.Object checkStarGoalObject;
		
		public StartManagementData () {}
		/// <summary>
		/// Each callback is stored with the object passed for it.
		/// </summary>
		public StartManagementData ( GetGoalString  _getGoalStringCB  ,   System.Object  _getGoalStringData  ,   CheckStarGoal  _checkStarGoalCB  ,   System.Object  _checkStarGoalObject ){
		getGoalStringCB = _getGoalStringCB;
		getGoalStringData = _getGoalStringData;
		checkStarGoalCB = _checkStarGoalCB;
		checkStarGoalObject = _checkStarGoalObject;
	}
	}

[Serializable]
public class waveData {
  public GameObject wave;
  public PickObjMgr.PickObjectPropType pickObj =  PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
}

[Serializable]
public class Assault2Rock {
	public int assault;
  public Rock.RockType rock;
	public float chanceDelta;
	public Assault2Rock( int _assault, Rock.RockType _rockType, float _chanceDelta ){
		assault = _assault;
		rock = _rockType;
		chanceDelta = _chanceDelta;
		}	
	}

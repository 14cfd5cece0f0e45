/*
 * Manages the in-game booster buttons as a fan-spread menu. SetupBoosterButton builds one button
 * per booster listed for the scene, and rebuilds only when that list differs from the cached copy.
 * Opening the spread can pause game time. A press records the chosen booster, and OnExecuteBooster
 * applies it once the spread closes in StartSpreadNone. A consumed booster is reported to
 * SceneDefs. Show and hide are separate scale tweens on real time, driven by showState. The
 * airstrike booster runs a timed coroutine that fades the camera, shakes it and then destroys
 * characters, vehicles and rocks.
 */
using System.Collections;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class InGameBoosterButtonMgr : FanSpreadButtonMgr
{
	/// <summary>
	/// Shared by every instance. It sets both the tween length and the real-time wait in DoShowIn
	/// and DoShowOut, so both end together.
	/// </summary>
	[System.NonSerialized]
	public static float showTime = 0.5f;
	
	/// <summary>
	/// When set, the next SetupBoosterButton rebuilds the buttons even if the scene booster list
	/// has not changed.
	/// </summary>
	private bool dirty = false;
	
	private bool pauseTime = true;
	
	public bool inGameBoosterDisabledSpread = false;
	
	/// <summary>
	/// Starts at COUNT, which is neither SHOW_IN nor SHOW_OUT, so the first StartShowIn or
	/// StartShowOut always passes its guard.
	/// </summary>
	private InGameBoosterButtonMgr.ShowState showState = InGameBoosterButtonMgr.ShowState.COUNT;
	
	/// <summary>
	/// Cached copy of the scene booster list, as ints, that the current buttons were built from.
	/// Null or a wrong length forces a rebuild.
	/// </summary>
	private int[] boosterData = new int[10];
	
	/// <summary>
	/// Index of the booster chosen by OnBooster. -1 means none is pending for OnExecuteBooster.
	/// </summary>
	private int selectedBooster = -1;
	
	private bool boosterInProgress = false;
	
	public virtual void  SetPauseTime (bool b){
		this.pauseTime = b;
	}
	
	public virtual InGameBoosterButtonMgr.ShowState  GetShowState (){
		return this.showState;
	}
	
	/// <summary>
	/// Overrides the base Awake and only sets this flag.
	/// </summary>
	public override void  Awake (){
		this.pressOnReleaseEnabled = true;
	}
	
	/// <summary>
	/// Skips the press when OnPressedCommon returns false, or when the button tag matches no
	/// booster in ConstData.
	/// </summary>
	public override void  OnButtonPressed ( ButtonEx button  ){
		if (button)
		{
			bool pressType = ButtonExMgr.OnPressedCommon(button);
			if (!pressType)
			{
				return;
			}
			string buttonTag = button.buttonTag;
			int slotIdx = ConstData.instance.FindBooster(buttonTag);
			if (slotIdx >= 0)
			{
				this.OnBooster(slotIdx);
			}
		}
	}
	
	public virtual void  SetDirty (){
		this.dirty = true;
	}
	/// <summary>
	/// Airstrike timing and camera shake settings. Time2Blast is both the shake duration and the
	/// length of the fade to white in CamFade.
	/// </summary>
	public float airstrikeTime2Blast = 3.0F;
	public float airstrikeCooldownTime = 1f;
	public float airstrikeShakeIntensity = 5.0F;
	public float airstrikeShakeDecay = 0.5F;
	
	/// <summary>
	/// Decides whether to rebuild by checking, in order: an explicit dirty flag, then a missing or
	/// wrong-length cache, then each entry against the scene list. For example, a cache of {0,3}
	/// against a scene list of {0,4} stops at index 1 and rebuilds.
	/// </summary>
	public virtual void  SetupBoosterButton (){
		Profile.Booster[] sceneBooster = SceneDefs.instance.sceneBooster;
		int index = 0;
		Profile profile = SaveData.instance.CurrentProfile() as Profile;
		bool dirty = false;
		if (this.dirty)
		{
			dirty = true;
			this.dirty = false;
			// The field is cleared before the rebuild, so one SetDirty causes exactly one rebuild.
			this.boosterData = new int[sceneBooster.Length];
		}
		else if (RuntimeServices.EqualityOperator(this.boosterData, null) || this.boosterData.Length != sceneBooster.Length)
		{
			this.boosterData = new int[sceneBooster.Length];
			dirty = true;
		}
		else
		{
			
			index = 0;
			for (; index < sceneBooster.Length; index++)
			{
				if (this.boosterData[index] != (int) sceneBooster[index])
				{
					dirty = true;
					break;
				}
			}
		}
		if (dirty)
		{
			// Clears the old spread root and creates a new one before the loop below parents new
			// buttons to spreadButtonRoot.
			base.ClearSpreadButtonRoot();
			base.InitSpreadButtonRoot();
			index = 0;
			for (; index < sceneBooster.Length; index++)
			{
				this.boosterData[index] = (int) sceneBooster[index];
			}
			int i = 0;
			int idx = 0;
			GameObject tmp = null;
			LobbyBoosterButton boosterBtn = null;
			i = 0;
			for (; i < sceneBooster.Length; i++)
			{
				// Each slot is a fresh prefab instance named Booster0, Booster1 and so on. It
				// starts at zero scale, so it stays invisible until it is scaled.
				tmp = (GameObject) UnityEngine.Object.Instantiate(GlobalObj.instance.boosterSlotPrefab);
				if (tmp != null)
				{
					tmp.name = "Booster" + i;
					boosterBtn = tmp.GetComponent(typeof(LobbyBoosterButton)) as LobbyBoosterButton;
					if (boosterBtn)
					{
						boosterBtn.Init(this.spreadButtonRoot.transform, (int) sceneBooster[i], 0, this, ConstData.instance.booster[(int) sceneBooster[i]].name, BoosterIconAdjust.BoosterPlacement.IN_GAME);
						// The button is built first and then greyed out if its booster cannot be
						// used right now.
						this.CheckBoosterEnabled(boosterBtn, (int) sceneBooster[i]);
						idx++;
					}
					tmp.transform.localScale = Vector3.zero;
					tmp.transform.localPosition = new Vector3(0.0F, 0.0F, - 0.1F);
					tmp.transform.localEulerAngles = Vector3.zero;
				}
			}
			float t = Mathf.Clamp01(Mathf.InverseLerp(0.0F, 12.0F, (float) idx));
			this.ActivateButtons(false);
		}
	}
	
	public override void  StartSpreadOut (){
		// Pauses only when the spread is not already out, so repeated calls do not pause again.
		if (this.spreadState != SpreadButtonMgr.SpreadState.SPREAD_OUT && this.pauseTime)
		{
			GlobalObj.instance.PauseTime(PauseReason.IN_GAME_BOOSTER_MGR);
		}
		// Refreshes the buttons before the base spread animation uses them.
		this.SetupBoosterButton();
		base.StartSpreadOut();
	}
	
	/// <summary>
	/// Reuses an existing component on the object, or adds one, and builds its buttons at once.
	/// </summary>
	public static InGameBoosterButtonMgr CreateInGameBoosterButtonMgr ( GameObject go  ){
		InGameBoosterButtonMgr inGameBoosterButtonMgr = null;
		inGameBoosterButtonMgr = go.GetComponent(typeof(InGameBoosterButtonMgr)) as InGameBoosterButtonMgr;
		if (inGameBoosterButtonMgr == null)
		{
			inGameBoosterButtonMgr = go.AddComponent(typeof(InGameBoosterButtonMgr)) as InGameBoosterButtonMgr;
		}
		inGameBoosterButtonMgr.SetupBoosterButton();
		return inGameBoosterButtonMgr;
	}
	
	/// <summary>
	/// Closing the spread resumes time, then fires any pending booster. Clearing boosterData makes
	/// the next SetupBoosterButton rebuild through its null branch.
	/// </summary>
	public override void  StartSpreadNone (){
		if (this.spreadState != SpreadButtonMgr.SpreadState.SPREAD_NONE)
		{
			if (this.pauseTime)
			{
				GlobalObj.instance.UnPauseTime();
			}
			this.OnExecuteBooster();
			base.StartSpreadNone();
			base.ClearSpreadButtonRoot();
			this.boosterData = null;
		}
	}
	
	public virtual void  Show ( bool  b  ){
		if (b)
		{
			this.StartShowIn();
		}
		else
		{
			this.StartShowOut();
		}
	}
	
	/// <summary>
	/// False when SceneDefs is missing, its booster list is null, or the list is empty. In those
	/// cases StartShowIn does nothing.
	/// </summary>
	public virtual bool  ShowEnabled (){
		bool isEnabled = SceneDefs.instance != null;
		if (isEnabled)
		{
			isEnabled = !RuntimeServices.EqualityOperator(SceneDefs.instance.sceneBooster, null);
		}
		if (isEnabled)
		{
			isEnabled = SceneDefs.instance.sceneBooster.Length > 0;
		}
		return isEnabled;
	}
	
	public virtual void  StartShowIn (){
		if (this.ShowEnabled() && this.showState != InGameBoosterButtonMgr.ShowState.SHOW_IN)
		{
			this.gameObject.SetActive(true);
			this.showState = InGameBoosterButtonMgr.ShowState.SHOW_IN;
			// Both coroutines are started by name so that StopCoroutine with the same name can
			// cancel an earlier run before a restart.
			this.StopCoroutine("DoShowIn");
			this.StartCoroutine("DoShowIn");
		}
	}
	
	public virtual IEnumerator  DoShowIn (){
		this.gameObject.SetActive(true);
		this.gameObject.renderer.enabled = true;
		iTween.Stop(this.gameObject);
		// Ignores the time scale and waits in real time, because the game may be paused while the
		// menu is shown.
		iTween.ScaleTo(this.gameObject, new Hashtable{{"x", 1}, {"y", 1}, {"z", 1}, {"easeType", "spring"}, {"time", InGameBoosterButtonMgr.showTime}, {"ignoretimescale", true}});
		yield return this.StartCoroutine(Util.WaitForRealTime(InGameBoosterButtonMgr.showTime));
		// Selection is re-enabled only if no hide started during the tween.
		if (this.showState == InGameBoosterButtonMgr.ShowState.SHOW_IN)
		{
			this.buttonSelectionEnabled = true;
			this.disabledSpread = false;
		}
	}
	
	public virtual void  StartShowOut (){
		if (this.showState != InGameBoosterButtonMgr.ShowState.SHOW_OUT)
		{
			this.showState = InGameBoosterButtonMgr.ShowState.SHOW_OUT;
			// An open or ready spread is folded in before hiding.
			switch (this.spreadState)
			{
				case SpreadButtonMgr.SpreadState.SPREAD_OUT:
				case SpreadButtonMgr.SpreadState.SPREAD_READY:
					base.StartSpreadIn();
					break;
				
				default:
					break;
			
			}
			this.buttonSelectionEnabled = false;
			this.disabledSpread = true;
			// A coroutine cannot start on an inactive object, so in that case the renderer is
			// hidden at once without a tween.
			if (this.gameObject.activeInHierarchy)
			{
				this.StopCoroutine("DoShowOut");
				this.StartCoroutine("DoShowOut");
			}
			else
			{
				this.gameObject.renderer.enabled = false;
			}
		}
	}
	
	public virtual IEnumerator  DoShowOut (){
		this.gameObject.SetActive(true);
		iTween.Stop(this.gameObject);
		iTween.ScaleTo(this.gameObject, new Hashtable{{"x", 0}, {"y", 0}, {"z", 0}, {"easeType", "easeInBack"}, {"time", InGameBoosterButtonMgr.showTime}, {"ignoretimescale", true}});
		yield return this.StartCoroutine(Util.WaitForRealTime(InGameBoosterButtonMgr.showTime));
		// The renderer stays on if a show began during the shrink.
		if (this.showState == InGameBoosterButtonMgr.ShowState.SHOW_OUT)
		{
			this.gameObject.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Hides instantly with no tween, but does not touch the spread state or selection flags.
	/// </summary>
	public virtual void  ForceHide (){
		this.showState = InGameBoosterButtonMgr.ShowState.SHOW_OUT;
		base.transform.localScale = Vector3.zero;
		this.gameObject.renderer.enabled = false;
	}
	
	/// <summary>
	/// Spreading is refused while the slingshot is grabbed or while timeSpeed is zero or below.
	/// </summary>
	public override bool  GetSpreadOutInput (){
		if (this.inGameBoosterDisabledSpread)
			return false;
		else
			return (!SlingShot.instance || !SlingShot.instance.Grabbed()) && GlobalObj.instance.timeSpeed > 0 && base.GetSpreadOutInput();
	}
	
	public virtual bool  GetBoosterInProgress (){
		return this.boosterInProgress;
	}
	
	public virtual void  EndBooster (){
		this.boosterInProgress = false;
	}
	
	/// <summary>
	/// Only records the choice and may fold the spread. The booster itself runs later in
	/// OnExecuteBooster, which StartSpreadNone calls.
	/// </summary>
	public virtual void  OnBooster ( int  booster  ){
		this.boosterInProgress = booster >= 0;
		this.selectedBooster = booster;
		AudioMgr.instance.PlayClip(SoundType.USE_BOOSTER);
		if (this.toggle)
		{
			base.StartSpreadIn();
		}
	}
	
	public virtual bool  CheckBoosterEnabled (LobbyBoosterButton boosterBtn, int booster){
		bool condition = false;
		// Booster 8, the fortress repair, is usable only when door HP is below full fortress HP.
		// Booster 9 needs a runner that passes CheckRunnerBooster. All others are always usable.
		switch (booster)
		{
			case 8:
				condition = Fortress.instance.GetDoorHP() < Profile.GetFortressHP();
				break;
			
			case 9:
				Runner runner = !Fortress.instance ? null : Fortress.instance.GetRunner();
					condition = runner ? runner.CheckRunnerBooster() : false;
				break;
			
			default:
				condition = true;
				break;
		
		}
		if (!condition)
		{
			boosterBtn.SetIconEnabled(false);
			boosterBtn.SetEnabled(false);
			boosterBtn.buttonActive = false;
		}
		return condition;
	}
	
	/// <summary>
	/// Cases 0 to 5 and 8 end the booster at once. EndBooster is not called here for cases 6, 7 and
	/// 9, and the airstrike calls it when its coroutine finishes. Berserker passes its duration as
	/// the third argument instead of the second.
	/// </summary>
	public virtual void  OnExecuteBooster (){
		if (this.selectedBooster >= 0)
		{
			bool ret = false;
			switch (this.selectedBooster)
			{
				case 0:
					ret = Fortress.instance.OnArrowBooster(Arrow.ArrowType.DOUBLE_ARROW, ConstData.instance.GetBoosterDuration(this.selectedBooster), 0f);
					this.EndBooster();
					break;
				
				case 1:
					ret = Fortress.instance.OnArrowBooster(Arrow.ArrowType.TRIPLE_ARROW, ConstData.instance.GetBoosterDuration(this.selectedBooster), 0f);
					this.EndBooster();
					break;
				
				case 2:
					ret = Fortress.instance.OnArrowBooster(Arrow.ArrowType.FLAK, ConstData.instance.GetBoosterDuration(this.selectedBooster), 0f);
					this.EndBooster();
					break;
				
				case 3:
					ret = Fortress.instance.OnArrowBooster(Arrow.ArrowType.FIRECRACKER, ConstData.instance.GetBoosterDuration(this.selectedBooster), 0f);
					this.EndBooster();
					break;
				
				case 4:
					ret = Fortress.instance.OnArrowBooster(Arrow.ArrowType.POWER_ARROW, ConstData.instance.GetBoosterDuration(this.selectedBooster), 0f);
					this.EndBooster();
					break;
				
				case 5:
					ret = Fortress.instance.OnArrowBooster(Arrow.ArrowType.BERSERKER, 0f, ConstData.instance.GetBoosterDuration(this.selectedBooster));
					this.EndBooster();
					break;
				
				case 6:
					ret = this.OnBerserkerPrincess();
					break;
				
				case 7:
					ret = this.OnAirStrike();
					break;
				
				case 8:
					ret = this.OnFortressRepair();
					this.EndBooster();
					break;
				
				case 9:
					ret = this.OnSuperRunnerBooster();
					break;
				
				default:
					break;
			
			}
			if (ret)
			{
				// A used booster marks the buttons for rebuild so the next spread shows the
				// updated list.
				dirty = true;
				SceneDefs.instance.UseBooster(this.selectedBooster);
			}
			this.selectedBooster = -1;
		}
	}
	
	public virtual bool  OnBerserkerPrincess (){
		Fortress.instance.GetPrincess().StartBerserker();
		return true;
	}
	
	public virtual bool  OnAirStrike (){
		// The object is activated first because coroutines need an active object.
		this.gameObject.SetActive(true);
		this.StartCoroutine(DoAirstrike());
		return true;
	}
	
	/// <summary>
	/// Fades a full-screen quad toward white with alpha equal to progress squared. For example, 1.5
	/// s left of 3 gives 0.5² = 0.25. It then restores the camera pose saved at the start, which
	/// undoes the shake, and fades out linearly over the cooldown (0.5 s left of 1 gives 0.5).
	/// </summary>
	public virtual IEnumerator  CamFade (){
		Camera cam = InputMgr.instance.currentCam;
		Vector3 initCamPos = cam.transform.position;
		Quaternion initCamRot = cam.transform.rotation;
		FullScreenQuad quad = cam.gameObject.GetComponent(typeof(FullScreenQuad)) as FullScreenQuad;
		if (quad == null)
		{
			quad = cam.gameObject.AddComponent(typeof(FullScreenQuad)) as FullScreenQuad;
		}
		if (quad != null)
		{
			quad.color = Color.white;
			float dummy = 0;
			quad.color.a = dummy;
			float maxTime = this.airstrikeTime2Blast;
			float startTime = maxTime;
			float factor;
			while (startTime > 0)
			{
				// The loop steps by Time.deltaTime, so this fade slows or stops with the time
				// scale.
				factor = (1f - (startTime / maxTime));
				quad.color.a = Mathf.Clamp01(factor * factor);
				startTime -= Time.deltaTime;
				yield return null;
			}
			yield return new WaitForSeconds(0.25f);
			iTween.Stop(cam.gameObject);
			cam.transform.position = initCamPos;
			cam.transform.rotation = initCamRot;
			maxTime = airstrikeCooldownTime;
			startTime = maxTime;
			while (startTime > 0)
			{
				factor = ((float) (startTime / maxTime));
				quad.color.a = Mathf.Clamp01(factor);
				startTime -= Time.deltaTime;
				yield return null;
			}
			UnityEngine.Object.Destroy(quad);
		}
	}
	
	/// <summary>
	/// The blast lands at 0.25 + 2.5 = 2.75 s. Soldiers are hidden from 0.25 s for 3.25 s, and
	/// invasion stays blocked until 3.25 s.
	/// </summary>
	public virtual IEnumerator  DoAirstrike (){
		int i;
		AudioMgr.instance.PlayClip(SoundType.AIRSTRIKE_SIREN);
		Fortress.instance.canBeInvaded = false;
		this.StartCoroutine("CamFade");
		iTween.InvShakePosition(InputMgr.instance.currentCam.gameObject, new Vector3(this.airstrikeShakeIntensity, this.airstrikeShakeIntensity, this.airstrikeShakeIntensity), this.airstrikeTime2Blast);
		iTween.InvShakeRotation(InputMgr.instance.currentCam.gameObject, new Vector3(this.airstrikeShakeIntensity * 2, this.airstrikeShakeIntensity * 2, this.airstrikeShakeIntensity * 2), this.airstrikeTime2Blast);
		yield return new WaitForSeconds(0.25f);
		Fortress.instance.HideAllSoldiers(3.25f);
		yield return new WaitForSeconds(2.5f);
		AudioMgr.instance.PlayClip(SoundType.AIRSTRIKE_BLAST);
		// Collision layer 0 is walked with the character kill callback and layer 1 with the rock
		// callback. Vehicles are destroyed between them.
		ColSphereMgr.ColSphereLayer colLayer = ColSphereMgr.instance.colLayer[0];
		i = 0;
		for (; i < colLayer.sectors.Length; i++)
		{
			colLayer.ForAllSectorSphere(i, CharKillCB);
		}
		VikingSpawnPoint.instance.ForAllVehicles(OnVehicleDestroy, null);
		colLayer = ColSphereMgr.instance.colLayer[1];
		i = 0;
		for (; i < colLayer.sectors.Length; i++)
		{
			colLayer.ForAllSectorSphere(i, rockDestroyCB);
		}
		yield return new WaitForSeconds(0.5f);
		Fortress.instance.canBeInvaded = true;
		this.EndBooster();
	}
	
	/// <summary>
	/// Deals 1000 nuke damage with an upward push of 5 to any character sphere. Returns false for
	/// every sphere.
	/// </summary>
	public static bool CharKillCB ( ColSphereMgr.Sphere  sphere  ){
		Character ch = sphere.obj as Character;
		if (ch != null)
		{
			ch.OnHitCommon(1000f, Vector3.up * 5, Character.DamageType.NUKE);
		}
		return false;
	}
	
	/// <summary>
	/// Intercepts any rock sphere with no interceptor passed. Returns false for every sphere.
	/// </summary>
	public static bool rockDestroyCB ( ColSphereMgr.Sphere  sphere  ){
		Rock rock = sphere.obj as Rock;
		if (rock != null)
		{
			rock.OnRockIntercepted(null);
		}
		return false;
	}
	
	public static void OnVehicleDestroy ( Vehicle  vehicle  , object data ){
		vehicle.OnVehicleDestroy(Vector3.zero);
	}
	
	public virtual bool  OnFortressRepair (){
		return Fortress.instance.OnFortressRepair();
	}
	
	/// <summary>
	/// These two handlers only return true.
	/// </summary>
	public virtual bool  OnSlowMotionBooster (){
		return true;
	}
	
	public virtual bool  OnViciousDogBooster (){
		return true;
	}
	
	public virtual bool  OnSuperRunnerBooster (){
		Runner runner = Fortress.instance.GetRunner();
		return runner && runner.OnRunnerBooster();
	}
	
	/// <summary>
	/// Advances the base button animation by the frame delta.
	/// </summary>
	public virtual void  Update (){
		base.UpdateButtons(Time.deltaTime);
	}
	[System.Serializable]
	public enum ShowState{
		SHOW_IN,
		SHOW_OUT,
		COUNT,
	}
}

/*
 * Plays a scripted rubble-rock tutorial before the level's assault and then hands over to the
 * normal assault. Assault39 sets the rock list and starts DoAssault. DoAssault may wait for
 * OnRubbleTut, then spawns soldiers, sets the theme and runs the base assault. OnRubbleTut moves
 * cameras, plays dialogue and uses a scripted hand to pull and release the sling. After each wait
 * it goes on only while assaultState is still INTRO. RubbleTutSkip, reached through OnSkipHit,
 * does the same end-of-tutorial cleanup from whatever point the sequence reached. The methods
 * share assaultState, currentTutorial, gunner, lookout, selectedCamData and savedSlingRangeLevel.
 */
using UnityEngine; 
using System; 
using System.Collections; 
using System.Collections.Generic; 
using Boo.Lang; 
using UnityScript.Lang; 
 
[Serializable] 
public class RubbleTutorialScene : SpringScene {

	/// <summary>
	/// When false, DoAssault goes straight to spawning soldiers and never plays the tutorial.
	/// </summary>
	public	bool 			rubbleTut = true;
	
	/// <summary>
	/// Two camera tables of seven entries each, one for 4:3 and one for panoramic screens;
	/// OnRubbleTut copies the matching one into selectedCamData.
	/// </summary>
	private CustomCamData[] 	tutCamData4_3;
	private CustomCamData[] 	tutCamData16_9;
	private CustomCamData[] 	selectedCamData;
	
	private int 			savedSlingRangeLevel = -1;
	
	/// <summary>
	/// Set while the tutorial runs; LookoutFlee and ReleaseGunner null these after acting on them,
	/// so calling either a second time does nothing.
	/// </summary>
	private	Lookout			lookout;
	private Gunner			gunner;
	
	/// <summary>
	/// Instantiated by OnRubbleTut, which expects the Lookout component on the instance's first
	/// child.
	/// </summary>
	public	GameObject		lookOutPrefab;
	private Gunner			gunnner;
	
	/// <summary>
	/// Both tables use the same indices: 0 to 4 are the dialogue shots in order, 6 frames the demo
	/// shot, and 5 is the final intro camera used by both the normal end and the skip.
	/// </summary>
	public RubbleTutorialScene ()
	{
		tutCamData4_3 = new CustomCamData[7];
		tutCamData4_3[0] = new CustomCamData("Tut_01_Cam", new Vector3(26.88628f, 0.738394f, -67.40219f), new Vector3(351.4873f, 359.7177f, 359.9731f));
		tutCamData4_3[1] = new CustomCamData("Tut_02_Cam", new Vector3(36.62371f, 2.293516f, -67.05125f), new Vector3(347.6924f, 352.3421f, 0.06519765f));
		tutCamData4_3[2] = new CustomCamData("Tut_03_Cam", new Vector3(43.25133f, 7.896142f, -64.78626f), new Vector3(352.7569f, 351.9865f, 0.03691356f));
		tutCamData4_3[3] = new CustomCamData("Tut_04_Cam", new Vector3(38.03017f, 8.556565f, -80.01671f), new Vector3(353.0762f, 355.6591f, 359.96f));
		tutCamData4_3[4] = new CustomCamData("Tut_06_Cam", new Vector3(45.09405f, 8.695693f, -76.9911f), new Vector3(353.0762f, 355.6591f, 359.96f));
		tutCamData4_3[5] = new CustomCamData("Tut_07_Cam", new Vector3(22f, 8.252968f, -126.452f), new Vector3(355f, 0.0f, 0.0f));
		tutCamData4_3[6] = new CustomCamData("Tut_06_Cam", new Vector3(32f, 4.0f, -118.421f), new Vector3(353.0762f, 355.6591f, 359.96f));
		
		tutCamData16_9 = new CustomCamData[7];
		tutCamData16_9[0] = new CustomCamData("Tut_01_Cam", new Vector3(21.07329f, 0.018996f, -64.87974f), new Vector3(347.0557f, 0.4816334f, 359.8087f));
		tutCamData16_9[1] = new CustomCamData("Tut_02_Cam", new Vector3(24.78914f, 6.987315f, -66.05048f), new Vector3(351.5279f, 359.1005f, 359.7493f));
		tutCamData16_9[2] = new CustomCamData("Tut_03_Cam", new Vector3(40.55235f, 7.193115f, -57.34278f), new Vector3(350.7817f, 354.6534f, 359.7945f));
		tutCamData16_9[3] = new CustomCamData("Tut_04_Cam", new Vector3(29.57165f, 10.7605f, -73.66731f), new Vector3(354.9999f, 0.0f, 0.0f));
		tutCamData16_9[4] = new CustomCamData("Tut_06_Cam", new Vector3(37.71746f, 12.33458f, -67.86477f), new Vector3(354.9999f, 0.0f, 0.0f));
		tutCamData16_9[5]= new CustomCamData("Tut_06_Cam", new Vector3(22.62169f, 11.30753f, -106.03642f), new Vector3(355f, 0.0f, 0.0f));
		tutCamData16_9[6]= new CustomCamData("Tut_06_Cam", new Vector3(22.62169f, 11.30753f, -94.03642f), new Vector3(355f, 0.0f, 0.0f));
	}
	
	/// <summary>
	/// Answers false in every case.
	/// </summary>
	public	override	bool	OnSceneReadySpawnVikings ()
	{
		return false;
	}
	
	/// <summary>
	/// Skips only while the rubble tutorial is current; otherwise the press does nothing here.
	/// </summary>
	public override	void	OnSkipHit()
	{
		if (currentTutorial == Profile.Tutorial.TUT_RUBBLE)
			RubbleTutSkip();
	}
	
	
	/// <summary>
	/// DoAssault runs as its own coroutine and an empty enumerator is returned at once, so a caller
	/// waiting on Assault39 does not wait for the tutorial.
	/// </summary>
	public override	IEnumerator	 Assault39 ()
	{
		this.SetRockDataList((new RockData[] { new RockData(Rock.RockType.RUBBLE_ROCK, 0) }), ListChangeMode.NO_CHANGE);
		StartCoroutine(DoAssault());
		return UnityRuntimeServices.EmptyEnumerator;
	}

	public virtual	IEnumerator	DoAssault ()
	{
		int	i = 0;
		Viking	viking = null;
		
		assaultState = AssaultState.RUN;
		VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
		VikingSpawnPoint.instance.DisableAllPrefabs();
		if (rubbleTut)
		{
			// 12 is written to lastTutotial before the tutorial starts, so a later DoAssault pass
			// finds it equal and does not replay. Otherwise the tutorial plays when forceTutorial
			// is set or the profile's entry 12 is 0 or less.
			if ((GlobalObj.instance.lastTutotial != 12))
			{
				if (((ConstData.instance.forceTutorial) || (SaveData.instance.CurrentProfile().tutorial[12] <= 0)))
				{
					GlobalObj.instance.lastTutotial = 12;
					// Waiting here means soldiers spawn and the base assault starts only after
					// OnRubbleTut ends, whether it finishes, breaks early or is cut short by a
					// skip.
					yield return StartCoroutine(OnRubbleTut());
				}
			}
		}
		this.SpawnSoldiers(true);
		this.SetInGameTheme();
		StartCoroutine(base.Assault39());
	}
	
	public	virtual 	void ReleaseGunner()
	{
		if (gunner != null)
		{
			gunner.ResetWaitStill();
			gunner = null;
		}
	}
	
	/// <summary>
	/// BackupStats comes first and RestoreStats comes at the normal end or in RubbleTutSkip. If the
	/// lookout prefab has no Lookout component, the coroutine stops before any tutorial state is
	/// set.
	/// </summary>
	public virtual 	IEnumerator OnRubbleTut()
	{
		int	i = 0;
		
		BackupStats();
		
		GameObject lookoutGO = (GameObject) GameObject.Instantiate(lookOutPrefab);
		lookout = (Lookout) lookoutGO.transform.GetChild(0).gameObject.GetComponent(typeof(Lookout));
		if (lookout == null)
			yield break;
		lookout.StartAlert();
		Fortress.instance.PrincessIdle();
		
		
		// Entering INTRO is what every later check tests. A skip sets RUN, so the sequence ends at
		// the next check after its current wait.
		currentTutorial = Profile.Tutorial.TUT_RUBBLE;
		assaultState = AssaultState.INTRO;
		InputMgr.instance.TweeningBoundsEnabled(false);
		InputMgr.instance.InputEnabled(false);
		InputMgr.instance.SetCinematicMode();
		
		this.gunner = this.InitGunner(Rock.RockType.RUBBLE_ROCK);
		SlingShot.instance.EnableReload(false);
	
		if (GlobalObj.instance.GetPanoramicAspect())
			selectedCamData = tutCamData16_9;
		else	
			selectedCamData = tutCamData4_3;
		InputMgr.instance.SetCurrentCam(selectedCamData[0], 0);
		yield return null;
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[1], 2.0f * g_TextReadTime);
		
		yield return new WaitForSeconds(1.5f);
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		lookout.FaceRight();
		
		yield return new WaitForSeconds(1.5f);
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		
		yield return StartCoroutine(SoldierTalk(lookout, LocMgr.GetText("#RUBBLE_TUT_01"), true, true));
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[2]);
		yield return new WaitForSeconds(InputMgr.setCamTime);
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(gunner, LocMgr.GetText("#RUBBLE_TUT_02"), true, true));
		if (assaultState != AssaultState.INTRO)
			yield break;
			
		yield return StartCoroutine(SoldierTalk(gunner, LocMgr.GetText("#RUBBLE_TUT_03"), true, true));
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[3], g_TextReadTime);
		yield return StartCoroutine(SoldierTalk(lookout, LocMgr.GetText("#RUBBLE_TUT_04"), true, true));
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(gunner, LocMgr.GetText("#RUBBLE_TUT_05"), true, true));
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(lookout, LocMgr.GetText("#RUBBLE_TUT_06"), true, true));
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		StartSpeech(SoundType.SOLDIER_SPEECH_02);
		GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUBBLE_TUT_07"), true, ConstData.instance.gunnerColor);
		
		InputMgr.instance.SetCurrentCam(selectedCamData[6], g_TextReadTime);
		
		// Reload is turned back on and the gunner is told to stand still afterwards, so the sling
		// can become LOADED for the demo shot.
		gunner.standStillAfterReload = true;
		SlingShot.instance.EnableReload(true);
		
		Hand hand = this.SpawnHand(false);
		// SpawnHand is expected to set handGO. The hand is moved through that field from here on,
		// so the sequence stops if it is null.
		if (handGO == null)
			yield break;

		// The sling range level is saved here and forced to 1 for the demo shot; -1 in
		// savedSlingRangeLevel means nothing is saved. Both the normal path and RubbleTutSkip
		// restore it only when the value is 0 or more, then set it back to -1, so a double restore
		// cannot happen.
		savedSlingRangeLevel = SaveData.instance.CurrentProfile().GetLevel((int)Profile.Upgrade.SLING_RANGE);
		SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, 1);
		
		hand.Press(0f);
		Vector3 slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
		
		// Moves the hand to one unit right of the sling centre over 2 seconds, where Press(0)
		// leaves it ready to grab.
		iTween.MoveTo(handGO, iTween.Hash("x", slingshotPos.x + 1.0f, "y", slingshotPos.y, "z", 0f, "easeType", "spring", "time", 2f));
		yield return new WaitForSeconds(2f);
		if ((assaultState != AssaultState.INTRO) || (handGO == null))
			yield break;
		
		// Polls once per frame until the sling is loaded, still leaving if the state changes
		// meanwhile.
		while (SlingShot.instance.slingshotState != SlingshotState.LOADED)
		{
			yield return null;
			if (assaultState != AssaultState.INTRO)
				yield break;
		}
		// Pause and skip stay disabled from the grab until the shot is released, then PAUSE_SKIP
		// is set again below.
		GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP_DISABLED);
		
		hand.Press(1.0f);
		SlingShot.instance.StartKinematic(handGO.transform);
		slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
		
		// (0.75, -1) has length 1.25 and normalises to (0.6, -0.8). With fMaxSlingshotLength 4 the
		// target is centre plus (2.4, -3.2), a full pull down and to the right.
		Vector2 dir = new Vector2(0.75f, -1.0f);
		dir = dir.normalized;
		Vector2 targetPos = (Vector2) (slingshotPos + (Vector3) (dir * SlingShot.instance.fMaxSlingshotLength));
		
		iTween.MoveTo(handGO, iTween.Hash("x", targetPos.x, "y", targetPos.y, "easeType", "easeOutQuad", "time", 1f));
		yield return new WaitForSeconds(1.5f);
		if ((assaultState != AssaultState.INTRO) || (handGO == null))
			yield break;
		
		// A fixed seed makes the random values drawn after it repeat from run to run, so the
		// scripted shot plays out the same way.
		UnityEngine.Random.seed = 0;
		hand.Release();
		
		SlingShot.instance.forceLaunchBall = true;
		SlingShot.instance.OnSlingshotRelease();
		
		yield return new WaitForSeconds(0.33f);
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		// The saved range level is put back 0.33 seconds after launch.
		if (savedSlingRangeLevel >= 0)
			{
			SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, savedSlingRangeLevel);
			savedSlingRangeLevel = -1;
			}
		
		GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP);
		
		if (handGO != null)
			iTween.MoveTo(handGO, iTween.Hash("x", slingshotPos.x + 20.0f, "y", slingshotPos.y, "z", 0f, "time", 2.5f));
			
		
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(3f));
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[2]);
		
		yield return StartCoroutine(SoldierTalk(lookout, LocMgr.GetText("#RUBBLE_TUT_08"), true, true));
		if (assaultState != AssaultState.INTRO)
			yield break;
			
		AudioMgr.instance.ForcePlayClip(SoundType.RUNNER_SCARE);
		lookout.StartHide(0f);
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(0.9f));
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		StartSpeech(SoundType.PRINCESS_SPEECH);
		GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUBBLE_TUT_09"), true, ConstData.instance.princessColor);
		gunner.Turn_AroundEx(0.1f);
		yield return new WaitForSeconds(0.6f);
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		gunner.CrossFade("Runner_Idle", 0.1f);
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(0.5f));
			
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		gunner.FaceRocks();
		InputMgr.instance.SetCurrentCam(selectedCamData[4]);
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(g_TextReadTime * 0.5f));
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(gunner, LocMgr.GetText("#RUBBLE_TUT_10"), true, true));
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		AudioMgr.instance.ForcePlayClip(SoundType.RUNNER_SCARE);
		
		// Cleanup before handing control to game mode. The same steps appear in RubbleTutSkip.
		ReleaseGunner();
		
		DestroyHand();
		
		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		
		InputMgr.instance.SetGameMode();
		InputMgr.instance.SetIntroFinalCam(selectedCamData[5]);
		yield return new WaitForSeconds(InputMgr.setCamTime);
		if (assaultState != AssaultState.INTRO)
			yield break;
			
		currentTutorial = Profile.Tutorial.TUT_GAME;
		// Marks the tutorial with false here, while RubbleTutSkip passes true. RestoreStats then
		// undoes the BackupStats taken at the start.
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_RUBBLE, false);
		Fortress.instance.PrincessIdle();
		assaultState = AssaultState.RUN;
		RestoreStats();
		yield break;
	}
	
	/// <summary>
	/// Undoes whatever OnRubbleTut has set up so far, then starts play directly. Setting
	/// assaultState to RUN also makes a still-running OnRubbleTut leave at its next INTRO check.
	/// </summary>
	public	virtual	void	RubbleTutSkip()
	{
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_RUBBLE, true);
		StopCoroutine("OnRubbleTut");
		
		RestoreStats();
		Fortress.instance.PrincessPanic();
		SlingShot.instance.EnableReload(true);
		if (gunner)
			gunner.EndTalk();
		ReleaseGunner();
		LookoutFlee();
		InputMgr.instance.SetGameMode();
		
		// When the hand is dragging the sling, the sling is released with stickyBall set before
		// DestroyHand removes the transform it was following.
		if (SlingShot.instance.slingshotState == SlingshotState.KINEMATIC)
		{
			SlingShot.instance.stickyBall = true;
			SlingShot.instance.OnSlingshotRelease();
		}
		
		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		DestroyHand();
		assaultState = AssaultState.RUN;
		currentTutorial = Profile.Tutorial.TUT_GAME;
		// Soldiers are spawned here because this path does not return through the rest of the
		// normal tutorial ending.
		SpawnSoldiers(true);
		Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;
		InputMgr.instance.SetIntroFinalCam(selectedCamData[5]);
		// Restores the range level only if the demo shot saved one and the normal path has not
		// already put it back.
		if (savedSlingRangeLevel >= 0)
			{
			SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, savedSlingRangeLevel);
			savedSlingRangeLevel = -1;
			}
	}
	
	public	virtual	void	LookoutFlee()
	{
		if (lookout != null)
		{
			lookout.StartFlee();
			lookout = null;
		}
	}
	
	/// <summary>
	/// Answers false; DoAssault calls SetInGameTheme itself once the tutorial part is over.
	/// </summary>
	public override	bool	PlayMusicOnStartup()
	{
		return false;
	}
}

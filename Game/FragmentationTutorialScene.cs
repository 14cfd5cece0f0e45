/*
 * Plays a scripted fragmentation tutorial before the normal assault, then spawns soldiers and
 * starts the assault. When gameplay is enabled, OnSceneReady starts StartFragmentationAssault,
 * which runs OnFragmentationTut only when the tutorial flag, last-tutorial and profile checks
 * allow it. The tutorial spawns two lookouts, steps the camera through an aspect-specific preset
 * list and plays dialogue. It then drives a scripted hand through one forced slingshot shot and
 * briefly overrides two profile levels. After every wait it stops unless assaultState is still
 * INTRO, and FragmentationTutSkip (reached through OnSkipHit) sets RUN and undoes the same
 * changes.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class FragmentationTutorialScene : SpringScene
{
	/// <summary>
	/// When false, StartFragmentationAssault goes straight to soldiers and the assault; the
	/// constructor sets it true.
	/// </summary>
	public bool					fragmentationTut;
	/// <summary>
	/// Six camera presets used by index 0 to 5 in order; index 5 is the final camera, used both at
	/// the end of the tutorial and on skip.
	/// </summary>
	private CustomCamData[]		tutCamData4_3;
	private CustomCamData[]		tutCamData16_9;
	/// <summary>
	/// Set to one of the two preset arrays in OnFragmentationTut depending on the panoramic aspect
	/// check.
	/// </summary>
	private CustomCamData[]		selectedCamData;
	/// <summary>
	/// -1 means nothing is saved; otherwise it holds the profile's SLING_RANGE level while the
	/// tutorial forces it to 1. Whichever path restores it resets it to -1, so it is restored only
	/// once.
	/// </summary>
	private int					savedSlingRangeLevel = -1;
	/// <summary>
	/// Same scheme as savedSlingRangeLevel, for profile level index 0, which the tutorial forces to
	/// 2.
	/// </summary>
	private int					bakArrowRangeMult = -1;
	
	
	[System.Serializable]
	public enum LookoutType
	{
		LOOKOUT_ARCHER = 0,
		LOOKOUT_02, 
		LOOKOUT_COUNT
	}
	
	/// <summary>
	/// Two slots, one per lookout type; a slot is set to null when its lookout hides or flees, so
	/// later loops skip it.
	/// </summary>
	public Lookout[]			lookout = new Lookout[(int)LookoutType.LOOKOUT_COUNT];
	public Gunner				gunner;
	
	public GameObject 			lookOutPrefab;

	private GameObject			catapultObstacle;
	
	private GameObject			fgCloudMgr;
	/// <summary>
	/// The cloud manager's activeInHierarchy value from before the tutorial hid it; written back at
	/// the end or on skip.
	/// </summary>
	private bool				fgCloudMgrActive;
	
	public FragmentationTutorialScene()
	{	
		fragmentationTut	= true;
		
		tutCamData4_3 		= new CustomCamData[] {
			new CustomCamData ("Tut_01_Cam",		 new Vector3 (	  31.81791f,   8.823957f,  -44.57652f), 	 new Vector3 (   350.0721f, 359.8496f, 0.009683522f)),
			new CustomCamData ("Tut_02_Cam",	  	 new Vector3 (    30.23556f,  5.945384f,  -62.32649f), 	 new Vector3 (   350.0721f, 359.8496f, 0.009683522f)),
			new CustomCamData ("Tut_03_Cam",	     new Vector3 (	  41.62035f,   7.735852f,  -62.7588f), 	 new Vector3 (	 352.0153f, 353.039f, 359.8652f)),
			new CustomCamData ("Tut_04_Cam",       new Vector3 (   32.81095f,   9.30654f, -89.96854f), 	 new Vector3 (   354.2401f, 357.8869f, 359.6397f)),
			new CustomCamData ("Tut_05_Cam", 			new Vector3 (	  28.66134f,  5.07571f, -149.334f), 	 new Vector3 (	 354.2401f, 357.8869f, 359.6397f)),
			new CustomCamData ("Tut_07_Cam",		 new Vector3 (	  28.0266f,  5.796116f, -97.43052f), 	 new Vector3 (	 355f , 0, 0))
		};
		
		tutCamData16_9 		= new CustomCamData[] {
			new CustomCamData ("Tut_01_Cam",		 new Vector3 (	  28.67163f,  9.594478f,		    -45f), 		 new Vector3 (	350.541f, 359.9874f, 0.00654214f)),
			new CustomCamData ("Tut_02_Cam",	     new Vector3 (	  25.9433f,  5.548511f, -65.4396f), 	 new Vector3 (	350.3542f, 359.9874f, 0.00654214f)),
			new CustomCamData ("Tut_03_Cam",	 	 new Vector3 (	  37.68719f,  7.142974f, -60.07277f), 	 new Vector3 (	350.9383f, 354.2467f, -0.001067953f)),
			new CustomCamData ("Tut_04_Cam",       new Vector3 (	  31.55285f,  2.885036f, -78.85715f), 	 new Vector3 (	347.6215f, 356.6237f, 359.9565f)),  
			new CustomCamData ("Tut_05_Cam", 			new Vector3 (	 22.66134f,  10.07571f, -119.334f),		 new Vector3 ( 354.2401f ,  357.8869f, 359.6397f)),
			new CustomCamData ("Tut_07_Cam",		 new Vector3 (	  24.0266f,  5.796116f, -97.43052f), 	 new Vector3 (	 355f , 0, 0))
		};
	}
	
	public override bool		OnSceneReadySpawnVikings()
	{
		return false;
	}	
	
	/// <summary>
	/// Skip input only acts while the fragmentation tutorial is the current one.
	/// </summary>
	public override  void		OnSkipHit()
	{
		if (currentTutorial == Profile.Tutorial.TUT_FRAGMENTATION)
		{
			FragmentationTutSkip();	
		}
	}

    public override void OnSceneReady()
    {
        base.OnSceneReady();
        // With gameplay disabled, soldiers spawn without the tutorial or the assault coroutine.
        if (GlobalObj.instance.gameplayEnabled)
            StartCoroutine(StartFragmentationAssault());
        else
            SpawnSoldiers();
    }

    public virtual IEnumerator StartFragmentationAssault()
	{
		assaultState = AssaultState.RUN;
		
		
		VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
		VikingSpawnPoint.instance.DisableAllPrefabs();
		
		// Runs the tutorial only if the flag is set, it was not the last tutorial recorded in
		// GlobalObj, and it is either forced or the profile entry is 0 or less. lastTutotial is
		// written before the tutorial starts.
		if (fragmentationTut && GlobalObj.instance.lastTutotial != (int)Profile.Tutorial.TUT_FRAGMENTATION && (ConstData.instance.forceTutorial || SaveData.instance.CurrentProfile().tutorial[(int)Profile.Tutorial.TUT_FRAGMENTATION] <= 0))
		{
			GlobalObj.instance.lastTutotial = (int)Profile.Tutorial.TUT_FRAGMENTATION;
			
			yield return StartCoroutine(OnFragmentationTut());
		}

        SpawnSoldiers(true);
        SetInGameTheme();
        StartCoroutine(Assault34());
	}
	
	/// <summary>
	/// Toggles the active state and also every child renderer's enabled flag; does nothing if the
	/// cloud manager was never found.
	/// </summary>
	public virtual void			EnableFGCloudMgr(bool b)
	{
		if (fgCloudMgr == null)
			return;
		
		fgCloudMgr.SetActive(b);
		
		foreach (Renderer r in fgCloudMgr.GetComponentsInChildren(typeof(Renderer))) 
		{
			if(r)
    			r.enabled = b;
		}
	}
	
	public virtual IEnumerator	OnFragmentationTut()
	{
		// Looked up by name; if it is absent, the hide and the later restore are both no-ops.
		fgCloudMgr = GameObject.Find("FG_Cloud_Mgr");
		
		if (fgCloudMgr != null)
		{
			fgCloudMgrActive = fgCloudMgr.activeInHierarchy;
			EnableFGCloudMgr(false);
		}
		
		// Instantiates one prefab per lookout type; the Lookout component is read from the
		// prefab's first child, and the tutorial stops if it is missing.
		for (var i = 0; i < (int)LookoutType.LOOKOUT_COUNT; i++)
		{
			GameObject lookoutGO = (GameObject)GameObject.Instantiate(lookOutPrefab);
			
			lookout[i] = (Lookout)lookoutGO.transform.GetChild(0).gameObject.GetComponent(typeof(Lookout));
			if (lookout[i] == null)
				yield break;
			
			
			lookout[i].StartAlert();		
		}
		
		Fortress.instance.PrincessIdle();
		
		catapultObstacle = GameObject.Find("Catapult_Obstacle");
		
		if (catapultObstacle)
			catapultObstacle.gameObject.SetActive(false);
		
		lookout[(int)LookoutType.LOOKOUT_ARCHER].FaceRight();
		
		// Moves the second lookout 1.4 units right and puts its idle animation half a loop out of
		// phase with the first.
		var lookOutX = lookout[(int)LookoutType.LOOKOUT_02].transform.position.x + 1.4f;
		
		var tempLookoutPos = lookout[(int)LookoutType.LOOKOUT_02].transform.position;
		tempLookoutPos.x = lookOutX;
		lookout[(int)LookoutType.LOOKOUT_02].transform.position = tempLookoutPos;
		
		lookout[(int)LookoutType.LOOKOUT_02].animation["Runner_Idle"].normalizedTime = lookout[(int)LookoutType.LOOKOUT_02].animation["Runner_Idle"].normalizedTime + 0.5f;
		
		InputMgr.instance.InputEnabled(false);
		
		InputMgr.instance.SetCinematicMode();
		
		currentTutorial		= Profile.Tutorial.TUT_FRAGMENTATION;
		assaultState		= AssaultState.INTRO;
		
		InputMgr.instance.TweeningBoundsEnabled(false);
		
		if (GlobalObj.instance.GetPanoramicAspect())
		{
			selectedCamData = tutCamData16_9;
		}
		else
		{
			selectedCamData = tutCamData4_3;
		}
		
		// Snaps to the first preset (time 0), then after one frame tweens to the second over four
		// text read times.
		InputMgr.instance.SetCurrentCam(selectedCamData[0], 0);
		
		yield return null;
		
		// Each check after a yield ends the coroutine once assaultState has left INTRO, which is
		// how a skip cuts the sequence short at whatever step it reached.
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[1], SceneDefs.g_TextReadTime * 4);
		
		yield return new WaitForSeconds(2.5f);
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		// Reloading stays off through the dialogue and is turned back on once the archer has been
		// initialized.
		SlingShot.instance.EnableReload(false);
		
		gunner = InitGunner(Rock.RockType.STANDARD_ROCK);
		
		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_ARCHER],LocMgr.GetText("#FRAGMENTATION_TUT_01"), true, true));
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_02],LocMgr.GetText("#FRAGMENTATION_TUT_02"), true, true, ConstData.instance.runnerColor));
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[2]);
		
		yield return StartCoroutine(SoldierTalk(gunner, 				LocMgr.GetText("#FRAGMENTATION_TUT_03"), true, true));
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[3]);
		
		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_ARCHER], LocMgr.GetText("#FRAGMENTATION_TUT_04"), true, true));
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_02], 	 LocMgr.GetText("#FRAGMENTATION_TUT_05"), true, true, ConstData.instance.runnerColor));
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[4]);
		
		// The archer lookout hides and its slot is cleared, so LookoutFlee later moves only the
		// second lookout.
		lookout[(int)LookoutType.LOOKOUT_ARCHER].StartHide(0);
		lookout[(int)LookoutType.LOOKOUT_ARCHER] = null;
		
		yield return new WaitForSeconds(0.75f);
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		Fortress.instance.InitializeArcher(0);
		SlingShot.instance.EnableReload(true);
		
		yield return new WaitForSeconds(0.33f);
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		Hand hand = SpawnHand(false);
		
		// The scripted hand is driven through handGO; without it the tutorial stops here.
		if (handGO == null)
			yield break;
		
		
		// Saves the sling range level and forces it to 1 for the scripted shot; it is restored
		// after the rock explodes, or by the skip.
		savedSlingRangeLevel = SaveData.instance.CurrentProfile().GetLevel((int)Profile.Upgrade.SLING_RANGE);
		SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, 1);
		
		hand.Press(0);
		
		Vector3 slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
		
		// The spring tween to 1 unit right of the sling centre takes 2 s, matching the wait that
		// follows.
		iTween.MoveTo(handGO, iTween.Hash("x", slingshotPos.x+1.0f, "y", slingshotPos.y, "z", 0.0f, "easeType", "spring", "time", 2.0f));
		
		yield return new WaitForSeconds(2.0f);
		
		if (assaultState != AssaultState.INTRO || handGO == null)
			yield break;
		
		// Polls every frame until the slingshot reports LOADED.
		while(SlingShot.instance.slingshotState != SlingshotState.LOADED)
		{
			yield return null;
			
			if (assaultState != AssaultState.INTRO)
				yield break;
		}
		
		// The skip button is disabled during the forced shot and switched back to PAUSE_SKIP
		// shortly after release.
		global::GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP_DISABLED);
		
		hand.Press(1);
		
		SlingShot.instance.StartKinematic(handGO.transform as Transform);
		
		slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;		
		
		// (0.55, -1) normalizes to about (0.482, -0.876); with fMaxSlingshotLength 2, the hand
		// target is about (0.96, -1.75) from the centre, a full pull down and to the right.
		var fDir = new Vector2(0.55f, -1);
		fDir.Normalize();
		
		var targetPos = (slingshotPos + (Vector3)fDir * SlingShot.instance.fMaxSlingshotLength);
		
		iTween.MoveTo(handGO, iTween.Hash("x", targetPos.x, "y", targetPos.y, "easeType", "easeOutQuad", "time", 1.0f));
		
		yield return new WaitForSeconds(1.33f);
		
		if (assaultState != AssaultState.INTRO || handGO == null)
			yield break;
		
		// Reseeding with 0 just before release makes the random draws that follow repeat in the
		// same order every run.
		Random.seed  = 0;
		hand.Release();
		
		// Force it to be a hit.
		var rock = (Rock)SlingShot.instance.GetRock().GetComponentInChildren(typeof(Rock));
		SlingShot.instance.forceLaunchBall = true;
		SlingShot.instance.OnSlingshotRelease();
		
		yield return new WaitForSeconds(0.33f);
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		// Enable the fast forward.
		global::GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP);
		
		if (handGO != null)
		{
			iTween.MoveTo(handGO, iTween.Hash("x", slingshotPos.x + 20.0f, "y", slingshotPos.y, "z", 0.0f, "time", 2.5f));
		}
		
		yield return new WaitForSeconds(1.2f);
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		
		// Saves profile level 0 and forces it to 2 before the attack call; it is restored together
		// with the sling range once the rock has exploded.
		bakArrowRangeMult = SaveData.instance.CurrentProfile().GetLevel(0);
		SaveData.instance.CurrentProfile().SetLevel(0, 2);
		
		// Force it to hit.
		InputMgr.instance.Attack(rock.trans.position, rock.gameObject);
		
		// Ends when the rock is destroyed (compares equal to null) or reaches EXPLODED.
		while(rock != null && rock.state != Rock.RockState.EXPLODED)
		{
			yield return null;
			
			if (assaultState != AssaultState.INTRO)
				yield break;
		}
		
		yield return new WaitForSeconds(0.33f);
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		// Resetting to -1 after restoring keeps FragmentationTutSkip from restoring the value
		// again.
		if (savedSlingRangeLevel >= 0)
		{
			SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE,savedSlingRangeLevel);
			savedSlingRangeLevel = -1;
		}
		
		if (bakArrowRangeMult >= 0)
		{	
			SaveData.instance.CurrentProfile().SetLevel(0,bakArrowRangeMult);
			bakArrowRangeMult = -1;
		}
		
		yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#FRAGMENTATION_TUT_06"), true));
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		yield return StartCoroutine(SoldierTalk(lookout[(int)LookoutType.LOOKOUT_02],	LocMgr.GetText("#FRAGMENTATION_TUT_07"), true, true, ConstData.instance.runnerColor));
		
		if (assaultState != AssaultState.INTRO)
			yield break;
		
		LookoutFlee();
		
		if (catapultObstacle)
			catapultObstacle.gameObject.SetActive(true);
		
		StopSpeech();
		
		GlobalObj.instance.HideInGameMsg();
		
		InputMgr.instance.SetGameMode();
		
		// Hands control back, then waits setCamTime for the move to the final preset before the
		// last INTRO check.
		InputMgr.instance.SetIntroFinalCam(selectedCamData[5]);
		
		yield return new WaitForSeconds(InputMgr.setCamTime);
		
		if (assaultState != AssaultState.INTRO)
			yield break;

		EnableFGCloudMgr(fgCloudMgrActive);
		
		Fortress.instance.PrincessPanic();
		
		// Completion reports the tutorial with false, whereas the skip path reports it with true;
		// RUN is set only after everything else is restored.
		currentTutorial = Profile.Tutorial.NOT_STARTED;
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_FRAGMENTATION, false);
		assaultState = AssaultState.RUN;
		
		DestroyHand();
	}
	
	/// <summary>
	/// Undoes every change the tutorial can make, whatever step it reached. Setting assaultState to
	/// RUN makes a still-running tutorial coroutine stop at its next INTRO check. The profile
	/// levels are restored only if their backups are not -1.
	/// </summary>
	public virtual void		FragmentationTutSkip()
	{
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_FRAGMENTATION, true);
		
		StopCoroutine("OnFragmentationTut");
		Fortress.instance.PrincessPanic();
		EnableFGCloudMgr(fgCloudMgrActive);
		
		if(catapultObstacle)
			catapultObstacle.SetActive(true);
		
		SlingShot.instance.EnableReload(true);
		InputMgr.instance.SetGameMode();
		
		// If the hand was dragging the sling (KINEMATIC), the pending shot is released with
		// stickyBall set.
		if (SlingShot.instance.slingshotState == SlingshotState.KINEMATIC)
		{
			SlingShot.instance.stickyBall = true;
			SlingShot.instance.OnSlingshotRelease();
		}
        
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();

        // hide any leftover hand
        DestroyHand();

		assaultState = AssaultState.RUN;
		currentTutorial = Profile.Tutorial.NOT_STARTED;
		SpawnSoldiers(true);
		
		// Forces the siege type to FORTRESS before switching to the final camera preset.
		Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;
		InputMgr.instance.SetIntroFinalCam(selectedCamData[5]);
		
		if (savedSlingRangeLevel >= 0)
		{
			SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE,savedSlingRangeLevel);
			savedSlingRangeLevel = -1;
		}
		
		if (bakArrowRangeMult >= 0)
		{	
			SaveData.instance.CurrentProfile().SetLevel(0,bakArrowRangeMult);
			bakArrowRangeMult = -1;
		}
		
		LookoutFlee();
		
		if (gunner)
			gunner.EndTalk();
	}
	
	/// <summary>
	/// Each lookout still present flees and its slot is cleared, so calling this again does nothing
	/// more.
	/// </summary>
	public virtual void		LookoutFlee()
	{
		for (var i = 0; i < (int)LookoutType.LOOKOUT_COUNT; i++)
		{
			if (lookout[i] != null)
			{
				lookout[i].StartFlee();
				lookout[i] = null;
			}
		}
	}
	
	/// <summary>
	/// No startup music here; StartFragmentationAssault calls SetInGameTheme after the tutorial.
	/// </summary>
	public override bool		PlayMusicOnStartup ()
	{
		return false;
	}
}

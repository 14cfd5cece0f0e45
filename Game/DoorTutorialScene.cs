/*
 * Runs the door-collapse tutorial scenes: in assault 20 an optional scripted intro with camera
 * moves, a scared gunner and archer dialogue, and in assault 21 a short dialogue played while
 * soldiers spawn. Assault20 and Assault21 start the Do* methods, which reset spawning and start
 * the tutorial. Only after that do they spawn soldiers and start the base assault. OnDoorTut and
 * DoorTutSkip share assaultState, currentTutorial, gunner and archer. A skip sets assaultState to
 * RUN, and the coroutine's checks after each wait then make it exit early.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DoorTutorialScene : AutumnScene
{
	// ==============================================
	// MEMBERS
	// ==============================================
	
	public bool chasmTut = true;
	
	// Cameras
	CustomCamData[] tutCamData4_3 = new CustomCamData[] {
														new CustomCamData("Tut_01_Cam", new Vector3(36.30594f, 13.05818f, -45.78875f), new Vector3(355f, 0, 0)),
														new CustomCamData("Tut_02_Cam", new Vector3(40.62529f, 12.06271f, -45.78875f), new Vector3(355, 0, 0)),
														new CustomCamData("Tut_03_Cam", new Vector3(33.50158f, 7.907735f, -38.71388f), new Vector3(354, 0, 0)),
														new CustomCamData("Tut_05_Cam", new Vector3(44.19458f, 11.74095f, -44.96815f), new Vector3(353.8776f, 350.6236f, 1.01424f)),
														new CustomCamData("Tut_06_Cam", new Vector3(26.02458f, 5.401102f, -110.2088f), new Vector3(355, 0, 0))
														};
	
	/// <summary>
	/// Same order as the 4:3 set: index 0 is the opening shot, 1 the gunner, 2 the scare, 3 the
	/// archer and 4 the final intro camera.
	/// </summary>
	CustomCamData[] tutCamData16_9 = new CustomCamData[] {
														new CustomCamData("Tut_01_Cam", new Vector3(36.30594f, 13.05818f, -45.78875f), new Vector3(355f, 0, 0)),
														new CustomCamData("Tut_02_Cam", new Vector3(40.46893f, 12.01618f, -32.81058f), new Vector3(354f, 0, 0)),
														new CustomCamData("Tut_03_Cam", new Vector3(33.50158f, 7.907735f, -38.71388f), new Vector3(354, 0, 0)),
														new CustomCamData("Tut_05_Cam", new Vector3(41.47114f, 11.25933f, -42.91744f), new Vector3(353.5125f, 353.7103f, 357.9833f)),
														new CustomCamData("Tut_06_Cam", new Vector3(19.02458f, 5.401102f, -110.2088f), new Vector3(355, 0, 0))
														};
	
	/// <summary>
	/// Assigned in OnDoorTut before its first yield, so it is already set once currentTutorial
	/// allows DoorTutSkip to read index 4.
	/// </summary>
	public CustomCamData[] selectedCamData;
	
	// Tutorial Characters
	Gunner gunner;
	/// <summary>
	/// Assigned partway through OnDoorTut, so DoorTutSkip checks it before ending the archer's
	/// talk.
	/// </summary>
	public Archer archer;
	
	// ==============================================
	// AUTUMN SCENE INTERFACE
	// ==============================================

	public override bool OnSceneReadySpawnVikings ()
	{
		// The assault methods below call SpawnSoldiers themselves.
		return false;
	}
	
	public override void OnSkipHit ()
	{
		// The skip only acts while the first door tutorial is running; OnDoorTut sets this value
		// on entry and switches it to MAIN_SHOOT_GUIDE when it ends.
		if (currentTutorial == Profile.Tutorial.DOOR_FIRST_COLLAPSE)
			DoorTutSkip();
	}
	
	public override IEnumerator Assault20 ()	// First Door Collapse
	{
		// Started separately so Assault20 returns at once while DoAssault20 waits on the tutorial.
		StartCoroutine(DoAssault20());
		yield break;
	}
	
	public virtual IEnumerator DoAssault20 ()	// First Door Collapse
	{
		assaultState = AssaultState.RUN;
		
		VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
		VikingSpawnPoint.instance.DisableAllPrefabs();
		
		// Tutorial
		if(chasmTut && sceneParam == 0)
		{
			// The tutorial plays only if it was not the last one shown and it is either forced or
			// the profile counter is 0 or less; with a counter of 1 and no force, control goes
			// straight to SpawnSoldiers.
			if(GlobalObj.instance.lastTutotial != (int)Profile.Tutorial.DOOR_FIRST_COLLAPSE)
			if(ConstData.instance.forceTutorial || 
			SaveData.instance.CurrentProfile().tutorial[(int)Profile.Tutorial.DOOR_FIRST_COLLAPSE] <= 0)
			{
				GlobalObj.instance.lastTutotial = (int)Profile.Tutorial.DOOR_FIRST_COLLAPSE;
				yield return StartCoroutine(OnDoorTut());
			}
			
			// Here soldiers spawn only after OnDoorTut has finished.
			SpawnSoldiers();
		}
		else
		{
			SpawnSoldiers();
		}
		
		SetInGameTheme();
		
		StartCoroutine(base.Assault20());
	}
	
	public override IEnumerator Assault21 ()	// Second Door Collapse
	{
		DoAssault21();
		yield break;
	}
	
	public virtual void DoAssault21 ()	// Second Door Collapse
	{
		assaultState = AssaultState.RUN;
		
		VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
		VikingSpawnPoint.instance.DisableAllPrefabs();
				
		// This dialogue has no profile check and runs alongside the spawning below.
		StartCoroutine(OnDoor02Tut());
		
		SpawnSoldiers();
		StartCoroutine(base.Assault21());
	}
	
	public virtual void ReleaseGunner ()
	{
		// Turns reload back on after OnDoorTut disabled it, and clears the gunner so a second call
		// only re-enables reload.
		SlingShot.instance.EnableReload(true);
		if (gunner != null)
		{
			if (gunner.state == Gunner.GunnerState.SCARE)
				gunner.StartGotoRock();
			gunner = null;
		}
	}
	
	// ==============================================
	// DENMARK: W00 TUTORIAL
	// ==============================================
	
	public virtual IEnumerator OnDoorTut ()
	{
		// Paired with RestoreImprovement, called at the end of this coroutine or in DoorTutSkip.
		BackupImprovement();
		SaveData.instance.CurrentProfile().SetLevel(7, 0);
		SlingShot.instance.EnableReload(false);
		currentTutorial = Profile.Tutorial.DOOR_FIRST_COLLAPSE;
		assaultState = AssaultState.INTRO;
		InputMgr.instance.TweeningBoundsEnabled(false);
		// Tutorial Cameras		
		if(GlobalObj.instance.GetPanoramicAspect())
			selectedCamData = tutCamData16_9;
		else	// Default aspect 4:3
			selectedCamData = tutCamData4_3;
		InputMgr.instance.SetCurrentCam(selectedCamData[0]);
		InputMgr.instance.SetCinematicMode();
		InputMgr.instance.InputEnabled(false);
		
		SpawnArchers();
		
		// GUNNER SCARE
		yield return new WaitForSeconds(1.0f);
		// Each check after a wait exits if a skip has already set assaultState to RUN, so the
		// coroutine does not override the skip's camera and input settings.
		if(assaultState != AssaultState.INTRO) yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[1], 1.5f);
		gunner = InitGunner(Rock.RockType.STANDARD_ROCK);
		
		yield return StartCoroutine(GunnerTalk(LocMgr.GetText("#DOOR01_TUT_01"), true));
		if(assaultState != AssaultState.INTRO) yield break;
		
		// Polls once per frame until the gunner reaches the state where the scare can begin.
		while(gunner.state != Gunner.GunnerState.WAIT_FOR_SLINGSHOT)
		{
			yield return null;
			if(assaultState != AssaultState.INTRO) yield break;
		}
		
		gunner.gameObject.SetActive(true);
		StartCoroutine(gunner.StartScare());
		AudioMgr.instance.ForcePlayClip(SoundType.RUNNER_SCARE);
		
		GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#DOOR01_TUT_02"), true, ConstData.instance.gunnerColor);
		yield return new WaitForSeconds(1.0f);
		if(assaultState != AssaultState.INTRO) yield break;
		
		InputMgr.instance.SetCurrentCam(selectedCamData[2], 1f, "spring");
		// Waits the text read time plus 0.5 seconds, or less if the player touches the screen.
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime + 0.5f));
		if(assaultState != AssaultState.INTRO) yield break;
			
		archer = Fortress.instance.GetArcher(0);
		archer.FaceRight();
		InputMgr.instance.SetCurrentCam(selectedCamData[3], 1.5f);
		yield return StartCoroutine(SoldierTalk(archer, LocMgr.GetText("#DOOR01_TUT_03"), true, true));

		if(assaultState != AssaultState.INTRO) yield break;
		
		StartSpeech(SoundType.SOLDIER_SPEECH_02);
		GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#DOOR01_TUT_04"), true, ConstData.instance.gunnerColor);
		
		RestoreImprovement();

		Fortress.instance.GetArcher(0).FaceLeft();
		InputMgr.instance.SetGameMode();
		InputMgr.instance.SetIntroFinalCam(selectedCamData[4]);
		// Waits for whichever is longer, the text read time or the camera move, so the final
		// camera arrives before control returns.
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(Mathf.Max(SceneDefs.g_TextReadTime, InputMgr.setCamTime)));
		
		ReleaseGunner();

		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		InputMgr.instance.TweeningBoundsEnabled(true);
		InputMgr.instance.InputEnabled(true);
		currentTutorial = Profile.Tutorial.MAIN_SHOOT_GUIDE;
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.DOOR_FIRST_COLLAPSE, false);
		assaultState = AssaultState.RUN;
	}
	
	public virtual void DoorTutSkip ()
	{
		if(archer) archer.EndTalk();
		
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.DOOR_FIRST_COLLAPSE, true);
		// The assaultState set below is what makes a running OnDoorTut exit at its next check.
		StopCoroutine("OnDoorTut");
		RestoreImprovement();
		ReleaseGunner();
					
		Fortress.instance.GetArcher(0).FaceLeft();
		InputMgr.instance.SetIntroFinalCam(selectedCamData[4]);
		InputMgr.instance.SetGameMode();
		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		assaultState = AssaultState.RUN;
		currentTutorial = Profile.Tutorial.MAIN_SHOOT_GUIDE;
	}
	
	public virtual IEnumerator OnDoor02Tut ()
	{
		// Gives the assault three seconds to start before the gunner and archer lines play in
		// turn.
		yield return new WaitForSeconds(3.0f);
		
		yield return StartCoroutine(GunnerTalk(LocMgr.GetText("#DOOR02_TUT_01"), true));
		yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#DOOR02_TUT_02"), true));
				
		StopSpeech();
		SetInGameTheme();
		GlobalObj.instance.HideInGameMsg();
	}
	
	public override bool PlayMusicOnStartup ()
	{
		// Music starts later, when the assault methods call SetInGameTheme.
		return false;
	}
}

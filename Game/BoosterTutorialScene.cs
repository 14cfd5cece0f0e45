/// <summary>
/// Runs an optional booster tutorial before the third assault and then continues into the normal
/// assault. Assault03 starts DoAssault03, which checks the booster manager and profile state and
/// may run OnBoosterTut before spawning soldiers and calling the base Assault03. OnBoosterTut moves
/// a hand pointer to the booster manager, shows two princess lines, opens and closes the booster
/// spread, then sets the camera, re-enables input and records the tutorial. The tutorial and
/// BoosterTutSkip share assaultState: the skip sets RUN, and the tutorial checks for INTRO after
/// every wait and stops once it no longer holds.
/// </summary>
[System.Serializable]
public class BoosterTutorialScene : SpringScene
{
	public bool boosterTut;
	
	CustomCamData[] tutCamData4_3;
	
	CustomCamData[] tutCamData16_9;
	
	/// <summary>
	/// Chosen by aspect ratio in OnBoosterTut; BoosterTutSkip reads element 0, and OnSkipHit only
	/// calls it after OnBoosterTut has set currentTutorial to BOOSTER and filled this field.
	/// </summary>
	CustomCamData[] selectedCamData;
	
	public BoosterTutorialScene():
		base()
	{
		boosterTut = true;
		tutCamData4_3 = new CustomCamData[]{new CustomCamData("Tut_01_Cam", new UnityEngine.Vector3(24.87653f, -4.222164f, -132.6846f), new UnityEngine.Vector3(355.1173f, (float)(0), (float)(0)))};
		tutCamData16_9 = new CustomCamData[]{new CustomCamData("Tut_01_Cam", new UnityEngine.Vector3(24.87653f, -4.222164f, -132.6846f), new UnityEngine.Vector3(355.1173f, (float)(0), (float)(0)))};
	}
	
	public override bool OnSceneReadySpawnVikings()
	{
		return false;
	}
	
	public override void OnSkipHit()
	{
		Profile.Tutorial tutorial = currentTutorial;
		if (tutorial == Profile.Tutorial.BOOSTER)
		{
			BoosterTutSkip();
			return;
		}
	}
	
	public override System.Collections.IEnumerator Assault03()
	{
		// Returns an empty enumerator at once, so a caller that yields on Assault03 continues
		// without waiting for the tutorial.
		StartCoroutine_Auto(DoAssault03());
		return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
	}
	
	public virtual System.Collections.IEnumerator DoAssault03()
	{
		assaultState = AssaultState.RUN;
		VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
		VikingSpawnPoint.instance.DisableAllPrefabs();
		// Every check must pass, and then one of the two inner checks. Setting lastTutotial to 23
		// below stops a later run of this method from starting the tutorial again.
		if (boosterTut && GlobalObj.instance.boosterMgr && GlobalObj.instance.boosterMgr.ShowEnabled() && SaveData.instance.CurrentProfile().GetProperty(7) <= 0 && GlobalObj.instance.lastTutotial != 23)
		{
			if (ConstData.instance.forceTutorial || SaveData.instance.CurrentProfile().tutorial[23] <= 0)
			{
				GlobalObj.instance.lastTutotial = 23;
				yield return StartCoroutine(OnBoosterTut());
			}
		}
		SetInGameTheme();
		SpawnSoldiers(true);
		// The base assault starts only after the tutorial coroutine has finished or stopped early.
		StartCoroutine_Auto(base.Assault03());
	}
	
	public virtual UnityEngine.Vector3 ComputeBoosterMgrPosition()
	{
		// OnBoosterTut uses this position as the hand's move target.
		return GlobalObj.instance.boosterMgr.transform.position;
	}
	
	public virtual System.Collections.IEnumerator OnBoosterTut()
	{
		currentTutorial = Profile.Tutorial.BOOSTER;
		assaultState = AssaultState.INTRO;
		if (GlobalObj.instance.GetPanoramicAspect())
		{
			selectedCamData = tutCamData16_9;
		}
		else
		{
			selectedCamData = tutCamData4_3;
		}
		InputMgr.instance.SetCinematicMode(false);
		GlobalObj.instance.ShowBoosterMgr(true);
		// Both spread flags stay set until the tutorial finishes, or until BoosterTutSkip clears
		// them.
		GlobalObj.instance.boosterMgr.disabledSpread = true;
		GlobalObj.instance.boosterMgr.inGameBoosterDisabledSpread = true;
		InputMgr.instance.InputEnabled(false);
		yield return new UnityEngine.WaitForSeconds(1.5f);
		if (assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		Hand hand = GlobalObj.instance.SpawnHand(false);
		UnityEngine.GameObject handGO = hand.transform.parent.gameObject;
		if (handGO == null)
		{
			yield break;
		}
		// Turns the local point (0, -7, 1) of the HUD root into world space as the hand's starting
		// position.
		UnityEngine.Vector3 initPos = GlobalObj.instance.hudRoot.transform.TransformPoint(new UnityEngine.Vector3((float)(0), -7f, 1f));
		handGO.transform.position = initPos;
		hand.Idle();
		UnityEngine.Vector3 worldPos = ComputeBoosterMgrPosition();
		// Moves the hand over one second to the booster manager, offset by one unit on z.
		iTween.MoveTo(handGO, new Boo.Lang.Hash() { { "x", worldPos.x }, { "y", worldPos.y }, { "z", (worldPos.z - 1f) }, { "easeType", "spring" }, { "time", 1f } });
		yield return new UnityEngine.WaitForSeconds(1f);
		if (assaultState != AssaultState.INTRO || handGO == null)
		{
			yield break;
		}
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#INGAME_BOOSTER_TUT_01"), true, false));
		if (assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		hand.ClickLoop(1f);
		yield return StartCoroutine(Util.WaitForRealTime(hand.ClickLoopDuration()));
		if (assaultState != AssaultState.INTRO || handGO == null)
		{
			yield break;
		}
		hand.Idle();
		GlobalObj.instance.boosterMgr.SetPauseTime(false);
		GlobalObj.instance.boosterMgr.StartSpreadOut();
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#INGAME_BOOSTER_TUT_02"), true, false));
		if (assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		// Closes the spread that was opened above and pauses the booster timer again before
		// control goes back to the game.
		GlobalObj.instance.boosterMgr.StartSpreadIn();
		GlobalObj.instance.boosterMgr.SetPauseTime(true);
		GlobalObj.instance.DestroyHand();
		InputMgr.instance.SetGameMode();
		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		InputMgr.instance.SetIntroFinalCam(selectedCamData[0]);
		// The spread flags and input are restored only after this wait, and only if nothing
		// skipped the tutorial in the meantime.
		yield return new UnityEngine.WaitForSeconds(1f);
		if (assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		GlobalObj.instance.boosterMgr.disabledSpread = false;
		GlobalObj.instance.boosterMgr.inGameBoosterDisabledSpread = false;
		InputMgr.instance.InputEnabled(true);
		currentTutorial = Profile.Tutorial.BOOSTER_STAGE_1_COMPLETED;
		// Records the tutorial with false; BoosterTutSkip records the same tutorial with true.
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.BOOSTER, false);
		assaultState = AssaultState.RUN;
	}
	
	public virtual void BoosterTutSkip()
	{
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.BOOSTER, true);
		GlobalObj.instance.boosterMgr.StartSpreadIn();
		GlobalObj.instance.boosterMgr.disabledSpread = false;
		GlobalObj.instance.boosterMgr.SetPauseTime(true);
		GlobalObj.instance.boosterMgr.inGameBoosterDisabledSpread = false;
		StopCoroutine("OnBoosterTut");
		InputMgr.instance.SetGameMode();
		InputMgr.instance.InputEnabled(true);
		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		GlobalObj.instance.DestroyHand();
		assaultState = AssaultState.RUN;
		currentTutorial = Profile.Tutorial.BOOSTER_STAGE_1_COMPLETED;
		InputMgr.instance.SetIntroFinalCam(selectedCamData[0]);
	}
	
	public override bool PlayMusicOnStartup()
	{
		return false;
	}
}

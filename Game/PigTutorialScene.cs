/*
 * Runs a scripted tutorial that introduces the pig rock before the normal assault begins.
 * Assault13 sets the rock list and, when the tutorial is due, waits for OnPigTut to finish before
 * spawning soldiers and starting the base assault. OnPigTut plays lookout and gunner dialogue,
 * moves the camera, spawns a wave, and has a hand sprite pull and release the slingshot. ForceRun
 * and ForceKill then drive the launched pig. After every wait the sequence exits once assaultState
 * is no longer INTRO, so PigTutSkip (reached through OnSkipHit) ends it by setting RUN and undoing
 * the temporary changes the tutorial made.
 */
using UnityEngine;
using System;
using Boo.Lang;
using System.Collections;
using System.Collections.Generic;

[Serializable]
public class PigTutorialScene : SpringScene
{
	override public void Awake() {
		// InitTransientStats runs only after base.Awake has finished its own setup.
		base.Awake();
		this.InitTransientStats();
		return;
	}

	override public bool OnSceneReadySpawnVikings() {
		// Vikings are not spawned when the scene is ready; in the tutorial the attackers come from
		// InitWave.
		return (false);
	}

	override public void OnSkipHit() {
		// Skip presses outside the pig tutorial are ignored. currentTutorial is set only after
		// selectedCamData is chosen, so PigTutSkip can rely on that array.
		if (this.currentTutorial == Profile.Tutorial.PIG_TUT) {
			this.PigTutSkip();
		}
		return;
	}

	override public IEnumerator Assault13() {
		// With SEQUENCE_LOOP the pig rock is served first, then four standard rocks, then the
		// order repeats.
		RockData[] rockDataList = new RockData[5] {
			new RockData(Rock.RockType.PIG_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0),
			new RockData(Rock.RockType.STANDARD_ROCK, 0)
		};
		this.SetRockDataList(rockDataList, ListChangeMode.SEQUENCE_LOOP);
		this.assaultState = AssaultState.RUN;
		VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
		VikingSpawnPoint.instance.DisableAllPrefabs();
		// The tutorial runs only when pigTut is set, it was not the last tutorial shown, and it is
		// either forced or the profile's tutorial entry at index 16 is zero or less. Recording
		// lastTutotial first stops it from replaying in the same session.
		if (this.pigTut && GlobalObj.instance.lastTutotial != (int)Profile.Tutorial.PIG_TUT && (ConstData.instance.forceTutorial || SaveData.instance.CurrentProfile().tutorial[16] <= 0)) {
			GlobalObj.instance.lastTutotial = (int)Profile.Tutorial.PIG_TUT;
			yield return this.StartCoroutine(this.OnPigTut());
		}
		this.SpawnSoldiers(true);
		this.SetInGameTheme();
		// The base assault is started as its own coroutine and not yielded, so this coroutine
		// returns while the assault keeps running.
		this.StartCoroutine(base.Assault13());
	}

	virtual public void ReleaseGunner() {
		// Clearing the field makes a second call a no-op, so both the skip path and the normal
		// ending can call this.
		if (gunner != null) {
			gunner.ResetWaitStill();
			gunner = null;
		}
		return;
	}

	virtual public void InitWave() {
		// The cast truncates, so (int)2.5f gives a wave count of 2.
		float warriorCount = 2.5f;
		this.wave = WaveSpawner.instance.SpawnWarriorWave(new WaveSpawner.WaveData((int)warriorCount, 2, 2, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, 3f, 0f, SceneDefs.g_TextReadTime, 0f));
	}

	virtual public void WaveRetreat() {
		// Only living vikings are sent back, at speed 7. Setting wave to null afterwards means
		// repeated calls do nothing.
		if (this.wave != null) {
			for (int i = 0; i < this.wave.objects.Length; i++) {
				if (this.wave.objects[i] != null) {
					Viking viking = this.wave.objects[i] as Viking;
					if (viking != null && viking.IsAlive()) {
						viking.MovSpeed = 7f;
						viking.OrderRetreat();
					}
				}
			}
			this.wave = null;
		}
		return;
	}

	virtual public IEnumerator ForceRun(Pig pig) {
		yield return new WaitForSeconds(3.5f);
		// After 3.5 s the pig is made to run only if the intro is still playing, the pig exists
		// and it is not already running.
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		if (pig != null && pig.pigState != Pig.PigState.RUN) {
			pig.StartRun();
		}
	}

	virtual public bool ValidChar(ColObject obj) {
		Viking viking = obj as Viking;
		// Accepts only living vikings whose x is greater than the current g_TestPig's x. It reads
		// the static field, so g_TestPig must be set before any search uses this filter.
		return (viking != null && viking.IsAlive() && viking.transform.position.x > PigTutorialScene.g_TestPig.transform.position.x);
	}

	virtual public IEnumerator ForceKill(Pig pig) {
		// Storing the pig in the static field is what allows ValidChar to compare positions
		// against it. If pig is null, the loop never runs.
		PigTutorialScene.g_TestPig = pig;
		while (PigTutorialScene.g_TestPig != null) {
			// Each frame, searches within 20 units of the pig's x for a valid viking and makes the
			// pig attack it. The loop ends when g_TestPig is cleared, either here when the intro
			// ends, in PigTutSkip, or at the end of OnPigTut.
			Character character = (Character)Util.FindCharNearby(PigTutorialScene.g_TestPig.transform.position.x, 20f, this.ValidChar);
			if (character != null) {
				pig.OnAttackChar(character);
			}
			yield return null;
			if (this.assaultState != AssaultState.INTRO) {
				PigTutorialScene.g_TestPig = null;
				yield break;
			}
		}
	}

	public virtual IEnumerator OnPigTut() {
		// Seeding with 0 makes the random draws that follow repeat in the same order on every run.
		// BackupStats is paired with RestoreStats on both the normal exit and the skip.
		UnityEngine.Random.seed = 0;
		this.BackupStats();
		GameObject lookoutObj = UnityEngine.Object.Instantiate(this.lookOutPrefab) as GameObject;
		this.lookout = lookoutObj.transform.GetChild(0).gameObject.GetComponent(typeof(Lookout)) as Lookout;
		// Without a Lookout component on the prefab's first child, the tutorial ends right away
		// while assaultState is unchanged.
		if (this.lookout == null) {
			yield break;
		}
		this.lookout.StartAlert();
		// Picks one of the two six-entry camera sets by aspect ratio. Indices 0 to 5 are used
		// below and by PigTutSkip.
		if (GlobalObj.instance.GetPanoramicAspect()) {
			this.selectedCamData = this.pigCamData16_9;
		} else {
			this.selectedCamData = this.pigCamData4_3;
		}
		InputMgr.instance.SetCurrentCam(this.selectedCamData[0], 0f);
		this.currentTutorial = Profile.Tutorial.PIG_TUT;
		// From this point, every step after a wait checks for INTRO. Anything that changes
		// assaultState ends the sequence at its next check.
		this.assaultState = AssaultState.INTRO;
		InputMgr.instance.TweeningBoundsEnabled(false);
		SlingShot.instance.EnableReload(false);
		Fortress.instance.PrincessIdle();
		InputMgr.instance.SetCinematicMode();
		// Player input stays disabled during the intro and comes back only through SetGameMode, at
		// the end or on skip.
		InputMgr.instance.InputEnabled(false);
		yield return new WaitForSeconds(1.5f);
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		this.lookout.StartAlert();
		this.gunner = this.InitGunner(Rock.RockType.PIG_ROCK);
		InputMgr.instance.SetCurrentCam(this.selectedCamData[0], 3f);
		yield return this.StartCoroutine(Util.WaitForSecondsOrTouch(2f));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		this.lookout.FaceRight();
		yield return this.StartCoroutine(Util.WaitForSecondsOrTouch(1f));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		yield return this.StartCoroutine(this.SoldierTalk(this.lookout, LocMgr.GetText("#PIG_TUT_01"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		InputMgr.instance.SetCurrentCam(this.selectedCamData[1], 1.5f);
		yield return new WaitForSeconds(1f);
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		yield return this.StartCoroutine(this.SoldierTalk(this.gunner, LocMgr.GetText("#PIG_TUT_02"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		yield return this.StartCoroutine(this.SoldierTalk(this.lookout, LocMgr.GetText("#PIG_TUT_03"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		// The viking wave is spawned mid-dialogue so it is already approaching when the demo shot
		// is fired.
		this.InitWave();
		yield return this.StartCoroutine(this.SoldierTalk(this.gunner, LocMgr.GetText("#PIG_TUT_04"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		yield return this.StartCoroutine(this.SoldierTalk(this.lookout, LocMgr.GetText("#PIG_TUT_05"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		Fortress.instance.PrincessToPanic();
		InputMgr.instance.SetCurrentCam(this.selectedCamData[2]);
		yield return this.StartCoroutine(this.SoldierTalk(this.lookout, LocMgr.GetText("#PIG_TUT_05b"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		if (this.lookout != null) {
			this.lookout.EndTalk();
		}
		yield return this.StartCoroutine(this.SoldierTalk(this.gunner, LocMgr.GetText("#PIG_TUT_06"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		InputMgr.instance.SetCurrentCam(this.selectedCamData[3]);
		this.gunner.standStillAfterReload = true;
		SlingShot.instance.EnableReload(true);
		Hand hand = this.SpawnHand(false);
		// SpawnHand is expected to set handGO. If it is missing, the tutorial stops here.
		if (this.handGO == null) {
			yield break;
		}
		// The sling range upgrade is forced to level 1 for the scripted shot, and the old level is
		// kept. A value of -1 means there is nothing to restore.
		this.savedSlingRangeLevel = SaveData.instance.CurrentProfile().GetLevel((int)Profile.Upgrade.SLING_RANGE);
		SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, 1);
		hand.Press(0f);
		Vector3 slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
		iTween.MoveTo(this.handGO, new Hash {
			{ "x", slingshotPos.x + 1f },
			{ "y", slingshotPos.y },
			{ "z", 0f },
			{ "easeType", "spring" },
			{ "time", 2f }
		});
		yield return new WaitForSeconds(3.5f);
		if (this.assaultState != AssaultState.INTRO || this.handGO == null) {
			yield break;
		}
		// Polls each frame until the sling is loaded, and still stops if the intro is interrupted.
		while (SlingShot.instance.slingshotState != SlingshotState.LOADED) {
			yield return null;
			if (this.assaultState != AssaultState.INTRO) {
				yield break;
			}
		}
		// While the hand drags the sling, the pause button runs in a mode without skip. The mode
		// returns to PAUSE_SKIP after the release.
		GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP_DISABLED);
		hand.Press(1f);
		SlingShot.instance.StartKinematic(this.handGO.transform);
		slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
		Vector2 dir = new Vector2(1f, -1f);
		dir = dir.normalized;
		// Pulls down and to the right to 85% of the maximum length. For example, with
		// fMaxSlingshotLength 4 the normalized direction (0.707, -0.707) times 3.4 gives an offset
		// of about (2.40, -2.40) from the sling center.
		Vector2 targetPos = slingshotPos + (Vector3)(dir * SlingShot.instance.fMaxSlingshotLength * 0.85f);
		iTween.MoveTo(this.handGO, new Hash {
			{ "x", targetPos.x },
			{ "y", targetPos.y },
			{ "easeType", "easeOutQuad" },
			{ "time", 1f }
		});
		yield return new WaitForSeconds(1.5f);
		if (this.assaultState != AssaultState.INTRO || this.handGO == null) {
			yield break;
		}
		// A second fixed seed makes the launch and the pig's behaviour after it repeat the same
		// way.
		UnityEngine.Random.seed = 2;
		hand.Release();
		// The pig is taken from the loaded rock before the release. ForceRun and ForceKill both
		// tolerate a null pig.
		Pig pig = SlingShot.instance.GetRock().GetComponentInChildren(typeof(Pig)) as Pig;
		this.StartCoroutine(this.ForceRun(pig));
		this.StartCoroutine(this.ForceKill(pig));
		// forceLaunchBall is set before OnSlingshotRelease so the release launches the rock.
		SlingShot.instance.forceLaunchBall = true;
		SlingShot.instance.OnSlingshotRelease();
		yield return new WaitForSeconds(0.33f);
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		// Restores the saved sling range level once, then clears the marker so PigTutSkip does not
		// apply it a second time.
		if (this.savedSlingRangeLevel >= 0) {
			SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, this.savedSlingRangeLevel);
			this.savedSlingRangeLevel = -1;
		}
		GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP);
		if (this.handGO != null) {
			iTween.MoveTo(this.handGO, new Hash {
				{ "x", slingshotPos.x + 20f },
				{ "y", slingshotPos.y },
				{ "z", 0f },
				{ "time", 2.5f }
			});
		}
		if (this.lookout == null) {
			yield break;
		}
		this.lookout.FaceLeft();
		yield return this.StartCoroutine(this.SoldierTalk(this.lookout, LocMgr.GetText("#PIG_TUT_07"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		yield return this.StartCoroutine(this.SoldierTalk(this.gunner, LocMgr.GetText("#PIG_TUT_08"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		this.DestroyHand();
		yield return this.StartCoroutine(this.SoldierTalk(this.lookout, LocMgr.GetText("#PIG_TUT_09"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		yield return this.StartCoroutine(this.SoldierTalk(this.lookout, LocMgr.GetText("#PIG_TUT_10"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		yield return this.StartCoroutine(this.SoldierTalk(this.gunner, LocMgr.GetText("#PIG_TUT_11"), true, true));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		InputMgr.instance.SetCurrentCam(this.selectedCamData[4]);
		yield return this.StartCoroutine(this.PrincessTalk(LocMgr.GetText("#PIG_TUT_12"), true, false));
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		// Sets the final camera and releases the actors. Clearing g_TestPig also ends the
		// ForceKill loop.
		InputMgr.instance.SetIntroFinalCam(this.selectedCamData[5]);
		this.lookout.StartHide(0f);
		this.ReleaseGunner();
		PigTutorialScene.g_TestPig = null;
		this.StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		InputMgr.instance.SetGameMode();
		// Waits for the camera move to finish before the tutorial is marked done and the assault
		// switches to RUN.
		yield return new WaitForSeconds(InputMgr.setCamTime);
		if (this.assaultState != AssaultState.INTRO) {
			yield break;
		}
		this.currentTutorial = Profile.Tutorial.NONE;
		// The second argument is false on normal completion here and true in PigTutSkip.
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.PIG_TUT, false);
		this.assaultState = AssaultState.RUN;
		this.RestoreStats();
	}

	public virtual void PigTutSkip() {
		PigTutorialScene.g_TestPig = null;
		if (this.lookout != null) {
			this.lookout.EndTalk();
		}
		if (this.gunner != null) {
			this.gunner.EndTalk();
		}
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.PIG_TUT, true);
		// Setting assaultState to RUN further down also makes any running tutorial step leave at
		// its next INTRO check.
		this.StopCoroutine("OnPigTut");
		this.RestoreStats();
		Fortress.instance.PrincessPanic();
		this.WaveRetreat();
		SlingShot.instance.EnableReload(true);
		this.ReleaseGunner();
		InputMgr.instance.SetGameMode();
		// If the hand is still dragging the sling, the rock is released with stickyBall set so the
		// sling is not left held.
		if (SlingShot.instance.slingshotState == SlingshotState.KINEMATIC) {
			SlingShot.instance.stickyBall = true;
			SlingShot.instance.OnSlingshotRelease();
		}
		this.StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		this.DestroyHand();
		this.assaultState = AssaultState.RUN;
		this.currentTutorial = Profile.Tutorial.NONE;
		this.SpawnSoldiers(true);
		Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;
		// selectedCamData is assigned before currentTutorial becomes PIG_TUT, so index 5 exists
		// whenever OnSkipHit calls this.
		InputMgr.instance.SetIntroFinalCam(this.selectedCamData[5]);
		if (this.savedSlingRangeLevel >= 0) {
			SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, this.savedSlingRangeLevel);
			this.savedSlingRangeLevel = -1;
		}
		this.LookoutFlee();
		return;
	}

	virtual public void LookoutFlee() {
		if (this.lookout != null) {
			// Clearing the reference stops later calls from acting on the fleeing lookout.
			this.lookout.StartFlee();
			this.lookout = null;
		}
		return;
	}

	override public bool PlayMusicOnStartup() {
		// Music is not started with the scene. Assault13 calls SetInGameTheme once the tutorial is
		// over or skipped.
		return (false);
	}

	// ============================================================================================
	// internal stuff
	// ============================================================================================
	public PigTutorialScene() {
		this.pigTut = true;
		this.savedSlingRangeLevel = -1;
		// The two camera sets hold the same shot names. Some entries differ in position between
		// the 4:3 and 16:9 layouts.
		this.pigCamData4_3 = new CustomCamData[6] {
			new CustomCamData("Pig_Tut_01_Cam", new Vector3(30.78099f, 7.617597f, -65.37657f), new Vector3(355f, 0f, 0f)),
			new CustomCamData("Pig_Tut_02_Cam", new Vector3(42.16687f, 7.887249f, -56.65736f), new Vector3(354.4646f, 353.976f, 0.1263452f)),
			new CustomCamData("Pig_Tut_03_Cam", new Vector3(43.85337f, 10.458998f, -82.4592f), new Vector3(355f, 0f, 0f)),
			new CustomCamData("Pig_Tut_04_Cam", new Vector3(37.51195f, 5.174556f, -124.366f), new Vector3(353.4089f, 353.6577f, 0.2168889f)),
			new CustomCamData("Pig_Tut_05_Cam", new Vector3(31.97901f, 8.442383f, -112.366f), new Vector3(355f, 0f, 0f)),
			new CustomCamData("Pig_Tut_06_Cam", new Vector3(30.97901f, 8.442383f, -80.366f), new Vector3(355f, 0f, 0f))
		};
		this.pigCamData16_9 = new CustomCamData[6] {
			new CustomCamData("Pig_Tut_01_Cam", new Vector3(24.78099f, 7.617597f, -65.37657f), new Vector3(355f, 0f, 0f)),
			new CustomCamData("Pig_Tut_02_Cam", new Vector3(42.16687f, 7.887249f, -56.65736f), new Vector3(354.4646f, 353.976f, 0.1263452f)),
			new CustomCamData("Pig_Tut_03_Cam", new Vector3(37.85337f, 10.458998f, -82.4592f), new Vector3(355f, 0f, 0f)),
			new CustomCamData("Pig_Tut_04_Cam", new Vector3(33.51195f, 5.174556f, -102.366f), new Vector3(353.4089f, 353.6577f, 0.2168889f)),
			new CustomCamData("Pig_Tut_05_Cam", new Vector3(22.97901f, 8.442383f, -112.366f), new Vector3(355f, 0f, 0f)),
			new CustomCamData("Pig_Tut_06_Cam", new Vector3(23.97901f, 8.442383f, -80.366f), new Vector3(355f, 0f, 0f))
		};
		return;
	}

	/// <summary>
	/// Gates the tutorial in Assault13. The constructor sets it to true.
	/// </summary>
	public bool pigTut;
	private CustomCamData[] pigCamData4_3;
	private CustomCamData[] pigCamData16_9;
	public CustomCamData[] selectedCamData;
	/// <summary>
	/// Holds the sling range level saved during the tutorial, or -1 when nothing needs restoring.
	/// </summary>
	private int savedSlingRangeLevel;
	public Lookout lookout;
	public GameObject lookOutPrefab;
	public Gunner gunner;
	public WarriorWave wave;
	/// <summary>
	/// Static and not serialized. It holds the pig that ForceKill is driving so the ValidChar
	/// filter can read its position.
	/// </summary>
	[NonSerialized]
	public static Pig g_TestPig;
}

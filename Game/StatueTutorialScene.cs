/*
 * Runs a scripted tutorial before assault 26: a gunner and the princess explain, through dialogue
 * and camera moves, how a statue rock thrown from the slingshot crushes a small viking wave, and
 * then the inherited assault starts. Assault26 starts DoAssault26, which runs OnStatueTut only
 * when the tutorial is enabled, was not the last one shown, and is either forced or not yet
 * completed in the profile. OnStatueTut checks assaultState after every wait and stops once it is
 * no longer INTRO, which is how StatueTutSkip, reached through OnSkipHit, cuts it short. The wave,
 * gunner, rock and recorder fields are shared between the tutorial coroutine, the skip path and
 * the playback callbacks OnRecordPlayback and OnCrush.
 */
using UnityEngine;
using Boo.Lang;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class StatueTutorialScene : SpringScene
{
	public bool statueTut = true;

	public AnimationClip clip;

	public RecordAnimation.RecordMode recordMode = RecordAnimation.RecordMode.PLAYBACK;

	/// <summary>
	/// Camera shots in the order the tutorial uses them: 0 opening, 1 pan, 2 and 3 dialogue shots,
	/// 4 the final shot handed to SetIntroFinalCam. OnStatueTut copies one of the two sets into
	/// selectedCamData.
	/// </summary>
	private CustomCamData[] tutCamData4_3;

	private CustomCamData[] tutCamData16_9;

	private CustomCamData[] selectedCamData;

	/// <summary>
	/// Holds the profile's SLING_RANGE level while the tutorial forces it to 0; -1 means nothing is
	/// saved, so the level is restored at most once, by the normal end or by the skip.
	/// </summary>
	private int savedSlingRangeLevel = -1;

	private WarriorWave wave;

	private Gunner gunner;

	private Rock rock;

	private RecordAnimation recorder;

	public StatueTutorialScene()
	{
		this.tutCamData4_3 = new CustomCamData[5]
		{
			new CustomCamData("Tut_01_Cam", new Vector3(28.74765f, 8.426025f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
			new CustomCamData("Tut_02_Cam", new Vector3(41.69184f, 8.477194f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
			new CustomCamData("Tut_03_Cam", new Vector3(43.03714f, 4.311132f, -85.17789f), new Vector3(351.5811f, 357.8869f, 359.6397f)),
			new CustomCamData("Tut_04_Cam", new Vector3(30.03147f, 1.25284f, -112.3624f), new Vector3(351.5811f, 358.2696f, 359.7474f)),
			new CustomCamData("Tut_05_Cam", new Vector3(28.0266f, 5.796116f, -97.43052f), new Vector3(355f, 0f, 0f))
		};
		// Same shots as the 4:3 set, except Tut_04 and Tut_05, which sit 4 units further left on
		// x.
		this.tutCamData16_9 = new CustomCamData[5]
		{
			new CustomCamData("Tut_01_Cam", new Vector3(28.74765f, 8.426025f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
			new CustomCamData("Tut_02_Cam", new Vector3(41.69184f, 8.477194f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
			new CustomCamData("Tut_03_Cam", new Vector3(43.03714f, 4.311132f, -85.17789f), new Vector3(351.5811f, 357.8869f, 359.6397f)),
			new CustomCamData("Tut_04_Cam", new Vector3(26.03147f, 1.25284f, -112.3624f), new Vector3(351.5811f, 358.2696f, 359.7474f)),
			new CustomCamData("Tut_05_Cam", new Vector3(24.0266f, 5.796116f, -97.43052f), new Vector3(355f, 0f, 0f))
		};
	}

	public override bool OnSceneReadySpawnVikings()
	{
		return false;
	}

	public override void OnSkipHit()
	{
		// Skip presses outside the statue tutorial are ignored.
		if (this.currentTutorial == Profile.Tutorial.KILL_BEHIND_STATUE)
		{
			this.StatueTutSkip();
		}
	}

	public override IEnumerator Assault26()
	{
		// The tutorial runs as its own coroutine, and the empty enumerator returns at once, so the
		// caller does not wait for it.
		StartCoroutine_Auto(DoAssault26());
		return UnityRuntimeServices.EmptyEnumerator;
	}

	public virtual IEnumerator DoAssault26()
	{
		this.assaultState = AssaultState.RUN;
		VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
		VikingSpawnPoint.instance.DisableAllPrefabs();
		// lastTutotial keeps this tutorial from running twice in a row; otherwise it runs when
		// forced or when the profile's counter for it is still 0 or less.
		if (this.statueTut && GlobalObj.instance.lastTutotial != (int)Profile.Tutorial.KILL_BEHIND_STATUE && (ConstData.instance.forceTutorial || SaveData.instance.CurrentProfile().tutorial[(int)Profile.Tutorial.KILL_BEHIND_STATUE] <= 0))
		{
			GlobalObj.instance.lastTutotial = (int)Profile.Tutorial.KILL_BEHIND_STATUE;
			yield return StartCoroutine(OnStatueTut());
		}
		this.SetInGameTheme();
		this.SpawnSoldiers(true);
		StartCoroutine_Auto(BaseAssault26());
	}

	public virtual void ReleaseGunner()
	{
		if (this.gunner != null)
		{
			this.gunner.ResetWaitStill();
			this.gunner = null;
		}
	}

	public virtual void SpawnWave()
	{
		// A wave is spawned only once; WaveRetreat clears the field so another could be spawned.
		if (this.wave == null)
		{
			this.wave = WaveSpawner.instance.SpawnWarriorWave(new WaveSpawner.WaveData(1, 0, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, 3f, 0f, 1.25f, 1f));
			if (this.wave != null)
			{
				int i = 0;
				// Clears avoidProjectiles on every Viking in the wave.
				for (i = 0; i < ((System.Array)this.wave.objects).Length; i++)
				{
					Viking viking = this.wave.objects[i] as Viking;
					if (viking)
					{
						viking.avoidProjectiles = false;
					}
				}
			}
		}
	}

	public virtual void WaveLock(float hitPos, float tutTime)
	{
		if (!(this.wave == null) && this.wave.percentage > 0)
		{
			int i = 0;
			for (i = 0; i < ((System.Array)this.wave.objects).Length; i++)
			{
				Viking viking = this.wave.objects[i] as Viking;
				if (viking)
				{
					// Sets each viking's speed so that it reaches x = hitPos after tutTime
					// seconds. For example, a viking at x = 4 with hitPos 14 and tutTime 5.15 gets
					// 10 / 5.15 ≈ 1.94 units per second; one already past hitPos gets a negative
					// speed.
					viking.lockedMovingSpeed = (hitPos - viking.trans.position.x) / tutTime;
				}
			}
		}
	}

	public virtual void KillWave(Rock rock)
	{
		if (!(this.wave == null) && this.wave.percentage > 0)
		{
			int i = 0;
			for (i = 0; i < ((System.Array)this.wave.objects).Length; i++)
			{
				Viking viking = this.wave.objects[i] as Viking;
				if (viking && viking.IsAlive())
				{
					// Only living vikings are crushed, with a straight-down vector of 100.
					viking.Crush(rock, new Vector3(0f, -100f, 0f));
				}
			}
		}
	}

	public virtual void WaveRetreat()
	{
		if (!(this.wave == null) && this.wave.percentage > 0)
		{
			int i = 0;
			for (i = 0; i < ((System.Array)this.wave.objects).Length; i++)
			{
				if (!(this.wave.objects[i] == null))
				{
					Viking viking = this.wave.objects[i] as Viking;
					if (!(viking == null))
					{
						viking.MovSpeed = 7f;
						viking.OrderRetreat();
					}
				}
			}
		}
		// Cleared even when there was no live wave.
		this.wave = null;
	}

	public virtual IEnumerator OnStatueTut()
	{
		// Fixing the seed gives the same random sequence on every run; it is set to 0 again just
		// before the rock is released.
		UnityEngine.Random.seed = 0;
		this.BackupStats();
		int kills = SaveData.instance.CurrentProfile().GetStat(6);
		this.currentTutorial = Profile.Tutorial.KILL_BEHIND_STATUE;
		this.assaultState = AssaultState.INTRO;
		InputMgr.instance.TweeningBoundsEnabled(false);
		SlingShot.instance.EnableReload(false);
		Fortress.instance.PrincessIdle();
		InputMgr.instance.SetCinematicMode();
		InputMgr.instance.InputEnabled(false);
		this.gunner = this.InitGunner(Rock.RockType.STATUE);
		// The widescreen camera set is used when the display is panoramic.
		if (GlobalObj.instance.GetPanoramicAspect())
		{
			this.selectedCamData = this.tutCamData16_9;
		}
		else
		{
			this.selectedCamData = this.tutCamData4_3;
		}
		InputMgr.instance.SetCurrentCam(this.selectedCamData[0], 0f);
		yield return null;
		// After every yield, the coroutine ends if assaultState is no longer INTRO; StatueTutSkip
		// sets it to RUN.
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		InputMgr.instance.SetCurrentCam(this.selectedCamData[1], 3f);
		yield return new WaitForSeconds(1.5f);
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		// Polls once per frame until the gunner is ready at the slingshot.
		while (this.gunner.state != Gunner.GunnerState.WAIT_FOR_SLINGSHOT)
		{
			yield return null;
			if (this.assaultState != AssaultState.INTRO)
			{
				yield break;
			}
		}
		this.gunner.FaceRocks();
		yield return StartCoroutine(GunnerTalk(LocMgr.GetText("#STATUE_TUT_01"), true));
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		InputMgr.instance.SetCurrentCam(this.selectedCamData[2]);
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#STATUE_TUT_02"), true, true));
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		yield return StartCoroutine(GunnerTalk(LocMgr.GetText("#STATUE_TUT_03"), true));
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		yield return StartCoroutine(GunnerTalk(LocMgr.GetText("#STATUE_TUT_04"), true));
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		this.SpawnWave();
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#STATUE_TUT_05"), true, true));
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		InputMgr.instance.SetCurrentCam(this.selectedCamData[3]);
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#STATUE_TUT_06"), true, true));
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		this.gunner.FaceSlingshot();
		this.gunner.standStillAfterReload = true;
		SlingShot.instance.EnableReload(true);
		Hand hand = this.SpawnHand(false);
		// Without a hand object, the scripted throw cannot run, so the coroutine ends here.
		if (this.handGO == null)
		{
			yield break;
		}
		this.savedSlingRangeLevel = SaveData.instance.CurrentProfile().GetLevel((int)Profile.Upgrade.SLING_RANGE);
		// The throw is made at sling range level 0; the saved level is written back after the
		// throw or in StatueTutSkip.
		SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, 0);
		hand.Press(0f);
		Vector3 slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
		// Springs the hand to 1 unit right of the slingshot centre over 2 s, which matches the
		// wait that follows.
		iTween.MoveTo(this.handGO, new Hash
		{
			{ "x", slingshotPos.x + 1f },
			{ "y", slingshotPos.y },
			{ "z", 0f },
			{ "easeType", "spring" },
			{ "time", 2f }
		});
		yield return new WaitForSeconds(2f);
		if (this.assaultState != AssaultState.INTRO || this.handGO == null)
		{
			yield break;
		}
		SceneDefs.instance.SetCurrentCam("Intro_Final_Cam");
		float tutTime = 5.15f;
		// Vikings are locked to reach x = 14 after 5.15 s.
		this.WaveLock(14f, tutTime);
		hand.Press(1f);
		// The slingshot now follows the hand's transform while it is dragged.
		SlingShot.instance.StartKinematic(this.handGO.transform);
		yield return new WaitForSeconds(1f);
		if (this.assaultState != AssaultState.INTRO || this.handGO == null)
		{
			yield break;
		}
		slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
		// (0.8, -1) normalises to about (0.625, -0.781), so the hand pulls down and to the right
		// to the full fMaxSlingshotLength from the centre.
		Vector2 dir = new Vector2(0.8f, -1f);
		dir = dir.normalized;
		Vector2 targetPos = (Vector2)(slingshotPos + (Vector3)(dir * SlingShot.instance.fMaxSlingshotLength));
		iTween.MoveTo(this.handGO, new Hash
		{
			{ "x", targetPos.x },
			{ "y", targetPos.y },
			{ "easeType", "easeOutQuad" },
			{ "time", 1f }
		});
		yield return new WaitForSeconds(1.5f);
		if (this.assaultState != AssaultState.INTRO || this.handGO == null)
		{
			yield break;
		}
		UnityEngine.Random.seed = 0;
		hand.Release();
		this.rock = (Rock)SlingShot.instance.GetRock().GetComponentInChildren(typeof(Rock));
		// When a clip is set, a RecordAnimation on the rock records or replays its flight
		// according to recordMode.
		if (this.clip != null)
		{
			this.recorder = this.rock.gameObject.AddComponent(typeof(RecordAnimation)) as RecordAnimation;
			this.recorder.Init(this.clip, this.rock.gameObject, this.recordMode, base.gameObject);
		}
		else
		{
			this.recorder = null;
		}
		// forceLaunchBall is set before the release call that launches the rock.
		SlingShot.instance.forceLaunchBall = true;
		SlingShot.instance.OnSlingshotRelease();
		yield return new WaitForSeconds(3.45f);
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		if (this.savedSlingRangeLevel >= 0)
		{
			SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, this.savedSlingRangeLevel);
			// Reset to -1 so StatueTutSkip cannot restore the level a second time.
			this.savedSlingRangeLevel = -1;
		}
		if (this.assaultState != AssaultState.INTRO || this.handGO == null)
		{
			yield break;
		}
		// Moves the hand 20 units right of the slingshot centre, taking 2.5 s.
		iTween.MoveTo(this.handGO, new Hash
		{
			{ "x", slingshotPos.x + 20f },
			{ "y", slingshotPos.y },
			{ "z", 0f },
			{ "time", 2.5f }
		});
		// rock is null here if OnCrush has already crushed the wave.
		if (this.rock != null)
		{
			this.KillWave(this.rock);
		}
		GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#STATUE_TUT_07"), true, ConstData.instance.warriorColor);
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		InputMgr.instance.SetCurrentCam(this.selectedCamData[2]);
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#STATUE_TUT_08"), true, true));
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		yield return StartCoroutine(GunnerTalk(LocMgr.GetText("#STATUE_TUT_09"), true));
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		// Tears down the tutorial actors and input state before the final camera move.
		this.DestroyHand();
		this.ReleaseGunner();
		this.StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		InputMgr.instance.SetGameMode();
		InputMgr.instance.SetIntroFinalCam(this.selectedCamData[4]);
		yield return new WaitForSeconds(InputMgr.setCamTime);
		if (this.assaultState != AssaultState.INTRO)
		{
			yield break;
		}
		Fortress.instance.PrincessToPanic();
		this.currentTutorial = Profile.Tutorial.DEFEND_FORTRESS;
		// Marks the tutorial as finished, passing false, where StatueTutSkip passes true.
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.KILL_BEHIND_STATUE, false);
		Fortress.instance.PrincessPanic();
		this.assaultState = AssaultState.RUN;
		this.RestoreStats();
	}

	public virtual void StatueTutSkip()
	{
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.KILL_BEHIND_STATUE, true);
		// A recorder in RECORD mode is kept; any other recorder is removed.
		if (this.recorder && this.recorder.recordMode != RecordAnimation.RecordMode.RECORD)
		{
			UnityEngine.Object.Destroy(this.recorder);
			this.recorder = null;
		}
		base.StopCoroutine("OnStatueTut");
		this.RestoreStats();
		Fortress.instance.PrincessPanic();
		SlingShot.instance.EnableReload(true);
		this.ReleaseGunner();
		this.WaveRetreat();
		InputMgr.instance.SetGameMode();
		// If the hand is still holding the slingshot, the rock is released with stickyBall set.
		if (SlingShot.instance.slingshotState == SlingshotState.KINEMATIC)
		{
			SlingShot.instance.stickyBall = true;
			SlingShot.instance.OnSlingshotRelease();
		}
		this.StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		this.DestroyHand();
		this.assaultState = AssaultState.RUN;
		this.currentTutorial = Profile.Tutorial.DEFEND_FORTRESS;
		this.SpawnSoldiers(true);
		// Makes the state the tutorial would have left match the normal end: RUN, DEFEND_FORTRESS,
		// soldiers spawned and the final camera.
		Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;
		InputMgr.instance.SetIntroFinalCam(this.selectedCamData[4]);
		// Restores the sling range only if the tutorial saved it and has not yet restored it.
		if (this.savedSlingRangeLevel >= 0)
		{
			SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, this.savedSlingRangeLevel);
			this.savedSlingRangeLevel = -1;
		}
	}

	public virtual void OnRecordPlayback()
	{
		// Schedules OnCrush and locks the wave to reach x = 14.5 after the same delay, so the
		// vikings and the crush line up.
		float delayCrush = 2.7666667f;
		base.Invoke("OnCrush", delayCrush);
		this.WaveLock(14.5f, delayCrush);
	}

	public virtual void OnCrush()
	{
		if (this.rock)
		{
			this.KillWave(this.rock);
			// Cleared so the wave is crushed only once; this also makes the KillWave in
			// OnStatueTut skip.
			this.rock = null;
		}
	}

	public override bool PlayMusicOnStartup()
	{
		return false;
	}

	internal IEnumerator BaseAssault26()
	{
		// Gives DoAssault26 a way to start the inherited Assault26 once the tutorial is done or
		// not needed.
		return base.Assault26();
	}
}

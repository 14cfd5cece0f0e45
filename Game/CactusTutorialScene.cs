/*
 * A spring-season scene whose sceneParam picks one of four assault coroutines, and for value 1 it
 * may first play a scripted cactus tutorial. DoAssault23 runs OnCactusTut when allowed, then sets
 * the theme, spawns soldiers and starts the base Assault23. The tutorial steps the camera through
 * one of two aspect-ratio tables, alternates princess and gunner dialogue, spawns a small wave,
 * drives the slingshot with a tutorial hand and waits for a kill. The fields gunner, wave,
 * savedSlingRangeLevel and selectedCamData are shared with CactusTutSkip, which undoes the same
 * state when the player skips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;

[System.Serializable]
public class CactusTutorialScene : SpringScene
{
    /// <summary>
    /// Master switch for the tutorial in DoAssault23; the session and profile checks there still
    /// apply when it is true.
    /// </summary>
    public bool cactusTut = true;
    
    /// <summary>
    /// Shots for 4:3 screens, used by position: 0 opening, 1 wide, 2 gunner close-up (used twice),
    /// 3 invaders, 4 text, 5 the final shot passed to SetIntroFinalCam. The order matters, not the
    /// camera names.
    /// </summary>
    CustomCamData[] tutCamData4_3 =
    {
		//cam0 - idle
        new CustomCamData("Tut_01_Cam", new Vector3(28.74765f, 5.426025f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
		//cam1 - wide
        new CustomCamData("Tut_02_Cam", new Vector3(38.69184f, 5.477194f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
		//cam2 - zoom Gunner
        new CustomCamData("Tut_04_Cam", new Vector3(43.03714f, 4.311132f, -87.17789f), new Vector3(351.5811f, 357.8869f, 359.6397f)),
		//cam3 - invading
        new CustomCamData("Tut_03_Cam", new Vector3(-2.867362f, 2.472015f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
		//cam4 - showing TXT
        new CustomCamData("Tut_06_Cam", new Vector3(34.03147f, 1.25284f, -124.3624f), new Vector3(351.5811f, 358.2696f, 359.7474f)),
		//cam5 - final user cam
        new CustomCamData("Tut_07_Cam", new Vector3(28.0266f, 5.796116f, -97.43052f), new Vector3(351 + 4, 0, 0)),
    };

	/// <summary>
	/// Same six shots framed for panoramic screens; it must keep the same length and order as the
	/// 4:3 table because OnCactusTut indexes whichever one it picks.
	/// </summary>
	CustomCamData[] tutCamData16_9 =
	{
		//cam0 - idle
		new CustomCamData("Tut_01_Cam", new Vector3(28.74765f, 5.426025f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
		//cam1 - wide
		new CustomCamData("Tut_02_Cam", new Vector3(35.69184f, 5.477194f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
		//cam2 - zoom Gunner
		new CustomCamData("Tut_04_Cam", new Vector3(38.03714f, 4.311132f, -77.17789f), new Vector3(351.5811f, 357.8869f, 359.6397f)),
		//cam3 - invading
		new CustomCamData("Tut_03_Cam", new Vector3(0.867362f, 2.472015f, -74.67609f), new Vector3(352.6432f, 359.4944f, 359.976f)),
		//cam4 - showing TXT
		new CustomCamData("Tut_06_Cam", new Vector3(30.03147f, 1.25284f, -112.3624f), new Vector3(351.5811f, 358.2696f, 359.7474f)),
		//cam5 - final user cam
		new CustomCamData("Tut_07_Cam", new Vector3(24.0266f, 5.796116f, -97.43052f), new Vector3(351 + 4, 0, 0)),
	};

	//storage
	CustomCamData[] selectedCamData;
    /// <summary>
    /// Scene-ready viking spawning happens for every parameter except 1, whose assault sets up
    /// spawn points and its own wave.
    /// </summary>
    public override bool OnSceneReadySpawnVikings()
    {
        return sceneParam != 1;
    }
	/// <summary>
	/// Acts only while currentTutorial is TUT_CACTUS, which OnCactusTut sets at its start and
	/// clears at its end.
	/// </summary>
	public override void OnSkipHit()
	{
        if (currentTutorial == Profile.Tutorial.TUT_CACTUS)
        {
            CactusTutSkip();
        }
    }
        
    /// <summary>
    /// -1 means nothing saved; a saved level is restored once, by either the tutorial's end or the
    /// skip, and then reset to -1.
    /// </summary>
    int savedSlingRangeLevel = -1;
	/// <summary>
	/// The gunner held for dialogue during the tutorial; ReleaseGunner nulls it, so a later skip
	/// finds nothing left to release.
	/// </summary>
	Gunner gunner = null;
    /// <summary>
    /// The tutorial's wave; while it is non-null, SpawnWave will not spawn a second one.
    /// </summary>
    WarriorWave wave = null;

	public override void OnSceneReady()
    {
        base.OnSceneReady();
        
        // With gameplay off, only soldiers are placed and no assault coroutine starts.
        if (!GlobalObj.instance.gameplayEnabled)
		{ 
			SpawnSoldiers();
			return;
		}
        
        // sceneParam 0 to 3 map to Assault22 to Assault25; any other value falls back to
        // Assault22.
        if (sceneParam == 0)
        {
            StartCoroutine(Assault22());
        }
        else if (sceneParam == 1)
        {
            StartCoroutine(Assault23());
        }
        else if (sceneParam == 2)
        {
            StartCoroutine(Assault24());
        }
        else if (sceneParam == 3)
        {
            StartCoroutine(Assault25());
        }
        else
            StartCoroutine(Assault22());        
    }//OnSceneReady

    /// <summary>
    /// Starts the real work as a separate coroutine owned by this object and ends at once.
    /// </summary>
    public override IEnumerator Assault23()
    {
		StartCoroutine(DoAssault23());
        yield break;
    }//Assault 23

    public virtual IEnumerator DoAssault23()
    {
        assaultState = AssaultState.RUN;

        ////Invaders////////////////////////////////

        VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
        VikingSpawnPoint.instance.DisableAllPrefabs();

        // lastTutotial is set before the tutorial starts, so re-entering the scene later in the
        // same session does not replay it; the profile counter or forceTutorial then decides.
        if (cactusTut && GlobalObj.instance.lastTutotial != (int) Profile.Tutorial.TUT_CACTUS)
        {
            if (ConstData.instance.forceTutorial || SaveData.instance.CurrentProfile().tutorial[(int) Profile.Tutorial.TUT_CACTUS] <= 0)
            {
                GlobalObj.instance.lastTutotial = (int)Profile.Tutorial.TUT_CACTUS;
                // Waits for the tutorial to finish. After a skip, the tutorial's assaultState
                // checks end it, and execution resumes here.
                yield return StartCoroutine(OnCactusTut());
            }
        }

		//start
		SetInGameTheme();
		SpawnSoldiers(true);

        StartCoroutine(BaseAssault23());
    }//DoAssault23

    /// <summary>
    /// Returns SpringScene's enumerator directly; calling Assault23 here would dispatch to this
    /// class's override and start DoAssault23 again.
    /// </summary>
    IEnumerator BaseAssault23()
    {
        return base.Assault23();
    }

    /// <summary>
    /// Builds the tutorial wave only if none is held, and turns off projectile avoidance on every
    /// viking in it so none dodges the scripted shot.
    /// </summary>
    public virtual void SpawnWave()
    {
        if (wave == null)
        {
            wave = WaveSpawner.instance.SpawnWarriorWave(new WaveSpawner.WaveData(3, 0, 0, 0, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, 3.00f, 0, 1.25f, 1.00f));


            if (wave != null)
            {
                for (int i = 0; i < wave.objects.Length; i++)
                {
                    Viking viking = wave.objects[i] as Viking;
                    if (viking)
                        viking.avoidProjectiles = false;
                }
            }
        }
    }//SpawnWave

    /// <summary>
    /// Survivors of an unfinished wave (percentage above 0) are sped to 7 and ordered back; wave is
    /// cleared in every case.
    /// </summary>
    public virtual void WaveRetreat()
    {
        if (wave != null && wave.percentage > 0)
        {
            int j   = 0;
            int len = wave.objects.Length;

            for (j = 0; j < len; j++)
            {
                // Entries can be null once members are gone, so they are skipped.
                if (wave.objects[j] != null)
                {
                    Viking viking = wave.objects[j] as Viking;

                    if (viking != null)
                    {
                        viking.MovSpeed = 7.0f;
                        viking.OrderRetreat();
                    }
                }
            }
        }

        wave = null;
    }//WaveRetreat

    /// <summary>
    /// Hands the gunner back to normal behaviour and drops the reference, so a second call does
    /// nothing.
    /// </summary>
    public virtual void ReleaseGunner()
    {
        if (gunner != null)
        {
            gunner.ResetWaitStill();
            gunner = null;
        }
    }//ReleaseGunner

    public virtual IEnumerator OnCactusTut()
    {
        // A fixed seed makes the scripted sequence repeatable; it is reseeded to 4 just before the
        // shot.
        Random.seed = 0;

        // BackupStats is matched by RestoreStats at the end or in CactusTutSkip; the kill count
        // taken here is later used to detect the first tutorial kill.
        BackupStats();
        int kills = SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.STAT_KILLS);
        
        currentTutorial = Profile.Tutorial.TUT_CACTUS;
        assaultState = AssaultState.INTRO;
        
        // Player input stays off for the cinematic until SetGameMode at the end or on skip.
        InputMgr.instance.TweeningBoundsEnabled(false);
		InputMgr.instance.InputEnabled(false);
        
        // Reload stays blocked until the hand demonstration re-enables it.
        SlingShot.instance.EnableReload(false);

		Fortress.instance.PrincessIdle();

		gunner = InitGunner(Rock.RockType.CACTUS);
        
		if (GlobalObj.instance.GetPanoramicAspect())
			selectedCamData = tutCamData16_9;
		else
			selectedCamData = tutCamData4_3;

		// The time argument is 0 for the opening shot; the next shot uses 3.0, which the following
		// 3-second wait matches.
		InputMgr.instance.SetCurrentCam(selectedCamData[0], 0);
        
        yield return null;
        
        // This check repeats after the waits that follow: a skip sets assaultState to RUN, and the
        // coroutine then stops instead of continuing the script.
        if (assaultState != AssaultState.INTRO)
            yield break;
        
        InputMgr.instance.SetCurrentCam(selectedCamData[1], 3.0f);
        InputMgr.instance.SetCinematicMode();
        
        yield return new WaitForSeconds(3.0f);
        if (assaultState != AssaultState.INTRO)
            yield break;
        
        InputMgr.instance.SetCurrentCam(selectedCamData[2], 1.5f);//Zoom in closer
        
		float msgTime = 1f;

		yield return StartCoroutine(Util.WaitForSecondsOrTouch(msgTime));
        
        if (assaultState != AssaultState.INTRO)
            yield break;

		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#CACTUS_TUT_01"), true, true));
        if (assaultState != AssaultState.INTRO)
            yield break;
        
		gunner.FaceRocks();
		yield return StartCoroutine(SoldierTalk(gunner, LocMgr.GetText("#CACTUS_TUT_02"), true, true));
        
        if (assaultState != AssaultState.INTRO)
            yield break;
        
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#CACTUS_TUT_03"), true, true));
        
        if (assaultState != AssaultState.INTRO)
            yield break;
        
		yield return StartCoroutine(SoldierTalk(gunner, LocMgr.GetText("#CACTUS_TUT_04"), true, true));
        
        if (assaultState != AssaultState.INTRO)
            yield break;
        
        SpawnWave();
        
        InputMgr.instance.SetCurrentCam(selectedCamData[3], 2.5f);
        
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(3.5f));
        
        if (assaultState != AssaultState.INTRO)
            yield break;
        
        InputMgr.instance.SetCurrentCam(selectedCamData[4], 2.5f);
        
		yield return StartCoroutine(Util.WaitForSecondsOrTouch(3.5f));
        
        if (assaultState != AssaultState.INTRO)
            yield break;
        
        Fortress.instance.PrincessToPanic();
        
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#CACTUS_TUT_05"), true, true));
        if (assaultState != AssaultState.INTRO)
            yield break;
        
		yield return StartCoroutine(SoldierTalk(gunner, LocMgr.GetText("#CACTUS_TUT_06"), true, true));
        if (assaultState != AssaultState.INTRO)
            yield break;
        
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#CACTUS_TUT_07"), true, true));
        if (assaultState != AssaultState.INTRO)
            yield break;
        
        // The instruction text is shown in the gunner colour while the gunner turns back to the
        // slingshot.
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#CACTUS_TUT_08"), true, ConstData.instance.gunnerColor);
        
        gunner.FaceSlingshot();
        gunner.standStillAfterReload = true;
        
        SlingShot.instance.EnableReload(true);
        yield return new WaitForSeconds(0.33f);        
        
        if (assaultState != AssaultState.INTRO)
            yield break;

		// Later checks test the handGO field rather than the returned hand, so they also catch the
		// hand being destroyed elsewhere.
		Hand hand = SpawnHand(false);

        if (handGO == null)
            yield break;

        // The real range upgrade is saved and forced to level 1 during the demonstration, then
        // restored after the shot or on skip.
        savedSlingRangeLevel = SaveData.instance.CurrentProfile().GetLevel((int)Profile.Upgrade.SLING_RANGE);
        SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, 1);//min range

        hand.Press(0);        
        Vector3 slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
        iTween.MoveTo(handGO, iTween.Hash("x", slingshotPos.x + 1.0f, "y", slingshotPos.y, "z", 0, "easeType", "spring", "time", 2.0f));

		yield return new WaitForSeconds(1f);
        if (assaultState != AssaultState.INTRO || handGO == null)
            yield break;

        // Polls once per frame until the slingshot reports LOADED, stopping early on a skip or if
        // the hand disappears.
        while (SlingShot.instance.slingshotState != SlingshotState.LOADED)
        {
            yield return null;
            if (assaultState != AssaultState.INTRO || handGO == null)
                yield break;
        }

        // Skip is disabled from here until after the release so the scripted shot cannot be
        // interrupted partway through.
        GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP_DISABLED);
        float tutTime = 4.08f;

        // Sets the wave speed so the lead viking reaches x 29.34596 in 4.08 s; for example,
        // starting at x 9.34596 gives 20 / 4.08 ≈ 4.90. The wave must exist here.
        wave.meanSpeed = (29.34596f - wave.objects[0].transform.position.x) / tutTime;

        hand.Press(1);

        // From here the ball follows the hand's transform.
        SlingShot.instance.StartKinematic(handGO.transform);
        slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;

        // Slingshot max distance
        Vector2 dir = new Vector2(1f, 0.5f);
        // (1, 0.5) normalised is about (0.894, 0.447); with a maximum length of 4, the target is
        // the centre plus (3.58, 1.79).
        dir = dir.normalized;
        Vector2 targetPos = slingshotPos + (Vector3)(dir * SlingShot.instance.fMaxSlingshotLength);
        iTween.MoveTo(handGO, iTween.Hash("x", targetPos.x, "y", targetPos.y, "easeType", "easeOutQuad", "time", 1.0f));

        yield return new WaitForSeconds(0.5f);
        if (assaultState != AssaultState.INTRO || handGO == null)
            yield break;

		Random.seed = 4;

        hand.Release();
        
        // forceLaunchBall is set before the release call so the release launches the ball.
        SlingShot.instance.forceLaunchBall = true;
        SlingShot.instance.OnSlingshotRelease();
        
        yield return new WaitForSeconds(0.33f);
        if (assaultState != AssaultState.INTRO)
            yield break;

        if (savedSlingRangeLevel >= 0)
        {
            SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, savedSlingRangeLevel);
            savedSlingRangeLevel = -1;
        }

        GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP);

        if (handGO != null)
        {
            // Slides the hand 20 units to the right after the shot.
            iTween.MoveTo(handGO, iTween.Hash("x", slingshotPos.x + 20f, "y", slingshotPos.y, "z", 0, "time", 2.50f));
        }

        // Waits frame by frame for the kill stat to rise above the count taken at the start; a
        // skip still ends the loop.
        while(true)
        {
            int newKills = SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.STAT_KILLS);
            if (newKills > kills)
            {
                break;
            }
            else
            {
                yield return null;
                if (assaultState != AssaultState.INTRO)
                    yield break;
            }
        }
        
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#CACTUS_TUT_09"), true, ConstData.instance.warriorColor);
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));
        
        if (assaultState != AssaultState.INTRO)
            yield break;

		InputMgr.instance.SetCurrentCam(selectedCamData[2], 1.5f);//Zoom in closer
		Fortress.instance.PrincessIdle();

		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#CACTUS_TUT_10"), true, true));
        if (assaultState != AssaultState.INTRO)
            yield break;
        
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#CACTUS_TUT_11"), true, true));
        if (assaultState != AssaultState.INTRO)
            yield break;
        
		gunner.FaceRocks();
		yield return StartCoroutine(SoldierTalk(gunner, LocMgr.GetText("#CACTUS_TUT_12"), true, true));
        if (assaultState != AssaultState.INTRO)
            yield break;
        
		yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#CACTUS_TUT_13"), true, true));
        if (assaultState != AssaultState.INTRO)
            yield break;

        // Clears the hand, speech, message and gunner before handing the final camera over to
        // gameplay.
        DestroyHand();
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
		InputMgr.instance.SetGameMode();
        ReleaseGunner();
        
        InputMgr.instance.SetIntroFinalCam(selectedCamData[5]);
        
        yield return new WaitForSeconds(InputMgr.setCamTime);
        if (assaultState != AssaultState.INTRO)
            yield break;
        
        currentTutorial = Profile.Tutorial.NONE;
        // Marks the tutorial done with false; CactusTutSkip makes the same call with true.
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_CACTUS, false);
		Fortress.instance.PrincessPanic();
        // RUN lets DoAssault23 carry on. RestoreStats runs last, after the tutorial kill.
        assaultState = AssaultState.RUN;
        RestoreStats();
    }//OnCactusTut

	/// <summary>
	/// Undoes everything OnCactusTut may have changed, at whatever step it was, then spawns
	/// archers, gunners and runners and sets a fortress siege.
	/// </summary>
	public virtual void CactusTutSkip()
	{
		SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_CACTUS, true);
        
        StopCoroutine("OnCactusTut");
		RestoreStats();

		Fortress.instance.PrincessPanic();
		// EndTalk has to come before ReleaseGunner, which nulls the field.
		if (gunner) 	gunner.EndTalk();

		SlingShot.instance.EnableReload(true);
		ReleaseGunner();
		InputMgr.instance.SetGameMode();
		// A ball still held by the hand is released with stickyBall set.
		if (SlingShot.instance.slingshotState == SlingshotState.KINEMATIC)
		{
			SlingShot.instance.stickyBall = true;
			SlingShot.instance.OnSlingshotRelease();
		}
		WaveRetreat();
		StopSpeech();
		GlobalObj.instance.HideInGameMsg();
		DestroyHand();

		// Setting RUN makes the tutorial coroutine's next state check stop it.
		assaultState = AssaultState.RUN;
		currentTutorial = Profile.Tutorial.NONE;
		SpawnArchers();
        SpawnGunners(true);
        SpawnRunners();
		Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;

		// selectedCamData is always set here, because a skip is only honoured after
		// currentTutorial is set, and the table is picked before the tutorial's first yield.
		InputMgr.instance.SetIntroFinalCam(selectedCamData[5]);
        
        if (savedSlingRangeLevel >= 0)
        {
            SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, savedSlingRangeLevel);
            savedSlingRangeLevel = -1;
        }
	}//CactusTutSkip

    /// <summary>
    /// Parameter 1 starts without music; DoAssault23 calls SetInGameTheme once any tutorial is
    /// over.
    /// </summary>
    public override bool PlayMusicOnStartup()
    {
        return (sceneParam != 1);
    }
}

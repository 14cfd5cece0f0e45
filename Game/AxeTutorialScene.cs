/*
 * Runs a level that opens with a scripted lesson on axe throwing and then moves on to timed waves.
 * OnSceneReady starts AxeTutAssault01. That coroutine spawns one viking and, when the lesson is
 * due, waits on OnAxeTut; otherwise it spawns soldiers at once. OnAxeTut parks the viking at the
 * barricade bucket, plays dialogue in cinematic mode, waits for an axe to become active, slows
 * time and shows a hand that follows the first axe. assaultState works as a shared abort flag:
 * every wait in the lesson checks that it is still INTRO, and AxeTutSkip sets it to RUN.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// extend TutorialScene with tutorial 8(axes)
[System.Serializable]
public class AxeTutorialScene : TutorialScene
{
    /// <summary>
    /// Profile stat index read in OnAxeTut; the lesson counts as done once this stat is at least
    /// one above its value when the lesson started.
    /// </summary>
    const int STAT_AXE_THROW_COUNT = 58;
    /// <summary>
    /// Swarm item type queried on manager 0, both to detect that axes are in flight and to find the
    /// first one.
    /// </summary>
    const int SWARM_ITEM_AXE = 11;

    /// <summary>
    /// When false, AxeTutAssault01 skips the lesson whatever the profile says.
    /// </summary>
    public bool axeTut = true;
    /// <summary>
    /// Viking held by the lesson; it is arrowProof until it starts its ranged attack, and it is
    /// released at the end of OnAxeTut or by AxeTutSkip.
    /// </summary>
    Viking rangeAttackViking = null;

    public override bool OnSceneReadySpawnVikings()
    {
        // don't spawn immediately; wait for Axe tutorial to complete
        return false;
    }

    /// <summary>
    /// Only the axe lesson reacts to a skip here; during any other tutorial the skip does nothing
    /// in this class.
    /// </summary>
    public override void OnSkipHit()
    {
        switch (currentTutorial)
        {
            case Profile.Tutorial.AXEINTRODUCTION:
                AxeTutSkip();
                break;

            default:
                break;
        }
    }

    public override void OnSceneReady()
    {
        base.OnSceneReady();

        // With gameplay disabled, only soldiers spawn, with no viking, no lesson and no waves.
        if (GlobalObj.instance.gameplayEnabled)
        {
            StartCoroutine(AxeTutAssault01());
        }
        else
        {
            SpawnSoldiers();
        }
    }

    public virtual IEnumerator AxeTutAssault01()
    {
        // override SceneDefs version for special rock (off-screen)
        DefRockSetup();

        // During normal play the wind picks randomly between a soft and a strong gust; OnAxeTut
        // replaces this with soft wind only while the lesson runs.
        SetWindDataList(new WindData[] { new WindData(WindType.TO_FORTRESS_SOFT, 3.0f, 5.0f),
											new WindData(WindType.TO_FORTRESS_STRONG, 12.0f, 16.0f)}, ListChangeMode.RANDOM_FROM_LIST);

        // these vikings will be trapped to show you how to throw axes/lances
        Viking viking = VikingSpawnPoint.instance.SpawnPrefab(10/*Viking_Axe*/) as Viking;

        bool bDoAxeTut = false;

        // The lesson runs only when the spawn succeeded, axeTut is set, and lastTutotial is not
        // already 8; it also needs either forceTutorial or a zero profile entry for
        // AXEINTRODUCTION.
        if (viking && (axeTut == true) && GlobalObj.instance.lastTutotial != 8)
        {
            if ((ConstData.instance.forceTutorial == true) || (SaveData.instance.CurrentProfile().tutorial[(int)Profile.Tutorial.AXEINTRODUCTION] == 0))
                bDoAxeTut = true;
        }

        if (bDoAxeTut == true)                  // if Axe hasn't been "introduced" yet
        {
            // initiate tutorial
            GlobalObj.instance.lastTutotial = 8;

            // The else branch spawns soldiers itself because, on this path, OnAxeTut or AxeTutSkip
            // spawns them.
            yield return StartCoroutine(OnAxeTut(viking));
        }
        else
        {
            SpawnSoldiers();                        // starts autoWarriorWave() running
        }

        // start gameplay...
        SetInGameTheme();
        SetProgressBarTime(1.0f, 0.05f);
        // Box carriers and waves are only scheduled after the threat has dropped to zero.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0.0f, 0.0f));

        // launch a boxcarrier
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(27.0f, 37.0f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));
        // Two silver-coin carriers, one after 27 to 37 seconds and one after 49 to 55 seconds.
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(Random.Range(49.0f, 55.0f), new Box.Reward[] { Box.Reward.SILVER_COIN }, ComputeBoxCarrierSpeedMult()));

        // waveNum, leftAxe, leftLance, rightAxe, rightLance, elite, leftShield, rightShield, PICK_OBJ_XXX, arrowFrequency, swarmWindFrequency, gapScale, gapDelay
        WaveSpawner.WaveData[] waveData = new WaveSpawner.WaveData[] {
                                        new WaveSpawner.WaveData(0, 0, 0, 3, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1, 0, 0.5f),
                                        new WaveSpawner.WaveData(0, 0, 0, 3, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1, 0, 0.5f),
                                        new WaveSpawner.WaveData(0, 0, 0, 3, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1, 0, 0.5f),
                                        new WaveSpawner.WaveData(0, 0, 0, 4, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1, 0, 0.5f),
                                        new WaveSpawner.WaveData(0, 4, 0, 1, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1, 0, 0.5f),
                                        new WaveSpawner.WaveData(0, 0, 0, 4, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER, -1, 0, 0.5f),
                                        new WaveSpawner.WaveData(0, 0, 0, 4, 0, 0, 0, 0, PickObjMgr.PickObjectPropType.PICK_OBJ_NONE, -1, 0, 0.5f),
                                        };
        VikingSpawnPoint.instance.SetProgressBarWaves(waveData);

        // Seven entries each, one for each of the seven waveData rows; every wave has an arrow
        // frequency of 10 and a swarm wind frequency of 0.
        float[] arrowFrequency = new float[] { 10.0f, 10.0f, 10.0f, 10.0f, 10.0f, 10.0f, 10.0f };
        float[] swarmWindFrequency = new float[] { 0, 0, 0, 0, 0, 0, 0 };
        // Returns only after all seven waves finish; the level then enters its final wave.
        yield return StartCoroutine(AutoWarriorWave(waveData, arrowFrequency, swarmWindFrequency));

        // final level wave
        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Simulates the player attacking so the parked viking gets hit. It runs up to three rounds of
    /// two Attack calls, aimed 2 units above the barricade, or at the viking when no barricade
    /// exists. The full run takes about 0.5 + 3 × (0.33 + 1.25) = 5.24 seconds. The state is
    /// rechecked after every wait, so a skip ends it.
    /// </summary>
    public virtual IEnumerator OnAxeTutSoldiersProc(Viking viking)
    {
        yield return new WaitForSeconds(0.5f);
        if (assaultState != AssaultState.INTRO)
            yield break;

        GameObject barricadeGO = GameObject.Find("Barricade_01");
        // Stays a zero vector when there is no barricade; in that case the attacks target the
        // viking instead.
        Vector3 barricadePos = new Vector3();
        if (barricadeGO != null)
        {
            barricadePos = barricadeGO.transform.position;
            barricadePos.y += 2.0f;
        }

        for (int i = 0; i < 3; i++)  // max three times
        {
            if (barricadeGO)
                InputMgr.instance.Attack(barricadePos, null);
            else
                InputMgr.instance.Attack(viking.transform.position, viking.gameObject);
            yield return new WaitForSeconds(0.33f);
            if (assaultState != AssaultState.INTRO)
                yield break;

            if (barricadeGO)
                InputMgr.instance.Attack(barricadePos, null);
            else
                InputMgr.instance.Attack(viking.transform.position, !barricadeGO ? viking.gameObject : barricadeGO);
            yield return new WaitForSeconds(1.25f);
            if (assaultState != AssaultState.INTRO)
                yield break;
        }
    }

    /// <summary>
    /// Drives the lesson: park the viking, play dialogue, let the viking throw, wait for axes, then
    /// slow time and point at the first axe until the player throws. BackupStats here is paired
    /// with RestoreStats at the end, or in AxeTutSkip.
    /// </summary>
    public virtual IEnumerator OnAxeTut(Viking viking)
    {
        BackupStats();

        rangeAttackViking = viking;
        if (rangeAttackViking != null)
            rangeAttackViking.arrowProof = true;

        SetWindDataList(new WindData[] { new WindData(WindType.TO_FORTRESS_SOFT, 3.0f, 5.0f)},
                                            ListChangeMode.NO_CHANGE);

        currentTutorial = Profile.Tutorial.AXEINTRODUCTION;
        assaultState = AssaultState.INTRO;

        // if bow is being used (since sometimes arrows can vary)
        // archers stay active during this tutorial.
        SpawnArchers();

        // grab original axe count...
        int axeInitCount = SaveData.instance.CurrentProfile().GetStat(STAT_AXE_THROW_COUNT);

        // assume barricade is in level (all levels need bucket)
        GameObject barricadeGO = GameObject.Find("Barricade_01");
        if (barricadeGO != null)
        {
            // program viking to auto-destroy bucket...
            Transform bucket = barricadeGO.transform.Find("Bucket_Obstacle");
            if (bucket != null)
            {
                RangeAttackObstacle obstacle = bucket.gameObject.GetComponent(typeof(RangeAttackObstacle)) as RangeAttackObstacle;
                if (obstacle != null)
                {
                    // Moves the viking onto the bucket, makes the bucket its obstacle and puts it
                    // into waiting, so it stays put until StartRangedAttack.
                    viking.transform.position = bucket.transform.position;
                    viking.nextObstacle = obstacle;
                    viking.OnObstacleArrived();
                    viking.StartWait();
                }
            }
        }

        // tell viking to attack bucket, but if it gets battered...
        StartCoroutine(OnAxeTutSoldiersProc(viking));

        // camera zooms to fortress and 'hold'...
        SceneDefs.instance.SetCurrentCam("Tut_Cam", 2.0f);
        // Input stays off through the dialogue; it is turned back on either in the abort path or
        // after an axe appears.
        InputMgr.instance.InputEnabled(false);
        InputMgr.instance.SetCinematicMode();

        yield return new WaitForSeconds(3.0f);
        if (assaultState != AssaultState.INTRO)
            yield break;

        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#AXE_TUT_01"), true));
        if (assaultState != AssaultState.INTRO)
            yield break;

        yield return StartCoroutine(VikingTalk(LocMgr.GetText("#AXE_TUT_02"), true));
        if (assaultState != AssaultState.INTRO)
            yield break;

        // make sure viking is still alive... if so, fire
        if (viking == null || viking.IsAlive() == false)
        {
            StopCoroutine("OnAxeTutSoldiersProc");
            yield break;
        }
        // The viking throws now, and losing arrowProof lets the archers hit it.
        viking.StartRangedAttack();
        if (rangeAttackViking != null)
            rangeAttackViking.arrowProof = false;

        // loop until axe count changes...
        while (true)
        {
            // use these as abort options
            if (assaultState != AssaultState.INTRO || viking == null || viking.IsAlive() == false)
            {
                StopCoroutine("OnAxeTutSoldiersProc");
                if (assaultState == AssaultState.INTRO)
                {
                    InputMgr.instance.InputEnabled(true);
                    AxeTutSkip();
                }
                yield break;
            }
            // axes hitting angry viking = DONE
            if (SceneDefs.instance.GetMgr(0).GetActiveItemCount(SWARM_ITEM_AXE) != 0)
            {
                break;
            }

            yield return null;
            if (assaultState != AssaultState.INTRO)
                yield break;
        }

        StopCoroutine("OnAxeTutSoldiersProc");

        // got hit...
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#AXE_TUT_03"), true, ConstData.instance.princessColor);
        InputMgr.instance.InputEnabled(true);
        InputMgr.instance.SetGameMode();

        // locate the FIRST axe thrown
        SwarmItem axe = SceneDefs.instance.GetMgr(0).GetFirstActiveItem(SWARM_ITEM_AXE);
        if (!axe)
            yield break;
        Rigidbody axeRB = axe.gameObject.GetComponentInChildren(typeof(Rigidbody)) as Rigidbody;
        // Extrapolation keeps the axe's motion smooth under slowed time; it is only applied to
        // non-kinematic bodies.
        if (axeRB && !axeRB.isKinematic)
            axeRB.interpolation = RigidbodyInterpolation.Extrapolate;

        // slow time so player can inspect axes...
        float timeFactor = 0.2f;

        // Eases time to 0.2 speed; if a skip happened meanwhile, timeSpeed is put back to 1 before
        // exiting.
        yield return StartCoroutine(Util.ChangeTimeSpeed(timeFactor));
        if (assaultState != AssaultState.INTRO)
        {
            GlobalObj.instance.timeSpeed = 1.0f;
            yield break;
        }

        handGO = Object.Instantiate(handPrefab) as GameObject;
        // For a right-handed profile, the hand is mirrored by setting its x scale to -1.
        float scale = SaveData.instance.CurrentProfile().IsRightHanded() ? -1.0f : 1.0f;
        Vector3 handScale = handGO.transform.localScale;
        handScale.x = scale;
        handGO.transform.localScale = handScale;
        if (!handGO)
            yield break;

        Hand hand = handGO.GetComponentInChildren(typeof(Hand)) as Hand;

        // Places the hand 1 unit left of and 2 units below the axe; the loop below repeats this
        // every frame so the hand follows the axe.
        hand.transform.position = new Vector3(axe.transform.position.x - 1.0f, axe.transform.position.y - 2.0f, axe.transform.position.z);

        hand.ClickLoop();   // start out 'down' for first click

        // With timeFactor 0.2 this gives 1 / (1 / 0.2) = 0.2, and ClickLoop below receives 1 / 0.2
        // = 5.
        globalArcherDelayMult = 1.0f / (1.0f / timeFactor);  // slow down archer firing so player can inspect axes longer (accounts for time factor)
        hand.ClickLoop(1.0f / globalArcherDelayMult);

        bool axeHit = false;
        while (true)
        {
            // The stat rising to the baseline plus one ends the loop with axeHit still false.
            if (SaveData.instance.CurrentProfile().GetStat(STAT_AXE_THROW_COUNT) >= (axeInitCount + 1))
            {
                break;
            }

            // make the hand track the target...
            hand.transform.position = new Vector3(axe.transform.position.x - 1.0f, axe.transform.position.y - 2.0f, axe.transform.position.z);

            yield return null;
            if (assaultState != AssaultState.INTRO || handGO == null)
            {
                GlobalObj.instance.timeSpeed = 1.0f;
                globalArcherDelayMult = 1.0f;
                yield break;
            }

            // If no axes are left active, axeHit is set, and the later princess hint is skipped.
            if (SceneDefs.instance.GetMgr(0).GetActiveItemCount(SWARM_ITEM_AXE) <= 0)  // if ALL axes disappear
            {
                axeHit = true;
                break;
            }
        }

        // Cleanup order: soldiers start, the hand idles and slides 10 units down over 0.8 seconds,
        // the camera returns, time speed returns to 1, and the hand is destroyed.
        SpawnSoldiers();                        // starts autoWarriorWave() running
        hand.Idle();

        iTween.MoveTo(handGO, iTween.Hash("y", handGO.transform.position.y - 10.0f, "time", 0.8f));

        SceneDefs.instance.SetCurrentCam("Start_Cam");

        yield return StartCoroutine(Util.ChangeTimeSpeed(1.0f));
        SceneDefs.instance.globalArcherDelayMult = 1.0f;
        DestroyHand();

        // make sure this tutorial is cycled...
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.AXEINTRODUCTION, false);

        currentTutorial = Profile.Tutorial.SOLDIER_ARCHERS; // so next tutorial kicks in

        // give speech hint to player about fighting back (only if they failed!)
        if (!axeHit)
        {
            yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#AXE_TUT_04"), true));
            if (assaultState != AssaultState.INTRO)
                yield break;
        }

        // done, go
        GlobalObj.instance.HideInGameMsg();
        StopSpeech();

        // Hands control to normal play, drops the held viking and undoes BackupStats.
        assaultState = AssaultState.RUN;
        rangeAttackViking = null;
        RestoreStats();
    }

    /// <summary>
    /// Undoes every effect of the lesson, from OnSkipHit or from OnAxeTut's abort path. A viking
    /// still waiting at the bucket gets a ranged attack after 1 to 2 seconds, so it does not stay
    /// parked. Setting the state to RUN makes any running lesson step exit at its next INTRO check.
    /// </summary>
    public virtual void AxeTutSkip()
    {
        if (rangeAttackViking != null)
            rangeAttackViking.arrowProof = false;

        RestoreStats();
        if (rangeAttackViking && rangeAttackViking.IsAlive() && rangeAttackViking.state == Viking.VikingState.WAIT)
            rangeAttackViking.StartDelayedRangedAttack(Random.Range(1.0f, 2.0f));

        StopCoroutine("OnAxeTut");	// halt the tutorial
        StopCoroutine("OnAxeTutSoldiersProc");
        SpawnSoldiers();				// start the soldier wave
        StopSpeech();					// stop ALL speech bubbles
        InputMgr.instance.SetGameMode(); // ...if still running in cinematic mode, put in game
        GlobalObj.instance.HideInGameMsg();	// remove msg
        DestroyHand();					// remove tutorial hand so it doesn't linger
        assaultState = AssaultState.RUN;	// let assault run its course
        currentTutorial = Profile.Tutorial.SOLDIER_ARCHERS; // next tutorial
        // Returns the intro camera to the entry that FindCam finds for "Start_Cam" in camData.
        InputMgr.instance.SetIntroFinalCam(camData[FindCam("Start_Cam")]);

        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.AXEINTRODUCTION, true);
    }

    /// <summary>
    /// Music is not started at scene startup; AxeTutAssault01 calls SetInGameTheme once gameplay
    /// begins.
    /// </summary>
    public override bool PlayMusicOnStartup()
    {
        return false;
    }
}

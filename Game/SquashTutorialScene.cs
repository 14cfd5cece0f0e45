/*
 * Scripts the four meadow stages of a slingshot siege level, chosen by sceneParam in OnSceneReady,
 * and the two guided tutorials that can interrupt them. Each stage is a coroutine that sets
 * assaultState to RUN, queues coin box carriers and enemy waves, waits for them to finish and then
 * sets FINAL_WAVE. The squash tutorial runs inside Meadow01 before its waves start. It is a timed
 * cutscene in which a hand sprite pulls the sling and a recorded rock flight lands on a scripted
 * viking. Tutorials and their skip handlers share assaultState as a cancel flag: a skip sets it to
 * RUN, and the tutorial coroutine returns at its next INTRO check. Stats are backed up when a
 * tutorial starts and restored when it ends or is skipped, and the squash tutorial parks the sling
 * range upgrade level the same way.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class SquashTutorialScene : TutorialScene 
{

    /// <summary>
    /// Gates the squash tutorial in Meadow01; when false the stage goes straight to its rock setup
    /// and waves.
    /// </summary>
    public bool  squashTut = true;
    public bool  exploTut = true;
    /// <summary>
    /// When a clip is set, the tutorial rock gets a RecordAnimation component built from this clip
    /// and recordMode; with no clip no recorder is added.
    /// </summary>
    public  AnimationClip clip;
    public  RecordAnimation.RecordMode recordMode  = RecordAnimation.RecordMode.RECORD_REPLAY ;
    /// <summary>
    /// Camera pose that the squash tutorial hands to InputMgr at its end or on skip; the 16:9
    /// variant is chosen when GetPanoramicAspect returns true, and the 4:3 one otherwise.
    /// </summary>
    private  CustomCamData startCam4_3 = new CustomCamData ("Start_Cam", new Vector3 (24.36f, 6.4f, -118.49f), new Vector3 (355f, 0, 0));
    private  CustomCamData startCam16_9 = new CustomCamData ("Start_Cam", new Vector3 (19.36f, 6.4f, -110.49f), new Vector3 (355f, 0, 0));
    private  CustomCamData selectedStartCamData ;
    private  bool  vikingSpawned;
    private  int  savedSlingRangeLevel = -1;
    private  Rock rock;
    private  RecordAnimation recorder;
    private  Viking tutViking;
    /// <summary>
    /// Explosive tutorial camera poses: index 0 is set at its start, and index 1 is eased to before
    /// the first shot and used again as the final camera.
    /// </summary>
    private  CustomCamData[] tutCamData4_3 = new CustomCamData[] {
        new CustomCamData("Tut_01_Cam", new Vector3(45.94727f, 10.54412f, -65.21605f), new Vector3(356.0806f, 347.5827f, 359.9525f)),
    new CustomCamData("Tut_02_Cam", new Vector3(20.78594f, 6.397288f, -116.9173f), new Vector3(355.1671f, 0f, 0f))
	};
    
    private  CustomCamData[] tutCamData16_9 = new CustomCamData[] {
        new CustomCamData("Tut_01_Cam", new Vector3(39.94075f, 9.248361f, -57.56096f), new Vector3(354.0172f, 348.3536f, 0.1755827f)),
    new CustomCamData("Tut_02_Cam", new Vector3(20.78594f, 5.172338f, -87.68798f), new Vector3(355.1671f, 0f, 0f))
	};
    /// <summary>
    /// Holds one of the two arrays above once OnExploTut has run, and is null before that.
    /// </summary>
    private  CustomCamData[] selectedCamData ;

    private  Gunner gunner;
    private  Archer archer;

    /// <summary>
    /// Returns false only for sceneParam 0 and 3, the two stages whose coroutines spawn fortress
    /// soldiers themselves; every other value, including out-of-range ones, returns true.
    /// </summary>
    public override bool OnSceneReadySpawnVikings ()
    {
        bool result;
        switch (sceneParam) {
        case 0:
        case 3:
            result = false;
            break;
        default:
            result = true;
            break;
        }
        return result;
    }

    /// <summary>
    /// Routes a skip to the handler of whichever tutorial currentTutorial names; with TUT_NONE or
    /// any other value it does nothing.
    /// </summary>
    public override void OnSkipHit()
    {
        switch (currentTutorial) {
        case Profile.Tutorial.TUT_SQUASH:
            this.SquashTutSkip();
            break;
        case Profile.Tutorial.TUT_EXPLO:
            this.ExploTutSkip();
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// The base setup runs first. With gameplay disabled only the soldiers are spawned and no stage
    /// coroutine starts; otherwise sceneParam 0 to 3 starts Meadow01 to Meadow04, and any other
    /// value starts nothing.
    /// </summary>
    public override void OnSceneReady()
    {
        base.OnSceneReady();

        if( !(GlobalObj.instance.gameplayEnabled) ) {
            SpawnSoldiers();
            return;
        }

        switch (sceneParam) {
        case 0:
            this.StartCoroutine(this.Meadow01());
            break;
        case 1:
            this.StartCoroutine(this.Meadow02());
            break;
        case 2:
            this.StartCoroutine(this.Meadow03());
            break;
        case 3:
            this.StartCoroutine(this.Meadow04());
            break;
        default:
            break;
        }
    }

    /// <summary>
    /// Stage 0: an optional squash tutorial, then a spawn run of two prefab setups over 55, a
    /// single closing wave, and FINAL_WAVE.
    /// </summary>
    public virtual IEnumerator Meadow01()
    {
        SpawnSoldiers();

        assaultState = AssaultState.RUN;
        VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
        VikingSpawnPoint.instance.DisableAllPrefabs();

        // The tutorial is offered only when enabled, on stage 0 or lower, and when it is not
        // already the last tutorial recorded in GlobalObj, so it is not shown twice in a row while
        // lastTutotial keeps that value.
        if( squashTut && 
            sceneParam <= 0 && 
            (GlobalObj.instance.lastTutotial != (int)Profile.Tutorial.TUT_SQUASH) ) {

            // It then plays when forced by ConstData or when the profile counter for this tutorial
            // is 0 or below; yielding on the coroutine holds the rest of the stage until that
            // coroutine ends.
            if( ConstData.instance.forceTutorial || (SaveData.instance.CurrentProfile().tutorial[(int)Profile.Tutorial.TUT_SQUASH] <= 0) ) {
                GlobalObj.instance.lastTutotial = (int)Profile.Tutorial.TUT_SQUASH;
                yield return StartCoroutine(this.OnSquashTut()); 
            }
        }

        // Rock setup and the in-game theme come after the tutorial, which matches
        // PlayMusicOnStartup returning false for this stage.
        DefRockSetup();
        SetInGameTheme();

        // Two silver coin carriers are queued, with first arguments drawn at random from 20–25 and
        // 30–35; each runs as its own coroutine, so neither blocks the stage.
        StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
            Random.Range(20f, 25f), 
            new[] { Box.Reward.SILVER_COIN }, 
            ComputeBoxCarrierSpeedMult() ) );
        StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
            Random.Range(30f, 35f), 
            new [] {Box.Reward.SILVER_COIN}, 
            ComputeBoxCarrierSpeedMult()) );

        // The same 55 goes to both prefab setups, to the progress bar, and to the threat threshold
        // waited on below, so change them together.
        float remainingTime =  55f;
        
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
            new VikingSpawnPoint.PrefabSetupData(0, 15, remainingTime, 4f, false),
            new VikingSpawnPoint.PrefabSetupData(14, 12, remainingTime, 4f, false)
        } );
        SetProgressBarTime(remainingTime, 0.95f);		
        // Resumes once SceneDefs reports threat at or below 55, then resets the bar to 2.5 and
        // runs one closing wave; the two one-element arrays match that single wave.
        yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(remainingTime)); 
        SetProgressBarTime(2.5f, 1f);  
        yield return StartCoroutine(AutoWarriorWave(new []
        {
            new WaveSpawner.WaveData(0, 5, 0, 0, 0, 0, 0, 0)
        }, new float[1], new float[1])); 

        assaultState = AssaultState.FINAL_WAVE;

        yield break;
    }

    /// <summary>
    /// Stage 1: three prefab setups over 65, with no soldiers spawned here and no closing wave.
    /// </summary>
    public virtual IEnumerator Meadow02 ()
    {
        assaultState = AssaultState.RUN;
        DefRockSetup();

        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
            Random.Range(17f, 22f), 
            new [] {Box.Reward.SILVER_COIN}, 
            ComputeBoxCarrierSpeedMult()) );
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
            Random.Range(33f, 35f), 
            new [] {Box.Reward.GOLD_COIN}, 
            ComputeBoxCarrierSpeedMult()) );

        float remainingTime =  65f;
        
        VikingSpawnPoint.instance.SetupPrefabsEx(
            new [] {
            new VikingSpawnPoint.PrefabSetupData(0, 10, remainingTime, 4f, false),
            new VikingSpawnPoint.PrefabSetupData(8, 20, remainingTime, 4f, false),
            new VikingSpawnPoint.PrefabSetupData(14, 5, remainingTime, 4f, false)} );
        SetProgressBarTime(remainingTime, 1f);

        // Checked once per frame, the loop ends only when threat is zero and the spawn pool is
        // empty, then the stage waits one more second before FINAL_WAVE.
        while( (threatLevel > 0) || (VikingSpawnPoint.instance.GetPooledCharsLeft() > 0) ) {
            yield return null;
        }
        yield return new WaitForSeconds(1f);

        assaultState = AssaultState.FINAL_WAVE;
        yield break;
    }
	
    /// <summary>
    /// Stage 2: ten scripted waves driven by AutoWarriorWave with a leading 10f argument.
    /// </summary>
    public virtual IEnumerator Meadow03()
    {		
        assaultState = AssaultState.RUN;
        DefRockSetup();

        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
            Random.Range(10f, 20f), 
            new [] {Box.Reward.SILVER_COIN}, 
            ComputeBoxCarrierSpeedMult()) );
        StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
            Random.Range(45f, 50f), 
            new [] {Box.Reward.GOLD_COIN}, 
            ComputeBoxCarrierSpeedMult()) );

        // Both arrays passed with waveSeries must have one entry per wave (ten waves, ten entries
        // of 8f and ten zeros), and SetProgressBarWaves gets the same series, so the bar matches
        // the waves.
        WaveSpawner.WaveData[] waveSeries = new [] {
            new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 4),
            new WaveSpawner.WaveData(0, 4, 0, 0, 0, 0, 0, 0),
            new WaveSpawner.WaveData(2, 0, 1, 0, 0, 0, 0, 0),
            new WaveSpawner.WaveData(0, 3, 1, 0, 0, 0, 0, 0),
            new WaveSpawner.WaveData(2, 0, 0, 0, 0, 0, 0, 2),
            new WaveSpawner.WaveData(1, 1, 1, 0, 0, 0, 0, 0),
            new WaveSpawner.WaveData(2, 1, 0, 0, 0, 0, 0, 0),
            new WaveSpawner.WaveData(0, 0, 0, 0, 0, 0, 0, 5),
            new WaveSpawner.WaveData(1, 0, 1, 0, 0, 0, 0, 3),
            new WaveSpawner.WaveData(1, 3, 1, 0, 0, 0, 0, 0)
        };

        VikingSpawnPoint.instance.SetProgressBarWaves(waveSeries, 1f);

        yield return StartCoroutine(AutoWarriorWave(10f, waveSeries, 
            new [] {8f, 8f, 8f, 8f, 8f, 8f, 8f, 8f, 8f, 8f}, 
            new float[10]));

        assaultState = AssaultState.FINAL_WAVE;
        yield break;
    }

    /// <summary>
    /// Stage 3: spawns archers, gunners and runners, sets random wind, starts the rock schedule and
    /// runs six waves.
    /// </summary>
    public virtual IEnumerator Meadow04 ()
    {	
        SpawnArchers();
        SpawnGunners(true);
        SpawnRunners();

        // Wind is picked at random from a soft and a strong wind from the fortress, each given 6f
        // and 10f.
        SetWindDataList(new [] {
            new WindData(WindType.FROM_FORTRESS_SOFT, 6f, 10f),
            new WindData(WindType.FROM_FORTRESS_STRONG, 6f, 10f)
        }, ListChangeMode.RANDOM_FROM_LIST);

        StartCoroutine(this.Meadow04RockMgr());
        StartCoroutine( VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(
            Random.Range(30f, 50f), 
            new [] {Box.Reward.SILVER_COIN}, 
            ComputeBoxCarrierSpeedMult()) );

        assaultState = AssaultState.RUN;

        WaveSpawner.WaveData[] waveSeries = new [] {
            new WaveSpawner.WaveData(2, 2, 2, 0, 0, 0, 0, 2),
            new WaveSpawner.WaveData(3, 3, 3, 0, 0, 0, 0, 0),
            new WaveSpawner.WaveData(1, 5, 1, 0, 0, 0, 0, 1),
            new WaveSpawner.WaveData(4, 0, 4, 0, 0, 0, 0, 0),
            new WaveSpawner.WaveData(1, 1, 5, 0, 0, 0, 0, 0),
            new WaveSpawner.WaveData(6, 0, 0, 0, 0, 0, 0, 0)};

        VikingSpawnPoint.instance.SetProgressBarWaves(waveSeries, 1f);
        // Six waves with six entries in each array, easing from 13f to 12f over the last three;
        // the zero array again matches the wave count.
        yield return StartCoroutine(AutoWarriorWave(waveSeries, 
            new [] {13f, 13f, 13f, 12.5f, 12.0f, 12.0f}, new float[6]));	
        assaultState = AssaultState.FINAL_WAVE;
        yield break;
    }

    /// <summary>
    /// Plays two soldier lines back to back, each held for GetInGameTextReadTime, with sling heat
    /// turned off for the duration; heat comes back on only if the coroutine reaches its end.
    /// </summary>
    public virtual IEnumerator SoldierDialog()
    {
        SlingShot.instance.heatEnabled = false;

        StartSpeech(SoundType.SOLDIER_SPEECH_02);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#EXPLO_TUT_01"), true, ConstData.instance.gunnerColor);
        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());

        StartSpeech(SoundType.SOLDIER_SPEECH_01);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#EXPLO_TUT_02"), true, ConstData.instance.archerColor);
        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());

        StopSpeech();
        GlobalObj.instance.HideInGameMsg();

        SlingShot.instance.heatEnabled = true;
        yield break;
    }
	
    /// <summary>
    /// Rock schedule for stage 3: after a 12-second wait it starts the soldier dialog, forces
    /// explosive rocks until three rocks have spawned, then switches to a looping five-rock list.
    /// </summary>
    public virtual IEnumerator Meadow04RockMgr ()
    {
        yield return new WaitForSeconds(12f);
        // StartCoroutine_Auto is not awaited, so the dialog and the explosive rock phase run
        // together.
        StartCoroutine_Auto(SoldierDialog());

        SetRockDataList( new []{new RockData(Rock.RockType.EXPLOSIVE_ROCK)}, 
            ListChangeMode.NO_CHANGE);
        yield return StartCoroutine(Util.WaitForRockSpawn(3)); 

        // The loop list holds four standard rocks and then one explosive, so in sequence order one
        // rock in five is explosive.
        SetRockDataList(new [] {
            new RockData(Rock.RockType.STANDARD_ROCK), 
            new RockData(Rock.RockType.STANDARD_ROCK), 
            new RockData(Rock.RockType.STANDARD_ROCK), 
            new RockData(Rock.RockType.STANDARD_ROCK), 
            new RockData(Rock.RockType.EXPLOSIVE_ROCK)}, 
            ListChangeMode.SEQUENCE_LOOP);
    }

    /// <summary>
    /// Scripted squash intro: a viking walks in, the archer and gunner talk, a hand sprite pulls
    /// the sling and the rock is released so a recorded flight can land on the viking. After every
    /// wait the coroutine checks that assaultState is still INTRO and returns if a skip has changed
    /// it, so no step after a skip touches the camera, hand or input.
    /// </summary>
    public virtual IEnumerator OnSquashTut()
    {
        // A fixed seed makes each showing of the tutorial draw the same random values from here
        // on.
        UnityEngine.Random.seed = 0;

        this.BackupStats();
        // Prefab 0 is kept as tutViking; the scripted speed changes and OnCrush act on this
        // reference.
        this.tutViking = VikingSpawnPoint.instance.SpawnPrefab(0) as Viking;
        this.tutViking.MovSpeed = 2.2f;
        this.vikingSpawned = true;
        currentTutorial = Profile.Tutorial.TUT_SQUASH;
        assaultState = AssaultState.INTRO;
		
        if( GlobalObj.instance.GetPanoramicAspect() ) {
            this.selectedStartCamData = this.startCam16_9;
        } else {
            this.selectedStartCamData = this.startCam4_3;
        }

        // Input stays off until SetGameMode near the end or in SquashTutSkip.
        InputMgr.instance.TweeningBoundsEnabled(false);
        InputMgr.instance.SetCinematicMode();
        InputMgr.instance.InputEnabled(false);
		
		yield return new WaitForSeconds(1.5f);
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

        Archer archer = Fortress.instance.GetArcher(0);
        SceneDefs.instance.SetCurrentCam("Intro_Archer_Cam");
        yield return new WaitForSeconds(2f);
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#SQUASH_TUT_01"), true));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

		
        SceneDefs.instance.SetCurrentCam("Intro_Viking_Cam");	
        yield return new WaitForSeconds(1.5f);
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

        yield return StartCoroutine(this.VikingFurious(LocMgr.GetText("#SQUASH_TUT_02"), true));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

        SceneDefs.instance.SetCurrentCam("Intro_Archer_Cam");
        yield return new WaitForSeconds(0.5f);
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#SQUASH_TUT_03"), true));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}
		
        Gunner gunner = Fortress.instance.GetGunner(0);
        SceneDefs.instance.SetCurrentCam("Intro_Gunner_Cam");
        yield return new WaitForSeconds(0.5f);
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

        yield return StartCoroutine(GunnerTalk(LocMgr.GetText("#SQUASH_TUT_04"), true));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

        // SpawnHand sets handGO; if it is null the tutorial stops here, before the range upgrade
        // is touched, so there is no level to restore.
        Hand hand = this.SpawnHand(false);
		if( this.handGO == null ) {
            yield break;
		}                        
		
        // Slot 10 of the profile levels is saved in savedSlingRangeLevel and set to zero, so the
        // scripted pull always gives the same range. Any value of 0 or more means a backup is
        // pending, and it is written back at the end or on skip, then reset to -1 so it is never
        // restored twice.
        this.savedSlingRangeLevel = SaveData.instance.CurrentProfile().GetLevel((int)Profile.Upgrade.SLING_RANGE);
        SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, 0);
		
        // The hand springs to 1 unit right of the sling center over 2 seconds, which matches the
        // 2-second wait below.
        hand.Press(0f);
        Vector3 slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
        iTween.MoveTo(this.handGO, new Hashtable() {
            {"x", slingshotPos.x + 1f},
            {"y", slingshotPos.y},
            {"z", 0f},
            {"easeType", "spring"},
            {"time", 2f}    			
        });
        yield return new WaitForSeconds(2f);
		if( this.assaultState != AssaultState.INTRO || this.handGO == null ) {
            yield break;
		}                        
		
        SceneDefs.instance.SetCurrentCam("Intro_Final_Cam");				
        float tutTime = 5.95f;
        // The viking speed is set so that covering the gap from its x to 30 takes 5.95 seconds;
        // from x = -10 that is 40 / 5.95, about 6.72.
        this.tutViking.lockedMovingSpeed = (30f - this.tutViking.trans.position.x)/tutTime;				
        hand.Press(1f);
        // SquashTutSkip releases the sling if it is still in the KINEMATIC state after this call.
        SlingShot.instance.StartKinematic(this.handGO.transform);
        yield return new WaitForSeconds(1f);
		if( this.assaultState != AssaultState.INTRO || this.handGO == null ) {
            yield break;
		}                        
		
        slingshotPos = SlingShot.instance.vSlingshotCenter.transform.position;
        // Direction (0.2, -1) normalised is about (0.196, -0.981); scaled by fMaxSlingshotLength
        // it gives a full-length pull down and slightly right. With a length of 4 the target is
        // the center plus (0.78, -3.92). The cast to Vector2 drops z, and the tween moves only x
        // and y.
        Vector2 dir = new Vector2(0.2f, -1f);
        dir = dir.normalized;
        Vector2 targetPos = (Vector2)(slingshotPos + (Vector3)(dir * SlingShot.instance.fMaxSlingshotLength));
        iTween.MoveTo(this.handGO, new Hashtable() {
            {"x", targetPos.x},
            {"y", targetPos.y},   			
            {"easeType", "easeOutQuad"},
            {"time", 1f}    			
        });
        yield return new WaitForSeconds(1.5f);		
		if( this.assaultState != AssaultState.INTRO || this.handGO == null ) {
            yield break;
		}                        
		
        // The seed is reset again right before release, so the launch draws the same values each
        // time no matter how many draws happened during the intro.
        UnityEngine.Random.seed = 0;
        hand.Release();
		
        this.rock = SlingShot.instance.GetRock().GetComponentInChildren(typeof(Rock)) as Rock;
        // The recorder is attached only when a clip is set and a Rock is found under the sling's
        // rock object; otherwise the shot goes ahead without one.
        if( (this.clip != null) && (this.rock != null) ) {
            this.recorder = this.rock.gameObject.AddComponent(typeof(RecordAnimation)) as RecordAnimation;
            this.recorder.Init(this.clip, this.rock.gameObject, this.recordMode, this.gameObject, true, 2f/30f);
        }
		
        // The release is triggered from code rather than by input, with forceLaunchBall set first.
        SlingShot.instance.forceLaunchBall = true;
        SlingShot.instance.OnSlingshotRelease(); 
        yield return new WaitForSeconds(3.45f);
		if( this.assaultState != AssaultState.INTRO || this.handGO == null ) {
            yield break;
		}                        
		
        // Writes back the range level saved before the pull and marks it restored; the check stops
        // this from writing when no backup is pending.
        if( this.savedSlingRangeLevel >= 0 ) {
            SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, this.savedSlingRangeLevel);
            this.savedSlingRangeLevel = -1;
        }
		
		if( this.assaultState != AssaultState.INTRO || this.handGO == null ) {
            yield break;
		}                        
		
        // Moves the hand 20 units right of the sling center over 2.5 seconds without waiting for
        // the tween to finish.
        iTween.MoveTo(this.handGO, new Hashtable() {
            {"x", slingshotPos.x + 20f},
            {"y", slingshotPos.y},
            {"z", 0f},
            {"time", 2.5f}    			
        } );

        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#SQUASH_TUT_05"), true, ConstData.instance.warriorColor);
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}                        
		
        SceneDefs.instance.SetCurrentCam("Intro_Archer_Cam");
        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#SQUASH_TUT_06"), true));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}                        
		
        SceneDefs.instance.SetCurrentCam("Intro_Gunner_Cam");
        yield return new WaitForSeconds(0.5f);
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}                        
		
        yield return StartCoroutine(GunnerTalk(LocMgr.GetText("#SQUASH_TUT_07"), true));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}                        
		
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
        InputMgr.instance.SetGameMode();
        // Hands the aspect-matched start camera to InputMgr and waits setCamTime for the move
        // before tidying up.
        InputMgr.instance.SetIntroFinalCam(this.selectedStartCamData);		
        yield return new WaitForSeconds(InputMgr.setCamTime);
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}                        
		
        this.DestroyHand();
        this.currentTutorial = Profile.Tutorial.TUT_NONE;
        // false marks a completed tutorial; SquashTutSkip passes true for the same tutorial.
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_SQUASH, false);
        assaultState = AssaultState.RUN;
        this.RestoreStats();
        yield break;
    }

    /// <summary>
    /// Ends the squash tutorial at any point and leaves the scene in the same state as a normal
    /// finish: game input, start camera, RUN, no current tutorial, restored stats and restored
    /// sling range.
    /// </summary>
    public virtual void SquashTutSkip ()
    {
        // A recorder in any mode other than NO_RECORD is destroyed and the reference cleared.
        if( this.recorder && this.recorder.recordMode != RecordAnimation.RecordMode.NO_RECORD ) {
            Destroy(this.recorder);
            this.recorder = null;
        }
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_SQUASH, true);
        StopCoroutine("OnSquashTut");
        this.RestoreStats();

        InputMgr.instance.SetGameMode();
        // If the sling is still in the KINEMATIC state, it is released with stickyBall set.
        if( SlingShot.instance.slingshotState == SlingshotState.KINEMATIC ) {
            SlingShot.instance.stickyBall = true;
            SlingShot.instance.OnSlingshotRelease();
        }
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
        this.DestroyHand();
        // The running tutorial coroutine sees RUN at its next INTRO check and returns.
        assaultState = AssaultState.RUN;
        currentTutorial = Profile.Tutorial.TUT_NONE;
        InputMgr.instance.SetIntroFinalCam(this.selectedStartCamData);

        // Restores the range level only if OnSquashTut stored it and has not put it back yet; -1
        // means there is nothing to restore.
        if( this.savedSlingRangeLevel >= 0 ) {
            SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, this.savedSlingRangeLevel);
            this.savedSlingRangeLevel = -1;
        }
    }

    /// <summary>
    /// Scripted explosive rock tutorial: shows five soldier messages with reload off for the first
    /// four, waits for the sling to reach LOADED, shows a last message and returns control. Each
    /// wait is followed by the same INTRO check as in OnSquashTut, so ExploTutSkip can end it.
    /// </summary>
    public virtual IEnumerator OnExploTut()
    {
        this.BackupStats();

        currentTutorial = Profile.Tutorial.TUT_EXPLO;
        assaultState = AssaultState.INTRO;        
        InputMgr.instance.TweeningBoundsEnabled(true);
        InputMgr.instance.InputEnabled(false); 
        InputMgr.instance.SetCinematicMode();
		
        if( GlobalObj.instance.GetPanoramicAspect() ) {
            this.selectedCamData = this.tutCamData16_9;
        } else {
            this.selectedCamData = this.tutCamData4_3;
        }
        InputMgr.instance.SetCurrentCam(this.selectedCamData[0]);

        // Missing soldiers are created for the dialog: a gunner set up with explosive rocks and an
        // archer in slot 0.
        if( Fortress.instance.GetGunner(0) == null ) {
            this.InitGunner(Rock.RockType.EXPLOSIVE_ROCK);
        }

        if( Fortress.instance.GetArcher(0) == null ) {
            this.archer = Fortress.instance.InitializeArcher(0);
        }                                       

        SlingShot.instance.EnableReload(false);
        
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#EXPLO_TUT_01"), true, ConstData.instance.gunnerColor); 
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#EXPLO_TUT_02"), true, ConstData.instance.archerColor); 
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}
		
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#EXPLO_TUT_03"), true, ConstData.instance.gunnerColor); 
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}
		
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#EXPLO_TUT_04"), true, ConstData.instance.archerColor); 
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}                        
			
        InputMgr.instance.SetCurrentCam(this.selectedCamData[1], 1f, "spring");
        SlingShot.instance.EnableReload(true);
		
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#EXPLO_TUT_05"), true, ConstData.instance.runnerColor); 
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}                        

        // Polls each frame until the sling reports LOADED, and also returns early if a skip
        // changes assaultState.
        while( SlingShot.instance.slingshotState != SlingshotState.LOADED ) {
            yield return null;
			if( this.assaultState != AssaultState.INTRO ) {
                yield break;
			}
		}
					
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#EXPLO_TUT_06"), true, ConstData.instance.gunnerColor); 
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(SceneDefs.g_TextReadTime));
		if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}                        
		
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
        InputMgr.instance.SetGameMode();
        // Camera index 1, already eased to above, becomes the final camera when game mode resumes.
        InputMgr.instance.SetIntroFinalCam(this.selectedCamData[1]);
        yield return new WaitForSeconds(InputMgr.setCamTime);
        if( this.assaultState != AssaultState.INTRO ) {
            yield break;
		}

        currentTutorial = Profile.Tutorial.TUT_NONE;
        // false marks a completed tutorial; ExploTutSkip passes true.
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_EXPLO, false);

        assaultState = AssaultState.RUN;
        this.RestoreStats();

        yield break;
    }

    /// <summary>
    /// Ends the explosive tutorial at any point and restores stats and input. It also spawns
    /// archers, gunners and runners and sets siege type FORTRESS, which a normal finish of
    /// OnExploTut does not do.
    /// </summary>
    public virtual void ExploTutSkip ()
    {
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_EXPLO, true);
        StopCoroutine("OnExploTut");
        this.RestoreStats();

        // Reload is turned back on in case the skip came while OnExploTut still had it off.
        SlingShot.instance.EnableReload(true);
        InputMgr.instance.SetGameMode();

        if( SlingShot.instance.slingshotState == SlingshotState.KINEMATIC ) {
            SlingShot.instance.stickyBall = true;
            SlingShot.instance.OnSlingshotRelease();
        }
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
        this.DestroyHand();
        assaultState = AssaultState.RUN;
        currentTutorial = Profile.Tutorial.TUT_NONE;

        this.SpawnArchers();
        this.SpawnGunners(true);
        this.SpawnRunners();
        Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;
        InputMgr.instance.SetIntroFinalCam(this.selectedCamData[1]);
    }
    
    /// <summary>
    /// Schedules OnCrush 3.3 seconds ahead and sets the viking speed so it reaches x = 30.2 in that
    /// same 3.3 seconds, arriving as the crush fires; from x = 20 the speed is 10.2 / 3.3, about
    /// 3.09.
    /// </summary>
    public virtual void OnRecordPlayback ()
    {
        float time = 3.3f;
        Invoke("OnCrush", time);

        if( this.tutViking != null ) {
            this.tutViking.lockedMovingSpeed = (30.2f - this.tutViking.trans.position.x)/time;				
        }
    }

    /// <summary>
    /// Crushes the tutorial viking with the stored rock and a downward vector of 100; if either
    /// reference is null, nothing happens.
    /// </summary>
    public virtual void OnCrush ()
    {
        if( this.rock != null && this.tutViking != null ) {
            this.tutViking.Crush(rock, new Vector3(0, -100, 0));
        }
    }

    /// <summary>
    /// Music is held back only for stage 0, where Meadow01 calls SetInGameTheme itself after the
    /// optional tutorial.
    /// </summary>
    public override bool PlayMusicOnStartup ()
    {
        return sceneParam != 0;
    }
	
}

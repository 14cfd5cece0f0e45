/// <summary>
/// Runs an optional scripted intro before assault 27. DoAssault27 sets up rocks, the star and spawn
/// state. If the tutorial is due, it waits on OnChasmTut, a cinematic that spawns five vikings
/// walking to fixed x positions, moves the camera through six preset shots chosen by screen aspect,
/// and shows dialogue. After every wait the cinematic checks that assaultState is still INTRO, so a
/// skip (OnSkipHit to ChasmTutSkip, which sets RUN) ends it at its next resume. Both endings
/// retreat the vikings, re-enable the catapult obstacle and hand control back to game mode.
/// </summary>
[System.Serializable]
public class ChasmTutorialScene : SpringScene
{
    /// <summary>
    /// Gates the tutorial in DoAssault27; the constructor sets it to true.
    /// </summary>
    public bool chasmTut;
    
    /// <summary>
    /// X position each tutorial viking walks to. Its length sets how many vikings spawn. Index i
    /// also reads vikingDelay and vikingType, so all three arrays must keep the same length.
    /// </summary>
    [System.NonSerialized]
    public static float[] vikingTargetX = new float[] { -2.045958f, -4.844086f, -6.449573f, -8.664705f, -9.491989f };
    
    /// <summary>
    /// Seconds to wait after spawning viking i; only positive entries wait, and the last entry
    /// waits after the final spawn.
    /// </summary>
    [System.NonSerialized]
    public static float[] vikingDelay = new float[] { 1.5f, 0.5f, 0.33f, 0.45f, 0.55f };
    
    /// <summary>
    /// Cast to int and used as the prefab index passed to SpawnPrefab.
    /// </summary>
    [System.NonSerialized]
    public static VikingSpawnPoint.VikingType[] vikingType = new VikingSpawnPoint.VikingType[]
        {
            VikingSpawnPoint.VikingType.FAST_WARRIOR,
            VikingSpawnPoint.VikingType.REGULAR_WARRIOR,
            VikingSpawnPoint.VikingType.STRONG_WARRIOR,
            VikingSpawnPoint.VikingType.RANGE_WARRIOR,
            VikingSpawnPoint.VikingType.REGULAR_WARRIOR
        };
    
    /// <summary>
    /// Camera shots in the order OnChasmTut uses them (indices 0 to 5), not in the order of their
    /// names; index 5 is the final gameplay shot.
    /// </summary>
    private CustomCamData[] tutCamData4_3;
    
    private CustomCamData[] tutCamData16_9;
    
    /// <summary>
    /// Set by OnChasmTut before its first yield, in the same step that makes currentTutorial
    /// TUT_CHASM, so it is filled whenever a skip can run.
    /// </summary>
    private CustomCamData[] selectedCamData;
    
    private Viking[] vikingBunch;
    
    /// <summary>
    /// Makes SpawnVikingTutBunch spawn only once per scene object.
    /// </summary>
    private bool vikingBunchSpawned;
    
    /// <summary>
    /// Hidden during the intro; whichever path ends the intro re-enables it and then clears it to
    /// null, so later paths skip it.
    /// </summary>
    public CatapultObstacle catapultObstacle;
    
    public ChasmTutorialScene()
    {
        chasmTut = true;
        tutCamData4_3 = new CustomCamData[]
            {
                new CustomCamData("Tut_01_Cam", new UnityEngine.Vector3(-12.49304f, 8.068966f, -58.64474f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_02_Cam", new UnityEngine.Vector3(-4.687233f, 5.639522f, -82.45561f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_04_Cam", new UnityEngine.Vector3(-3.475521f, 8.351793f, -58.4027f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_03_Cam", new UnityEngine.Vector3(-6.64025f, 7.472015f, -74.67609f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_06_Cam", new UnityEngine.Vector3(16.29515f, 5.165062f, -111.87903f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_07_Cam", new UnityEngine.Vector3(15.56964f, 7.402003f, -160.7983f), new UnityEngine.Vector3(355.0f, 0, 0))
            };
        tutCamData16_9 = new CustomCamData[]
            {
                new CustomCamData("Tut_01_Cam", new UnityEngine.Vector3(-11.61186f, 8.068966f, -58.64474f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_02_Cam", new UnityEngine.Vector3(-4.687233f, 5.639522f, -82.45561f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_04_Cam", new UnityEngine.Vector3(-3.475521f, 8.351793f, -58.4027f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_03_Cam", new UnityEngine.Vector3(-6.64025f, 7.472015f, -74.67609f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_06_Cam", new UnityEngine.Vector3(9.904665f, 6.545857f, -99.92673f), new UnityEngine.Vector3(355, 0, 0)), 
                new CustomCamData("Tut_07_Cam", new UnityEngine.Vector3(12.49225f, 7.402003f, -152.2941f), new UnityEngine.Vector3(355.0f, 0, 0))
            };
    }
    
    public override void OnSkipHit()
    {
        if (this.currentTutorial == Profile.Tutorial.TUT_CHASM)
        {
            ChasmTutSkip();
        }
    }

    /// <summary>
    /// Starts the real work as a separate coroutine and returns an empty enumerator, so the caller
    /// does not wait on the intro.
    /// </summary>
    public override System.Collections.IEnumerator Assault27()
    {
        this.StartCoroutine_Auto(this.DoAssault27());
        return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
    }

    public virtual System.Collections.IEnumerator DoAssault27()
    {
        SetRockDataList(new [] {new RockData(Rock.RockType.STANDARD_ROCK, 0)}, ListChangeMode.NO_CHANGE);
        // One star slot, filled at index 0 by the next call.
        starManagementData = new StartManagementData[1];
        SetupCatapultObstacleTimedDestructionStar("Catapult_Obstacle", 0);
        assaultState = AssaultState.RUN;
        VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
        VikingSpawnPoint.instance.DisableAllPrefabs();
        // Runs only on sceneParam 0 and when the last tutorial was not 18. It also needs
        // forceTutorial or a profile count at 18 of zero or less. Recording 18 stops an immediate
        // replay.
        if (this.chasmTut && this.sceneParam == 0 && GlobalObj.instance.lastTutotial != 18 && (ConstData.instance.forceTutorial || SaveData.instance.CurrentProfile().tutorial[18] <= 0))
        {
            GlobalObj.instance.lastTutotial = 18;
            yield return this.StartCoroutine(OnChasmTut());
        }
        SetInGameTheme();
        // Only reached with a non-null obstacle when the intro did not run, since both intro
        // endings clear it.
        if (this.catapultObstacle != null)
        {
            this.catapultObstacle.gameObject.SetActive(true);
            this.catapultObstacle.acceptsVikings = true;
            this.catapultObstacle = null;
        }
        // Starts the base assault through the wrapper so the overridden Assault27 is not called
        // again.
        this.StartCoroutine_Auto(this.BaseAssault27());
    }

    /// <summary>
    /// Places each viking at startX on the floor, sets its speed and sends it to its target. It
    /// stops early if the intro ends during a delay; unfilled slots stay null, which
    /// VikingBunchRetreat tolerates.
    /// </summary>
    public virtual System.Collections.IEnumerator SpawnVikingTutBunch(float startX, float vikingSpeed)
    {
        if (this.vikingBunchSpawned == false)
        {
            this.vikingBunchSpawned = true;
            this.vikingBunch = new Viking[vikingTargetX.Length];
            for (int i = 0; i < vikingBunch.Length; i ++)
            {
                this.vikingBunch[i] = VikingSpawnPoint.instance.SpawnPrefab((int)vikingType[i]) as Viking;
                UnityEngine.Vector3 position = this.vikingBunch[i].trans.position;
                position.x = startX;
                this.vikingBunch[i].trans.position = position;
                // Reread after moving x, so the floor height is taken at the new x.
                position = this.vikingBunch[i].trans.position;
                position.y = this.GetFloorHeight(this.vikingBunch[i].trans.position.x);
                this.vikingBunch[i].trans.position = position;
                this.vikingBunch[i].MovSpeed = vikingSpeed;
                this.vikingBunch[i].MoveTo(vikingTargetX[i]);
                if (vikingDelay[i] > 0)
                {
                    yield return new UnityEngine.WaitForSeconds(vikingDelay[i]);
                    if (this.assaultState != AssaultState.INTRO)
                    {
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends every non-null, living viking back at a random speed between 7 and 8.
    /// </summary>
    public virtual void VikingBunchRetreat()
    {
        if (vikingBunch != null)
        {
            int i;
            for (i = 0; i < vikingBunch.Length; i++)
            {
                if (vikingBunch[i] != null && vikingBunch[i].IsAlive())
                {
                    vikingBunch[i].MovSpeed = UnityEngine.Random.Range(7.0f, 8.0f);
                    vikingBunch[i].OrderRetreat();
                }
            }
        }
    }

    public virtual System.Collections.IEnumerator OnChasmTut()
    {
        // Soft wind from the fortress for 3 then a breeze for 5, looping.
        SetWindDataList(new WindData[]{new WindData(WindType.FROM_FORTRESS_SOFT, 3f, 3f), new WindData(WindType.SOFT_BREEZE, 5f, 5f)}, ListChangeMode.SEQUENCE_LOOP);
        if (this.catapultObstacle != null)
        {
            this.catapultObstacle.gameObject.SetActive(false);
            this.catapultObstacle.acceptsVikings = false;
        }
        this.currentTutorial = Profile.Tutorial.TUT_CHASM;
        this.assaultState = AssaultState.INTRO;
        InputMgr.instance.TweeningBoundsEnabled(false);
        float startX = 0;
        float vikingSpeed = 0;
        // Wide screens start the vikings 5 units further left (-30.64 against -25.64) and walk
        // them faster (6.25 against 6.0).
        if (GlobalObj.instance.GetPanoramicAspect())
        {
            this.selectedCamData = tutCamData16_9;
            startX = -30.63715f;
            vikingSpeed = 6.25f;
        }
        else
        {
            this.selectedCamData = tutCamData4_3;
            startX = -25.63715f;
            vikingSpeed = 6.0f;
        }
        // Runs alongside the cinematic. vikingBunch and its slot 0 are filled before the spawner's
        // first yield, so the later FaceLeft and FaceRight calls find viking 0.
        this.StartCoroutine(SpawnVikingTutBunch(startX, vikingSpeed));
        InputMgr.instance.SetCurrentCam(this.selectedCamData[0], 0);
        InputMgr.instance.SetCinematicMode();
        InputMgr.instance.InputEnabled(false);
        yield return new UnityEngine.WaitForSeconds(2.5f);
        // Each resume repeats this check; a skip sets RUN, and the coroutine exits here instead of
        // moving the camera again.
        if (this.assaultState != AssaultState.INTRO)
        {
            yield break;
        }
        StartSpeech(SoundType.FURIOUS);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#CHASM_TUT_01"), true, ConstData.instance.warrior2Color);
        float panTime = 4.0f;
        InputMgr.instance.SetCurrentCam(this.selectedCamData[1], panTime);
        yield return new UnityEngine.WaitForSeconds(panTime);
        if (this.assaultState != AssaultState.INTRO)
        {
            yield break;
        }
        InputMgr.instance.SetCurrentCam(this.selectedCamData[2], 1.0f);
        yield return this.StartCoroutine(VikingTalk(LocMgr.GetText("#CHASM_TUT_02"), true, ConstData.instance.warrior2Color));
        if (this.assaultState != AssaultState.INTRO)
        {
            yield break;
        }
        // Turns the first viking toward the others while they talk.
        vikingBunch[0].FaceLeft();
        InputMgr.instance.SetCurrentCam(this.selectedCamData[3], 0.75f);
        yield return this.StartCoroutine(VikingTalk(LocMgr.GetText("#CHASM_TUT_03"), true));
        if (this.assaultState != AssaultState.INTRO)
        {
            yield break;
        }
        yield return this.StartCoroutine(VikingTalk(LocMgr.GetText("#CHASM_TUT_04"), true));
        if (this.assaultState != AssaultState.INTRO)
        {
            yield break;
        }
        vikingBunch[0].FaceRight();
        panTime = 2.0f;
        InputMgr.instance.SetCurrentCam(this.selectedCamData[4], panTime);
        yield return new UnityEngine.WaitForSeconds(panTime);
        if (this.assaultState != AssaultState.INTRO)
        {
            yield break;
        }
        yield return this.StartCoroutine(ArcherTalk(LocMgr.GetText("#CHASM_TUT_05"), true));
        if (this.assaultState != AssaultState.INTRO)
        {
            yield break;
        }
        panTime = 2.0f;
        InputMgr.instance.SetCurrentCam(this.selectedCamData[3], panTime);
        yield return new UnityEngine.WaitForSeconds(panTime);
        if (this.assaultState != AssaultState.INTRO)
        {
            yield break;
        }
        yield return this.StartCoroutine(VikingTalk(LocMgr.GetText("#CHASM_TUT_06"), true, ConstData.instance.warrior2Color));
        if (this.assaultState != AssaultState.INTRO)
        {
            yield break;
        }
        VikingBunchRetreat();
        if (this.catapultObstacle != null)
        {
            this.catapultObstacle.gameObject.SetActive(true);
            this.catapultObstacle.acceptsVikings = true;
            this.catapultObstacle = null;
        }
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
        InputMgr.instance.SetGameMode();
        // Waits for the move to the final shot before restoring camera bounds and input.
        InputMgr.instance.SetIntroFinalCam(this.selectedCamData[5]);
        yield return new UnityEngine.WaitForSeconds(InputMgr.setCamTime);
        InputMgr.instance.TweeningBoundsEnabled(true);
        InputMgr.instance.InputEnabled(true);
        this.currentTutorial = Profile.Tutorial.TUT_NONE;
        // Records normal completion; the skip path passes true instead.
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_CHASM, false);
        this.assaultState = AssaultState.RUN;
    }

    /// <summary>
    /// Records the tutorial as skipped, stops the named coroutines and does the same cleanup as a
    /// normal ending.
    /// </summary>
    public virtual void ChasmTutSkip()
    {
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.TUT_CHASM, true);
        StopCoroutine("OnChasmTut");
        StopCoroutine("SpawnVikingTutBunch");
        VikingBunchRetreat();
        if (this.catapultObstacle != null)
        {
            this.catapultObstacle.gameObject.SetActive(true);
            this.catapultObstacle.acceptsVikings = true;
            this.catapultObstacle = null;
        }
        InputMgr.instance.SetIntroFinalCam(this.selectedCamData[5]);
        InputMgr.instance.SetGameMode();
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
        // RUN also makes any still-running intro coroutine exit at its next state check.
        this.assaultState = AssaultState.RUN;
        this.currentTutorial = Profile.Tutorial.TUT_NONE;
    }

    public override bool PlayMusicOnStartup()
    {
        return false;
    }

    /// <summary>
    /// Wraps base.Assault27 in a plain method so a coroutine can start the base version instead of
    /// this override.
    /// </summary>
    internal System.Collections.IEnumerator BaseAssault27()
    {
        return base.Assault27();
    }
}

/*
 * Runs a scripted tutorial level as a chain of coroutines. OnSceneReady calls Assault01Start,
 * which either plays a camera-and-dialogue intro or goes straight to StartAssault01, the wave
 * script with an arrow, a slingshot and a runner phase, each gated by a public flag, ending in
 * FINAL_WAVE. OnSlingshotTut and OnRunnerTut switch assaultState to INTRO and back to RUN. Each
 * coroutine re-checks assaultState after its waits and quits once it changes, so the skip handlers
 * reached through OnSkipHit end a sequence by resetting that state and restoring input, camera and
 * saved values themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Boo.Lang;

[Serializable]
public class SoldierTutorialScene : TutorialScene
{
    /// <summary>
    /// Each of these three flags gates one phase of StartAssault01; a cleared flag skips that
    /// phase's spawning and its tutorial entirely.
    /// </summary>
    public bool arrowTut = true;
    public bool slingTut = true;
    public bool runnerTut = true;
    /// <summary>
    /// When set, OnSlingshotTut attaches a RecordAnimation to the launched rock, initialised with
    /// this clip and recordMode; when null, no recorder is added.
    /// </summary>
    public AnimationClip clip;
    public RecordAnimation.RecordMode recordMode = RecordAnimation.RecordMode.PLAYBACK;
    /// <summary>
    /// Optional; every use checks it first. acceptsVikings is switched off at scene start, during
    /// the arrow phase and while the slingshot tutorial runs, and on during the slingshot waves.
    /// </summary>
    public TauntObstacle tauntObstacle = null;

    /// <summary>
    /// Camera position saved when the intro or the runner tutorial starts, so both the normal
    /// ending and the skip path can move the camera back to it.
    /// </summary>
    private Vector3 camInitPos;
    /// <summary>
    /// Set when the intro or the slingshot tutorial spawns its own viking. The slingshot phase
    /// reads it to pick the smaller wave and to skip its extra left-border spawn.
    /// </summary>
    private bool introVikingSpawned;
    private HudTutorial introTut;
    /// <summary>
    /// Guards PrincessPanic so the panic is triggered once even though both DelayedPanic and the
    /// intro itself call it.
    /// </summary>
    private bool princessPanic;
    public Viking introViking = null;
    /// <summary>
    /// Holds the SLING_RANGE upgrade level while the tutorial forces it to 0; -1 means nothing is
    /// saved, which keeps the normal path and the skip path from restoring it twice.
    /// </summary>
    private int savedSlingRangeLevel = -1;
    /// <summary>
    /// The rock launched by the tutorial; OnCrush needs it together with slingTutViking.
    /// </summary>
    private Rock rock;
    private RecordAnimation recorder;
    /// <summary>
    /// Viking spawned for the slingshot demonstration; its locked speed is tuned so it meets the
    /// demonstration rock.
    /// </summary>
    private Viking slingTutViking;

    public override bool OnSceneReadySpawnVikings()
    {
        return false;
    }

    /// <summary>
    /// Skip is honoured only while a scripted sequence owns the scene (assaultState INTRO).
    /// currentTutorial picks the handler; with no tutorial active, only level index 0 has an intro
    /// skip.
    /// </summary>
    public override void OnSkipHit()
    {
        if (assaultState != AssaultState.INTRO)
            return;

        switch (currentTutorial)
        {
            // Nothing to stop here: the arrow tutorial runs under RUN state, so the INTRO check
            // above already returns before this case matters.
            case Profile.Tutorial.ARROW:
                // skip nothing;
                break;
            case Profile.Tutorial.SLINGSHOT:
                SlingshotTutSkip();
                break;
            case Profile.Tutorial.RUNNER:
                RunnerTutSkip();
                break;
            default:
                {
                    int index = GlobalObj.instance.currentLevelIndex;
                    switch (index)
                    {
                        case 0:
                        OnAssault01IntroSkip();
                        break;
                        default: break;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// With gameplay disabled only the soldiers are placed and no assault starts; otherwise the
    /// scripted assault begins.
    /// </summary>
    public override void OnSceneReady()
    {
        base.OnSceneReady();

        if (tauntObstacle)
            tauntObstacle.acceptsVikings = false;

        // Trophies are disabled for the life of this scene and re-enabled in OnSceneDestroy.
        GlobalObj.instance.EnableTrophies(false);
        if (!GlobalObj.instance.gameplayEnabled)
            SpawnSoldiers();
        else
            Assault01Start();
    }

    public override void OnSceneDestroy()
    {
        // The global object may already be gone during teardown, so it is checked before trophies
        // are turned back on.
        if (GlobalObj.instance)
            GlobalObj.instance.EnableTrophies(true);
        base.OnSceneDestroy();
    }

    /// <summary>
    /// The intro plays only when intro is set and lastTutotial does not already hold 26; it is
    /// written before the coroutine starts, so another call while the value stays 26 goes straight
    /// to the waves.
    /// </summary>
    public virtual void Assault01Start()
    {
        if (intro && GlobalObj.instance.lastTutotial != 26)
        {
            GlobalObj.instance.lastTutotial = 26;
            StartCoroutine(Assault01StartIntro());
        }
        else
        {
            SetInGameTheme();
            StartCoroutine(StartAssault01());
        }
    }

    /// <summary>
    /// Builds the princess HUD lazily: an existing live instance is reused. If the instantiated
    /// prefab has no HudTutorial, one is added and initialised with its filter disabled, then the
    /// princess is placed and set idle.
    /// </summary>
    public virtual void CreateIntroTut()
    {
        if (introTut == null)
        {
            GameObject g = (GameObject) Instantiate(GlobalObj.instance.tutPrefab);
            if (g)
            {
                introTut = g.GetComponent(typeof(HudTutorial)) as HudTutorial;
                if (introTut == null)
                {
                    introTut = g.AddComponent(typeof(HudTutorial)) as HudTutorial;
                    introTut.Initialize(true);
                    introTut.EnableFilterCol(false);
                }
            }

            if (introTut)
            {
                introTut.InitPrincess(1.0f);
                introTut.PrincessIdle(0);
            }
        }
    }

    /// <summary>
    /// Delayed hide with the default half-second delay.
    /// </summary>
    public virtual void RequestDestroyIntroTut()
    {
        RequestDestroyIntroTut(0.5f);
    }

    /// <summary>
    /// Leaves introTut assigned, so CreateIntroTut keeps reusing it until Unity reports the object
    /// destroyed.
    /// </summary>
    public virtual void RequestDestroyIntroTut(float delay)
    {
        if (introTut)
            StartCoroutine(introTut.HideAndDestroy(delay, 3.5f));
    }

    /// <summary>
    /// Same hide with no delay, but the field is cleared at once so the next CreateIntroTut builds
    /// a fresh HUD.
    /// </summary>
    public virtual void DoDestroyIntroTut()
    {
        if (introTut)
        {
            StartCoroutine(introTut.HideAndDestroy(0, 3.5f));
            introTut = null;
        }
    }

    /// <summary>
    /// Hides the princess directly without starting a coroutine; used by the intro skip right after
    /// StopAllCoroutines.
    /// </summary>
    public virtual void DoDestroyIntroTutNow()
    {
        if (introTut)
        {
            introTut.HidePrincess(3.5f);
            introTut = null;
        }
    }

    /// <summary>
    /// Fallback timer for the panic: fires 4.5 s after being started unless the intro has ended by
    /// then.
    /// </summary>
    public virtual IEnumerator DelayedPanic()
    {
        yield return new WaitForSeconds(4.5f);
        if (assaultState != AssaultState.INTRO)
            yield break;

        PrincessPanic();
    }

    public virtual void PrincessPanic()
    {
        if (!princessPanic)
        {
            princessPanic = true;
            Fortress.instance.PrincessToPanic(true);
        }
    }

    /// <summary>
    /// Scripted opening: freeze input and spawning, pan the camera, show five princess messages,
    /// spawn one weak warrior that walks in and taunts, then let the player attack it. After every
    /// wait the state is checked so a skip can cut in anywhere.
    /// </summary>
    public virtual IEnumerator Assault01StartIntro()
    {
        camInitPos = InputMgr.instance.currentCam.transform.position;
        assaultState = AssaultState.INTRO;

        Fortress.instance.PrincessIdle();
        InputMgr.instance.SetCinematicMode();
        // One frame passes after entering cinematic mode; a skip in that frame changes the state
        // and ends the coroutine before input is frozen.
        yield return null;

        if (assaultState != AssaultState.INTRO)
            yield break;

        InputMgr.instance.InputEnabled(false);
        // Spawning stays off until the intro finishes or is skipped, so only the scripted viking
        // is on the field.
        VikingSpawnPoint.instance.spawnDisabled = true;
        InputMgr.instance.TweeningBoundsEnabled(false);
        InputMgr.instance.CamFocusFromFortress(50, 25, 3, false);

        yield return new WaitForSeconds(3);

        if (assaultState != AssaultState.INTRO)
            yield break;

        CreateIntroTut();
        InputMgr.instance.CamFocus(
            new Vector3(30.71489f, 7.384365f),
            new Vector3(59.7f, 31.1f, 0.0f),
            1.5f,
            false
        );

        yield return new WaitForSeconds(1.5f);

        if (assaultState != AssaultState.INTRO)
            yield break;

        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#INTRO_01_01"),
            true, ConstData.instance.princessColor);
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));

        if (assaultState != AssaultState.INTRO)
            yield break;

        InputMgr.instance.MoveTo(new Vector3(49.16447f, 18.131f, -56.58f), 1f);
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(1.5f));

        if (assaultState != AssaultState.INTRO)
            yield break;

        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#INTRO_01_02"),
            false, ConstData.instance.princessColor);
        
        // Panic is re-armed here and will fire at the earliest of DelayedPanic or the code below,
        // both measured from startTime.
        princessPanic = false;
        float startTime = Time.realtimeSinceStartup;
        StartCoroutine(DelayedPanic());

        yield return StartCoroutine(
            Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime() - 0.5f));

        if (assaultState != AssaultState.INTRO)
            yield break;

        // Tops the wait up to 4.5 s since the message appeared. If reading took 3 s, delta is 1.5
        // and the coroutine waits 1.5 s more; if the player tapped through in 5 s, delta is
        // negative and no wait happens.
        float delta = 4.5f - (Time.realtimeSinceStartup - startTime);
        if (delta > 0)
        {
            yield return new WaitForSeconds(delta);

            if (assaultState != AssaultState.INTRO)
                yield break;
        }

        PrincessPanic();

        // The returned object is cast to Viking without a check; later steps dereference
        // introViking directly.
        introViking = VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR) as Viking;
        introViking.MovSpeed = 5.0f;
        introVikingSpawned = true;

        yield return new WaitForSeconds(1.5f);

        if (assaultState != AssaultState.INTRO)
            yield break;

        InputMgr.instance.MoveTo(new Vector3(13.50234f, 9.04f, -73.29f), 2.5f);
        yield return new WaitForSeconds(2);

        if (assaultState != AssaultState.INTRO)
            yield break;

        // Polls each frame until the viking reaches x 10.5, then makes it taunt.
        while (introViking.trans.position.x < 10.5f)
        {
            yield return null;

            if (assaultState != AssaultState.INTRO)
                yield break;
        }

        introViking.StartTaunt(true, -1, false);
        AudioMgr.instance.PlayClip(SoundType.VIKING_TAUNT, introViking.trans.position.x);

        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#INTRO_01_03"),
            false, ConstData.instance.princessColor);
        
        yield return StartCoroutine(
            Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));

        if (assaultState != AssaultState.INTRO)
            yield break;

        InputMgr.instance.EnableCamSpring(false);
        InputMgr.instance.MoveTo(new Vector3(33f, 9.943512f, -59.05233f), 1.5f);

        // Archers appear while the camera pans, ready for the upcoming attack on the viking.
        SpawnArchers();
        yield return new WaitForSeconds(2f);

        if (assaultState != AssaultState.INTRO)
            yield break;

        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#INTRO_01_04"),
            true, ConstData.instance.princessColor);
        
        yield return StartCoroutine(
            Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));

        if (assaultState != AssaultState.INTRO)
            yield break;

        introViking.StartRunning();
        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#INTRO_01_05"),
            true, ConstData.instance.princessColor);

        // The HUD hide is scheduled 2.5 s ahead so the princess stays visible while the last
        // message is read.
        RequestDestroyIntroTut(2.5f);

        InputMgr.instance.MoveTo(camInitPos, 1f);

        yield return new WaitForSeconds(1f);

        if (assaultState != AssaultState.INTRO)
            yield break;

        // Waits until the viking is within 17 units of the fortress on x, then issues an attack on
        // it and hands the camera back to game mode.
        while (Fortress.instance.GetPos().x - introViking.trans.position.x > 17f)
        {
            yield return null;

            if (assaultState != AssaultState.INTRO)
                yield break;
        }

        InputMgr.instance.Attack(introViking.transform.position, introViking.gameObject);        
        InputMgr.instance.SetGameMode();

        yield return new WaitForSeconds(1.5f);

        if (assaultState != AssaultState.INTRO)
            yield break;

        StopSpeech();
        SetInGameTheme();
        GlobalObj.instance.HideInGameMsg();
        InputMgr.instance.InputEnabled(true);

        // Spawning is re-enabled and intro cleared before the waves start, mirroring what
        // OnAssault01IntroSkip does.
        VikingSpawnPoint.instance.spawnDisabled = false;
        intro = false;
        StartCoroutine(StartAssault01());
    }

    /// <summary>
    /// Skips the opening from any point: stops every coroutine on this component, sends a living
    /// intro viking running at the scripted speed, and restores time scale, camera, music, input
    /// and spawning before starting the waves directly.
    /// </summary>
    public virtual void OnAssault01IntroSkip()
    {
        StopAllCoroutines();

        if (introViking && introViking.IsAlive())
        {
            introViking.MovSpeed = 5.0f;
            introViking.StartRunning();
        }

        DoDestroyIntroTutNow();

        // Camera target data for the end of the intro is set here; MoveTo below then returns the
        // camera to the position saved when the intro began.
        SetSlingTutFinalCam();

        GlobalObj.instance.timeSpeed = 1.0f;
        InputMgr.instance.MoveTo(camInitPos, 1f);

        Fortress.instance.PrincessPanic();
        StopSpeech();
        SetInGameTheme();
        GlobalObj.instance.HideInGameMsg();
        InputMgr.instance.InputEnabled(true);

        VikingSpawnPoint.instance.spawnDisabled = false;
        InputMgr.instance.SetGameMode();

        StartCoroutine(StartAssault01());
    }

    /// <summary>
    /// Wave script. Phases run in order arrow, slingshot, runner; each waits for threatLevel to
    /// reach 0 before the next. Any state other than RUN at a check point aborts the script, except
    /// inside the tutorial coroutines it waits on.
    /// </summary>
    public virtual IEnumerator StartAssault01()
    {
        SetProgressBarMaxProgressBarDelta(0.01f);

        int i = 0;
        Viking viking = null;

        // Only standard rocks are supplied until DefRockSetup restores the normal list after the
        // slingshot phase.
        SetRockDataList(new RockData[] { new RockData(Rock.RockType.STANDARD_ROCK, 0) },
            ListChangeMode.NO_CHANGE);

        assaultState = AssaultState.RUN;

        VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
        VikingSpawnPoint.instance.DisableAllPrefabs();

        if (arrowTut)
        {
            SpawnArchers();

            // Up to five single vikings, one at a time; each round starts a new arrow-tutorial
            // watcher and the loop ends early once the profile shows tutorial entry 0 reached at
            // least 1.
            for (i = 0; i < 5; i++)
            {
                StartCoroutine(CheckArrowTutorial());

                viking = VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR) as Viking;                

                // A null viking counts as dead, so a failed spawn cannot stall the loop.
                while (true) // be sure the viking is dead
                {
                    if (viking != null && viking.IsAlive())
                    {
                        yield return null;

                        if (assaultState != AssaultState.RUN)
                            yield break;

                        continue;
                    }
                    else
                        viking = null;

                    break;
                }

                if (SaveData.instance.CurrentProfile().tutorial[0] >= 1)
                    break;
            }

            viking = null;
            VikingSpawnPoint.PrefabData pfd = VikingSpawnPoint.instance.prefabData[
                (int)VikingSpawnPoint.VikingType.WEAK_WARRIOR];

            // Both spawn bounds are set to 0.8 s, giving a fixed spawn interval for the following
            // waves.
            pfd.fSpawnMaxTime = 0.8f;
            pfd.fSpawnMinTime = 0.8f;

            // The counts per bunch add up to the progress total: 1+2+3+3 = 9 when the intro viking
            // already came, otherwise 1+1+2+3+3 = 10.
            if (introVikingSpawned)
            {
                SetProgressBarVikingCount(9, 0.33f);
                yield return StartCoroutine(
                    BunchSpawner(new int[]{ 1, 2, 3, 3 },
                        new VikingSpawnPoint.VikingType[]{ VikingSpawnPoint.VikingType.WEAK_WARRIOR,
                            VikingSpawnPoint.VikingType.WEAK_WARRIOR,
                            VikingSpawnPoint.VikingType.WEAK_WARRIOR, VikingSpawnPoint.VikingType.WEAK_WARRIOR, VikingSpawnPoint.VikingType.WEAK_WARRIOR},
                        new float[]{ 0.5f, 1.5f, 2.25f, 2.25f },
                        false)
                );
            }
            else
            {
                SetProgressBarVikingCount(10, 0.33f);
                yield return StartCoroutine(
                    BunchSpawner(new int[]{ 1, 1, 2, 3, 3 },
                        new VikingSpawnPoint.VikingType[]{ VikingSpawnPoint.VikingType.WEAK_WARRIOR,
                            VikingSpawnPoint.VikingType.WEAK_WARRIOR, VikingSpawnPoint.VikingType.WEAK_WARRIOR,
                            VikingSpawnPoint.VikingType.WEAK_WARRIOR, VikingSpawnPoint.VikingType.WEAK_WARRIOR, VikingSpawnPoint.VikingType.WEAK_WARRIOR},
                        new float[]{ 0.5f, 0.5f, 1.5f, 2.25f, 2.25f },
                        false)
                );
            }

            if (assaultState != AssaultState.RUN)
                yield break;

            while (threatLevel > 0)
            {
                yield return null;

                if (assaultState != AssaultState.RUN)
                    yield break;
            }
        }

        if (slingTut)
        {
            HideArchers();
            SpawnGunners();            

            SlingShot.instance.FocusSlignshot();

            // Cleared so the flag now records only whether the slingshot tutorial spawned its own
            // viking.
            introVikingSpawned = false;

            if (tauntObstacle)
                tauntObstacle.acceptsVikings = true;

            // The tutorial runs when forced by config or when the profile's slingshot entry is 0
            // or below, and only once the slingshot reports LOADED.
            if (ConstData.instance.forceTutorial ||
                SaveData.instance.CurrentProfile().tutorial[(int)Profile.Tutorial.SLINGSHOT] <= 0)
            {
                while (SlingShot.instance.slingshotState != SlingshotState.LOADED)
                    yield return null;                 
                
                yield return StartCoroutine(OnSlingshotTut());
            }

            // When the tutorial did not run, one viking enters from the left border instead, and 4
            // s pass before the waves.
            if (!introVikingSpawned)
            {
                VikingSpawnPoint.instance.EnableSpawnAtLeftBorder(12);
                viking = VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR) as Viking;
                VikingSpawnPoint.instance.DisableSpawnAtLeftBorder();
                yield return new WaitForSeconds(4f);
            }

            // Bunch sizes 1+1+1+1+2 = 6 match the progress count.
            SetProgressBarVikingCount(6, 0.66f);
            yield return StartCoroutine(
                BunchSpawner(new int[]{ 1, 1, 1, 1, 2 },
                    new VikingSpawnPoint.VikingType[]{VikingSpawnPoint.VikingType.WEAK_WARRIOR,
                        VikingSpawnPoint.VikingType.WEAK_WARRIOR, VikingSpawnPoint.VikingType.WEAK_WARRIOR,
                        VikingSpawnPoint.VikingType.WEAK_WARRIOR, VikingSpawnPoint.VikingType.WEAK_WARRIOR},
                    new float[]{ 4f, 4f, 4f, 3f, 2.5f },
                    false)
           );

            if (assaultState != AssaultState.RUN)
                yield break;

            while (threatLevel > 0)
            {
                yield return null;

                if (assaultState != AssaultState.RUN)
                    yield break;
            }

            if (tauntObstacle)
                tauntObstacle.acceptsVikings = false;
        }

        // Restores the default rock setup replacing the standard-rock-only list set at the start.
        DefRockSetup();

        if (runnerTut)
        {
            SpawnArchers();
            SpawnGunners();
            SpawnRunners();

            VikingSpawnPoint.instance.EnableSpawnAtLeftBorder(12);
            // This viking is spawned with a silver coin as its pick object; the tutorial waits for
            // such a coin to appear.
            VikingSpawnPoint.instance.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
            viking = VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR) as Viking;
            VikingSpawnPoint.instance.DisableSpawnAtLeftBorder();

            if (ConstData.instance.forceTutorial ||
            SaveData.instance.CurrentProfile().tutorial[(int)Profile.Tutorial.RUNNER] <= 0)
            {
                // Polls until at least one silver coin is active, then passes the first one to the
                // runner tutorial; if it is not a Coin, the tutorial is skipped.
                while (PickObjMgr.GetMgr().GetActiveItemCount((int)PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER) <= 0)
                    yield return null;
                
                Coin coin = PickObjMgr.GetMgr().GetFirstActiveItem((int)PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER) as Coin;
                if (coin)
                    yield return StartCoroutine(OnRunnerTut(coin));
            }


            // Final segment is timed: four more vikings 5, 4 and 3 s apart, alternating between
            // carrying a silver coin and carrying nothing.
            SetProgressBarTime(12, 1);
            VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR);
            yield return new WaitForSeconds(5);

            if (assaultState != AssaultState.RUN)
                yield break;

            VikingSpawnPoint.instance.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
            VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR);
            yield return new WaitForSeconds(4);

            if (assaultState != AssaultState.RUN)
                yield break;

            VikingSpawnPoint.instance.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER;
            VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR);
            yield return new WaitForSeconds(3);

            if (assaultState != AssaultState.RUN)
                yield break;

            VikingSpawnPoint.instance.pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
            VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR);
        }

        // Set even if every phase flag is false, so an all-off configuration goes straight to the
        // final wave.
        assaultState = AssaultState.FINAL_WAVE;
    }

    /// <summary>
    /// Watches for the first arrow hit. A hit since start, or an already-completed arrow tutorial,
    /// records the tutorial with true and exits; otherwise the first character within 26 units of
    /// the fortress on x starts OnArrowTut.
    /// </summary>
    public virtual IEnumerator CheckArrowTutorial()
    {
        int arrowInitHitCount = SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.ARROWHIT);

        while (true)
        {
            if (SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.ARROWHIT) >= (arrowInitHitCount + 1) ||
                SaveData.instance.CurrentProfile().tutorial[(int)Profile.Tutorial.ARROW] >= 1)
            {
                SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.ARROW, true);
                yield break;
            }
            
            if (Util.FindCharNearby(Fortress.instance.GetPos().x, 26, null) != null)
                {
                    StartCoroutine(OnArrowTut());
                    yield break;
                }
            
            yield return null;
        }
    }

    public virtual IEnumerator OnArrowTut()
    {
        // Baseline hit count; the tutorial ends as soon as the stat rises one above it.
        int arrowInitHitCount = SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.ARROWHIT);

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#ARROW_TUT_01"),
            true, ConstData.instance.princessColor);

        yield return new WaitForSeconds(0.5f);

        if (assaultState != AssaultState.RUN)
            yield break;

        ColObject colObject = Util.FindCharNearby(Fortress.instance.GetPos().x, 26, null);
        // The hand is shown only if no hit happened during the first half second and a character
        // is still near the fortress.
        if (SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.ARROWHIT) <= arrowInitHitCount && colObject != null)
        {
            Viking character = colObject.gameObject.GetComponent(typeof(Viking)) as Viking;
            // The targeted viking is slowed to speed 2 to give the player time.
            if (character)
                character.MovSpeed = 2;

            handGO = (GameObject) Instantiate(handPrefab);
            // The hand sprite is mirrored on x for right-handed profiles, scale -1, and left as 1
            // otherwise.
            float handScale = (SaveData.instance.CurrentProfile().IsRightHanded()) ? -1 : 1;
            Vector3 scale = handGO.transform.localScale;
            scale.x = handScale;
            handGO.transform.localScale = scale;

            if (handGO)
            {
                Hand hand = handGO.GetComponentInChildren(typeof(Hand)) as Hand;
                hand.LinkTo(colObject.transform);
                hand.ClickLoop(0);

                float timeFactor = 0.25f;
                // Time is slowed to a factor of 0.25, then the archer delay multiplier is set to
                // match.
                yield return StartCoroutine(Util.ChangeTimeSpeed(timeFactor, 0.33f));

                if (assaultState != AssaultState.RUN || handGO == null)
                {
                    GlobalObj.instance.timeSpeed = 1.0f;
                    DestroyHand();
                    yield break;
                }

                // This reduces to timeFactor: 1/(1/0.25) = 0.25, so the click loop gets 1/0.25 =
                // 4.
                globalArcherDelayMult = 1f / (1f / timeFactor);
                hand.ClickLoop(1f / globalArcherDelayMult);

                // Ends on the first new arrow hit or when no character is left within 26 units; a
                // state change or lost hand restores time speed, archer delay and speech first.
                while (true)
                {
                    if (SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.ARROWHIT) >= (arrowInitHitCount + 1))
                        break;

                    if (Util.FindCharNearby(Fortress.instance.GetPos().x, 26, null) == null)
                       break;

                    yield return null;

                    if (assaultState != AssaultState.RUN || handGO == null)
                    {
                        GlobalObj.instance.timeSpeed = 1.0f;
                        globalArcherDelayMult = 1f;
                        DestroyHand();
                        StopSpeech();
                        yield break;
                    }
                }

                hand.Idle();
                // Hand drops 10 units over 0.8 s while time speed returns to 1.
                iTween.MoveTo(handGO, new Hashtable
                    {
                        {"y", handGO.transform.position.y - 10},
                        {"time", 0.8f},
                    }
                );

                yield return StartCoroutine(Util.ChangeTimeSpeed(1.0f, 0.33f));
                SceneDefs.instance.globalArcherDelayMult = 1f;

                DestroyHand();
            }
            else
                yield break;
        }

        // Marks the tutorial with false, unlike the true used when it was already complete or
        // skipped.
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.ARROW, false);

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#ARROW_TUT_02"),
            true, ConstData.instance.princessColor);
        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());

        if (assaultState != AssaultState.RUN)
            yield break;

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#ARROW_TUT_03"),
            true, ConstData.instance.princessColor);
        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());

        if (assaultState != AssaultState.RUN)
            yield break;
        
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
    }

    /// <summary>
    /// Polls each frame for a loaded slingshot with a character within 28 units of the fortress,
    /// then starts the slingshot tutorial once.
    /// </summary>
    public virtual IEnumerator CheckSlingshotTutorial()
    {
        while (true)
        {
            if (SlingShot.instance.slingshotState == SlingshotState.LOADED)
                if (Util.FindCharNearby(Fortress.instance.GetPos().x, 28, null) != null)
                {
                    StartCoroutine(OnSlingshotTut());
                    yield break;
                }

            yield return null;
        }
    }

    /// <summary>
    /// Callback that holds a living viking in place; it always returns false.
    /// </summary>
    public virtual bool VikingWait(object obj, object data)
    {
        Viking v = obj as Viking;
        if (v && v.IsAlive())
            v.StartWait();
        return false;
    }

    /// <summary>
    /// Callback that sends a living viking running; it always returns false.
    /// </summary>
    public virtual bool VikingRun(object obj, object data)
    {
        Viking v = obj as Viking;
        if (v && v.IsAlive())
            v.StartRunning();
        return false;
    }

    /// <summary>
    /// While a tutorial owns the scene, a press whose ray hits anything on the handles layer skips
    /// the slingshot tutorial; the mask 1 &lt;&lt; handlesLayer limits the ray to that single
    /// layer.
    /// </summary>
    public virtual IEnumerator CheckForSlingshotGrab()
    {
        while (assaultState == AssaultState.INTRO)
        {
            if (GlobalObj.instance.GetInputDown())
            {
                RaycastHit hit = new RaycastHit();
                Ray ray = Camera.main.ScreenPointToRay(GlobalObj.instance.GetInputPos());
                
                if (Physics.Raycast(ray, out hit, Mathf.Infinity, 1 << GlobalObj.instance.handlesLayer))
                {
                    SlingshotTutSkip();
                    yield break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Yields frame by frame while the booster manager exists and reports a booster in progress.
    /// </summary>
    public virtual IEnumerator WaitForBooster()
    {
        while (GlobalObj.instance.boosterMgr && GlobalObj.instance.boosterMgr.GetBoosterInProgress())
            yield return null;
    }

    /// <summary>
    /// Scripted slingshot demo: a hand grabs the sling, drags it to full length and releases a rock
    /// at a viking whose speed is tuned to meet it. Stats are backed up first and restored at the
    /// end.
    /// </summary>
    public virtual IEnumerator OnSlingshotTut()
    {
        GlobalObj.instance.MusicFadeTo(0.33f, 0.5f);

        if (GlobalObj.instance.boosterMgr)
            yield return StartCoroutine(WaitForBooster());

        if (tauntObstacle)
            tauntObstacle.acceptsVikings = false;
        
        currentTutorial = Profile.Tutorial.SLINGSHOT;

        BackupStats();

        InputMgr.instance.InputEnabled(false);
        yield return new WaitForSeconds(0.1f);
        SlingShot.instance.ForceFocusSlignshot();
        InputMgr.instance.boundsEnabled = false;
        // From here on the sequence runs in INTRO state, which makes OnSkipHit and
        // CheckForSlingshotGrab able to skip it.
        assaultState = AssaultState.INTRO;
        InputMgr.instance.SetCinematicMode();

        yield return new WaitForSeconds(1f);
        
        if (assaultState != AssaultState.INTRO)
            yield break;

        CreateIntroTut();
        yield return new WaitForSeconds(0.5f);

        if (assaultState != AssaultState.INTRO)
            yield break;

        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#SLING_TUT_01"),
            true, ConstData.instance.princessColor);

        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());

        if (assaultState != AssaultState.INTRO)
            yield break;

        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#SLING_TUT_01b"),
            true, ConstData.instance.princessColor);

        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());

        if (assaultState != AssaultState.INTRO)
            yield break;

        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#SLING_TUT_01c"),
            true, ConstData.instance.princessColor);

        // A missing hand object ends the tutorial early; the state is still INTRO and input stays
        // disabled at this point.
        Hand hand = SpawnHand(false);
        if (handGO == null)
            yield break;
        
        hand.Press(0);

        Vector3 pos = SlingShot.instance.vSlingshotCenter.transform.position;
        // The hand springs to 1 unit right of the sling centre over 2 s.
        iTween.MoveTo(handGO, new Hashtable
            {
                {"x", pos.x + 1.0f},
                {"y", pos.y},
                {"z", 0f},
                {"easeType", iTween.EaseType.spring},
                {"time", 2f},
            }
        );

        // Waits at least 2 s so the spring move finishes; with a 1.5 s read time the wait is 2 s.
        yield return new WaitForSeconds(Mathf.Max(GlobalObj.instance.GetInGameTextReadTime(), 2.0f));

        if (assaultState != AssaultState.INTRO || handGO == null)
            yield break;
        
        RequestDestroyIntroTut();
        slingTutViking = VikingSpawnPoint.instance.SpawnPrefab((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR) as Viking;
        slingTutViking.MovSpeed = 5.0f;        
        introVikingSpawned = true;

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#SLING_TUT_02"),
            true, ConstData.instance.princessColor);
        
        // The viking's speed is chosen so it reaches x 20.339 after all scripted waits. With a
        // read time of 3, stopTime is 2 and finalSpeedTime is 2+1+1+1.5+2.5 = 8; a viking at x
        // 4.339 gets (20.339-4.339)/8 = 2.
        float stopTime = GlobalObj.instance.GetInGameTextReadTime() - 1;
        float finalSpeedTime = stopTime + 1f + 1f + 1.5f;
        finalSpeedTime += 2.5f;

        slingTutViking.lockedMovingSpeed = (20.339f - slingTutViking.trans.position.x) / finalSpeedTime;

        yield return new WaitForSeconds(stopTime);

        if (assaultState != AssaultState.INTRO || handGO == null)
            yield break;

        // Sling range is forced to level 0 during the demo so the scripted pull gives a fixed
        // shot; the old level is kept in savedSlingRangeLevel.
        savedSlingRangeLevel = SaveData.instance.CurrentProfile().GetLevel((int)Profile.Upgrade.SLING_RANGE);
        SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, 0);
        // start pressing
        hand.Press(1);        
        // The sling starts following the hand transform, so the drag below pulls it.
        SlingShot.instance.StartKinematic(handGO.transform);
        yield return new WaitForSeconds(1f);

        if (assaultState != AssaultState.INTRO || handGO == null)
            yield break;
        // drag
        pos = SlingShot.instance.vSlingshotCenter.transform.position;
            // Drags to the sling centre plus the maximum sling length, over 1 s.
            iTween.MoveTo(handGO, new Hashtable
                {
                    {"x", pos.x + SlingShot.instance.fMaxSlingshotLength},
                    {"y", pos.y},
                    {"z", pos.z},
                    {"easeType", iTween.EaseType.easeOutQuad},
                    {"time", 1.0f},
                }
            );        
        yield return new WaitForSeconds(1f);

        if (assaultState != AssaultState.INTRO || handGO == null)
            yield break;

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#SLING_TUT_03"),
            true, ConstData.instance.princessColor);
        
        // Waits the read time; if that is 0, waits 1 s when the hand is gone and no time
        // otherwise.
        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime() != 0 ? GlobalObj.instance.GetInGameTextReadTime() : (handGO == null ? 1 : 0));

        if (assaultState != AssaultState.INTRO)
            yield break;

        // release
        hand.Release();
        rock = SlingShot.instance.GetRock().GetComponentInChildren(typeof(Rock)) as Rock;

        if (clip != null)
        {
            // The recorder lives on the rock's object and is initialised with this object as a
            // further argument.
            recorder = rock.gameObject.AddComponent(typeof(RecordAnimation)) as RecordAnimation;
            recorder.Init(clip, rock.gameObject, recordMode, gameObject);
        }
        else
            recorder = null;
            
        // The launch is forced and triggered from code, since no real touch is releasing the
        // sling.
        SlingShot.instance.forceLaunchBall = true;
        SlingShot.instance.OnSlingshotRelease();        

        yield return new WaitForSeconds(1.5f);

        // restore things
        if (savedSlingRangeLevel >= 0)
        {
            SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, savedSlingRangeLevel);
            savedSlingRangeLevel = -1;
        }
          
        if (assaultState != AssaultState.INTRO || handGO == null)
            yield break;
        
        iTween.MoveTo(handGO, new Hashtable
            {
                {"x", pos.x + 20.0f},
                {"y", pos.y},
                {"z", 0f},
                {"time", 2.5f},
            }
        );

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#SLING_TUT_04"),
            true, ConstData.instance.princessColor);
        yield return StartCoroutine(
            Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));

        if (assaultState != AssaultState.INTRO)
            yield break;

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#SLING_TUT_05"),
            true, ConstData.instance.princessColor);
        yield return StartCoroutine(
            Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime()));

        if (assaultState != AssaultState.INTRO)
            yield break;

        StopSpeech();
        GlobalObj.instance.MusicFadeTo(1f, 1f);
        GlobalObj.instance.HideInGameMsg();

        // Normal exit: state back to RUN and game camera, then after 0.5 s input and bounds
        // return, the tutorial is recorded with false and stats are restored.
        DestroyHand();

        assaultState = AssaultState.RUN;
        InputMgr.instance.SetGameMode();

        SetSlingTutFinalCam();

        yield return new WaitForSeconds(0.5f);

        InputMgr.instance.boundsEnabled = true;
        InputMgr.instance.InputEnabled(true);
        GlobalObj.instance.HideInGameMsg();
        currentTutorial = Profile.Tutorial.NONE;
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.SLINGSHOT, false);
        if (tauntObstacle)
            tauntObstacle.acceptsVikings = true;
        RestoreStats();
    }

    /// <summary>
    /// Final intro camera differs only in x: 24.40835 for panoramic aspect, 28.40835 otherwise.
    /// </summary>
    public virtual void SetSlingTutFinalCam()
    {
        if (GlobalObj.instance.GetPanoramicAspect())
            InputMgr.instance.SetIntroFinalCam(new CustomCamData("Tut_01_Cam",
                new Vector3(24.40835f, 6.035428f, -97.19102f), new Vector3(355.0f, 0.0f, 0.0f)));
        else
            InputMgr.instance.SetIntroFinalCam(new CustomCamData("Tut_01_Cam",
                new Vector3(28.40835f, 6.035428f, -97.19102f), new Vector3(355.0f, 0.0f, 0.0f)));
    }

    /// <summary>
    /// Schedules the crush 1.2666667 s ahead and retunes the viking so it reaches x 21.2 at that
    /// moment; from x 18.666 the speed is 2.534/1.2666667 ≈ 2.
    /// </summary>
    public virtual void OnRecordPlayback()
    {
        float crushDelay = 1.2666667f;
        Invoke("OnCrush", crushDelay);
        if (slingTutViking != null)
            slingTutViking.lockedMovingSpeed = (21.2f - slingTutViking.trans.position.x) / crushDelay;
    }

    public virtual void OnCrush()
    {
        // Crushes only when both the rock and the viking are still referenced.
        if (rock != null && slingTutViking != null)
            slingTutViking.Crush(rock, new Vector3(-10.0f, -10.0f, 0.0f));
    }

    /// <summary>
    /// Ends the slingshot tutorial from any step: records it with true, drops a non-NONE recorder,
    /// stops the coroutine by name, restores stats, input mode, sling range and camera, and sets
    /// RUN state.
    /// </summary>
    public virtual void SlingshotTutSkip()
    {
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.SLINGSHOT, true);
        GlobalObj.instance.MusicFadeTo(1f, 0.5f);

        DoDestroyIntroTut();

        if (recorder && recorder.recordMode != RecordAnimation.RecordMode.NONE)
        {
            Destroy(recorder);
            recorder = null;
        }

        if (tauntObstacle)
            tauntObstacle.acceptsVikings = true;

        StopCoroutine("OnSlingshotTut");
        RestoreStats();

        InputMgr.instance.SetGameMode();

        // A sling still held by the hand is released with stickyBall set so it is not left
        // attached to the removed hand.
        if (SlingShot.instance.slingshotState == SlingshotState.KINEMATIC)
        {
            SlingShot.instance.stickyBall = true;
            SlingShot.instance.OnSlingshotRelease();
        }

        StopSpeech();
        GlobalObj.instance.HideInGameMsg();

        DestroyHand();

        assaultState = AssaultState.RUN;
        currentTutorial = Profile.Tutorial.NONE;

        if (savedSlingRangeLevel >= 0)
        {
            SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, savedSlingRangeLevel);
            savedSlingRangeLevel = -1;
        }

        SetSlingTutFinalCam();
    }

    /// <summary>
    /// Polls for the first active silver coin and starts the runner tutorial with it, once.
    /// </summary>
    public virtual IEnumerator CheckRunnerTutorial()
    {
        while (true)
        {
            if (PickObjMgr.GetMgr().GetActiveItemCount((int)PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER) >= 1)
            {
                Coin coin = PickObjMgr.GetMgr().GetFirstActiveItem((int)PickObjMgr.PickObjectPropType.PICK_OBJ_COIN_SILVER) as Coin;
                if (coin)
                {
                    StartCoroutine(OnRunnerTut(coin));
                    yield break;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// While a tutorial owns the scene, a press that picks an object or touches a Runner skips the
    /// runner tutorial.
    /// </summary>
    public virtual IEnumerator CheckForCoinPush()
    {
        while (assaultState == AssaultState.INTRO)
        {
            if (GlobalObj.instance.GetInputDown())
            {
                // Handlers are switched on just for this pick test and the previous value put
                // back, so input state is unchanged when nothing is picked.
                bool bak = InputMgr.instance.handlersEnabled;
                InputMgr.instance.handlersEnabled = true;
                bool picked = InputMgr.instance.UpdatePickObjectTouch(GlobalObj.instance.GetInputPos());
                InputMgr.instance.handlersEnabled = bak;

                if (picked)
                {
                    RunnerTutSkip();
                    yield break;
                }

                Ray ray = Camera.main.ScreenPointToRay(GlobalObj.instance.GetInputPos());
                SphereRayHit sphereHit = new SphereRayHit();
                // Ray length reaches from the camera past z 0 by 100 units; a camera at z -90
                // gives 190.
                float rayLength = (-InputMgr.instance.currentCam.transform.position.z) + 100;
                if (ColSphereMgr.instance.colLayer[(int)ColSphereMgr.ColLayer.HANDLER_LAYER].Raycast(ray, sphereHit, rayLength, ConstData.instance.handleRaycastRadius))
                {
                    Runner runner = sphereHit.obj as Runner;
                    if (runner && runner.OnTouch())
                    {
                        RunnerTutSkip();
                        yield break;
                    }
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Scripted runner demo: the camera shows the coin, then the runner, a hand points at the
    /// runner until the player sends it running, and the tutorial ends when level points change.
    /// </summary>
    public virtual IEnumerator OnRunnerTut(Coin coin)
    {
        if (GlobalObj.instance.boosterMgr)
            yield return StartCoroutine(WaitForBooster());

        GlobalObj.instance.MusicFadeTo(0.33f, 0.5f);

        camInitPos = InputMgr.instance.currentCam.transform.position;
        currentTutorial = Profile.Tutorial.RUNNER;
        assaultState = AssaultState.INTRO;

        // The coin is set to infinite while the tutorial explains it.
        coin.infinite = true;

        InputMgr.instance.TweeningBoundsEnabled(true);
        InputMgr.instance.SetCinematicMode();
        InputMgr.instance.InputEnabled(false);
        
        yield return new WaitForSeconds(0.5f);

        if (assaultState != AssaultState.INTRO)
            yield break;

        CreateIntroTut();
        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUNNER_TUT_01"),
            true, ConstData.instance.princessColor);

        InputMgr.instance.CamFocusObj(coin.transform, 60, 3);

        // Shows the coin for at least 3 s plus 1; a 2 s read time gives 4 s.
        yield return StartCoroutine(
            Util.WaitForSecondsOrTouch(Mathf.Max(GlobalObj.instance.GetInGameTextReadTime(), 3.0f) + 1f)
        );

        if (assaultState != AssaultState.INTRO)
            yield break;

        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUNNER_TUT_02"),
            true, ConstData.instance.princessColor);

        Runner runner = Fortress.instance.GetRunner();
        InputMgr.instance.CamFocusObj(runner.transform, 60, 2.5f);

        yield return StartCoroutine(
            Util.WaitForSecondsOrTouch(Mathf.Max(2.5f, GlobalObj.instance.GetInGameTextReadTime()))
        );

        if (assaultState != AssaultState.INTRO)
            yield break;

        Hand hand = SpawnHand(false);
        if (handGO == null)
            yield break;

        InputMgr.instance.boundsEnabled = false;
        InputMgr.instance.SetCurrentCam(new CustomCamData("Tut_01_Cam",
            new Vector3(32.00654f, 5.741436f, -92.11566f), new Vector3(355.0f, 0.0f, 0.0f)), 1.0f);
        introTut.PrincessTalk(false);
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUNNER_TUT_03"),
            true, ConstData.instance.princessColor);

        // Hand travels to the runner over three quarters of SceneDefs.g_TextReadTime.
        iTween.MoveTo(handGO, new Hashtable
            {
                {"x", runner.trans.position.x},
                {"y", runner.trans.position.y},
                {"z", runner.trans.position.z},
                {"easeType", iTween.EaseType.easeOutQuad},
                {"time", SceneDefs.g_TextReadTime * 0.75f},
            }
        );

        // A fixed second passes first, then the rest of the read time can be cut short by touch,
        // for a total of the read time.
        yield return new WaitForSeconds(1.0f);

        yield return StartCoroutine(
            Util.WaitForSecondsOrTouch(GlobalObj.instance.GetInGameTextReadTime() - 1.0f)
        );        

        if (assaultState != AssaultState.INTRO)
            yield break;

        RequestDestroyIntroTut();

        InputMgr.instance.SetGameMode();
        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUNNER_TUT_04"),
            true, ConstData.instance.princessColor);
        hand.ClickLoop();
        // Handlers are enabled here, while other input stays off, so the player can send the
        // runner running.
        InputMgr.instance.HandlersEnabled(true);        

        // Waits until the runner enters RUN state, then sets the final camera, which again differs
        // only in x by aspect.
        while (true)
        {
            if (runner.state == Runner.RunnerState.RUN)
                break;

            yield return null;

            if (assaultState != AssaultState.INTRO)
                yield break;
        }

        if (GlobalObj.instance.GetPanoramicAspect())
            InputMgr.instance.SetIntroFinalCam(new CustomCamData("Runner_Tut_01_Cam",
                new Vector3(25.03268f, 5.820215f, -98.80281f), new Vector3(355.0f, 0.0f, 0.0f)));
        else
            InputMgr.instance.SetIntroFinalCam(new CustomCamData("Runner_Tut_01_Cam",
                new Vector3(22.82349f, 5.832712f, -98.80281f), new Vector3(355.0f, 0.0f, 0.0f)));

        hand.Idle();
        iTween.MoveTo(handGO, new Hashtable
            {
                {"y", handGO.transform.position.y - 10},
                {"time", 0.8f},
            }
        );

        // Points snapshot taken before the closing messages; the tutorial ends only when the level
        // points differ from it.
        int currentPoints = GlobalObj.instance.levelPoints.Get();

        yield return StartCoroutine(
            Util.WaitForSecondsOrTouch(1.0f)
        );

        if (assaultState != AssaultState.INTRO)
            yield break;

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUNNER_TUT_05"),
            true, ConstData.instance.princessColor);

        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());

        if (assaultState != AssaultState.INTRO)
            yield break;

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUNNER_TUT_06"),
            true, ConstData.instance.princessColor);

        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());
        
        if (assaultState != AssaultState.INTRO)
            yield break;

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUNNER_TUT_07"),
            true, ConstData.instance.princessColor);

        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());

        if (assaultState != AssaultState.INTRO)
            yield break;

        StartSpeech(SoundType.PRINCESS_SPEECH);
        GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#RUNNER_TUT_08"),
            true, ConstData.instance.princessColor);

        yield return new WaitForSeconds(GlobalObj.instance.GetInGameTextReadTime());

        if (assaultState != AssaultState.INTRO)
            yield break;

        while (true)
        {
            if (GlobalObj.instance.levelPoints.Get() != currentPoints)
                break;

            yield return null;

            if (assaultState != AssaultState.INTRO)
                yield break;
        }

        DestroyHand();
        StopSpeech();
        GlobalObj.instance.MusicFadeTo(1f, 0.5f);
        GlobalObj.instance.HideInGameMsg();
        InputMgr.instance.MoveTo(camInitPos, 1f);

        yield return new WaitForSeconds(1f);

        if (assaultState != AssaultState.INTRO)
            yield break;

        currentTutorial = Profile.Tutorial.NONE;
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.RUNNER, false);
        assaultState = AssaultState.RUN;
    }

    /// <summary>
    /// Ends the runner tutorial from any step: records it with true, stops the coroutine by name,
    /// sets the final runner camera for the current aspect, restores music and messages, removes
    /// the hand and returns to RUN state.
    /// </summary>
    public virtual void RunnerTutSkip()
    {
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.RUNNER, true);

        DoDestroyIntroTut();
        StopCoroutine("OnRunnerTut");

        InputMgr.instance.SetGameMode();

        if (GlobalObj.instance.GetPanoramicAspect())
            InputMgr.instance.SetIntroFinalCam(new CustomCamData("Runner_Tut_01_Cam",
                new Vector3(25.03268f, 5.820215f, -98.80281f), new Vector3(355.0f, 0.0f, 0.0f)));
        else
            InputMgr.instance.SetIntroFinalCam(new CustomCamData("Runner_Tut_01_Cam",
                new Vector3(22.82349f, 5.832712f, -98.80281f), new Vector3(355.0f, 0.0f, 0.0f)));

        StopSpeech();

        GlobalObj.instance.MusicFadeTo(1F, 1F);
        GlobalObj.instance.HideInGameMsg();

        DestroyHand();

        assaultState = AssaultState.RUN;
        currentTutorial = Profile.Tutorial.NONE;
    }

    /// <summary>
    /// Releasing a bucket obstacle brings the archers back.
    /// </summary>
    public virtual void OnBucketObstacleRelease()
    {
        SpawnArchers();
    }

    public override bool PlayMusicOnStartup()
    {
        return false;
    }
}

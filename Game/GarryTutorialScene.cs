/*
 * Plays a scripted intro tutorial before an assault, then hands control to the base assault.
 * DoAssault33 decides whether to run OnGarryTut. The intro moves the camera through an
 * aspect-specific table, plays dialogue lines, wakes a lookout character and spawns a
 * reconnaissance wave with its attacks turned off. OnGarryTut and GarryTutSkip share assaultState:
 * the intro goes on only while it stays INTRO, so the skip path ends it by setting RUN. The wave
 * field holds the spawned wave until the abort coroutine clears it.
 */
using System.Collections;
using UnityEngine;
using System;

using System.Collections.Generic;

[System.Serializable]
public class GarryTutorialScene : SpringScene
{
    // Garry Tutorial
    public Boolean garryTut = true;

    /// <summary>
    /// Two camera tables, one per aspect ratio, with matching indices (0 start to 5 final).
    /// OnGarryTut copies one of them into selectedCamData.
    /// </summary>
    private CustomCamData[] tutCamData4_3;
    private CustomCamData[] tutCamData16_9;
    /// <summary>
    /// OnSkipHit calls GarryTutSkip only while currentTutorial is GARRY. OnGarryTut sets that in
    /// the same frame, just before filling this field, so the skip path always finds it set.
    /// </summary>
    private CustomCamData[] selectedCamData;
    /// <summary>
    /// Cleared by LookoutFlee, so the lookout is told to flee at most once.
    /// </summary>
    private Lookout lookout;
    /// <summary>
    /// Stays non-null while the reconnaissance wave exists, which stops a second spawn. It is
    /// cleared only when DoAbortAttack finishes.
    /// </summary>
    private Wave wave;

    public GameObject lookOutPrefab;

    public GarryTutorialScene()
    {
        // Only some x and z offsets differ between the two tables; cameras 2 and 4 are the same in
        // both.
        tutCamData4_3 = new CustomCamData[] 
        {   /* 0 start */       new CustomCamData("Garry_Cam_01", new Vector3(26.96803f, 9.062807f, -90), new Vector3(355, 0, 0))
        ,   /* 1 PePe TALK */   new CustomCamData("Garry_Cam_02", new Vector3(31.02539f, 9.134422f, -49.31097f), new Vector3(355, 0, 0))
        ,   /* 2 boat scale */  new CustomCamData("Garry_Cam_03", new Vector3(19, 9.464375f, -83.81348f), new Vector3(355, 0, 0))
        ,   /* 3 Princess */    new CustomCamData("Garry_Cam_04", new Vector3(38, 9.464375f, -90.85522f), new Vector3(355, 0, 0))
        ,   /* 4 lookout run */ new CustomCamData("Garry_Cam_05", new Vector3(17.8482f, 2.946619f, -145.7997f), new Vector3(355, 0, 0))
        ,   /* 5 Final cam */   new CustomCamData("Garry_Final_Cam", new Vector3(20.4367f, 9.464375f, -144), new Vector3(355, 0, 0))
        };

        tutCamData16_9 = new CustomCamData[] 
        {
            /* 0 start */       new CustomCamData("Garry_Cam_01", new Vector3(18.96803f, 9.062807f, -90), new Vector3(355, 0, 0))
        ,   /* 1 PePe TALK */   new CustomCamData("Garry_Cam_02", new Vector3(27.02539f, 9.134422f, -49.31097f), new Vector3(355, 0, 0))
        ,   /* 2 boat scale */  new CustomCamData("Garry_Cam_03", new Vector3(19, 9.464375f, -83.81348f), new Vector3(355, 0, 0))
        ,   /* 3 Princess */    new CustomCamData("Garry_Cam_04", new Vector3(36, 9.464375f, -78.85522f), new Vector3(355, 0, 0))
        ,   /* 4 lookout run */ new CustomCamData("Garry_Cam_05", new Vector3(17.8482f, 2.946619f, -145.7997f), new Vector3(355, 0, 0))
        ,   /* 5 Final cam */   new CustomCamData("Garry_Final_Cam", new Vector3(14.4367f, 9.464375f, -144), new Vector3(355, 0, 0))
        };
    }

    /// <summary>
    /// With sceneParam 0 the Vikings are not spawned at scene ready, leaving the scene to the
    /// tutorial path in DoAssault33.
    /// </summary>
    public override bool OnSceneReadySpawnVikings()
    {
        if (sceneParam == 0)
            return false;

        return true;
    }

    public override void OnSkipHit()
    {
        // Garry
        if (currentTutorial == Profile.Tutorial.GARRY)
            GarryTutSkip();
    }

    public override IEnumerator Assault33()
    {              
        // DoAssault33 runs as its own coroutine and an empty enumerator is returned at once, so a
        // caller yielding on Assault33 does not wait for the tutorial.
        StartCoroutine(this.DoAssault33());
        return UnityScript.Lang.UnityRuntimeServices.EmptyEnumerator;
    }

    public virtual IEnumerator DoAssault33()
    {
        // Reseting rocks.
        DefRockSetup(false);

        // RUN is set before the tutorial check; OnGarryTut switches it to INTRO if it plays.
        assaultState = AssaultState.RUN;

        VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
        VikingSpawnPoint.instance.DisableAllPrefabs();

        /*************************/
        /*   GARRY TUTORIAL      */
        /*************************/
        if (garryTut && sceneParam == 0 && GlobalObj.instance.lastTutotial != 17)
        {
            // Plays when forced or when the profile's entry 17 is not positive. Storing 17 in
            // lastTutotial first blocks a replay through the outer check while that value stays.
            if (ConstData.instance.forceTutorial || SaveData.instance.CurrentProfile().tutorial[17] <= 0)
            {
                GlobalObj.instance.lastTutotial = 17;
                // Soldiers, theme and the base assault wait until the intro ends, whether it
                // finishes or breaks out early.
                yield return StartCoroutine(OnGarryTut());
            }
        }

        SpawnSoldiers(true);

        SetInGameTheme();

        StartCoroutine(base.Assault33());
    }

    public virtual Wave SpawnReconnaissanceWave()
    {
        if (wave == null)
        {
            // The spawn height drops by 10 for this wave only and is restored afterwards. For
            // example, a y of 30 spawns the wave at 20, then goes back to 30.
            float spawnY = SceneDefs.instance.airborneSpawnPos.y;
            SceneDefs.instance.airborneSpawnPos.y -= 10.0f;

            // spawn our airplane
            wave = WaveSpawner.instance.SpawnWave(17);
            if (wave != null)
            {
                // The as cast skips entries that are not Airborne. Every airborne unit has its
                // attack disabled, so the flyover does no damage.
                for (int i = 0; i < wave.objects.Length; ++i)
                {
                    Airborne airborne = wave.objects[i] as Airborne;
                    if (airborne) airborne.EnableAttack(false);
                }
            }

            SceneDefs.instance.airborneSpawnPos.y = spawnY;
        }
        return null;
    }

    public virtual void ReconnaissanceWaveAbortAttack()
    {
        if (wave != null)
        {
            // Staggered aborts run in the background while every airborne unit is also told to
            // abort right away.
            StartCoroutine(DoAbortAttack());
            for (int i = 0; i < wave.objects.Length; ++i)
            {
                Airborne airborne = wave.objects[i] as Airborne;
                if (airborne) airborne.StartAbortAttack();
            }
        }
    }

    public virtual IEnumerator DoAbortAttack()
    {
        // Airborne units abort 0.66 s apart. With three units the loop waits three times, so wave
        // is cleared about 1.98 s later and a new spawn becomes possible.
        for (int i = 0; i < wave.objects.Length; ++i)
        {
            Airborne airborne = wave.objects[i] as Airborne;
            if (airborne)
            {
                airborne.StartAbortAttack();
                yield return new WaitForSeconds(0.66f);
            }
        }
        wave = null;
    }

    /// <summary>
    /// Started by string name so that GarryTutSkip can stop it by the same name before it spawns.
    /// </summary>
    public virtual IEnumerator WaitAndSpawnReconnaissanceWave(float time)
    {
        yield return new WaitForSeconds(time);
        this.SpawnReconnaissanceWave();
    }

    public virtual IEnumerator OnGarryTut()
    {
        // reseting random seed
        UnityEngine.Random.seed = 0;
        

        // The Lookout component is taken from the prefab instance's first child. If it is missing
        // the intro ends before it changes any state, and DoAssault33 carries on.
        GameObject lookoutGO = (GameObject)GameObject.Instantiate(lookOutPrefab);

        lookout = lookoutGO.transform.GetChild(0).gameObject.GetComponent(typeof(Lookout)) as Lookout;
        if (lookout == null)
            yield break;
        lookout.StartAsleep();


        currentTutorial = Profile.Tutorial.GARRY;
        assaultState = AssaultState.INTRO;

        InputMgr.instance.TweeningBoundsEnabled(false);

        if (GlobalObj.instance.GetPanoramicAspect())
            selectedCamData = tutCamData16_9;
        else
            selectedCamData = tutCamData4_3;

        // A time of 0 cuts straight to the start camera. Input stays off until the intro finishes.
        InputMgr.instance.SetCurrentCam(selectedCamData[0], 0);
        InputMgr.instance.SetCinematicMode();
        InputMgr.instance.InputEnabled(false);

        //-------------------------------------------------------------------------

        yield return new WaitForSeconds(1.5f);
        // After every wait the intro checks the state, because a skip sets RUN and the remaining
        // steps must not run.
        if (assaultState != AssaultState.INTRO)
            yield break;

        // Cam to Archie
        InputMgr.instance.SetCurrentCam(selectedCamData[1], 3.0f + 2 * (SceneDefs.g_TextReadTime*1.5f), "easeInOutQuad");
        // The move lasts 3 + 2 × (g_TextReadTime × 1.5) seconds, but only 3 s pass before dialogue
        // starts. With a read time of 2, the camera keeps moving for 6 s through the first lines.
        yield return new WaitForSeconds(3.0f);
        if (assaultState != AssaultState.INTRO)
            yield break;

        //														"Hold on! Sailors at C'H Bay! I see five long ships!"
        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#GARRY_TUT_01"), true));
        if (assaultState != AssaultState.INTRO)
            yield break;

        //														"The fire arrows are dry now. I'll give them a good soaking!" [Fire]
        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#GARRY_TUT_02"), true));
        if (assaultState != AssaultState.INTRO)
            yield break;

        //														"Aim right to the origin of the splash."
        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#GARRY_TUT_02b"), true));
        if (assaultState != AssaultState.INTRO)
            yield break;

        // Aim back to zoom
        InputMgr.instance.SetCurrentCam(selectedCamData[2], 3 * (SceneDefs.g_TextReadTime*1.5f));

        // The flyover delay matches the camera table: 5.8 s for widescreen, 3.2 s otherwise.
        if (selectedCamData == tutCamData16_9)
            StartCoroutine("WaitAndSpawnReconnaissanceWave", 5.8f);
        else
            StartCoroutine("WaitAndSpawnReconnaissanceWave", 3.2f);

        //														"And look - the bladder of one of them has been pierced. The Water Rocket is ready to launch!"
        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#GARRY_TUT_02c"), true));
        if (assaultState != AssaultState.INTRO)
            yield break;

        //														"Sire, there's an easier way to use the Water Rocket, simply tap the castle."
        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#GARRY_TUT_03"), true));
        if (assaultState != AssaultState.INTRO)
            yield break;


        //														"Easier to use."
        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#GARRY_TUT_04"), true));
        if (assaultState != AssaultState.INTRO)
            yield break;
        //--------------------------------------------------------------------------

        InputMgr.instance.SetCurrentCam(selectedCamData[3], 1f, "spring");
        // The lookout wakes and faces right while the princess screams, then turns left and flees.
        lookout.StartAlert();
        lookout.FaceRight();
        yield return StartCoroutine(PrincessScream(LocMgr.GetText("#GARRY_TUT_05"), true, false));
        if (assaultState != AssaultState.INTRO)
            yield break;

        InputMgr.instance.SetCurrentCam(selectedCamData[4], 1f, "easeInQuad");
        yield return StartCoroutine(PrincessTalk(LocMgr.GetText("#GARRY_TUT_06"), true, false));
        if (assaultState != AssaultState.INTRO)
            yield break;

        lookout.FaceLeft();
        // The wait ends early on touch, so the player can hurry the flee.
        yield return StartCoroutine(Util.WaitForSecondsOrTouch(0.8f));
        if (assaultState != AssaultState.INTRO)
            yield break;
        LookoutFlee();

        //													"We've gotta get to the Keep and alert the others!" 
        yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#GARRY_TUT_07"), true));
        if (assaultState != AssaultState.INTRO)
            yield break;


        //Cut to gameplay
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
        InputMgr.instance.SetGameMode();
        InputMgr.instance.SetIntroFinalCam(selectedCamData[0]);
        // Waits for the camera return to finish before the wave aborts and input comes back.
        yield return new WaitForSeconds(InputMgr.setCamTime);
        if (assaultState != AssaultState.INTRO)
            yield break;

        // The flyover is sent away only after control returns to the player.
        ReconnaissanceWaveAbortAttack();

        InputMgr.instance.TweeningBoundsEnabled(true);
        InputMgr.instance.InputEnabled(true);
        currentTutorial = Profile.Tutorial.TAP_STRUCTURES;

        // Recorded with false here and with true in GarryTutSkip.
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.GARRY, false);
        // Once this coroutine ends, DoAssault33 resumes and starts the soldiers and the base
        // assault.
        assaultState = AssaultState.RUN;
    }

    public virtual void GarryTutSkip()
    {
        // skiping tutorial
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.GARRY, true);
        // The running intro also stops at its next state check, because assaultState becomes RUN
        // below.
        StopCoroutine("OnGarryTut");

        // Snaps to the same final camera the full intro would have ended on.
        InputMgr.instance.SetIntroFinalCam(selectedCamData[0]);

        // Stops a pending flyover before aborting any wave that already spawned.
        StopCoroutine("WaitAndSpawnReconnaissanceWave");
        ReconnaissanceWaveAbortAttack();

        InputMgr.instance.SetGameMode();

        // A ball still held in the slingshot is released so gameplay starts from a free state.
        if (SlingShot.instance.slingshotState == SlingshotState.KINEMATIC)
        {
            SlingShot.instance.stickyBall = true;
            SlingShot.instance.OnSlingshotRelease();
        }

        StopSpeech();

        GlobalObj.instance.HideInGameMsg();
        DestroyHand();

        assaultState = AssaultState.RUN;
        currentTutorial = Profile.Tutorial.TAP_STRUCTURES;

        SpawnSoldiers(true);
        Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;

        LookoutFlee();
    }

    /// <summary>
    /// Calls after the first do nothing, because the field is cleared.
    /// </summary>
    public virtual void LookoutFlee()
    {
        if (lookout != null)
        {
            lookout.StartFlee();
            lookout = null;
        }
    }

    /// <summary>
    /// No music at scene startup; DoAssault33 sets the in-game theme after the tutorial.
    /// </summary>
    public override Boolean PlayMusicOnStartup() { return false; }
}

/*
 * Runs the scripted viking catapult tutorial before the normal assault starts. When the scene is
 * ready, StartVikingCatapultAssault decides whether the tutorial is due and, if it is, waits on
 * the OnVikingCatapultTut coroutine before setting up the regular battle. The tutorial plays a
 * camera animation, wakes a lookout, spawns a small viking group and has a scripted hand pull the
 * sling and fire at the first viking that gets close. Two profile upgrade levels are raised for
 * the demonstration, saved in sentinel fields, and put back once. VikingCatapultTutSkip can
 * interrupt the tutorial at any time: it sets assaultState to RUN, and the coroutine checks that
 * state after every wait and stops advancing.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class VikingCatapultTutorialScene : SpringScene
{
    /// <summary>
    /// When true, the tutorial can run, provided the profile and session checks in
    /// StartVikingCatapultAssault also allow it.
    /// </summary>
    public bool vikingCatapultTut;

    private bool vikingBunchSpawned;

    /// <summary>
    /// Holds the SLING_RANGE level from before the tutorial lowered it. A value of -1 means nothing
    /// is saved, so each restore path applies it at most once and then resets it to -1.
    /// </summary>
    private int savedSlingRangeLevel;

    /// <summary>
    /// Holds the profile level at index 7 from before the tutorial raised it. It uses the same -1
    /// "nothing saved" rule as savedSlingRangeLevel.
    /// </summary>
    private int bakGunnerSpeed;

    /// <summary>
    /// Set from the first child of the instantiated lookOutPrefab and cleared by LookoutFlee, so
    /// the lookout is told to flee at most once.
    /// </summary>
    public Lookout lookout;

    public GameObject lookOutPrefab;

    /// <summary>
    /// The four vikings spawned for the tutorial. It stays null until SpawnVikingTutBunch runs,
    /// which is why VikingBunchRetreat checks it for null.
    /// </summary>
    private Viking[] vikingBunch;

    public VikingCatapultTutorialScene()
    {
        vikingCatapultTut = true;
        savedSlingRangeLevel = -1;
        bakGunnerSpeed = -1;
    }

    /// <summary>
    /// Returns false for this scene; the tutorial vikings are spawned here by SpawnVikingTutBunch.
    /// </summary>
    public override bool OnSceneReadySpawnVikings()
    {
        return false;
    }

    /// <summary>
    /// The skip only acts while the catapult tutorial is current. Both the end of the tutorial and
    /// the skip itself switch currentTutorial to FIRST_BATTLE, so later skip presses do nothing
    /// here.
    /// </summary>
    public override void OnSkipHit()
    {
        Profile.Tutorial tutorial = currentTutorial;
        if (tutorial == Profile.Tutorial.VIKING_CATAPULT)
        {
            VikingCatapultTutSkip();
        }
    }

    public override void OnSceneReady()
    {
        base.OnSceneReady();
        // With gameplay disabled, only soldiers are placed and no assault or tutorial starts.
        if (!GlobalObj.instance.gameplayEnabled)
        {
            SpawnSoldiers();
        }
        else
        {
            Assault05();
        }
    }

    public virtual void Assault05()
    {
        StartCoroutine_Auto(StartVikingCatapultAssault());
    }

    public virtual IEnumerator StartVikingCatapultAssault()
    {
        assaultState = AssaultState.RUN;
        VikingSpawnPoint.instance.ComputeDefSpawnPos(true);
        VikingSpawnPoint.instance.DisableAllPrefabs();
        // The tutorial runs only when the flag is set, it hasn't already run this session
        // (lastTutotial is set to 6 just below), and either the tutorial is forced or the
        // profile's tutorial[6] counter is zero or less.
        if (vikingCatapultTut && GlobalObj.instance.lastTutotial != 6 && (ConstData.instance.forceTutorial || SaveData.instance.CurrentProfile().tutorial[6] <= 0))
        {
            GlobalObj.instance.lastTutotial = 6;
            // Yielding on the nested coroutine holds back the battle setup below until the
            // tutorial finishes or returns early.
            yield return StartCoroutine(OnVikingCatapultTut());
        }
        DefRockSetup();
        SetInGameTheme();
        SpawnSoldiers(true);
        StartCoroutine_Auto(base.Assault08());
    }

    /// <summary>
    /// Spawns the tutorial group only once, whatever the number of calls. The first viking stands
    /// 26 units left of the fortress, and each next one stands a further random 0.5–1.25 units
    /// back. For example, with the fortress at x = 10 the first is at -16 and the fourth lands
    /// between -17.5 and -19.75. Each one is placed at floor height for its x, keeps its z, and
    /// moves slowly at 2.5.
    /// </summary>
    public virtual void SpawnVikingTutBunch()
    {
        if (!vikingBunchSpawned)
        {
            vikingBunchSpawned = true;
            float raiderX = Fortress.instance.GetPos().x - 26f;
            vikingBunch = new Viking[4];
            for (int i = 0; i < 4; i++)
            {
                vikingBunch[i] = VikingSpawnPoint.instance.SpawnPrefab(0) as Viking;
                vikingBunch[i].MovSpeed = 2.5f;
                vikingBunch[i].trans.position = new Vector3(raiderX, SceneDefs.instance.GetFloorHeight(raiderX), vikingBunch[i].trans.position.z);
                raiderX -= UnityEngine.Random.Range(0.5f, 1.25f);
            }
        }
    }

    public virtual IEnumerator OnVikingCatapultTut()
    {
        // Seeding Unity's random generator with 0 makes the random values used during the tutorial
        // repeat on every run.
        UnityEngine.Random.seed = 0;
        BackupStats();
        // The fortress can't be invaded during the tutorial. Both the normal finish and the skip
        // turn invasion back on.
        Fortress.instance.canBeInvaded = false;
        GameObject lookoutGO = (GameObject)UnityEngine.Object.Instantiate(lookOutPrefab);
        lookout = (Lookout)lookoutGO.transform.GetChild(0).gameObject.GetComponent(typeof(Lookout));
        // The scripted sequence runs only if the prefab's first child carries a Lookout component.
        if (lookout != null)
        {
            lookout.StartAsleep();
            Fortress.instance.siegeMgr.siegeType = SiegeType.JUST_BUILD_TOWER;
            currentTutorial = Profile.Tutorial.VIKING_CATAPULT;
            assaultState = AssaultState.INTRO;
            InputMgr.instance.TweeningBoundsEnabled(true);
            string tutAnimName = null;
            // Picks the camera animation clip that matches the screen shape: 16:9 when the aspect
            // is panoramic, otherwise 4:3.
            tutAnimName = ((!GlobalObj.instance.GetPanoramicAspect()) ? "TutAnim_4_3" : "TutAnim_16_9");
            AnimationState tutAnim = InputMgr.instance.currentCam.animation[tutAnimName];
            InputMgr.instance.currentCam.animation.Play(tutAnimName);
            InputMgr.instance.boundsEnabled = false;
            InputMgr.instance.SetCinematicMode();
            InputMgr.instance.InputEnabled(false);
            // From here on, every wait is followed by an assaultState check. The skip sets the
            // state to RUN, so the coroutine stops at its next check and doesn't keep driving the
            // camera, hand or sling.
            yield return new WaitForSeconds(2.5f);
            if (assaultState == AssaultState.INTRO)
            {
                AudioMgr.instance.ForcePlayClip(SoundType.SNORT);
                GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#VIKINGCATAPULT_TUT_01"), true, ConstData.instance.archerColor);
                yield return new WaitForSeconds(1.5f);
                if (assaultState == AssaultState.INTRO)
                {
                    SpawnVikingTutBunch();
                    yield return new WaitForSeconds(3.5f);
                    if (assaultState == AssaultState.INTRO)
                    {
                        AudioMgr.instance.PlayClip(SoundType.ARROW_BUSH);
                        yield return new WaitForSeconds(2.5f);
                        if (assaultState == AssaultState.INTRO)
                        {
                            lookout.StartAlert();
                            yield return StartCoroutine(ArcherTalk(LocMgr.GetText("#VIKINGCATAPULT_TUT_02"), true));
                            if (assaultState == AssaultState.INTRO)
                            {
                                GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#VIKINGCATAPULT_TUT_03"), true, ConstData.instance.archerColor);
                                LookoutFlee();
                                AudioMgr.instance.ForcePlayClip(SoundType.RUNNER_SCARE);
                                yield return new WaitForSeconds(3f);
                                if (assaultState == AssaultState.INTRO)
                                {
                                    // The current level at index 7 is saved, then raised to the
                                    // last entry of its improvement data before the gunners spawn.
                                    bakGunnerSpeed = SaveData.instance.CurrentProfile().GetLevel(7);
                                    SaveData.instance.CurrentProfile().SetLevel(7, ConstData.instance.improvement[7].data.Length - 1);
                                    SpawnGunners(true);
                                    yield return StartCoroutine(GunnerTalk(LocMgr.GetText("#VIKINGCATAPULT_TUT_04"), true));
                                    if (assaultState == AssaultState.INTRO)
                                    {
                                        Hand hand = SpawnHand(false);
                                        // SpawnHand's result is used only if handGO was set;
                                        // otherwise the demonstration shot is not played.
                                        if (handGO != null)
                                        {
                                            savedSlingRangeLevel = SaveData.instance.CurrentProfile().GetLevel((int)Profile.Upgrade.SLING_RANGE);
                                            // The sling range level is held at 1 while the hand
                                            // demonstrates the shot, and restored after the shot
                                            // or on skip.
                                            SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, 1);
                                            hand.Press(0f);
                                            Vector3 slingShotPos = SlingShot.instance.vSlingshotCenter.transform.position;
                                            Hashtable moveArgs = new Boo.Lang.Hash();
                                            // The hand springs over 2 seconds to 1 unit right of
                                            // the sling center, matching the 2-second wait that
                                            // follows.
                                            moveArgs.Add("x", slingShotPos.x + 1f);
                                            moveArgs.Add("y", slingShotPos.y);
                                            moveArgs.Add("z", 0f);
                                            moveArgs.Add("easeType", "spring");
                                            moveArgs.Add("time", 2f);
                                            iTween.MoveTo(handGO, moveArgs);
                                            yield return new WaitForSeconds(2f);
                                            if (assaultState == AssaultState.INTRO && handGO != null)
                                            {
                                                // Waits one frame at a time until the sling is
                                                // LOADED. It gives up if the tutorial is skipped in
                                                // the meantime.
                                                while (SlingShot.instance.slingshotState != SlingshotState.LOADED)
                                                {
                                                    yield return null;
                                                    if (assaultState != AssaultState.INTRO)
                                                    {
                                                        yield break;
                                                    }
                                                }
                                                // Skipping is disabled from the moment the hand
                                                // grabs the sling until just after the shot, so the
                                                // sling can't be left half-pulled by the skip path.
                                                GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP_DISABLED);
                                                hand.Press(1f);
                                                // While kinematic, the sling follows the hand's
                                                // transform, so moving the hand pulls the band.
                                                SlingShot.instance.StartKinematic(handGO.transform);
                                                slingShotPos = SlingShot.instance.vSlingshotCenter.transform.position;
                                                // Aims down and to the right at full pull. (1, -1)
                                                // normalized is about (0.707, -0.707), so with
                                                // fMaxSlingshotLength = 4 the hand goes to about
                                                // (+2.83, -2.83) from the sling center.
                                                Vector2 dir = new Vector2(1f, -1f);
                                                dir = dir.normalized;
                                                Vector2 targetPos = (Vector2)(slingShotPos + (Vector3)(dir * SlingShot.instance.fMaxSlingshotLength));
                                                Hashtable aimArgs = new Boo.Lang.Hash();
                                                aimArgs.Add("x", targetPos.x);
                                                aimArgs.Add("y", targetPos.y);
                                                aimArgs.Add("easeType", "easeOutQuad");
                                                aimArgs.Add("time", 1f);
                                                iTween.MoveTo(handGO, aimArgs);
                                                bool releaseIt = false;
                                                Viking invadingViking = null;
                                                // Each frame, the loop checks whether any tutorial
                                                // viking has come within 1 unit left of the sling
                                                // center, or passed it. The first viking to do so
                                                // becomes the target and triggers the release. If
                                                // the tutorial is skipped or the hand is gone, the
                                                // coroutine exits instead.
                                                while (true)
                                                {
                                                    for (int i = 0; i < vikingBunch.Length; i++)
                                                    {
                                                        if (vikingBunch[i].trans.position.x > SlingShot.instance.vSlingshotCenter.position.x - 1f)
                                                        {
                                                            invadingViking = vikingBunch[i];
                                                            releaseIt = true;
                                                            break;
                                                        }
                                                    }
                                                    if (releaseIt)
                                                    {
                                                        break;
                                                    }
                                                    yield return null;
                                                    if (assaultState != AssaultState.INTRO || handGO == null)
                                                    {
                                                        yield break;
                                                    }
                                                }
                                                if (assaultState == AssaultState.INTRO && handGO != null)
                                                {
                                                    // The generator is reseeded just before the launch
                                                    // so the shot plays out the same way each time.
                                                    UnityEngine.Random.seed = 0;
                                                    hand.Release();
                                                    Rock rock = (Rock)SlingShot.instance.GetRock().GetComponentInChildren(typeof(Rock));
                                                    // The launch is forced, so the rock flies even
                                                    // though the pull came from the scripted hand and
                                                    // not from player input.
                                                    SlingShot.instance.forceLaunchBall = true;
                                                    SlingShot.instance.OnSlingshotRelease();
                                                    yield return new WaitForSeconds(0.15f);
                                                    if (assaultState == AssaultState.INTRO)
                                                    {
                                                        // After 0.15 s the rock is linked to the target
                                                        // viking, but only if both still exist and the
                                                        // viking is alive.
                                                        if (rock != null && invadingViking != null && invadingViking.IsAlive())
                                                        {
                                                            rock.OnLink(invadingViking);
                                                        }
                                                        yield return new WaitForSeconds(0.18f);
                                                        if (assaultState == AssaultState.INTRO)
                                                        {
                                                            GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP);
                                                            GlobalObj.instance.ShowInGameMsg(LocMgr.GetText("#VIKINGCATAPULT_TUT_05"), true, ConstData.instance.warriorColor);
                                                            Fortress.instance.siegeMgr.DestroyTower(false);
                                                            VikingBunchRetreat();
                                                            // Restores the two saved levels once and resets the
                                                            // sentinels. A later skip then finds -1 and leaves
                                                            // the levels alone.
                                                            if (savedSlingRangeLevel >= 0)
                                                            {
                                                                SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, savedSlingRangeLevel);
                                                                savedSlingRangeLevel = -1;
                                                            }
                                                            if (bakGunnerSpeed >= 0)
                                                            {
                                                                SaveData.instance.CurrentProfile().SetLevel(7, bakGunnerSpeed);
                                                                bakGunnerSpeed = -1;
                                                            }
                                                            if (assaultState == AssaultState.INTRO && handGO != null)
                                                            {
                                                                Hashtable exitArgs = new Boo.Lang.Hash();
                                                                // The hand slides 20 units right of the sling over
                                                                // 2.5 seconds while the message is on screen for
                                                                // SceneDefs.g_TextReadTime.
                                                                exitArgs.Add("x", slingShotPos.x + 20f);
                                                                exitArgs.Add("y", slingShotPos.y);
                                                                exitArgs.Add("z", 0f);
                                                                exitArgs.Add("time", 2.5f);
                                                                iTween.MoveTo(handGO, exitArgs);
                                                                yield return new WaitForSeconds(SceneDefs.g_TextReadTime);
                                                                if (assaultState == AssaultState.INTRO)
                                                                {
                                                                    StopSpeech();
                                                                    GlobalObj.instance.HideInGameMsg();
                                                                    InputMgr.instance.SetGameMode();
                                                                    InputMgr.instance.SetIntroFinalCam(camData[FindCam("Near_Front")]);
                                                                    yield return new WaitForSeconds(1f);
                                                                    // Camera bounds are turned back on after the
                                                                    // one-second wait even if the tutorial was skipped
                                                                    // during that wait.
                                                                    InputMgr.instance.boundsEnabled = true;
                                                                    if (assaultState == AssaultState.INTRO)
                                                                    {
                                                                        Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;
                                                                        InputMgr.instance.currentCam.animation.Stop();
                                                                        DestroyHand();
                                                                        InputMgr.instance.InputEnabled(true);
                                                                        currentTutorial = Profile.Tutorial.FIRST_BATTLE;
                                                                        // Passes false here, while the skip path passes
                                                                        // true, so the profile can tell a finished tutorial
                                                                        // from a skipped one.
                                                                        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.VIKING_CATAPULT, false);
                                                                        Fortress.instance.canBeInvaded = true;
                                                                        assaultState = AssaultState.RUN;
                                                                        // RestoreStats pairs with BackupStats at the start
                                                                        // of the tutorial. The skip path calls it too.
                                                                        RestoreStats();
                                                                        yield break;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sends every tutorial viking that still exists and is alive back at speed 7, compared with
    /// the 2.5 approach speed. The per-element check skips entries whose Unity object has been
    /// destroyed.
    /// </summary>
    public virtual void VikingBunchRetreat()
    {
        if (!RuntimeServices.EqualityOperator(vikingBunch, null))
        {
            for (int i = 0; i < vikingBunch.Length; i++)
            {
                if (vikingBunch[i] && vikingBunch[i].IsAlive())
                {
                    vikingBunch[i].MovSpeed = 7f;
                    vikingBunch[i].OrderRetreat();
                }
            }
        }
    }

    /// <summary>
    /// Undoes whatever part of the tutorial has run so far and starts the normal battle state.
    /// Setting assaultState to RUN is what makes a still-running tutorial coroutine stop at its
    /// next state check. Levels are restored only if their sentinels show a saved value, so a skip
    /// before they were changed leaves the profile as it is.
    /// </summary>
    public virtual void VikingCatapultTutSkip()
    {
        SaveData.instance.CurrentProfile().OnTutorial(Profile.Tutorial.VIKING_CATAPULT, true);
        StopCoroutine("OnVikingCatapultTut");
        RestoreStats();
        Fortress.instance.siegeMgr.DestroyTower(false);
        VikingBunchRetreat();
        InputMgr.instance.currentCam.animation.Stop();
        InputMgr.instance.SetGameMode();
        InputMgr.instance.InputEnabled(true);
        // If the hand was still dragging the sling, the sling is released with stickyBall set, so
        // it doesn't stay in the kinematic state.
        if (SlingShot.instance.slingshotState == SlingshotState.KINEMATIC)
        {
            SlingShot.instance.stickyBall = true;
            SlingShot.instance.OnSlingshotRelease();
        }
        StopSpeech();
        GlobalObj.instance.HideInGameMsg();
        DestroyHand();
        assaultState = AssaultState.RUN;
        currentTutorial = Profile.Tutorial.FIRST_BATTLE;
        Fortress.instance.canBeInvaded = true;
        InputMgr.instance.SetIntroFinalCam(new CustomCamData("Tut_01_Cam", new Vector3(29.67548f, 8.221598f, -90f), new Vector3(355f, 0f, 0f)));
        SpawnSoldiers(true);
        Fortress.instance.siegeMgr.siegeType = SiegeType.FORTRESS;
        InputMgr.instance.SetIntroFinalCam(camData[FindCam("Near_Front")]);
        if (savedSlingRangeLevel >= 0)
        {
            SaveData.instance.CurrentProfile().SetLevel((int)Profile.Upgrade.SLING_RANGE, savedSlingRangeLevel);
            savedSlingRangeLevel = -1;
        }
        if (bakGunnerSpeed >= 0)
        {
            SaveData.instance.CurrentProfile().SetLevel(7, bakGunnerSpeed);
            bakGunnerSpeed = -1;
        }
        LookoutFlee();
    }

    /// <summary>
    /// Safe to call more than once: after the first call the reference is null and later calls do
    /// nothing.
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
    /// Returns false for this scene; StartVikingCatapultAssault calls SetInGameTheme itself once
    /// the tutorial is over.
    /// </summary>
    public override bool PlayMusicOnStartup()
    {
        return false;
    }
}

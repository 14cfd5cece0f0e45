/*
 * Runs a catapult challenge in which the player must kill airborneCount airborne dragons whose
 * attacks are switched off. The challenge fails as soon as transientStat[3] becomes positive.
 * Start resets the transient stats and raises profile levels before the base start, then enables
 * special event 4. OnSceneReady spawns gunners, seeds Random and calls DoChallenge, which starts
 * the airborne spawner and a delayed ground dragon setup. A separate coroutine watches for the end
 * state.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using vikings;

[Serializable]
public class VikingCatapultChallenge : ChallengeScene
{
    public int seed;

    public float airborneDelay;

    public float airborneSpawnTime;

    public int airborneCount;

    public float groundDelay;

    public float groundSpawnTime;

    public int groundCount;

    public VikingCatapultChallenge() : base()
    {
        airborneDelay = 4f;
        airborneSpawnTime = 4f;
        airborneCount = 6;
        groundSpawnTime = 4f;
        groundCount = 6;
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        InitTransientStats();

        Profile profile = SaveData.instance.CurrentProfile();
        if (!RuntimeServices.EqualityOperator(profile, null))
        {
            for (int i = 0; i <= 10; i++)
                profile.SetMaxLevel(i);

            profile.SetLevel(8, 0);
        }

        base.Start();

        GlobalObj.instance.EnableSpecialEvent(4, true);
    }

    public override bool OnSceneReadySpawnVikings()
    {
        return false;
    }

    public override void OnSceneReady()
    {
        base.OnSceneReady();

        assaultState = AssaultState.RUN;

        // Setup gunner.
        SpawnGunners();

        UnityEngine.Random.seed = seed;

        DoChallenge();
        StartCoroutine(DoCheckChallengeSuceeded());
    }

    public virtual IEnumerator SpawnAirborneCharacter()
    {
        yield return new WaitForSeconds(airborneDelay);
        if (AbortCheck())
        {
            yield break;
        }

        // Spreads the spawns evenly: 4 / 6 is about 0.667 seconds, so with the defaults the
        // dragons appear from about 4.67 seconds to 8 seconds after the start.
        float timeDelta = airborneSpawnTime / airborneCount;
        for (int i = 0; i < airborneCount; i++)
        {
            yield return new WaitForSeconds(timeDelta);
            if (AbortCheck())
            {
                yield break;
            }

            // EnableAttack(false) is called on the result of SpawnPrefab cast to Airborne, so the
            // spawned object must be an Airborne.
            Airborne airborne = (VikingSpawnPoint.instance.SpawnPrefab(VikingSpawnPoint.AIRBORNE_DRAGON) as Airborne);
            airborne.EnableAttack(false);
        }
    }

    /// <summary>
    /// Not a coroutine itself; it starts two coroutines and returns at once.
    /// </summary>
    public virtual void DoChallenge()
    {
        StartCoroutine_Auto(SpawnAirborneCharacter());
        StartCoroutine_Auto(VikingSpawnPoint.instance.WaitSetupPrefabsEx(groundDelay,
        new VikingSpawnPoint.PrefabSetupData[]
        {
            new VikingSpawnPoint.PrefabSetupData(VikingSpawnPoint.GROUND_DRAGON,          groundCount,  groundSpawnTime,  0f,  false)
        }
        , 0f));
    }

    public virtual IEnumerator DoCheckChallengeSuceeded()
    {
        int targetKillCount = (airborneCount);
        int killedCount = 0;
        while (true)
        {
            killedCount = CheckStat(Profile.Stat.CS_AIRBORNE_KILLED);
            // The failure test comes before the success test, so a frame in which both hold counts
            // as a failure.
            if (transientStat[3] > 0)
            {
                challengeState = ChallengeState.FAIL;
                break;
            }

            if (killedCount >= targetKillCount)
            {
                challengeState = ChallengeState.SUCCESS;
                break;
            }

            yield return null;
            if (AbortCheck())
            {
                yield break;
            }
        }

        yield return new WaitForSeconds(1.0f);
        if (AbortCheckEx())
        {
            yield break;
        }
        GlobalObj.instance.OnLevelEnd(challengeState == ChallengeState.SUCCESS);
    }
}

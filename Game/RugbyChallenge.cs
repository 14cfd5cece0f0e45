/*
 * Runs a defense challenge in which every ground attacker must be cleared before the "Pigskin"
 * object moves past touchdownX. Start finds that object, adjusts profile levels and resets the
 * transient stats before the base start. OnSceneReady sets standard rocks, spawns archers and
 * gunners, and starts three coroutines. One schedules the waves, one reports success once no
 * attackers remain, and one reports failure when the pigskin crosses the line.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using vikings;

[Serializable]
public class RugbyChallenge : ChallengeScene
{
    public int seed;
    public float groundSpawnTime;
    public int groundCount;
    public Transform pigskin;
    public float touchdownX;

    public RugbyChallenge() : base()
    {
        groundSpawnTime = 8f;
        groundCount = 10;
        touchdownX = 24f;
    }

    public override void Start()
    {
        GameObject go = GameObject.Find("Pigskin");
        if (go)
        {
            pigskin = go.transform;
        }

        Profile profile = SaveData.instance.CurrentProfile();
        if (!RuntimeServices.EqualityOperator(profile, null))
        {
            for (int i = 0; i <= 10; i++)
                profile.SetMaxLevel(i);

            profile.SetLevel(0, 0);
            profile.SetLevel(4, 0);
            profile.SetLevel(1, 1);
            profile.SetLevel(2, 1);
            profile.SetLevel(8, 0);
        }

        InitTransientStats();
        base.Start();
    }

    public override bool OnSceneReadySpawnVikings()
    {
        return false;
    }
    public override void OnSceneReady()
    {
        base.OnSceneReady();
        assaultState = AssaultState.RUN;

        // Set rock data.
        SetRockDataList(new RockData[] { new RockData(Rock.RockType.STANDARD_ROCK, 0) }, ListChangeMode.NO_CHANGE);

        SpawnArchers();
        SpawnGunners();

        StartCoroutine(DoChallenge());
        StartCoroutine(DoCheckChallengeSuceeded());
        StartCoroutine(DoCheckChallengeFailed());
    }

    public virtual IEnumerator DoChallenge()
    {
        UnityEngine.Random.seed = seed;

        yield return null;

        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
            new VikingSpawnPoint.PrefabSetupData(VikingSpawnPoint.GROUND_CATAPULT, groundCount, groundSpawnTime, 0.5f, false)
            });

        // With the defaults this waits 8 * 0.75 = 6 seconds. It then adds (int)(10 * 0.25) = 2
        // dragons spread over 8 * 0.25 = 2 seconds, and the cast truncates any fraction.
        yield return new WaitForSeconds(groundSpawnTime*0.75f);

        if (AbortCheck())
            yield break;

        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
        new VikingSpawnPoint.PrefabSetupData(VikingSpawnPoint.GROUND_DRAGON, (int)(groundCount*0.25f), groundSpawnTime*0.25f, 0.5f, false)
        });
    }

    public virtual IEnumerator DoCheckChallengeSuceeded()
    {
        yield return new WaitForSeconds(1.0f);
        if (AbortCheck())
        {
            yield break;
        }

        while (true)
        {
            // Success needs both conditions: the spawn point's pool is empty and threatLevel has
            // fallen to zero or below.
            if (!VikingSpawnPoint.instance.ArePooledCharsLeft() && threatLevel <= 0)
            {
                break;
            }

            yield return null;

            if (AbortCheck())
            {
                yield break;
            }
        }
        challengeState = ChallengeState.SUCCESS;

        yield return new WaitForSeconds(0.5f);
        if (AbortCheckEx())
        {
            yield break;
        }
        GlobalObj.instance.OnLevelEnd(true);
    }

    /// <summary>
    /// Has no opening wait, so if "Pigskin" was not found in Start, the challenge fails on the
    /// first frame.
    /// </summary>
    public virtual IEnumerator DoCheckChallengeFailed()
    {
        while (true)
        {
            // Unity's overloaded == makes a destroyed pigskin compare equal to null, so its
            // destruction also ends the challenge as a failure.
            if (pigskin == null || pigskin.position.x > touchdownX)
            {
                break;
            }

            yield return null;
            if (AbortCheck())
            {
                yield break;
            }
        }
        // Reports failure at once, with no delay and no AbortCheckEx.
        challengeState = ChallengeState.FAIL;
        GlobalObj.instance.OnLevelEnd(false);
    }
}

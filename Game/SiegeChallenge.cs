/*
 * Runs a siege challenge that is won when at least one viking is flagged and lost when the "Tower"
 * vehicle becomes anchored. Start raises profile levels and turns off slingshot heat. After the
 * base start it enables special event 6. OnSceneReady spawns gunners, seeds Random and starts a
 * single coroutine. That coroutine checks the end conditions every frame and spawns prefab 6 again
 * whenever none is active.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using vikings;

[Serializable]
public class SiegeChallenge : ChallengeScene
{
    public int seed;

    public SiegeChallenge() : base()
    {
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Start()
    {
        Profile profile = SaveData.instance.CurrentProfile();
        if (!RuntimeServices.EqualityOperator(profile, null))
        {
            for (int i = 0; i <= 10; i++)
                profile.SetMaxLevel(i);

            profile.SetLevel(2, 1);
            profile.SetLevel(7, 0);
            profile.SetLevel(8, 0);
        }
        SlingShot.instance.heatEnabled = false;

        base.Start();
        GlobalObj.instance.EnableSpecialEvent(6, true);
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

        // Random is seeded only after SpawnGunners, so the seed affects only later random draws.
        UnityEngine.Random.seed = seed;

        StartCoroutine(DoCheckChallengeSuceeded());
    }

    public virtual IEnumerator DoCheckChallengeSuceeded()
    {
        GameObject towerGO = GameObject.Find("Tower");
        Vehicle tower = null;

        if (towerGO)
            tower = towerGO.GetComponent(typeof(Vehicle)) as Vehicle;

        // Without a Vehicle on a "Tower" object, the level ends as a failure straight away.
        if (tower == null)
        {
            GlobalObj.instance.OnLevelEnd(false);
            yield break;
        }

        while (true)
        {
            // Towrr complete.
            if (CheckStat(Profile.Stat.CS_VIKINGS_FLAGGED) >= 1)
            {
                challengeState = ChallengeState.SUCCESS;
                break;
            }

            if (tower.IsAnchored())
            {
                challengeState = ChallengeState.FAIL;
                break;
            }

            // A new prefab 6 is spawned whenever none is active, so one is always present while
            // the loop runs.
            int pusher = VikingSpawnPoint.instance.GetActiveItemCount(6);
            if (pusher <= 0)
                VikingSpawnPoint.instance.SpawnPrefab(6);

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

/*
 * Runs a one-shot challenge with one archer, one arrow and at most two rocks, where the player
 * must kill a fixed number of enemies before running out of usable rocks. Start raises the current
 * profile's levels before the base start, and OnSceneReady seeds Random, picks the gunner's rock
 * type from shotIndex and starts two coroutines. DoChallenge sets up airborne spawns at once and
 * ground spawns after groundDelay. DoCheckChallengeSuceeded polls every frame until it reaches
 * success or failure, then reports the result through OnLevelEnd after a one-second pause.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using vikings;

[Serializable]
public class OneShotChallenge : ChallengeScene
{
    public int seed;

    public int shotIndex;

    public float airborneSpawnTime;

    public int airborneCount;

    public float groundDelay;

    public float groundSpawnTime;

    public int groundCount;

    public OneShotChallenge() : base()
    {
        airborneSpawnTime = 4f;
        airborneCount = 6;
        groundDelay = 2f;
        groundSpawnTime = 3f;
        groundCount = 3;
    }

    /// <summary>
    /// Scratch object passed through ForAllActiveItems so the callback can add to a count that the
    /// caller reads afterwards.
    /// </summary>
    [Serializable]
    public class CheckAirborneRockStateData : UnityEngine.Object
    {
        public int rockCount;
    }

    /// <summary>
    /// Adds one to data.rockCount for each Rock in the AIRBORNE_ATTACK state and ignores every
    /// other object; it returns false for every item. If a matching rock arrives with data that is
    /// not a CheckAirborneRockStateData, the increment throws.
    /// </summary>
    public virtual bool CheckAirborneRockStateCB(object obj, object _data)
    {
        Rock rock = obj as Rock;
        CheckAirborneRockStateData data = _data as CheckAirborneRockStateData;
        if (rock && rock.state == Rock.RockState.AIRBORNE_ATTACK)
            data.rockCount += 1;

        return false;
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
            // Calls SetMaxLevel for the indices 0 through 10 inclusive, which is eleven calls; the
            // whole block is skipped when there is no current profile.
            for (int i = 0; i <= 10; i++)
                profile.SetMaxLevel(i);

            profile.SetLevel(8, 0);
        }

        base.Start();
    }

    public override bool OnSceneReadySpawnVikings()
    {
        return false;
    }

    public override void OnSceneReady()
    {
        // Seeding before base.OnSceneReady makes every later Random draw in this scene repeat
        // across runs with the same seed.
        UnityEngine.Random.seed = seed;
        base.OnSceneReady();

        this.assaultState = AssaultState.RUN;
        switch (shotIndex)
        {
            // Shot 1 uses rubble rocks and feeds the airborne spawns a fixed eight-entry
            // projectile order in SEQUENCE mode; every other shotIndex uses standard rocks and
            // sets no list.
            case 1:
                InitGunner(Rock.RockType.RUBBLE_ROCK);
                VikingSpawnPoint.instance.SetAirborneRockDataList(new VikingSpawnPoint.AirborneRockData[]
                {
                    new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_BOMB,    1, 1, 0),
                    new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK,    1, 1, 0),
                    new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK,    1, 1, 0),
                    new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_HIVE,    1, 1, 0),
                    new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK,    1, 1, 0),
                    new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK,    1, 1, 0),
                    new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_HIVE,    1, 1, 0),
                    new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK,    1, 1, 0)
                }, ListChangeMode.SEQUENCE);
                break;

            default:
                InitGunner(Rock.RockType.STANDARD_ROCK);
                break;
        }
        this.maxRockCount = 2;

        Fortress.instance.InitializeArcher(0);
        this.maxArrowCount = 1;

        // Both coroutines run side by side: one drives spawning and the other only watches for the
        // end state.
        StartCoroutine(DoChallenge());
        StartCoroutine(DoCheckChallengeSuceeded());
    }

    public virtual IEnumerator DoChallenge()
    {
        // Each setup here and below has two entries sharing one count, which is why the success
        // check counts twice airborneCount plus twice groundCount.
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
        new VikingSpawnPoint.PrefabSetupData(13,                                 airborneCount,  airborneSpawnTime,  0.5f, false),
        new VikingSpawnPoint.PrefabSetupData(VikingSpawnPoint.AIRBORNE_DRAGON,   airborneCount,  airborneSpawnTime,  0.5f, false)
        });

        yield return new WaitForSeconds(groundDelay);

        switch (shotIndex)
        {
            case 1:
                VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
                new VikingSpawnPoint.PrefabSetupData(0,                                groundCount,    groundSpawnTime,    0.5f, false),
                new VikingSpawnPoint.PrefabSetupData(11,                               groundCount,    groundSpawnTime,    0.5f, false)
                });
                break;

            default:
                VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {
                    new VikingSpawnPoint.PrefabSetupData(0,                                  groundCount,    groundSpawnTime,    0.5f, false),
                    new VikingSpawnPoint.PrefabSetupData(VikingSpawnPoint.GROUND_CATAPULT,   groundCount,    groundSpawnTime,    0.5f, false)
                });
                break;
        }
    }

    public override void Update()
    {
         base.Update();
         CheckArrowCount();
    }

    public virtual IEnumerator DoCheckChallengeSuceeded()
    {
        // With the defaults (airborneCount 6, groundCount 3) the target is 2*6 + 2*3 = 18 kills.
        int targetKillCount = (2*airborneCount + 2*groundCount);
        int killedCount = 0;

        int activeRockCount = 0;
        CheckAirborneRockStateData checkAirborneRockStateData = new CheckAirborneRockStateData();

        yield return new WaitForSeconds(1.0f);
        if (AbortCheck())
        {
            yield break;
        }

        while (true)
        {
            // The kill check comes first, so a frame that reaches the target succeeds even if the
            // rocks have also run out.
            killedCount = CheckStat(Profile.Stat.CS_VIKINGS_KILLED);
            if (killedCount >= targetKillCount)
            {
                challengeState = ChallengeState.SUCCESS;
                break;
            }

             activeRockCount = SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).GetActiveItemCount();
             // Fails when no rock is active, meaning the limited rocks are all used up.
             if (activeRockCount <= 0)
            {
                challengeState = ChallengeState.FAIL;
                break;
            }

            // The shared data object is reused across frames, so its count must be reset to zero
            // before each pass.
            checkAirborneRockStateData.rockCount = 0;
            SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ForAllActiveItems(CheckAirborneRockStateCB, checkAirborneRockStateData, (int)Rock.RockType.AIRBORNE_ROCK);
            // Equal counts mean every active rock is in airborne attack, so this check fails the
            // challenge; for example, 2 active rocks that are both airborne give 2 == 2.
            if (checkAirborneRockStateData.rockCount == activeRockCount)
            {
                challengeState = ChallengeState.FAIL;
                break;
            }

            yield return null;
            if (AbortCheck())
            {
                yield break;
            }
        }

        // The one-second wait runs before the result is reported, and AbortCheckEx can still
        // cancel the report during it.
        yield return new WaitForSeconds(1.0f);
        if (AbortCheckEx())
        {
            yield break;
        }
        GlobalObj.instance.OnLevelEnd(challengeState == ChallengeState.SUCCESS);
    }
}

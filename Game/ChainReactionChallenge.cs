/*
 * Runs a challenge in which a fixed number of ground characters spawn and all of them must be
 * killed. Start resets the profile's levels and sets a limit of 1 rock and 5 arrows. OnSceneReady
 * then seeds the random generator, sets strong wind, configures one spawn group and starts the
 * watcher coroutine. Update applies the arrow limit each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
[Serializable]
public class ChainReactionChallenge : ChallengeScene
{
    public int seed;
    public float groundSpawnTime;
    public int groundCount;
    public ChainReactionChallenge() {
        this.groundSpawnTime = 8;
        this.groundCount = 10;
    }
    public override  void Start() {
        {
            Profile profile = SaveData.instance.CurrentProfile();
            if (!RuntimeServices.EqualityOperator(profile, null)) {
                for (int i = 0; i <= 10; i++) profile.SetLevel(i, 0);
                profile.SetLevel(8, 0);
                // Both limits are set only when a profile exists; otherwise maxArrowCount stays -1
                // and no arrow limit applies.
                this.maxRockCount = 1;
                this.maxArrowCount = 5;
            }
            this.InitTransientStats();
            base.Start();
        }
    }
    public override  bool OnSceneReadySpawnVikings() {
        return false;
    }
    public override  void OnSceneReady() {
        base.OnSceneReady();
        this.assaultState = AssaultState.RUN;
        this.SetRockDataList(new RockData[] {new RockData(Rock.RockType.STANDARD_ROCK, 0)}, ListChangeMode.NO_CHANGE);
        this.SpawnArchers();
        this.SpawnGunners();
        // A fixed seed makes later UnityEngine.Random draws repeat in the same order on every
        // attempt.
        UnityEngine.Random.seed = this.seed;
        this.SetWindType(WindType.FROM_FORTRESS_STRONG, 2);
        this.DoChallenge();
        this.StartCoroutine(this.DoCheckChallengeSuceeded());
    }
    public virtual  void DoChallenge() {
        // groundCount sets how many characters spawn, and the watcher uses the same value as the
        // kill threshold, so changing it moves both.
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {new VikingSpawnPoint.PrefabSetupData(12, this.groundCount, this.groundSpawnTime, 0.5f, false)});
    }
    public virtual  IEnumerator DoCheckChallengeSuceeded() {
        yield return new WaitForSeconds(1);
        if (this.AbortCheck()) yield break;
        while (true) {
            // The result is decided once no pooled characters remain and threatLevel is 0 or
            // below. For example, with groundCount 10, 9 kills gives FAIL and 10 gives SUCCESS.
            if (!VikingSpawnPoint.instance.ArePooledCharsLeft() && this.threatLevel <= 0) {
                this.challengeState = (this.CheckStat(Profile.Stat.CHAR_KILLED) < this.groundCount) ? ChallengeScene.ChallengeState.FAIL : ChallengeScene.ChallengeState.SUCCESS;
                break;
            }
            // A positive value in transientStat slot 2 fails the challenge immediately. It is
            // checked after the completion test on the same frame.
            if (this.transientStat[2] > 0) {
                this.challengeState = ChallengeScene.ChallengeState.FAIL;
                break;
            }
            yield return null;
            if (this.AbortCheck()) yield break;
        }
        // AbortCheckEx is used because challengeState has left RUN, and AbortCheck would always
        // stop here.
        yield return new WaitForSeconds(0.5f);
        if (this.AbortCheckEx()) yield break;
        GlobalObj.instance.OnLevelEnd(this.challengeState == ChallengeScene.ChallengeState.SUCCESS);
    }
    public override  void Update() {
        {
            base.Update();
            this.CheckArrowCount();
        }
    }
}

/*
 * Runs a coin-collecting challenge. Start fixes the profile's upgrade levels and sets up transient
 * stats, then OnSceneReady starts three coroutines that share challengeState. DoChallenge
 * schedules box carriers from a timed reward table, tallies their coins into spawnedCoinCount, and
 * later sets up ground enemies. The success check waits until collected coins reach that tally,
 * while the failure check ends the level as soon as either of two transient stats rises. Whichever
 * sets challengeState first stops the other through AbortCheck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
[Serializable]
public class BoxRainChallenge : ChallengeScene
{
    /// <summary>
    /// Assigned to UnityEngine.Random.seed at the start of DoChallenge.
    /// </summary>
    public int seed;
    public float groundDelay;
    public float groundSpawnTime;
    public int groundCount;
    /// <summary>
    /// Counts up from zero in DoChallenge and is never reset, so it assumes DoChallenge runs once
    /// per instance.
    /// </summary>
    public int spawnedCoinCount;
    public BoxRainChallenge() {
        this.groundDelay = 2;
        this.groundSpawnTime = 8;
        this.groundCount = 10;
    }
    public override  void Start() {
        {
            Profile profile = SaveData.instance.CurrentProfile();
            if (!RuntimeServices.EqualityOperator(profile, null)) {
                // SetMaxLevel is called for indices 0 to 10, then SetLevel overrides indices 6, 2,
                // 5 and 8; ChallengeScene restores the profile on scene destroy from its Awake
                // backup.
                for (int i = 0; i <= 10; i++) profile.SetMaxLevel(i);
                profile.SetMaxLevel(3);
                profile.SetMaxLevel(1);
                profile.SetLevel(6, 1);
                profile.SetLevel(2, 1);
                profile.SetLevel(5, 1);
                profile.SetLevel(8, 0);
            }
            // Done before base.Start, since DoCheckChallengeFailed reads transientStat indices 0
            // and 1 from the first frame.
            this.InitTransientStats();
            base.Start();
        }
    }
    public override  bool OnSceneReadySpawnVikings() {
        return true;
    }
    public override  void OnSceneReady() {
        base.OnSceneReady();
        this.assaultState = AssaultState.RUN;
        // The list has one entry, so every shot uses a standard rock.
        this.SetRockDataList(new RockData[] {new RockData(Rock.RockType.STANDARD_ROCK, 0)}, ListChangeMode.NO_CHANGE);
        this.StartCoroutine(this.DoChallenge());
        // The tally is filled one frame after DoChallenge starts, and this check waits a full
        // second first, so it compares against the complete count.
        this.StartCoroutine(this.DoCheckChallengeSuceeded());
        this.StartCoroutine(this.DoCheckChallengeFailed());
    }
    public virtual  IEnumerator DoChallenge() {
        // Fixed seed makes the box and ground spawns repeat the same way on every attempt.
        UnityEngine.Random.seed = this.seed;
        yield return null;
        // Wait times are seconds after this point; entries at 14.1 and 14.3 spawn two carriers
        // almost together.
        RewardData[] reward = new RewardData[] {new RewardData(1, new Box.Reward[] {Box.Reward.SILVER_COIN}), new RewardData(5, new Box.Reward[] {Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN}), new RewardData(9, new Box.Reward[] {Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN}), new RewardData(11, new Box.Reward[] {Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN}), new RewardData(14.1f, new Box.Reward[] {Box.Reward.SILVER_COIN, Box.Reward.SILVER_COIN, Box.Reward.GOLD_COIN}), new RewardData(14.3f, new Box.Reward[] {Box.Reward.SILVER_COIN}), new RewardData(26, new Box.Reward[] {Box.Reward.FAST_WARRIOR, Box.Reward.STRONG_WARRIOR, Box.Reward.GOLD_COIN})};
        for (int i = 0; i < reward.Length; i++) {
            // Each carrier gets its own coroutine, so all wait times run concurrently and are
            // measured from this moment.
            this.StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(reward[i].waitTime, reward[i].reward, 1));
            // Counts only coin rewards; warrior rewards do not raise the coin target.
            for (int j = 0; j < reward[i].reward.Length; j++) {
                Box.Reward r = reward[i].reward[j];
                switch (r) {
                    case Box.Reward.SILVER_COIN:
                    case Box.Reward.GOLD_COIN:
                    case Box.Reward.RUBY_COIN:
                        // For example, the listed rewards give 1+2+2+3+3+1+1 = 13 coins to
                        // collect.
                        this.spawnedCoinCount++;
                        break;
                }
            }
        }
        // Ground enemies follow groundDelay seconds after the carriers are scheduled, not after
        // they spawn.
        yield return new WaitForSeconds(this.groundDelay);
        // Uses AbortCheckEx, so the ground wave is still set up even if the challenge was already
        // won or lost during the delay.
        if (this.AbortCheckEx()) yield break;
        // Passes groundCount and groundSpawnTime, which default to 10 enemies and 8 seconds; the
        // other arguments are fixed.
        VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[] {new VikingSpawnPoint.PrefabSetupData(8, this.groundCount, this.groundSpawnTime, 0.5f, false)});
    }
    public virtual  IEnumerator DoCheckChallengeSuceeded() {
        yield return new WaitForSeconds(1);
        if (this.AbortCheck()) yield break;
        int coinCount;
        while (true) {
            coinCount = this.CheckStat(Profile.Stat.COIN_COLLECTED);
            // Success needs every spawned coin; collecting extra never happens, so >= just guards
            // against overcount.
            if (coinCount >= this.spawnedCoinCount) {
                break;
            }
            yield return null;
            if (this.AbortCheck()) yield break;
        }
        this.challengeState = ChallengeScene.ChallengeState.SUCCESS;
        yield return new WaitForSeconds(0.5f);
        if (this.AbortCheckEx()) yield break;
        GlobalObj.instance.OnLevelEnd(true);
    }
    /// <summary>
    /// Unlike the success check, there is no initial delay, so a failure can register from the
    /// first frame.
    /// </summary>
    public virtual  IEnumerator DoCheckChallengeFailed() {
        while (true) {
            // Either transient stat above zero ends the challenge as a failure at once.
            if (this.transientStat[1] > 0) {
                break;
            }
            if (this.transientStat[0] > 0) {
                break;
            }
            yield return null;
            if (this.AbortCheck()) yield break;
        }
        // The 0.5 second pause before ending the level passes AbortCheckEx, which ignores
        // challengeState.
        this.challengeState = ChallengeScene.ChallengeState.FAIL;
        yield return new WaitForSeconds(0.5f);
        if (this.AbortCheckEx()) yield break;
        GlobalObj.instance.OnLevelEnd(false);
    }
    [Serializable]
    public class RewardData
    {
        public float waitTime;
        public Box.Reward[] reward;
        public RewardData() {
        }
        public RewardData(float _waitTime, Box.Reward[] _reward) {
            this.waitTime = _waitTime;
            this.reward = _reward;
        }
    }
}

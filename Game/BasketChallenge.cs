/*
 * Runs a timed scoring challenge: after the first slingshot release, the player has maxTime
 * seconds to reach targetPoints level points. Start adjusts the current profile and turns on
 * points around the base setup. OnSceneReady sets a fixed rock list and starts the success
 * watcher, which in turn starts the failure timer. Both coroutines write challengeState, and
 * whichever finishes second stops through AbortCheck because the state is no longer RUN.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
[Serializable]
public class BasketChallenge : ChallengeScene
{
    public int targetPoints;
    public float maxTime;
    public BasketChallenge() {
        this.targetPoints = 15;
        this.maxTime = 10;
    }
    public override  void Start() {
        {
            GlobalObj.instance.pointsEnabled = true;
            Profile profile = SaveData.instance.CurrentProfile();
            if (!RuntimeServices.EqualityOperator(profile, null)) {
                // Calls SetMaxLevel for indices 0 to 10, then again for 2, and sets levels 9 and 8
                // to 0. All of this is skipped when no profile is loaded.
                for (int i = 0; i <= 10; i++) profile.SetMaxLevel(i);
                profile.SetMaxLevel(2);
                profile.SetLevel(9, 0);
                profile.SetLevel(8, 0);
            }
            SlingShot.instance.heatEnabled = false;
            base.Start();
            // Special events 8 to 10 are enabled after base.Start, because ChallengeScene.Start
            // switches off all special events. Enabling them first would have them disabled again.
            for (int i = 8; i <= 10; i++) GlobalObj.instance.EnableSpecialEvent(i, true);
        }
    }
    public override  bool OnSceneReadySpawnVikings() {
        return false;
    }
    public override  void OnSceneReady() {
        base.OnSceneReady();
        this.assaultState = AssaultState.RUN;
        this.SpawnGunners();
        // Sixteen entries: eleven standard rocks, four balls (positions 4, 8, 12 and 15) and one
        // burning rock at position 13, given in SEQUENCE mode.
        this.SetRockDataList(new RockData[] {new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.BALL, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.BALL, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.BALL, 0), new RockData(Rock.RockType.BURNING_ROCK, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0), new RockData(Rock.RockType.BALL, 0), new RockData(Rock.RockType.STANDARD_ROCK, 0)}, ListChangeMode.SEQUENCE);
        this.StartCoroutine(this.DoCheckChallengeSuceeded());
    }
    public virtual  IEnumerator DoCheckChallengeSuceeded() {
        // The timer does not run until the first release, so waiting time before the shot is never
        // counted.
        while (SlingShot.instance.slingshotState != SlingshotState.RELEASED) {
            yield return null;
            if (this.AbortCheck()) yield break;
        }
        // The arrow is selected for just under the challenge length, 9.999 s with the default
        // maxTime of 10.
        Fortress.instance.SelectArrow(Arrow.ArrowType.BERSERKER, 0, this.maxTime - 0.001f);
        GlobalObj.instance.DisablePowerUps();
        // The failure timer starts only here, so maxTime is measured from the release, not from
        // scene start.
        this.StartCoroutine(this.DoCheckChallengeFailed());
        while (true) {
            // With the default target of 15, the first frame that shows 15 or more points sets
            // SUCCESS. When the failure timer wakes, it then aborts.
            if (GlobalObj.instance.levelPoints.Get() >= this.targetPoints) {
                this.challengeState = ChallengeScene.ChallengeState.SUCCESS;
                break;
            }
            yield return null;
            if (this.AbortCheck()) yield break;
        }
        // AbortCheckEx is used after the pause because challengeState is now SUCCESS, so
        // AbortCheck would always stop here.
        yield return new WaitForSeconds(1);
        if (this.AbortCheckEx()) yield break;
        GlobalObj.instance.OnLevelEnd(true);
    }
    public virtual  IEnumerator DoCheckChallengeFailed() {
        // If SUCCESS was already set during the wait, AbortCheck returns true and the level is not
        // ended a second time.
        yield return new WaitForSeconds(this.maxTime);
        if (this.AbortCheck()) yield break;
        this.challengeState = ChallengeScene.ChallengeState.FAIL;
        GlobalObj.instance.OnLevelEnd(false);
    }
}

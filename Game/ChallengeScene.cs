/*
 * Base for challenge levels built on the tutorial scene. It backs up stats and improvements on
 * Awake and restores the profile on destroy. For the level's duration it turns off character
 * points and all special events, and it records an attempt plus an analytics level start.
 * Subclasses move challengeState from RUN to FAIL or SUCCESS and poll AbortCheck to stop once the
 * scene ends, the fortress is invaded or the outcome is set.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
[Serializable]
public class ChallengeScene : TutorialScene
{
    public ChallengeScene.ChallengeState challengeState;
    protected int maxArrowCount;
    public ChallengeScene() {
        this.challengeState = ChallengeScene.ChallengeState.RUN;
        // -1 means no arrow limit; CheckArrowCount acts only when the value is 0 or more.
        this.maxArrowCount = -1;
    }
    public override  void Awake() {
        base.Awake();
        this.BackupStats();
        this.BackupImprovement();
    }
    public override  void Start() {
        GlobalObj.instance.charPointsEnabled = false;
        GlobalObj.instance.EnableAllSpecialEvents(false);
        base.Start();
        SaveData.instance.CurrentProfile().AddChallengeAttempt(GlobalObj.instance.currentChallenge);
        // The analytics level start is sent only for a non-negative challenge index.
        if (GlobalObj.instance.currentChallenge >= 0) Umeng.GA.StartLevel(GlobalObj.instance.EventChallengeName());
    }
    public override  void OnSceneDestroy() {
        this.RestoreProfile();
        // GlobalObj.instance is null-checked here, unlike in Start, before special events and
        // character points are turned back on.
        if (GlobalObj.instance != null) {
            GlobalObj.instance.EnableAllSpecialEvents(true);
            GlobalObj.instance.charPointsEnabled = true;
        }
        base.OnSceneDestroy();
    }
    public virtual  void CheckArrowCount() {
        // Once ARROW_SHOT reaches the limit, for example 5 of 5, each later call starts another
        // DoDisableArcher coroutine.
        if (this.maxArrowCount >= 0 && this.CheckStat(Profile.Stat.ARROW_SHOT) >= this.maxArrowCount) this.StartCoroutine_Auto(this.DoDisableArcher());
    }
    public virtual  IEnumerator DoDisableArcher() {
        // Arrow input turns off at once; archers are removed 1.5 s later.
        InputMgr.instance.ArrowAttackEnabled(false);
        yield return new WaitForSeconds(1.5f);
        Fortress.instance.SetArcherCount(0);
    }
    public virtual  bool AbortCheck() {
        // A null statsBak also counts as an abort, alongside an ended assault, a decided state or
        // an invaded fortress.
        return RuntimeServices.EqualityOperator(this.assaultState, AssaultState.NONE) || this.challengeState != ChallengeScene.ChallengeState.RUN || Fortress.instance.IsInvaded() || RuntimeServices.EqualityOperator(this.statsBak, null);
    }
    public virtual  bool AbortCheckEx() {
        // Leaves out the challengeState and statsBak tests, so it can still pass after the outcome
        // is set.
        return RuntimeServices.EqualityOperator(this.assaultState, AssaultState.NONE) || Fortress.instance.IsInvaded();
    }
    [Serializable]
    public enum ChallengeState
    {
        RUN,
        FAIL,
        SUCCESS,
        COUNT,
    }
}

/*
 * Handles the end of a won level and the drop-down menus around play. OnWin settles progress
 * first: it updates stage and level records, works out every player level-up the new points will
 * reach, queues one reward per level-up in onWinReward/onWinBooster, marks new stars, adds the
 * points, then starts DoAnimateStars. That coroutine replays the same outcome on screen. It starts
 * from the pre-win total in onWinInitPoints and reads the queued rewards back in order through
 * rewardCount, so OnWin must finish filling them first. InitDropDownMenu fills dropDownArray and
 * creates menuPlankData, so it must run before the other members here use them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;

public partial class GlobalObj : MonoBehaviour
{
    public void OnWin()
    {
        // In loser-reward mode, stage and level progress and stars are skipped, but the level
        // points still count towards player level-ups and rewards.
        bool loserReward = this.menuPlankData.menuPlankMode == MenuPlankData.MenuPlankMode.PLANK_LOSER_REWARD;
        this.playBoosterTutorial = false;
        Profile profile = SaveData.instance.CurrentProfile();
        // A negative index is replaced from SceneDefs when one exists and otherwise set to 0, so
        // the profile array lookups below never get a negative index.
        if (GlobalObj.instance.currentStageIndex < 0 && SceneDefs.instance)
            GlobalObj.instance.currentStageIndex = SceneDefs.instance.stageIndex;
        if (GlobalObj.instance.currentStageIndex < 0)
            GlobalObj.instance.currentStageIndex = 0;
        if (GlobalObj.instance.currentLevelIndex < 0 && SceneDefs.instance)
            GlobalObj.instance.currentLevelIndex = SceneDefs.instance.stageIndex;
        if (GlobalObj.instance.currentLevelIndex < 0)
            GlobalObj.instance.currentLevelIndex = 0;
        // Stays at its default in loser-reward mode. It is read only inside the two !loserReward
        // blocks.
        Profile.LevelData levelData = default(Profile.LevelData);
        if (!loserReward)
        {
            Profile.StageData stageData = profile.stageData[GlobalObj.instance.currentStageIndex];
            bool stageWasComplete = stageData.StageComplete();
            levelData = stageData.levelData[GlobalObj.instance.currentLevelIndex];
            bool levelWon = profile.OnLevelWon(GlobalObj.instance.currentStageIndex, GlobalObj.instance.currentLevelIndex, SceneDefs.instance.usedBoosterCount);
            int stageCurrentLevel = stageData.currentLevel.Get();
            bool advanced = false;
            // Only winning the stage's current frontier level can advance it. Replaying an earlier
            // level leaves the stage's current level as it is.
            if (stageCurrentLevel == GlobalObj.instance.currentLevelIndex && stageCurrentLevel < stageData.levelData.Length)
                advanced = stageData.OnNextLevel();
            SaveData.instance.SetBestScore(GlobalObj.instance.currentStageIndex, GlobalObj.instance.currentLevelIndex, this.levelPoints.Get());
            // Setting ROCK_TYPE_COUNT means no new projectile; OnShowVictoryDropDown checks for
            // exactly this value before offering one.
            if (levelWon && advanced)
                this.OnLevelAdvance();
            else
                this.newProjectileAvailable = Rock.RockType.ROCK_TYPE_COUNT;
            if (!stageWasComplete && stageData.StageComplete())
                SaveData.instance.OnStageComplete(GlobalObj.instance.currentStageIndex);
        }
        this.onWinInitPoints = profile.GetPoints();
        this.rewardCount = 0;
        int lastPlayerLevel = profile.GetPlayerLevel();
        if (lastPlayerLevel < ConstData.instance.GetMaxPlayerLevel())
        {
            int remainingPoints = this.levelPoints.Get();
            int nextLevel = lastPlayerLevel + 1;
            int basePoints = this.onWinInitPoints;
            int nextLevelPoints = ConstData.instance.Level2Points(nextLevel);
            // Simulates crossing thresholds. Example: start 80, levelPoints 50,
            // Level2Points(next)=100, the one after 150. First pass: 130>=100, remaining 50-20=30,
            // base 100. Second pass: 130<150, so the loop stops after one level-up. The loop also
            // stops once nextLevel passes the max level.
            while (remainingPoints >= 0 && ((nextLevel <= ConstData.instance.GetMaxPlayerLevel() && basePoints + remainingPoints >= nextLevelPoints)))
            {
                remainingPoints -= nextLevelPoints - basePoints;
                ++nextLevel;
                basePoints = nextLevelPoints;
                nextLevelPoints = ConstData.instance.Level2Points(nextLevel);
                if (ConstData.instance.levelAutoUpdate)
                {
                    // nextLevel has already been incremented, so the reward is picked for the
                    // level after the one just reached, together with the profile's last reward.
                    Profile.Improvement reward = this.Level2Reward(nextLevel, profile.GetLastReward());
                    // Raises this improvement by one step, capped at the last index of its data
                    // array so the level can't run past the table.
                    int improvementLevel = Mathf.Min((int)profile.improvement[(int)reward] + 1, ConstData.instance.improvement[(int)reward].data.Length - 1);
                    profile.improvement[UnityBuiltins.parseInt((int)reward)] = (SecureInt)improvementLevel;
                    profile.SetLastReward(reward);
                    this.onWinReward[this.rewardCount] = reward;
                    this.onWinRewardLevel[this.rewardCount] = improvementLevel;
                }
                else
                {
                    // Clamped so that more level-ups than slots keep overwriting the last booster
                    // slot instead of running past the array.
                    int index = Mathf.Min(this.rewardCount, this.onWinBooster.Length - 1);
                    // After the increment, nextLevel-2 is the level just reached minus one,
                    // floored at 0. Reaching level 5 gives nextLevel 6 and argument 4.
                    this.onWinBooster[index] = ConstData.instance.GetRandomBooster(Mathf.Max(0, nextLevel - 2));
                    ConstData.LevelUpBooster levelUpBooster = this.onWinBooster[index];
                    // The first RESTART booster given while the LEVEL_UP_BOOSTERS tutorial is
                    // unseen sets playBoosterTutorial. DoAnimateStars uses that flag to run the
                    // tutorial when this booster is shown.
                    if (!profile.GetTutorial(Profile.Tutorial.LEVEL_UP_BOOSTERS) && levelUpBooster.booster == Profile.Booster.RESTART)
                    {
                        this.playBoosterTutorial = true;
                        profile.OnTutorial(Profile.Tutorial.LEVEL_UP_BOOSTERS, false);
                    }
                    Dictionary<string, string> Parameters = new Dictionary<string, string>();
                    Parameters.Add("Booster", levelUpBooster.booster != Profile.Booster.GOLD ? levelUpBooster.booster.ToString() : "Gold");
                    Parameters.Add("Gold", levelUpBooster.gold.ToString());
                    GenericEvent.LogEvent("OnLevelUpBooster", Parameters);
                    // A positive gold amount goes to coinReward. Otherwise a non-GOLD booster is
                    // added to the profile; a GOLD entry with zero gold adds nothing.
                    if (levelUpBooster.gold > 0)
                        this.coinReward += levelUpBooster.gold;
                    else if (levelUpBooster.booster != Profile.Booster.GOLD)
                        profile.AddBooster((int)levelUpBooster.booster);
                }
                // Counts every level-up in either branch. DoAnimateStars resets it and counts
                // again in the same order to read the queued rewards.
                ++this.rewardCount;
            }
        }
        if (!loserReward)
        {
            // Checks only the three goals whose star isn't already stored. A star earned now is
            // recorded and logged with attempts, boosters used and player level.
            for (int index = 0; index < 3; ++index)
            {
                bool star = levelData.stars[index];
                if (!star)
                {
                    star = GlobalObj.instance.CheckGoal(index);
                    if (star && !levelData.stars[index])
                    {
                        levelData.stars[index] = star;
                        Dictionary<string, string> Parameters = new Dictionary<string, string>();
                        Parameters.Add("Attempts", levelData.attempts.ToString());
                        Parameters.Add("BoosterCount", SceneDefs.instance.usedBoosterCount.ToString());
                        Parameters.Add("Level", profile.GetPlayerLevel().ToString());
                        GenericEvent.LogEvent("OnLevelStar. Stage: " + GlobalObj.instance.currentStageIndex + " Assault: " + GlobalObj.instance.currentLevelIndex + " Star: " + index, Parameters);
                    }
                }
            }
        }
        // Added only after the level-up math, which depends on onWinInitPoints being the total
        // before this win.
        profile.AddPoints(GlobalObj.instance.levelPoints.Get());
        // Started by name. The coroutine reads the state set above: onWinInitPoints, the queued
        // rewards and playBoosterTutorial.
        GlobalObj.instance.StartCoroutine("DoAnimateStars");
    }

    public void OnSuperStarArrived()
    {
        this.menuPlankData.SetMenuPlankText(MenuPlankData.MenuPlankText.LEVEL_UPDATE_CURRENT_POINTS_COUNT, GlobalObj.instance.levelPoints.Get().ToString());
        this.menuPlankData.PunchPlankText(MenuPlankData.MenuPlankText.LEVEL_UPDATE_CURRENT_POINTS_COUNT);
        this.superStarArrived = true;
        SwarmItem superStarFx = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.SUPER_STAR);
        if (superStarFx)
        {
            superStarFx.gameObject.layer = GlobalObj.instance.hudLayer;
            superStarFx.transform.position = this.menuPlankData.menuPlankText[(int)MenuPlankData.MenuPlankText.LEVEL_UPDATE_CURRENT_POINTS_COUNT].transform.position;
            Vector3 position = superStarFx.transform.position;
            // Places the effect on the points text and then moves it 1 unit lower in z than that
            // anchor.
            position.z = superStarFx.transform.position.z - 1f;
            superStarFx.transform.position = position;
        }
        this.menuPlankData.OnMenuPlanksButtonHit();
        AudioMgr.instance.ForcePlayClip(SoundType.PROGRESS_BAR_LEVELUP);
    }

    public IEnumerator DoAnimateStars()
    {
        int goalIndex = 0;
        int goalCount = 0;
        SwarmItem hudFx = null;
        // Time scale is reset to 1 because WaitForSeconds runs on scaled time. A slowed or paused
        // game would otherwise stretch or freeze this sequence.
        GlobalObj.instance.timeSpeed = 1f;
        this.bakTimeSpeed = 1f;
        Time.timeScale = 1f;
        // In loser-reward mode goalCount stays 0, so no stars are revealed and only the plain
        // 2-second wait runs.
        if (this.menuPlankData.menuPlankMode != MenuPlankData.MenuPlankMode.PLANK_LOSER_REWARD)
        {
            for (int index = 1; index <= 3; ++index)
            {
                goalIndex = index - UnityBuiltins.parseInt(1);
                if (GlobalObj.instance.CheckGoal(goalIndex))
                    ++goalCount;
            }
        }
        int localStarCount = 0;
        if (goalCount > 0)
        {
            // Waits for the plank "Start" animation minus half a second, so the first star starts
            // just before the planks finish arriving.
            yield return new WaitForSeconds(this.menuPlankData.menuPlanks.animation["Start"].clip.length - 0.5f);
            this.menuPlankData.PunchPlankText(MenuPlankData.MenuPlankText.TITLE_TEXT);
            for (int i = 1; i <= 3; ++i)
            {
                goalIndex = i - UnityBuiltins.parseInt(1);
                if (GlobalObj.instance.CheckGoal(goalIndex))
                {
                    yield return new WaitForSeconds(0.33f);
                    this.menuPlankData.menuPlankStar[goalIndex].gameObject.SetActive(true);
                    this.menuPlankData.menuPlankStar[goalIndex].enabled = true;
                    this.menuPlankData.menuPlankStarSemi[goalIndex].gameObject.SetActive(false);
                    this.menuPlankData.menuPlankStarSemi[goalIndex].enabled = false;
                    hudFx = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.STAR_SPARKS);
                    if (hudFx)
                    {
                        hudFx.gameObject.layer = GlobalObj.instance.hudLayer;
                        hudFx.transform.position = this.menuPlankData.menuPlankStar[goalIndex].transform.position;
                        Vector3 position = hudFx.transform.position;
                        position.z = hudFx.transform.position.z - 1f;
                        hudFx.transform.position = position;
                    }
                    // Each star gets the next clip after PROGRESS_BAR_LEVELUP0: the first revealed
                    // star plays that clip, the second plays the one after, and so on.
                    AudioMgr.instance.PlayClip(SoundType.PROGRESS_BAR_LEVELUP0 + localStarCount);
                    ++localStarCount;
                    Util.Punch(this.menuPlankData.menuPlankStar[goalIndex].gameObject, this.menuPlankData.menuPlankStar[goalIndex].gameObject.transform.localScale, this.menuPlankData.menuPlankStar[goalIndex].gameObject.transform.localEulerAngles, new Vector2(0.75f, 0.75f), new Vector2(1f, 1f), 0.75f, new Vector2(-10f, 10f), 1f);
                    yield return new WaitForSeconds(0.15f);
                    this.menuPlankData.PunchPlankText((MenuPlankData.MenuPlankText)i);
                }
            }
            int wordCount = 0;
            for (int i = 1; i <= 3; ++i)
            {
                string[] words = this.menuPlankData.menuPlankText[i].text.Split(new char[1] { ' ' });
                wordCount += words.Length;
            }
            // Reading time of 0.3 seconds per word with a 2-second floor. Example: 5 words gives
            // 1.5, raised to 2; 10 words give 3 seconds. A touch ends the wait early.
            float minWaitTime = Mathf.Max((float)wordCount * 0.3f, 2f);
            Debug.Log(wordCount.ToString() + " words = " + minWaitTime + " seconds");
            yield return this.StartCoroutine(Util.WaitForSecondsOrTouch(minWaitTime));
        }
        else
            yield return this.StartCoroutine(Util.WaitForSecondsOrTouch(2f));
        Profile profile = SaveData.instance.CurrentProfile();
        this.rewardCount = 0;
        int initTotalPoints = this.onWinInitPoints;
        // The level is taken from the pre-win total, so the bar starts at the old level even
        // though the profile already holds the new points.
        int playerLevel = ConstData.instance.Points2Level(initTotalPoints);
        // The current coins are kept in lockCoins, and RestoreLockCoins is called at the end of
        // the coroutine.
        this.lockCoins = profile.GetCoins();
        // Already at max level: only the max-level title is shown, with no bar animation, before
        // the victory drop-down.
        if (playerLevel >= ConstData.instance.GetMaxPlayerLevel())
        {
            this.menuPlankData.SetTitleText(LocMgr.GetText("#MAX_LEVEL"));
            this.menuPlankData.PunchPlankText(MenuPlankData.MenuPlankText.TITLE_TEXT);
            if (!this.victoryDropDownShown)
                this.OnShowVictoryDropDown(true);
        }
        else
        {
            this.superStarArrived = true;
            if (goalCount >= 3)
            {
                // All three goals met: a super star is placed under the plank root and the three
                // single stars are hidden.
                GameObject superStar = UnityEngine.Object.Instantiate((UnityEngine.Object)this.superStarPrefab) as GameObject;
                if (superStar != null)
                {
                    for (int i = 1; i <= 3; ++i)
                    {
                        goalIndex = i - UnityBuiltins.parseInt(1);
                        if (GlobalObj.instance.CheckGoal(goalIndex))
                            this.menuPlankData.menuPlankStar[goalIndex].gameObject.SetActive(false);
                    }
                    superStar.transform.parent = this.menuPlankData.plank2RootParent;
                    superStar.transform.localPosition = Vector3.zero;
                    superStar.transform.localEulerAngles = Vector3.zero;
                    superStar.transform.localScale = Vector3.one;
                    this.superStarArrived = false;
                    yield return new WaitForSeconds(0.25f);
                }
            }
            float targetCoins = 0.0f;
            float prevCoins = 0.0f;
            if (this.shopShortcut == null)
                this.CreateLevelEndShopShortcut();
            if (this.shopShortcut != null)
            {
                targetCoins = (float)profile.GetCoins();
                prevCoins = (float)(profile.GetCoins() - this.levelPoints.Get());
                profile.SetCoins((int)prevCoins);
                this.shopShortcut.UpdateMoneyCounter(false);
            }
            if (this.shopShortcut)
            {
                ((ButtonEx)this.shopShortcut).SetEnabled(false);
                this.shopShortcut.UpdateShopItemCounter(false);
            }
            this.menuPlankData.SetupMenuPlanks(MenuPlankData.MenuPlankMode.PLANK_LEVEL_UPDATE);
            this.menuPlankData.SetTitleText(string.Format(LocMgr.GetText(MenuPlankData.menuPlankModeName[(int)MenuPlankData.MenuPlankMode.PLANK_LEVEL_UPDATE]), playerLevel + 1));
            this.menuPlankData.OnMenuPlanksButtonHit();
            yield return new WaitForSeconds(0.33f);
            if (goalCount >= 3)
            {
                while (!this.superStarArrived)
                    yield return null;
                yield return new WaitForSeconds(0.5f);
            }
            int nextPlayerLevel = playerLevel + 1;
            float playerLevelPoints = (float)ConstData.instance.Level2Points(playerLevel);
            float nextPlayerLevelPoints = (float)ConstData.instance.Level2Points(nextPlayerLevel);
            float animPoints = (float)GlobalObj.instance.levelPoints.Get();
            float initAnimPoints = animPoints;
            // Points are drained at points/2.5 per second, so the count-down takes about 2.5
            // seconds whatever the amount. Example: 250 points drain at 100 per second.
            float delta = animPoints / 2.5f;
            float totalPoints = (float)initTotalPoints;
            float maxTotalPoints = totalPoints + animPoints;
            float playLoopTime = 0.0f;
            if ((double)animPoints > 0.0)
            {
                AudioSource clip = this.menuPlankData.planksDownPrefab.audio;
                float clipLength = clip.clip.length;
                float elapsedTime = 0.0f;
                if (profile.AudioEnabled())
                    this.menuPlankData.planksDownPrefab.audio.Play();
                while (true)
                {
                    elapsedTime += Time.deltaTime;
                    float stepDelta = Mathf.Min(delta * Time.deltaTime, animPoints);
                    // Moves the running total towards maxTotalPoints and never past it, so it
                    // can't overshoot the real final total.
                    totalPoints = (double)animPoints <= 0.0 ? maxTotalPoints : Mathf.Min(totalPoints + stepDelta, maxTotalPoints);
                    bool levelBarProcessed = false;
                    this.ForceShopShortcut("LevelEndShopShortcut");
                    if (this.shopShortcut != null)
                    {
                        // Fraction of points already drained. Example: 120 initial with 30 left
                        // gives 0.75, so coins show 380 + 0.75*120 = 470.
                        float factor = Mathf.Clamp01((float)(1.0 - (double)animPoints / (double)initAnimPoints));
                        profile.SetCoins((int)Mathf.Lerp(prevCoins, targetCoins, factor));
                        this.shopShortcut.UpdateMoneyCounter(false);
                        this.shopShortcut.UpdateShopItemCounter(true);
                    }
                    // Crossing a threshold shows the next queued reward at rewardCount. These come
                    // in the same order OnWin queued them, so each level-up here matches one
                    // level-up there.
                    if ((double)UnityBuiltins.parseInt(totalPoints) >= (double)nextPlayerLevelPoints)
                    {
                        this.menuPlankData.OnMenuPlanksButtonHit();
                        hudFx = GlobalObj.instance.mgr[(int)GlobalMgrType.FX_MGR].ActivateItem((int)FX_Type.LEVEL_UP);
                        if (hudFx)
                        {
                            hudFx.gameObject.layer = GlobalObj.instance.hudLayer;
                            hudFx.transform.position = this.menuPlankData.levelUpdateElements[(int)MenuPlankData.LevelUpdateElement.LEVEL_BAR_ROOT].transform.position;
                            Vector3 position = hudFx.transform.position;
                            position.z = hudFx.transform.position.z - 1f;
                            hudFx.transform.position = position;
                        }
                        if (nextPlayerLevel >= ConstData.instance.GetMaxPlayerLevel())
                            this.menuPlankData.SetTitleText(LocMgr.GetText("#MAX_LEVEL"));
                        else
                            this.menuPlankData.SetTitleText(string.Format(LocMgr.GetText(MenuPlankData.menuPlankModeName[(int)MenuPlankData.MenuPlankMode.PLANK_LEVEL_UPDATE]), nextPlayerLevel + 1));
                        this.menuPlankData.PunchPlankText(MenuPlankData.MenuPlankText.TITLE_TEXT);
                        if (ConstData.instance.levelAutoUpdate)
                        {
                            this.menuPlankData.EnableReward(this.onWinReward[this.rewardCount], this.onWinRewardLevel[this.rewardCount]);
                        }
                        else
                        {
                            GameObject shopItem = this.menuPlankData.EnableBooster(this.onWinBooster[this.rewardCount]);
                            if (this.playBoosterTutorial)
                            {
                                this.playBoosterTutorial = false;
                                BoosterTutorial tutorial = this.OnBoosterTutorial();
                                if (tutorial)
                                {
                                    // The tutorial coroutine is awaited, so the bar and points
                                    // stop until it ends.
                                    yield return this.StartCoroutine(tutorial.OnBoosterReward(shopItem));
                                }
                            }
                        }
                        ++this.rewardCount;
                        // At max level the bar is filled and the loop ends, even if points are
                        // still left.
                        if (nextPlayerLevel >= ConstData.instance.GetMaxPlayerLevel())
                        {
                            AudioMgr.instance.audio.pitch = 1f;
                            AudioMgr.instance.ForcePlayClip(SoundType.PROGRESS_BAR_LEVELUP);
                            this.menuPlankData.SetLevelBar(1f);
                            break;
                        }
                        playerLevel = nextPlayerLevel;
                        ++nextPlayerLevel;
                        playerLevelPoints = (float)ConstData.instance.Level2Points(playerLevel);
                        nextPlayerLevelPoints = (float)ConstData.instance.Level2Points(nextPlayerLevel);
                        Debug.Log("----------------------------------");
                        Debug.Log("LEVEL UP!");
                        Debug.Log("----------------------------------");
                        Debug.Log("playerLevel: " + playerLevel);
                        Debug.Log("nextPlayerLevel: " + nextPlayerLevel);
                        Debug.Log("2-playerLevelPoints: " + playerLevelPoints);
                        Debug.Log("2-nextPlayerLevelPoints: " + nextPlayerLevelPoints);
                        Debug.Log("----------------------------------");
                        // The bar stays at the reset 0 for this frame; the normal bar update below
                        // is skipped until the next frame.
                        levelBarProcessed = true;
                        this.menuPlankData.SetLevelBar(0.0f);
                        AudioMgr.instance.PlayClip(SoundType.PROGRESS_BAR_LEVELUP);
                    }
                    if ((double)animPoints > 0.0)
                    {
                        if ((double)animPoints > (double)stepDelta)
                            animPoints -= stepDelta;
                        else
                            animPoints = 0.0f;
                        this.menuPlankData.SetMenuPlankText(MenuPlankData.MenuPlankText.LEVEL_UPDATE_CURRENT_POINTS_COUNT, UnityBuiltins.parseInt(animPoints).ToString());
                        if (!levelBarProcessed)
                        {
                            // Fraction between the current and next thresholds. Example:
                            // thresholds 100 and 150 with a total of 125 give 0.5.
                            float barFactor = Mathf.InverseLerp((float)playerLevelPoints, (float)nextPlayerLevelPoints, totalPoints);
                            playLoopTime -= Time.deltaTime;
                            if ((double)playLoopTime <= 0.0)
                                playLoopTime = 0.06f;
                            this.menuPlankData.SetLevelBar(barFactor);
                        }
                        yield return null;
                    }
                    else
                        break;
                }
                if ((double)clipLength > 0.0)
                {
                    // Trace: 3.7 seconds elapsed and a 1.5-second clip give loopCount 2 and a wait
                    // of 0.7 seconds. That wait is the time already spent in the current loop of
                    // the clip.
                    int loopCount = UnityBuiltins.parseInt(elapsedTime / clipLength);
                    float remainder = elapsedTime - (float)loopCount * clipLength;
                    yield return new WaitForSeconds(remainder);
                }
                if (profile.AudioEnabled())
                    this.menuPlankData.planksDownPrefab.audio.Stop();
            }
            AudioMgr.instance.audio.pitch = 1f;
            if (!this.victoryDropDownShown)
                this.OnShowVictoryDropDown(false);
            if (this.shopShortcut)
            {
                // The real coin total replaces the animated value, and the shortcut is enabled
                // again and highlighted.
                profile.SetCoins(UnityBuiltins.parseInt(targetCoins));
                ((ButtonEx)this.shopShortcut).SetEnabled(true);
                this.shopShortcut.UpdateShopItemCounter(false);
                this.shopShortcut.ForceHighlight();
            }
            yield return new WaitForSeconds(1.5f);
        }
        this.RestoreLockCoins();
    }

    /// <summary>
    /// Returns false when nothing can be bought or the shortcut is missing or not ready. Otherwise
    /// it reminds once consecutiveDefeats reaches the threshold.
    /// </summary>
    public bool ShowShopReminder()
    {
        if (Shop.CheckBuyableItems() <= 0 || !this.shopShortcut || !this.shopShortcut.IsReady())
            return false;
        bool remind = this.consecutiveDefeats >= ConstData.instance.maxConsecutiveDefeatsBeforeReminder;
        if (remind)
        {
            // Each reminder doubles the shared threshold, for example 3 to 6, and then resets the
            // reminder state, so reminders grow rarer.
            ConstData.instance.maxConsecutiveDefeatsBeforeReminder = ConstData.instance.maxConsecutiveDefeatsBeforeReminder * 2;
            this.ResetShopReminder();
        }
        return remind;
    }

    /// <summary>
    /// Only the first matching screen is shown: a new projectile, then the shop tutorial, then the
    /// rate dialog, and otherwise the winner planks. Only in that last case can showShortcut create
    /// the shop shortcut.
    /// </summary>
    public void OnShowVictoryDropDown(bool showShortcut)
    {
        if (this.newProjectileAvailable != Rock.RockType.ROCK_TYPE_COUNT)
        {
            this.OnNewProjectileAvailable();
        }
        else if (Shop.ShowShopTut())
        {
            this.OnShopTut();
        }
        else if (this.ShowRateDialog())
        {
            this.OnRateDialog();
        }
        else
        {
            this.OnLevelEndProceedToNextOne();
            this.DropDownShow(MenuPlankData.MenuPlankMode.PLANK_WINNER);
            if (!showShortcut)
                return;
            this.CreateLevelEndShopShortcut();
        }
    }

    public void OnLevelEndProceedToNextOne()
    {
        UpsightMgr.SendContentRequest("level_complete", false);
    }

    /// <summary>
    /// True shows the play mesh and hides the pause mesh; false does the opposite. Each renderer is
    /// checked on its own, since either can be missing.
    /// </summary>
    public void EnablePauseMenuPlay(bool b)
    {
        if (this.playMeshRender)
            this.playMeshRender.enabled = b;
        if (!this.pauseMeshRender)
            return;
        this.pauseMeshRender.enabled = !b;
    }

    /// <summary>
    /// Each drop-down gets six fresh button slots and starts inactive. The pause slots are created
    /// even when their root is missing; the others only when theirs is found.
    /// </summary>
    public void InitDropDownMenu()
    {
        for (int index = 0; index < 6; ++index)
            this.buttonDataPause.buttonData[index] = new DropDownButtonData();
        this.buttonData = this.buttonDataPause;
        this.pauseMenuRoot = this.hudRoot.Find("PauseMenu");
        if (this.pauseMenuRoot)
        {
            this.ScreenModePauseMenuSetup(this.pauseMenuRoot);
            this.RecursiveInitializeCustomMenu(this.pauseMenuRoot, this.buttonDataPause.buttonData, GlobalObj.dropDownButtonTypeName);
            this.dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE] = this.pauseMenuRoot.gameObject;
            this.dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE].SetActive(false);
            Transform meshTrans = this.pauseMenuRoot.Find("Pause_Mesh");
            if (meshTrans)
                this.pauseMeshRender = meshTrans.gameObject.GetComponent(typeof(Renderer)) as Renderer;
            meshTrans = this.pauseMenuRoot.Find("Play_Mesh");
            if (meshTrans)
                this.playMeshRender = meshTrans.gameObject.GetComponent(typeof(Renderer)) as Renderer;
            this.EnablePauseMenuPlay(false);
        }
        this.pauseMenuLoseRoot = this.hudRoot.Find("PauseMenu_ChallengeEnd");
        if (this.pauseMenuLoseRoot)
        {
            this.ScreenModePauseMenuSetup(this.pauseMenuLoseRoot);
            for (int index = 0; index < 6; ++index)
                this.buttonDataLose.buttonData[index] = new DropDownButtonData();
            this.RecursiveInitializeCustomMenu(this.pauseMenuLoseRoot, this.buttonDataLose.buttonData, GlobalObj.dropDownButtonTypeName);
            this.dropDownArray[(int)DropDownType.DROP_DOWN_LOSE] = this.pauseMenuLoseRoot.gameObject;
            this.dropDownArray[(int)DropDownType.DROP_DOWN_LOSE].SetActive(false);
        }
        this.pauseMenuReturnRoot = this.hudRoot.Find("PauseMenu_Return");
        if (this.pauseMenuReturnRoot)
        {
            this.ScreenModePauseMenuSetup(this.pauseMenuReturnRoot);
            for (int index = 0; index < 6; ++index)
                this.buttonDataReturn.buttonData[index] = new DropDownButtonData();
            this.RecursiveInitializeCustomMenu(this.pauseMenuReturnRoot, this.buttonDataReturn.buttonData, GlobalObj.dropDownButtonTypeName);
            this.dropDownArray[(int)DropDownType.DROP_DOWN_RETURN] = this.pauseMenuReturnRoot.gameObject;
            this.dropDownArray[(int)DropDownType.DROP_DOWN_RETURN].SetActive(false);
        }
        // Win and pause use the same "PauseMenu" root, and lose and challenge-end both use
        // "PauseMenu_ChallengeEnd". Their array entries point at the same object, and the
        // screen-mode scale is set to an absolute value, so repeating it changes nothing.
        this.pauseMenuWinRoot = this.hudRoot.Find("PauseMenu");
        if (this.pauseMenuWinRoot)
        {
            this.ScreenModePauseMenuSetup(this.pauseMenuWinRoot);
            for (int index = 0; index < 6; ++index)
                this.buttonDataWin.buttonData[index] = new DropDownButtonData();
            this.RecursiveInitializeCustomMenu(this.pauseMenuWinRoot, this.buttonDataWin.buttonData, GlobalObj.dropDownButtonTypeName);
            this.dropDownArray[(int)DropDownType.DROP_DOWN_WIN] = this.pauseMenuWinRoot.gameObject;
            this.dropDownArray[(int)DropDownType.DROP_DOWN_WIN].SetActive(false);
        }
        this.pauseMenuChallengeEndRoot = this.hudRoot.Find("PauseMenu_ChallengeEnd");
        if (this.pauseMenuChallengeEndRoot)
        {
            this.ScreenModePauseMenuSetup(this.pauseMenuChallengeEndRoot);
            for (int index = 0; index < 6; ++index)
                this.buttonDataChallengeEnd.buttonData[index] = new DropDownButtonData();
            this.RecursiveInitializeCustomMenu(this.pauseMenuChallengeEndRoot, this.buttonDataChallengeEnd.buttonData, GlobalObj.dropDownButtonTypeName);
            this.dropDownArray[(int)DropDownType.DROP_DOWN_CHALLENGE_END] = this.pauseMenuChallengeEndRoot.gameObject;
            this.dropDownArray[(int)DropDownType.DROP_DOWN_CHALLENGE_END].SetActive(false);
        }
        // Leaves pause as the current drop-down and builds menuPlankData, which OnWin and
        // DoAnimateStars depend on.
        this.dropDown = this.dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE];
        this.buttonData = this.buttonDataPause;
        this.menuPlankData = new MenuPlankData();
        this.menuPlankData.Initialize(this.hudRoot);
    }

    public void ScreenModePauseMenuSetup(Transform tmpTrans)
    {
        if (!ConstData.instance.smallScreenMode || !tmpTrans)
            return;
        // In small-screen mode the menu is scaled to 8 while keeping each axis' sign, so mirroring
        // survives. Example: (-1, 2, 1) becomes (-8, 8, 1).
        tmpTrans.localScale = new Vector3(8f * Mathf.Sign(tmpTrans.localScale.x), 8f * Mathf.Sign(tmpTrans.localScale.y), 1f);
    }

    public void OnLoadCompleteCB(object obj)
    {
        GlobalObj.instance.SetHudMode(HudMode.IN_GAME);
    }

    public bool GetLobbyEnabled()
    {
        // False in challenges and on the very first level, stage 0 level 0.
        return !this.IsChallenge() && (this.currentStageIndex != 0 || this.currentLevelIndex != 0);
    }

    public void ShowBriefingPlanks()
    {
        GlobalObj.instance.SetHudMode(HudMode.BRIEFING);
        // Endless assault is checked before challenge, so a mode that is both gets the endless
        // planks.
        if (this.IsEndlessAssault())
            this.StartPausedDropDownShow(MenuPlankData.MenuPlankMode.PLANK_ENDLESS_ASSAULT_NEXT_DAY, 1f, true);
        else if (this.IsChallenge())
            this.StartPausedDropDownShow(MenuPlankData.MenuPlankMode.PLANK_CHALLENGE_BRIEFING, 1f, true);
        else
            this.StartPausedDropDownShow(MenuPlankData.MenuPlankMode.PLANK_BRIEFING, 1f, true);
    }

    public IEnumerator BriefingShowAsync()
    {
        // Hands the work to the nested generator class and returns its enumerator.
        return new GlobalObj.BriefingShowGenerator(this).GetEnumerator();
    }

    public IEnumerator StartInGameDropDownShow()
    {
        this.dropDown = this.dropDownArray[(int)DropDownType.DROP_DOWN_PAUSE];
        this.buttonData = this.buttonDataPause;
        this.dropDownMenuState = DropDownMenuState.SHOW_INGAME_DROPDOWN;
        // Only button slot 0 stays active in the in-game drop-down.
        for (int index = 1; index < 6; ++index)
            this.buttonData.buttonData[index].active = false;
        this.buttonData.buttonData[0].active = true;
        this.dropDown.SetActive(true);
        this.inGameDropDown.SetActive(false);
        this.EnablePauseMenuPlay(false);
        this.dropDown.animation.Play("Start");
        yield return new WaitForSeconds(this.dropDown.animation["Start"].clip.length);
        // Pause waiting starts only if nothing changed the menu state during the "Start"
        // animation.
        if (this.dropDownMenuState == DropDownMenuState.SHOW_INGAME_DROPDOWN)
            this.StartWaitForPause();
    }

    public DropDownType GetDropDownType()
    {
        int index;
        for (index = 0; index < (int)DropDownType.DROP_DOWN_COUNT; ++index)
        {
            if (this.dropDown == this.dropDownArray[index])
                return (DropDownType)index;
        }
        // With no match the loop ends at DROP_DOWN_COUNT, which is returned as a "none" value.
        return (DropDownType)index;
    }

    public void SetDropDown(DropDownType type)
    {
        for (int index = 0; index < (int)DropDownType.DROP_DOWN_COUNT; ++index)
        {
            if (index != (int)type)
                this.dropDownArray[index].SetActive(false);
        }
        // A negative type leaves no drop-down active. Win and lose refresh the shop item count;
        // every other type removes the drop-down shop button.
        this.dropDown = (int)type < 0 ? null : this.dropDownArray[(int)type];
        if (this.dropDown)
            this.dropDown.SetActive(true);
        switch (type)
        {
            case DropDownType.DROP_DOWN_LOSE:
            case DropDownType.DROP_DOWN_WIN:
                this.UpdateShopItemCount();
                break;
            default:
                this.DestroyDropDownShopButton();
                break;
        }
    }

    public void SetReturnDropDown()
    {
        this.SetDropDown(DropDownType.DROP_DOWN_RETURN);
        // SetDropDown has already activated the return root. The button data is switched only
        // after it, since SetDropDown leaves buttonData alone.
        this.buttonData = this.buttonDataReturn;
        if (!this.dropDown)
            return;
        this.dropDown.SetActive(true);
    }
}

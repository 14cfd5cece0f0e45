/*
 * Evaluates level star goals against profile stats measured since a snapshot, and also handles
 * touch or mouse input, drop-down button state, cheat input sequences, music loading and fades,
 * endless assault days, challenges and trophy events, all on the shared GlobalObj instance.
 * BackupStats has to run before any star check, because CheckStarGoal subtracts the snapshot
 * arrays it fills from the live values. Cheats follow a fixed path: InitCheats builds the table,
 * UpdateCheatInput matches inputs against it, and EnableCheat applies a completed cheat and saves.
 * MusicFadeTo only records the fade state, and volume changes only while UpdateMusic keeps being
 * called.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Text;
using Boo.Lang.Runtime;
using UnityScript.Lang;

public partial class GlobalObj : MonoBehaviour
{
    /// <summary>
    /// Copies every profile stat into initStats, so STAT goals later measure only the change since
    /// this call. It then zeroes sceneLocalStats, which hold this scene's best combo values. Arrays
    /// are reallocated only when they are null or their length differs from STAT_COUNT.
    /// CheckStarGoal and SetCombo index both arrays, so this must run before either.
    /// </summary>
    public virtual void BackupStats()
    {
        int j;
        if (RuntimeServices.op_Equality(initStats, null) || initStats.Length != (int)Profile.Stat.STAT_COUNT)
        {
            initStats = new int[(int)Profile.Stat.STAT_COUNT];
        }
        for (j = 0; j < (int)Profile.Stat.STAT_COUNT; j++)
        {
            initStats[j] = SaveData.instance.CurrentProfile().GetStat(j);
        }
        if (RuntimeServices.op_Equality(sceneLocalStats, null) || sceneLocalStats.Length != (int)Profile.Stat.STAT_COUNT)
        {
            sceneLocalStats = new int[(int)Profile.Stat.STAT_COUNT];
        }
        // Combo maxima start from zero in each scene, so SetCombo's "keep the higher value" rule
        // begins fresh.
        for (j = 0; j < (int)Profile.Stat.STAT_COUNT; j++)
        {
            sceneLocalStats[j] = 0;
        }
        BackupTransientStats();
    }
    
    /// <summary>
    /// Takes a transient snapshot only when the scene enables transient stats; otherwise
    /// initTransientStats keeps whatever it held before. The TS branch of CheckStarGoal tests the
    /// same flag before reading this array.
    /// </summary>
    public virtual void BackupTransientStats()
    {
        if (SceneDefs.instance.GetTransientStatEnabled())
        {
            if (RuntimeServices.op_Equality(initTransientStats, null) || initTransientStats.Length != (int)Profile.TransientStat.COUNT)
            {
                initTransientStats = new int[(int)Profile.TransientStat.COUNT];
            }
            for (int j = 0; j < (int)Profile.TransientStat.COUNT; j++)
            {
                initTransientStats[j] = SceneDefs.instance.GetTransientStat((Profile.TransientStat) j);
            }
        }
    }
    
    /// <summary>
    /// The operator puts val on the left and target on the right. For example, LET with val 3 and
    /// target 5 gives 3 &lt;= 5, which is true. Any operator not listed returns false, so an
    /// unknown operator never completes a star.
    /// </summary>
    public static bool StarCompare(int val, ConstData.CompareEquation equation, int target)
    {
        bool result;
        switch (equation)
        {
            case ConstData.CompareEquation.LT:
                result = val < target;
                break;
            case ConstData.CompareEquation.LET:
                result = val <= target;
                break;
            case ConstData.CompareEquation.EQ:
                result = val == target;
                break;
            case ConstData.CompareEquation.GET:
                result = val >= target;
                break;
            case ConstData.CompareEquation.GT:
                result = val > target;
                break;
            case ConstData.CompareEquation.NEQ:
                result = val != target;
                break;
            default:
                result = false;
                break;
        }
        return result;
    }
    
    /// <summary>
    /// Builds the key "#" plus the operator's enum name (for example "#GET") and returns LocMgr's
    /// text for that key.
    /// </summary>
    public static string StarEquation2String(ConstData.CompareEquation equation)
    {
        return LocMgr.GetText((new StringBuilder("#")).Append(equation.ToString()).ToString());
    }
    
    /// <summary>
    /// Returns star i of the current level of the current stage, or null when the stage index is
    /// negative, the level index is outside the stage's level array, or i is at or past the end of
    /// that level's star array.
    /// </summary>
    public virtual ConstData.StarData GetStarData(int i)
    {
        ConstData.StarData result = null;
        if (currentStageIndex >= 0)
        {
            ConstData.StageStaticData stage = ConstData.instance.stageData[currentStageIndex];
            if (currentLevelIndex >= 0 && currentLevelIndex < stage.levelData.Length && i < stage.levelData[currentLevelIndex].starData.Length)
            {
                result = stage.levelData[currentLevelIndex].starData[i];
            }
        }
        return result;
    }
    
    /// <summary>
    /// The &amp;&amp; stops evaluation when no star data exists, so CheckStarGoal never receives
    /// null, and the result is false.
    /// </summary>
    public virtual bool CheckGoal(int starIndex)
    {
        ConstData.StarData starData = GetStarData(starIndex);
        return starData != null && CheckStarGoal(starData, starIndex);
    }
    
    /// <summary>
    /// Dispatches on the star type, and each branch produces one bool. Types that cannot be judged
    /// here (DIRECT, unknown types, out-of-range stat indexes) yield false.
    /// </summary>
    public virtual bool CheckStarGoal(ConstData.StarData data, int starIndex)
    {
        bool result = false;
        ConstData.StarType starType = data.type;
        switch (starType)
        {
            case ConstData.StarType.STAT:
            {
                if ((int) data.stat < (int) Profile.Stat.STAT_COUNT)
                {
                    // Combo stats are checked against the scene's best combo stored by SetCombo,
                    // not against a change in the profile total.
                    if (Profile.IsComboStat(data.stat))
                    {
                        result = StarCompare(sceneLocalStats[(int) data.stat], data.equation, data.count);
                    }
                    else
                    {
                        // Other stats compare the growth since BackupStats. Example: the stat was
                        // 120 at backup and is 135 now, so the delta is 15, and with GET and count
                        // 10 the result is 15 >= 10, which is true.
                        result = StarCompare(SaveData.instance.CurrentProfile().GetStat((int) data.stat) - initStats[(int) data.stat], data.equation, data.count);
                    }
                }
            }
            break;
            case ConstData.StarType.TS:
            {
                // The enabled flag is checked first because initTransientStats is filled only when
                // that flag was on at backup time.
                if ((int) data.transientStat < (int) Profile.TransientStat.COUNT && SceneDefs.instance.GetTransientStatEnabled())
                {
                    result = StarCompare(SceneDefs.instance.GetTransientStat(data.transientStat) - initTransientStats[(int) data.transientStat], data.equation, data.count);
                }
            }
            break;
            case ConstData.StarType.PRESTIGE:
            {
                // The deltas of profile stats 27 and 56 since backup are used as they stand. A
                // goal delta of zero or less fails the star at once, which also keeps the division
                // below from dividing by zero.
                int goalFortressHP = SaveData.instance.CurrentProfile().GetStat(27) - initStats[27];
                if (goalFortressHP <= 0)
                {
                    result = false;
                }
                else
                {
                    int currentFortressHP = SaveData.instance.CurrentProfile().GetStat(56) - initStats[56];
                    // The percentage is the current delta over the goal delta. Example: 150 and
                    // 200 give 100 × 150 / 200 = 75.0, and parseInt turns that into 75 before the
                    // comparison.
                    float percent = 100.0F * UnityBuiltins.parseFloat(currentFortressHP) / goalFortressHP;
                    result = StarCompare(UnityBuiltins.parseInt(percent), data.equation, data.count);
                }
            }
            break;
            case ConstData.StarType.DIRECT:
            {
                // DIRECT stars are never reported as met by this check.
                result = false;
            }
            break;
            case ConstData.StarType.AREA_ACCESS:
            {
                // The Unity object test makes the result false when no SceneDefs instance exists.
                // Otherwise the scene's access count for this star is compared with count.
                result = SceneDefs.instance && StarCompare(SceneDefs.instance.CheckAreaAccessGoal(starIndex), data.equation, data.count);
            }
            break;
            case ConstData.StarType.SPECIAL:
            {
                // SPECIAL stars delegate the whole decision to the scene, again false without a
                // scene instance.
                result = SceneDefs.instance && SceneDefs.instance.CheckStarGoal(starIndex, data);
            }
            break;
            default:
            {
                result = false;
            }
            break;
        }
        return result;
    }
    
    /// <summary>
    /// Returns "Unknown" when no star exists at this index. Otherwise it formats in normal mode,
    /// and -1 for timeLeft means no time argument.
    /// </summary>
    public virtual string GetGoalString(int index)
    {
        ConstData.StarData data = GetStarData(index);
        return !RuntimeServices.EqualityOperator(data, null) ? GetGoalString(data, index, false, -1) : "Unknown";
    }
    
    /// <summary>
    /// Takes one of two paths. When the star has no locID, the text is built from its type.
    /// Otherwise the localized template is formatted with count as {0} and, when timeLeft is not
    /// negative, timeLeft as {1}.
    /// </summary>
    public static string GetGoalString(ConstData.StarData starData, int i, bool endlessMode, float timeLeft)
    {
        string result;
        if (starData.locID == null || starData.locID.Length <= 0)
        {
            string text = null;
            ConstData.StarType starType = starData.type;
            switch (starType)
            {
                case ConstData.StarType.STAT:
                {
                    // Endless mode looks up "#EA_" plus the stat name instead of "#" plus the stat
                    // name. Either way the result reads as goal text, a space, operator text, a
                    // space, and the count, for example "<stat> <op> 10".
                    if (endlessMode)
                    {
                        text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(LocMgr.GetText(RuntimeServices.op_Addition("#EA_", starData.stat.ToString())), " "), StarEquation2String(starData.equation)), " "), starData.count.ToString());
                    }
                    else
                    {
                        text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(LocMgr.GetText(RuntimeServices.op_Addition("#", starData.stat.ToString())), " "), StarEquation2String(starData.equation)), " "), starData.count.ToString());
                    }
                }
                break;
                case ConstData.StarType.TS:
                {
                    text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(LocMgr.GetText(RuntimeServices.op_Addition(endlessMode ? "#EA_" : "#", starData.transientStat.ToString())), " "), StarEquation2String(starData.equation)), " "), starData.count.ToString());
                }
                break;
                case ConstData.StarType.AREA_ACCESS:
                {
                    // AREA_ACCESS text comes from the stat field's name alone, with no operator or
                    // count appended.
                    text = LocMgr.GetText(RuntimeServices.op_Addition(endlessMode ? "#EA_" : "#", starData.stat.ToString()));
                }
                break;
                case ConstData.StarType.PRESTIGE:
                {
                    // PRESTIGE uses the raw enum name "PRESTIGE" instead of a localized key, then
                    // the operator and count.
                    text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(starData.type.ToString(), " "), StarEquation2String(starData.equation)), " "), starData.count.ToString());
                }
                break;
                case ConstData.StarType.DIRECT:
                {
                    // Produces text such as "Goal 2" for star index 2. The default case below
                    // produces the same.
                    text = RuntimeServices.op_Addition("Goal ", (object) i);
                }
                break;
                case ConstData.StarType.SPECIAL:
                {
                    // The scene supplies the text for its own special goals.
                    text = SceneDefs.instance.GetGoalString(i);
                }
                break;
                default:
                {
                    text = RuntimeServices.op_Addition("Goal ", (object) i);
                }
                break;
            }
            result = text;
            return result;
        }
        // A negative timeLeft means the template receives only the count. GetGoalString(int)
        // always passes -1.
        if (timeLeft < 0)
        {
            result = string.Format(LocMgr.GetText(starData.locID), starData.count.ToString());
        }
        else
        {
            result = string.Format(LocMgr.GetText(starData.locID), starData.count.ToString(), timeLeft);
        }
        return result;
    }
    
    /// <summary>
    /// Keeps the highest combo count seen for each combo type in this scene and ignores lower
    /// counts. Example: after 7, a report of 5 leaves 7 and a report of 9 stores 9. comboType
    /// indexes sceneLocalStats, so BackupStats must have created that array first.
    /// </summary>
    public virtual void SetCombo(int comboType, int comboCount)
    {
        if (comboCount > sceneLocalStats[comboType])
        {
            sceneLocalStats[comboType] = comboCount;
        }
    }
    
    /// <summary>
    /// This is the "held" state. In touch mode any touch counts; in mouse mode the left button must
    /// be down this frame.
    /// </summary>
    public virtual bool GetInput()
    {
        return !touchInput ? Input.GetMouseButton(0) : Input.touchCount >= 1;
    }
    
    /// <summary>
    /// In touch mode only the first touch is examined, and the result is true only in the frame its
    /// phase is Began.
    /// </summary>
    public virtual bool GetInputDown()
    {
        bool result;
        if (touchInput)
        {
            result = Input.touchCount >= 1;
            if (result)
            {
                result = Input.GetTouch(0).phase == TouchPhase.Began;
            }
        }
        else
        {
            result = Input.GetMouseButtonDown(0);
        }
        return result;
    }
    
    /// <summary>
    /// Mirrors GetInputDown, but tests for the Ended phase of the first touch.
    /// </summary>
    public virtual bool GetInputUp()
    {
        bool result;
        if (touchInput)
        {
            result = Input.touchCount >= 1;
            if (result)
            {
                result = Input.GetTouch(0).phase == TouchPhase.Ended;
            }
        }
        else
        {
            result = Input.GetMouseButtonUp(0);
        }
        return result;
    }
    
    /// <summary>
    /// In touch mode each read with a touch present updates lastInputPosition. When no finger is
    /// down, the last seen position is returned instead of zero. The mouse position is a Vector3
    /// and converts to Vector2 by dropping z.
    /// </summary>
    public virtual Vector2 GetInputPos()
    {
        Vector2 result;
        if (touchInput)
        {
            if (Input.touchCount >= 1)
            {
                lastInputPosition = Input.GetTouch(0).position;
            }
            result = lastInputPosition;
        }
        else
        {
            result = Input.mousePosition;
        }
        return result;
    }
    
    /// <summary>
    /// Null slots are skipped, and every other entry goes through DisableButton, which hides it and
    /// marks it inactive.
    /// </summary>
    public virtual void DisableButtons(DropDownButtonData[] customButtonData)
    {
        for (var i = 0; i<customButtonData.Length; i++)
        {
            if (!RuntimeServices.EqualityOperator(customButtonData[i], null))
            {
                DisableButton(customButtonData[i]);
            }
        }
    }
    
    /// <summary>
    /// Only the active flag is set, so a renderer hidden by DisableButton stays hidden.
    /// </summary>
    public virtual void ActivateButtons(DropDownButtonData[] customButtonData)
    {
        for (var i = 0; i<customButtonData.Length; i++)
        {
            if (!RuntimeServices.EqualityOperator(customButtonData[i], null))
            {
                customButtonData[i].active = true;
            }
        }
    }
    
    /// <summary>
    /// Both Unity object tests must pass before the renderer is touched, but active is cleared in
    /// every case. The button itself must not be null.
    /// </summary>
    public virtual void DisableButton(DropDownButtonData button)
    {
        if (button.obj     && button.obj.renderer    )    {
            button.obj.renderer.enabled = false;
        }
        button.active = false;
    }
    
    /// <summary>
    /// Records each entry's previous active flag in bakButtonEnabled, which runs parallel to the
    /// array, before disabling it. Null entries are recorded as false. Each call replaces the
    /// previous backup, so nesting two backups loses the first.
    /// </summary>
    public virtual void BakDisableButtons(DropDownButtonData[] customButtonData)
    {
        bakButtonEnabled = new bool[customButtonData.Length];
        for (var i = 0; i<customButtonData.Length; i++)
        {
            bakButtonEnabled[i] = customButtonData[i] != null && customButtonData[i].active;
            // Like DisableButtons, this skips null entries.
            if (customButtonData[i] != null)
            {
                DisableButton(customButtonData[i]);
            }
        }
    }
    
    /// <summary>
    /// Restores active flags by index from the last BakDisableButtons. The array passed here must
    /// be at least as short as the one backed up. Renderers are not turned back on.
    /// </summary>
    public virtual void RestoreButtons(DropDownButtonData[] customButtonData)
    {
        for (var i = 0; i<customButtonData.Length; i++)
        {
            if (customButtonData[i] != null)            {
                customButtonData[i].active = bakButtonEnabled[i];
            }
        }
    }
    
    /// <summary>
    /// Always returns 0 here.
    /// </summary>
    public virtual int GetNextLevelPoints()
    {
        return 0;
    }
    
    /// <summary>
    /// Builds one CheatData per Cheat value, all disabled and with match position 0, then gives
    /// fifteen entries a four-input code. When cheats are disabled nothing is built, and every
    /// other cheat method returns early on the same flag.
    /// </summary>
    public virtual void InitCheats()
    {
        if (!cheatsEnabled)        {
            return;
        }
        cheatData = new CheatData[(int)Cheat.CHEAT_COUNT];
        for (var i = 0; i<cheatData.Length; i++)
        {
            cheatData[i] = new CheatData();
            cheatData[i].enabled = false;
            cheatData[i].index = 0;
        }
        // Each code is matched element by element against the values passed to UpdateCheatInput.
        cheatData[0].code = new int[] {3, 3, 1, 2}
        ;
        cheatData[1].code = new int[] {3, 2, 2, 0}
        ;
        cheatData[2].code = new int[] {0, 3, 0, 2}
        ;
        cheatData[3].code = new int[] {2, 0, 1, 2}
        ;
        cheatData[4].code = new int[] {0, 2, 1, 3}
        ;
        cheatData[5].code = new int[] {3, 2, 1, 0}
        ;
        cheatData[6].code = new int[] {0, 1, 2, 3}
        ;
        cheatData[7].code = new int[] {1, 2, 2, 1}
        ;
        cheatData[8].code = new int[] {3, 2, 3, 2}
        ;
        cheatData[9].code = new int[] {0, 1, 0, 1}
        ;
        cheatData[10].code = new int[] {0, 2, 0, 2}
        ;
        cheatData[11].code = new int[] {1, 2, 3, 1}
        ;
        cheatData[12].code = new int[] {2, 0, 0, 2}
        ;
        cheatData[13].code = new int[] {2, 0, 0, 0}
        ;
        cheatData[14].code = new int[] {1, 0, 0, 1}
        ;
    }
    
    /// <summary>
    /// Changing a cheat's state also restarts its sequence match. The flag cheats flip their flag on
    /// each toggle, so the flag follows the cheat; any other cheat turned on runs its handler and
    /// saves the profile. CHEAT_INVENCIBLE has no handler: Fortress.DamageDoor reads it.
    /// </summary>
    public virtual void EnableCheat(Cheat cheat, bool b)
    {
        if (!cheatsEnabled)        {
            return;
        }
        // This is computed before the store, so setting a cheat to the state it already has gives
        // toggled false, and its flag handler is not called a second time.
        bool toggled = cheatData[(int) cheat].enabled != b;
        cheatData[(int) cheat].enabled = b;
        // Resetting the position means the next input starts a fresh match for this cheat.
        cheatData[(int) cheat].index = 0;
        switch (cheat)
        {
            case Cheat.CHEAT_AUTO_LEVEL: if (toggled) OnAutoLevelCheat(); return;
            case Cheat.CHEAT_GAMEPLAY: if (toggled) OnGameplayCheat(); return;
            case Cheat.CHEAT_TROPHY_CHANCE: if (toggled) OnTrophyChanceCheat(); return;
            case Cheat.CHEAT_INVENCIBLE: return;
        }
        // Turning off a non-flag cheat only clears its state: no handler runs and nothing is
        // saved.
        if (!b)        {
            return;
        }
        switch (cheat)
        {
            case Cheat.CHEAT_UNLOCK_ALL: OnUnlockAllStagesCheat(); OnUnlockAllTrophiesCheat(); break;
            case Cheat.CHEAT_UNLOCK_ALL_STAGES: OnUnlockAllStagesCheat(); break;
            case Cheat.CHEAT_MAX_LEVEL: OnMaxLevelCheat(); break;
            case Cheat.CHEAT_WIN_ASSAULT: OnWinAssaultCheat(); break;
            case Cheat.CHEAT_TEST_ACHIEVEMENTS: OnTestAchievements_01(); break;
            case Cheat.CHEAT_COMPLETE_CHALLENGE: OnNextChallenge(); break;
            case Cheat.CHEAT_RESET_ACHIEVEMENTS: OnResetAchievements(); break;
            case Cheat.CHEAT_GOLD: OnAddCoinsCheat(); break;
            case Cheat.CHEAT_TEST_REWARD: OnTestReward(false); break;
            case Cheat.CHEAT_TEST_REWARD_REPEATED: OnTestReward(true); break;
            case Cheat.CHEAT_TEST_VGP: OnTestVGP(); break;
        }
        // The save runs for every enabled cheat that reaches this point, including values with no
        // case in the switch above.
        OnSave();
    }
    
    /// <summary>
    /// Adds a flat 30000 coins to the current profile.
    /// </summary>
    public virtual void OnAddCoinsCheat()
    {
        Profile profile = SaveData.instance.CurrentProfile();
        profile.AddCoins(30000);
    }
    
    /// <summary>
    /// Calls AddTrohphy once for each index of the profile's trophy array.
    /// </summary>
    public virtual void OnUnlockAllTrophiesCheat()
    {
        Profile profile = SaveData.instance.CurrentProfile();
        for (var i = 0; i<profile.trophy.Length; i++)
        {
            profile.AddTrohphy((Profile.Trophy) i);
        }
    }
    
    /// <summary>
    /// Every stage not marked LOCK in ConstData gets its missing profile records created. Its
    /// currentLevel is set to the level count, one past the last index, its state to INIT, and
    /// every level is marked COMPLETE with all three stars. Locked stages are left untouched.
    /// profile.stageData is allocated at ConstData's stage count only when it is null.
    /// </summary>
    public virtual void OnUnlockAllStagesCheat()
    {
        Profile profile = SaveData.instance.CurrentProfile();
        if (RuntimeServices.op_Equality(profile.stageData, null))        {
            profile.stageData = new Profile.StageData[ConstData.instance.stageData.Length];
        }
        for (var i = 0; i<ConstData.instance.stageData.Length; i++)
        {
            ConstData.StageStaticData stage = ConstData.instance.stageData[i];
            if (stage.lockState != ConstData.LockState.LOCK)
            {
                if (RuntimeServices.EqualityOperator(profile.stageData[i], null))                {
                    profile.stageData[i] = new Profile.StageData();
                }
                profile.stageData[i].currentLevel = stage.levelData.Length;
                profile.stageData[i].state = Profile.PlayState.INIT;
                if (RuntimeServices.op_Equality(profile.stageData[i].levelData, null))                {
                    profile.stageData[i].levelData = new Profile.LevelData[stage.levelData.Length];
                }
                for (var j = 0; j<stage.levelData.Length; j++)
                {
                    profile.stageData[i].levelData[j].state = Profile.PlayState.COMPLETE;
                    for (var k = 0; k<3; k++)
                    {
                        profile.stageData[i].levelData[j].stars[k] = true;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Uses the second entry of IAP.purchaseSku and starts IAP.OnVGP as a coroutine on this object
    /// with 1 and a null result callback, only when an IAP instance exists.
    /// </summary>
    public virtual void OnTestVGP()
    {
        string sku = IAP.purchaseSku[1];
        if ((UnityEngine.Object)IAP.instance != (UnityEngine.Object)null)
        {
            StartCoroutine(IAP.instance.OnVGP(sku, 1, (IAP.VGPResult)null));
        }
    }
    
    /// <summary>
    /// Has an empty body, so the two reward cheats do nothing beyond the save in EnableCheat.
    /// </summary>
    public virtual void OnTestReward(bool repeated)
    {
    }
    
    /// <summary>
    /// Points are raised to at least maxLevelPoints and never lowered, because Mathf.Max keeps the
    /// larger value. Each improvement is set to the last index of its data table, so a 5-entry
    /// table gives 4. Each projectile slot is set to 2.
    /// </summary>
    public virtual void OnMaxLevelCheat()
    {
        SaveData.instance.CurrentProfile().SetPoints(Mathf.Max(ConstData.instance.maxLevelPoints, SaveData.instance.CurrentProfile().GetPoints()));
        for (var i = 0; i<ConstData.instance.improvement.Length; i++)
        {
            SaveData.instance.CurrentProfile().improvement[i] = ConstData.instance.improvement[i].data.Length - 1;
        }
        for (var j = 0; j<ConstData.instance.projectile.Length; j++)
        {
            SaveData.instance.CurrentProfile().projectile[j] = 2;
        }
    }
    
    /// <summary>
    /// Feeds one input to every cheat's matcher at once. A match advances that cheat's position; a
    /// mismatch resets it to 0 without retrying the input as a first element. Example with code
    /// {0,1,2,3}: inputs 0,1,0 leave the position at 0, not 1. Returns true if any cheat completed
    /// on this input, and several can.
    /// </summary>
    public virtual bool UpdateCheatInput(int input)
    {
        bool result;
        if (!cheatsEnabled)        {
            result = false;
        }
        else
        {
            bool cheatDetected = false;
            for (var i = 0; i<cheatData.Length; i++)
            {
                if (cheatData[i].code[cheatData[i].index] == input)
                {
                    cheatData[i].index++;
                    if (cheatData[i].index >= cheatData[i].code.Length)
                    {
                        cheatDetected = true;
                        // Completion toggles the cheat. EnableCheat also resets the position to 0,
                        // so the same code can be entered again.
                        EnableCheat((Cheat) i, !cheatData[i].enabled);
                    }
                }
                else
                {
                    cheatData[i].index = 0;
                }
            }
            result = cheatDetected;
        }
        return result;
    }
    
    /// <summary>
    /// Prepares a test profile. It resets achievements and the profile, maxes levels and adds
    /// coins. Each SP achievement with a non-negative delta and a valid stat gets its stat set to
    /// one less than its count, so 100 becomes 99. All stages get every level except the last
    /// completed, with that last level set to INIT. Every trophy except index 0 is granted, with
    /// trophyData[0].chance set to 1. Challenge 0 is INIT and all other challenges are COMPLETE.
    /// The profile is then saved.
    /// </summary>
    public virtual void OnTestAchievements_01()
    {
        OnResetAchievements();
        Profile profile = SaveData.instance.CurrentProfile();
        profile.ResetProfile();
        OnMaxLevelCheat();
        OnAddCoinsCheat();
        for (var i = SaveData.achievementData.Length - 1; i >= 0; i--)
        {
            if (SaveData.achievementData[i].achievementType == SaveData.AchievementType.SP && SaveData.achievementData[i].delta >= 0 && SaveData.achievementData[i].statType < (int)Profile.Stat.STAT_COUNT)
            {
                profile.SetStat(SaveData.achievementData[i].statType, SaveData.achievementData[i].count - 1);
            }
        }
        if (RuntimeServices.op_Equality(profile.stageData, null))        {
            profile.stageData = new Profile.StageData[ConstData.instance.stageData.Length];
        }
        for (var j = 0; j<ConstData.instance.stageData.Length; j++)
        {
            ConstData.StageStaticData stage = ConstData.instance.stageData[j];
            if (stage.lockState != ConstData.LockState.LOCK)
            {
                if (RuntimeServices.EqualityOperator(profile.stageData[j], null))                {
                    profile.stageData[j] = new Profile.StageData();
                }
                profile.stageData[j].currentLevel = stage.levelData.Length;
                profile.stageData[j].state = Profile.PlayState.INIT;
                if (RuntimeServices.op_Equality(profile.stageData[j].levelData, null))                {
                    profile.stageData[j].levelData = new Profile.LevelData[stage.levelData.Length];
                }
                for (var k = 0; k<stage.levelData.Length - 1; k++)
                {
                    profile.stageData[j].levelData[k].state = Profile.PlayState.COMPLETE;
                    for (var x = 0; x<(3); x++)
                    {
                        profile.stageData[j].levelData[k].stars[x] = true;
                    }
                }
                // The final level of each unlocked stage is left playable instead of complete.
                profile.stageData[j].levelData[stage.levelData.Length - 1].state = Profile.PlayState.INIT;
            }
        }
        for (var l = 1; l<profile.trophy.Length; l++)
        {
            profile.AddTrohphy((Profile.Trophy) l);
        }
        // Trophy 0 is cleared after the loop above, which started at 1 and so never added it.
        profile.trophy[0] = 0;
        trophyData[0].chance = 1;
        for (var m = 1; m<profile.challenge.Length; m++)
        {
            profile.challenge[m] = Profile.PlayState.COMPLETE;
        }
        profile.challenge[0] = Profile.PlayState.INIT;
        OnSave();
    }
    
    /// <summary>
    /// Delegates to SaveData, which resets every achievement.
    /// </summary>
    public virtual void OnResetAchievements()
    {
        SaveData.instance.ResetAllAchievements();
    }
    
    /// <summary>
    /// Finds the first challenge not yet COMPLETE. currentChallenge is set to it only while calling
    /// OnChallengeSucceeded, so SaveData records that index, and the previous value is then
    /// restored. Nothing happens when all challenges are complete.
    /// </summary>
    public virtual void OnNextChallenge()
    {
        Profile profile = SaveData.instance.CurrentProfile();
        for (var i = 0; i<profile.challenge.Length; i++)
        {
            if (profile.challenge[i] != Profile.PlayState.COMPLETE)
            {
                int previousChallenge = currentChallenge;
                currentChallenge = i;
                OnChallengeSucceeded();
                currentChallenge = previousChallenge;
                break;
            }
        }
    }
    
    /// <summary>
    /// This and the two methods below flip a flag. EnableCheat calls them only when the cheat's
    /// state actually changes, so each flag stays matched to its cheat.
    /// </summary>
    public virtual void OnGameplayCheat()
    {
        gameplayEnabled = !gameplayEnabled;
    }
    
    public virtual void OnAutoLevelCheat()
    {
        autoLevelEnabled = !autoLevelEnabled;
    }
    
    public virtual void OnTrophyChanceCheat()
    {
        trophyChanceOverride = !trophyChanceOverride;
    }
    
    /// <summary>
    /// Walks the stages in order, skipping null and completed ones. On a stage whose current level
    /// is in range, it sets all three stars. If that level was below COMPLETE, it marks it
    /// complete, advances unless it is the stage's last level, and stops. An already-complete level
    /// lets the loop move on to the next stage. The profile is saved in every case.
    /// </summary>
    public virtual void OnWinAssaultCheat()
    {
        Profile profile = SaveData.instance.CurrentProfile();
        for (var i = 0; i<profile.stageData.Length; i++)
        {
            if (profile.stageData[i] != null)            {
                if (profile.stageData[i].StageComplete())                {
                    continue;
                }
                if (((int) profile.stageData[i].currentLevel) < profile.stageData[i].levelData.Length)
                {
                    Profile.LevelData levelData = profile.stageData[i].levelData[(int) profile.stageData[i].currentLevel];
                    for (int j = 0; j<3; j++)
                    {
                        levelData.stars[j] = true;
                    }
                    if (levelData.state < Profile.PlayState.COMPLETE)
                    {
                        levelData.state = Profile.PlayState.COMPLETE;
                        if (((int) profile.stageData[i].currentLevel) < profile.stageData[i].levelData.Length - 1)                        {
                            profile.stageData[i].OnNextLevel();
                        }
                        break;
                    }
                }
            }
        }
        OnSave();
    }
    
    /// <summary>
    /// Returns false whenever cheats are disabled, so cheatData is not read when InitCheats did not
    /// build it.
    /// </summary>
    public virtual bool GetCheat(Cheat cheat)
    {
        return cheatsEnabled ? cheatData[(int) cheat].enabled : false;
    }
    
    public virtual void LoadMusic(string clipName, bool loop, float fadeTime, Action onLoaded)
    {
        LoadMusicFromResources(clipName, loop, fadeTime, onLoaded);
    }
    
    /// <summary>
    /// The request is stored in lastMusic and lastMusicLoop before the enabled check, so they hold
    /// it even when nothing plays. If the clip is not found under the Audio/Music/ resources
    /// folder, currentMusicName is already set, nothing plays, and onLoaded is not called.
    /// </summary>
    public virtual void LoadMusicFromResources(string clipName, bool loop, float fadeTime, Action onLoaded)
    {
        lastMusic = clipName;
        lastMusicLoop = loop;
        if (!GetMusicEnabled())        {
            return;
        }
        currentMusicName = clipName;
        AudioClip clip = Resources.Load(RuntimeServices.op_Addition("Audio/Music/", clipName), typeof(AudioClip)) as AudioClip;
        if (clip == null)        {
            return;
        }
        musicAudioSource.clip = clip;
        musicAudioSource.loop = loop;
        if (clip != null)
        {
            musicAudioSource.Play();
            MusicFadeIn(fadeTime);
            if (onLoaded != null)            {
                onLoaded();
            }
        }
    }
    
    /// <summary>
    /// Music plays only when the profile enables both audio and music and bgMusicPlaying is false.
    /// </summary>
    public virtual bool GetMusicEnabled()
    {
        return SaveData.instance.CurrentProfile().AudioEnabled() && SaveData.instance.CurrentProfile().MusicEnabled() && !bgMusicPlaying;
    }
    
    /// <summary>
    /// Unity's Unload(true) also releases objects loaded from the bundle. Nulling the field makes a
    /// second call do nothing.
    /// </summary>
    public virtual void UnloadBundle()
    {
        if (assetBundle != null)
        {
            assetBundle.Unload(true);
            assetBundle = null;
        }
    }
    
    /// <summary>
    /// Takes this GameObject's AudioSource and starts it at volume 0, so the first fade-in rises
    /// from silence. Every music method below uses musicAudioSource, so this must run first.
    /// </summary>
    public virtual void InitMusic()
    {
        musicAudioSource = gameObject.audio;
        if (musicAudioSource)        {
            musicAudioSource.volume = 0;
        }
        musicFading = false;
    }
    
    /// <summary>
    /// Skips the request when the name matches currentMusicName, so the playing track is not
    /// restarted. StopMusic clears that name, so after a stop the same track can be started again.
    /// </summary>
    public virtual void SetNewMusic(string clipName, bool loop)
    {
        if (clipName != currentMusicName)        {
            SetMusic(clipName, loop);
        }
    }
    
    public virtual void SetMusic(string clipName, bool loop)
    {
        SetMusic(clipName, loop, 0, (Action) null);
    }
    
    public virtual void SetMusic(string clipName, bool loop, float fadeTime)
    {
        SetMusic(clipName, loop, fadeTime, (Action) null);
    }
    
    public virtual void SetNewMusic(string clipName, bool loop, float fadeTime)
    {
        if (clipName != currentMusicName)        {
            SetMusic(clipName, loop, fadeTime, (Action) null);
        }
    }
    
    /// <summary>
    /// Does nothing unless RTT_Process is set. Otherwise StopMusic starts a one-second fade-out,
    /// and LoadMusic's fade-in then replaces that fade state. The new track therefore rises from
    /// whatever volume the source had at that moment.
    /// </summary>
    public virtual void SetMusic(string clipName, bool loop, float fadeTime, Action onLoaded)
    {
        if (RTT_Process)
        {
            StopMusic();
            LoadMusic(clipName, loop, fadeTime, onLoaded);
        }
    }
    
    public virtual void StopMusic()
    {
        StopMusic(1.0F);
    }
    
    /// <summary>
    /// lastMusic is cleared in every case. currentMusicName is cleared and a fade started only when
    /// a source exists and is playing.
    /// </summary>
    public virtual void StopMusic(float fadeTime)
    {
        lastMusic = string.Empty;
        if (musicAudioSource != null && musicAudioSource.isPlaying)
        {
            currentMusicName = string.Empty;
            MusicFadeOut(fadeTime);
        }
    }
    
    public virtual void MusicFadeOut(float fadeTime)
    {
        MusicFadeTo(0, fadeTime);
    }
    
    public virtual void MusicFadeIn(float fadeTime)
    {
        MusicFadeTo(1.0F, 1.0F);
    }
    
    /// <summary>
    /// Applies the volume at once when fadeTime is zero or less or the volume already equals the
    /// target, and a zero target also stops the source. Otherwise it only records the start volume,
    /// target, duration and a realtime timestamp, and UpdateMusic performs the fade. Because the
    /// fade uses realtimeSinceStartup, it progresses even with Time.timeScale at 0.
    /// </summary>
    public virtual void MusicFadeTo(float targetVolume, float fadeTime)
    {
        if (fadeTime <= 0 || musicAudioSource.volume == targetVolume)
        {
            musicFading = false;
            musicAudioSource.volume = targetVolume;
            if (!(targetVolume > 0))
            {
                musicAudioSource.Stop();
            }
        }
        else
        {
            musicSrcVolume = musicAudioSource.volume;
            musicTargetVolume = targetVolume;
            musicFadeTime = fadeTime;
            musicFadeCounter = fadeTime;
            lastMusicUpdateTime = Time.realtimeSinceStartup;
            musicFading = true;
        }
    }
    
    /// <summary>
    /// Must be called regularly while musicFading is set. The ratio falls from 1 to 0, and
    /// Lerp(target, source, ratio) moves the volume from the source toward the target. Example:
    /// source 1, target 0, fadeTime 2; after 0.5 s the counter is 1.5, the ratio 0.75, and the
    /// volume 0.75. When the ratio reaches 0 or below, the volume snaps to the target, a zero
    /// target stops playback, and fading ends.
    /// </summary>
    public virtual void UpdateMusic()
    {
        if (musicFading)
        {
            musicFadeCounter -= Time.realtimeSinceStartup - lastMusicUpdateTime;
            lastMusicUpdateTime = Time.realtimeSinceStartup;
            float ratio = musicFadeCounter / musicFadeTime;
            if (!(ratio > 0))
            {
                musicAudioSource.volume = musicTargetVolume;
                if (!(musicTargetVolume > 0))                {
                    musicAudioSource.Stop();
                }
                musicFading = false;
            }
            else            {
                musicAudioSource.volume = Mathf.Lerp(musicTargetVolume, musicSrcVolume, ratio);
            }
        }
    }
    
    /// <summary>
    /// Checks only the profile's audio flag, not the music flag or bgMusicPlaying that
    /// LoadMusicFromResources checks. Storing the clip name in currentMusicName makes SetNewMusic
    /// with that name a no-op.
    /// </summary>
    public virtual void PlayClip(AudioClip clip, bool loop, float fadeTime, Action onLoaded)
    {
        if (!SaveData.instance.CurrentProfile().AudioEnabled())        {
            return;
        }
        currentMusicName = clip.name;
        musicAudioSource.clip = clip;
        musicAudioSource.loop = loop;
        musicAudioSource.Play();
        MusicFadeIn(fadeTime);
        if (onLoaded != null)        {
            onLoaded();
        }
    }
    
    /// <summary>
    /// Recomputes the stage and assault, has ConstData set the profile's levels for them, and
    /// compares the fire, charge and reward item levels before and after. When changeSoldiers is
    /// set and any of the three changed, the fortress soldier count is reset. Nothing happens if
    /// any singleton is missing or either index is negative.
    /// </summary>
    public virtual void AutoLevel(bool changeSoldiers)
    {
        if (SceneDefs.instance != null && Fortress.instance != null && ConstData.instance != null)
        {
            SceneDefs.instance.ComputeStageAssault();
            if (SceneDefs.instance.stageIndex >= 0 && SceneDefs.instance.assaultIndex >= 0)
            {
                int prevFireItemLevel;
                int prevChargeItemLevel;
                int prevRewardItemLevel;
                prevFireItemLevel = UnityBuiltins.parseInt(Profile.GetData(Profile.Improvement.FIRE_ITEM));
                prevChargeItemLevel = UnityBuiltins.parseInt(Profile.GetData(Profile.Improvement.CHARGE_ITEM));
                prevRewardItemLevel = UnityBuiltins.parseInt(Profile.GetData(Profile.Improvement.REWARD_ITEM));
                ConstData.instance.Stage2ProfileLevel(SceneDefs.instance.stageIndex, SceneDefs.instance.assaultIndex);
                if (changeSoldiers && (prevFireItemLevel != UnityBuiltins.parseInt(Profile.GetData(Profile.Improvement.FIRE_ITEM)) || prevChargeItemLevel != UnityBuiltins.parseInt(Profile.GetData(Profile.Improvement.CHARGE_ITEM)) || prevRewardItemLevel != UnityBuiltins.parseInt(Profile.GetData(Profile.Improvement.REWARD_ITEM))))
                {
                    Fortress.instance.ResetSoldierCount();
                }
            }
        }
    }
    
    /// <summary>
    /// Day 0 makes IsEndlessAssault true. The door HP starts from the profile's fortress HP and is
    /// carried between days in endlessAssaultDoorHP.
    /// </summary>
    public virtual void InitializeEndlessAssaultMode()
    {
        ResetPoints();
        endlessAssaultDoorHP = Profile.GetFortressHP();
        endlessAssaultDay = 0;
    }
    
    /// <summary>
    /// A day of -1, set by EndEndlessAssault, marks normal play.
    /// </summary>
    public virtual bool IsEndlessAssault()
    {
        return endlessAssaultDay >= 0;
    }
    
    /// <summary>
    /// The end notification goes to the static instance, then the in-game mode is switched off,
    /// which hides the coin counter.
    /// </summary>
    public virtual void EndEndlessAssault()
    {
        endlessAssaultDay = -1;
        instance.OnEndlessAssaultEnd();
        InGameEndlessAssaultMode(false);
    }
    
    /// <summary>
    /// Switching the mode on resets the coin count before showing the counter; switching it off
    /// only hides the counter.
    /// </summary>
    public virtual void InGameEndlessAssaultMode(bool b)
    {
        inGameEndlessAssaultMode = b;
        if (inGameEndlessAssaultMode)
        {
            ResetCoins();
            EnableCoinCounter();
        }
        else
        {
            DisableCoinCounter();
        }
    }
    
    /// <summary>
    /// Saves the door's current HP for the next day, advances the day and reports it to SaveData.
    /// The next scene cycles through endlessAssaultData by day modulo its length, so with 3
    /// entries, day 4 loads entry 1. A fixed scene name is used when the list is empty.
    /// </summary>
    public virtual void OnEndlessAssaultDayEnd()
    {
        if (Fortress.instance != null)        {
            endlessAssaultDoorHP = Fortress.instance.GetDoorHP();
        }
        endlessAssaultDay++;
        SaveData.instance.OnEndlessAssaultSurvive(endlessAssaultDay);
        string sceneName = null;
        if (ConstData.instance.endlessAssaultData.Length > 0)
        {
            sceneName = ConstData.instance.endlessAssaultData[endlessAssaultDay % ConstData.instance.endlessAssaultData.Length].sceneName;
        }
        else
        {
            sceneName = "Baked_EndlessAssault_01";
        }
        LoadLevel(sceneName, true);
    }
    
    /// <summary>
    /// In endless mode the HP carried between days is returned instead of the profile's full
    /// fortress HP.
    /// </summary>
    public virtual float GetDoorHP()
    {
        return !IsEndlessAssault() ? Profile.GetFortressHP() : endlessAssaultDoorHP;
    }
    
    // Challenges
    public virtual void OnChallengeSelect(int challenge)
    {
        // Sends the select request through UpsightMgr, stops the music, records the challenge
        // index, then loads that challenge's scene.
        UpsightMgr.SendContentRequest("challenge_select", false);
        StopMusic();
        SetChallenge(challenge);
        LoadLevel(ConstData.instance.challengeData[challenge].sceneName, true);
    }
    
    public virtual void SetChallenge(int index)
    {
        currentChallenge = index;
    }
    
    public virtual void EndChallenge()
    {
        currentChallenge = -1;
    }
    
    /// <summary>
    /// A value of -1, set by EndChallenge, means no challenge is running.
    /// </summary>
    public virtual bool IsChallenge()
    {
        return currentChallenge >= 0;
    }
    
    /// <summary>
    /// Returns SaveData's result for whatever index currentChallenge holds at call time.
    /// OnNextChallenge relies on this by swapping the index temporarily.
    /// </summary>
    public virtual bool OnChallengeSucceeded()
    {
        return SaveData.instance.OnChallengeSucceeded(currentChallenge);
    }
    
    // Special Events
    public virtual void OnDanger(Vector3 pos)
    {
    }
    
    /// <summary>
    /// The trophy's TrophyType offsets TROPHY_EVENT, so type value 2 selects TROPHY_EVENT + 2. The
    /// special event shows when specialEventEnabled is null, which enables them all, or when that
    /// entry is true. The delayed reward text is scheduled either way, as "+" followed by the
    /// type's points times the gold multiplier, so 50 × 2 gives "+100".
    /// </summary>
    public virtual void OnTrophy(Vector3 pos, TrophyItem trophy)
    {
        OnSoldiersHappy();
        TrophyType t = trophyData[(int) trophy.trophyType].type;
        SpecialEventType eventType = (SpecialEventType) ((int) SpecialEventType.TROPHY_EVENT + (int) t);
        if (RuntimeServices.op_Equality(specialEventEnabled, null) || specialEventEnabled[(int) eventType])
        {
            string text = LocMgr.GetText(specialEventText[(int) eventType]);
            SpecialEvent(eventType, pos, trophyType2Points[(int) t], text, (SwarmItem) trophy);
        }
        StartCoroutine(DelayedTrophyRewardEvent(pos, RuntimeServices.op_Addition("+", (object) (trophyType2Points[(int) t] * SaveData.instance.GetGoldMultiplier()))));
    }
    
    /// <summary>
    /// Waits 1.5 seconds, then asks the points event manager for item 0, and shows the text only if
    /// an item was returned.
    /// </summary>
    public virtual IEnumerator DelayedTrophyRewardEvent(Vector3 pos, string text)
    {
        yield return new WaitForSeconds(1.5F);
        PointsEvent pointsEvent = null;
        pointsEvent = SceneDefs.instance.GetMgr((int)MgrType.POINTS_EVENT_MGR).ActivateItem(0) as PointsEvent;
        if (pointsEvent)        {
            pointsEvent.ReInit(pos, text, PointsEvent.AnimType.SUM, true);
        }
    }
}

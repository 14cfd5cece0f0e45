using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's tuning constants and tables. It sits on the constDataPrefab object that
/// GlobalObj.InitOnce instantiates (beside SaveData); Awake publishes it as instance. The values
/// below are the defaults the object starts with, the way the other scripts keep their inspector
/// defaults in their constructors.
/// </summary>
[Serializable]
public class ConstData : MonoBehaviour
{
    [NonSerialized]
    public static ConstData instance;

    public enum StarType { STAT, TS, PRESTIGE, DIRECT, AREA_ACCESS, SPECIAL, TRANSIENT_STAT, ACCURACY }
    public enum CompareEquation { LT, LET, EQ, GET, GT, NEQ }
    public enum LockState { LOCK, FREE_STAGE, ENDLESS_STAGE }
    // count doubles as "no theme set": GlobalObj then picks one from the level's index.
    public enum InGameTheme { JUNGLE, FOREST, MOUNTAIN, count }

    /// <summary>A value that may differ between game versions; this build has one value.</summary>
    [Serializable]
    public class GameVersionBool
    {
        public bool value;
        public GameVersionBool(bool v) { value = v; }
        public virtual bool GetValue() { return value; }
    }

    [Serializable]
    public class GameVersionInt
    {
        public int value;
        public GameVersionInt(int v) { value = v; }
        public virtual int GetValue() { return value; }
    }

    /// <summary>One star goal of a level, judged by GlobalObj.CheckStarGoal.</summary>
    [Serializable]
    public class StarData
    {
        public StarType type;
        public Profile.Stat stat;
        public Profile.TransientStat transientStat;
        public CompareEquation equation;
        public int count;
        public string locID = "";

        public StarData() { }

        public StarData(StarType t, Profile.Stat s, CompareEquation e, int c)
        {
            type = t;
            stat = s;
            equation = e;
            count = c;
        }
    }

    /// <summary>A timed goal of the endless assault (EndlessAssault.SetupNextGoal).</summary>
    [Serializable]
    public class FeatData : StarData
    {
        public Color color = Color.white;
        public bool initialGoalState;
        public float minTime;
        public float maxTime;

        public FeatData() { }

        public FeatData(StarType t, Profile.Stat s, CompareEquation e, int c, float min, float max) : base(t, s, e, c)
        {
            minTime = min;
            maxTime = max;
        }
    }

    [Serializable]
    public class LevelUpBooster
    {
        public Profile.Booster booster;
        public int gold;

        public LevelUpBooster(Profile.Booster b, int g)
        {
            booster = b;
            gold = g;
        }
    }

    /// <summary>One assault (level) of a stage.</summary>
    [Serializable]
    public class AssaultStaticData
    {
        public StarData[] starData;
        public InGameTheme theme = InGameTheme.count;
        public Profile.Booster[] disabledBoosters = new Profile.Booster[0];
        // Index of the AssaultData child the scene keeps (SceneDefs.SetupSceneParam); -1 keeps all.
        public int sceneParam = -1;
        public float rangeAttackDelay = 5.0f;
    }

    [Serializable]
    public class StageStaticData
    {
        public string stageName;
        // A negative count locks the stage entirely (GlobalObj.OnStageSelect).
        public int minStars;
        public LockState lockState = LockState.FREE_STAGE;
        public AssaultStaticData[] levelData;
    }

    [Serializable]
    public class ChallengeStaticData
    {
        public string sceneName;
        public int minStars;
        public int reward;
        public InGameTheme theme = InGameTheme.count;
        public string defeatTextOverride = "";
    }

    [Serializable]
    public class EndlessAssaultStaticData
    {
        public string sceneName;
        public InGameTheme theme = InGameTheme.count;
    }

    /// <summary>Ranges the endless assault blends between by the player's skill and the day's time.</summary>
    [Serializable]
    public class EndlessData
    {
        public bool goalEnabled = true;
        public Vector2 skillGoalTime = new Vector2(30.0f, 15.0f);
        public Vector2 skillTime = new Vector2(0.0f, 600.0f);
        public Vector2 levelSkillMult = new Vector2(0.5f, 1.0f);
        public Vector2 boxSpawnTime = new Vector2(10.0f, 20.0f);
        public Vector2 rewardValue = new Vector2(10.0f, 50.0f);
        public Vector2 badRewardChance = new Vector2(0.1f, 0.3f);
        public Vector2 rangeAttackMinDelay = new Vector2(6.0f, 3.0f);
        public Vector2 rangeAttackMaxDelay = new Vector2(10.0f, 5.0f);
    }

    /// <summary>
    /// One item of the upgrade shop: a row of purchases bought in order, each raising one
    /// improvement to a level.
    /// </summary>
    [Serializable]
    public class ImprovementPurchaseData
    {
        [Serializable]
        public class ImprovementPurchaseID
        {
            public Profile.Improvement improvement;
            public int level;

            public ImprovementPurchaseID(Profile.Improvement i, int l)
            {
                improvement = i;
                level = l;
            }
        }

        public string name;
        public GameVersionBool enabled = new GameVersionBool(true);
        public ImprovementPurchaseID[] purchase = new ImprovementPurchaseID[0];

        public virtual int GetPurchaseCount()
        {
            return purchase.Length;
        }

        /// <summary>The purchase at index, clamped so a sold-out row still shows its last one.</summary>
        public virtual ImprovementPurchaseID GetPurchase(int index)
        {
            if (purchase.Length == 0) return null;
            return purchase[Mathf.Clamp(index, 0, purchase.Length - 1)];
        }

        /// <summary>Index of the first purchase the profile has not made; the count once all are made.</summary>
        public virtual int FindNextPurchase()
        {
            Profile profile = SaveData.instance.CurrentProfile();
            for (int i = 0; i < purchase.Length; i++)
            {
                if (profile.improvement[(int)purchase[i].improvement].Get() < purchase[i].level)
                    return i;
            }
            return purchase.Length;
        }

        /// <summary>Index of the last purchase made; -1 before the first.</summary>
        public virtual int CurrentPurchase()
        {
            return FindNextPurchase() - 1;
        }

        /// <summary>As FindNextPurchase, but -1 once every purchase is made.</summary>
        public virtual int FindNextPurchaseEx()
        {
            int next = FindNextPurchase();
            return next < purchase.Length ? next : -1;
        }
    }

    /// <summary>Collects the values the menu hands over when the shop closes (GlobalObj.SyncOnShopClose).</summary>
    [Serializable]
    public class GameData
    {
        public Dictionary<SaveDataType, int> values = new Dictionary<SaveDataType, int>();
        public bool itemShopHighlight;

        public virtual void AcquireValues(SaveDataType type, int value)
        {
            values[type] = value;
        }

        public virtual void CheckForItemShopHighlight()
        {
            itemShopHighlight = Shop.CheckBuyableItems() > 0;
        }

        /// <summary>Reports the progress of every stat achievement to the platform.</summary>
        public virtual void AchievementSync()
        {
            if (!SaveData.IsUserAuthenticated())
                return;
            Profile profile = SaveData.instance.CurrentProfile();
            for (int i = 0; i < SaveData.achievementData.Length; i++)
            {
                SaveData.AchievementData a = SaveData.achievementData[i];
                if (a.achievementType == SaveData.AchievementType.SP && a.count > 0)
                    Social.ReportProgress(a.id, Math.Min(100.0, 100.0 * profile.GetStat(a.statType) / a.count), null);
            }
        }
    }

    // Debug and platform switches.
    public bool forceTutorial;
    public bool forceCJKFont;
    public LanguageFontOverrideData fontOverride;
    public bool levelAutoUpdate;
    public bool saveBoosterUsageImmediatelly = true;
    public bool smallScreenMode;

    // Tutorial pop-up colours.
    public Color princessColor = new Color(1.0f, 0.6f, 0.8f);
    public Color gunnerColor = new Color(0.6f, 0.8f, 1.0f);
    public Color warriorColor = new Color(1.0f, 0.8f, 0.4f);
    public Color warrior2Color = new Color(1.0f, 0.6f, 0.3f);
    public Color archerColor = new Color(0.6f, 1.0f, 0.6f);
    public Color runnerColor = new Color(1.0f, 1.0f, 0.6f);

    // Airborne vikings.
    public float airborneGravityRate = 1.0f;
    public float airborneMinSpeed = 2.0f;
    public float airborneMaxSpeed = 8.0f;
    public float airborneDepthScaleMult = 1.0f;
    public float flySateChangeBlendTime = 0.2f;
    public float airborneAttackTime = 1.5f;
    public float airborneAttackDistance = 10.0f;
    public float comboFormationAirborneAttackDistance = 14.0f;
    public float airborneAttackDamage = 5.0f;
    public float airborneBombAttackDamage = 10.0f;

    // Vikings and war machines.
    public float vikingMaxSlope = 0.5f;
    public float minHeightHeight2FlyOnDeath = 2.0f;
    public float squashImpactCos = 0.7f;
    public float obliqueImpactCos = 0.3f;
    public float horizontalImpactCos = -0.3f;
    public float squashMagnitude = 10.0f;
    public float startFlyMagnitude = 5.0f;
    public float catapultVikingSpeed = 10.0f;
    public float vikingGlideSphereRadius = 0.5f;
    public float vikingGlideTime = 1.0f;
    public float vikingCatapultBindDistance = 2.0f;
    public float vikingCatapultFetchOffset = 1.0f;
    public float vikingCatapultFetchTime = 2.0f;
    public int vikingCatapultCheckSectorCount = 3;
    public int vikingCatapultRamDamage = 10;
    public float ramDamage = 10.0f;
    public float ramArmorFactor = 1.0f;
    public float warMachineRockBaseDamage = 10.0f;
    public float warMachineArrowBaseDamage = 1.0f;
    public float vehicleExplosionDamage = 20.0f;
    public float berserkerMaxAttackRange = 30.0f;

    // Kill points.
    public int weakVikingKillPoints = 5;
    public int fastVikingKillPoints = 10;
    public int strongVikingKillPoints = 15;
    public int regularVikingKillPoints = 10;
    public int largeVikingKillPoints = 20;
    public int regularAirborneKillPoints = 10;
    public int strongAirborneKillPoints = 20;

    // Rocks, arrows, boxes and the fortress.
    public float slowRockSpeed = 2.0f;
    public float bombAttackDamage = 10.0f;
    public float rangeAttackDamage = 5.0f;
    public float link2RockDistance = 1.0f;
    public float catapultRockMinSpeed = 10.0f;
    public float catapultRockMaxSpeed = 15.0f;
    public float arrowBaseDamage = 1.0f;
    public float arrowVel2Force = 10.0f;
    public float arrowVsRockImpactForce = 5.0f;
    public float boxTTL = 10.0f;
    public float minBoxThreatOffset = 0.5f;
    public float minGunnerReloadDelay = 1.0f;
    public float maxGunnerReloadDelay = 3.0f;
    public float fortressHitCameraShake = 0.5f;
    public float fortressTime2CalmDown = 2.0f;

    // Ray radii of the touch picks (InputMgr).
    public float handleRaycastRadius = 1.0f;
    public float charAttackRaycastRadius = 0.5f;
    public float pickObjRaycastRadius = 1.0f;
    public float arrowProjectileRaycastRadius = 0.2f;

    // Combos, rewards and the menus.
    public int largeComboCount = 10;
    public int softComboCount = 5;
    public int maxConsecutiveDefeatsBeforeReminder = 3;
    public float inGameThemeFadeInTime = 1.0f;
    public int[] coinValue = new int[] { 1, 5, 10 };
    public int sheepPoints = 50;
    public GameData gameData = new GameData();

    // Rock chances (SceneDefs.DefRockSetup).
    public float stdRockDefChance = 0.5f;
    public Vector2 projectileChanceCorrector = new Vector2(0.5f, 1.0f);

    // Endless assault.
    public int endlessAssaultModeMinStars = 30;
    public float endlessAssaultMaxDayTime = 120.0f;
    // A stage that must be complete before the endless assault opens; -1 means none.
    public int eaDependencyStage = -1;
    public EndlessData endlessData = new EndlessData();
    public EndlessAssaultStaticData[] endlessAssaultData;
    public FeatData[] featData;

    // Stages, assaults and challenges.
    public StageStaticData[] stageData;
    public ChallengeStaticData[] challengeData;

    // Player levels: the points needed for each level (index = level) and the improvement each
    // level gives when levelAutoUpdate is on.
    public int[] levelPoints = new int[] {
        0, 100, 300, 600, 1000, 1500, 2100, 2800, 3600, 4500, 5500,
        6600, 7800, 9100, 10500, 12000, 13600, 15300, 17100, 19000, 21000 };
    public int maxLevelPoints = 21000;
    public Profile.Improvement[] levelReward;
    public LevelUpBooster[] levelUpBooster;

    // Shop tables.
    public Profile.ImprovementData[] improvement;
    public ImprovementPurchaseData[] improvementShop;
    public Profile.ImprovementData[] projectile;
    public Profile.BoosterData[] booster;
    public Profile.GoldData[] gold;

    // Checksum of the shop and level tables, taken when the tables were set (CheckCRC).
    public int tableCRC;

    public ConstData()
    {
        stageData = new StageStaticData[] { NewStage("Spring", 0), NewStage("Autumn", 20) };
        challengeData = new ChallengeStaticData[9];
        for (int i = 0; i < challengeData.Length; i++)
        {
            challengeData[i] = new ChallengeStaticData();
            challengeData[i].sceneName = "Baked_Challenge_" + (i + 1).ToString("00");
            challengeData[i].minStars = 10 + 5 * i;
            challengeData[i].reward = 100;
        }
        endlessAssaultData = new EndlessAssaultStaticData[3];
        for (int i = 0; i < endlessAssaultData.Length; i++)
        {
            endlessAssaultData[i] = new EndlessAssaultStaticData();
            endlessAssaultData[i].sceneName = "Baked_EndlessAssault_" + (i + 1).ToString("00");
        }
        featData = new FeatData[] {
            new FeatData(StarType.STAT, Profile.Stat.ROCKS_HIT, CompareEquation.GET, 10, 0.0f, 60.0f),
            new FeatData(StarType.ACCURACY, Profile.Stat.ROCKS_HIT, CompareEquation.GET, 50, 0.0f, 120.0f) };

        levelReward = new Profile.Improvement[levelPoints.Length];
        Profile.Improvement[] rewardCycle = {
            Profile.Improvement.WALL_HP, Profile.Improvement.DAMAGE, Profile.Improvement.ARCHER,
            Profile.Improvement.RUNNER, Profile.Improvement.GUNNER, Profile.Improvement.SLINGSHOT_RELOAD_TIME };
        for (int i = 0; i < levelReward.Length; i++)
            levelReward[i] = rewardCycle[i % rewardCycle.Length];
        levelUpBooster = new LevelUpBooster[] {
            new LevelUpBooster(Profile.Booster.RESTART, 0),
            new LevelUpBooster(Profile.Booster.GOLD, 100),
            new LevelUpBooster(Profile.Booster.SHIELD, 0),
            new LevelUpBooster(Profile.Booster.FAST, 0),
            new LevelUpBooster(Profile.Booster.GOLD, 250) };

        improvement = new Profile.ImprovementData[(int)Profile.Improvement.COUNT];
        improvementShop = new ImprovementPurchaseData[improvement.Length];
        for (int i = 0; i < improvement.Length; i++)
        {
            Profile.Improvement imp = (Profile.Improvement)i;
            improvement[i] = new Profile.ImprovementData(imp.ToString(), ImprovementLevels(imp));
            improvementShop[i] = new ImprovementPurchaseData();
            improvementShop[i].name = imp.ToString();
            improvementShop[i].enabled = new GameVersionBool(ImprovementInShop(imp));
            improvementShop[i].purchase = new ImprovementPurchaseData.ImprovementPurchaseID[improvement[i].data.Length - 1];
            for (int l = 1; l < improvement[i].data.Length; l++)
                improvementShop[i].purchase[l - 1] = new ImprovementPurchaseData.ImprovementPurchaseID(imp, l);
        }

        // One entry per Profile.Projectile; level 0 is not owned, the rest are bought.
        projectile = new Profile.ImprovementData[(int)Profile.Projectile.COUNT];
        for (int i = 0; i < projectile.Length; i++)
            projectile[i] = new Profile.ImprovementData(((Profile.Projectile)i).ToString(), new Profile.ImprovementData.Level[] {
                new Profile.ImprovementData.Level(0, 0.0f),
                new Profile.ImprovementData.Level(100, 1.0f),
                new Profile.ImprovementData.Level(250, 1.5f),
                new Profile.ImprovementData.Level(500, 2.0f) });

        booster = new Profile.BoosterData[(int)Profile.Booster.COUNT];
        for (int i = 0; i < booster.Length; i++)
            booster[i] = new Profile.BoosterData(Enum.IsDefined(typeof(Profile.Booster), i) ? ((Profile.Booster)i).ToString() : "BOOSTER_" + i.ToString("00"), 50, 10.0f);

        // One gold pack per IAP.PurchaseID; the amounts follow IAP.purchasePrice. GOLD_2X doubles
        // the coins won from then on; GOLD_2X_CONSUMABLE doubles the coins owned (Shop).
        gold = new Profile.GoldData[(int)IAP.PurchaseID.COUNT];
        int[] goldAmount = { 0, 100, 550, 1200, 2600, 4000, 0 };
        for (int i = 0; i < gold.Length; i++)
            gold[i] = new Profile.GoldData(((IAP.PurchaseID)i).ToString(), goldAmount[i], i == (int)IAP.PurchaseID.GOLD_2X ? 2 : 0);

        tableCRC = ComputeCRC();
    }

    // A stage of 40 assaults (the scene classes run Assault01-40), each with three stars for the
    // vikings killed in the level, each a few more than the one before. (The fortress-HP goal,
    // StarType.PRESTIGE, reads stats 27 and 56, which nothing in the game feeds.)
    private static StageStaticData NewStage(string name, int minStars)
    {
        StageStaticData stage = new StageStaticData();
        stage.stageName = name;
        stage.minStars = minStars;
        stage.levelData = new AssaultStaticData[40];
        for (int i = 0; i < stage.levelData.Length; i++)
        {
            AssaultStaticData level = new AssaultStaticData();
            level.starData = new StarData[] {
                new StarData(StarType.STAT, Profile.Stat.KILLS, CompareEquation.GET, 10 + i),
                new StarData(StarType.STAT, Profile.Stat.KILLS, CompareEquation.GET, 15 + i),
                new StarData(StarType.STAT, Profile.Stat.KILLS, CompareEquation.GET, 20 + i) };
            stage.levelData[i] = level;
        }
        // The lesson levels' variants: CactusTutorialScene plays Assault22-25 for 0-3 (its lesson at
        // 1); ChasmTutorialScene (27), GarryTutorialScene (33) and DoorTutorialScene (Autumn 20)
        // teach at 0.
        if (name == "Spring")
        {
            for (int i = 0; i < 4; i++)
                stage.levelData[21 + i].sceneParam = i;
            stage.levelData[26].sceneParam = 0;
            stage.levelData[32].sceneParam = 0;
        }
        else
            stage.levelData[19].sceneParam = 0;
        return stage;
    }

    private static bool ImprovementInShop(Profile.Improvement imp)
    {
        switch (imp)
        {
            case Profile.Improvement.WALL_HP:
            case Profile.Improvement.ARCHERS:
            case Profile.Improvement.RUNNERS:
            case Profile.Improvement.GUNNERS:
            case Profile.Improvement.ROCK_SIZE:
            case Profile.Improvement.ARROW_DELAY:
            case Profile.Improvement.DAMAGE:
                return true;
        }
        return false;
    }

    // Four levels per improvement: level 0 is free, levels 1-3 are bought. The value is what
    // Profile.GetData returns for the level: hit points, a count, a delay, a repair rate (0 = no
    // repair), an arrow speed cap, a speed factor on a hit viking, or a plain factor.
    private static Profile.ImprovementData.Level[] ImprovementLevels(Profile.Improvement imp)
    {
        float[] values;
        switch (imp)
        {
            case Profile.Improvement.WALL_HP: values = new float[] { 100, 150, 200, 300 }; break;
            case Profile.Improvement.ARCHERS:
            case Profile.Improvement.RUNNERS:
            case Profile.Improvement.GUNNERS: values = new float[] { 1, 2, 3, 4 }; break;
            case Profile.Improvement.ARROW_DELAY: values = new float[] { 1.0f, 0.8f, 0.6f, 0.5f }; break;
            case Profile.Improvement.DATA_ROCK_DAMAGE: values = new float[] { 1, 2, 4, 6 }; break;
            case Profile.Improvement.DOOR_ENERGY: values = new float[] { 0, 0.5f, 1, 2 }; break;
            case Profile.Improvement.ARROW_RANGE: values = new float[] { 120, 130, 140, 150 }; break;
            case Profile.Improvement.ARROW_SLOWDOWN: values = new float[] { 1.0f, 0.9f, 0.8f, 0.7f }; break;
            case Profile.Improvement.FIRE_ITEM:
            case Profile.Improvement.CHARGE_ITEM:
            case Profile.Improvement.REWARD_ITEM: values = new float[] { 0, 1, 2, 3 }; break;
            default: values = new float[] { 1.0f, 1.1f, 1.2f, 1.3f }; break;
        }
        int[] price = { 0, 100, 250, 500 };
        Profile.ImprovementData.Level[] levels = new Profile.ImprovementData.Level[values.Length];
        for (int i = 0; i < levels.Length; i++)
            levels[i] = new Profile.ImprovementData.Level(price[i], values[i]);
        return levels;
    }

    public virtual void Awake()
    {
        instance = this;
    }

    public virtual void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public virtual void SetSmallScreenMode(bool b)
    {
        smallScreenMode = b;
    }

    public virtual TextMesh OverrideFont(TextMesh text)
    {
        return fontOverride != null ? fontOverride.OverrideFont(text) : text;
    }

    // Checksum

    /// <summary>True while the tables still match the checksum taken when they were set.</summary>
    public virtual bool CheckCRC()
    {
        return ComputeCRC() == tableCRC;
    }

    /// <summary>CRC-32 over the prices, values and amounts of the shop and level tables.</summary>
    public virtual int ComputeCRC()
    {
        uint crc = 0xFFFFFFFF;
        int i;
        for (i = 0; i < levelPoints.Length; i++) crc = Crc(crc, levelPoints[i]);
        crc = Crc(crc, maxLevelPoints);
        for (i = 0; i < levelReward.Length; i++) crc = Crc(crc, (int)levelReward[i]);
        for (i = 0; i < levelUpBooster.Length; i++) crc = Crc(Crc(crc, (int)levelUpBooster[i].booster), levelUpBooster[i].gold);
        for (i = 0; i < coinValue.Length; i++) crc = Crc(crc, coinValue[i]);
        crc = CrcImprovements(crc, improvement);
        crc = CrcImprovements(crc, projectile);
        for (i = 0; i < improvementShop.Length; i++)
        {
            crc = Crc(crc, improvementShop[i].enabled.GetValue() ? 1 : 0);
            for (int j = 0; j < improvementShop[i].purchase.Length; j++)
                crc = Crc(Crc(crc, (int)improvementShop[i].purchase[j].improvement), improvementShop[i].purchase[j].level);
        }
        for (i = 0; i < booster.Length; i++)
            crc = Crc(Crc(Crc(crc, booster[i].price.GetValue()), booster[i].enabled.GetValue() ? 1 : 0), BitConverter.SingleToInt32Bits(booster[i].duration));
        for (i = 0; i < gold.Length; i++)
            crc = Crc(Crc(crc, gold[i].goldAmount), gold[i].multiplier);
        for (i = 0; i < challengeData.Length; i++)
            crc = Crc(Crc(crc, challengeData[i].reward), challengeData[i].minStars);
        for (i = 0; i < stageData.Length; i++)
            crc = Crc(Crc(crc, stageData[i].minStars), stageData[i].levelData.Length);
        return (int)~crc;
    }

    private static uint CrcImprovements(uint crc, Profile.ImprovementData[] table)
    {
        for (int i = 0; i < table.Length; i++)
        {
            crc = Crc(crc, table[i].enabled.GetValue() ? 1 : 0);
            for (int j = 0; j < table[i].data.Length; j++)
                crc = Crc(Crc(crc, table[i].data[j].GetPrice()), BitConverter.SingleToInt32Bits(table[i].data[j].value));
        }
        return crc;
    }

    private static uint Crc(uint crc, int value)
    {
        for (int b = 0; b < 4; b++)
        {
            crc ^= (uint)(value >> (8 * b)) & 0xFF;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
        }
        return crc;
    }

    // Player levels

    public virtual int GetMaxPlayerLevel()
    {
        return levelPoints.Length - 1;
    }

    /// <summary>Points needed to reach a level; levels past the table cost what the last one does.</summary>
    public virtual int Level2Points(int level)
    {
        return levelPoints[Mathf.Clamp(level, 0, levelPoints.Length - 1)];
    }

    /// <summary>The highest level whose points are reached: the inverse of Level2Points.</summary>
    public virtual int Points2Level(int points)
    {
        int level = 0;
        while (level < levelPoints.Length - 1 && points >= levelPoints[level + 1])
            level++;
        return level;
    }

    public virtual Profile.Improvement Level2Reward(int level)
    {
        return levelReward[Mathf.Clamp(level, 0, levelReward.Length - 1)];
    }

    /// <summary>A booster for a level-up: each level opens one more entry of the table to the draw.</summary>
    public virtual LevelUpBooster GetRandomBooster(int index)
    {
        return levelUpBooster[UnityEngine.Random.Range(0, Mathf.Clamp(index + 1, 1, levelUpBooster.Length))];
    }

    // Stages and assaults

    public virtual AssaultStaticData GetAssaultData(int stage, int level)
    {
        return stageData[stage].levelData[level];
    }

    /// <summary>The assault's index counted over all stages, in order: stage 1 level 0 is 40.</summary>
    public virtual int StageAssault2AbsoluteIndex(int stage, int assault)
    {
        int index = assault;
        for (int i = 0; i < stage && i < stageData.Length; i++)
            index += stageData[i].levelData.Length;
        return index;
    }

    /// <summary>
    /// Sets the current profile to the points and improvement levels a player reaching this
    /// assault has: the level is the assault's share of all assaults, and each improvement gets
    /// one level for every level-up that rewarded it.
    /// </summary>
    public virtual void Stage2ProfileLevel(int stage, int assault)
    {
        Profile profile = SaveData.instance.CurrentProfile();
        int total = StageAssault2AbsoluteIndex(stageData.Length, 0);
        int playerLevel = Mathf.Clamp(StageAssault2AbsoluteIndex(stage, assault) * GetMaxPlayerLevel() / Mathf.Max(total, 1), 0, GetMaxPlayerLevel());
        profile.SetPoints(Level2Points(playerLevel));
        for (int i = 0; i < improvement.Length; i++)
            profile.improvement[i] = (SecureInt)0;
        for (int l = 1; l <= playerLevel; l++)
        {
            int imp = (int)Level2Reward(l);
            profile.improvement[imp] = (SecureInt)Mathf.Min(profile.improvement[imp].Get() + 1, improvement[imp].data.Length - 1);
        }
    }

    public virtual string ComputeSceneName(int stage, int level, bool baked)
    {
        return (baked ? "Baked_" : "") + stageData[stage].stageName + "_Assault_" + (level + 1).ToString("00");
    }

    public virtual int SceneParam(int stage, int level)
    {
        return GetAssaultData(stage, level).sceneParam;
    }

    public virtual float GetRangeAttackDelay(int stage, int assault)
    {
        if (stage < 0 || stage >= stageData.Length || assault < 0 || assault >= stageData[stage].levelData.Length)
            return new AssaultStaticData().rangeAttackDelay;
        return GetAssaultData(stage, assault).rangeAttackDelay;
    }

    public virtual int GetTotalStageStarCount(int stage)
    {
        int count = 0;
        for (int i = 0; i < stageData[stage].levelData.Length; i++)
            count += stageData[stage].levelData[i].starData.Length;
        return count;
    }

    /// <summary>One star per challenge won.</summary>
    public virtual int GetTotalChallengeStarCount()
    {
        return challengeData.Length;
    }

    public virtual int GetTotalStarCount()
    {
        int count = GetTotalChallengeStarCount();
        for (int i = 0; i < stageData.Length; i++)
            count += GetTotalStageStarCount(i);
        return count;
    }

    public virtual bool CheckEaDependency()
    {
        if (eaDependencyStage < 0)
            return true;
        Profile profile = SaveData.instance.CurrentProfile();
        return profile.stageData != null && eaDependencyStage < profile.stageData.Length && profile.stageData[eaDependencyStage] != null && profile.stageData[eaDependencyStage].StageComplete();
    }

    // Shop

    public virtual int ProjectileTotalLevelCount()
    {
        int count = 0;
        for (int i = 0; i < projectile.Length; i++)
            count += projectile[i].data.Length - 1;
        return count;
    }

    public virtual int GetImprovementShopItemCount()
    {
        int count = 0;
        for (int i = 0; i < improvementShop.Length; i++)
            if (improvementShop[i].enabled.GetValue()) count++;
        return count;
    }

    public virtual int GetProjectileItemCount()
    {
        int count = 0;
        for (int i = 0; i < projectile.Length; i++)
            if (projectile[i].enabled.GetValue()) count++;
        return count;
    }

    public virtual int GetBoosterItemCount()
    {
        int count = 0;
        for (int i = 0; i < booster.Length; i++)
            if (booster[i].enabled.GetValue()) count++;
        return count;
    }

    public virtual int GetGoldItemCount()
    {
        return gold.Length;
    }

    /// <summary>The table index of the slot-th enabled upgrade; -1 past the last.</summary>
    public virtual int ComputeImprovementShopIndex(int slot)
    {
        for (int i = 0; i < improvementShop.Length; i++)
            if (improvementShop[i].enabled.GetValue() && slot-- == 0) return i;
        return -1;
    }

    public virtual int ComputeProjectileIndex(int slot)
    {
        for (int i = 0; i < projectile.Length; i++)
            if (projectile[i].enabled.GetValue() && slot-- == 0) return i;
        return -1;
    }

    public virtual int ComputeBoosterIndex(int slot)
    {
        for (int i = 0; i < booster.Length; i++)
            if (booster[i].enabled.GetValue() && slot-- == 0) return i;
        return -1;
    }

    public virtual int ComputeGoldIndex(int slot)
    {
        return slot < gold.Length ? slot : -1;
    }

    /// <summary>The gold pack of an IAP.PurchaseID; null for an unknown id.</summary>
    public virtual Profile.GoldData GetGoldData(int id)
    {
        return id >= 0 && id < gold.Length ? gold[id] : null;
    }

    public virtual Profile.GoldData[] GetGold()
    {
        return gold;
    }

    public virtual int GetGoldLength()
    {
        return gold.Length;
    }

    // Boosters

    /// <summary>The index of the booster with this name; -1 if none has it.</summary>
    public virtual int FindBooster(string name)
    {
        for (int i = 0; i < booster.Length; i++)
            if (booster[i].name == name) return i;
        return -1;
    }

    public virtual float GetBoosterDuration(int index)
    {
        return booster[index].duration;
    }

    public virtual GameObject InstantiateBoosterShopIcon(int index, Transform parent, BoosterIconAdjust.BoosterPlacement placement)
    {
        if (index < 0 || index >= booster.Length || booster[index].shopIconPrefab == null)
            return null;
        GameObject icon = (GameObject)UnityEngine.Object.Instantiate(booster[index].shopIconPrefab);
        InitializeBoosterIcon(icon, parent, placement);
        return icon;
    }

    /// <summary>Parents the icon under parent and applies its BoosterIconAdjust pose for the placement.</summary>
    public static void InitializeBoosterIcon(GameObject icon, Transform parent, BoosterIconAdjust.BoosterPlacement placement)
    {
        if (icon == null)
            return;
        icon.transform.parent = parent;
        icon.transform.localPosition = Vector3.zero;
        icon.transform.localRotation = Quaternion.identity;
        if (parent != null)
            icon.layer = parent.gameObject.layer;
        BoosterIconAdjust adjust = icon.GetComponent(typeof(BoosterIconAdjust)) as BoosterIconAdjust;
        if (adjust == null)
            return;
        switch (placement)
        {
            case BoosterIconAdjust.BoosterPlacement.SHOP: adjust.ApplyShop(); break;
            case BoosterIconAdjust.BoosterPlacement.LOBBY_SELECTED_BOOSTER: adjust.ApplyLobbySelectedBooster(); break;
            case BoosterIconAdjust.BoosterPlacement.LOBBY_SMALL_ICON: adjust.ApplyLobbySmall(); break;
            case BoosterIconAdjust.BoosterPlacement.IN_GAME: adjust.ApplyInGame(); break;
            case BoosterIconAdjust.BoosterPlacement.REWARD: adjust.ApplyReward(); break;
        }
    }
}

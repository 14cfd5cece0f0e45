using UnityEngine;
using System;

/// <summary>
/// One save slot: progress per stage and level, coins and points, improvement and projectile
/// levels, challenges, boosters, trophies, tutorials seen, stats and the menu settings. SaveData
/// owns the three slots and writes each public field to the slot's file. The arrays are sized from
/// the enums below and from ConstData's stage and challenge tables (see Fit).
/// </summary>
[Serializable]
public partial class Profile
{
	// The profile-select plank has three slots (GlobalObj.UpdateWaitForProfileButton).
	public static int profileCount = 3;
	// The lobby has three booster slots (Lobby.g_slot_03 uses all three).
	public static int maxSelectedBoosterCount = 3;

	/// <summary>
	/// Tutorial slots. Several scenes read the slots by number, which fixes these indices: ARROW 0
	/// (soldier scene), VIKING_CATAPULT 6, AXEINTRODUCTION 8, TUT_RUBBLE 12, HIVE 13, PIG_TUT 16,
	/// GARRY 17, TUT_CHASM 18, BOOSTER 23, Trophy 24 (trophy room). POST_TUTORIAL and the values
	/// after it are scene states, not stored slots.
	/// </summary>
	[Serializable]
	public enum Tutorial
	{
		ARROW = 0,
		SLINGSHOT = 1,
		RUNNER = 2,
		SOLDIER_ARCHERS = 3,
		MAIN_SHOOT_GUIDE = 4,
		FIRST_BATTLE = 5,
		VIKING_CATAPULT = 6,
		TAP_STRUCTURES = 7,
		AXEINTRODUCTION = 8,
		DOOR_FIRST_COLLAPSE = 9,
		KILL_BEHIND_STATUE = 10,
		DEFEND_FORTRESS = 11,
		TUT_RUBBLE = 12,
		HIVE = 13,
		AIR = 14,
		TUT_GAME = 15,
		PIG_TUT = 16,
		GARRY = 17,
		TUT_CHASM = 18,
		TUT_CACTUS = 19,
		TUT_FRAGMENTATION = 20,
		TUT_SQUASH = 21,
		TUT_EXPLO = 22,
		BOOSTER = 23,
		Trophy = 24,
		BOOSTER_STAGE_1_COMPLETED = 25,
		LEVEL_UP_BOOSTERS = 26,
		NEW_PROJECTILE = 27,
		SHOP_TUT = 28,
		SHOP4 = 29,
		POST_TUTORIAL = 30,
		NONE = 31,
		NOT_STARTED = 32,
		TUT_NONE = 33,
	}

	/// <summary>
	/// The stat table: 73 entries, STAT_COUNT = 73 (GlobalObj.BackupStats). Scenes use some slots by
	/// number: 0-3 and 61 hold combo counts (Rock.AddKill and the other SetCombo calls), 7 counts the
	/// vikings killed (Viking death), 16 towers emptied, 27 and 56 the goal and current fortress HP of
	/// the prestige star, 57 door damage, 58 axes, 59 airborne rocks and 62 enemy projectiles
	/// intercepted, 60 rocks split, 65-67 coins by kind. Names that the files use for the same count
	/// share its value.
	/// </summary>
	[Serializable]
	public enum Stat
	{
		COMBO_KILLS = 0,
		COMBO_VIKING_KILLS = 1,
		COMBO_LARGE_VIKING_KILLS = 2,
		COMBO_AIRBORNE_KILLS = 3,
		ARROW_SHOT = 4,
		GIANT_VIKINGS = 5,
		ARROW_KILL_NORMAL = 6,
		ARROWHIT = ARROW_KILL_NORMAL,
		KILLS = 7,
		STAT_KILLS = KILLS,
		CHAR_KILLED = KILLS,
		NUM_KILLED = KILLS,
		CS_VIKINGS_KILLED = KILLS,
		ARROW_KILL_BOMB = 8,
		NORMAL_ARROWS = 9,
		POWER_ARROWS = 10,
		FLAK_ARROWS = 11,
		FIRECRACKER_ARROWS = 12,
		MAX_ARROW_RANGE = 13,
		BLOCKED_HITS = 14,
		CS_AIRBORNE_KILLED = 15,
		TOWERS_CLEARED = 16,
		JUMP_KILLS = 17,
		JUMPADOOS_KILLED_JUST = JUMP_KILLS,
		BILLIARD_SHOTS = 18,
		CAROM_SHOTS = BILLIARD_SHOTS,
		SQUASH_KILLS = 19,
		VIKINGS_SQUASHED = SQUASH_KILLS,
		LAST_SECOND_KILLS = 20,
		VIKINGS_CATAPULTED_IN_AIR = LAST_SECOND_KILLS,
		VIKING_PROJECTILES = 21,
		GOALS = 22,
		VEHICLES_KNOCKED_DOWN = 23,
		VEHICLE_KNOCKED_DOWN = VEHICLES_KNOCKED_DOWN,
		SHEEP_RESCUED = 24,
		ANGRY_VIKING_KILLS = 25,
		FURIOUS_VIKINGS = ANGRY_VIKING_KILLS,
		ROCK_DISARMED_BY_METEORITE = VIKING_PROJECTILES,
		ITEMS_PICKED = 26,
		FORTRESS_GOAL_HP = 27,
		NUM_HIT_BY_ROCK = 28,
		CS_VIKINGS_FLAGGED = 29,
		COIN_COLLECTED = 30,
		ASSAULT_TOWERS_DESTROYED = 31,
		BALISTAS_DESTROYED = 32,
		TORTOISES_DESTROYED = 33,
		BATTERING_RAMS_DESTROYED = 34,
		CATAPULTS_DESTROYED = 35,
		BARRICADES_DESTROYED = 36,
		VEHICLES_DESTROYED = 37,
		standardRockKills = 38,
		housePartKills = 39,
		crusherRockKills = 40,
		hiveRockKills = 41,
		rollingRockKills = 42,
		explosiveRockKills = 43,
		pigRockKills = 44,
		rubbleRockKills = 45,
		burningRockKills = 46,
		anvilRockKills = 47,
		ballRockKills = 48,
		bellRockKills = 49,
		cactusRockKills = 50,
		cakeRockKills = 51,
		eggRockKills = 52,
		statueRockKills = 53,
		tomatoeRockKills = 54,
		ROCKS_SHOT = 55,
		FORTRESS_HP = 56,
		DOOR_DAMAGE = 57,
		AXES_INTERCEPTED = 58,
		AIRBORNE_ROCKS_INTERCEPTED = 59,
		ROCKS_SPLIT = 60,
		COMBO_JUMPS = 61,
		ENEMY_PROJECTILES_INTERCEPTED = 62,
		ROCKS_HIT = 63,
		INVASION_COUNT = 64,
		SILVER_COINS = 65,
		GOLD_COINS = 66,
		RUBIES = 67,
		LEVELS_PLAYED = 68,
		LEVEL_WON = 69,
		EXPLOSION_KILLS = 70,
		BOLT_KILLS = 71,
		ROCK_KILLS = 72,
		STAT_COUNT = 73,
		COUNT = STAT_COUNT,
	}

	/// <summary>
	/// The stat that each kind of kill adds to (AddKillCount). With no arrow, an arrow kill counts
	/// as a normal arrow kill, as Arrow.OnKill would have.
	/// </summary>
	[Serializable]
	public enum WeaponKillIndex
	{
		KILLER_EXPLOSION = Stat.EXPLOSION_KILLS,
		KILLER_BOLT = Stat.BOLT_KILLS,
		KILLER_ARROW = Stat.ARROW_KILL_NORMAL,
		KILLER_ROCK = Stat.ROCK_KILLS,
	}

	/// <summary>
	/// A scene stores 11 of them (SceneDefs.transientStat = new int[11]).
	/// </summary>
	[Serializable]
	public enum TransientStat
	{
		AIRBORNE_ESCAPE,
		AIRBORNE_ENRAGED,
		VIKING_RAGE,
		FINISH_SCENE,
		DUEL_INITIATED,
		WASTED_BOXES,
		POWERUPS_INSIDE,
		NB_PIGS_SQUASHED,
		NUM_HOOP,
		KILL_COUNT,
		BEE_KILL,
		COUNT,
		// Other names of stored slots: a scene stores 11, and every name is added to its array.
		ITEMS_LOST = WASTED_BOXES,
		DESTROYED_BY_ARROWS_ANGRY_VIKINGS = AIRBORNE_ENRAGED,
		DESTROYED_BY_CATAPULT_ANGRY_VIKINGS = VIKING_RAGE,
	}

	/// <summary>
	/// Indices into ConstData.improvement and the profile's improvement levels. The scenes fix 7
	/// (gunner reload speed) and 10 (slingshot range, Upgrade.SLING_RANGE) by number, the challenges
	/// set 0 to 10, and Level2Reward cycles from WALL_HP up to COUNT. The reward names of
	/// MenuPlankData.SetRewardText are distinct; the other names share their value.
	/// </summary>
	[Serializable]
	public enum Improvement
	{
		WALL_HP = 0,
		DOOR_WALL = WALL_HP,
		DAMAGE = 1,
		ARCHER = 2,
		ARCHERS = ARCHER,
		GUNNER = 3,
		GUNNERS = GUNNER,
		RUNNER = 4,
		RUNNERS = RUNNER,
		ENERGY = 5,
		AUTO_FIRE_FREQ = 6,
		SLINGSHOT_RELOAD_TIME = 7,
		DOOR_ENERGY = 8,
		KNIGHT_ARMOR = 9,
		slingshotPower = 10,
		SLINGSHOT_AUTOSHOOT = 11,
		ROCK_SIZE = 12,
		ARROW_DELAY = 13,
		RUNNER_SPEED = 14,
		Restraint = 15,
		FIRE_ITEM = 16,
		CHARGE_ITEM = 17,
		REWARD_ITEM = 18,
		DATA_ATTRACTION_RATE = 19,
		DATA_ATTRACTION_DAMAGE = 20,
		DATA_ROCK_DAMAGE = 21,
		ARROW_RANGE = 22,
		ARROW_SLOWDOWN = 23,
		COUNT = 24,
	}

	/// <summary>
	/// Upgrades are improvement indices under other names: SLING_RANGE is improvement 10.
	/// </summary>
	[Serializable]
	public enum Upgrade
	{
		MULTI,
		RAGE,
		CHARM,
		SLOW,
		FRENZY,
		LIFESTEAL,
		AIRSHIP,
		BOLT,
		SKIP,
		CHAIN,
		SLING_RANGE,
	}

	/// <summary>
	/// The 11 projectiles, in the order of SceneDefs.projectile2Rock and ConstData.projectile.
	/// </summary>
	[Serializable]
	public enum Projectile
	{
		EXPLOSIVE_ROCK,
		PIG_ROCK,
		CRUSHER_ROCK,
		CACTUS,
		STATUE,
		ROLLING_ROCK,
		RUBBLE_ROCK,
		BELL,
		BURNING_ROCK,
		HIVE_ROCK,
		ANVIL,
		COUNT,
	}

	/// <summary>
	/// Booster types 0-9 index ConstData.booster (InGameBoosterButtonMgr: 8 repairs the fortress, 9
	/// is the runner booster). NONE, NO_BOOSTER and COUNT are the empty slot (Lobby: "NONE = 10").
	/// GOLD is the level-up reward paid in gold instead of a booster.
	/// </summary>
	[Serializable]
	public enum Booster
	{
		RESTART = 0,
		SHIELD = 1,
		FAST = 2,
		TARGETTER = 3,
		FRAGILE = 4,
		COUNT = 10,
		NONE = COUNT,
		NO_BOOSTER = COUNT,
		GOLD = 11,
	}

	/// <summary>
	/// 40 trophies (GlobalObj.CreateTrophyCallbacks); the named ones sit at the indices of their
	/// callbacks. TROPHY_COUNT also stands for "no trophy" (TrophyCB).
	/// </summary>
	[Serializable]
	public enum Trophy
	{
		TROPHY_FAST_HELMET = 1,
		CAMOUFLAGE_KILL = 2,
		TROPHY_AVIATOR_HELMET = 6,
		TROPHY_DRAGON = 8,
		TROPHY_BULL_HELMET = 9,
		TROPHY_GIANT_HELMET = 10,
		TROPHY_CHICKEN_HELMET = 12,
		TROPHY_THOR_HAMMER = 16,
		TROPHY_FLOAT = 17,
		TROPHY_DISCO = 19,
		TROPHY_SNAIL_HELMET = 27,
		TROPHY_COUNT = 40,
	}

	/// <summary>
	/// State of a level, a stage or a challenge. The menus compare with >=, so the order is
	/// NOT_AVAILABLE &lt; AVAILABLE &lt; PLAYED &lt; WON. The files use several names for the same state.
	/// </summary>
	[Serializable]
	public enum PlayState
	{
		NOT_AVAILABLE = 0,
		AVAILABLE = 1,
		INIT = AVAILABLE,
		PLAYED = 2,
		WON = 3,
		Won = WON,
		COMPLETE = WON,
		COMPLETED = WON,
	}

	/// <summary>
	/// Stored values beside the stats. PLAYER_LEVEL reads the level worked out from the points; the
	/// booster tutorial reads slot 7 by number.
	/// </summary>
	[Serializable]
	public enum Proper
	{
		PLAYER_LEVEL = 0,
		RATE_RESPONSE = 1,
		LEVEL_PASSED = 2,
		COUNT = 8,
	}

	[Serializable]
	public class LevelData
	{
		public PlayState state = PlayState.NOT_AVAILABLE;
		public bool[] stars = new bool[3];
		public int attempts;
		public int bestScore;

		public virtual int GetStarCount()
		{
			int count = 0;
			for (int i = 0; i < stars.Length; i++)
				if (stars[i]) count++;
			return count;
		}

		public virtual int TotalStars()
		{
			return stars.Length;
		}
	}

	[Serializable]
	public class StageData
	{
		public LevelData[] levelData;
		public PlayState state = PlayState.AVAILABLE;
		// The level the player has reached; every level up to it is open (LevelSelect). It reaches
		// levelData.Length once the last level is won.
		public SecureInt currentLevel;

		/// <summary>
		/// True once every level of the stage is won.
		/// </summary>
		public virtual bool StageComplete()
		{
			if (levelData == null || levelData.Length == 0) return false;
			for (int i = 0; i < levelData.Length; i++)
				if (levelData[i] == null || levelData[i].state < PlayState.WON) return false;
			return true;
		}

		/// <summary>
		/// Moves the reached level one on and opens it. Returns true when there is a next level.
		/// </summary>
		public virtual bool OnNextLevel()
		{
			int level = currentLevel.Get();
			if (levelData == null || level >= levelData.Length) return false;
			level++;
			currentLevel.Set(level);
			if (level >= levelData.Length) return false;
			if (levelData[level].state < PlayState.AVAILABLE)
				levelData[level].state = PlayState.AVAILABLE;
			return true;
		}

		public virtual int ComputeScore()
		{
			int score = 0;
			if (levelData != null)
				for (int i = 0; i < levelData.Length; i++)
					score += levelData[i].bestScore;
			return score;
		}
	}

	// 0 marks an empty slot, 1 one in use.
	public int valid;
	public StageData[] stageData = new StageData[0];
	public PlayState[] challenge = new PlayState[0];
	public int[] challengeAttempts = new int[0];
	// 0 not seen, 1 done, 2 skipped.
	public int[] tutorial = new int[(int)Tutorial.POST_TUTORIAL];
	public SecureInt[] improvement = new SecureInt[(int)Improvement.COUNT];
	public int[] projectile = new int[(int)Projectile.COUNT];
	// Count owned of each booster type.
	public int[] booster = new int[(int)Booster.COUNT];
	public Booster[] selectedBooster = NewBoosterSelection();
	public int[] trophy = new int[(int)Trophy.TROPHY_COUNT];
	public int[] stat = new int[(int)Stat.STAT_COUNT];
	public int[] property = new int[(int)Proper.COUNT];
	public SecureInt coins;
	public SecureInt points;
	public int goldMultiplier = 1;
	public Improvement lastReward = Improvement.WALL_HP;
	public int bestEndlessAssaultScore;
	public bool audioEnabled = true;
	public bool musicEnabled = true;
	public bool rightHanded = true;

	public Profile()
	{
		Fit();
	}

	static Booster[] NewBoosterSelection()
	{
		Booster[] selection = new Booster[maxSelectedBoosterCount];
		for (int i = 0; i < selection.Length; i++)
			selection[i] = Booster.NONE;
		return selection;
	}

	static T[] Grow<T>(T[] array, int length)
	{
		if (array == null) array = new T[0];
		if (array.Length < length) Array.Resize(ref array, length);
		return array;
	}

	/// <summary>
	/// Brings every array up to the sizes the enums and ConstData's tables ask for, keeping what is
	/// already there: new stages and levels start with their first level open, new challenges
	/// available. Run on a new profile and on one read from a file.
	/// </summary>
	internal void Fit()
	{
		tutorial = Grow(tutorial, (int)Tutorial.POST_TUTORIAL);
		improvement = Grow(improvement, (int)Improvement.COUNT);
		projectile = Grow(projectile, (int)Projectile.COUNT);
		booster = Grow(booster, (int)Booster.COUNT);
		trophy = Grow(trophy, (int)Trophy.TROPHY_COUNT);
		stat = Grow(stat, (int)Stat.STAT_COUNT);
		property = Grow(property, (int)Proper.COUNT);
		if (selectedBooster == null || selectedBooster.Length != maxSelectedBoosterCount)
			selectedBooster = NewBoosterSelection();

		ConstData constData = ConstData.instance;
		int stageCount = constData != null && constData.stageData != null ? constData.stageData.Length : 0;
		stageData = Grow(stageData, stageCount);
		for (int i = 0; i < stageData.Length; i++)
		{
			if (stageData[i] == null) stageData[i] = new StageData();
			StageData stage = stageData[i];
			int levelCount = i < stageCount && constData.stageData[i].levelData != null ? constData.stageData[i].levelData.Length : 0;
			int oldCount = stage.levelData == null ? 0 : stage.levelData.Length;
			stage.levelData = Grow(stage.levelData, levelCount);
			for (int j = 0; j < stage.levelData.Length; j++)
			{
				if (stage.levelData[j] == null) stage.levelData[j] = new LevelData();
				if (stage.levelData[j].stars == null || stage.levelData[j].stars.Length < 3)
					stage.levelData[j].stars = Grow(stage.levelData[j].stars, 3);
			}
			if (oldCount == 0 && stage.levelData.Length > 0 && stage.levelData[0].state < PlayState.AVAILABLE)
				stage.levelData[0].state = PlayState.AVAILABLE;
		}

		int challengeCount = constData != null && constData.challengeData != null ? constData.challengeData.Length : 0;
		int oldChallenges = challenge == null ? 0 : challenge.Length;
		challenge = Grow(challenge, challengeCount);
		for (int i = oldChallenges; i < challenge.Length; i++)
			challenge[i] = PlayState.AVAILABLE;
		challengeAttempts = Grow(challengeAttempts, challenge.Length);
	}

	/// <summary>
	/// Empties the slot: no progress, coins, points, items, trophies, tutorials or stats, and the
	/// default settings. Whether the slot counts as used (valid) is kept.
	/// </summary>
	public virtual void ResetProfile()
	{
		stageData = new StageData[0];
		challenge = new PlayState[0];
		challengeAttempts = new int[0];
		tutorial = new int[0];
		improvement = new SecureInt[0];
		projectile = new int[0];
		booster = new int[0];
		selectedBooster = null;
		trophy = new int[0];
		stat = new int[0];
		property = new int[0];
		coins = new SecureInt(0);
		points = new SecureInt(0);
		goldMultiplier = 1;
		lastReward = Improvement.WALL_HP;
		bestEndlessAssaultScore = 0;
		audioEnabled = true;
		musicEnabled = true;
		rightHanded = true;
		Fit();
	}

	static bool InRange(Array array, int index)
	{
		return array != null && index >= 0 && index < array.Length;
	}

	// Stats

	public virtual int GetStatCount()
	{
		return stat.Length;
	}

	public virtual int GetStat(int index)
	{
		return InRange(stat, index) ? stat[index] : 0;
	}

	public virtual void SetStat(int index, int value)
	{
		if (InRange(stat, index)) stat[index] = value;
	}

	public virtual void AddStat(int index, int count)
	{
		if (InRange(stat, index)) stat[index] += count;
	}

	public virtual void AddStat(Stat index, int count)
	{
		AddStat((int)index, count);
	}

	/// <summary>
	/// Adds kills to the kill stat given (a Stat or a WeaponKillIndex value).
	/// </summary>
	public virtual void AddKillCount(int killStat)
	{
		AddKillCount(killStat, 1);
	}

	public virtual void AddKillCount(int killStat, int count)
	{
		if (count > 0) AddStat(killStat, count);
	}

	public static string GetStatName(Stat stat)
	{
		return stat.ToString();
	}

	/// <summary>
	/// The stats that hold the best combo of a scene (GlobalObj.SetCombo) rather than a running total.
	/// </summary>
	public static bool IsComboStat(Stat stat)
	{
		switch (stat)
		{
			case Stat.COMBO_KILLS:
			case Stat.COMBO_VIKING_KILLS:
			case Stat.COMBO_LARGE_VIKING_KILLS:
			case Stat.COMBO_AIRBORNE_KILLS:
			case Stat.COMBO_JUMPS:
				return true;
		}
		return false;
	}

	public virtual int GetProperty(int index)
	{
		if (index == (int)Proper.PLAYER_LEVEL) return GetPlayerLevel();
		return InRange(property, index) ? property[index] : 0;
	}

	public virtual void SetProperty(Proper index, int value)
	{
		if (InRange(property, (int)index)) property[(int)index] = value;
	}

	// Points and player level

	public virtual int GetPoints()
	{
		return points.Get();
	}

	public virtual void SetPoints(int value)
	{
		points.Set(value);
	}

	public virtual void AddPoints(int count)
	{
		points.Set(points.Get() + count);
	}

	public virtual int GetPlayerLevel()
	{
		return ConstData.instance != null ? ConstData.instance.Points2Level(GetPoints()) : 0;
	}

	// Coins

	public virtual int GetCoins()
	{
		return coins.Get();
	}

	public virtual void SetCoins(int value)
	{
		coins.Set(value);
	}

	public virtual void AddCoins(int count)
	{
		coins.Set(coins.Get() + count);
	}

	/// <summary>
	/// Takes the price from the coins. When the coins are short it takes nothing and returns false.
	/// </summary>
	public virtual bool Pay(int price)
	{
		int current = coins.Get();
		if (price < 0 || current < price) return false;
		coins.Set(current - price);
		return true;
	}

	// Improvements

	public virtual int GetImprovement(int index)
	{
		return InRange(improvement, index) ? improvement[index].Get() : 0;
	}

	public virtual int GetLevel(int index)
	{
		return GetImprovement(index);
	}

	public virtual void SetLevel(int index, int level)
	{
		if (InRange(improvement, index)) improvement[index].Set(level);
	}

	/// <summary>
	/// Sets the improvement to the last level of its ConstData table.
	/// </summary>
	public virtual void SetMaxLevel(int index)
	{
		ImprovementData data = ImprovementTable(index);
		if (data != null && data.data != null)
			SetLevel(index, data.data.Length - 1);
	}

	/// <summary>
	/// Records a bought improvement level (the shop passes the level just paid for).
	/// </summary>
	public virtual void UpgradeLevel(int index, int level)
	{
		SetLevel(index, level);
	}

	public virtual Improvement GetLastReward()
	{
		return lastReward;
	}

	public virtual void SetLastReward(Improvement reward)
	{
		lastReward = reward;
	}

	static ImprovementData ImprovementTable(int index)
	{
		ConstData constData = ConstData.instance;
		if (constData == null || !InRange(constData.improvement, index)) return null;
		return constData.improvement[index];
	}

	/// <summary>
	/// The value of the current profile's level of this improvement, from ConstData's table. A
	/// level past the table reads its last entry; no table reads 0.
	/// </summary>
	public static float GetData(Improvement index)
	{
		ImprovementData data = ImprovementTable((int)index);
		if (data == null || data.data == null || data.data.Length == 0) return 0f;
		int level = SaveData.instance.CurrentProfile().GetImprovement((int)index);
		level = Mathf.Clamp(level, 0, data.data.Length - 1);
		return data.data[level].value;
	}

	public static float GetFortressHP()
	{
		return GetData(Improvement.WALL_HP);
	}

	public static float RepairRate()
	{
		return GetData(Improvement.DOOR_ENERGY);
	}

	public static bool AutorepairEnabled()
	{
		return RepairRate() > 0f;
	}

	public static float ArrowRange()
	{
		return GetData(Improvement.ARROW_RANGE);
	}

	public static float GetArrowSlowdown()
	{
		return GetData(Improvement.ARROW_SLOWDOWN);
	}

	/// <summary>
	/// The reload improvement's level as a fraction of its top level: 0 at the first level, 1 at
	/// the last (Gunner lerps its reload delay with it).
	/// </summary>
	public static float GetGunnerReloadSpeedFactor()
	{
		ImprovementData data = ImprovementTable((int)Improvement.SLINGSHOT_RELOAD_TIME);
		if (data == null || data.data == null || data.data.Length <= 1) return 0f;
		int level = SaveData.instance.CurrentProfile().GetImprovement((int)Improvement.SLINGSHOT_RELOAD_TIME);
		return Mathf.Clamp01((float)level / (data.data.Length - 1));
	}

	// Projectiles: level 0 means not owned.

	public virtual int GetProjectileLevel(int index)
	{
		return InRange(projectile, index) ? projectile[index] : 0;
	}

	public virtual int GetProjectile(int index)
	{
		return GetProjectileLevel(index);
	}

	public virtual bool HasProjectile(int index)
	{
		return GetProjectileLevel(index) > 0;
	}

	public virtual int GetProjectileCount()
	{
		int count = 0;
		for (int i = 0; i < projectile.Length; i++)
			if (projectile[i] > 0) count++;
		return count;
	}

	public virtual float ProjectileTotalLevelCount()
	{
		int total = 0;
		for (int i = 0; i < projectile.Length; i++)
			total += projectile[i];
		return total;
	}

	public virtual void UpgradeProjectileLevel(int index)
	{
		if (InRange(projectile, index)) projectile[index]++;
	}

	// Boosters

	/// <summary>
	/// With no argument, the number of booster types; with one, how many of that booster are owned.
	/// </summary>
	public virtual int GetBoosterCount()
	{
		return booster.Length;
	}

	public virtual int GetBoosterCount(int index)
	{
		return InRange(booster, index) ? booster[index] : 0;
	}

	public virtual void AddBooster(int index)
	{
		if (InRange(booster, index)) booster[index]++;
	}

	/// <summary>
	/// Spends one of the booster; false when none is owned.
	/// </summary>
	public virtual bool UseBooster(int index)
	{
		if (GetBoosterCount(index) <= 0) return false;
		booster[index]--;
		return true;
	}

	/// <summary>
	/// Empties the slots holding a booster that is disabled for this level or no longer owned.
	/// </summary>
	public virtual void SelectBoosters(Booster[] disabledBoosters)
	{
		for (int i = 0; i < selectedBooster.Length; i++)
		{
			Booster b = selectedBooster[i];
			if (b == Booster.NONE) continue;
			if (GetBoosterCount((int)b) <= 0 || !CheckDisabledBoosters((int)b, disabledBoosters))
				selectedBooster[i] = Booster.NONE;
		}
	}

	/// <summary>
	/// A booster fits a slot when no other slot holds it already.
	/// </summary>
	public virtual bool CheckValidBoosterSlot(int slot, Booster b)
	{
		if (!InRange(selectedBooster, slot)) return false;
		for (int i = 0; i < selectedBooster.Length; i++)
			if (i != slot && selectedBooster[i] == b) return false;
		return true;
	}

	/// <summary>
	/// True when the booster is not in the disabled list.
	/// </summary>
	public static bool CheckDisabledBoosters(int index, Booster[] disabledBoosters)
	{
		if (disabledBoosters == null) return true;
		for (int i = 0; i < disabledBoosters.Length; i++)
			if ((int)disabledBoosters[i] == index) return false;
		return true;
	}

	// Trophies

	public virtual bool HasTrophy(Trophy t)
	{
		return InRange(trophy, (int)t) && trophy[(int)t] > 0;
	}

	public virtual bool HasAnyTrophy()
	{
		return OwnedTrophyCount() > 0;
	}

	/// <summary>
	/// Records the trophy; one already owned stays as it is.
	/// </summary>
	public virtual void AddTrohphy(Trophy t)
	{
		if (InRange(trophy, (int)t) && trophy[(int)t] == 0)
			trophy[(int)t] = 1;
	}

	public virtual int TotalTrophyCount()
	{
		return trophy.Length;
	}

	public virtual int OwnedTrophyCount()
	{
		int count = 0;
		for (int i = 0; i < trophy.Length; i++)
			if (trophy[i] > 0) count++;
		return count;
	}

	// Tutorials

	public virtual bool GetTutorial(Tutorial t)
	{
		return InRange(tutorial, (int)t) && tutorial[(int)t] > 0;
	}

	/// <summary>
	/// Records the tutorial as seen: done, or skipped when skipped is true.
	/// </summary>
	public virtual void OnTutorial(Tutorial t, bool skipped)
	{
		if (InRange(tutorial, (int)t))
			tutorial[(int)t] = skipped ? 2 : 1;
	}

	// Levels, stages and challenges

	LevelData GetLevelData(int stage, int level)
	{
		if (!InRange(stageData, stage) || stageData[stage] == null || !InRange(stageData[stage].levelData, level)) return null;
		return stageData[stage].levelData[level];
	}

	/// <summary>
	/// Records the level as won and opens the next level of the stage; the stage's reached level
	/// moves on through StageData.OnNextLevel. Returns true on the first win of the level.
	/// </summary>
	public virtual bool OnLevelWon(int stage, int level, int usedBoosterCount)
	{
		LevelData data = GetLevelData(stage, level);
		if (data == null) return false;
		bool firstWin = data.state < PlayState.WON;
		data.state = PlayState.WON;
		LevelData next = GetLevelData(stage, level + 1);
		if (next != null && next.state < PlayState.AVAILABLE)
			next.state = PlayState.AVAILABLE;
		return firstWin;
	}

	public virtual bool GetStarAchieved(int stage, int level, int star)
	{
		LevelData data = GetLevelData(stage, level);
		return data != null && InRange(data.stars, star) && data.stars[star];
	}

	public virtual int ComputeStageStarCount(int stage)
	{
		int count = 0;
		if (InRange(stageData, stage) && stageData[stage] != null && stageData[stage].levelData != null)
			for (int j = 0; j < stageData[stage].levelData.Length; j++)
				count += stageData[stage].levelData[j].GetStarCount();
		return count;
	}

	/// <summary>
	/// One star per challenge won.
	/// </summary>
	public virtual int ComputeChallengeStarCount()
	{
		int count = 0;
		for (int i = 0; i < challenge.Length; i++)
			if (challenge[i] >= PlayState.WON) count++;
		return count;
	}

	public virtual int ComputeStarCount()
	{
		int count = 0;
		for (int i = 0; i < stageData.Length; i++)
			count += ComputeStageStarCount(i);
		return count + ComputeChallengeStarCount();
	}

	/// <summary>
	/// The number of levels won over all stages.
	/// </summary>
	public virtual int ComputeLevelCount()
	{
		int count = 0;
		for (int i = 0; i < stageData.Length; i++)
			if (stageData[i] != null && stageData[i].levelData != null)
				for (int j = 0; j < stageData[i].levelData.Length; j++)
					if (stageData[i].levelData[j].state >= PlayState.WON) count++;
		return count;
	}

	int LastAssaultIndex(bool wonOnly)
	{
		int last = -1;
		if (ConstData.instance == null) return last;
		for (int i = 0; i < stageData.Length; i++)
		{
			if (stageData[i] == null || stageData[i].levelData == null) continue;
			for (int j = 0; j < stageData[i].levelData.Length; j++)
			{
				LevelData data = stageData[i].levelData[j];
				bool counts = data.state >= PlayState.WON || (!wonOnly && (data.attempts > 0 || data.state >= PlayState.PLAYED));
				if (counts)
					last = Mathf.Max(last, ConstData.instance.StageAssault2AbsoluteIndex(i, j));
			}
		}
		return last;
	}

	/// <summary>
	/// The absolute index (over all stages) of the furthest level won; -1 when none is.
	/// </summary>
	public virtual int GetLastWonAssaultIndex()
	{
		return LastAssaultIndex(true);
	}

	/// <summary>
	/// The absolute index of the furthest level played or won; 0 when none is.
	/// </summary>
	public virtual int GetLastAssaultIndex()
	{
		return Mathf.Max(0, LastAssaultIndex(false));
	}

	/// <summary>
	/// Counts a try at the challenge and marks it played unless it is won already.
	/// </summary>
	public virtual void AddChallengeAttempt(int index)
	{
		if (!InRange(challenge, index)) return;
		challengeAttempts[index]++;
		if (challenge[index] < PlayState.PLAYED)
			challenge[index] = PlayState.PLAYED;
	}

	public virtual int GetBestEndlessAssaultScore()
	{
		return bestEndlessAssaultScore;
	}

	public virtual void SetBestEndlessAssaultScore(int score)
	{
		bestEndlessAssaultScore = score;
	}

	// Settings

	public virtual bool AudioEnabled()
	{
		return audioEnabled;
	}

	public virtual void SetAudioEnabled(bool b)
	{
		audioEnabled = b;
	}

	public virtual bool MusicEnabled()
	{
		return musicEnabled;
	}

	public virtual void SetMusicEnabled(bool b)
	{
		musicEnabled = b;
	}

	public virtual bool IsRightHanded()
	{
		return rightHanded;
	}

	public virtual void SetRightHanded(bool b)
	{
		rightHanded = b;
	}
}

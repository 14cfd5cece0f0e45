using UnityEngine;
using System;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Owns the three save slots (Profile) and the online services. It sits on the constDataPrefab
/// object beside ConstData, which GlobalObj.InitOnce instantiates; Awake publishes it as instance.
/// Each slot is saved as JSON to profile_N.json under Application.persistentDataPath, and the
/// slot in use to current_profile.txt there. A missing file loads as an empty slot.
/// </summary>
[Serializable]
public class SaveData : MonoBehaviour
{
	[NonSerialized]
	public static SaveData instance;

	[Serializable]
	public enum AchievementType
	{
		// Reached when a stat hits count.
		SP,
	}

	/// <summary>
	/// An achievement of the social platform: the stat it follows, the count that earns it and
	/// the step (delta) at which progress is reported; a negative delta reports only on completion.
	/// </summary>
	[Serializable]
	public class AchievementData
	{
		public string id;
		public AchievementType achievementType;
		public int statType;
		public int count;
		public int delta;
	}

	// One achievement per stat that the Add...Stat methods follow; the ids are placeholders, like
	// the leaderboards' (Leaderboard.ID), until the platform's ids are entered.
	public static AchievementData[] achievementData = new AchievementData[] {
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_COMBO_KILLS", achievementType = AchievementType.SP, statType = (int)Profile.Stat.COMBO_KILLS, count = 10, delta = 1 },
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_ARROW_SHOT", achievementType = AchievementType.SP, statType = (int)Profile.Stat.ARROW_SHOT, count = 1000, delta = 100 },
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_GIANT_VIKINGS", achievementType = AchievementType.SP, statType = (int)Profile.Stat.GIANT_VIKINGS, count = 50, delta = 10 },
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_JUMPADOOS_KILLED_JUST", achievementType = AchievementType.SP, statType = (int)Profile.Stat.JUMPADOOS_KILLED_JUST, count = 50, delta = 10 },
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_CAROM_SHOTS", achievementType = AchievementType.SP, statType = (int)Profile.Stat.CAROM_SHOTS, count = 50, delta = 10 },
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_VIKINGS_SQUASHED", achievementType = AchievementType.SP, statType = (int)Profile.Stat.VIKINGS_SQUASHED, count = 100, delta = 10 },
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_VIKINGS_CATAPULTED_IN_AIR", achievementType = AchievementType.SP, statType = (int)Profile.Stat.VIKINGS_CATAPULTED_IN_AIR, count = 50, delta = 10 },
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_FURIOUS_VIKINGS", achievementType = AchievementType.SP, statType = (int)Profile.Stat.FURIOUS_VIKINGS, count = 100, delta = 10 },
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_ITEMS_PICKED", achievementType = AchievementType.SP, statType = (int)Profile.Stat.ITEMS_PICKED, count = 50, delta = 10 },
		new AchievementData { id = "YOUR_ACHIEVEMENT_ID_COIN_COLLECTED", achievementType = AchievementType.SP, statType = (int)Profile.Stat.COIN_COLLECTED, count = 1000, delta = 100 },
	};

	// Signed in to the social platform.
	public bool socialConnect;
	// Off while a tutorial holds a stats snapshot, so its gains report no achievement.
	public bool statAchievementsEnabled = true;

	private Profile[] profiles;
	private int currentProfile;
	private bool authenticationFinished;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	// Profiles

	static string ProfilePath(int n)
	{
		return Path.Combine(Application.persistentDataPath, "profile_" + n + ".json");
	}

	static string CurrentProfilePath()
	{
		return Path.Combine(Application.persistentDataPath, "current_profile.txt");
	}

	static readonly JsonSerializerOptions jsonOptions = NewJsonOptions();

	static JsonSerializerOptions NewJsonOptions()
	{
		JsonSerializerOptions options = new JsonSerializerOptions();
		options.IncludeFields = true;
		options.WriteIndented = true;
		options.Converters.Add(new SecureIntConverter());
		return options;
	}

	// A SecureInt is written as its plain value and masked again when read.
	class SecureIntConverter : JsonConverter<SecureInt>
	{
		public override SecureInt Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
		{
			return new SecureInt(reader.GetInt32());
		}

		public override void Write(Utf8JsonWriter writer, SecureInt value, JsonSerializerOptions options)
		{
			writer.WriteNumberValue(value.Get());
		}
	}

	static Profile ReadProfile(int n)
	{
		Profile profile = null;
		string path = ProfilePath(n);
		if (File.Exists(path))
		{
			try
			{
				profile = JsonSerializer.Deserialize<Profile>(File.ReadAllText(path), jsonOptions);
			}
			catch (Exception e)
			{
				Debug.LogWarning("Profile " + n + " could not be read, the slot starts empty: " + e.Message);
				profile = null;
			}
		}
		if (profile == null)
			return new Profile();
		profile.Fit();
		return profile;
	}

	static void WriteProfile(int n, Profile profile)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(ProfilePath(n), JsonSerializer.Serialize(profile, jsonOptions));
	}

	/// <summary>
	/// Reads every slot and the slot in use.
	/// </summary>
	public virtual void Load()
	{
		profiles = new Profile[Profile.profileCount];
		for (int i = 0; i < profiles.Length; i++)
			profiles[i] = ReadProfile(i);
		currentProfile = 0;
		string path = CurrentProfilePath();
		int n;
		if (File.Exists(path) && int.TryParse(File.ReadAllText(path).Trim(), out n) && n >= 0 && n < profiles.Length)
			currentProfile = n;
	}

	/// <summary>
	/// Reads the other slots again from their files, for the profile-select plank. The slot in use
	/// stays as it is in memory, since it may hold progress not saved yet.
	/// </summary>
	public virtual void LoadAllProfiles()
	{
		if (profiles == null)
		{
			Load();
			return;
		}
		for (int i = 0; i < profiles.Length; i++)
			if (i != currentProfile)
				profiles[i] = ReadProfile(i);
	}

	/// <summary>
	/// Writes the slot in use, marking it used, every other used slot, and which slot is in use.
	/// </summary>
	public virtual void Save()
	{
		if (profiles == null) Load();
		profiles[currentProfile].valid = 1;
		for (int i = 0; i < profiles.Length; i++)
			if (profiles[i].valid > 0)
				WriteProfile(i, profiles[i]);
		File.WriteAllText(CurrentProfilePath(), currentProfile.ToString());
	}

	public virtual Profile CurrentProfile()
	{
		if (profiles == null) Load();
		return profiles[currentProfile];
	}

	public virtual Profile GetProfile(int n)
	{
		if (profiles == null) Load();
		return n >= 0 && n < profiles.Length ? profiles[n] : null;
	}

	/// <summary>
	/// Plays on slot n from now on; an empty slot becomes a new profile. Saved at once.
	/// </summary>
	public virtual void SetCurrentProfile(int n)
	{
		if (profiles == null) Load();
		if (n < 0 || n >= profiles.Length) return;
		currentProfile = n;
		Save();
	}

	/// <summary>
	/// Empties slot n and removes its file.
	/// </summary>
	public virtual void DeleteProfile(int n)
	{
		if (profiles == null) Load();
		if (n < 0 || n >= profiles.Length) return;
		profiles[n] = new Profile();
		string path = ProfilePath(n);
		if (File.Exists(path))
			File.Delete(path);
	}

	// Stats that achievements follow

	void AddAchievementStat(Profile.Stat stat, int count)
	{
		Profile profile = CurrentProfile();
		int before = profile.GetStat((int)stat);
		profile.AddStat(stat, count);
		ReportStatAchievements((int)stat, before, profile.GetStat((int)stat));
	}

	/// <summary>
	/// Reports progress on the achievements that follow this stat when it passes one of their steps.
	/// </summary>
	void ReportStatAchievements(int stat, int before, int after)
	{
		if (!statAchievementsEnabled || !IsUserAuthenticated() || after <= before)
			return;
		for (int i = 0; i < achievementData.Length; i++)
		{
			AchievementData a = achievementData[i];
			if (a.achievementType != AchievementType.SP || a.statType != stat || a.count <= 0 || before >= a.count)
				continue;
			bool reached = after >= a.count;
			bool stepped = a.delta > 0 && after / a.delta != before / a.delta;
			if (reached || stepped)
				Social.ReportProgress(a.id, Math.Min(100.0, 100.0 * after / a.count), null);
		}
	}

	public virtual void AddArrowTotalStat(int count) { AddAchievementStat(Profile.Stat.ARROW_SHOT, count); }
	public virtual void AddCaromShotStat(int count) { AddAchievementStat(Profile.Stat.CAROM_SHOTS, count); }
	public virtual void AddCatapultedVikingStat(int count) { AddAchievementStat(Profile.Stat.VIKINGS_CATAPULTED_IN_AIR, count); }
	public virtual void AddCoinStat(int count) { AddAchievementStat(Profile.Stat.COIN_COLLECTED, count); }
	public virtual void AddFuriousVikingStat(int count) { AddAchievementStat(Profile.Stat.FURIOUS_VIKINGS, count); }
	public virtual void AddGiantVikingStat(int count) { AddAchievementStat(Profile.Stat.GIANT_VIKINGS, count); }
	public virtual void AddItemsPickedStat(int count) { AddAchievementStat(Profile.Stat.ITEMS_PICKED, count); }
	public virtual void AddJumpKillStat(int count) { AddAchievementStat(Profile.Stat.JUMPADOOS_KILLED_JUST, count); }
	public virtual void AddVikingSquashedStat(int count) { AddAchievementStat(Profile.Stat.VIKINGS_SQUASHED, count); }

	/// <summary>
	/// Keeps the best rock combo reached (the combo stat holds a best, not a total).
	/// </summary>
	public virtual void AddComboStat(int comboCount)
	{
		Profile profile = CurrentProfile();
		int before = profile.GetStat((int)Profile.Stat.COMBO_KILLS);
		if (comboCount <= before) return;
		profile.SetStat((int)Profile.Stat.COMBO_KILLS, comboCount);
		ReportStatAchievements((int)Profile.Stat.COMBO_KILLS, before, comboCount);
	}

	public virtual void AddTrophy(Profile.Trophy t)
	{
		CurrentProfile().AddTrohphy(t);
	}

	// Progress

	public virtual void OnStageComplete(int stage)
	{
		Profile profile = CurrentProfile();
		if (stage >= 0 && stage < profile.stageData.Length)
			profile.stageData[stage].state = Profile.PlayState.COMPLETE;
	}

	/// <summary>
	/// Marks the challenge won; true the first time it is won.
	/// </summary>
	public virtual bool OnChallengeSucceeded(int index)
	{
		Profile profile = CurrentProfile();
		if (index < 0 || index >= profile.challenge.Length) return false;
		bool first = profile.challenge[index] < Profile.PlayState.WON;
		profile.challenge[index] = Profile.PlayState.WON;
		return first;
	}

	/// <summary>
	/// A day of the endless assault survived. The profile keeps only the best score (see
	/// SubmitEndlessAssaultScore), so nothing is stored here.
	/// </summary>
	public virtual void OnEndlessAssaultSurvive(int day)
	{
	}

	/// <summary>
	/// Keeps the best score of the level.
	/// </summary>
	public virtual void SetBestScore(int stage, int level, int points)
	{
		Profile profile = CurrentProfile();
		if (stage < 0 || stage >= profile.stageData.Length) return;
		Profile.LevelData[] levels = profile.stageData[stage].levelData;
		if (level < 0 || level >= levels.Length) return;
		if (points > levels[level].bestScore)
			levels[level].bestScore = points;
	}

	/// <summary>
	/// Keeps the best endless assault score and sends it to the leaderboard.
	/// </summary>
	public virtual void SubmitEndlessAssaultScore(int score)
	{
		Profile profile = CurrentProfile();
		if (score > profile.GetBestEndlessAssaultScore())
			profile.SetBestEndlessAssaultScore(score);
		Leaderboard.ReportScore(score, Leaderboard.ID[(int)Leaderboard.Type.ENDLESS_ASSAULT]);
	}

	// Store

	/// <summary>
	/// A coin purchase in the shop. The price is taken by the shop itself (Profile.Pay).
	/// </summary>
	public virtual void OnPurchase()
	{
	}

	/// <summary>
	/// Credits a completed IAP purchase and saves: a multiplier pack raises the coin multiplier,
	/// GOLD_2X_CONSUMABLE doubles the coins owned (as the shop shows it), any other pack adds its
	/// gold.
	/// </summary>
	public virtual void OnPurchaseComplete(int id, bool success)
	{
		if (!success) return;
		Profile.GoldData gold = ConstData.instance.GetGoldData(id);
		if (gold == null) return;
		Profile profile = CurrentProfile();
		if (gold.multiplier > 0)
			profile.goldMultiplier = Mathf.Max(profile.goldMultiplier, gold.multiplier);
		else if (id == (int)IAP.PurchaseID.GOLD_2X_CONSUMABLE)
			profile.AddCoins(profile.GetCoins());
		else
			profile.AddCoins(gold.GetGoldAmount());
		Save();
	}

	public virtual int GetGoldMultiplier()
	{
		return Mathf.Max(1, CurrentProfile().goldMultiplier);
	}

	public virtual int GetBoosterValue(Profile.Booster b)
	{
		return CurrentProfile().GetBoosterCount((int)b);
	}

	public virtual int GetUpgradeValue(Profile.Upgrade u)
	{
		return CurrentProfile().GetLevel((int)u);
	}

	/// <summary>
	/// The game has no language option; the music bundle is the English one.
	/// </summary>
	public virtual string GetLanguage()
	{
		return "English";
	}

	// Social platform

	public static bool ValidPlatform()
	{
#if UNITY_ANDROID || UNITY_IPHONE
		return true;
#else
		return false;
#endif
	}

	public static bool IsUserAuthenticated()
	{
		return ValidPlatform() && Social.localUser.authenticated;
	}

	/// <summary>
	/// The platform offers no sign-out call; the game stops using the connection.
	/// </summary>
	public static void SignOut()
	{
		if (instance != null)
			instance.socialConnect = false;
	}

	public virtual void AuthenticateUser()
	{
		if (!ValidPlatform())
		{
			authenticationFinished = true;
			return;
		}
		Social.localUser.Authenticate(delegate(bool success)
		{
			socialConnect = success;
			authenticationFinished = true;
		});
	}

	public virtual bool AuthenticationFinished()
	{
		return authenticationFinished;
	}

	public virtual void ShowAchievementUI()
	{
		if (IsUserAuthenticated())
			Social.ShowAchievementsUI();
	}

	/// <summary>
	/// Sets every achievement back to no progress on the platform.
	/// </summary>
	public virtual void ResetAllAchievements()
	{
		if (!IsUserAuthenticated()) return;
		for (int i = 0; i < achievementData.Length; i++)
			Social.ReportProgress(achievementData[i].id, 0.0, null);
	}
}

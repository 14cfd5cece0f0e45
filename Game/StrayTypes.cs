using System;
using UnityEngine;

/// <summary>
/// The values GlobalObj.SyncOnShopClose hands to ConstData.gameData.AcquireValues: the player's
/// death count, the four boosters, the ten upgrades and the daily-mission fill.
/// </summary>
[Serializable]
public enum SaveDataType
{
	PLAYER_DEATH_COUNT,
	SHIELD,
	FAST,
	TARGETTER,
	FRAGILE,
	UPGRADE_MULTI,
	UPGRADE_RAGE,
	UPGRADE_CHARM,
	UPGRADE_SLOW,
	UPGRADE_FRENZY,
	UPGRADE_LIFESTEAL,
	UPGRADE_AIRSHIP,
	UPGRADE_BOLT,
	UPGRADE_SKIP,
	UPGRADE_CHAIN,
	FILL_DAILY_MISSION
}

/// <summary>
/// The HUD power-up icon of each special arrow (Arrow.arrowHud, read back as a HUD_Message by
/// Fortress.SelectArrow), in ArrowType order: flak, firecracker, berserker, double, triple, power.
/// </summary>
[Serializable]
public enum HUD_Loc
{
	IDX_UPGRADE_H0 = HUD_Message.FLACK_PWUP,
	IDX_UPGRADE_L0 = HUD_Message.FIRECRACKER_PWUP,
	IDX_UPGRADE_M0 = HUD_Message.BERSERKER_PWUP,
	IDX_UPGRADE_F0 = HUD_Message.DOUBLEARROW_PWUP,
	IDX_UPGRADE_P0 = HUD_Message.TRIPLEARROW_PWUP,
	IDX_UPGRADE_POWER0 = HUD_Message.POWERARROW_PWUP
}

/// <summary>
/// Sends the current profile's scores to every leaderboard (Leaderboard.Type): the best endless
/// assault score, and for each stage the sum of its levels' best scores.
/// </summary>
public class SocialLeaderboardManager
{
	public static SocialLeaderboardManager instance = new SocialLeaderboardManager();

	public virtual void UploadAllLeaderboardScore()
	{
		Profile profile = SaveData.instance.CurrentProfile();
		if (profile == null)
			return;
		Leaderboard.ReportScore(profile.GetBestEndlessAssaultScore(), Leaderboard.ID[(int)Leaderboard.Type.ENDLESS_ASSAULT]);
		for (int stage = 0; stage < 2 && stage < profile.stageData.Length; stage++)
		{
			if (profile.stageData[stage] != null)
				Leaderboard.ReportScore(profile.stageData[stage].ComputeScore(), Leaderboard.ID[(int)Leaderboard.Type.STAGE_01 + stage]);
		}
	}
}

/// <summary>
/// Where the game's downloadable asset bundles are found.
/// </summary>
public static class ResourceMgr
{
	/// <summary>
	/// The address (for WWW) of the music bundle of a language, e.g. ".../Music_English.unity3d"
	/// beside the game's data.
	/// </summary>
	public static string GetWWWMusicBundleName(string language)
	{
		return "file://" + Application.dataPath + "/Music_" + language + ".unity3d";
	}
}

/// <summary>
/// SpringScene.Assault27 reads the favourable-wind level from the profile's improvement slot
/// DoOnTypes.DAY_FORT_WIND. No improvement is named for the wind; the slot is the fortress wall's.
/// </summary>
public class Vikings
{
	public enum DoOnTypes
	{
		DAY_FORT_WIND = Profile.Improvement.WALL_HP
	}
}

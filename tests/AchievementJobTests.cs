using UnityEngine;
using Xunit;

// A stat's achievement through the game's own code, in a level the game loads: from the main menu
// the start example's Boot reaches, GlobalObj.LoadLevel loads a registered level (no briefing) for
// stage 1, level 1. A jump kill's special event (GlobalObj.SpecialEvent) counts the stat that
// SaveData.AddJumpKillStat follows; when the stat passes the count of its achievement in
// SaveData.achievementData, the progress goes to the social platform, whose stand-in has nobody
// signed in unless the test sets Social.SignedInForTests.
public class AchievementJobTests : GameTest
{
	const string Level = "Achievement_Level";

	public override void Dispose()
	{
		Social.SignedInForTests = false;
		Social.reportedProgress.Clear();
		base.Dispose();
	}

	// Signed out, a jump kill one short of the count reports nothing. Signed in, the next one
	// reaches the count and reports that achievement complete, and no other.
	[Fact]
	public void AStatPassingItsAchievementsCountReportsItOnlyWhenSignedIn()
	{
		BuildGame(StartLevelGlobalObjPrefab(1, "Start"), Level, () => CreateLevelScene<SceneDefs>());
		BootToMenu();
		PlayLevel(Level, 0, 0);
		SaveData.AchievementData jumpKills = System.Array.Find(SaveData.achievementData,
			a => a.statType == (int)Profile.Stat.JUMPADOOS_KILLED_JUST);
		Current().SetStat(jumpKills.statType, jumpKills.count - 2);
		Social.reportedProgress.Clear();

		GlobalObj.instance.SpecialEvent(SpecialEventType.JUMP_KILL, Vector3.zero);
		Assert.Equal(jumpKills.count - 1, Current().GetStat(jumpKills.statType));
		Assert.Empty(Social.reportedProgress);

		Social.SignedInForTests = true;
		GlobalObj.instance.SpecialEvent(SpecialEventType.JUMP_KILL, Vector3.zero);
		Assert.Equal(jumpKills.count, Current().GetStat(jumpKills.statType));
		var report = Assert.Single(Social.reportedProgress);
		Assert.Equal(jumpKills.id, report.Key);
		Assert.Equal(100.0, report.Value);
		Assert.Empty(EngineHost.Errors);
	}
}

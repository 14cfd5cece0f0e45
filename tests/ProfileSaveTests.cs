using System;
using System.IO;
using UnityEngine;
using Xunit;

// The save slots through the game's own SaveData and Profile, created as GlobalObj.InitOnce does:
// an instance of the constDataPrefab object, which carries ConstData and SaveData.
public class ProfileSaveTests : GameTest
{
	public ProfileSaveTests()
	{
		StartProfile();
	}

	// What GlobalObj.OnWin does with a won level: the win, the stage moving on, the stars and the score.
	static void WinLevel(int stage, int level, int stars, int points)
	{
		Profile profile = Current();
		profile.OnLevelWon(stage, level, 0);
		if (profile.stageData[stage].currentLevel == level)
			profile.stageData[stage].OnNextLevel();
		for (int i = 0; i < stars; i++)
			profile.stageData[stage].levelData[level].stars[i] = true;
		SaveData.instance.SetBestScore(stage, level, points);
		profile.AddPoints(points);
	}

	[Fact]
	public void ProgressMadeInALevelComesBackAfterAReload()
	{
		WinLevel(0, 0, 2, 1500);
		Current().AddCoins(320);
		Current().SetLevel((int)Profile.Improvement.WALL_HP, 2);
		Current().OnTutorial(Profile.Tutorial.ARROW, false);
		Current().AddTrohphy(Profile.Trophy.TROPHY_DRAGON);
		Current().AddStat(Profile.Stat.KILLS, 7);
		Current().SetRightHanded(false);
		SaveData.instance.Save();

		StartProfile();

		Profile profile = Current();
		Assert.Equal(1, profile.valid);
		Assert.Equal(Profile.PlayState.WON, profile.stageData[0].levelData[0].state);
		Assert.Equal(1, (int)profile.stageData[0].currentLevel);
		Assert.Equal(2, profile.ComputeStarCount());
		Assert.Equal(1500, profile.stageData[0].levelData[0].bestScore);
		Assert.Equal(1500, profile.GetPoints());
		Assert.Equal(320, profile.GetCoins());
		Assert.Equal(2, profile.GetImprovement((int)Profile.Improvement.WALL_HP));
		Assert.Equal(ConstData.instance.improvement[(int)Profile.Improvement.WALL_HP].data[2].value, Profile.GetFortressHP());
		Assert.True(profile.GetTutorial(Profile.Tutorial.ARROW));
		Assert.True(profile.HasTrophy(Profile.Trophy.TROPHY_DRAGON));
		Assert.Equal(7, profile.GetStat((int)Profile.Stat.KILLS));
		Assert.False(profile.IsRightHanded());
	}

	[Fact]
	public void AnImprovementBoughtWithTooFewCoinsIsRefusedAndChangesNothing()
	{
		Profile profile = Current();
		ConstData.ImprovementPurchaseData shop = ConstData.instance.improvementShop[(int)Profile.Improvement.WALL_HP];
		ConstData.ImprovementPurchaseData.ImprovementPurchaseID next = shop.GetPurchase(shop.FindNextPurchase());
		int price = ConstData.instance.improvement[(int)next.improvement].data[next.level].GetPrice();
		profile.SetCoins(price - 1);

		Assert.False(profile.Pay(price));

		Assert.Equal(price - 1, profile.GetCoins());
		Assert.Equal(0, profile.GetImprovement((int)Profile.Improvement.WALL_HP));
		Assert.Equal(0, shop.FindNextPurchase());
	}

	[Fact]
	public void ADeletedProfileComesBackEmpty()
	{
		SaveData.instance.SetCurrentProfile(1);
		WinLevel(0, 0, 3, 900);
		Current().AddCoins(500);
		SaveData.instance.Save();
		SaveData.instance.SetCurrentProfile(0);

		SaveData.instance.DeleteProfile(1);
		StartProfile();

		Profile deleted = SaveData.instance.GetProfile(1);
		Assert.Equal(0, deleted.valid);
		Assert.Equal(0, deleted.GetCoins());
		Assert.Equal(0, deleted.GetPoints());
		Assert.Equal(0, deleted.ComputeStarCount());
		Assert.Equal(0, deleted.ComputeLevelCount());
		Assert.Same(SaveData.instance.GetProfile(0), Current());
	}

	[Fact]
	public void RulesOfProgress()
	{
		Profile profile = Current();
		Profile.StageData stage = profile.stageData[0];

		// Only the first level of a stage is open at the start; winning it opens the next one.
		Assert.Equal(Profile.PlayState.AVAILABLE, stage.levelData[0].state);
		Assert.Equal(Profile.PlayState.NOT_AVAILABLE, stage.levelData[1].state);
		Assert.True(profile.OnLevelWon(0, 0, 0));
		Assert.Equal(Profile.PlayState.AVAILABLE, stage.levelData[1].state);
		Assert.True(stage.OnNextLevel());
		Assert.Equal(1, (int)stage.currentLevel);

		// Stars only count up: a later, poorer win of the same level keeps them, and the best score.
		WinLevel(0, 0, 3, 800);
		WinLevel(0, 0, 1, 300);
		Assert.False(profile.OnLevelWon(0, 0, 0));
		Assert.Equal(3, profile.ComputeStageStarCount(0));
		Assert.Equal(800, stage.levelData[0].bestScore);
		Assert.Equal(1, (int)stage.currentLevel);

		// A trophy counts once, however often it is picked up.
		SaveData.instance.AddTrophy(Profile.Trophy.TROPHY_DISCO);
		profile.AddTrohphy(Profile.Trophy.TROPHY_DISCO);
		Assert.Equal(1, profile.OwnedTrophyCount());
		Assert.True(profile.HasAnyTrophy());

		// Coins are spent only when they cover the price.
		profile.SetCoins(100);
		Assert.True(profile.Pay(60));
		Assert.False(profile.Pay(60));
		Assert.Equal(40, profile.GetCoins());
	}
}

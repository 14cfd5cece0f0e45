using System;
using System.IO;
using UnityEngine;
using Xunit;

// The tuning tables through the game's own code, with ConstData created as GlobalObj.InitOnce does:
// an instance of the constDataPrefab object, which carries ConstData and SaveData.
public class ConstDataTests : GameTest
{
	public ConstDataTests()
	{
		StartProfile();
	}

	// A GlobalObj that is not started (a prefab's), for the methods that only read the tables.
	static GlobalObj Judge(int stage, int level)
	{
		GlobalObj judge = EngineHost.CreatePrefab("GlobalObj").AddComponent<GlobalObj>();
		judge.currentStageIndex = stage;
		judge.currentLevelIndex = level;
		judge.initStats = new int[(int)Profile.Stat.STAT_COUNT];
		judge.sceneLocalStats = new int[(int)Profile.Stat.STAT_COUNT];
		return judge;
	}

	[Fact]
	public void ALevelsStarsAreJudgedAgainstItsStarGoals()
	{
		GlobalObj judge = Judge(0, 2);
		ConstData.StarData[] stars = ConstData.instance.stageData[0].levelData[2].starData;
		Assert.Equal(3, stars.Length);
		Profile profile = Current();

		// The stars count the vikings killed in the level, each a few more than the one before.
		profile.SetStat((int)stars[0].stat, stars[1].count - 1);
		Assert.True(judge.CheckGoal(0));
		Assert.False(judge.CheckGoal(1));
		Assert.False(judge.CheckGoal(2));

		profile.SetStat((int)stars[0].stat, stars[2].count);
		Assert.True(judge.CheckGoal(1));
		Assert.True(judge.CheckGoal(2));
	}

	[Fact]
	public void AnUpgradeCostsAndGivesWhatItsTableSays()
	{
		Profile profile = Current();
		int rock = (int)Profile.Improvement.ROCK_SIZE;
		Profile.ImprovementData.Level next = ConstData.instance.improvement[rock].data[1];
		Assert.Equal(ConstData.instance.improvement[rock].data[0].value, Profile.GetData(Profile.Improvement.ROCK_SIZE));

		profile.SetCoins(next.GetPrice() - 1);
		Assert.False(Shop.CheckBuyableImprovement(Profile.Improvement.ROCK_SIZE));
		profile.SetCoins(next.GetPrice());
		Assert.True(Shop.CheckBuyableImprovement(Profile.Improvement.ROCK_SIZE));

		// The upgrade shop's items follow Profile.Improvement, one row of purchases each.
		Shop shop = EngineHost.CreatePrefab("Shop").AddComponent<Shop>();
		shop.OnBuyUpgrade(rock);
		Assert.Equal(0, profile.GetCoins());
		Assert.Equal(1, profile.GetImprovement(rock));
		Assert.Equal(next.value, Profile.GetData(Profile.Improvement.ROCK_SIZE));
	}

	[Fact]
	public void TheLevelsASelectScreenOffersHaveSceneNames()
	{
		// LevelSelect offers levelData.Length levels of the stage; AutumnScene plays them as Assault01-40.
		ConstData constData = ConstData.instance;
		Assert.Equal(40, constData.stageData[1].levelData.Length);
		Assert.Equal("Baked_Autumn_Assault_40", constData.ComputeSceneName(1, 39, true));
		Assert.Equal("Spring_Assault_01", constData.ComputeSceneName(0, 0, false));
		Assert.Equal("Baked_06_Autumn_Assault_Select", Judge(1, 0).GetLevelSelectName(1));
	}

	[Fact]
	public void TheTablesKeepTheirRules()
	{
		ConstData constData = ConstData.instance;

		// Points and levels are inverse over the same table.
		for (int level = 0; level <= constData.GetMaxPlayerLevel(); level++)
		{
			Assert.Equal(level, constData.Points2Level(constData.Level2Points(level)));
			if (level > 0)
				Assert.Equal(level - 1, constData.Points2Level(constData.Level2Points(level) - 1));
		}
		Assert.Equal(constData.maxLevelPoints, constData.Level2Points(constData.GetMaxPlayerLevel()));

		// Every assault has its own absolute index, and the rocks' assaults are among them.
		int total = 0;
		for (int stage = 0; stage < constData.stageData.Length; stage++)
			for (int level = 0; level < constData.stageData[stage].levelData.Length; level++)
				Assert.Equal(total++, constData.StageAssault2AbsoluteIndex(stage, level));
		Assert.True(SceneDefs.assault2Rock[SceneDefs.assault2Rock.Length - 1].assault < total);

		// The shop's slots map to enabled table entries, and to -1 past the last one.
		int count = constData.GetImprovementShopItemCount();
		for (int slot = 0; slot < count; slot++)
			Assert.True(constData.improvementShop[constData.ComputeImprovementShopIndex(slot)].enabled.GetValue());
		Assert.Equal(-1, constData.ComputeImprovementShopIndex(count));
		Assert.Equal(constData.projectile.Length - 1, constData.ComputeProjectileIndex(constData.GetProjectileItemCount() - 1));
		Assert.Equal(constData.booster.Length - 1, constData.ComputeBoosterIndex(constData.GetBoosterItemCount() - 1));
		Assert.Equal((int)Profile.Booster.COUNT, constData.booster.Length);
		for (int i = 0; i < constData.booster.Length; i++)
			Assert.Equal(i, constData.FindBooster(constData.booster[i].name));

		// A gold pack for each purchase id, none for an unknown one.
		Assert.Equal(IAP.purchasePrice.Length, constData.GetGoldLength());
		Assert.Equal(constData.GetGoldItemCount() - 1, constData.ComputeGoldIndex(constData.GetGoldItemCount() - 1));
		Assert.NotNull(constData.GetGoldData((int)IAP.PurchaseID.GOLD_05));
		Assert.Null(constData.GetGoldData(-1));

		// The star totals count what a profile can earn.
		Assert.Equal(3 * constData.stageData[0].levelData.Length, constData.GetTotalStageStarCount(0));
		Assert.Equal(Current().challenge.Length, constData.GetTotalChallengeStarCount());
		Assert.Equal(constData.GetTotalStageStarCount(0) + constData.GetTotalStageStarCount(1) + constData.GetTotalChallengeStarCount(), constData.GetTotalStarCount());

		// The checksum holds until a table value changes.
		Assert.True(constData.CheckCRC());
		constData.improvement[0].data[1].price++;
		Assert.False(constData.CheckCRC());
		constData.improvement[0].data[1].price--;
		Assert.True(constData.CheckCRC());
	}
}

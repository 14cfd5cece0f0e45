using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The language table the boot loads (GlobalObj.ProfileLoad: LocMgr.LoadLanguage), which the engine
// stand-in's Resources.Load reads from the Resources folder beside the program
// (Resources/Languages/English.txt): the test registers no table of its own.
public class LanguageJobTests : GameTest
{
	[Fact]
	public void AfterTheBootTheStatsScreenShowsEnglishTextNotKeys()
	{
		Boot.Setup(folder);
		Assert.True(Boot.RunToMainMenu(30f));
		Assert.Empty(EngineHost.Errors);

		// The stats screen's prefabs (inspector values of the menu): the screen with its first line's
		// place, and a line of text.
		MainMenu menu = MainMenu.instance;
		menu.statsMenuPrefab = EngineHost.CreatePrefab("StatsMenu");
		Child(menu.statsMenuPrefab, "Stat_01");
		menu.statPrefab = EngineHost.CreatePrefab("Stat");
		Text(menu.statPrefab);
		Current().SetStat((int)Profile.Stat.KILLS, 12);

		menu.OnProfileStats(0);

		List<string> lines = new List<string>();
		foreach (TextMesh text in GameObject.Find("StatsMenu(Clone)").GetComponentsInChildren<TextMesh>())
			lines.Add(text.text);
		Assert.Contains("Points: 0", lines);
		Assert.Contains("Walls: 0/3", lines);
		Assert.Contains("Vikings killed: 12", lines);
		Assert.DoesNotContain(lines, line => line.Contains("#"));
		Assert.Empty(EngineHost.Errors);
	}
}

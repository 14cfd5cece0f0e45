using System;
using System.IO;
using UnityEngine;
using Xunit;

// The boot through the start example's own code (Boot): from the logo to the main menu.
public class StartTests : GameTest
{
	[Fact]
	public void BootReachesTheMainMenuWaitingForAChoice()
	{
		Boot.Setup(folder);

		Assert.True(Boot.RunToMainMenu(30f));

		Assert.Empty(EngineHost.Errors);
		Assert.Equal(new[] { Boot.MenuLevel }, Boot.LevelsBuilt.ToArray());
		Assert.Equal(State.WAIT_FOR_SELECT, MainMenu.instance.state);
		Assert.Equal(MainMenuIntroState.INTRO, GlobalObj.instance.mainMenuIntroState);
		Assert.True(MainMenu.instance.buttonData[(int)ButtonType.PLAY].active);
		Assert.True(MainMenu.instance.buttonData[(int)ButtonType.PLAY].obj.activeSelf);
		Assert.NotNull(GlobalObj.instance.currentProfile);
		Assert.Same(SaveData.instance.CurrentProfile(), GlobalObj.instance.currentProfile);
	}
}

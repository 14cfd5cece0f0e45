using UnityEngine;
using Xunit;

// The main menu job through the start example's own code (Boot): from the booted menu a finger
// presses and lifts over a button where the menu camera shows it, and the game goes where the
// button leads. GlobalObj reads touches (its Awake sets touchInput), so the press is a touch.
public class MainMenuJobTests : GameTest
{
	const string StageSelectLevel = "02_Stage_Select_6_Opt";

	// A tap on the button where the menu camera shows it.
	static void Tap(string buttonName)
	{
		Tap(GameObject.Find("Main Camera").camera, GameObject.Find(buttonName));
	}

	[Fact]
	public void TappingPlayLoadsTheStageSelect()
	{
		Boot.Setup(folder);
		Assert.True(Boot.RunToMainMenu(30f));
		Assert.True(GlobalObj.instance.touchInput);
		Assert.True(ConstData.instance.CheckCRC());

		Tap("Play");

		Assert.Equal(State.OUTRO, MainMenu.instance.state);
		Assert.False(MainMenu.instance.buttonData[(int)ButtonType.PLAY].active);
		Assert.Equal(-1, GlobalObj.instance.currentStageIndex);
		for (int i = 0; i < 300 && Application.loadedLevelName != StageSelectLevel; i++)
			EngineHost.RunFrames(1, 1f / 30f);
		EngineHost.RunFrames(60, 1f / 30f);

		Assert.Empty(EngineHost.Errors);
		Assert.Equal(StageSelectLevel, Application.loadedLevelName);
		Assert.Equal(new[] { Boot.MenuLevel }, Boot.LevelsBuilt.ToArray());
		Assert.Null(MainMenu.instance);
		Assert.Null(GameObject.Find("Play"));
		Assert.NotNull(GlobalObj.instance);
		Assert.NotNull(GlobalObj.instance.asyncLoad);
		Assert.True(GlobalObj.instance.asyncLoad.isDone);
		Assert.Equal(0f, LoadingScreen.instance.GetAlpha());
		Assert.False(LoadingScreen.instance.camera.enabled);
		Assert.Equal(-1, GlobalObj.instance.currentStageIndex);
		Assert.Same(SaveData.instance.CurrentProfile(), GlobalObj.instance.currentProfile);
	}
}

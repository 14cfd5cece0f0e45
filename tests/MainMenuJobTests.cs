using System;
using System.IO;
using UnityEngine;
using Xunit;

// The main menu job through the start example's own code (Boot): from the booted menu a finger
// presses and lifts over a button where the menu camera shows it, and the game goes where the
// button leads. GlobalObj reads touches (its Awake sets touchInput), so the press is a touch.
public class MainMenuJobTests : IDisposable
{
	const string StageSelectLevel = "02_Stage_Select_6_Opt";

	readonly string folder = Path.Combine(Path.GetTempPath(), "main-menu-job-tests-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}

	// A tap on the button: the finger goes down, lifts, and is gone, one frame each.
	static void Tap(string buttonName)
	{
		Camera cam = GameObject.Find("Main Camera").camera;
		Vector3 screen = cam.WorldToScreenPoint(GameObject.Find(buttonName).transform.position);
		Vector2 pos = new Vector2(screen.x, screen.y);
		EngineHost.SetTouches(new Touch(0, pos, Vector2.zero, TouchPhase.Began));
		EngineHost.RunFrames(1, 1f / 30f);
		EngineHost.SetTouches(new Touch(0, pos, Vector2.zero, TouchPhase.Ended));
		EngineHost.RunFrames(1, 1f / 30f);
		EngineHost.SetTouches();
		EngineHost.RunFrames(1, 1f / 30f);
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

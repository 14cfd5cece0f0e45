using UnityEngine;
using Xunit;

// The cheat and music jobs through the game's own code, from the booted main menu.
// Cheats: a tap on a drakkar shield reaches DragRigidbody.OnHit, then MainMenu.OnTouchShield, which
// turns the shield's place in MainMenu.shield (the "Shield…" rigidbodies its Start collects) into an
// input through shieldIndex2ID and feeds GlobalObj.UpdateCheatInput; four matching inputs toggle a
// cheat, and GlobalObj.EnableCheat runs the handler of a cheat turned on and saves the profile.
// Music: GlobalObj.SetMusic stops the track playing and loads Audio/Music/<name> with
// Resources.Load onto its own AudioSource, only while the profile has audio and music on.
public class CheatAudioJobTests : GameTest
{
	const string Track = "Vik_Stage_menu_music_loop";
	const string OtherTrack = "Vik_music_slow_bucolica";

	// The start example's Menu_Main with what the shield taps need: six shields, a helmet and a mace
	// with rigidbodies (MainMenu.Start collects them by name; a tap asks whether its body is a mace,
	// a finished code pushes the helmets), the shields below the menu buttons where the camera sees
	// them, and DragRigidbody on the menu camera.
	static void CreateMenuWithShields()
	{
		Boot.CreateMenuMain();
		GameObject drakkarRoot = GameObject.Find("Drakkar_Root");
		for (int i = 0; i < 6; i++)
			Body(drakkarRoot, "Shield_0" + (i + 1), new Vector3(-5f + 2f * i, -4.6f, 0f));
		Body(drakkarRoot, "Helmet_01", new Vector3(6f, 4.6f, 0f));
		Body(drakkarRoot, "Mace_Head_01", new Vector3(-6f, 4.6f, 0f));
		GameObject.Find("Main Camera").AddComponent<DragRigidbody>();
	}

	static void Body(GameObject parent, string name, Vector3 position)
	{
		GameObject go = Child(parent, name);
		go.transform.localPosition = position;
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>();
		go.AddComponent<MeshRenderer>().sharedMaterial = Blank(name);
	}

	// A tap on the shield that gives this cheat input: the one whose place in MainMenu.shield the
	// input's entry of shieldIndex2ID names.
	static void TapShield(int input)
	{
		Rigidbody shield = MainMenu.instance.shield[MainMenu.shieldIndex2ID[input]];
		Tap(GameObject.Find("Main Camera").camera, shield.gameObject);
	}

	static void TapShields(params int[] inputs)
	{
		foreach (int input in inputs)
			TapShield(input);
	}

	// A wrong sequence, the unlock-all-stages code 3, 2, 2, 0 broken by a second 3 (a mismatch goes
	// back to the start without counting itself), turns nothing on and leaves the profile. The gold
	// code 1, 2, 3, 1 adds its 30000 coins; the max-level code 0, 3, 0, 2 raises the points to the
	// top level's and each improvement to its last level; both are saved. Typed again, the gold code
	// turns its cheat off and adds nothing.
	[Fact]
	public void AShieldCodeRunsItsCheatAndSavesTheProfile()
	{
		Boot.Setup(folder);
		EngineHost.RegisterScene(Boot.MenuLevel, CreateMenuWithShields);
		Assert.True(Boot.RunToMainMenu(30f));
		Assert.Equal(6, MainMenu.instance.shield.Length);
		Profile profile = Current();
		int coins = profile.GetCoins();
		int points = profile.GetPoints();
		Assert.True(points < ConstData.instance.maxLevelPoints);

		TapShields(3, 3, 2, 2, 0);
		for (int i = 0; i < (int)Cheat.CHEAT_COUNT; i++)
			Assert.False(GlobalObj.instance.GetCheat((Cheat)i));
		Assert.Equal(coins, profile.GetCoins());
		Assert.Equal(points, profile.GetPoints());
		Assert.All(profile.stageData, stage => Assert.False(stage.StageComplete()));

		TapShields(1, 2, 3, 1);
		Assert.True(GlobalObj.instance.GetCheat(Cheat.CHEAT_GOLD));
		TapShields(0, 3, 0, 2);
		Assert.True(GlobalObj.instance.GetCheat(Cheat.CHEAT_MAX_LEVEL));
		SaveData.instance.Load();
		profile = Current();
		Assert.Equal(coins + 30000, profile.GetCoins());
		Assert.Equal(ConstData.instance.maxLevelPoints, profile.GetPoints());
		for (int i = 0; i < ConstData.instance.improvement.Length; i++)
			Assert.Equal(ConstData.instance.improvement[i].data.Length - 1, profile.GetLevel(i));

		TapShields(1, 2, 3, 1);
		Assert.False(GlobalObj.instance.GetCheat(Cheat.CHEAT_GOLD));
		Assert.Equal(coins + 30000, Current().GetCoins());
		Assert.Equal(State.WAIT_FOR_SELECT, MainMenu.instance.state);
		Assert.Empty(EngineHost.Errors);
	}

	static AudioClip Clip(string name, float length)
	{
		AudioClip clip = new AudioClip();
		clip.name = name;
		clip.length = length;
		EngineHost.RegisterResource("Audio/Music/" + name, clip);
		return clip;
	}

	// On the booted menu (whose Start stopped the music), a track set as the stage select sets it
	// plays on GlobalObj's own source and fades in to full volume. The settings' sound button steps
	// (GlobalObj.NextAudioSettings) go all off, which mutes the listener, then sound on with music
	// off: the next track asked for fades the playing one out and stops it, and none is loaded.
	// Back on, a track plays again.
	[Fact]
	public void MusicPlaysFromResourcesOnlyWhileTheProfileHasItOn()
	{
		Boot.Setup(folder);
		AudioClip track = Clip(Track, 60f);
		Clip(OtherTrack, 60f);
		Assert.True(Boot.RunToMainMenu(30f));
		GlobalObj global = GlobalObj.instance;
		AudioSource music = global.GetComponent<AudioSource>();
		Assert.False(music.isPlaying);
		Assert.True(global.GetMusicEnabled());

		global.SetMusic(Track, true, 3f);
		Assert.Same(track, music.clip);
		Assert.True(music.loop);
		Assert.True(music.isPlaying);
		RunSeconds(1.5f);
		Assert.Equal(1f, music.volume);
		Assert.True(music.isPlaying);

		global.NextAudioSettings();
		Assert.False(Current().AudioEnabled());
		Assert.True(AudioListener.pause);
		Assert.Equal(0f, AudioListener.volume);
		Assert.False(global.GetMusicEnabled());

		global.NextAudioSettings();
		Assert.True(Current().AudioEnabled());
		Assert.False(Current().MusicEnabled());
		Assert.False(AudioListener.pause);
		Assert.Equal(1f, AudioListener.volume);

		global.SetMusic(OtherTrack, true, 3f);
		RunSeconds(1.5f);
		Assert.False(music.isPlaying);
		Assert.Equal(0f, music.volume);
		Assert.Same(track, music.clip);

		global.NextAudioSettings();
		Assert.True(Current().AudioEnabled() && Current().MusicEnabled());
		global.SetMusic(OtherTrack, false, 3f);
		Assert.Equal(OtherTrack, music.clip.name);
		Assert.False(music.loop);
		Assert.True(music.isPlaying);
		RunSeconds(1.5f);
		Assert.Equal(1f, music.volume);
		Assert.Empty(EngineHost.Errors);
	}
}

using System;
using System.IO;
using UnityEngine;

// What the tests share: a fresh engine whose saves go to a folder of the test's own, removed at the end.
public abstract class GameTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	// The profile as GlobalObj.InitOnce makes it: an instance of the constDataPrefab object, which
	// carries ConstData and SaveData, then ProfileLoad's SaveData.Load.
	protected void StartProfile()
	{
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(folder);
		GameObject constDataPrefab = EngineHost.CreatePrefab("ConstData");
		constDataPrefab.AddComponent<ConstData>();
		constDataPrefab.AddComponent<SaveData>();
		UnityEngine.Object.Instantiate(constDataPrefab);
		SaveData.instance.Load();
	}

	protected static Profile Current()
	{
		return SaveData.instance.CurrentProfile();
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(folder))
			Directory.Delete(folder, true);
	}
}

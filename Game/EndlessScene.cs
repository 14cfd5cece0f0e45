using UnityEngine;
using System;
using UnityScript.Lang;

[Serializable]
public class EndlessScene : SceneDefs {
	[NonSerialized]
	public static int maxWaveCount = 128;
	[NonSerialized]
	public static float levelEndMaxCounter = 10;

	public int level = 0;
	public int maxLevel = 100;	// The maximal level (in difficulity), when this maximum is reached the difficulty is constant
	public Vector2 level2Threat = new Vector2(15, 200);		// Threat level are affects the kind of enemies spawned at a final level.
	public Vector2 reward = new Vector2(100, 2000);			// Moral rewards are randomized depending on the difficulty.
	public Vector2 level2LevelUpTime = new Vector2(15, 120);	// A level up after a given time advances in difficulty as well. the time is random within the given parameters
	private float currentLevelTime = 0;				// Current time till the next level
	private float targetLevelTime = 0;				// Time till the next level
	public Vector2 level2SpawnTime = new Vector2(8, 1);		// Spawn time in respect to the difficulty
	private float currentSpawnTime = 0;				// Current intervall till the next spawn
	private float targetSpawnTime = 0;				// Intervall till the next spawn
	public SpawnAction[] spawnAction;
	private int lastSpawnAction = 0;

	public Wave[] currentAvailableWaves = new Wave[maxWaveCount];
	public int currentAvailableWavesCount = 0;
	public VehicleSpawnData[] currentAvailableEnemies = new VehicleSpawnData[15];
	public EnemySpawnData[] currentAvailableVehicles = new EnemySpawnData[(int)VikingSpawnPoint.VehicleType.VEHICLE_COUNT];

	public int enemyCount;
	public int vehicleCount;

	public int minArmor = 0;
	public int maxArmor = 1;		// At higher levels, the vikings are getting armor
	public int camouflageEnabled = 0;

	private float levelFactor = 0;
	private float levelEndCounter = 0;	// Delay to prevent unwanted side effects at the reward/adjustments at the level end
	
	public override void Start() {

		base.Start();

		for (int i = 0; i < currentAvailableEnemies.Length; i++) {
			currentAvailableEnemies[i].type = (VikingSpawnPoint.VehicleType)i;
		}
		for (int i = 0; i < currentAvailableVehicles.Length; i++) {
			currentAvailableVehicles[i].type = (VikingSpawnPoint.VikingType)i;
		}
		

		SetLevel (0);
	}

	public virtual void OnLevelEnd() {
		SpawnLevelEndReward();

		// Pauses spawning and level timing in Update until this counter runs out or the threat
		// level drops to zero, then LevelUp runs.
		levelEndCounter = levelEndMaxCounter;
	}

	/// <summary>
	/// Splits the lerped reward into coins, largest value first (indices 2 down to 0), so coinValue
	/// is expected to rise with the index. The first pass only counts coins to size the array, the
	/// second fills it.
	/// </summary>
	public virtual void SpawnLevelEndReward () {

		// Convert the mathematical reward to money-chip rewards
		int totalReward = (int)Mathf.Lerp(reward.x, reward.y, levelFactor);
		int rewardCounter = 0;
		int rewardCount = 0;
		for (int i = 3 - 1; i >= 0; i--) {
			rewardCount = totalReward / ConstData.instance.coinValue[i];
			rewardCounter += rewardCount;
			totalReward -= (ConstData.instance.coinValue[i] * rewardCount);
			
		}
		VikingSpawnPoint.instance.boxReward = new Box.Reward[rewardCounter];
		rewardCounter = 0;
		// Recomputed because the counting pass consumed totalReward. Example: reward (100, 2000)
		// at levelFactor 0.5 gives 1050.
		totalReward = (int)Mathf.Lerp(reward.x, reward.y, levelFactor);
		for (int i = 3 - 1; i >= 0; i--) {
			rewardCount = totalReward / ConstData.instance.coinValue[i];
			for (int j = 0; j < rewardCount; j++) {
				VikingSpawnPoint.instance.boxReward[rewardCounter++] = (Box.Reward)i;
			}
			totalReward -= (ConstData.instance.coinValue[i] * rewardCount);
		}

		
		// Spawn the box
		if (VikingSpawnPoint.instance.prefabData[7].spawnDisabled == false) {
			VikingSpawnPoint.instance.SpawnPrefab(7);
		} else {
			OnSpawn(true);
		}
		


	}

	public virtual void LevelUp () {
		// Once maxLevel is reached, the level stays there and every later level reuses the same
		// difficulty.
		if (level < maxLevel) 		// At maximal difficulty, the scenario is looped
		{
			SetLevel(level + 1);
		}
		else
		{
			currentLevelTime = targetLevelTime;
		}
	}

	public virtual void SetLevel ( int newLevel ) {
		level = newLevel;
		// Goes from 0 to 1 across the levels. With maxLevel 100, level 25 gives 0.25 and a spawn
		// interval of lerp(8, 1, 0.25) = 6.25 seconds.
		levelFactor = (float)level / maxLevel;	// Scenario progress

		targetThreatLevel = Mathf.Lerp(level2Threat.x, level2Threat.y, levelFactor);

		targetLevelTime = Mathf.Lerp(level2LevelUpTime.x, level2LevelUpTime.y, levelFactor);
		currentLevelTime = targetLevelTime;

		targetSpawnTime = Mathf.Lerp(level2SpawnTime.x, level2SpawnTime.y, levelFactor);
		currentSpawnTime = targetSpawnTime;

		// Applies every spawn action whose minLevel has been reached, starting at the last one
		// applied. spawnAction must be sorted by minLevel for the break to be correct. The last
		// applied action is visited again on each level change.
		for (int i = lastSpawnAction; i < spawnAction.Length; i++) {
			if (spawnAction[i].minLevel > level) {
				break;
			}
			ProcessSpawnAction(i);
		}

		VikingSpawnPoint.instance.camouflageEnabled = 0;
	}

	public virtual void ProcessSpawnAction ( int newSpawnAction ) {

		SpawnAction sa = spawnAction[newSpawnAction];
		for (int i = 0; i < sa.enemyData.Length; i++) {
			EnemySpawnData esd = sa.enemyData[i];
			int type = (int)esd.type;
			// Counts change only when the enabled state flips, so applying the same action twice
			// keeps the counts steady.
			if (currentAvailableEnemies[type].spawnDisabled != esd.spawnDisabled) 
			{	
				if (esd.spawnDisabled == true) {
					enemyCount--;
				} else {
					enemyCount++;
				}
			}
			currentAvailableEnemies[type].spawnDisabled = esd.spawnDisabled;
			currentAvailableEnemies[type].fSpawnMinTime = esd.fSpawnMinTime;
			currentAvailableEnemies[type].fSpawnMaxTime = esd.fSpawnMaxTime;
			currentAvailableEnemies[type].maxSpawnCount = esd.maxSpawnCount;
		}
		for (int i = 0; i < sa.vehicleData.Length; i++) {
			VehicleSpawnData vsd = sa.vehicleData[i];
			int type = (int)vsd.type;
			if (currentAvailableVehicles[type].spawnDisabled != vsd.spawnDisabled) 
			{	
				if (vsd.spawnDisabled == true) {
					vehicleCount--;
				} else {
					vehicleCount++;
				}
			}
			currentAvailableVehicles[type].spawnDisabled = vsd.spawnDisabled;
			currentAvailableVehicles[type].fSpawnMinTime = vsd.fSpawnMinTime;
			currentAvailableVehicles[type].fSpawnMaxTime = vsd.fSpawnMaxTime;
			currentAvailableVehicles[type].maxSpawnCount = vsd.maxSpawnCount;
		}
		// A wave is only added if it is not already in the list. The list holds at most
		// maxWaveCount entries, and adding one past that throws.
		for (int i = 0; i < sa.waveData.Length; i++) {
			bool skipWave = true;
			for (int j = 0; j < currentAvailableWaves.Length; j++) {
				if (currentAvailableWaves[j] == sa.waveData[i]) {
					skipWave = false; 
					break;
				}
			}
			if (skipWave) {
				currentAvailableWaves[currentAvailableWavesCount++] = sa.waveData[i];
			}
		}
		lastSpawnAction = newSpawnAction;


	}

	public virtual int Level2Armor() {
		return 1;
	}

	public virtual int CamouflageEnabled() {
		return 0;
	}

	public virtual bool AirborneHiveEnabled () {
		return false;
	}

	public override void Update() {
		base.Update();
		float deltaTime = Time.deltaTime;
		// While the level-end pause runs, neither the spawn timer nor the level timer advances.
		if (levelEndCounter > 0) {
			levelEndCounter -= deltaTime;
			if (levelEndCounter <= 0 || SceneDefs.instance.threatLevel <= 0) {
				levelEndCounter = 0;
				LevelUp();
			}
		} else {
			currentSpawnTime -= deltaTime;
			if (currentSpawnTime <= 0) {
				OnSpawn (false);
			}

			currentLevelTime -= deltaTime;
			// Timing is not reset here. OnLevelEnd starts the pause, and SetLevel refills
			// currentLevelTime when the level rises.
			if (currentLevelTime <= 0) {
				OnLevelEnd();
			}
		}

	}

	public virtual void OnSpawn (bool reward) {
		// The spawn timer is always reset, even when the threat limit blocks the spawn.
		currentSpawnTime = targetSpawnTime;

		if (SceneDefs.instance.threatLevel >= targetThreatLevel) {
			return;
		}

	}
	
	[Serializable]
	public class SpawnData {
		public bool spawnDisabled;
		public float fSpawnMinTime;
		public float fSpawnMaxTime;
		public int maxSpawnCount;
		/// <summary>
		/// -1 marks a value that was not set in the data.
		/// </summary>
		public SpawnData() {
			fSpawnMinTime = -1;
			fSpawnMaxTime = -1;
			maxSpawnCount = -1;
		}
	}

	[Serializable]
	public class EnemySpawnData : SpawnData {
		public VikingSpawnPoint.VikingType type;
	}

	[Serializable]
	public class VehicleSpawnData : SpawnData {
		public VikingSpawnPoint.VehicleType type;
	}

	[Serializable]
	public class SpawnAction {
		/// <summary>
		/// Actions must be ordered by this value. SetLevel stops at the first action whose minLevel
		/// is higher than the current level.
		/// </summary>
		public int minLevel; // Minimale Level in respekt zur Kampagnenprogression

		public Wave[] waveData;
		public EnemySpawnData[] enemyData;
		public VehicleSpawnData[] vehicleData;	// Diese Angriffswellen in dem übergebenen Level verwenden
	}
}

/*
 * Runs a combo challenge. Start unlocks levels in the current profile, then OnSceneReady spawns
 * gunners, allows up to three standard rocks and starts DoChallenge. DoChallenge spawns each wave
 * in turn with attacks off and faster curve entry, and waits for the wave to finish. After each
 * wave it compares total kills against the running object count. After the last wave it waits one
 * second and ends the level as a success.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class CombosChallenge : ChallengeScene
{
	public int seed;

	[System.Serializable]
	public class RewardData
	{
		public float waitTime;
		public Box.Reward[] reward;

		public RewardData(){}
		
		public RewardData(float _waitTime, Box.Reward[] _reward)
		{
			waitTime = _waitTime;
			reward = _reward;
		}
	}
	
	public override void Start()
	{
		Profile profile = SaveData.instance.CurrentProfile();
		
		if(profile != null)
		{
			// Levels 0 through 10 inclusive get SetMaxLevel before SetLevel adjusts entries 2 and
			// 8.
			for(int i=0;i<=10;i++)
				profile.SetMaxLevel(i);
			
			profile.SetLevel(2, 0);
			profile.SetLevel(8, 0);
		} 
		
		base.Start();
	}

	public override bool OnSceneReadySpawnVikings()
	{
		return false;
	}

	public override void OnSceneReady()
	{
		base.OnSceneReady();
		
		assaultState = AssaultState.RUN;
		maxRockCount = 3;
		
		SetRockDataList(new RockData[]{new RockData(Rock.RockType.STANDARD_ROCK, 0)}, ListChangeMode.NO_CHANGE);
		
		SpawnGunners();
		StartCoroutine(DoChallenge());
	}
	
	public virtual System.Collections.IEnumerator DoChallenge()
	{
		// The target is cumulative across waves: waves of 3 and 4 objects need 3 kills after the
		// first and 7 after the second, or OnLevelEnd(false) is called.
		int targetKillCount = 0;
		for(int i=0;i<waveList.Length;i++)
		{
			Wave wave = SpawnNextWave();
			if(wave)
			{
				targetKillCount += wave.objects.Length;
				for(int j=0;j<wave.objects.Length;j++)
				{
					Airborne airborne = wave.objects[j] as Airborne;
					if(airborne)
					{
						airborne.EnableAttack(false);
						airborne.curveStartSpeedFactor = 4f;
						airborne.curveEndSpeedFactor = 0.7f;
					}
				}
				yield return StartCoroutine(Util.WaitForWave(wave, 16f, 0));
				
				if(AbortCheck())
					yield break;
				
				if(CheckStat(Profile.Stat.NUM_KILLED) < targetKillCount)
					GlobalObj.instance.OnLevelEnd(false);
			}
		}
		
		yield return new WaitForSeconds(1f);
		
		if(AbortCheck())
			yield break;
		
		GlobalObj.instance.OnLevelEnd(true);
	}
}

/*
 * Runs a hoop challenge. Start unlocks profile levels and enables special events from BLOCK to
 * HOOP_3X. OnSceneReady spawns gunners and starts two coroutines. DoChallenge spawns one airborne
 * enemy per DragonSpawnData entry, each carrying a hoop; once threat reaches zero, it waits a
 * second and ends the level as failed. DoCheckChallengeSuceeded checks every frame for a rock hit,
 * which fails the challenge, or for targetPoints reached, which succeeds, and ends the level one
 * second later.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class HoopChallenge : ChallengeScene
{
	
	[System.Serializable]
	public enum HoopType
	{
		HOOP_VERTICAL,
		HOOP_HORIZONTAL,

		HOOP_COUNT,
	}
	
	/// <summary>
	/// Indexed by HoopType, with length HOOP_COUNT (2), so prefab order in the array must follow
	/// the enum order.
	/// </summary>
	public GameObject[] hoopPrefab = new GameObject[(int)HoopType.HOOP_COUNT];

	public int targetPoints = 15;

	[System.Serializable]
	public class DragonSpawnData
	{
		public float delay = 1f;
		public bool horizontal;
		public float curveSpeed = 0.3f;
		public int locomotionCurve;
		public float srcSinAmplitude = 0.5f;
		public float srcSinFrequency;
		public float srcSinPhase = 90;
		public Vector3 srcOffset = Vector3.zero;
		public float targetSinAmplitude = 0.5f;
		public float targetSinFrequency;
		public float targetSinPhase = 90;
		public Vector3 targetOffset = Vector3.zero;

		public DragonSpawnData(float _delay, bool _horizontal, float _curveSpeed, int _locomotionCurve, float _srcSinAmplitude, float _srcSinFrequency, float _srcSinPhase, Vector3 _srcOffset, float _targetSinAmplitude, float _targetSinFrequency, float _targetSinPhase, Vector3 _targetOffset)
		{
			delay = _delay;
			horizontal = _horizontal;
			curveSpeed = _curveSpeed;
			locomotionCurve = _locomotionCurve;
			srcSinAmplitude = _srcSinAmplitude;
			srcSinFrequency = _srcSinFrequency;
			srcSinPhase = _srcSinPhase;
			srcOffset = _srcOffset;
			targetSinAmplitude = _targetSinAmplitude;
			targetSinFrequency = _targetSinFrequency;
			targetSinPhase = _targetSinPhase;
			targetOffset = _targetOffset;
		}
	}

	public LocomotionCurve[] locomotionCurve;
	public DragonSpawnData[] dragonSpawnData;

	// Use this for initialization
	public override void Start()
	{		
		InitTransientStats();
		
		Profile profile = SaveData.instance.CurrentProfile();

		if(profile != null)
		{
			for(int i=0;i<=10;i++)
				profile.SetMaxLevel(i);
			
			profile.SetMaxLevel(2);
			profile.SetLevel(9, 1);
			profile.SetLevel(8, 0);
		}
		
		base.Start();
		
		// Relies on enum order: each SpecialEventType whose integer value lies from BLOCK through
		// HOOP_3X inclusive is enabled.
		for(int i=(int)SpecialEventType.BLOCK;i<=(int)SpecialEventType.HOOP_3X;i++)
			GlobalObj.instance.EnableSpecialEvent(i, true);
	}
	
	public override bool OnSceneReadySpawnVikings()
	{
		return false;
	}
	
	public override void OnSceneReady()
	{
		base.OnSceneReady();

		assaultState = AssaultState.RUN;

		SpawnGunners();
		StartCoroutine(DoChallenge());
		StartCoroutine(DoCheckChallengeSuceeded());	
	}
	
	public virtual System.Collections.IEnumerator DoChallenge()
	{
		for(int i=0;i<dragonSpawnData.Length;i++)
		{
			// Each delay counts from the previous spawn, so delays of 1 and 2 spawn enemies at 1 s
			// and 3 s.
			yield return new WaitForSeconds(dragonSpawnData[i].delay);
			
			if(AbortCheck())
				yield break;
			
			SpawnDragon(i);
		}
				
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(0, 0));
		
		yield return new WaitForSeconds(1f);
		
		if(AbortCheck())
			yield break;
		
		GlobalObj.instance.OnLevelEnd(false);
	}
	
	public virtual System.Collections.IEnumerator DoCheckChallengeSuceeded()
	{		
		while(true)
		{
			// Failure is checked first, so a rock hit in the same frame that points reach the
			// target still fails.
			if(CheckStat(Profile.Stat.NUM_HIT_BY_ROCK) > 0)
			{
				challengeState = ChallengeState.FAIL;
				break;
			}
			else if(GlobalObj.instance.levelPoints.Get() >= targetPoints)
			{
				challengeState = ChallengeState.SUCCESS;
				break;
			}
			
			yield return null;
			
			if(AbortCheck())
				yield break;
		}
		
		yield return new WaitForSeconds(1f);
		
		if(AbortCheckEx())
			yield break;
		
		GlobalObj.instance.OnLevelEnd(challengeState == ChallengeState.SUCCESS);	
	}
	
	public virtual void SpawnDragon(int i)
	{
		DragonSpawnData data = dragonSpawnData[i];
		VikingSpawnPoint.VikingType type = VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR;
		// Both branches below overwrite these defaults.
		HoopType hoop = HoopType.HOOP_HORIZONTAL;
		Vector3 hoopOffset = Vector3.zero;

		if(data.horizontal)
		{
			type = VikingSpawnPoint.VikingType.STRONG_AIRBORNE_WARRIOR;
			hoop = HoopType.HOOP_HORIZONTAL;
			// Each hoop type has its own offset from the enemy, used by InitHoop to place the hoop
			// before parenting it.
			hoopOffset = new Vector3(4f, -0.75f, 0);
		}
		else
		{
			type = VikingSpawnPoint.VikingType.REGULAR_AIRBORNE_WARRIOR;
			hoop = HoopType.HOOP_VERTICAL;
			hoopOffset = new Vector3(-0.42f, -3.8f, 0);
		}
		
		Airborne enemy = VikingSpawnPoint.instance.SpawnPrefab((int)type) as Airborne;
		if(enemy)
		{
			GameObject hoopObject = (GameObject)Instantiate(hoopPrefab[(int)hoop]);
			Hoop hoopObj = hoopObject.GetComponent(typeof(Hoop)) as Hoop;					
			// If the prefab has no Hoop component, RequestKill is called on the spawned enemy, so
			// it does not fly without a hoop.
			if(hoopObj)
			{
				hoopObj.InitHoop(enemy, hoopOffset);
														
				enemy.EnableAttack(false);
				enemy.curveSpeed = data.curveSpeed;
				
				enemy.srcLocomotion = locomotionCurve[data.locomotionCurve];
				// Source and target use the same curve, so only the sine and offset settings
				// differ between the two ends.
				enemy.targetLocomotion = (enemy.srcLocomotion);
				
				enemy.srcSinAmplitude = data.srcSinAmplitude;
				enemy.srcSinFrequency = data.srcSinFrequency;
				enemy.srcSinPhase = data.srcSinPhase;
				enemy.srcOffset = data.srcOffset;
				enemy.srcCurveFactor = 0;
				
				enemy.targetSinAmplitude = data.targetSinAmplitude;
				enemy.targetSinFrequency = data.targetSinFrequency;
				enemy.targetSinPhase = data.targetSinPhase;
				enemy.targetOffset = (data.targetOffset);
				enemy.backwards = false;
			}
			else
				enemy.RequestKill();
		}
	}
}

/*
 * Runs the endless assault mode: while the assault state is RUN and time flows, Update counts down
 * a day clock, a goal timer and a reward-box timer, and OnDayEnd switches to FINAL_WAVE once the
 * day clock reaches zero. OnSceneReady starts StartAttack, which runs weighted random attack
 * coroutines one after another until AssaultEnd turns true; each attack sizes its spawns from
 * GetSkillFactor, which grows with total time played, and hands the spawn setup to
 * VikingSpawnPoint. Attacks layer optional sub-attacks with ComputeSubAttack and pass the returned
 * array to RestoreSubAttack when they finish. Weighted choices go through InitWeightData, which
 * rewrites weights into thresholds in place, and DoComputeWeightDataIndex, which draws against
 * those thresholds. Goals are picked from feat data, measured against a stats backup taken when
 * they start, and shown through DoShowGoal, whose coroutines share one display timer.
 */
using UnityEngine;
using System.Collections;
using UnityScript.Lang;

[System.Serializable]
public class EndlessAssault : SceneDefs
{
	public int[] testAttack;
	
	public float forceSkillFactor = -1;
	
	/// <summary>
	/// Each value before COUNT is dispatched by DoAttack to the coroutine of the same name; COUNT
	/// matches no case, so DoAttack returns at once for it.
	/// </summary>
	[System.Serializable]
	public enum AttackType {GROUND_VIKING_ATTACK_01, GROUND_VIKING_BURST_01, GROUND_VIKING_BURST_02, GROUND_VIKING_BURST_03, GROUND_VIKING_BURST_04, CAMOUFLAGE_VIKING_ATTACK_01, NINJA_VIKING_ATTACK_01, NINJA_VIKING_ATTACK_02, NINJA_VIKING_ATTACK_03, SHIELD_ATTACK_01, AIRBORNE_ATTACK_01, TOWER_ATTACK_01, VEHICLE_ATTACK_01, VEHICLE_ATTACK_02, VEHICLE_ATTACK_03, COUNT};
	
	/// <summary>
	/// Layers that ComputeSubAttack applies on top of a main attack and RestoreSubAttack undoes.
	/// ComputeSubAttack writes the three burst values back into its returned array when a support
	/// draw turns into a burst, so that RestoreSubAttack aborts the burst instead of switching off
	/// a spawner.
	/// </summary>
	[System.Serializable]
	public enum SubAttack {
		NONE, WINDY, WINDY_INTRO, CAMOUFLAGE, NINJA, NINJA_RANDOM, NINJA_SEQUENCE, NINJA_NEAR,
		CATAPULT_SUPPORT, ADVANCED_PROJECTILE, BOMBER_SUPPORT, AIRBORNE_SUPPORT, RAM_SUPPORT, GROUND_SUPPORT, RANGE_SUPPORT, GIANT_SUPPORT,
		GROUND_BURST_SUPPORT, RANGE_BURST_SUPPORT, AIRBORNE_BURST_SUPPORT, COUNT
	};
	
	/// <summary>
	/// SetupWindyAttack draws an integer in [WINDY_RAND, WINDY_COUNT), so 0 or 1, and uses it only
	/// to choose between the intro sequence (0) and a random wind list (1).
	/// </summary>
	[System.Serializable]
	public enum WindyAttackType {WINDY_RAND, WINDY_INTRO, WINDY_COUNT};
	
	/// <summary>
	/// Camouflage types handed to the spawn point when camouflage is enabled on a level that is not
	/// a day level; EnableCamouflage uses endlessDayCamouflage, which adds the fern types, on day
	/// levels.
	/// </summary>
	[System.NonSerialized]
	public static Camouflage.CamouflageType[] endlessCamouflage = new Camouflage.CamouflageType[] {Camouflage.CamouflageType.BUSH_01, Camouflage.CamouflageType.BUSH_02, Camouflage.CamouflageType.BUSH_03, Camouflage.CamouflageType.BUSH_04, Camouflage.CamouflageType.BUSH_FLOWERS_01, Camouflage.CamouflageType.BUSH_FLOWERS_02, Camouflage.CamouflageType.BUSH_FLOWERS_03, Camouflage.CamouflageType.BUSH_FLOWERS_04};
	[System.NonSerialized]
	public static Camouflage.CamouflageType[] endlessDayCamouflage = new Camouflage.CamouflageType[] {Camouflage.CamouflageType.BUSH_01, Camouflage.CamouflageType.BUSH_02, Camouflage.CamouflageType.BUSH_03, Camouflage.CamouflageType.BUSH_04, Camouflage.CamouflageType.BUSH_FLOWERS_01, Camouflage.CamouflageType.BUSH_FLOWERS_02, Camouflage.CamouflageType.BUSH_FLOWERS_03, Camouflage.CamouflageType.BUSH_FLOWERS_04, Camouflage.CamouflageType.FERN_01, Camouflage.CamouflageType.FERN_02, Camouflage.CamouflageType.FERN_03};
	
	/// <summary>
	/// Resets the tunables and builds the raw attack weight table. The weights total 18, so
	/// SHIELD_ATTACK_01 at 4.0 is picked about 4/18, roughly 22% of the time, once StartAttack has
	/// turned them into thresholds. Order matters: entry 0 is the attack StartAttack always runs
	/// first.
	/// </summary>
	public EndlessAssault()
	{
		forceSkillFactor = -1;
		minGoalTime = 45;
		maxGoalTime = 10;
		lastGoalSeconds = -1;
		nextAttack = -1;
		availableAttack = new WeightData[] 
		{
			new WeightData ((int)AttackType.GROUND_VIKING_ATTACK_01, 1.5f),
			new WeightData ((int)AttackType.GROUND_VIKING_BURST_01, 0.5f),
			new WeightData ((int)AttackType.GROUND_VIKING_BURST_02, 0.5f),
			new WeightData ((int)AttackType.GROUND_VIKING_BURST_03, 0.5f),
			new WeightData ((int)AttackType.GROUND_VIKING_BURST_04, 0.5f),
			new WeightData ((int)AttackType.CAMOUFLAGE_VIKING_ATTACK_01, 1.0f),
			new WeightData ((int)AttackType.NINJA_VIKING_ATTACK_01, 1.0f),
			new WeightData ((int)AttackType.NINJA_VIKING_ATTACK_02, 1.0f),
			new WeightData ((int)AttackType.NINJA_VIKING_ATTACK_03, 1.0f),
			new WeightData ((int)AttackType.SHIELD_ATTACK_01, 4.0f),
			new WeightData ((int)AttackType.AIRBORNE_ATTACK_01, 2.0f),
			new WeightData ((int)AttackType.TOWER_ATTACK_01, 1.0f),
			new WeightData ((int)AttackType.VEHICLE_ATTACK_01, 2.5f),
			new WeightData ((int)AttackType.VEHICLE_ATTACK_02, 0.5f),
			new WeightData ((int)AttackType.VEHICLE_ATTACK_03, 0.5f),
		};
		
		// Four burst slots: DoBurstSubAttack claims the slot currentBurstAttack points at, and
		// AbortBurstAttack clears it and moves to the next one, wrapping after the last.
		burstAttackInProgress = new bool[4];
	}
	
	[System.Serializable]
	public enum FeatType {
		EA_NO_ARROW_KILL_FEAT, EA_NO_ROCK_TOTAL_FEAT, EA_LARGEST_COMBO_FEAT, EA_MOST_JUMPED_ROCK_COMBO_FEAT, EA_ENEMY_PROJECTILE_DESTROYED_FEAT,
		EA_JUMP_KILLS_FEAT, EA_BILLIARD_SHOTS_FEAT, EA_VIKINGS_SQUASHED_FEAT, EA_VIKINGS_CATAPULTED_FEAT, EA_NO_FORTRESS_DAMAGE_FEAT,
	};
	
	/// <summary>
	/// One entry for the weighted draws. type holds an enum value cast to int; weight is a raw
	/// relative weight until InitWeightData rewrites it in place into a descending threshold, after
	/// which the array is only drawn from and not initialised again.
	/// </summary>
	[System.Serializable]
	public class WeightData
	{
		public int		type;
		public float 	weight;

		public WeightData()
		{
		}

		public WeightData(int _type, float _weight)
		{
			type		= _type;
			weight		= _weight;
		}
	};
	
	/// <summary>
	/// Adds a count range; NINJA_VIKING_BURST_ATTACK turns minCount and maxCount into a spawn count
	/// with BiasedRandom, so higher skill leans toward maxCount.
	/// </summary>
	[System.Serializable]
	public class SpawnWeightData : WeightData
	{
		public int 	minCount;
		public int 	maxCount = 1;

		public SpawnWeightData()
		{
		}

		public SpawnWeightData(int _type, float _weight, int _minCount, int _maxCount)
		{
			type 		= _type;
			weight		= _weight;
			minCount	= _minCount;
			maxCount	= _maxCount;
		}
	};
	
	/// <summary>
	/// Seconds left in the current day. OnSceneReady sets it to the day length and UpdatePlayTime
	/// counts it down; the time and skill factors are all derived from it.
	/// </summary>
	public float			playTime;
	public float 			minGoalTime 		= 45.0f;
	public float 			maxGoalTime 		= 10.0f;
	public ConstData.FeatData currentGoal;
	/// <summary>
	/// Serves two timers: while no goal is active it is the wait before ComputeNewGoal picks one,
	/// and while a goal runs it is the time the player has left.
	/// </summary>
	public float			currentGoalTimeLeft;
	/// <summary>
	/// -1 means no goal is active (see IsGoalInProgress); otherwise it holds the whole-second value
	/// last shown, so the goal text is refreshed only when that value changes.
	/// </summary>
	public int				lastGoalSeconds		= -1;
	/// <summary>
	/// Remaining display time of the goal message, shared by every DoShowGoal coroutine so that
	/// only one of them counts it down and hides the message.
	/// </summary>
	float					goalMsgVisible;
	
	/// <summary>
	/// Index into availableAttack of the attack now running.
	/// </summary>
	int						nextAttack			= -1;
	/// <summary>
	/// Built with raw weights in the constructor and converted to thresholds once by StartAttack.
	/// </summary>
	WeightData[]			availableAttack;
	
	bool[]					burstAttackInProgress;
	/// <summary>
	/// Slot in burstAttackInProgress that the next DoBurstSubAttack claims and that
	/// AbortBurstAttack clears.
	/// </summary>
	int						currentBurstAttack;

	/// <summary>
	/// Switches the global object into endless mode if it is not there yet, then configures the
	/// catapult and arms the first wait before a goal and the first box timer. The attack loop is
	/// started later, in OnSceneReady.
	/// </summary>
	public override void Start()
	{
		base.Start();

		if(GlobalObj.instance && !GlobalObj.instance.IsEndlessAssault())
			GlobalObj.instance.InitializeEndlessAssaultMode();

		GlobalObj.instance.InGameEndlessAssaultMode(true);

		InitCatapult();

		StartNewGoalCountdown();
		
		ComputeNextBox();
	}

	public override void OnSceneReady()
	{
		base.OnSceneReady();

		// Clears any threat left on the catapult before the day starts.
		if(catapultObstacle)
			catapultObstacle.RemoveThreat();

		DefRockSetup(
			SaveData.instance.CurrentProfile().GetLastAssaultIndex(),
			true);

		// Refilling playTime restarts the day clock, which GetSkillFactor and every attack size
		// read.
		playTime = ConstData.instance.endlessAssaultMaxDayTime;

		// The attack loop runs as a coroutine for the rest of the day and stops once AssaultEnd
		// turns true.
		StartCoroutine(StartAttack());
	}

	public override void Update()
	{
		base.Update();
		
		// The day clock, goal and box timers advance only while the assault runs, so a paused game
		// (timeSpeed 0) or the final wave freezes all three.
		if(AssaultInProgress())
		{
			UpdatePlayTime();
			UpdateGoal();
			UpdateBox();
		}
	}

	/// <summary>
	/// True only when time is flowing and the assault state is RUN.
	/// </summary>
	public virtual bool AssaultInProgress()
	{
		bool inProgress = GlobalObj.instance.timeSpeed > 0;
		if(inProgress)
		{
			inProgress = assaultState == AssaultState.RUN;
		}
		return inProgress;
	}

	/// <summary>
	/// True from OnDayEnd on; the attack coroutines poll this to stop early.
	/// </summary>
	public virtual bool AssaultEnd()
	{
		return assaultState == AssaultState.FINAL_WAVE;
	}

	public virtual void UpdatePlayTime()
	{
		playTime -= Time.deltaTime;
		// When the day runs out, OnDayEnd switches to FINAL_WAVE; that also makes
		// AssaultInProgress false, so Update stops calling this while the state stays FINAL_WAVE.
		if(playTime <= 0)
		{
			OnDayEnd();
		}
	}

	/// <summary>
	/// Ends the day: removes the catapult threat and switches to FINAL_WAVE, which AssaultEnd
	/// reports to the attack loops.
	/// </summary>
	public virtual void OnDayEnd()
	{
		if(catapultObstacle)
			catapultObstacle.RemoveThreat();

		assaultState = AssaultState.FINAL_WAVE;
	}

	public virtual void EnableNinjaMode(bool b)
	{
		// Nothing changes when the scene has no spawn positions.
		if(spawnPos.Length > 0)
		{
			if(b)
			{
				// One more entry than spawn positions: indices run from -1 up to the last position
				// and the fourth value falls evenly to 0. With two positions uu is 3 and the
				// entries carry (-1, 0.667), (0, 0.333) and (1, 0). Turning the mode off sets the
				// same single (-1, -1, -1, 0) entry that RestoreSpawnPos uses.
				int uu = spawnPos.Length + 1;
				
				VikingSpawnPoint.InitPosData[] posData = new VikingSpawnPoint.InitPosData[uu];
				for(int j = 0; j < posData.Length; j++)
					posData[j] = new VikingSpawnPoint.InitPosData(j-1, 1, 1, 1.0f - (j + 1.0f) / uu);

				VikingSpawnPoint.instance.SetInitPosDataList(posData, ListChangeMode.RANDOM_FROM_LIST);
				VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
			}
			else
				VikingSpawnPoint.instance.SetInitPosDataList(new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(-1, -1, -1, 0)}, ListChangeMode.NO_CHANGE);
		}
	}

	public virtual bool IsGoalInProgress()
	{
		return lastGoalSeconds >= 0;
	}

	/// <summary>
	/// Clears both goal timers; StartNewGoalCountdown calls this before setting the wait, so no
	/// goal is active during the wait.
	/// </summary>
	public virtual void EndGoal()
	{
		currentGoalTimeLeft = 0;
		lastGoalSeconds = -1;
	}

	public virtual void OnGoalComplete()
	{
		// The result message goes through DoShowGoal, which shares goalMsgVisible with the
		// countdown messages, so it replaces any goal text still on screen.
		StartCoroutine(DoShowGoal(LocMgr.GetText("#EA_SUCCESS"), Color.green));
		
		// Start a new countdown.
		StartNewGoalCountdown();
	}

	public virtual void OnGoalFailed()
	{
		StartCoroutine(DoShowGoal(LocMgr.GetText("#EA_FAIL"), Color.red));

		// Start a new countdown.
		StartNewGoalCountdown();
	}
	
	/// <summary>
	/// When goals are enabled, ends any goal and sets the wait before the next one by skill: with
	/// skillGoalTime (x, y) and skill 0.25 the wait is x + 0.25 * (y - x). When goals are disabled
	/// nothing is reset; UpdateGoal then keeps counting a negative wait down while ComputeNewGoal
	/// does nothing.
	/// </summary>
	public virtual void StartNewGoalCountdown()
	{
		if(ConstData.instance.endlessData.goalEnabled)
		{
			EndGoal();
			currentGoalTimeLeft = Mathf.Lerp(ConstData.instance.endlessData.skillGoalTime.x, ConstData.instance.endlessData.skillGoalTime.y, GetSkillFactor());
		}
	}

	public virtual IEnumerator DoShowGoal(string msg, Color color)
	{
		// A message already on screen has its own coroutine counting goalMsgVisible down; this
		// call only swaps the text and sets the timer to 1.5 s, leaving the hiding to that
		// coroutine.
		if(goalMsgVisible > 0)
		{
			goalMsgVisible = 1.5f;
			
			GlobalObj.instance.ShowInGameMsg(msg, true, color);
		}
		else
		{
			// No message is showing, so this coroutine owns the display for 2.5 s and counts the
			// timer down once per frame.
			goalMsgVisible = 2.5f;
			
			GlobalObj.instance.ShowInGameMsg(msg, true, color);
			
			while(goalMsgVisible > 0)
			{
				goalMsgVisible -= Time.deltaTime;
				yield return 0;
				
				// Assault ends, break
				if(AssaultEnd())
				{
					break;
				}
			}
			
			// Waits out the fade-out whose length MsgFadeOut returns.
			yield return new WaitForSeconds(GlobalObj.instance.MsgFadeOut(HUD_Message.INGAME_MSG));
			
			// Avoid fading when Goal message is set again.
			if(goalMsgVisible <= 0)
			{
				// A call made during the fade found the timer at zero or below, set it to 2.5 s
				// and started its own coroutine, so the renderer is hidden here only when no newer
				// message arrived.
				Renderer renderer = GlobalObj.instance.GetHudMsgRenderer(HUD_Message.INGAME_MSG);
				renderer.enabled = false;
				goalMsgVisible = 0;
			}
		}
	}

	public virtual void UpdateGoal()
	{
		if(IsGoalInProgress())
		{
			// CheckStarGoal measures the stats gathered since ComputeNewGoal's backup. The goal is
			// decided as soon as the result differs from the state recorded when it started:
			// turning true completes it, turning false fails it.
			bool goalState = CheckStarGoal(currentGoal);
			
			// Goal state changed
			if(goalState != currentGoal.initialGoalState)
			{
				if(goalState)
				{
					OnGoalComplete();
				}
				else
				{
					OnGoalFailed();
				}
			}
			else
			{
				// Initial goal still fullfilling, countdown
				int lastSec = UnityBuiltins.parseInt(currentGoalTimeLeft);
				
				// The countdown runs only while the goal state has not changed.
				currentGoalTimeLeft -= Time.deltaTime;
				
				// Time expired.
				if(currentGoalTimeLeft <= 0)
				{
					// Running out of time reports failure whichever state the goal started in, and
					// starts the next wait.
					OnGoalFailed();
				}
				else
				{
					// The goal text carries the seconds left, so it is shown again each time the
					// whole-second value changes, for example from 8 to 7 once 7.9 s remain.
					int nextSec = UnityBuiltins.parseInt(currentGoalTimeLeft);
					if(lastGoalSeconds != nextSec)
					{
						lastGoalSeconds = nextSec;

						StartCoroutine(DoShowGoal(GetGoalString(), GetGoalColor()));
					}
				}
			}
		}
		else
		{
			// No goal is active: count down the wait set by StartNewGoalCountdown.
			currentGoalTimeLeft -= Time.deltaTime;
			
			if(currentGoalTimeLeft <= 0)
			{
				ComputeNewGoal();
			}
		}
	}
	
	public virtual void ComputeNewGoal()
	{
		// Requires goals enabled and at least one feat; otherwise the call has no effect.
		if(ConstData.instance.endlessData.goalEnabled && ConstData.instance.featData.Length > 0)
		{
			// Backup current stats
			GlobalObj.instance.BackupStats();
			
			// A feat is picked uniformly; its time is skill-scaled between minTime and maxTime, so
			// 20 and 10 at skill 0.5 give the player 15 s.
			int index		= Random.Range(0, ConstData.instance.featData.Length);
			currentGoal 	= ConstData.instance.featData[index];
			float factor = GetSkillFactor();
			currentGoalTimeLeft = Mathf.Lerp(currentGoal.minTime, currentGoal.maxTime, factor);

			// A value of 0 or more here is what marks the goal as active for IsGoalInProgress.
			lastGoalSeconds = UnityBuiltins.parseInt(currentGoalTimeLeft);
			StartCoroutine(DoShowGoal(GetGoalString(), GetGoalColor()));
			
			// The starting state is taken right after the backup, so it uses the backed-up stats
			// as baseline; UpdateGoal reacts only when this state changes.
			currentGoal.initialGoalState = CheckStarGoal(currentGoal);
		}
	}

	public virtual bool CheckStarGoal(ConstData.FeatData data)
	{
		string expression = null;
		
		bool goalState = false;
		
		ConstData.StarType t = data.type;
		if(t == ConstData.StarType.STAT)
		{
			if(data.stat < Profile.Stat.COUNT)
			{
				// Combo stats are compared as their current scene value; every other stat as the
				// profile value minus the value backed up when the goal started.
				if(Profile.IsComboStat(data.stat))
					goalState = GlobalObj.StarCompare(GlobalObj.instance.sceneLocalStats[(int)data.stat], data.equation, data.count);
				else
					goalState = GlobalObj.StarCompare(SaveData.instance.CurrentProfile().GetStat((int)data.stat) - GlobalObj.instance.initStats[(int)data.stat], data.equation, data.count);
			}
		}
		else if(t == ConstData.StarType.TRANSIENT_STAT)
		{
			// Transient stats count only when the scene enables them; otherwise the goal reads as
			// not met.
			if(data.transientStat < Profile.TransientStat.COUNT && SceneDefs.instance.GetTransientStatEnabled())
			{
				expression = data.transientStat.ToString();
				goalState = GlobalObj.StarCompare(SceneDefs.instance.GetTransientStat(data.transientStat) - GlobalObj.instance.initTransientStats[(int)data.transientStat], data.equation, data.count);
			}
		}
		else if(t == ConstData.StarType.ACCURACY)
		{
			int accShot 	= SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.ROCKS_SHOT) - GlobalObj.instance.initStats[(int)Profile.Stat.ROCKS_SHOT];
			// No shots since the goal began counts as not met, which also keeps the division below
			// away from zero.
			if(accShot <= 0)
			{
				goalState = false;
			}
			else
			{
				int accHit 	= SaveData.instance.CurrentProfile().GetStat((int)Profile.Stat.ROCKS_HIT) - GlobalObj.instance.initStats[(int)Profile.Stat.ROCKS_HIT];
				// Accuracy as a whole percentage: 6 hits from 8 shots gives 75.
				float acc 	= 100.0f * accHit / accShot;
				
				int accInt 	= UnityBuiltins.parseInt(acc);
				
				goalState = GlobalObj.StarCompare(accInt, data.equation, data.count);
			}
		}
		else
		{
			// Any other star type always reads as not met.
			goalState = false;
		}
		
		return goalState;
	}
	
	public virtual string GetGoalString()
	{
		return GlobalObj.GetGoalString(currentGoal, 0, true, lastGoalSeconds);
	}
	
	public virtual Color GetGoalColor()
	{
		return currentGoal.color;
	}
	
	/// <summary>
	/// Progress through the current day only: seconds elapsed today mapped between minTime and
	/// maxTime, clamped to 0..1 by InverseLerp.
	/// </summary>
	public virtual float GetAssautTimeFactor(float minTime, float maxTime)
	{
		return Mathf.InverseLerp(minTime, maxTime, ConstData.instance.endlessAssaultMaxDayTime - playTime);
	}

	/// <summary>
	/// Same mapping over total seconds played across days: the day length times the day counter
	/// plus the seconds elapsed today. With a 300 s day, a day counter of 1 and 100 s elapsed, the
	/// total is 400.
	/// </summary>
	public virtual float GetTimeFactor(float minTime, float maxTime)
	{
		return Mathf.InverseLerp(minTime, maxTime, ConstData.instance.endlessAssaultMaxDayTime * GlobalObj.instance.endlessAssaultDay + (ConstData.instance.endlessAssaultMaxDayTime - playTime));
	}

	public virtual float CurrentAssaultTimeFactor()
	{
		// Fraction of today already played: 0 at the start of the day and 1 once playTime reaches
		// 0.
		return Mathf.Clamp01(1.0f - playTime / ConstData.instance.endlessAssaultMaxDayTime);
	}

	/// <summary>
	/// Skill is the total-time factor scaled by a multiplier that moves from levelSkillMult.x to
	/// levelSkillMult.y over the day. For example, a time factor of 0.5 and a multiplier halfway
	/// between 0.5 and 1 give 0.5 * 0.75 = 0.375. Counts, delays and biases read it at the moment
	/// they are computed.
	/// </summary>
	public virtual float GetSkillFactor()
	{
		float timeFactor = GetTimeFactor(ConstData.instance.endlessData.skillTime.x, ConstData.instance.endlessData.skillTime.y);
		return timeFactor * Mathf.Lerp(ConstData.instance.endlessData.levelSkillMult.x, ConstData.instance.endlessData.levelSkillMult.y, CurrentAssaultTimeFactor());
	}
	
	public virtual IEnumerator StartAttack()
	{
		// The attack table is turned into thresholds once here; the draws below use
		// DoComputeWeightDataIndex, which does not initialise it again.
		InitWeightData(availableAttack);
		
		// The first attack is always entry 0, GROUND_VIKING_ATTACK_01.
		nextAttack = 0;
		yield return StartCoroutine(DoAttack(availableAttack[nextAttack].type));
		
		// Each attack coroutine is awaited, so attacks run one at a time until the day ends; the
		// draw is unbiased, so skill does not change which attack comes next.
		while(!AssaultEnd())
		{
			nextAttack = DoComputeWeightDataIndex(availableAttack, false);
			yield return StartCoroutine(DoAttack(availableAttack[nextAttack].type));
		}
	}

	public virtual IEnumerator DoAttack(int attackIndex)
	{
		if(AssaultEnd())
			yield break;
		
		// The int is cast back to the enum; a value with no case, such as COUNT, ends the
		// coroutine without doing anything.
		AttackType attackType = (AttackType)attackIndex;
		
		Debug.Log("LastAttack: " + attackType.ToString());
		
		switch(attackType)
		{
		case AttackType.GROUND_VIKING_ATTACK_01:
			yield return StartCoroutine(GROUND_VIKING_ATTACK_01());
			break;
			
		case AttackType.GROUND_VIKING_BURST_01:
			yield return StartCoroutine(GROUND_VIKING_BURST_01());
			break;
			
		case AttackType.GROUND_VIKING_BURST_02:
			yield return StartCoroutine(GROUND_VIKING_BURST_02());
			break;

		case AttackType.GROUND_VIKING_BURST_03:
			yield return StartCoroutine(GROUND_VIKING_BURST_03());
			break;

		case AttackType.GROUND_VIKING_BURST_04:
			yield return StartCoroutine(GROUND_VIKING_BURST_04());
			break;

		case AttackType.CAMOUFLAGE_VIKING_ATTACK_01:
			yield return StartCoroutine(CAMOUFLAGE_VIKING_ATTACK_01());
			break;
			
		case AttackType.NINJA_VIKING_ATTACK_01:
			yield return StartCoroutine(NINJA_VIKING_ATTACK_01());
			break;
			
		case AttackType.NINJA_VIKING_ATTACK_02:
			yield return StartCoroutine(NINJA_VIKING_ATTACK_02());
			break;
			
		case AttackType.NINJA_VIKING_ATTACK_03:
			yield return StartCoroutine(NINJA_VIKING_ATTACK_03());
			break;
			
		case AttackType.SHIELD_ATTACK_01:
			yield return StartCoroutine(SHIELD_ATTACK_01());
			break;
			
		case AttackType.AIRBORNE_ATTACK_01:
			yield return StartCoroutine(AIRBORNE_ATTACK_01());
			break;
			
		case AttackType.TOWER_ATTACK_01:
			yield return StartCoroutine(TOWER_ATTACK_01());
			break;
			
		case AttackType.VEHICLE_ATTACK_01:
			yield return StartCoroutine(VEHICLE_ATTACK_01());
			break;
		
		case AttackType.VEHICLE_ATTACK_02:
			yield return StartCoroutine(VEHICLE_ATTACK_02());
			break;
		
		case AttackType.VEHICLE_ATTACK_03:
			yield return StartCoroutine(VEHICLE_ATTACK_03());
			break;
		}
	}
	
	public virtual IEnumerator GROUND_VIKING_ATTACK_01()
	{
		float duration = 30.0f;
		
		float factor = GetSkillFactor();
		
		// Counts grow with skill except weak warriors, which fade out: at skill 0.4 this sets up
		// 26 fast, 14 regular, 9 strong and 3 weak warriors over the 30 s.
		int fastWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(20, 35, factor));
		int regularWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(10, 20, factor));
		int strongWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(5, 15, factor));
		int weakWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(5, 0, factor));
		
		// Up to two layers from this list are applied before the warriors are set up and lifted by
		// RestoreSubAttack after the wait.
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.WINDY,
			SubAttack.CAMOUFLAGE,
			SubAttack.CATAPULT_SUPPORT,
			SubAttack.BOMBER_SUPPORT,
			SubAttack.GIANT_SUPPORT,
			SubAttack.RAM_SUPPORT
		}, duration);
		
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, fastWarriorCount, duration, 1, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, regularWarriorCount, duration, 1, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, strongWarriorCount, duration, 1, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR, weakWarriorCount, duration, 1, false)
		});
		
		// The wait gets the duration and a threat target of Lerp(10, 25, skill), which is 16 at
		// skill 0.4.
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(duration, Skill2TargetThreat(factor)));
		
		RestoreSubAttack(subAttack);
	}
	
	public virtual IEnumerator GROUND_VIKING_BURST_01()
	{
		float factor = GetSkillFactor();
		
		int fastWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(5, 10, factor));
		int regularWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(3, 8, factor));
		int strongWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(2, 6, factor));
		int weakWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(5, 0, factor));
		
		// Duration is 0.1 s per warrior: 15 warriors and 1.5 s at skill 0, 24 warriors and 2.4 s
		// at skill 1.
		float duration = (fastWarriorCount + regularWarriorCount + strongWarriorCount + weakWarriorCount) * 0.1f;

		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, fastWarriorCount, duration, 1, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, regularWarriorCount, duration, 1, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, strongWarriorCount, duration, 1, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR, weakWarriorCount, duration, 1, false)
		});
		
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.WINDY
		}, duration);
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(duration, Skill2TargetThreat(factor)));
		
		RestoreSubAttack(subAttack);
	}
	
	public virtual IEnumerator GROUND_VIKING_BURST_02()
	{
		float factor = GetSkillFactor();
		
		int warriorCount = UnityBuiltins.parseInt(Mathf.Lerp(6, 12, factor));
		
		// Range warriors only, 6 at skill 0 and 12 at skill 1, spawned over 0.6 to 1.2 s; the
		// layers may add wind or a ninja spawn pattern.
		float duration = warriorCount * 0.1f;
		
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, warriorCount, duration, 1, false)
		});
		
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.WINDY,
			SubAttack.NINJA
		}, duration);
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(duration, Skill2TargetThreat(factor)));
		
		RestoreSubAttack(subAttack);
	}
	
	public virtual IEnumerator GROUND_VIKING_BURST_03()
	{
		float factor = GetSkillFactor();
		
		VikingSpawnPoint.VikingType ram1, ram2, ram3, ram4;
		
		int ram1Count = UnityBuiltins.parseInt(Mathf.Lerp(5, 8, factor));
		int ram2Count = UnityBuiltins.parseInt(Mathf.Lerp(3, 5, factor));
		int ram3Count = UnityBuiltins.parseInt(Mathf.Lerp(2, 4, factor));
		int ram4Count = UnityBuiltins.parseInt(Mathf.Lerp(0, 2, factor));

		// Crew weights are themselves skill-biased draws: weak crews range from 2 down to 0.01 and
		// drift low as skill rises, strong crews range from 1 to 2 and drift high, while regular
		// and fast stay at 1.
		WeightData[] vikingCandidate = new WeightData[]{
			new WeightData((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR, BiasedRandom(2, 0.01f)),
			new WeightData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, BiasedRandom(1, 2)),
			new WeightData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, BiasedRandom(1, 1)),
			new WeightData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, BiasedRandom(1, 1)),
		};

		InitWeightData(vikingCandidate);

		// The table was just initialised, so each ram's crew is drawn with
		// DoComputeWeightDataIndex; the biased draw favours the earlier entries as skill rises.
		ram1 = (VikingSpawnPoint.VikingType)vikingCandidate[DoComputeWeightDataIndex(vikingCandidate, true)].type;
		ram2 = (VikingSpawnPoint.VikingType)vikingCandidate[DoComputeWeightDataIndex(vikingCandidate, true)].type;
		ram3 = (VikingSpawnPoint.VikingType)vikingCandidate[DoComputeWeightDataIndex(vikingCandidate, true)].type;
		ram4 = (VikingSpawnPoint.VikingType)vikingCandidate[DoComputeWeightDataIndex(vikingCandidate, true)].type;
		
		// Duration is 0.25 s per ram over the first three ram counts: 5 + 3 + 2 = 10 rams and 2.5
		// s at skill 0, 8 + 5 + 4 = 17 and 4.25 s at skill 1.
		float duration = (ram1Count + ram2Count + ram3Count) * 0.25f;
		
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RAM_01, ram1Count, duration, 1, false, (int)ram1),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RAM_02, ram2Count, duration, 1, false, (int)ram2),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RAM_03, ram3Count, duration, 1, false, (int)ram3),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RAM_04, ram4Count, duration, 1, false, (int)ram4),
		});
		
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.WINDY
		}, duration);
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(duration, Skill2TargetThreat(factor)));
		
		RestoreSubAttack(subAttack);
	}
	
	public virtual IEnumerator GROUND_VIKING_BURST_04()
	{
		float factor = GetSkillFactor();
		
		int largeWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(3, 7, factor));
		
		// Half a second per large viking: 3 vikings and 1.5 s at skill 0, 7 and 3.5 s at skill 1.
		float duration = largeWarriorCount * 0.5f;
		
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.LARGE_VIKING, largeWarriorCount, duration, 1, false)
		});
		
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.WINDY
		}, duration);
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(duration, Skill2TargetThreat(factor)));
		
		RestoreSubAttack(subAttack);
	}
	
	public virtual IEnumerator CAMOUFLAGE_VIKING_ATTACK_01()
	{
		float factor = GetSkillFactor();
		
		// From 8 range warriors at skill 0 up to 15 at skill 1, all sent within 1.5 s while
		// camouflage runs with a counter of 1.
		int warriorCount = (int)Mathf.Lerp(8, 15, factor);
		
		EnableCamouflage(1);
		
		float duration = 1.5f;
		
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, warriorCount, duration, 1, false)
		});
		
		// Camouflage stays on for this wait, which is given 5 s and the skill threat target, and
		// is switched off afterwards.
		yield return StartCoroutine(SceneDefs.instance.WaitForSecondsOrThreatLEqual(5.0f, Skill2TargetThreat(factor)));
		DisableCamouflage();
	}
	
	/// <summary>
	/// Runs the mixed burst from randomly drawn spawn positions, then puts the spawn positions
	/// back.
	/// </summary>
	public virtual IEnumerator NINJA_VIKING_ATTACK_01()
	{
		SetRandomSpawnPos();
		
		yield return StartCoroutine(NINJA_VIKING_BURST_ATTACK_MIX());
		
		RestoreSpawnPos();
	}
	
	/// <summary>
	/// Runs the mixed burst with spawn positions taken in sequence, then puts the spawn positions
	/// back.
	/// </summary>
	public virtual IEnumerator NINJA_VIKING_ATTACK_02()
	{
		SetSequenceSpawnPos();
		
		yield return StartCoroutine(NINJA_VIKING_BURST_ATTACK_MIX());
		
		RestoreSpawnPos();
	}
	
	/// <summary>
	/// Same counts and 0.1 s per warrior as GROUND_VIKING_BURST_01 but without layers; the spawn
	/// pattern comes from the caller.
	/// </summary>
	public virtual IEnumerator NINJA_VIKING_BURST_ATTACK_MIX()
	{
		float factor = GetSkillFactor();
		
		int fastWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(5, 10, factor));
		int regularWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(3, 8, factor));
		int strongWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(2, 6, factor));
		int weakWarriorCount = UnityBuiltins.parseInt(Mathf.Lerp(5, 0, factor));
		
		float duration = (fastWarriorCount + regularWarriorCount + strongWarriorCount + weakWarriorCount) * 0.1f;
		
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, fastWarriorCount, duration, 1, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, regularWarriorCount, duration, 1, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, strongWarriorCount, duration, 1, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR, weakWarriorCount, duration, 1, false)
		});
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(duration, Skill2TargetThreat(factor)));
	}
	
	/// <summary>
	/// Sends one burst from a single position, the second spawn position when there is more than
	/// one.
	/// </summary>
	public virtual IEnumerator NINJA_VIKING_ATTACK_03()
	{
		SetNearSpawnPos();
		
		yield return StartCoroutine(NINJA_VIKING_BURST_ATTACK());
		
		RestoreSpawnPos();
	}
	
	public virtual IEnumerator NINJA_VIKING_BURST_ATTACK()
	{
		SpawnWeightData[] candidate = new SpawnWeightData[]{
			new SpawnWeightData((int)VikingSpawnPoint.VikingType.BOMB_WEAK_WARRIOR, 0.5f,  4,  8),
			new SpawnWeightData((int)VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR, 0.75f,  4,  8),
			new SpawnWeightData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 1.5f,  5, 10),
			new SpawnWeightData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 2f,  6, 12)
        };
		
		// One type is drawn with a skill-biased pick; the cast holds because every candidate is a
		// SpawnWeightData, and null comes back only for an empty array.
		SpawnWeightData data = (SpawnWeightData)ComputeWeightData(candidate);
		if(data == null)
			yield break;
		
		float duration = 1.5f;
		
		// The count is BiasedRandom(minCount, maxCount): fast warriors give 6 to 12, drifting
		// toward 12 as skill rises.
		VikingSpawnPoint.instance.SetupPrefabsEx(new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData(data.type, UnityBuiltins.parseInt(BiasedRandom(data.minCount, data.maxCount)), duration, 1, false)
		});
		
		yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(duration, Skill2TargetThreat()));
	}
	
	public virtual IEnumerator SHIELD_ATTACK_01()
	{
		WeightData[] vikingCandidate = new WeightData[]{
			new WeightData((int)VikingSpawnPoint.VikingType.BOMB_WEAK_WARRIOR, 0.25f),
			new WeightData((int)VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR, 0.25f),
			new WeightData((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR, 1f),
			new WeightData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 1.5f),
			new WeightData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, 2f),
			new WeightData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, 2f),
			new WeightData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 2f)
		};
		
		WeightData[] vehicleCandidate = new WeightData[]{
			new WeightData((int)VikingSpawnPoint.VehicleType.TOWER_MID_WEAK, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.CATAPULT, 1f),
			new WeightData((int)VikingSpawnPoint.VehicleType.RAM_4, 1.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.RAM_3, 2f)
		};
		
		// BiasedRandom(1, 4) yields 1 to 4, leaning to 4 with skill; the clamp caps it at 3
		// vehicles.
		int vehicleCount = Mathf.Clamp(UnityBuiltins.parseInt(BiasedRandom(1,4)), 1, 3);
		
		// Delay between vehicles is 4 to 7 s; with min 7 and max 4 the skill bias pulls it toward
		// 4, so higher skill shortens it.
		float vehicleDelay = BiasedRandom(7, 4);
		
		InitWeightData(vehicleCandidate);
		InitWeightData(vikingCandidate);
		
		// Layers are timed for the whole sequence, vehicle count times delay, for example 3 * 5 =
		// 15 s.
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.WINDY,
			SubAttack.CATAPULT_SUPPORT,
			SubAttack.AIRBORNE_SUPPORT,
			SubAttack.RAM_SUPPORT,
			SubAttack.GROUND_SUPPORT,
			SubAttack.RANGE_SUPPORT,
			SubAttack.GIANT_SUPPORT
		}, vehicleCount * vehicleDelay);
		
		for(int i = 0; i < vehicleCount; i++)
		{
			
			// Each vehicle carries a bunch of three vikings drawn independently from the
			// initialised candidate table.
			VikingSpawnPoint.VikingType[] bunch = new VikingSpawnPoint.VikingType[3];
			
			for(int j = 0; j < bunch.Length; j++)
				bunch[j] = (VikingSpawnPoint.VikingType)vikingCandidate[DoComputeWeightDataIndex(vikingCandidate, true)].type;
			
			ShieldSpawn((VikingSpawnPoint.VehicleType)vehicleCandidate[DoComputeWeightDataIndex(vehicleCandidate, true)].type, bunch);
			
			yield return StartCoroutine(SceneDefs.instance.WaitForThreatLEqual(vehicleDelay, Skill2TargetThreat()));
		}
		
		RestoreSubAttack(subAttack);
	}
	
	public virtual IEnumerator AIRBORNE_ATTACK_01()
	{
		float factor = GetSkillFactor();
		
		float duration = Random.Range(20.0f, 40.0f);
		
		float minTime = Mathf.Lerp(1.5f, 0.25f, factor);
		float maxTime = Mathf.Lerp(2.5f, 1.5f, factor);
		
		// The count is the duration over the mean interval, then halved because two types share
		// it: at skill 0.5 the interval runs 0.875 to 2 s with a mean of 1.4375, so 30 s gives 20
		// and then 10 of each type.
		int warriorCount = (int)(duration / ((minTime + maxTime) * 0.5f));
		
		Debug.Log("AIRBORNE_ATTACK_01. Skill " + factor + " airbornaWarriorCount: " + warriorCount + " Duration: " + duration);
		
		warriorCount = (int)(warriorCount * 0.5f);
		
		// Unlike the bursts, this uses SetupPrefabs with a min and max interval rather than
		// SetupPrefabsEx with a duration.
		VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]{
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BOMB_FAST_WARRIOR, warriorCount, minTime, maxTime, false),
			new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.GIANT_WARRIOR, warriorCount, minTime, maxTime, false)
		});
		
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.WINDY,
			SubAttack.CATAPULT_SUPPORT,
			SubAttack.ADVANCED_PROJECTILE,
			SubAttack.BOMBER_SUPPORT,
			SubAttack.RAM_SUPPORT,
			SubAttack.GROUND_SUPPORT,
			SubAttack.RANGE_SUPPORT,
			SubAttack.GIANT_SUPPORT
		}, duration);
		
		yield return StartCoroutine(WaitForThreatLEqual(duration, Skill2TargetThreat(factor)));
		RestoreSubAttack(subAttack);
	}
	
	public virtual IEnumerator TOWER_ATTACK_01()
	{
		SubAttack[] subAttack = null;
		
		// Three weak mid towers, one after another.
		VikingSpawnPoint.VehicleType[] vehicleList = new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.TOWER_MID_WEAK, VikingSpawnPoint.VehicleType.TOWER_MID_WEAK, VikingSpawnPoint.VehicleType.TOWER_MID_WEAK};
		
		float vehicleSpawnDelay = 25;
		
		// Large-viking spawning stays on for all three towers and is switched off at the end.
		InitPusherSpawn();
		
		for(int i = 0; i < vehicleList.Length; i++)
		{
			float timeDelta = vehicleSpawnDelay;
			
			Vehicle vehicle = VikingSpawnPoint.instance.SpawnVehicle((int)vehicleList[i]);
			
			// Each tower gets its own fresh set of layers with no duration, so support spawners
			// get a count of -1; the layers are lifted when that tower is done.
			subAttack = ComputeSubAttack(new SubAttack[]{
				SubAttack.WINDY,
				SubAttack.AIRBORNE_SUPPORT,
				SubAttack.BOMBER_SUPPORT,
				SubAttack.RAM_SUPPORT,
				SubAttack.GROUND_SUPPORT,
				SubAttack.RANGE_SUPPORT,
			}, -1);
			
			// A tower phase ends when the tower is gone or destroyed, after 25 s, or when the
			// assault ends.
			while(vehicle != null && !vehicle.IsDestroyed())
			{
				timeDelta -= Time.deltaTime;
				
				if(timeDelta <= 0)
				{
					break;
				}
				
				yield return 0;
				
				// Assault ends, break
				if(AssaultEnd())
				{
					break;
				}
			}
			
			RestoreSubAttack(subAttack);
		}
		
		DisablePusherSpawn();
	}
	
	public virtual IEnumerator VEHICLE_ATTACK_01()
	{
		// One large vehicle with a set of layers that lasts as long as the vehicle; the layers get
		// no duration.
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.WINDY,
			SubAttack.AIRBORNE_SUPPORT,
			SubAttack.BOMBER_SUPPORT,
			SubAttack.RAM_SUPPORT,
			SubAttack.GROUND_SUPPORT,
			SubAttack.RANGE_SUPPORT,
			SubAttack.GROUND_BURST_SUPPORT,
			SubAttack.RANGE_BURST_SUPPORT,
			SubAttack.AIRBORNE_BURST_SUPPORT
		}, -1);
		
		yield return StartCoroutine(VEHICLE_ATTACK_AUX());
		
		RestoreSubAttack(subAttack);
	}
	
	public virtual IEnumerator VEHICLE_ATTACK_02()
	{
		// The wind intro sequence is set directly, so WINDY is left out of the layer list, and
		// RestoreWind undoes it after the vehicle.
		SetupWindIntroAttack();
		
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.AIRBORNE_SUPPORT,
			SubAttack.BOMBER_SUPPORT,
			SubAttack.RAM_SUPPORT,
			SubAttack.GROUND_SUPPORT,
			SubAttack.RANGE_SUPPORT
		}, -1);
		
		yield return StartCoroutine(VEHICLE_ATTACK_AUX());
		
		RestoreWind();
		
		RestoreSubAttack(subAttack);
	}
	
	public virtual IEnumerator VEHICLE_ATTACK_AUX()
	{
		WeightData[] vehicleCandidate = new WeightData[]{
			new WeightData((int)VikingSpawnPoint.VehicleType.RAM_2, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.BARNACLE, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.RAM_1, 1.0f),
			new WeightData((int)VikingSpawnPoint.VehicleType.TIME_TRAVELER, 1.0f),
			new WeightData((int)VikingSpawnPoint.VehicleType.VIKING_SLED_SKELETON_CREW, 1.0f),
			new WeightData((int)VikingSpawnPoint.VehicleType.SHIP_2, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.SHIP_3, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.SHIP_4, 1.0f),
			new WeightData((int)VikingSpawnPoint.VehicleType.GREAT_SHIP, 1.0f),
			new WeightData((int)VikingSpawnPoint.VehicleType.VIKING_WAR_ROOM_1, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.VIKING_WAR_ROOM_2, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.TOWER_MID_MEGA, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.VIKING_TANK_1, 1.0f),
			new WeightData((int)VikingSpawnPoint.VehicleType.VIKING_TANK_2, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.SHIP_1, 0.5f),
			new WeightData((int)VikingSpawnPoint.VehicleType.RAM_5, 0.5f),
		};
		
		int i;
		
		bool validVehicle = false;
		
		// A biased pick, then a forward search that wraps at the end: if entry 14 is picked and
		// its prefab is not valid, 15 and then 0 are tried, at most one pass over all 16 entries.
		int selectedVehicleIndex = ComputeWeightDataIndex(vehicleCandidate, true);
		
		for(i = 0; i < vehicleCandidate.Length; i++)
		{
			if(VikingSpawnPoint.instance.ValidVehiclePrefab(vehicleCandidate[selectedVehicleIndex].type))
			{
				validVehicle = true;
				break;
			}
			
			selectedVehicleIndex++;
			
			if(selectedVehicleIndex >= vehicleCandidate.Length)
				selectedVehicleIndex = 0;
		}
		
		// With no valid prefab the coroutine ends before large vikings are enabled, so there is
		// nothing to undo.
		if(!validVehicle)
			yield break;
		
		InitPusherSpawn();
		
		Vehicle vehicle = VikingSpawnPoint.instance.SpawnVehicle(vehicleCandidate[selectedVehicleIndex].type);
		
		if(vehicle)
		{
			WeightData[] crewType = new WeightData[]{
				new WeightData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 2.0f),
				new WeightData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, 2.0f),
				new WeightData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, 2.0f),
				new WeightData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 1.5f),
				new WeightData((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR, 0.5f)
			};
			
			int t = vehicleCandidate[selectedVehicleIndex].type;
			
			// Only these vehicle types get a crew type, drawn unbiased from crewType.
			if(t == (int)VikingSpawnPoint.VehicleType.RAM_1 ||
			   t == (int)VikingSpawnPoint.VehicleType.TIME_TRAVELER ||
				t == (int)VikingSpawnPoint.VehicleType.VIKING_WAR_ROOM_1 ||
				t == (int)VikingSpawnPoint.VehicleType.VIKING_WAR_ROOM_2 ||
				t == (int)VikingSpawnPoint.VehicleType.TOWER_MID_MEGA || 
				t == (int)VikingSpawnPoint.VehicleType.VIKING_TANK_1 ||
				t == (int)VikingSpawnPoint.VehicleType.VIKING_TANK_2 ||
				t == (int)VikingSpawnPoint.VehicleType.SHIP_1 ||
				t == (int)VikingSpawnPoint.VehicleType.RAM_5)
			{
				vehicle.crewType = (VikingSpawnPoint.VikingType)ComputeWeightData(crewType, false).type;
			}
		}
		
		// Waits one frame at a time until the vehicle is gone or destroyed or the assault ends,
		// then switches large-viking spawning off again.
		while(vehicle != null && !vehicle.IsDestroyed())
		{
			yield return null;
			
			// Assault ends, break
			if(AssaultEnd())
			{
				break;
			}
		}
		
		DisablePusherSpawn();
	}
	
	public virtual IEnumerator VEHICLE_ATTACK_03()
	{
		// Catapult vehicles from VehicleSpawner under the wind intro sequence; wind and layers are
		// restored in the same order as in VEHICLE_ATTACK_02.
		SetupWindIntroAttack();
		
		SubAttack[] subAttack = ComputeSubAttack(new SubAttack[]{
			SubAttack.AIRBORNE_SUPPORT,
			SubAttack.BOMBER_SUPPORT,
			SubAttack.RAM_SUPPORT,
			SubAttack.GROUND_SUPPORT,
			SubAttack.RANGE_SUPPORT
		}, -1);
		
		yield return StartCoroutine(VehicleSpawner(new VikingSpawnPoint.VehicleType[]{VikingSpawnPoint.VehicleType.CATAPULT}, 25, 10, 10));
		
		RestoreWind();
		
		RestoreSubAttack(subAttack);
	}
	
	/// <summary>
	/// Turns raw weights into descending thresholds in place: each entry becomes 1 minus the
	/// normalised weights up to and including it, so weights 2, 1 and 1 (total 4) become 0.5, 0.25
	/// and 0. The last threshold is never read by DoComputeWeightDataIndex, so rounding there does
	/// no harm. A second run would treat thresholds as weights, so callers initialise each array
	/// once. An all-zero table divides 0 by 0 and every draw falls through to the last entry.
	/// </summary>
	public virtual void InitWeightData(WeightData[] data)
	{
		if(data.Length <= 0)
			return;
		
		int i;
		
		float total = 0;
		for(i = 0; i < data.Length; i++)
		{
			total += data[i].weight;
		}
		
		float last = 1.0f;
		
		for(i = 0; i < data.Length; i++)
		{
			data[i].weight = data[i].weight / total;
			last -= data[i].weight;
			data[i].weight = last;
		}
	}
	
	// index: -1. no prefab
	public virtual WeightData ComputeWeightData(WeightData[] data)
	{
		// Biased by default.
		return ComputeWeightData(data, true);
	}
	
	public virtual WeightData ComputeWeightData(WeightData[] data, bool biased)
	{
		int index = ComputeWeightDataIndex(data, biased);
		return index < 0 ? null : data[index];
	}
	
	/// <summary>
	/// Initialises and draws in one step, so it suits only a freshly built table; an array already
	/// initialised goes through DoComputeWeightDataIndex. Returns -1 for an empty array.
	/// </summary>
	public virtual int ComputeWeightDataIndex(WeightData[] data, bool biased)
	{
		if(data.Length <= 0)
			return -1;
		
		InitWeightData(data);
		
		return DoComputeWeightDataIndex(data, biased);
	}

	/// <summary>
	/// Returns the first entry whose threshold the draw reaches, which gives each entry a chance
	/// equal to its share of the weight. With thresholds 0.5, 0.25 and 0, a draw of 0.6 picks 0,
	/// 0.3 picks 1 and 0.1 picks 2. The biased draw is 1 minus a skill-skewed value, so it sits
	/// near 1 at high skill and favours the first entries. An empty array returns -1.
	/// </summary>
	public virtual int DoComputeWeightDataIndex(WeightData[] data, bool biased)
	{
		float v			= biased ? BiasedRandom(0, 1) : Random.Range(0.0f, 1.0f);
		
		for(int i = 0; i < data.Length - 1; i++)
		{
			if(v >= data[i].weight)
			{
				return i;
			}
		}
		
		return data.Length - 1;
	}

	public virtual SubAttack[] ComputeSubAttackCandidate(SubAttack[] candidates)
	{
		// How many layers: BiasedRandom(0, 3) truncated, capped by the candidate count and then at
		// 2. At skill 0 the draw is uniform, so none, one and two layers each come up about a
		// third of the time; higher skill pushes it toward two.
		int n = (int)Mathf.Min(BiasedRandom(0, 3), candidates.Length);
		
		n = Mathf.Clamp(n, 0, 2);
		
		if(n <= 0)
			return null;
		
		SubAttack[] s = new SubAttack[n];
		
		int i;
		
		// All subattack available, include all of them.
		if(n >= candidates.Length)
		{
			for(i = 0; i < s.Length; i++)
				s[i] = candidates[i];
		}
		else
		{
			int j;
			
			// unique
			for(i = 0; i < s.Length; i++)
			{
				// Starts at a random candidate and steps forward, wrapping, until it finds one not
				// yet chosen; with distinct candidates and n below their count a free one always
				// exists.
				int s0	= Random.Range(0, candidates.Length);
				
				while(true)
				{
					bool dupli = false;
					
					for(j = 0; j < i; j++)
					{
						if(s[j] == candidates[s0])
						{
							s0++;
							if(s0 >= candidates.Length)
								s0 = 0;
							
							dupli = true;
							break;
						}
					}
					
					if(!dupli)
					{
						break;
					}
				}
				
				s[i] = candidates[s0];
			}
		}
		
		return s;
	}
	
	/// <summary>
	/// Applies each chosen layer and returns the array the caller later hands to RestoreSubAttack;
	/// null means no layer. A duration of 0 or less gives the support spawners a count of -1.
	/// </summary>
	public virtual SubAttack[] ComputeSubAttack(SubAttack[] candidates, float duration)
	{
		SubAttack[] s = null;
		
		s = ComputeSubAttackCandidate(candidates);
		
		if(s == null)
		{
			Debug.Log("No sub-attack");
			return null;
		}
		
		int i;
		
		for(i = 0; i < s.Length; i++)
		{
			Debug.Log("SubAttack: " + s[i].ToString());
			
			switch(s[i])
			{
			case SubAttack.NONE:
				continue;
				
			case SubAttack.WINDY:
				SetupWindyAttack();
				break;
				
			case SubAttack.NINJA:
				SetNinjaAttack();
				break;
				
			case SubAttack.NINJA_RANDOM:
				SetRandomSpawnPos();
				break;
				
			case SubAttack.NINJA_SEQUENCE:
				SetSequenceSpawnPos();
				break;
				
			case SubAttack.NINJA_NEAR:
				SetNearSpawnPos();
				break;
				
			case SubAttack.CAMOUFLAGE:
				SetupCamouflagedSubAttack();
				break;
				
			case SubAttack.ADVANCED_PROJECTILE:
				SetupEnemyRockList();
				break;
				
			case SubAttack.CATAPULT_SUPPORT:
				SetupCatapultAttack();
				break;
			
			case SubAttack.BOMBER_SUPPORT:
				BombWarriorSpawn(true, duration);
				break;
			
			case SubAttack.RAM_SUPPORT:
				RamSpawn(true, duration);
				break;
			
			case SubAttack.AIRBORNE_SUPPORT:
				// Support kinds with a burst variant go either way with even odds; when the burst
				// is chosen the entry is rewritten so RestoreSubAttack aborts the burst instead of
				// switching off a spawner.
				if(Random.Range(0.0f, 1.0f) > 0.5f)
				{
					s[i] = SubAttack.AIRBORNE_BURST_SUPPORT;
					DoAirborneBurstSubAttack(duration);
				}
				else
				{
					AirborneSpawn(true, duration);
				}
				break;
			
			case SubAttack.GROUND_SUPPORT:
				
				if(Random.Range(0.0f, 1.0f) > 0.5f)
				{
					s[i] = SubAttack.GROUND_BURST_SUPPORT;
					DoGroundBurstSubAttack(duration);
				}
				else
				{
					GroundWarriorSpawn(true, duration);
				}
				break;
			
			case SubAttack.RANGE_SUPPORT:
				
				if(Random.Range(0.0f, 1.0f) > 0.5f)
				{
					s[i] = SubAttack.RANGE_BURST_SUPPORT;
					DoRangeBurstSubAttack(duration);
				}
				else
				{
					RangeWarriorSpawn(true, duration);
				}
				break;
			
			case SubAttack.GIANT_SUPPORT:
				LargeVikingSpawn(true, duration);
				break;
			}
		}
		
		return s;
	}
	
	/// <summary>
	/// Undoes each layer by its kind: every ninja variant resets the spawn positions, support
	/// spawners are switched off and burst kinds abort the current burst slot. Accepts the null
	/// that ComputeSubAttack returns when no layer was chosen.
	/// </summary>
	public virtual void RestoreSubAttack(SubAttack[] subAttack)
	{
		if(subAttack == null)
			return;
		
		int i;
		
		for(i = 0; i < subAttack.Length; i++)
		{
			switch(subAttack[i])
			{
			case SubAttack.WINDY:
				RestoreWind();
				break;
			case SubAttack.NINJA:
			case SubAttack.NINJA_RANDOM:
			case SubAttack.NINJA_SEQUENCE:
			case SubAttack.NINJA_NEAR:
				RestoreSpawnPos();
				break;
				
			case SubAttack.CAMOUFLAGE:
				DisableCamouflage();
				break;
				
			case SubAttack.ADVANCED_PROJECTILE:
				RestoreEnemyRockList();
				break;
				
			case SubAttack.BOMBER_SUPPORT:
				BombWarriorSpawn(false, -1);
				break;
			
			case SubAttack.AIRBORNE_SUPPORT:
				AirborneSpawn(false, -1);
				break;
				
			case SubAttack.RAM_SUPPORT:
				RamSpawn(false, -1);
				break;
			
			case SubAttack.GROUND_SUPPORT:
				GroundWarriorSpawn(false, -1);
				break;
			
			case SubAttack.RANGE_SUPPORT:
				RangeWarriorSpawn(false, -1);
				break;
			
			case SubAttack.GIANT_SUPPORT:
				LargeVikingSpawn(false, -1);
				break;
				
			case SubAttack.GROUND_BURST_SUPPORT:
			case SubAttack.RANGE_BURST_SUPPORT:
			case SubAttack.AIRBORNE_BURST_SUPPORT:

				AbortBurstAttack();
				break;
			}
		}
	}
	
	public virtual void SetupEnemyRockList()
	{
		float factor = GetSkillFactor();
		
		float targetFactor = Random.Range(0.0f, 1.0f);
		
		// A draw below 0.30 sets a hive-only list; otherwise rocks, hives and bombs are set as a
		// list to pick from at random.
		if(targetFactor < 0.15f)
		{
			VikingSpawnPoint.instance.SetAirborneRockDataList(new VikingSpawnPoint.AirborneRockData[]{
				new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_HIVE, -1, -1, 0),
			}, ListChangeMode.NO_CHANGE);
		}
		else if(targetFactor < 0.30f)
		{
			VikingSpawnPoint.instance.SetAirborneRockDataList(new VikingSpawnPoint.AirborneRockData[]{
				new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_HIVE, -1, -1, 0),
			}, ListChangeMode.NO_CHANGE);
		}
		else
		{
			VikingSpawnPoint.instance.SetAirborneRockDataList(new VikingSpawnPoint.AirborneRockData[]{
				new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK, 1, 1, 0.2f),
				new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_HIVE, 1, 1, 0.1f),
				new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_BOMB, 1, 1, 0.1f),
			}, ListChangeMode.RANDOM_FROM_LIST);
		}
	}
	
	public virtual void RestoreEnemyRockList()
	{
		// Back to plain airborne rocks only.
		VikingSpawnPoint.instance.SetAirborneRockDataList(new VikingSpawnPoint.AirborneRockData[]{
			new VikingSpawnPoint.AirborneRockData(VikingSpawnPoint.AirborneProjectile.AIRBORNE_ROCK, 1, 1, 0.33f),
		}, ListChangeMode.NO_CHANGE);
	}

	public virtual float BiasedRandom(float min, float max)
	{
		return BiasedRandom(min, max, GetSkillFactor());
	}

	/// <summary>
	/// Draws uniformly, blends toward the fifth power by factor, which pulls the value toward 0,
	/// and maps 0 to max and 1 to min, so higher skill leans toward max. With min 3, max 7, factor
	/// 1 and a draw of 0.5, the fifth power is 0.03125 and the result 6.875; at factor 0 the same
	/// draw gives 5. Callers pass min above max to lean toward the smaller number instead.
	/// </summary>
	public virtual float BiasedRandom(float min, float max, float factor)
	{
		float v = Random.Range(0.0f,1.0f);
		
		v = Mathf.Lerp(v, Mathf.Pow(v, 5), factor);
		
		return Mathf.Lerp(max, min, v);
	}
	
	public virtual float Skill2TargetThreat()
	{
		return Skill2TargetThreat(GetSkillFactor());
	}
	
	public virtual float Skill2TargetThreat(float factor)
	{
		// Threat target from 10 at skill 0 to 25 at skill 1.
		return Mathf.Lerp(10, 25, factor);
	}
	
	// Special Attack
	public virtual bool CheckWindy(float minWindyChance, float maxWindyChance)
	{
		float factor = GetSkillFactor();
		float chance = Mathf.Lerp(minWindyChance, maxWindyChance, factor);
		
		bool r = Random.Range(0.0f, 1.0f) < chance;
		
		if(r)
			SetupWindyAttack();
		
		return r;
	}
	
	public virtual void SetupWindyAttack()
	{
		// Even odds between the intro sequence (0) and a random wind list (1).
		int r = Random.Range((int)WindyAttackType.WINDY_RAND, (int)WindyAttackType.WINDY_COUNT);
		
		switch(r)
		{
		case 0:
			SetupWindIntroAttack();
			break;
			
		default:
			SetupWindRandAttack();
			break;
			
		}
	}
	
	public virtual void SetupWindRandAttack()
	{
		WeightData[] candidate = new WeightData[]{
			new WeightData((int)WindType.TO_FORTRESS_LIGHT, 2.0f),
			new WeightData((int)WindType.FROM_FORTRESS_LIGHT, 1.5f),
			new WeightData((int)WindType.TO_FORTRESS_MEDIUM, 1.0f),
			new WeightData((int)WindType.TO_FORTRESS_HURICANE, 0.5f),
			new WeightData((int)WindType.FROM_FORTRESS_MEDIUM, 0.25f)
		};
		
		InitWeightData(candidate);
		
		// One to four wind phases, since the int Random.Range excludes its upper bound.
		int windCount = Random.Range(1, candidate.Length);
		
		WindData[] wd = new WindData[windCount];
		
		int i;
		for(i = 0; i < wd.Length; i++)
		{
			// Each phase type is a biased pick from the initialised table, favouring the entries
			// at the top as skill rises; the table is never empty, so d is never negative.
			int d = DoComputeWeightDataIndex(candidate, true);
			if(d < 0)
			{
				continue;
			}
			
			wd[i] = new WindData();
			wd[i].windType = (WindType)candidate[d].type;
			// Each phase lasts at least 3.5 to 12 s and at most 25% longer: 8 s becomes 10 s.
			wd[i].minWindTime = Random.Range(3.5f, 12.0f);
			wd[i].maxWindTime = wd[i].minWindTime * 1.25f;
		}
		
		SetWindDataList(wd, ListChangeMode.RANDOM_FROM_LIST);
	}
	
	public virtual void SetupWindIntroAttack()
	{
		// Hurricane toward the fortress for 12 s, then a soft wind for 9999 s, played in sequence.
		SetWindDataList(	new WindData[]{new WindData(WindType.TO_FORTRESS_HURICANE, 12.0f, 12.0f), new WindData(WindType.FROM_FORTRESS_SOFT, 9999.0f, 9999.0f)}, ListChangeMode.SEQUENCE);
	}
	
	public virtual void SetupCamouflagedSubAttack()
	{
		// Camouflage counter of 5, against 1 in CAMOUFLAGE_VIKING_ATTACK_01.
		EnableCamouflage(5);
	}
	
	public virtual void SetupCatapultAttack()
	{
		// One catapult with the non-fortress target of EnableCatapult.
		EnableCatapult(1);
	}
	
	public virtual void RamSpawn(bool b, float duration)
	{
		if(b)
		{
			float factor = GetSkillFactor();
			
			float min, max;
			int count;
			VikingSpawnPoint.VikingType ram, crew;
			
			// One ram type from RAM_01 to RAM_04; the int Random.Range excludes its upper bound,
			// hence the + 1.
			ram = (VikingSpawnPoint.VikingType)Random.Range((int)VikingSpawnPoint.VikingType.RAM_01, (int)VikingSpawnPoint.VikingType.RAM_04 + 1);
			
			switch(ram)
			{
			case VikingSpawnPoint.VikingType.RAM_01:
				min = Mathf.Lerp(2.0f, 1.5f, factor);
				max = Mathf.Lerp(3.0f, 2.0f, factor);
				break;
				
			case VikingSpawnPoint.VikingType.RAM_02:
				min = Mathf.Lerp(3.0f, 2.0f, factor);
				max = Mathf.Lerp(4.0f, 3.0f, factor);
				break;
				
			case VikingSpawnPoint.VikingType.RAM_03:
				min = Mathf.Lerp(4.0f, 3.0f, factor);
				max = Mathf.Lerp(5.0f, 3.5f, factor);
				break;
				
			default:
				ram = VikingSpawnPoint.VikingType.RAM_04;
				
				min = Mathf.Lerp(5.0f, 3.5f, factor);
				max = Mathf.Lerp(6.0f, 4.5f, factor);
				break;
			}
			
			// Spawn count is the duration over the mean interval: RAM_02 at skill 0.5 has 2.5 to
			// 3.5 s with a mean of 3, so 30 s gives 10; a duration of 0 or less gives -1.
			count = UnityBuiltins.parseInt(duration <= 0 ? -1 : duration / ((min + max) * 0.5f));
			
			// Crew weights are skill-biased the same way as in GROUND_VIKING_BURST_03, and one
			// crew type is drawn for the whole ram run.
			WeightData[] vikingCandidate = new WeightData[]{
				new WeightData((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR, BiasedRandom(2, 0.01f)),
				new WeightData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, BiasedRandom(1, 2)),
				new WeightData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, BiasedRandom(1, 1)),
				new WeightData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, BiasedRandom(1, 1)),
			};
			
			InitWeightData(vikingCandidate);
			
			crew = (VikingSpawnPoint.VikingType)vikingCandidate[DoComputeWeightDataIndex(vikingCandidate, true)].type;
			
			VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData((int)ram, count, min, max, false,  (int)crew)
			});
		}
		else
		{
			// Switching off covers all four ram types, whichever one was enabled.
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.RAM_01].spawnDisabled = true;
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.RAM_02].spawnDisabled = true;
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.RAM_03].spawnDisabled = true;
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.RAM_04].spawnDisabled = true;
		}
	}
	
	public virtual void AirborneSpawn(bool b, float duration)
	{
		if(b)
		{
			float factor = GetSkillFactor();
			
			float min = Mathf.Lerp(4.0f, 2.5f, factor);
			float max = Mathf.Lerp(8.0f, 4.5f, factor);
			
			// Both airborne types get the same count: at skill 0 the interval is 4 to 8 s with a
			// mean of 6, so 30 s gives 5 of each.
			int count = (int)(duration <= 0 ? -1 : duration / ((min + max) * 0.5f));
			
			VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BOMB_FAST_WARRIOR, count, min, max, false),
				new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.GIANT_WARRIOR, count, min, max, false)
			});
		}
		else
		{
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.BOMB_FAST_WARRIOR].spawnDisabled = true;
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.GIANT_WARRIOR].spawnDisabled = true;
		}
	}
	
	public virtual void GroundWarriorSpawn(bool b, float duration)
	{
		if(b)
		{
			float factor = GetSkillFactor();
			
			float min = Mathf.Lerp(3.0f, 2.0f, factor);
			float max = Mathf.Lerp(4.0f, 3.0f, factor);
			
			// Three tiers, each with its own interval and count; at skill 0 and 30 s they give 8
			// fast (mean 3.5 s), 5 regular (5.5 s) and 4 strong (7.5 s).
			int count = (int)(duration <= 0 ? -1 : duration / ((min + max) * 0.5f));
			
			float min0 = Mathf.Lerp(5.0f, 3.5f, factor);
			float max0 = Mathf.Lerp(6.0f, 4.5f, factor);
			
			int count0 = (int)(duration <= 0 ? -1 : duration / ((min0 + max0) * 0.5f));
			
			float min1 = Mathf.Lerp(7.0f, 5.0f, factor);
			float max1 = Mathf.Lerp(8.0f, 5.5f, factor);
			
			int count1 = (int)(duration <= 0 ? -1 : duration / ((min1 + max1) * 0.5f));
			
			VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, count, min, max, false),
				new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, count0, min0, max0, false),
				new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, count1, min1, max1, false)
			});
		}
		else
		{
			// Switching off also covers WEAK_WARRIOR.
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.FAST_WARRIOR].spawnDisabled = true;
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR].spawnDisabled = true;
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.STRONG_WARRIOR].spawnDisabled = true;
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.WEAK_WARRIOR].spawnDisabled = true;
		}
	}
	
	public virtual void RangeWarriorSpawn(bool b, float duration)
	{
		if(b)
		{
			float factor = GetSkillFactor();
			
			float min = Mathf.Lerp(4, 2.5f, factor);
			float max = Mathf.Lerp(5, 3, factor);
			
			// At skill 1 the interval is 2.5 to 3 s, so 30 s gives (int)(30 / 2.75) = 10.
			int count = (int)(duration <= 0 ? -1 : duration / ((min + max) * 0.5f));
			
			VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, count, min, max, false)
			});
		}
		else
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.RANGE_WARRIOR].spawnDisabled = true;
	}
	
	public virtual void LargeVikingSpawn(bool b, float duration)
	{
		if(b)
		{
			float factor = GetSkillFactor();
			
			// Min and max are equal, so the interval is fixed, from 10 s at skill 0 down to 7 s at
			// skill 1; InitPusherSpawn passes -1, which gives a count of -1.
			float min = Mathf.Lerp(10, 7, factor);
			float max = Mathf.Lerp(10, 7, factor);
			
			int count = (int)(duration <= 0 ? -1 : duration / ((min + max) * 0.5f));
			
			VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.LARGE_VIKING, count, min, max, false)
			});
		}
		else
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.LARGE_VIKING].spawnDisabled = true;
	}
	
	public virtual void BombWarriorSpawn(bool b, float duration)
	{
		if(b)
		{
			float factor = GetSkillFactor();
			
			float min = Mathf.Lerp(3, 2, factor);
			float max = Mathf.Lerp(6, 4.5f, factor);
			
			// Both bomb tiers use the same interval, 3 to 6 s at skill 0, so 30 s gives (int)(30 /
			// 4.5) = 6 of each.
			int count = (int)(duration <= 0 ? -1 : duration / ((min + max) * 0.5f));
			
			float min0 = Mathf.Lerp(3, 2, factor);
			float max0 = Mathf.Lerp(6, 4.5f, factor);
			
			int count0 = (int)(duration <= 0 ? -1 : duration / ((min0 + max0) * 0.5f));
			
			VikingSpawnPoint.instance.SetupPrefabs(new VikingSpawnPoint.PrefabSetupData[]{
				new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR, count, min, max, false),
				new VikingSpawnPoint.PrefabSetupData((int)VikingSpawnPoint.VikingType.BOMB_WEAK_WARRIOR, count0, min0, max0, false)
			});
		}
		else
		{
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR].spawnDisabled = true;
			VikingSpawnPoint.instance.prefabData[(int)VikingSpawnPoint.VikingType.BOMB_WEAK_WARRIOR].spawnDisabled = true;
		}
	}
	
	public virtual void RestoreWind()
	{
		// Soft breeze as the only entry.
		SetWindDataList(new WindData[]{new WindData(WindType.SOFT_BREEZE, 0, 0)}, ListChangeMode.NO_CHANGE);
	}
	
	public virtual void InitPusherSpawn()
	{
		// Large-viking spawning with no duration, turned on around vehicle attacks and off again
		// by DisablePusherSpawn.
		LargeVikingSpawn(true, -1);
	}
	
	public virtual void DisablePusherSpawn()
	{
		LargeVikingSpawn(false, -1);
	}

	public virtual void DoGroundBurstSubAttack(float duration)
	{
		// Burst sizes run from count to 1.5 * count; the delay range is minDelay (5 to 7) and a
		// second value also derived from count. Count 4 gives sizes 4 to 6 and delays between
		// minDelay and 6 s.
		int count 		= UnityBuiltins.parseInt(BiasedRandom(3, 7));
		int maxCount 	= UnityBuiltins.parseInt(count * 1.5f);
		
		float minDelay 	= BiasedRandom(5, 7);
		int maxDelay 	= UnityBuiltins.parseInt(count * 1.5f);
		
		// The burst runs as its own coroutine, not awaited, alongside the main attack.
		StartCoroutine(DoBurstSubAttack(duration, new WeightData[]{
			new WeightData((int)VikingSpawnPoint.VikingType.FAST_WARRIOR, 2.5f),
			new WeightData((int)VikingSpawnPoint.VikingType.REGULAR_WARRIOR, 2.33f),
			new WeightData((int)VikingSpawnPoint.VikingType.STRONG_WARRIOR, 2.25f),
			new WeightData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 1f),
			new WeightData((int)VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR, 0.5f),
			new WeightData((int)VikingSpawnPoint.VikingType.BOMB_WEAK_WARRIOR, 0.25f),
			new WeightData((int)VikingSpawnPoint.VikingType.WEAK_WARRIOR, 0.25f)
		}, new Vector2(count, maxCount), new Vector2(minDelay, maxDelay)));
	}

	public virtual void DoRangeBurstSubAttack(float duration)
	{
		// Same sizing as the ground burst, range warriors only.
		int count 		= UnityBuiltins.parseInt(BiasedRandom(3, 7));
		int maxCount 	= UnityBuiltins.parseInt(count * 1.5f);
		
		float minDelay 	= BiasedRandom(5, 7);
		int maxDelay 	= UnityBuiltins.parseInt(count * 1.5f);
		
		StartCoroutine(DoBurstSubAttack(duration, new WeightData[]{
			new WeightData((int)VikingSpawnPoint.VikingType.RANGE_WARRIOR, 1f)
		}, new Vector2(count, maxCount), new Vector2(minDelay, maxDelay)));
	}

	public virtual void DoAirborneBurstSubAttack(float duration)
	{
		// Same sizing as the ground burst, bomber and giant warriors at even weight.
		int count 		= UnityBuiltins.parseInt(BiasedRandom(3, 7));
		int maxCount 	= UnityBuiltins.parseInt(count * 1.5f);
		
		float minDelay 	= BiasedRandom(5, 7);
		int maxDelay 	= UnityBuiltins.parseInt(count * 1.5f);
		
		StartCoroutine(DoBurstSubAttack(duration, new WeightData[]{
			new WeightData((int)VikingSpawnPoint.VikingType.BOMB_FAST_WARRIOR, 1f),
			new WeightData((int)VikingSpawnPoint.VikingType.GIANT_WARRIOR, 1f)
		}, new Vector2(count, maxCount), new Vector2(minDelay, maxDelay)));
	}

	public virtual IEnumerator DoBurstSubAttack(float duration, WeightData[] burstSubAttackData, Vector2 burstSubAttackCount, Vector2 burstSubAttackDelay)
	{
		InitWeightData(burstSubAttackData);
		
		// The slot is taken at start; a later AbortBurstAttack that clears it stops this loop, and
		// every burst started before that abort shares the slot and stops with it.
		int attackIndex = currentBurstAttack;
		burstAttackInProgress[attackIndex] = true;
		
		while(true)
		{
			// The delay is BiasedRandom(y, x), so higher skill leans toward burstSubAttackDelay.x,
			// the minDelay value.
			float deltaTime = BiasedRandom(burstSubAttackDelay.y, burstSubAttackDelay.x);
			yield return new WaitForSeconds(deltaTime);

			if(AssaultEnd())
			{
				break;
			}
			
			if(!burstAttackInProgress[attackIndex])
			{
				break;
			}

			// Burst size is BiasedRandom(x, y), leaning toward the larger y with skill.
			yield return StartCoroutine(DoBurst(attackIndex, burstSubAttackData, UnityBuiltins.parseInt(BiasedRandom(burstSubAttackCount.x, burstSubAttackCount.y))));
			
			if(AssaultEnd())
			{
				break;
			}
			
			// A positive duration loses one frame's deltaTime per cycle and ends the loop at zero;
			// a duration of 0 or less never ends it this way.
			if(duration > 0)
			{
				duration -= Time.deltaTime;
				
				if(duration <= 0)
				{
					break;
				}
			}
			
			if(!burstAttackInProgress[attackIndex])
			{
				break;
			}
		}
	}

	public virtual IEnumerator DoBurst(int attackIndex, WeightData[] burstSubAttackData, int count)
	{
		// Spawns are spread over about half a second: 5 spawns come 0.1 s apart.
		float deltaTime = 0.5f / count;
		
		for(int i = 0; i < count; i++)
		{
			int index = DoComputeWeightDataIndex(burstSubAttackData, false);
			if(index < 0)
				continue;
				
			VikingSpawnPoint.instance.SpawnPrefab(burstSubAttackData[index].type);
			
			yield return new WaitForSeconds(deltaTime);
			
			if(AssaultEnd() || !burstAttackInProgress[attackIndex])
				yield break;
		}
	}

	public virtual bool BurstAttackInProgress()
	{
		return burstAttackInProgress[currentBurstAttack];
	}

	public virtual void AbortBurstAttack()
	{
		// Only a running slot is cleared; the index then moves to the next of the four slots,
		// wrapping to 0, so new bursts get a fresh slot. A second abort right after finds the new
		// slot idle and does nothing.
		if(burstAttackInProgress[currentBurstAttack])
		{
			burstAttackInProgress[currentBurstAttack] = false;

			currentBurstAttack++;
			
			if(currentBurstAttack >= burstAttackInProgress.Length)
				currentBurstAttack = 0;
		}
	}

	float nextBox;

	public virtual void ComputeNextBox()
	{
		// Next box after a random time within boxSpawnTime.
		nextBox = Random.Range(ConstData.instance.endlessData.boxSpawnTime.x, ConstData.instance.endlessData.boxSpawnTime.y);
	}

	public virtual void UpdateBox()
	{
		// Counts down only while the assault runs, since Update gates it.
		nextBox -= Time.deltaTime;

		if(nextBox <= 0)
		{
			SpawnBox();
		}
	}

	public virtual void SpawnBox()
	{
		int i;

		float factor = GetSkillFactor();
		
		float factor0 = Mathf.Clamp01(Mathf.Lerp(1, 2, factor));
		
		// Reward budget and the chance that the box holds enemies instead, both scaled by skill.
		float v = Mathf.Lerp(ConstData.instance.endlessData.rewardValue.x, ConstData.instance.endlessData.rewardValue.y, factor);
		
		float prob = Mathf.Lerp(ConstData.instance.endlessData.badRewardChance.x, ConstData.instance.endlessData.badRewardChance.y, factor);
		bool badReward = Random.Range(0.0f, 1.0f) < prob;
		
		Box.Reward[] reward = new Box.Reward[64];
		int nReward = 0;
		int candidateIndex;
		
		Box.Reward[] candidate;
		Box.Reward r;
		
		if(badReward)
		{
			// Bad box: buy enemies costing 50, 100 or 150 while at least 50 remains, with the
			// budget deciding which of the six can come up. From 230, a strong warrior (150)
			// leaves 80, a fast warrior (50) leaves 30 and the loop ends; a gold coin is then
			// added.
			while(v >= 50)
			{
				candidate = new Box.Reward[]
				{
					Box.Reward.FAST_WARRIOR,
					Box.Reward.REGULAR_WARRIOR,
					Box.Reward.RANGE_WARRIOR,
					Box.Reward.BOMB_REGULAR_WARRIOR,
					Box.Reward.STRONG_WARRIOR,
					Box.Reward.BOMB_STRONG_WARRIOR
				};
				
				if(v >= 150)
					candidateIndex = Random.Range(0, candidate.Length);
				else if(v >= 100)
					candidateIndex = Random.Range(0, 4);
				else
					candidateIndex = 0;
					
				r = candidate[candidateIndex];
				switch(r)
				{
				case Box.Reward.FAST_WARRIOR:
					v -= 50;
					break;
					
				case Box.Reward.REGULAR_WARRIOR:
				case Box.Reward.RANGE_WARRIOR:
				case Box.Reward.BOMB_REGULAR_WARRIOR:
					v -= 100;
					break;
					
				case Box.Reward.STRONG_WARRIOR:
				case Box.Reward.BOMB_STRONG_WARRIOR:
					v -= 150;
					break;
				}
				
				reward[nReward++] = candidate[candidateIndex];
			}
			
			if(nReward < reward.Length)
				reward[nReward++] = Box.Reward.GOLD_COIN;
		}
		else 
		{
			// Good box: buy coins until the budget is spent, the last coin possibly taking it
			// below zero. Higher coins are allowed once the budget reaches their value; with coin
			// values 1, 5 and 20 and a budget of 7, silver or gold is drawn.
			while(v > 0)
			{
				candidate = new Box.Reward[]
				{
					Box.Reward.SILVER_COIN,
					Box.Reward.GOLD_COIN,
					Box.Reward.RUBY_COIN
				};
				
				if(v >= ConstData.instance.coinValue[2])
					candidateIndex = Random.Range(0, candidate.Length);
				else if(v >= ConstData.instance.coinValue[1])
					candidateIndex = Random.Range(0, 2);
				else
					candidateIndex = 0;
				
				r = candidate[candidateIndex];
				
				if(r == Box.Reward.SILVER_COIN)
					v -= ConstData.instance.coinValue[0];
				else if(r == Box.Reward.GOLD_COIN)
					v -= ConstData.instance.coinValue[1];
				else if(r == Box.Reward.RUBY_COIN)
					v -= ConstData.instance.coinValue[2];
				
				reward[nReward++] = candidate[candidateIndex];
			}
		}
		
		// Copy into an array of the exact count for the box carrier.
		Box.Reward[] b = new Box.Reward[nReward];
		
		for(i = 0; i < b.Length; i++)
			b[i] = reward[i];

		StartCoroutine(VikingSpawnPoint.instance.WaitAndSpawnBoxCarrier(0, b, factor0));
		
		// Rearm the timer for the next box.
		ComputeNextBox();
	}

	/// <summary>
	/// Registers the list and sets both the maximum and the current camouflage counter to counter;
	/// DisableCamouflage passes 0.
	/// </summary>
	public virtual void InitCamouflage(int counter, Camouflage.CamouflageType[] list)
	{
		SceneDefs.instance.InitializeCamouflageMgr();
		
		VikingSpawnPoint.instance.camouflageList = list;

		VikingSpawnPoint.instance.maxCamouflageCounter 	= counter;
		VikingSpawnPoint.instance.camouflageEnabled 	= counter;
	}

	public virtual void EnableCamouflage(int counter)
	{
		// Levels that are not day levels get the bush list, day levels the list with ferns.
		InitCamouflage(counter, !IsDayLevel() ? endlessCamouflage : endlessDayCamouflage);
	}
	
	public virtual void DisableCamouflage()
	{
		EnableCamouflage(0);
	}

	public virtual void SetNinjaAttack()
	{
		// Even odds among the random, sequence and near spawn patterns, each of which switches
		// camouflage off first.
		int r = Random.Range(0, 3);
		
		switch(r)
		{
			case 0:
				SetRandomSpawnPos();
				break;
				
			case 1:
				SetSequenceSpawnPos();
				break;
				
			case 2:
				SetNearSpawnPos();
				break;
		}
	}

	public virtual void SetNearSpawnPos()
	{
		DisableCamouflage();
		// The second spawn position when there are two or more, else the first.
		SetSpawnPos(spawnPos.Length <= 1 ? 0 : 1);
	}

	public virtual void SetRandomSpawnPos()
	{
		DisableCamouflage();
		
		// Every spawn position in random-list mode with values falling evenly to 0: three
		// positions give 0.667, 0.333 and 0, the same shape InitWeightData builds.
		VikingSpawnPoint.InitPosData[] posData = new VikingSpawnPoint.InitPosData[spawnPos.Length];
		for(int j = 0; j < posData.Length; j++)
			posData[j] = new VikingSpawnPoint.InitPosData(j, 1, 1, 1.0f - (j + 1.0f) / posData.Length);

		VikingSpawnPoint.instance.SetInitPosDataList(posData, ListChangeMode.RANDOM_FROM_LIST);
		VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
	}

	public virtual void SetSequenceSpawnPos()
	{
		SetSequenceSpawnPos(1, 1);
	}

	public virtual void SetSequenceSpawnPos(int sequenceSpawnMinCount, int sequenceSpawnMaxCount)
	{
		DisableCamouflage();
		
		// Every spawn position in sequence mode with the given min and max counts.
		VikingSpawnPoint.InitPosData[] posData = new VikingSpawnPoint.InitPosData[spawnPos.Length];
		for(int j = 0; j < posData.Length; j++)
			posData[j] = new VikingSpawnPoint.InitPosData(j, sequenceSpawnMinCount, sequenceSpawnMaxCount, 0);

		VikingSpawnPoint.instance.SetInitPosDataList(posData, ListChangeMode.SEQUENCE);
		VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
	}
	
	public virtual void SetSpawnPos(int index)
	{
		// The index is clamped to the spawn positions: 5 with three positions becomes 2.
		index = Mathf.Clamp(index, 0, spawnPos.Length - 1);
		
		VikingSpawnPoint.InitPosData[] posData = new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(index, 1, 1, 0)};
		
		VikingSpawnPoint.instance.SetInitPosDataList(posData, ListChangeMode.NO_CHANGE);
		VikingSpawnPoint.instance.SetType2InitPosData(VikingSpawnPoint.VikingType.LARGE_VIKING, new VikingSpawnPoint.TypeInitPosData(null, true, -1, ListChangeMode.NO_CHANGE));
	}

	public virtual void RestoreSpawnPos()
	{
		// The (-1, -1, -1, 0) entry is the list every spawn-pattern change is undone with.
		VikingSpawnPoint.InitPosData[] posData = new VikingSpawnPoint.InitPosData[]{new VikingSpawnPoint.InitPosData(-1, -1, -1, 0)};
		
		VikingSpawnPoint.instance.SetInitPosDataList(posData, ListChangeMode.NO_CHANGE);
	}
	
	/// <summary>
	/// Set by InitCatapult when the scene has an object named Catapult_Obstacle; every use checks
	/// it first.
	/// </summary>
	public CatapultObstacle catapultObstacle;
	
	/// <summary>
	/// Configures the scene catapult at start with catapultCount 0 and autoPlaceCatapult off, plus
	/// the destroy policy, spawn delay and a queue length of 3; EnableCatapult later sets the count
	/// and spawns.
	/// </summary>
	public virtual void InitCatapult()
	{
		GameObject g = GameObject.Find("Catapult_Obstacle");
		if(g != null)
		{
			catapultObstacle = (CatapultObstacle)g.GetComponent(typeof(CatapultObstacle));
			if(catapultObstacle)
			{
				catapultObstacle.autoPlaceCatapult = false;
				catapultObstacle.catapultCount = 0;
				
				catapultObstacle.onDestroyPolicy = CatapultObstacle.OnDestroyPolicy.ATTACK_ON_DESTROY;
				catapultObstacle.autoSpawnCatapultDelay = -1;
				
				catapultObstacle.SetQueueLength(3);
			}
		}
	}
	
	public virtual void EnableCatapult(int count)
	{
		EnableCatapult(count, false);
	}
	
	public virtual void EnableCatapult(int count, bool attackFortress)
	{
		if(catapultObstacle != null)
		{
			catapultObstacle.catapultCount = count;
			
			catapultObstacle.SpawnNewCatapult();
			
			// Fortress attacks aim at the fortress x + 14 with a 4 s launch time, otherwise at x -
			// 4 with 3.5 s; the target height is then read from the floor at that x.
			if(attackFortress)
			{
				catapultObstacle.catapultTargetPoint.x = Fortress.instance.GetPos().x + 14;
				catapultObstacle.launchTime = 4.0f;
			}
			else
			{
				catapultObstacle.catapultTargetPoint.x = Fortress.instance.GetPos().x - 4;
				catapultObstacle.launchTime = 3.5f;
			}

			catapultObstacle.catapultTargetPoint.y = GetFloorHeight(catapultObstacle.catapultTargetPoint.x);
		}
	}
	
	public virtual void UpdateCatapult()
	{
	}

	/// <summary>
	/// Both delay bounds move with skill between their endlessData pairs, and the delay is drawn
	/// uniformly between them.
	/// </summary>
	public override float ComputeRangedAttackDelay()
	{
		float skill = GetSkillFactor();
		
		float minDelay = Mathf.Lerp(ConstData.instance.endlessData.rangeAttackMinDelay.x, ConstData.instance.endlessData.rangeAttackMinDelay.y, skill);
		float maxDelay = Mathf.Lerp(ConstData.instance.endlessData.rangeAttackMaxDelay.x, ConstData.instance.endlessData.rangeAttackMaxDelay.y, skill);
		
		return Random.Range(minDelay, maxDelay);
	}
}

/*
 * Drives a wave of vikings: it releases its characters one at a time, spawnDelay seconds apart,
 * giving each a speed and a render slot, and can keep the group bunched by steering each one's
 * speed every frame. Start or ReInit calls InitializeObjs, which sizes the per-object arrays and
 * starts the DoInitializeObjs coroutine; FrameUpdate applies cohesion only when cohesionAccel is
 * positive. The static slot counter is shared by every WarriorWave, so numbering continues across
 * waves until too few slots remain. The item-type methods split the objects array into per-type
 * index ranges from the configured counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class WarriorWave : Wave
{
	[NonSerialized]
	public static int slot;
	[SerializeField]
	public float meanSpeed;
	[SerializeField]
	public float meanSpeedVariation;
	[SerializeField]
	public float spawnDelay;
	[SerializeField]
	public float cohesionAccel;
	[SerializeField]
	public int fastVikingCount;
	[SerializeField]
	public int strongVikingCount;
	[SerializeField]
	public int rangeVikingCount;
	[SerializeField]
	public int bombStrongVikingCount;
	[SerializeField]
	public int bombRegularVikingCount;
	[SerializeField]
	public int largeVikingCount;
	/// <summary>
	/// Per-index casts of objects filled by DoInitializeObjs; an entry is null where the object is
	/// not of that type.
	/// </summary>
	private Character[] character;
	private Viking[] viking;
	private VikingCatapult[] vikingCatapult;
	public WarriorWave()
	{
		// A non-positive meanSpeed makes each character keep its own initMovSpeed instead of a
		// randomized mean.
		meanSpeed = -1f;
		meanSpeedVariation = 0.33f;
		spawnDelay = 1f;
	}
	[NonSerialized]
	public static int drawSampleCount = 50;
	[Serializable]
	public enum WarriorType
	{
		REGULAR_WARRIOR,
		FAST_WARRIOR,
		STRONG_WARRIOR,
		RANGE_WARRIOR,
		BOMB_STRONG_WARRIOR,
		BOMB_REGULAR_WARRIOR,
		LARGE_WARRIOR,
		WARRIOR_COUNT
	}
	/// <summary>
	/// Only a wave that nothing has set up builds its objects here: a pooled wave, or one that
	/// ReInit has already set up (SceneDefs.SpawnNextWave), goes through ReInit alone, so each
	/// member counts once.
	/// </summary>
	public override void Start()
	{
		if (_swarmItemManager == null && character == null)
		{
			InitializeObjs();
		}
		return;
	}
	public override void ReInit(Vector3 offset)
	{
		base.ReInit(offset);
		InitializeObjs();
	}
	public virtual void InitializeObjs()
	{
		int i;
		i = 0;
		// Example: with 64 slots, slot at 60 and 6 objects, only 4 remain, so numbering restarts
		// at 0.
		if (GlobalObj.instance && GlobalObj.maxLayerSlots - slot < objects.Length)
		{
			slot = 0;
		}
		// The arrays are rebuilt only when the object count changes, so a re-used wave keeps its
		// existing arrays.
		if (objectState.Length != objects.Length)
		{
			objectState = new Wave.WaveObjectState[objects.Length];
			i = 0;
			while (i < objects.Length)
			{
				objectState[i] = Wave.WaveObjectState.IDLE;
				i += 1;
			}
			character = new Character[objects.Length];
			viking = new Viking[objects.Length];
			vikingCatapult = new VikingCatapult[objects.Length];
		}
		aliveObjects = 0;
		activeObjects = 0;
		base.enabled = true;
		StartCoroutine(DoInitializeObjs());
	}
	public virtual IEnumerator DoInitializeObjs()
	{
		int i;
		percentage = 1f;
		// The first pass caches the casts and zeroes every speed, so no character moves before its
		// turn in the second pass.
		i = 0;
		while (i < objects.Length)
		{
			character[i] = (objects[i] as Character);
			viking[i] = (character[i] as Viking);
			vikingCatapult[i] = (character[i] as VikingCatapult);
			SetCharSpeed(i, 0f);
			i += 1;
		}
		i = 0;
		while (i < objects.Length)
		{
			// Objects that are not Characters are skipped: they get no slot, no delay, and are not
			// counted alive or active.
			if (character[i])
			{
				character[i].wave = this;
				character[i].waveIndex = i;
				if (meanSpeed > 0f)
				{
					SetCharSpeed(i, meanSpeed + UnityEngine.Random.Range(-meanSpeedVariation, meanSpeedVariation));
				}
				else
				{
					RestoreCharSpeed(i);
				}
				Character currentChar = character[i];
				int charSlot = WarriorWave.slot;
				WarriorWave.slot = charSlot + 1;
				currentChar.SetSlot(charSlot);
				objectState[i] = Wave.WaveObjectState.ALIVE;
				aliveObjects += 1;
				activeObjects += 1;
				// Each released character is followed by a spawnDelay wait, including the last
				// one.
				yield return new WaitForSeconds(spawnDelay);
			}
			i += 1;
		}
		// The component stays enabled after release only when cohesion is on.
		base.enabled = KeepTogether();
	}
	public virtual bool KeepTogether()
	{
		return cohesionAccel > 0;
	}
	public override void FrameUpdate()
	{
		int i;
		int count;
		float meanPos;
		float maxPos;
		float minPos;
		float xpos;
		float relPos;
		float speed;
		// The first loop finds the lowest and highest x of the present characters; the second
		// gives each a target speed from where it sits in that span.
		if (KeepTogether()
			&& character.Length != 0)
		{
			i = 0;
			count = 0;
			meanPos = 0f;
			maxPos = float.MinValue;
			minPos = float.MaxValue;
			xpos = 0f;
			i = 0;
			while (i < character.Length)
			{
				if (character[i])
				{
					count += 1;
					xpos = character[i].trans.position.x;
					minPos = Mathf.Min(xpos, minPos);
					maxPos = Mathf.Max(xpos, maxPos);
					meanPos += xpos;
				}
				i += 1;
			}
			meanPos /= count;
			i = 0;
			while (i < character.Length)
			{
				if (character[i])
				{
					xpos = character[i].trans.position.x;
					// InverseLerp gives 0 at the lowest x and 1 at the highest; if all share one
					// x, it gives 0 for each.
					relPos = Mathf.InverseLerp(minPos, maxPos, xpos);
					// Example: meanSpeed 2 and variation 0.33 give the lowest-x character a target
					// of 2.33, the highest 1.67 and the midpoint 2.0.
					speed = meanSpeed + Mathf.Lerp(meanSpeedVariation, -meanSpeedVariation, relPos);
					UpdateCharSpeed(i, speed);
				}
				i += 1;
			}
		}
		base.FrameUpdate();
	}
	public virtual void SetCharSpeed(int i, float speed)
	{
		// A Viking cast wins; a VikingCatapult is tried only when the object is not a Viking, and
		// other objects are left alone.
		if (viking[i])
		{
			viking[i].MovSpeed = speed;
		}
		else
		{
			if (vikingCatapult[i])
			{
				vikingCatapult[i].MovSpeed = speed;
			}
		}
	}
	public virtual void RestoreCharSpeed(int i)
	{
		if (viking[i])
		{
			viking[i].MovSpeed = viking[i].initMovSpeed;
		}
		else
		{
			if (vikingCatapult[i])
			{
				vikingCatapult[i].MovSpeed = vikingCatapult[i].initMovSpeed;
			}
		}
	}
	public virtual void UpdateCharSpeed(int i, float targetSpeed)
	{
		if (viking[i])
		{
			viking[i].MovSpeed = UpdateSpeed(viking[i].MovSpeed, targetSpeed);
		}
		else
		{
			if (vikingCatapult[i])
			{
				vikingCatapult[i].MovSpeed = UpdateSpeed(vikingCatapult[i].MovSpeed, targetSpeed);
			}
		}
	}
	/// <summary>
	/// Moves speed toward targetSpeed at cohesionAccel per second without overshooting; 1.5 toward
	/// 2.33 with accel 1 and a 0.02 s frame gives 1.52.
	/// </summary>
	public virtual float UpdateSpeed(float speed, float targetSpeed)
	{
		if (speed > targetSpeed)
		{
			speed -= Time.deltaTime * cohesionAccel;
			if (speed < targetSpeed)
			{
				speed = targetSpeed;
			}
		}
		else
		{
			if (speed < targetSpeed)
			{
				speed += Time.deltaTime * cohesionAccel;
				if (speed > targetSpeed)
				{
					speed = targetSpeed;
				}
			}
		}
		return speed;
	}
	/// <summary>
	/// WaveSpawner.InitializeWave fills the objects group by group in WarriorType order, so each
	/// count bounds its group's indices after the groups before it. The indices past the bomb
	/// groups are the large vikings.
	/// </summary>
	public override VikingSpawnPoint.VikingType GetObjItemType(int i)
	{
		// Example: 10 objects with 2 fast, 1 strong and 1 large leave 6 regular, so indices 0-5
		// are regular, 6-7 fast, 8 strong and 9 large.
		int bound = GetItemTypeObjCount((int)WarriorType.REGULAR_WARRIOR);
		return (i < bound) ? VikingSpawnPoint.VikingType.REGULAR_WARRIOR : ((i < (bound += fastVikingCount)) ? VikingSpawnPoint.VikingType.FAST_WARRIOR : ((i < (bound += strongVikingCount)) ? VikingSpawnPoint.VikingType.STRONG_WARRIOR : ((i < (bound += rangeVikingCount)) ? VikingSpawnPoint.VikingType.RANGE_WARRIOR : ((i < (bound += bombStrongVikingCount)) ? VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR : ((i < (bound += bombRegularVikingCount)) ? VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR : VikingSpawnPoint.VikingType.LARGE_VIKING)))));
	}
	public override int GetItemTypeCount()
	{
		return (int)WarriorType.WARRIOR_COUNT;
	}
	public override VikingSpawnPoint.VikingType GetItemType(int i)
	{
		switch ((WarriorType)i)
		{
			case WarriorType.REGULAR_WARRIOR:
				return VikingSpawnPoint.VikingType.REGULAR_WARRIOR;
			case WarriorType.FAST_WARRIOR:
				return VikingSpawnPoint.VikingType.FAST_WARRIOR;
			case WarriorType.BOMB_STRONG_WARRIOR:
				return VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR;
			case WarriorType.BOMB_REGULAR_WARRIOR:
				return VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR;
			case WarriorType.STRONG_WARRIOR:
				return VikingSpawnPoint.VikingType.STRONG_WARRIOR;
			case WarriorType.RANGE_WARRIOR:
				return VikingSpawnPoint.VikingType.RANGE_WARRIOR;
			case WarriorType.LARGE_WARRIOR:
				return VikingSpawnPoint.VikingType.LARGE_VIKING;
			default:
				return VikingSpawnPoint.VikingType.REGULAR_WARRIOR;
		}
	}
	public override int GetItemTypeObjCount(int i)
	{
		int cnt;
		switch ((WarriorType)i)
		{
			default:
				cnt = 0;
				break;
			case WarriorType.REGULAR_WARRIOR:
				// The regular count is the remainder after the other types, including the two
				// bomb counts.
				cnt = objects.Length - largeVikingCount - rangeVikingCount - strongVikingCount - fastVikingCount - bombStrongVikingCount - bombRegularVikingCount;
				break;
			case WarriorType.BOMB_STRONG_WARRIOR:
				cnt = bombStrongVikingCount;
				break;
			case WarriorType.BOMB_REGULAR_WARRIOR:
				cnt = bombRegularVikingCount;
				break;
			case WarriorType.FAST_WARRIOR:
				cnt = fastVikingCount;
				break;
			case WarriorType.STRONG_WARRIOR:
				cnt = strongVikingCount;
				break;
			case WarriorType.RANGE_WARRIOR:
				cnt = rangeVikingCount;
				break;
			case WarriorType.LARGE_WARRIOR:
				cnt = largeVikingCount;
				break;
		}
		return cnt;
	}
}

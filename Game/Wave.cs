/*
 * Tracks a group of SwarmItems as one wave: each member's state, how many are alive and active,
 * and the active fraction in percentage. Deaths and escapes arrive through OnObjDie and
 * OnObjEscape; when the last active member goes, OnWaveEnd tells SceneDefs whether the wave was
 * destroyed or escaped, may drop a pick object, and kills the wave. ReInit registers the wave and
 * its points with SceneDefs, and the virtual item-type methods default to a single type covering
 * all objects.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Wave : SwarmItem
{
	/// <summary>
	/// aliveObjects drops only on a death, activeObjects on a death or an escape; what is left of
	/// aliveObjects at the end decides destroyed versus escaped.
	/// </summary>
	[SerializeField]
	public int aliveObjects;
	[SerializeField]
	public int activeObjects;
	[SerializeField]
	public SwarmItem[] objects;
	[SerializeField]
	public Wave.WaveObjectState[] objectState;
	[HideInInspector]
	[SerializeField]
	public float percentage;
	[SerializeField]
	public PickObjMgr.PickObjectPropType pickObj;
	public Wave()
	{
		pickObj = PickObjMgr.PickObjectPropType.PICK_OBJ_NONE;
	}
	[Serializable]
	public enum WaveObjectState
	{
		IDLE,
		ALIVE,
		DEAD,
		ESCAPED
	}
	public override void Awake()
	{
		aliveObjects = 0;
	}
	public override void Clear()
	{
		base.Clear();
		ClearWave();
	}
	public virtual void ClearWave()
	{
		percentage = 0f;
	}
	public virtual int FindObjIndex(SwarmItem obj)
	{
		int i;
		i = 0;
		while (i < objects.Length)
		{
			if (objects[i] == obj)
			{
				return i;
			}
			i += 1;
		}
		return -1;
	}
	public virtual void OnObjDie(SwarmItem obj, int index)
	{
		if (index < 0)
		{
			index = FindObjIndex(obj);
		}
		// Indices not found, and objects already dead or escaped, are ignored, so a repeated
		// report counts only once.
		if (index >= 0
			&& (objectState[index] != Wave.WaveObjectState.DEAD
				&& objectState[index] != Wave.WaveObjectState.ESCAPED))
		{
			objectState[index] = Wave.WaveObjectState.DEAD;
			aliveObjects -= 1;
			if (DecreaseActiveObjects())
			{
				OnWaveEnd(obj, index);
			}
		}
	}
	public virtual bool DecreaseActiveObjects()
	{
		activeObjects -= 1;
		if (activeObjects <= 0)
		{
			percentage = 0f;
			return true;
		}
		UpdatePercentage();
		return false;
	}
	public virtual void UpdatePercentage()
	{
		int cnt;
		cnt = objects.Length;
		// Example: 10 objects with 3 still active give 0.3.
		percentage = ((cnt == 0) ? 0f : (UnityBuiltins.parseFloat(activeObjects) / cnt));
	}
	public virtual void OnObjEscape(SwarmItem obj, int index)
	{
		if (index < 0)
		{
			index = FindObjIndex(obj);
		}
		if (index >= 0
			&& (objectState[index] != Wave.WaveObjectState.DEAD
				&& objectState[index] != Wave.WaveObjectState.ESCAPED))
		{
			objectState[index] = Wave.WaveObjectState.ESCAPED;
			if (DecreaseActiveObjects())
			{
				OnWaveEnd(obj, index);
			}
		}
	}
	public virtual void OnWaveEnd(SwarmItem obj, int index)
	{
		// Example: 4 objects where 3 die and 1 escapes leave aliveObjects at 1, so the wave counts
		// as escaped.
		if (aliveObjects <= 0)
		{
			OnWaveFullyDestroyed(obj, index);
		}
		else
		{
			OnWaveEscaped(obj, index);
		}
		OnWaveEndCommon();
	}
	public virtual void OnWaveFullyDestroyed(SwarmItem obj, int index)
	{
		PickObject item;
		if (SceneDefs.instance)
		{
			SceneDefs.instance.OnWaveEnd(this, true);
		}
		if ((int)pickObj >= 0
			&& (int)pickObj != (int)PickObjMgr.PickObjectPropType.PICK_OBJ_NONE)
		{
			// pickObj is offset by one from the manager's item index, as it is in GetPoints.
			item = (PickObjMgr.GetMgr().ActivateItem((int)pickObj - 1) as PickObject);
			if (item)
			{
				item.Initialize(obj.transform.position);
			}
		}
	}
	public virtual void OnWaveEscaped(SwarmItem obj, int index)
	{
		if (SceneDefs.instance)
		{
			SceneDefs.instance.OnWaveEnd(this, false);
		}
	}
	public virtual void OnWaveEndCommon()
	{
		RequestKill();
	}
	public override void ReInit()
	{
		ReInit(Vector3.zero);
	}
	public virtual void ReInit(Vector3 offset)
	{
		// Percentage is recomputed from the current activeObjects before SceneDefs is told of the
		// wave.
		UpdatePercentage();
		if (SceneDefs.instance)
		{
			SceneDefs.instance.OnWaveCreated(this);
		}
		if (SceneDefs.instance)
		{
			SceneDefs.instance.AddSpawnedPoints(GetPoints());
		}
	}
	public virtual int GetPoints()
	{
		return (int)((pickObj == PickObjMgr.PickObjectPropType.PICK_OBJ_NONE) ? 0 : (PickObjMgr.GetPoints((PickObjMgr.PickObjectPropType)((int)pickObj - 1))));
	}
	public virtual int GetItemTypeCount()
	{
		return 1;
	}
	public virtual VikingSpawnPoint.VikingType GetItemType(int i)
	{
		return VikingSpawnPoint.VikingType.REGULAR_WARRIOR;
	}
	public virtual int GetItemTypeObjCount(int i)
	{
		return (objects != null) ? objects.Length : 0;
	}
	public virtual VikingSpawnPoint.VikingType GetObjItemType(int i)
	{
		return GetItemType(0);
	}
	public virtual float ComputeThreatLevel()
	{
		return 0f;
	}
}

using System;
using UnityEngine;

/// <summary>
/// A bush or small tree from the camouflage pool (SceneDefs.camouflageMgr) that a viking walks
/// inside. While hidden the viking has no collision, so rocks and arrows pass; the bush follows
/// it, and when its last viking leaves (unhidden, dead) it fades away and returns to the pool.
/// CamouflageType is the index of its prefab in the pool.
/// </summary>
[Serializable]
public class Camouflage : MatMgrObject
{
	[Serializable]
	public enum CamouflageType
	{
		BUSH_01,
		BUSH_02,
		BUSH_03,
		BUSH_04,
		BUSH_FLOWERS_01,
		BUSH_FLOWERS_02,
		BUSH_FLOWERS_03,
		BUSH_FLOWERS_04,
		FERN_01,
		FERN_02,
		FERN_03,
		GREEN_TREE_14
	}

	public CamouflageType camouflageType;

	[NonSerialized]
	public static int maxVikings = 4;

	private Viking[] vikings = new Viking[maxVikings];
	private int vikingCount;
	private Transform trans;
	private bool leaving;

	/// <summary>Covers the viking: placed on it and holding it hidden.</summary>
	public virtual void Initialize(Viking viking)
	{
		trans = transform;
		leaving = false;
		vikingCount = 0;
		InitMatMgr();
		Vector3 pos = viking.trans.position;
		pos.z = trans.position.z;
		trans.position = pos;
		viking.SetCamouflage(this);
		viking.DestroyCol();
	}

	public virtual void AddViking(Viking viking)
	{
		for (int i = 0; i < vikingCount; i++)
			if (vikings[i] == viking)
				return;
		if (vikingCount < vikings.Length)
			vikings[vikingCount++] = viking;
	}

	/// <summary>The viking comes out; an empty bush fades away.</summary>
	public virtual void RemoveViking(Viking viking)
	{
		for (int i = 0; i < vikingCount; i++) {
			if (vikings[i] == viking) {
				vikings[i] = vikings[vikingCount - 1];
				vikings[vikingCount - 1] = null;
				vikingCount--;
				break;
			}
		}
		if (vikingCount <= 0 && !leaving) {
			leaving = true;
			FadeOut();
		}
	}

	public override void FrameUpdate()
	{
		if (vikingCount > 0 && vikings[0]) {
			Vector3 pos = trans.position;
			pos.x = vikings[0].trans.position.x;
			pos.y = vikings[0].trans.position.y;
			trans.position = pos;
		}
		if (matMgr != null)
			matMgr.Update();
		base.FrameUpdate();
	}

	public override void Clear()
	{
		base.Clear();
		for (int i = 0; i < vikingCount; i++)
			vikings[i] = null;
		vikingCount = 0;
		leaving = false;
	}
}

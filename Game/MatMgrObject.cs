/*
 * Swarm item that builds one fade manager for its renderers on first request and resets it
 * whenever the item is cleared. It starts fade-out, white-out or burn-out effects while setting
 * the item's remaining life span to the effect's duration.
 */
using UnityEngine;
using System;

[Serializable]
public class MatMgrObject: SwarmItem
{
	protected MultiMaterialFadeMgr matMgr; 
	
	public override void Clear()
	{
		base.Clear();
		MatMgrObjectClear();	
	}
	
	public MatMgrObject()
	{
	}
	
	public virtual void MatMgrObjectClear()
	{
		if(matMgr != null)
			matMgr.Reset();
	}	
						
	public virtual void InitMatMgr()
	{
		InitMatMgr(gameObject);
	}
	
	public virtual void InitMatMgr(GameObject go)
	{
		// Only the first call builds the manager. Nothing here sets it back to null, so later
		// calls with other objects or renderers are ignored.
		if(matMgr == null)
		{
			matMgr = new MultiMaterialFadeMgr();
			matMgr.Init(go);
		}
	}
	
	public virtual void InitMatMgr(Renderer[] renderers)
	{
		if(matMgr == null)
		{
			matMgr = new MultiMaterialFadeMgr();
			matMgr.Init(renderers);
		}
	}	
				
	public virtual void FadeOut()
	{
		// Life span is set even when no manager exists. In that case no effect starts.
		_lifeSpanLeft = MaterialFadeMgr.fadeOutTime;
		
		if(matMgr != null)
			matMgr.StartFadeOut();
	}
	
	public virtual void WhiteOut()
	{
		_lifeSpanLeft = MaterialFadeMgr.fadeOutTime;
		
		if(matMgr != null)
			matMgr.StartWhiteOut();
	}
	
	public virtual void BurnOut(float time)
	{
		_lifeSpanLeft = time;
		
		if(matMgr != null)
			matMgr.StartBurnOut(time);
	}
}

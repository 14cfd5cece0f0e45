/*
 * Arrow variant that can be attached to a hand transform or spawned as a random projectile type
 * from the arrow manager.
 */
using UnityEngine;
[System.Serializable]
public class PrincessProjectile : Arrow {

	public virtual void  Link2Hand (Transform root){
		state = ArrowState.IDLE;	
		trans.parent = root;
		trans.localPosition = Vector3.zero;
		trans.localEulerAngles = Vector3.zero;
		trans.localScale = Vector3.one;
	}
	
	public static PrincessProjectile Spawn ()
	{
		// Integer Range excludes its upper bound, so this picks from TOMATO through 13 inclusive.
		var type = (ArrowType)UnityEngine.Random.Range((int)ArrowType.TOMATO, 13 + 1);
	
		return SceneDefs.instance.GetMgr((int)MgrType.ARROW_MGR).ActivateItem((int)Arrow.arrowPrefab[(int)type]) as PrincessProjectile;
	}
}

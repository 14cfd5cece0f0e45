/*
 * Rock that launches g_subRockCount sub-rocks from its position before running the base explosion,
 * but only while it is still physically simulated.
 */
using UnityEngine;

[System.Serializable]
public class FragmentationRock : Rock {
	
	[System.NonSerialized]public static int g_subRockCount = 3;
	
	public override bool Explode(bool b) {
		int i;
		
		if(!RockCanExplode()) return false;
		
		if(!rigidbody.isKinematic){
			for(i = 0; i < g_subRockCount; ++i) {
				Rock item		= SceneDefs.instance.GetMgr((int)MgrType.ROCK_MGR).ActivateItem((int)Rock.RockType.SUB_ROCK) as Rock;
				if(item) {
					item.InitializeCol(item.trans);
					item.arrowProof			= true;
					item.rockOwner			= rockOwner;
					item.trans.position		= trans.position;
					
					Vector3 vel				= rigidbody.velocity;
					// Scales x and y of the parent's velocity independently by 0.5 to 2, e.g. (4,
					// 6) could become (2, 10.8); each sub-rock is arrow-proof and shares the
					// owner.
					vel.x					= vel.x * Random.Range(0.5f, 2.0f);
					vel.y					= vel.y * Random.Range(0.5f, 2.0f);
					
					item.Launch(vel);
				}
			}
		}
		return base.Explode(b);
	}
} // class

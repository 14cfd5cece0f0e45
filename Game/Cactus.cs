/*
 * Rock variant with no slow speed whose lifetime grows a little on each crush.
 */
using UnityEngine;

[System.Serializable]
public class Cactus : Rock {
	
	public override float GetSlowRockSpeed() { return 0; }
	public override void OnCrush() {
		// Each crush adds 0.15 s, capped at projectileTTL; an expired cactus stays expired.
		if(ttl <= 0.0f) return;
		ttl = Mathf.Min(projectileTTL, ttl + 0.15f);
	}
} // class

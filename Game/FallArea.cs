/*
 * Makes living vikings start falling once they drop below this object's height within its
 * horizontal span. Start caches that span from the BoxCollider width, or 10 if there is none. Each
 * LateUpdate walks the layer 0 collision sectors that cover the span and checks every object in
 * them.
 */
using UnityEngine;

public class FallArea : MonoBehaviour {
	
	private float boxSize;
	private Transform trans;
	private float fallHeight; // Needed to prevent an accidential entering of the level at spawn
	private float rootStartPosX;
	private float rootEndPosX;
	
	
	void Start () {
		trans = transform;
		fallHeight = trans.position.y;
		BoxCollider collider = gameObject.GetComponent(typeof(BoxCollider)) as BoxCollider;
		boxSize = collider ? collider.size.x : 10;
		
		rootStartPosX = trans.position.x - boxSize * 0.5f;
		rootEndPosX = trans.position.x + boxSize * 0.5f;
	}
	
	void LateUpdate () {
		Viking viking = null;
		ColSphereMgr.ColSphereLayer layer0 = ColSphereMgr.instance.colLayer[0];
		if (layer0.sectors.Length <= 0) {
			return; // Avoid complicated initialisation procedures
		}
		
		int sectorIndex = (int)layer0.Pos2SectorIndex(rootStartPosX);
		if (sectorIndex < 0) { // Out of bounds...
			return;
		}
		
		// One extra sector covers a span that starts partway into a sector; for example, a width
		// of 10 with sectors of 4 gives 3 sectors.
		int sectorRange = (int)(boxSize / layer0.sectorWidth + 1);
		
		for (int i = 0; i < sectorRange; i++) {
			for (int j = layer0.sectors[sectorIndex].sphereCount - 1; j >= 0; j--) {
				ColObject obj = layer0.sphereArray[layer0.sectors[sectorIndex].objIndex[j]].obj;
				viking = (obj.gameObject.GetComponent(typeof(Viking))) as Viking;
				if (viking != null && viking.state != Viking.VikingState.DEAD) {
					Transform vTrans = viking.trans;
					if (vTrans.position.y >= fallHeight || vTrans.position.x < rootStartPosX || vTrans.position.x > rootEndPosX) {
						continue;
					}
					viking.StartFall();
				}
			}
			sectorIndex++;
		}
	}
}

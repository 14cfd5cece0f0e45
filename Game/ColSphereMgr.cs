/*
 * Keeps collision spheres in separate layers and answers ray and swept-circle queries against
 * them. Each ColSphereLayer stores its spheres packed in sphereArray and buckets them by x into
 * equal-width sectors spanning the scene's ground, so a ray tests only the spheres in the sectors
 * its x range covers. A ColObject carries back-references (sphereIndex, sphereSectorIndex,
 * sphereSectorPosIndex), and both removal paths rely on them to swap the last entry into a freed
 * slot. Sectors exist only after OnSceneReady runs each layer's Start, and until then layer
 * raycasts return false.
 */
using UnityEngine;
using System;


[Serializable()]
public class ColSphereMgr : MonoBehaviour {

	/// <summary>
	/// Layer order is also the order in which the manager's Raycast queries layers. LAYER_COUNT
	/// sizes colLayer and bounds the loops, so new layers belong before it.
	/// </summary>
	[Serializable()]
	public enum ColLayer {
		CHAR_LAYER,
		PROJECTILE_LAYER,
		ITEM_LAYER,
		HANDLER_LAYER,
		LAYER_COUNT
	}

	/// <summary>
	/// One slot of a layer's sphereArray. AddSphere sets enabled, and every query here skips
	/// disabled spheres.
	/// </summary>
	[Serializable()]
	public class Sphere {
		public Transform transform = null;
		public float radius = 0f;
		public ColObject obj = null;
		public bool enabled = false;
	};

	[Serializable()]
	public class ColSphereLayer {
		public int maxSphereCount=1000;   // maximum amount of spheres
		/// <summary>
		/// Number of live slots. Entries 0..sphereCount-1 stay packed because removal moves the
		/// last sphere into the freed slot.
		/// </summary>
		public int sphereCount=0;
		public Sphere[] sphereArray; // holds all the spheres

		/// <summary>
		/// objIndex holds indices into sphereArray, packed in its first sphereCount slots. Start
		/// fixes its length to maxSpherePerSector.
		/// </summary>
		[Serializable()]
		public class SectorData {
			public int[] objIndex;
			public int sphereCount = 0;
			public int lastFrame = -1;
			
			public SectorData() {
				lastFrame = -1;	
			}
		};

		public int maxSpherePerSector=50;
		public float sectorWidth=2;
		public SectorData[] sectors;

		/// <summary>
		/// Ground x bounds copied in Start. Every sector index is computed against them.
		/// </summary>
		float sectorsLeft, sectorsRight;

		public ColSphereLayer() {
			maxSphereCount = 1000;
			sphereArray = new Sphere[maxSphereCount];
			maxSpherePerSector = 50;
			sectorWidth = 2.0f;
		}

		/// <summary>
		/// Appends obj to the sector and records its sector and slot. When the sector already holds
		/// maxSpherePerSector entries the object is only logged and its sector fields stay as they
		/// were, so after UpdateSector's removal they are -1 and the add is retried on the next
		/// UpdateSector.
		/// </summary>
		public virtual void  Add2Sector(int sectorIndex, ColObject obj) {
			SectorData sector = sectors[sectorIndex];
			
			if (sector.sphereCount < maxSpherePerSector) {
				obj.sphereSectorIndex = sectorIndex;
				obj.sphereSectorPosIndex = sector.sphereCount;
				// Stores obj.sphereIndex, so that field must already hold the index AddSphere
				// returned.
				sector.objIndex[sector.sphereCount] = obj.sphereIndex;
				sector.sphereCount = sector.sphereCount + 1;
			} else {
				Debug.Log("Out of slots adding object " + obj.name + "to ColSphere sector");
			}
		}

		/// <summary>
		/// Swap-removes obj: the sector's last entry is copied into obj's slot, that object's
		/// position index is updated, and the count shrinks. Example: entries [4,7,9] with 7
		/// removed from position 1 become [4,9], and the object of sphere 9 now sits at position 1.
		/// Objects whose sector index is -1 are ignored.
		/// </summary>
		public virtual void  RemoveFromSector(ColObject obj) {
			if (obj.sphereSectorIndex >= 0) {
				SectorData sector = sectors[obj.sphereSectorIndex];

				if (sector.sphereCount > 1) {
					int lastIndex = sector.sphereCount-1;
					
					if (lastIndex != obj.sphereSectorPosIndex) {
						ColObject lastObj = sphereArray[sector.objIndex[lastIndex]].obj;
						sector.objIndex[obj.sphereSectorPosIndex] = sector.objIndex[lastIndex];
						lastObj.sphereSectorPosIndex = obj.sphereSectorPosIndex;
					}
					
				}
				
				obj.sphereSectorIndex = -1;
				obj.sphereSectorPosIndex = -1;
				
				sector.sphereCount = sector.sphereCount - 1;
			}
			
		}
		
		/// <summary>
		/// Needs SceneDefs.instance. The sector count is the ground width divided by sectorWidth,
		/// truncated, and at least 1. Example: ground -50..50 with width 2 gives 50 sectors, and a
		/// ground narrower than one sector gives 1.
		/// </summary>
		public virtual void  Start() {
			sectorsLeft = SceneDefs.instance.groundLeft;
			sectorsRight = SceneDefs.instance.groundRight;

			float sectorSpanX = sectorsRight-sectorsLeft;
			int numSectorX = (int)(sectorSpanX/sectorWidth);
			int sectorCount = Mathf.Max(1, numSectorX);

			sectors = new SectorData[sectorCount]; // create the horizontal sector array

			for (int i=0;i<sectorCount;i++) {
				sectors[i] = new SectorData ();
				sectors[i].objIndex = new int[maxSpherePerSector]; // fix max objIndex entries
				
				
			}
		}
		
		/// <summary>
		/// Maps x to a fractional index over the full ground span, clamped to the valid range, and
		/// callers truncate it. Example with 50 sectors over -50..50: x=3 gives 26.5, so sector 26,
		/// while x=200 clamps to 49 and x=-60 to 0.
		/// </summary>
		public virtual float Pos2SectorIndex(float targetPosX) {
			return Mathf.Clamp((targetPosX-sectorsLeft) / (sectorsRight-sectorsLeft) * (sectors.Length), 0, sectors.Length-1);
		}
		
		/// <summary>
		/// Call whenever obj moves so it stays bucketed by its current colPos.x. The early returns
		/// skip objects without a sphere and layers with zero ground width, which includes layers
		/// whose Start has not run.
		/// </summary>
		public virtual void  UpdateSector(ColObject obj) {
			if (obj.sphereIndex < 0) // if it is not registered return immediately
				return;

			if (sectorsLeft == sectorsRight)
				return;

			int sectorIndexX = (int)Pos2SectorIndex(obj.colPos.x);


			if (sectorIndexX != obj.sphereSectorIndex) {	// if in different sector than obj is registered in remove and add to new sector
				RemoveFromSector(obj);
				Add2Sector(sectorIndexX, obj);
			} else if (obj.sphereSectorIndex < 0) // was not registered in grid yet
				Add2Sector(sectorIndexX, obj);
		}

		// Add a sphere to the manager.
		public virtual int AddSphere(Transform trans, float radius, ColObject obj) {
			// Returns the index in this layer's sphereArray, or -1 when every slot is taken.
			if (sphereCount >= maxSphereCount) {
				Debug.Log("Out of slots adding object "+obj.name+"to ColSphereMgr");
				return -1;
			}
			int index = sphereCount;
			sphereArray[sphereCount].transform = trans;
			sphereArray[sphereCount].radius = radius;
			sphereArray[sphereCount].obj = obj;
			sphereArray[sphereCount].enabled = true;
			++sphereCount;	
			return index;
		}
		
		/// <summary>
		/// Sector removal comes first, while obj's sector fields still describe the old slot. The
		/// last sphere is then copied into index, and its object's sphereIndex and its sector entry
		/// are repointed so later lookups find it at its new slot.
		/// </summary>
		public virtual void  RemoveSphere(int index) {
			if (index < 0 || index >= sphereCount) return;

			ColObject obj = sphereArray[index].obj;
			RemoveFromSector(obj);

			if (sphereCount > 1) {
				int lastIndex = sphereCount-1;

				if (index != lastIndex) {
					sphereArray[index].transform = sphereArray[lastIndex].transform;
					sphereArray[index].radius = sphereArray[lastIndex].radius;
					sphereArray[index].obj = sphereArray[lastIndex].obj;
					sphereArray[index].enabled = sphereArray[lastIndex].enabled;
		
					sphereArray[index].obj.sphereIndex = index;

					if (sphereArray[index].obj.sphereSectorIndex >= 0)
					{
						sectors[sphereArray[index].obj.sphereSectorIndex].objIndex[sphereArray[index].obj.sphereSectorPosIndex] = index;
					}
				}
			}

			// Marks obj unregistered so UpdateSector ignores it until it is added again.
			obj.sphereIndex = -1;

			sphereCount--;
		}

		public virtual void  SphereSetRadius(int index, float radius) {
			if (index < 0 || index >= sphereCount) return;
			sphereArray[index].radius = radius;
		}

		/// <summary>
		/// Tests one sphere by its index and bypasses the sectors. The hit test matches the
		/// sector-based overload.
		/// </summary>
		public virtual bool Raycast (int index, Vector3 rayStart, Vector3 rayDir, SphereRayHit hit, float length, float rayRadius, SphereRayHit.RayHitCallback callback)
		{
			if (index < 0 || index >= sphereCount)
				return false;

			Sphere theSphere = sphereArray[index];

			if (theSphere != null && theSphere.enabled) {

				Vector3 position = theSphere.obj.colPos;
				float radius = theSphere.radius;

				Vector3 d = position-rayStart;

				// project position onto ray
       			float rayProj = Vector3.Dot(d, rayDir);
				
				// get closest point ont ray
				Vector3 closestPoint = rayStart + rayDir.normalized * Mathf.Clamp(rayProj, 0, length);
				
				// get vector from sphere position to closest point
				Vector2 ab = position - closestPoint;
				
				// ab is a Vector2, so z is dropped and only the x/y distance is compared with the
				// summed radii. rayRadius widens the ray into a swept circle.
				float distSq = Vector2.Dot(ab, ab);
				float r = (radius + rayRadius);
				
				if (distSq < r*r)
				{
					Vector2 hitPos = position+(Vector3)ab.normalized * Mathf.Sqrt(distSq); // vector to point on sphere surface from position
					hit.point = new Vector3(hitPos.x, hitPos.y, 0);
					hit.transform = theSphere.transform;
					hit.obj = theSphere.obj;

					// If the callback rejects the hit, this returns false, and hit still holds
					// that sphere's data.
					if (callback == null || callback(hit))
						return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// These overloads fill in a rayRadius of zero and no callback, and each ends in the
		/// sector-based overload.
		/// </summary>
		public virtual bool Raycast (Ray ray, SphereRayHit hit, float length, float rayRadius)
		{
			return Raycast(ray, hit, length, rayRadius, null);
		}
		
		public virtual bool Raycast (Ray ray, SphereRayHit hit, float length, float rayRadius, SphereRayHit.RayHitCallback callback)
		{
			return Raycast(ray.origin, ray.direction, hit, length, rayRadius, callback);
		}

		
		public virtual bool Raycast (Vector3 rayStart, Vector3 rayDir, SphereRayHit hit, float length)
		{
			return Raycast(rayStart, rayDir, hit, length, 0, null);
		}
		
		public virtual bool Raycast (Vector3 rayStart, Vector3 rayDir, SphereRayHit hit, float length, SphereRayHit.RayHitCallback callback)
		{
			return Raycast(rayStart, rayDir, hit, length, 0, callback);
		}
		
		public virtual bool Raycast (Vector3 rayStart, Vector3 rayDir, SphereRayHit hit, float length, float rayRadius)
		{
			return Raycast(rayStart, rayDir, hit, length, rayRadius, null);
		}

		public virtual bool Raycast (Vector3 rayStart, Vector3 rayDir, SphereRayHit hit, float length, float rayRadius, SphereRayHit.RayHitCallback callback)
		{
			// sectors is null before Start, so every query misses.
			if (sectors==null)
				return false;

			int minSectorIndex;
			int maxSectorIndex;
			
			// compute sector span containing the ray
			float targetX = rayStart.x + rayDir.x*length;
			if (targetX > rayStart.x) {
				minSectorIndex = (int)Pos2SectorIndex(rayStart.x);
				maxSectorIndex = (int)Pos2SectorIndex(targetX);
			} else {
				minSectorIndex = (int)Pos2SectorIndex(targetX);
				maxSectorIndex = (int)Pos2SectorIndex(rayStart.x);
			}
			
			// make sure the sectors are within the bounds and extend search range by one "just to be sure"
			if (minSectorIndex > 0)
				minSectorIndex--;
			else if (minSectorIndex < 0)
				minSectorIndex = 0;
				
			// Raising maxSectorIndex makes it an exclusive bound, so the sector at the far end is
			// still scanned. Example: a ray spanning sectors 10 to 13 loops over 9..13.
			if (maxSectorIndex < sectors.Length)
				++maxSectorIndex;
			
			for (int i=minSectorIndex; i<maxSectorIndex; i++) {
				if (i >= sectors.Length || sectors[i] == null) {
					break;
				}

				for (int j=0; j<sectors[i].sphereCount; j++) {
					
					// Sector entries index into sphereArray, and RemoveSphere repoints them
					// whenever it moves a sphere.
					Sphere theSphere = sphereArray[sectors[i].objIndex[j]];
					
					if (theSphere.enabled) {
		
						Vector3 position = theSphere.obj.colPos;
						float radius = theSphere.radius;
						
						Vector3 d = position-rayStart;

       					// project position onto ray
	       				float rayProj = Vector3.Dot(d, rayDir);

						// get closest point on ray
						Vector3 closestPoint = rayStart + rayDir.normalized * Mathf.Clamp(rayProj, 0, length);
						
						// get vector from sphere position to closest point
						Vector2 ab = position - closestPoint;
						
						float distSq = Vector2.Dot(ab, ab);
						float r = (radius + rayRadius);
						
						if (distSq < r*r)
						{
							Vector2 hitPos = position+(Vector3)ab.normalized * Mathf.Sqrt(distSq); // vector to point on sphere surface from position
							hit.point = new Vector3(hitPos.x, hitPos.y, 0);
							hit.transform = theSphere.transform;
							hit.obj = theSphere.obj;

							// A rejected hit does not stop the scan. hit is overwritten by the
							// next candidate, and if none is accepted it still holds the last
							// rejected one.
							if (callback == null || callback (hit))
								return true;
						}
					}
				}
			}
			return false;
		}
		
		/// <summary>
		/// Visits the enabled spheres of sector uSector and stops at the first one for which
		/// callback returns true. uSector must be a valid sector index.
		/// </summary>
		public virtual bool ForAllSectorSphere (int uSector, SphereRayHit.ForEachCallback callback)
		{
			for (int j=sectors[uSector].sphereCount-1; j>=0; j--) { // Do it from the back in case the callback modifies the list
				
				Sphere theSphere = sphereArray[sectors[uSector].objIndex[j]];
				if (theSphere.enabled && callback(theSphere))
					return true;
			}

			return false;
		}
	}


	/// <summary>
	/// Set in Awake, and OnDestroy clears it only when this same object is the one stored, so
	/// destroying some other manager leaves the live reference intact.
	/// </summary>
	[NonSerialized()]
	public static ColSphereMgr instance=null; // Static reference

	/// <summary>
	/// One layer per ColLayer value, indexed by the enum. Each must be non-null before
	/// OnSceneReady.
	/// </summary>
	public ColSphereLayer[] colLayer = new ColSphereLayer[(int)ColLayer.LAYER_COUNT];

	public virtual void  Awake() {
		instance = this;
	}

	public virtual void  OnDestroy() {
		if (instance == this)
			instance = null;
	}

	// Use this for initialization
	public virtual void  Start() {
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Builds every layer's sectors from the SceneDefs ground bounds.
	/// </summary>
	public virtual void  OnSceneReady() {
		for (int i=0;i<(int)ColLayer.LAYER_COUNT; ++i)
			colLayer[i].Start();
	}

	public virtual bool Raycast (Ray ray, SphereRayHit hit, float length, float rayRadius)
	{
		return Raycast(ray.origin, ray.direction, hit, length, rayRadius);
	}
	
	public virtual bool Raycast (Vector3 rayStart, Vector3 rayDir, SphereRayHit hit, float length)
	{
		return Raycast(rayStart, rayDir, hit, length, 0);
	}

	/// <summary>
	/// Queries layers in enum order and returns at the first layer with a hit, so a character hit
	/// wins over a projectile hit even when it lies farther along the ray.
	/// </summary>
	public virtual bool Raycast (Vector3 rayStart, Vector3 rayDir, SphereRayHit hit, float length, float rayRadius)
	{
		for (int layerIndex=0;layerIndex<(int)ColLayer.LAYER_COUNT; ++layerIndex) {
			if (colLayer[layerIndex].Raycast(rayStart, rayDir, hit, length, rayRadius, null)) {
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Check order matters. The projectile, subprojectile and debris layers are tested first, then
	/// items and boxes, then any Runner or the handles layer, and everything else counts as a
	/// character.
	/// </summary>
	public virtual ColLayer ComputeObjLayer (ColObject obj)
	{
		if (obj.gameObject.layer == GlobalObj.instance.projectilesLayer || obj.gameObject.layer == GlobalObj.instance.subProjectilesLayer
			|| obj.gameObject.layer == GlobalObj.instance.debrisLayer)
			return ColLayer.PROJECTILE_LAYER;
		else if (obj.gameObject.layer == GlobalObj.instance.itemsLayer || obj.gameObject.layer == GlobalObj.instance.boxLayer)
			return ColLayer.ITEM_LAYER;
		else if (obj as Runner || obj.gameObject.layer == GlobalObj.instance.handlesLayer)
			return ColLayer.HANDLER_LAYER;
		else
			return ColLayer.CHAR_LAYER;
	}

	public virtual int AddSphere(Transform trans, float radius, ColObject obj)
	{

		// A colLayer below zero means none is assigned yet, and the computed layer is cached on
		// obj. The returned index refers only to that layer's sphereArray.
		if (obj.colLayer < 0)
			obj.colLayer = (int)ComputeObjLayer(obj);

		return colLayer[obj.colLayer].AddSphere(trans, radius, obj);
	}
}

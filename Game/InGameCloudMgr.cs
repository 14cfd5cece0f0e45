/*
 * Moves each child of this object across the sky as a cloud, and uses each child's index into a
 * set of parallel arrays. Start sizes the arrays, measures each cloud's width and runs a warm-up,
 * so clouds are already spread out when play begins. Update spawns a free cloud after a random
 * delay and advances every cloud in flight. SetupCloud places a cloud just outside the camera's
 * view at its own depth and gives it the speed to cross in cloudTime. A cloud becomes free again
 * once its time has run out and it is no longer visible.
 */
using UnityEngine;
using System;

[Serializable()]
public class InGameCloudMgr : MonoBehaviour {
	/// <summary>
	/// Parallel arrays indexed by child index, sized by Start to the child count at that moment.
	/// </summary>
	public float[] cloudExtents;
	public Renderer[] cloudRenderer;
	public float[] cloudSpeed;
	public float[] cloudTime;
	public bool[] cloudReady;
	public float[] cloudRotZ;
	public Transform trans;
		
	public bool localHeight=false;
	public float maxHeightFactor=1f;
	public float minHeightFactor=0.5f;
	public float maxDepth;
	public float minDepth;
	public float maxTime = 10;
	public float minTime = 5;
	public float minScale=0.8f;
	public float maxScale=1.2f;
	public float minRotZ;
	public float maxRotZ;

	public float minSpawnTime=1;
	public float maxpawnTime=5;
	public float minWarmupTime=5;
	public float maxWarmupTime=15;
	public float safetyFrustumMult=1.25f;

	/// <summary>
	/// Seconds until the next spawn attempt. Update resets it only when a spawn succeeds, so while
	/// every cloud is busy it retries each frame.
	/// </summary>
	private float nextSpawnDelay=0;
	
	public virtual void  Start() {
		trans = transform;
		
		cloudSpeed = new float[trans.childCount];
		cloudRotZ = new float[trans.childCount];
		cloudTime = new float[trans.childCount];
		cloudReady = new bool[trans.childCount];
		cloudExtents = new float[ trans.childCount]; 
		cloudRenderer = new Renderer[ trans.childCount]; 
		
		for (int i=0; i<trans.childCount; i++) {
			cloudReady[i] = true;
			cloudSpeed[i] = 0;
			cloudRotZ[i] = 0;
			cloudExtents[i] = float.MinValue;
			
			Component[] renderers = null;
			renderers = trans.GetChild(i).gameObject.GetComponentsInChildren<Renderer>();
			// cloudRenderer keeps the last renderer found, while cloudExtents keeps the widest
			// half-width among them. A child without renderers keeps float.MinValue.
			foreach (Renderer ren in renderers) {
				cloudRenderer[i] = ren;
				if (ren.bounds.extents.x > cloudExtents[i])
					cloudExtents[i] = ren.bounds.extents.x;
			}
					
		}
		
		float warmupTime=UnityEngine.Random.Range(minWarmupTime, maxWarmupTime);
		float timePassed=0;
		while (timePassed<warmupTime) {
			float spawnTime=UnityEngine.Random.Range(minSpawnTime, maxpawnTime);
			
			int index = OnSpawnNewCloud();
			
			if (index<0)
				break;
			
			// Advancing each cloud by the remaining warm-up time puts earlier spawns farther
			// along, as if the manager had run for warmupTime. Example: a warm-up of 10 with spawn
			// gaps of 3 advances the first cloud 10 s and the second 7 s.
			UpdateCloud(index, warmupTime-timePassed);
			
			timePassed+=spawnTime;
		}
	}
		
	public virtual void  Update() {
		float dTime=UnityEngine.Time.deltaTime;
		
		if (nextSpawnDelay>0)
			nextSpawnDelay-=dTime;
		
		if (nextSpawnDelay<=0 && OnSpawnNewCloud()>=0)
			nextSpawnDelay=UnityEngine.Random.Range(minSpawnTime, maxpawnTime);

		UpdateClouds(dTime);
	}

	public virtual int  OnSpawnNewCloud() {
		for (int i=0; i<cloudReady.Length; i++) {
			if (cloudReady[i]) {
				SetupCloud(i);
				return i;
			}
		}
		return -1;
	}

	public virtual void  SetupCloud(int i) {
		Camera cam = null;
		float camAspect;
		
		// If levels have no InputMgr, fall back to the Camera 
		if (InputMgr.instance && InputMgr.instance.currentCam)
		{
			cam = InputMgr.instance.currentCam;
			camAspect = InputMgr.instance.currentCamInitAspect;
		}
		else
		{
			cam = (GameObject.Find("Main Camera")).camera;
			camAspect = cam.aspect;
		}

		// Without a camera the slot stays ready.
		if (cam == null)
			return;

		Transform t = trans.GetChild(i);
		cloudReady[i] = false;
		float scale = UnityEngine.Random.Range(minScale, maxScale);
		t.localScale = new Vector3(scale,scale,1);
		t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y, UnityEngine.Random.Range(minDepth, maxDepth));
		float alpha = cam.fieldOfView * Mathf.Deg2Rad;
		// Example: a 60 degree vertical view at 16:9 gives 2*atan(tan 30° * 1.778), about 91.5
		// degrees.
		float beta = 2*Mathf.Atan( Mathf.Tan(alpha*0.5f) * camAspect ); // Horizontal SPAN
		Vector3 c = cam.transform.position;
		
		float D=cam.farClipPlane;
		
		float hSpan = D*Mathf.Tan(beta*0.5f);
		float vSpan = D*Mathf.Tan(alpha*0.5f);
		
		// S1..S4 are the midpoints of the top, bottom, left and right edges of the far clip plane.
		Vector3 P = c + cam.transform.forward*D;
		Vector3 S1 = P + cam.transform.up*vSpan, S2 = P - cam.transform.up*vSpan;
		Vector3 S3 = P - cam.transform.right*hSpan, S4 = P + cam.transform.right*hSpan;
		
		float hitDepth = 10000;
		
		// Rays from the camera through those edge points are cut by the plane at the cloud's
		// depth, which gives the view edges at that depth. A ray that misses leaves its far-plane
		// point.
		Plane plane = new Plane(new Vector3(0,0,-1),new Vector3(0,0,t.position.z));
		Ray ray = new Ray(c, S3 - c);
		if (plane.Raycast(ray, out hitDepth)) S3 = ray.GetPoint(hitDepth);
		ray = new Ray(c, S4 - c);
		if (plane.Raycast(ray, out hitDepth)) S4 = ray.GetPoint(hitDepth);
		
		ray = new Ray(c, S1 - c);
		if (plane.Raycast(ray, out hitDepth)) S1 = ray.GetPoint(hitDepth);
		ray = new Ray(c, S2 - c);
		if (plane.Raycast(ray, out hitDepth)) S2 = ray.GetPoint(hitDepth);
		
		cloudTime[i] = UnityEngine.Random.Range(minTime, maxTime);
		
		// With localHeight the random factor is used directly as local y. Otherwise it lerps
		// between the bottom and top view edges, so 0.5 is mid-screen.
		if (localHeight)
			t.localPosition = new Vector3(t.localPosition.x,UnityEngine.Random.Range(minHeightFactor, maxHeightFactor), t.localPosition.z);
		else
			t.position = new Vector3(t.position.x,Mathf.Lerp(S2.y, S1.y, UnityEngine.Random.Range(minHeightFactor, maxHeightFactor)), t.position.z);
		
		float cloudFarPoint;

		// If the manager lies left of the camera, clouds start just past the left edge and end
		// past the right edge, and otherwise the reverse. The padding is the half-width times
		// scale times safetyFrustumMult.
		if (trans.position.x < cam.transform.position.x) {
			t.position = new Vector3(S3.x - cloudExtents[i]*scale*safetyFrustumMult,t.position.y, t.position.z);
			cloudFarPoint = S4.x + cloudExtents[i]*scale*safetyFrustumMult;
		} else {
			t.position = new Vector3(S4.x + cloudExtents[i]*scale*safetyFrustumMult,t.position.y, t.position.z);
			cloudFarPoint = S3.x - cloudExtents[i]*scale*safetyFrustumMult;
		}

		// The speed is signed so the cloud reaches cloudFarPoint as cloudTime runs out. Example:
		// edges at -20 and 20, half-width 5, scale 1 and multiplier 1.25 give a start of -26.25,
		// an end of 26.25, and a speed of 5.25 over a time of 10.
		cloudSpeed[i] = (cloudFarPoint - t.position.x)/cloudTime[i];

		cloudRotZ[i] = UnityEngine.Random.Range(minRotZ, maxRotZ);
	}
	
	public virtual void  UpdateClouds(float dTime) {
		for (int i=0; i<cloudReady.Length; i++) {
			if (!cloudReady[i])
				UpdateCloud(i, dTime);
		}
	}
    
	public virtual void  UpdateCloud(int i, float dTime) {
		Transform t = trans.GetChild(i);

		t.position = new Vector3(t.position.x+dTime*cloudSpeed[i], t.position.y, t.position.z);
		cloudTime[i] -= dTime;
		// A slot becomes reusable only when its time is up and its renderer is not visible, so an
		// overdue cloud keeps drifting until it leaves view.
		if (cloudTime[i] < 0 && !cloudRenderer[i].isVisible) cloudReady[i] = true;

		if (cloudRotZ[i] != 0)
			t.Rotate(0,0,cloudRotZ[i]*dTime);
	}

	/// <summary>
	/// Frees slot i for the next spawn without waiting for its time to run out.
	/// </summary>
	public virtual void CloudDestroyed(int i)
	{
		cloudReady[i]=true;
	}
	
	public virtual void  Main() {
	}
}

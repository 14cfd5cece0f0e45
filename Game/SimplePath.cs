/*
 * Stores a polyline in local space, read in world space through GetPathPos, and tracks positions
 * on it with PointOnPath: segment index, point, unit direction and fraction along the segment.
 * GetNearestPoint finds the closest segment point, and MoveOnPath advances that position by a
 * distance across segments. The object deactivates itself on Start, and its path data stays
 * usable.
 */
using UnityEngine;

[System.Serializable]
public class PointOnPath
{
	public int  pathIndex;
	public Vector3  point;
	public Vector3  dir;
	public float  dot;
	public float  distance;
}

[System.Serializable]
public class SimplePath : MonoBehaviour
{
	public Vector3[] path;

	public  virtual void  Start ()
	{
		gameObject.SetActive(false);
	}

	public virtual  void  GetNearestPoint (Vector3 point, PointOnPath output)
	{
		// Stays -1 when the path has fewer than two points.
		output.pathIndex = -1;
		output.distance = System.Single.MaxValue;
		for (int i = 0; i < path.Length-1; i++)
		{
			Vector3 pa = GetPathPos(i);
			Vector3 pb = GetPathPos(i+1);

			Vector3 ab = pb-pa;
			float m =  ab.magnitude;

			Vector3 ap = point - pa;
			float t = Vector3.Dot (ap, ab) / ab.sqrMagnitude;
			t = Mathf.Clamp (t, 0, 1);

			Vector3 h = pa + ab * t;
			
			// Casting to Vector2 drops z, so closeness is squared distance in the XY plane only.
			Vector2 v = (Vector2) (point-h);
			float d = Vector2.Dot (v, v);
			if(d < output.distance)
			{
				output.pathIndex = i;
				output.distance = d;
				output.point = h;
				output.dir = ab/m;
				output.dot = t;
			}
		}
	}

	public virtual  Vector3  GetPathPos (int i)
	{
		return transform.TransformPoint( path[i] );
	}

	// returns true if end of path
	public virtual  bool  MoveOnPath (PointOnPath pointOnPath, float dist)
	{
		if(pointOnPath.pathIndex >= path.Length-1)
			return true;
		Vector3 pa = GetPathPos(pointOnPath.pathIndex);
		Vector3 pb = GetPathPos(pointOnPath.pathIndex+1);
		Vector3 ab = pb-pa;
		float m 				=  ab.magnitude;
		// Converts the fraction into distance along the segment, e.g. length 4 at 0.5 is 2; moving
		// 3 more gives 5, so the next segment starts with 1 left over.
		float f					=  	pointOnPath.dot * m;
		f += dist;
		while(true)
		{
			if(f>=m)
			{
				f-=m;
				pointOnPath.pathIndex += 1;
				
				if(pointOnPath.pathIndex >= path.Length-1)
				{
					pointOnPath.point = GetPathPos(path.Length-1);
					pointOnPath.dot=1;
					pointOnPath.dir = ab;
					return true;
				}
				else
				{
					pa = GetPathPos(pointOnPath.pathIndex);
					pb = GetPathPos(pointOnPath.pathIndex+1);
					ab = pb-pa;
					m 				=  ab.magnitude;
				}
			}
			else
			{
				pointOnPath.point = pa + (ab/m)*f;
				pointOnPath.dir = ab/m;
				pointOnPath.dot = f/m;
				return false;
			}
		}
	}
}

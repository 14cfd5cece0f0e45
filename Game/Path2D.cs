/*
 * Builds a polyline from child transforms named path_0, path_1 and so on, with x falling as the
 * index rises, and answers height queries by interpolating within the bracketing segment.
 */
using System;
using UnityEngine;

[Serializable]
public class Path2D : MonoBehaviour
{
	[HideInInspector]public Vector3[] path;
	[HideInInspector]public int pathCount;
	[HideInInspector]public float minX, maxX;
		
	public virtual void Awake ()
	{
		// Calculate the path, based on the children GameObject's positions
		pathCount = 0;
		
		path = new Vector3[transform.childCount];
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.FindChild("path_" + i);
			if (child)
			{
				path[i] = child.position;
				pathCount++;
			}
		}
		
		if (pathCount > 0)
		{
			minX = path[pathCount-1].x;
			maxX = path[0].x;
		}
	}
	
	public virtual int GetIndex (float x)
	{
		if (pathCount == 0)
			return -1;

		if (x < path[0].x)
		{
			// check now where we're at with the path
			for (int i = 0; i < pathCount; i++)
			{
				// At i = 0 the first test fails because x < path[0].x, so path[-1] is never read;
				// a match means path[i].x <= x < path[i-1].x.
				if (x >= path[i].x && x < path[i - 1].x)
				{
					return i;
				}
			}
			return pathCount;
		}
		else
			return 0;
	}
	
	public virtual float GetY (float x)
	{
		int pathIndex = GetIndex(x);
		return pathIndex < 0 ? 0 : GetY(x, pathIndex);
	}
	
	public virtual float GetY (float x, int pathIndex)
	{
		if (pathIndex <= 0)
			return path[0].y;
		else if (pathIndex >= pathCount)
			return path[pathCount-1].y;
		else
		{
			// Example: points at x 10, 5, 0 and x = 7 give index 1 and t = 0.4, so y lies 40% of
			// the way from point 1 toward point 0.
			float t = Mathf.InverseLerp(path[pathIndex].x, path[pathIndex-1].x, x);				
			return Mathf.Lerp(path[pathIndex].y, path[pathIndex-1].y, t);
		}
	}
}

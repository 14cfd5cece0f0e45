using System; 
using UnityEngine; 

/// <summary>
/// Ground v color darken.
/// Script that darkens an area by depth and (optionally) shadow segment depth.
/// </summary>
[Serializable]
public class GroundVColorDarken : MonoBehaviour
{
	/// <summary>
	/// Enable ambient lighting effects.
	/// </summary>
	public bool renderAmbientDarken = true;
	/// <summary>
	/// Enable penumbra effects.
	/// </summary>
	public bool shadowSegmentDarken = true;
	/// <summary>
	/// Sets whether to use smoothstep for depth.
	/// </summary>
	public bool smoothStepHeight = true;
	/// <summary>
	/// The minimum height factor.
	/// </summary>
	public float minHeightFactor = 0.25f;
	/// <summary>
	/// The maximum height factort.
	/// </summary>
	public float maxHeightFactor = 1f;
	/// <summary>
	/// Sets whether use to smoothstep for depth colorization.
	/// </summary>
	public bool smoothStepDepth = true;
	/// <summary>
	/// The minimum depth factor.
	/// </summary>
	public float minDepthFactor = 1f;
	/// <summary>
	/// The maximum depth factor.
	/// </summary>
	public float maxDepthFactor = 0.05f;
	/// <summary>
	/// The minimum depth computed in Z.
	/// </summary>
	private float _minDepth;
	/// <summary>
	/// The maximum depth computed in Z.
	/// </summary>
	private float _maxDepth;
	/// <summary>
	/// The minimum height computed in Y.
	/// </summary>
	private float _minHeight;
	/// <summary>
	/// The max height computed in Y.
	/// </summary>
	private float _maxHeight;
	/// <summary>
	/// The minimum shadow segment distance.
	/// </summary>
	public float min_SS_Dist;
	/// <summary>
	/// The maximum shadow segment distance.
	/// </summary>
	public float max_SS_Dist;
	/// <summary>
	/// The light factor for shadows.
	/// </summary>
	public float lightFactor;
	/// <summary>
	/// The shadow segments
	/// </summary>
	private ShadowSegments SS;

	/// <summary>
	/// Sets whether to output the darkening to the UV1 coordinates instead of vertex colors.
	/// </summary>
	public bool outputUV1;
	/// <summary>
	/// Sets whether to use a target color.
	/// </summary>
	public bool useTargetColor;
	/// <summary>
	/// The target color.
	/// </summary>
	public Color targetColor;
	/// <summary>
	/// Sets whether to emulate the fog effects onto vertex colors.
	/// Mostly for legacy purposes.
	/// </summary>
	public bool depth2Tint;
	/// <summary>
	/// Min value to start lerping.
	/// </summary>
	public float depth2TintMinDepth;
	/// <summary>
	/// Max value to stop lerping.
	/// </summary>
	public float depth2TintMaxDepth;
	/// <summary>
	/// Minimum color when depth is below the min depth.
	/// </summary>
	public Color depth2TintMin;
	/// <summary>
	/// Max color when depth is above the max depth.
	/// </summary>
	public Color depth2TintMax;

	/// <summary>
	/// Repeats the field defaults and sets the others; serialized Inspector values replace them
	/// after construction.
	/// </summary>
	public GroundVColorDarken()
	{
		renderAmbientDarken = true;
		shadowSegmentDarken = true;
		smoothStepHeight = true;
		minHeightFactor = 0.25f;
		maxHeightFactor = 1f;
		smoothStepDepth = true;
		minDepthFactor = 1f;
		maxDepthFactor = 0.05f;
		// Shadow darkening fades out between 3 and 5.5 units from a shadow segment.
		min_SS_Dist = 3f;
		max_SS_Dist = 5.5f;
		lightFactor = 1f;
		targetColor = Color.white;
		// Tint goes from depth2TintMin at world z -20 or less to depth2TintMax at z -10 or more.
		depth2TintMinDepth = -20;
		depth2TintMaxDepth = -10;
		depth2TintMin = Color.white;
		depth2TintMax = Color.black;
	}

    // Destroy this script
    public virtual void Start()
    {
        FindSS();
        Destroy(this);
    }

    /// <summary>
    /// Finds the shadow segments script.
    /// </summary>
    public virtual void FindSS()
    {
        // Found once and cached; tries "SS", then "ShadowSegments". If neither exists SS stays
        // null and the search repeats on every call, including per vertex.
        if (SS == null)
        {
            GameObject tmpSS = GameObject.Find("SS");
            if (tmpSS == null)
                tmpSS = GameObject.Find("ShadowSegments");
            if (tmpSS)
                SS = (ShadowSegments)tmpSS.GetComponent(typeof(ShadowSegments));
        }
    }

	/// <summary>
	/// Computes the v color.
	/// </summary>
	[ContextMenu("Darken now")]
	public virtual bool ComputeVColor()
	{
		int i;
		
		//Compute the depth limit of the environment
		_minDepth = float.MaxValue;
		// Start inverted so the first transform sets both bounds. Only child transform positions
		// count, not vertices, and the root is skipped.
		_maxDepth = float.MinValue;
		for (i = 0; i < transform.childCount; i++)
		{
			ComputeDepthLimits(transform.GetChild(i));
		}
		
		//Compute the height limit of the environment
		_minHeight = float.MaxValue;
		_maxHeight = float.MinValue;
		for (i = 0; i < transform.childCount; i++)
		{
			ComputeHeightLimits(transform.GetChild(i));
		}
			
		
		//Compute the darkness of the environment	
		ComputeVColor(transform, false);
		return false;
	}

	/// <summary>
	/// Clears the now.
	/// </summary>
	[ContextMenu("Clear to white")]
	public virtual bool ClearNow()
	{
		
		// Clearing needs no bounds: it writes white colors, or (1,1) into UV1 when outputUV1 is
		// set.
		ComputeVColor(transform, true);
		return false;
	}

	/// <summary>
	/// Computes the v color and then tints.
	/// </summary>
	[ContextMenu("Clear and Darken")]
	public virtual bool ClearDarken()
	{
		// Clearing first makes darkening start from white instead of compounding on colors from an
		// earlier bake.
		ClearNow();
		
		ComputeVColor();
		
		return false;
	}

	/// <summary>
	/// Computes the depth limits of the environment.
	/// Bounds being from _minDepth and _maxDepth
	/// </summary>
	/// <param name='parent'>
	/// Parent.
	/// </param>
	public virtual void ComputeDepthLimits(Transform parent)
	{
		if (parent.position.z < _minDepth)
			_minDepth = parent.position.z;
		
		if (parent.position.z > _maxDepth)
			_maxDepth = parent.position.z;
		int i;
		for (i = 0; i < parent.childCount; i++)
			ComputeDepthLimits(parent.GetChild(i));
	}
	
	/// <summary>
	/// Computes the height limits of the environment.
	/// Bounds being from _minHeight and _maxHeight.
	/// </summary>
	/// <param name='parent'>
	/// Parent.
	/// </param>
	public virtual void ComputeHeightLimits(Transform parent)
	{
		if (parent.position.y < _minHeight)
			_minHeight = parent.position.y;
		
		if (parent.position.y > _maxHeight)
			_maxHeight = parent.position.y;
		int i;
		for (i = 0; i < parent.childCount; i++)
			ComputeHeightLimits(parent.GetChild(i));
	}
	
	/* Given a position return light factor based on closest shadow segment */
	public virtual float ComputeLightFactor(Vector3 pos)
	{
            /* Find shadow segment distance (min, max, closest distance) */
		float shadowSegDist = (SS) ? SS.GetShadowSegmentDist(pos) : 0;
		// 0 at or below min_SS_Dist, 1 at or above max_SS_Dist; with defaults 3 and 5.5, distance
		// 4.25 gives 0.5. Without SS the distance is 0, so this returns 0.
		return Mathf.InverseLerp(min_SS_Dist, max_SS_Dist, shadowSegDist);
	}
	
	/// <summary>
	/// Computes the v color and darkens the mesh.
	/// </summary>
	/// <param name='child'>
	/// Child.
	/// </param>
	/// <param name="clear">
	/// Whether to clear the vertex colors to white first.
	/// </param>
	public virtual void ComputeVColor(Transform child, bool clear)
	{
		//Generate color for another sub node
		int i;
		for (i = 0; i < child.childCount; i++)
		{
			ComputeVColor((Transform) child.GetChild(i), clear);
		}
		//Then we compute all of its children
		MeshFilter filter = (MeshFilter)child.gameObject.GetComponent(typeof(MeshFilter));
		//Now we try to get its mesh
		if (filter && filter.sharedMesh != null && filter.sharedMesh.vertices.Length > 0)
		{
				//Generate correspoding color values
				
				Mesh destMesh /* New mesh that serves as a clone but with oncoming modified data. */;
				
				// A fresh mesh replaces the shared one, so the source asset and objects sharing it
				// are untouched. Meshes with no vertices are skipped.
				destMesh = new Mesh();
				destMesh.name = filter.sharedMesh.name;
				//Store all of the vertices of the node
				destMesh.vertices = filter.sharedMesh.vertices;
				destMesh.normals = filter.sharedMesh.normals;
				//Copy UVs
				destMesh.uv = filter.sharedMesh.uv;
				destMesh.uv1 = filter.sharedMesh.uv1;
				//Copy faces
				destMesh.subMeshCount = filter.sharedMesh.subMeshCount;
				for (int s = 0; s < filter.sharedMesh.subMeshCount; ++s)
					destMesh.SetTriangles(filter.sharedMesh.GetTriangles(s), s);
			
					Vector3 worldPos;
				float tmpLightFactor;
				
			/* Output colors to UV1 */
			if (outputUV1)
			{
				// Existing UV1 is the starting value, so running again multiplies onto the
				// previous result.
				bool useOriUV1 = filter.sharedMesh.uv1.Length > 0;
				Vector2[] colorUV1 = new Vector2[filter.sharedMesh.vertices.Length];
				//Construct a color buffer that is the same size as the vertices buffer					
				for (i = 0; i < filter.sharedMesh.vertices.Length; ++i)
				{
					if (clear)
					{
						colorUV1[i] = new Vector2(1,1);
						continue;
					}
					//Generate colors in UV
					if (useOriUV1) 
					{
						colorUV1[i].x = filter.sharedMesh.uv1[i].x;
						colorUV1[i].y = filter.sharedMesh.uv1[i].y;
					}
					else 
						colorUV1[i] = new Vector2(1,1);
					
					//Use vertex' world pos to compute shadow influence
					worldPos = filter.transform.TransformPoint(filter.sharedMesh.vertices[i]);
					tmpLightFactor = lightFactor;
					
					// The shadow scale below runs from SS.shadowFactor-1 within min_SS_Dist to 1
					// beyond max_SS_Dist.
					FindSS();
					
					/* Compute light factor - currently shadow segments only (usage is shadow seg darkening is enabled) */
					if (SS && shadowSegmentDarken)
						tmpLightFactor*= Mathf.Lerp(SS.shadowFactor-1, 1, ComputeLightFactor(worldPos));
					
					// The interpolation is linear: minHeightFactor at the lowest transform y to
					// maxHeightFactor at the highest; defaults give 0.625 halfway up. Vertices
					// outside the bounds clamp.
					if (smoothStepHeight)
						tmpLightFactor *= Mathf.Lerp(minHeightFactor, maxHeightFactor, 
							Mathf.InverseLerp(_minHeight, _maxHeight, worldPos.y));
					
					// Depth scale runs from 1 at the lowest z bound to 0.05 at the highest; midway
					// gives 0.525.
					if (smoothStepDepth)
						tmpLightFactor *= Mathf.Lerp(minDepthFactor, maxDepthFactor, 
							Mathf.InverseLerp(_minDepth, _maxDepth, worldPos.z));
					// E.g. lightFactor 1, height 0.625, depth 0.525, no shadow gives 0.328; with
					// no prior UV1 that is stored in both components.
					colorUV1[i] = colorUV1[i]*tmpLightFactor;
				}
				
				destMesh.uv1 = colorUV1;
			}
			else
			{
				bool useOriUV = filter.sharedMesh.colors.Length > 0;
				Color[] color = new Color[filter.sharedMesh.vertices.Length];
				//Construct a color buffer that is the same size as the vertices buffer					
				for (i = 0; i < filter.sharedMesh.vertices.Length; ++i)
				{
					if (clear)
					{
						color[i] = Color.white;
						continue;
					}
					if (useTargetColor)
					{
						color[i] = targetColor;
					}
					//Generate colors
					else if (useOriUV) 
					{
						// Existing colors seed the result, so repeated darkening compounds;
						// without colors a vertex starts white.
						color[i].r = filter.sharedMesh.colors[i].r;
						color[i].g = filter.sharedMesh.colors[i].g;
						color[i].b = filter.sharedMesh.colors[i].b;
						color[i].a = filter.sharedMesh.colors[i].a;
					}
					else 
						color[i] = Color.white;
					
					//Use vertex' world pos to compute shadow influence
					worldPos = filter.transform.TransformPoint(filter.sharedMesh.vertices[i]);
					tmpLightFactor = lightFactor;
					
					FindSS();
					
					/* Compute light factor - currently shadow segments only (usage is shadow seg darkening is enabled) */
					if (SS && shadowSegmentDarken)
						tmpLightFactor*= Mathf.Lerp(SS.shadowFactor-1, 1, ComputeLightFactor(worldPos));
					
					if (smoothStepHeight)
						tmpLightFactor *= Mathf.Lerp(minHeightFactor, maxHeightFactor, 
							Mathf.InverseLerp(_minHeight, _maxHeight, worldPos.y));
					
					if (smoothStepDepth)
						tmpLightFactor *= Mathf.Lerp(minDepthFactor, maxDepthFactor, 
							Mathf.InverseLerp(_minDepth, _maxDepth, worldPos.z));
					
					/* Render Ambient Darken */
					if (renderAmbientDarken)
						color[i] *= RenderSettings.ambientLight;
					
					// Ambient and tint multiply all four channels, so both also scale alpha.
					if (depth2Tint)
					{
						float lerpVal = Mathf.InverseLerp(depth2TintMinDepth, depth2TintMaxDepth, worldPos.z);
						Color tintColor = Color.Lerp(depth2TintMin, depth2TintMax, lerpVal);
						color[i] *= tintColor;
					}
					
					// With a target color the light factor goes into alpha and RGB stays tinted;
					// otherwise only RGB is scaled.
					if (useTargetColor)
						color[i].a = tmpLightFactor;
					else
					{
					 	color[i].r = color[i].r*tmpLightFactor;
						color[i].g = color[i].g*tmpLightFactor;
						color[i].b = color[i].b*tmpLightFactor;
					}
				}
				//Build the color for the children!
				destMesh.colors = color;
			}
			filter.sharedMesh = destMesh;
			// The collider is pointed at the same baked mesh.
			MeshCollider mColl = (MeshCollider)child.gameObject.GetComponent(typeof(MeshCollider));
			if (mColl)
				mColl.sharedMesh = filter.sharedMesh;
        }
    }
}

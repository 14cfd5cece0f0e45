/*
 * Bakes ground-derived colors into the vertex colors of meshes under this object, and can also
 * snap those objects onto the ground and tilt them to match it. Context-menu commands call
 * recursive per-transform methods. ComputeVColor raycasts down onto the Ground layer to place each
 * object, then gives each mesh a fresh copy whose vertex colors come from ComputeColorAt sampling
 * the ground beneath every vertex. ComputeAnimData stores sway amplitude and phase in the second
 * UV set and frequency in vertex alpha, and ClearVColor resets colors to white. OnDrawGizmos
 * repeats the bake as the object moves or time passes.
 */
using UnityEngine;

[System.Serializable]
public class GroundVColorTint  : MonoBehaviour
{
    /// <summary>
    /// Position at the last bake; OnDrawGizmos re-bakes when the object has left it.
    /// </summary>
    private Vector3 lastPos;
    private bool animData=false;

    public bool computeGroundTint=true;
    public bool updateTransform=true;
    public bool environmentTint =false;
    bool useUV1=false;
    public bool autoComputeAnim=false;
    public float maxAmplitude=1;
    public float frequency=1;
    public UpVector upVector=UpVector.Z_UP;
    /// <summary>
    /// Gizmo draws left before the next timed re-bake; OnDrawGizmos resets it to a value from 200
    /// to 272.
    /// </summary>
    int frameCount=120;
    /// <summary>
    /// The meshes ComputeVColor baked; a re-bake frees the one it replaces, never an imported mesh.
    /// </summary>
    System.Collections.Generic.HashSet<Mesh> bakedMeshes = new System.Collections.Generic.HashSet<Mesh>();

    public virtual  void  Awake ()
	{
		lastPos = transform.position;
	}

	/// <summary>
	/// The component removes itself when play starts, so at runtime only the meshes and transforms
	/// it already changed remain.
	/// </summary>
	public virtual  void  Start ()
	{ Destroy(this); }

	[ContextMenu ("Compute Vertex Color")]
	public virtual  bool  ComputeVColor ()
	{
	    ComputeVColor(transform);
	    return (false);
	}

	[ContextMenu ("Clear Vertex Color")]
	public virtual  bool  ClearVColor ()
	{ 
		ClearVColor(transform);
		for (int i=0; i<transform.childCount;++i)
	    {
            ClearVColor(transform.GetChild(i));
	    }
		return (false);
	}

	[ContextMenu ("Compute Anim Data")]
	public virtual  bool  ComputeAnimData ()
	{
		animData = true;
		ComputeAnimData(transform, true);
		for (int i=0; i<transform.childCount;++i)
	    {
            ComputeAnimData(transform.GetChild(i),true);
	    }
		return (false);
	}

	[ContextMenu ("Set Max Amplitude")]
	public virtual  bool  SetMaxAmplitude ()
	{
		animData = true;
		// Passing false keeps each vertex's stored phase and only recomputes amplitude from
		// maxAmplitude.
		ComputeAnimData(transform,false);
		for (int i=0; i<transform.childCount;++i)
	    {
            ComputeAnimData(transform.GetChild(i),false);
	    }
		return (false);
	}

    [ContextMenu("Compute Random Scale")]
	public virtual  bool  ComputRandScale ()
	{
	    // Only direct children are touched; each gets an absolute z scale between 0.85 and 1.5,
	    // and x and y are kept.
	    for (int i=0; i<transform.childCount;++i)
	    {
	        float ammount=Random.Range(0.85f, 1.5f);
	        transform.GetChild(i).localScale = new Vector3(transform.GetChild(i).localScale.x, transform.GetChild(i).localScale.y, ammount);
	    }
	    return (false);
	}

	[ContextMenu ("Compute Random Relative Scale")]
	public virtual  bool  ComputRandRelScale ()
	{
	    for (int i=0; i<transform.childCount;++i)
	    {
	        // Scales the current z by 0.85 to 1.5, e.g. z = 2 becomes 1.7 to 3.0; repeated runs
	        // compound.
	        float ammount=(transform.GetChild(i).localScale.z)*Random.Range(0.85f, 1.5f);
	        transform.GetChild(i).localScale = new Vector3(transform.GetChild(i).localScale.x, transform.GetChild(i).localScale.y, ammount);
	    }
	    return (false);
	}

	public virtual  void  ClearVColor (Transform child)
	{
	    // Children are handled first; each mesh is replaced by a copy rather than edited in place,
	    // so other objects sharing the mesh keep their colors.
	    for (int i=0; i<child.childCount;++i)
	    {
            ClearVColor(child.GetChild(i));
	    }
		MeshFilter meshFilter = (MeshFilter)child.gameObject.GetComponent(typeof(MeshFilter));
		if (meshFilter)
		{
            Mesh mesh = meshFilter.sharedMesh;
            if(mesh != null)
            {
                Mesh newMesh = new Mesh();
                newMesh.name = mesh.name;
                newMesh.vertices = mesh.vertices;
                newMesh.normals = mesh.normals;
                newMesh.uv= mesh.uv;
                newMesh.uv1 = mesh.uv1;
                newMesh.subMeshCount = mesh.subMeshCount;
                for (int s = 0; s < mesh.subMeshCount; ++s)
                    newMesh.SetTriangles(mesh.GetTriangles(s), s);
                // The white array matches the source's color count, so a mesh with no vertex
                // colors still gets none.
                Color[] colors = new Color[mesh.colors.Length];
                for (int i=0; i<colors.Length;++i)
                {
                    colors[i] = Color.white;
                }
                newMesh.colors = colors;
                meshFilter.sharedMesh = newMesh;
            }
		}
	}

	/// <summary>
	/// Works top-down: this object is snapped and baked before its children, so children have
	/// already moved with it when their vertices are sampled.
	/// </summary>
	public virtual  void  ComputeVColor (Transform child)
	{
        RaycastHit hit = new RaycastHit();
        Vector3 start;

        MeshFilter meshFilter = (MeshFilter)child.gameObject.GetComponent(typeof(MeshFilter));
		if (meshFilter)
		{
            Color color = Color.white;
			if(computeGroundTint || updateTransform)
			{
	            start = child.position;
	            // Casting from 2500 above over 5000 units finds ground up to 2500 above or below
	            // the object.
	            start.y += 2500;
	            if(Physics.Raycast(start,Vector3.down, out hit, 5000,  (1 << LayerMask.NameToLayer("Ground"))))
	            {
	                if(updateTransform)
	                {
	                    float y=(hit.point.y-0.05f);
	                    child.position = new Vector3(child.position.x, y, child.position.z);
	                    Vector3 normal =hit.normal;
	                    // Zeroing z keeps the tilt to a turn about world Z; a negative x scale on
	                    // this component's own transform mirrors the normal to match.
	                    normal.z =0;normal=normal.normalized;
	                    if(transform.localScale.x < 0)
	                        normal.x = -normal.x;
	                    float dotAngle = Vector3.Dot(normal, child.forward);
	                    float angle = Mathf.Acos(dotAngle)*Mathf.Rad2Deg;
	                    float vecAngle = Vector3.Angle(normal, child.forward);
	                    // Vector3.Angle is unsigned, so the first turn may go the wrong way; if
	                    // the angle then grows, turning back by the new angle corrects it, e.g.
	                    // 30° off on the wrong side becomes 60° after +30, and -60 lands on the
	                    // normal.
	                    if(vecAngle != 0)
	                    {
	                        child.Rotate(0,0,vecAngle, Space.World);
	                        float vecAngle2 = Vector3.Angle(normal, child.forward);
	                        if(vecAngle2 > vecAngle)
	                            child.Rotate(0,0,-vecAngle2, Space.World);
	                    }
	                }
	            }
			}
			// Ambient light scales every baked vertex color of this mesh.
			if(environmentTint)
				color *= RenderSettings.ambientLight;
		    Mesh mesh = meshFilter.sharedMesh;
		    if(mesh != null)
		    {
                Mesh newMesh = new Mesh();
                newMesh.name = mesh.name;
                newMesh.vertices = mesh.vertices;
                newMesh.normals = mesh.normals;
                newMesh.uv= mesh.uv;
                newMesh.uv1 = mesh.uv1;
                newMesh.subMeshCount = mesh.subMeshCount;
                for (int s = 0; s < mesh.subMeshCount; ++s)
                    newMesh.SetTriangles(mesh.GetTriangles(s), s);
                Color[] colors = new Color[mesh.colors.Length];
                for (int i=0; i<colors.Length;++i)
                {
					// Each vertex is sampled at its world position, after any snapping above.
					colors[i] = color*ComputeColorAt(meshFilter.transform.TransformPoint(mesh.vertices[i]));
                }
                newMesh.colors = colors;
                meshFilter.sharedMesh = newMesh;
                if (bakedMeshes.Remove(mesh))
                    DestroyImmediate(mesh);
                bakedMeshes.Add(newMesh);
            }
		}
		else if(updateTransform)
		{
            // Objects without a mesh filter are only moved in height, never tilted.
            start = child.position;
            start.y += 2500;
            if(Physics.Raycast(start,Vector3.down, out hit, 5000,  (1 << LayerMask.NameToLayer("Ground"))))
            {
                float y=(hit.point.y-0.05f);
                child.position = new Vector3(child.position.x, y, child.position.z);
            }
		}
	    for (int i=0; i<child.childCount;++i)
	    {
            ComputeVColor(child.GetChild(i));
	    }
	}

	/// <summary>
	/// Casts from 100 above the point over 1000 units on the Ground layer and returns white on a
	/// miss, on a hit without a renderer, or when the material has no 2D main texture. Otherwise
	/// the texture is read at the hit UV, then saturation, tint, and either the second-UV x or the
	/// ground's interpolated vertex colors plus blend are applied.
	/// </summary>
	public virtual  Color  ComputeColorAt (Vector3 tmpPos)
	{
        Color color = Color.white;
        RaycastHit hit = new RaycastHit();       
        tmpPos.y += 100;
        if(Physics.Raycast(tmpPos, Vector3.down, out hit, 1000,  (1 << LayerMask.NameToLayer("Ground")))) 
        {
            Vector2 uv= hit.textureCoord;
            Renderer renderer = hit.transform.gameObject.GetComponentInChildren(typeof(Renderer)) as Renderer;
            if(renderer != null)
            {
                float sat=1;
                Color tint=Color.white;
                Color blend = new Color(0,0,0,0);
                Shader shader = renderer.sharedMaterial.shader;
                // Only shaders whose name contains "_desat" supply saturation, tint and blend;
                // otherwise sat 1, white tint and a zero-alpha blend leave the sampled color
                // unchanged.
                if (shader.name.Contains("_desat"))
                {
                    sat= renderer.sharedMaterial.GetFloat("_Saturation");
                    if (renderer.sharedMaterial.HasProperty("_Tint"))
                        tint = renderer.sharedMaterial.GetColor("_Tint");
                    if (renderer.sharedMaterial.HasProperty("_Blend"))
                        blend = renderer.sharedMaterial.GetColor("_Blend");
                }
                Texture2D text = renderer.sharedMaterial.mainTexture as Texture2D;

				if(text != null)
				{
                    color=text.GetPixelBilinear(uv.x, uv.y);
                    if(sat != 1)
                    {
                        // Mixes toward luma by sat: red (1,0,0) has luma 0.299, and sat 0.5 gives
                        // about (0.65,0.15,0.15); sat 0 is fully gray, and Mathf.Lerp clamps sat
                        // above 1 to the original color.
                        Vector3 weights= new Vector3(0.299f, 0.587f, 0.114f);
                        Vector3 v=new Vector3(color.r, color.g, color.b);

                        float dot = Vector3.Dot(v, weights);
                        color.r = Mathf.Lerp(dot, v.x, sat);
                        color.g = Mathf.Lerp(dot, v.y, sat);
                        color.b = Mathf.Lerp(dot, v.z, sat);
                    }
				    color *= tint;
                    MeshFilter mesh = hit.transform.gameObject.GetComponentInChildren(typeof(MeshFilter)) as MeshFilter;
                    // With useUV1 false, as it is initialized, the vertex-color branch below is
                    // the one that runs.
                    if (useUV1 && (mesh.sharedMesh.uv1.Length>0)) {
				        color *= hit.textureCoord2.x;
                    }
                    else if (mesh.sharedMesh.colors!=null && hit.triangleIndex >= 0)
                    {
                        // A ground mesh with fewer colors than vertices gets a full white array
                        // written into its shared mesh, so the index lookups below stay in range.
                        if(mesh.sharedMesh.colors.Length < mesh.sharedMesh.vertices.Length)
                        {
                            Color[] colors = new Color[mesh.sharedMesh.vertices.Length];
                            for (int i=0; i<colors.Length;++i)
                            {
                                colors[i] = Color.white;
                            }
                            mesh.sharedMesh.colors = colors;
                        }
                        // The hit triangle's three corner colors are weighted by the barycentric
                        // coordinates, e.g. (0.5,0.25,0.25) takes half of the first corner; the
                        // product is then pulled toward blend by blend's alpha.
                        int at= mesh.sharedMesh.triangles[hit.triangleIndex*3+0];
                        int ai= mesh.sharedMesh.triangles[hit.triangleIndex*3+1];
                        int av= mesh.sharedMesh.triangles[hit.triangleIndex*3+2];
                        
                        Color ct= mesh.sharedMesh.colors[at];
                        Color ci= mesh.sharedMesh.colors[ai];
                        Color cv= mesh.sharedMesh.colors[av];
                        
                        Vector3 BC = hit.barycentricCoordinate;
                        
                        Color c = ct*BC.x+ci*BC.y+cv*BC.z;
                         
                        color *= c;
                        color = Color.Lerp(color, blend, blend.a);
                    }
				}
            }
        }
		return color;
	}

	/// <summary>
	/// Children first; each mesh becomes a copy whose second UV holds (amplitude, phase) per vertex
	/// and whose vertex alpha holds frequency, with rgb kept from the source.
	/// </summary>
	public virtual  void  ComputeAnimData (Transform child, bool computePhase)
	{
	    for (int i=0; i<child.childCount;++i)
	    {
            ComputeAnimData(child.GetChild(i),computePhase);
	    }
		MeshFilter meshFilter = (MeshFilter)child.gameObject.GetComponent(typeof(MeshFilter));
		if (meshFilter && meshFilter.sharedMesh)
		{
            Mesh newMesh = new Mesh();
            newMesh.name = meshFilter.sharedMesh.name;
            newMesh.vertices = meshFilter.sharedMesh.vertices;
            newMesh.normals = meshFilter.sharedMesh.normals;
            newMesh.colors = meshFilter.sharedMesh.colors;
            newMesh.subMeshCount = meshFilter.sharedMesh.subMeshCount;
            for (int s = 0; s < meshFilter.sharedMesh.subMeshCount; ++s)
                newMesh.SetTriangles(meshFilter.sharedMesh.GetTriangles(s), s);
            newMesh.uv= meshFilter.sharedMesh.uv;
            newMesh.uv1 = meshFilter.sharedMesh.uv1;

            // One random phase from 0 to π per mesh, so all of its vertices share it.
            float tphase= Random.Range(0,Mathf.PI);
            // minZ ends as the highest vertex and maxZ as the lowest along the up axis, so
            // InverseLerp(maxZ, minZ, h) maps the bottom to 0 and the top to 1; with heights 0 to
            // 2 and maxAmplitude 1, a vertex at 1.5 gets 0.75.
            float minZ = float.MinValue;
            float maxZ = float.MaxValue;
            Vector2[] ui2= new Vector2[meshFilter.sharedMesh.uv.Length];
            Vector2[] uv1= newMesh.uv1;
            switch(upVector)
            {
                case UpVector.Y_UP:
                    for (int i=0;i<meshFilter.sharedMesh.vertices.Length;++i)
                    {
                        if(meshFilter.sharedMesh.vertices[i].y > minZ)
                            minZ=meshFilter.sharedMesh.vertices[i].y;
                        if(meshFilter.sharedMesh.vertices[i].y < maxZ)
                            maxZ=meshFilter.sharedMesh.vertices[i].y;
                    }
                    for (int i=0;i<ui2.Length;++i)
                    {
                        ui2[i].x= Mathf.InverseLerp(maxZ, minZ, meshFilter.sharedMesh.vertices[i].y)*maxAmplitude;
                        // With computePhase false, each vertex's existing second-UV y is kept;
                        // vertices without one take the new phase.
                        if(computePhase || (uv1==null) || (i>=uv1.Length))
                            ui2[i].y= tphase;
                        else
                            ui2[i].y= uv1[i].y;
                    }
                    break;
                
                case UpVector.Z_UP:
                    for (int i=0;i<meshFilter.sharedMesh.vertices.Length;++i)
                    {
                        if(meshFilter.sharedMesh.vertices[i].z > minZ)
                            minZ=meshFilter.sharedMesh.vertices[i].z;
                        if(meshFilter.sharedMesh.vertices[i].z < maxZ)
                            maxZ=meshFilter.sharedMesh.vertices[i].z;
                    }
                    for (int i=0;i<ui2.Length;++i)
                    {
                        ui2[i].x= Mathf.InverseLerp(maxZ, minZ, meshFilter.sharedMesh.vertices[i].z)*maxAmplitude;
                        if(computePhase || (uv1==null) || (i>=uv1.Length))
                            ui2[i].y= tphase;
                        else
                            ui2[i].y= uv1[i].y;
                    }
                    break;

                // Any other upVector leaves every entry at (0,0).
                default:
                    break;

              }
            newMesh.uv1 = ui2;
            // Sized by the UV count; vertices past the source's colors get white, and every
            // entry's alpha is set to frequency.
            Color[] colors = new Color[meshFilter.sharedMesh.uv.Length];
            for (int i=0;i<colors.Length;++i)
            {
                if(meshFilter.sharedMesh.colors!=null && i<meshFilter.sharedMesh.colors.Length)
                {
                    colors[i].r=meshFilter.sharedMesh.colors[i].r;
                    colors[i].g=meshFilter.sharedMesh.colors[i].g;
                    colors[i].b=meshFilter.sharedMesh.colors[i].b;
                }
                else
                    colors[i] = Color.white;

                colors[i].a=frequency;
            }
            newMesh.colors = colors;
            meshFilter.sharedMesh = newMesh;
		}
	}

	/// <summary>
	/// Re-bakes while gizmos draw, every 200 to 272 draws (Random.Range(25,35) yields 25 to 34,
	/// times 8), or as soon as the object has moved.
	/// </summary>
	public virtual  void  OnDrawGizmos ()
	{
		if (computeGroundTint != true)
		{
			return;
		}
		frameCount-=1;
		if (frameCount<=0 || transform.position != lastPos)
		{
			frameCount = Random.Range(25, 35)*8;
			lastPos = transform.position;
			ComputeVColor();

		}
	}



}

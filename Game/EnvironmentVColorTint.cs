using System;
using UnityEngine; 

/// <summary>
/// Environment VC tint.
/// DANGER!!!. This replaces the existing vertex colors with the ambient light, keeping their alpha.
/// The script will destroy itself if started.
/// </summary>
[Serializable]
public class EnvironmentVColorTint : MonoBehaviour
{
    public EnvironmentVColorTint()
    {
    }

    /// <summary>
    /// Destroy itself.
    /// </summary>
    public virtual void Start()
    {
        // Removes itself on play; ComputeVColor runs from the component's context menu.
        Destroy(this);
    }

    /// <summary>
    /// Computes the v color.
    /// </summary>
    [ContextMenu("Compute Vertex Color")]
    public virtual bool ComputeVColor()
    {
        ComputeVColor(transform);
        // Children were already visited by the call above; a second pass gives the same colors,
        // since RGB is replaced and alpha carried over.
        for (int i = 0; i < transform.childCount; i++)
        {
            ComputeVColor(transform.GetChild(i));
        }
        return false;
    }

    /// <summary>
    /// Computes the v color.
    /// </summary>
    /// <param name='child'>
    /// Child.
    /// </param>
    public virtual void ComputeVColor(Transform child)
    { //Generate color for another sub node
        int i;
        for (i = 0; i < child.childCount; i++)
        {
            ComputeVColor(child.GetChild(i));
        }
        //Then we compute all of its children
        MeshFilter filter = (MeshFilter)child.gameObject.GetComponent(typeof(MeshFilter));
        //Now we try to get its mesh
        if (filter)
        {
            Mesh mesh = filter.sharedMesh;
            //The mesh must exist
            if (mesh != null)
            { //Generate correspoding color values

                // A new mesh is built so the original asset, and other objects sharing it, keep
                // their colors; only these channels are copied.
                Mesh newMesh = new Mesh();
                newMesh.name = mesh.name;
                //Store all of the vertices of the node
                newMesh.vertices = mesh.vertices;
                newMesh.normals = mesh.normals;
                //Copy UVs
                newMesh.uv = mesh.uv;
                newMesh.uv1 = mesh.uv1;
                //Copy faces
                newMesh.subMeshCount = mesh.subMeshCount;
                for (int s = 0; s < mesh.subMeshCount; ++s)
                    newMesh.SetTriangles(mesh.GetTriangles(s), s);

                //Construct a color buffer that is the same size as the vertices buffer
                Color ambientLightColor = RenderSettings.ambientLight;
                Color[] oldColors = mesh.colors;
                Color[] color = new Color[mesh.vertices.Length];
                for (i = 0; i < mesh.vertices.Length; ++i)
                {
                    //Assign colors
                    color[i].r = ambientLightColor.r;
                    color[i].g = ambientLightColor.g;
                    color[i].b = ambientLightColor.b;
                    // Old alpha is kept; vertices without an old color get 1. Ambient
                    // (0.2,0.2,0.2) and old alpha 0.5 give (0.2,0.2,0.2,0.5).
                    color[i].a = (oldColors == null || i >= oldColors.Length) ? 1f : oldColors[i].a;
                }
                newMesh.colors = color;
                //Build the color for the children!
                filter.sharedMesh = newMesh;
            }
        }
    }
}

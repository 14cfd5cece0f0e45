using System;
using UnityEngine;

/// <summary>
/// TubeVertex.
/// Bundle that contains a point, a radius, and a color.
/// Created for TubeRenderer.cs.
/// </summary>
[Serializable]
public class TubeVertex
{
    /// -- Members --

    /// <summary>
    /// The point.
    /// </summary>
    public Vector3 point;
    /// <summary>
    /// The radius.
    /// </summary>
    public float radius;
    /// <summary>
    /// The color.
    /// </summary>
    public Color color;

    /// -- Methods --

    /// <summary>
    /// Initializes a new instance of the <see cref="TubeVertex"/> class.
    /// </summary>
    /// <param name="pt">Pt.</param>
    /// <param name="r">The radius.</param>
    /// <param name="c">C.</param>
    public TubeVertex(Vector3 pt, float r, Color c)
    {
        /// Set default variables

        point = Vector3.zero;
        // These defaults are overwritten just below, so every field ends up holding the argument.
        radius = 1f;
        color = Color.white;

        /// Set variables given

        point = pt;
        // Values are stored as given; a zero or negative radius is not rejected.
        radius = r;
        color = c;
    }

}

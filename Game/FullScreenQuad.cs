/*
 * Draws a full-screen quad tinted by color after its camera renders, so it works on a camera
 * object. DrawFullScreenQuad is static and draws any material with every one of its passes.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class FullScreenQuad : MonoBehaviour
{
    private Material mat;
    
    public Color color;
    
    public virtual void Awake()
    {
        Shader shader = Shader.Find("viking/Menu/Add");
        mat = new Material(shader);
    }
    
    public virtual void OnPostRender()
    {
        mat.SetColor("_Color", color);
        DrawFullScreenQuad(mat);
    }
    
    public static void DrawFullScreenQuad(Material material)
    {
        GL.PushMatrix();
        // LoadOrtho maps the view to 0..1, so corners at −1 and 1 overhang every edge and the quad
        // covers the whole screen.
        GL.LoadOrtho();
        int i = 0;
        // One quad is drawn for each shader pass.
        for (i = 0; i < material.passCount; i++)
        {
            material.SetPass(i);
            GL.Begin(7);
            GL.Color(Color.white);
            GL.Vertex3(-1, -1, 0.1f);
            GL.Vertex3(1, -1, 0.1f);
            GL.Vertex3(1, 1, 0.1f);
            GL.Vertex3(-1, 1, 0.1f);
            GL.End();
        }
        GL.PopMatrix();
    }
    
    public virtual void Main()
    {
    }
}

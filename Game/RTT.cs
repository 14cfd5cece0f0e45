/*
 * Renders each cached source texture through a glow material into its target when Go starts a
 * pass, then finishes on the next frame. Awake deactivates the object unless GlobalObj enables
 * RTT_Process. Go stores the settings, loads both materials and sets the state to RENDER.
 * OnPostRender then does all the drawing in one call and moves to END. Update sees END, logs the
 * elapsed time, calls GlobalObj.OnRTTComplete and switches the object and its camera off.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RTT : MonoBehaviour
{
	public RTT_State state = RTT_State.IDLE;
	
	private Material mat;
	private Material matMask;
	/// <summary>
	/// Milliseconds from Util.GetCurrentMSec, taken in Go; Update divides the difference by 1000 to
	/// log seconds.
	/// </summary>
	private float totalTime = 0;
	
	public ProcessTexData mainProcessTexData;
	public ProcessTexData[] srcTextures;
	
	public void Awake()
	{
		if(!GlobalObj.instance.RTT_Process) gameObject.SetActive(false);
	}
	
	public void Go(ProcessTexData _mainProcessTexData, ProcessTexData[] _srcTextures)
	{
		mainProcessTexData = _mainProcessTexData;
		srcTextures = _srcTextures;
		
		totalTime = Util.GetCurrentMSec();
		mat = Resources.Load("Materials/PreProcess_Glow") as Material;
		matMask = Resources.Load("Materials/PreProcess_Glow_Mask") as Material;
		state = RTT_State.RENDER;
	}
	
	/// <summary>
	/// Sorts by source width, widest first: for widths 256 and 512 it returns 256, so the 512 entry
	/// comes first. Entries with no data or no texture count as width 0 and go last, which keeps
	/// equal-sized entries next to each other for reuse of the temporary render texture.
	/// </summary>
	public int TexSizeSorter(System.Object a, System.Object b)
	{
		PreProcessTexData aa = a as PreProcessTexData;
		PreProcessTexData bb = b as PreProcessTexData;
		
		int h1 = (aa != null && aa.srcTexture != null) ? aa.srcTexture.width : 0;
		int h2 = (bb != null && bb.srcTexture != null) ? bb.srcTexture.width : 0;
		return h2 - h1;
	}
		
	public void OnPostRender()
	{
		if(state == RTT_State.RENDER)
		{
			if(GlobalObj.instance.texCache.Length>0)
			{
				// Saves the glow settings of mat before per-texture values overwrite them. After
				// the loop they are written back into both mat and matMask.
				Color internalAmbientColor 	= mat.GetColor("_AMBIENT_COLOR");
				Color internalRimColor 		= mat.GetColor("_OUTER_GLOW_COLOR");
				float internalMinRim 		= mat.GetFloat("_OUTER_GLOW_MIN_DVALUE");
				float internalMaxRim 		= mat.GetFloat("_OUTER_GLOW_MAX_DVALUE");
				float internalRimFactor 	= mat.GetFloat("_mskUsed");
				float internalDesaturation 	= mat.GetFloat("_DESATURATION");
				Color internalBlendColor 	= mat.GetColor("_BLEND_COLOR");
				Vector2 internalGlowOffset 	= mat.GetVector("_GLOW_UV_OFFSET");
				
				RenderTexture currentRt = null;
				RenderTexture temp = null;
				int i,j,length;
				
				PreProcessTexData[] texCache = new PreProcessTexData[GlobalObj.instance.texCache.Length];
				for(i=0; i<texCache.Length; i++)
				{
					texCache[i] = GlobalObj.instance.texCache[i];
				}
				
				Array.Sort(texCache, TexSizeSorter);
				
				for(i=0; i<texCache.Length; i++)
				{
					Texture2D tex = texCache[i].srcTexture;
					if(tex)
					{
						// A target that is not a RenderTexture is drawn into a temporary one sized
						// to the source. That temporary is only reallocated when width or height
						// changes and is released once after the loop.
						currentRt = texCache[i].targetTexture as RenderTexture;
						if(currentRt == null)
						{
							if(temp==null || temp.width != tex.width || temp.height != tex.height)
							{
								if(temp) RenderTexture.ReleaseTemporary(temp);
								temp = RenderTexture.GetTemporary(tex.width, tex.height, 32, RenderTextureFormat.ARGB32);
							}
							currentRt = temp;
						}
						if(currentRt)
						{
							// Sets the draw target, and also the surface that ReadPixels copies
							// from further down.
							RenderTexture.active = currentRt;
							
							GL.PushMatrix();
							GL.LoadOrtho();
							
							bool hasMsk = texCache[i].mask != null;
							// Entries with a mask use matMask, which also receives _MaskTex.
							Material useMaterial = !hasMsk ? mat : matMask;
							bool hasColor = false;
							
							length = srcTextures.Length;
							string id;
							// The first srcTextures entry whose texName plus "_TGA" equals the
							// source texture's name supplies the settings. With no match,
							// mainProcessTexData is used.
							for(j=0; j<length; j++)
							{
								id = srcTextures[j].texName + "_TGA";
								if(texCache[i].srcTexture.name == id)
								{
									useMaterial.SetColor("_AMBIENT_COLOR",	srcTextures[j].ambientColor);
									useMaterial.SetColor("_OUTER_GLOW_COLOR",	srcTextures[j].rimColor);
									useMaterial.SetColor("_BLEND_COLOR",	srcTextures[j].blendColor);
									
									useMaterial.SetFloat("_OUTER_GLOW_MIN_DVALUE",	srcTextures[j].minRim);
									useMaterial.SetFloat("_OUTER_GLOW_MAX_DVALUE",	srcTextures[j].maxRim);
									useMaterial.SetFloat("_mskUsed",	srcTextures[j].rimFactor);
									useMaterial.SetFloat("_DESATURATION",	srcTextures[j].desaturation);
									useMaterial.SetVector("_GLOW_UV_OFFSET",srcTextures[j].glowOffset	);
									
									hasColor = true;
									break;
								}
							}
							if(!hasColor)
							{
								useMaterial.SetColor("_AMBIENT_COLOR",	mainProcessTexData.ambientColor);
								useMaterial.SetColor("_OUTER_GLOW_COLOR",	mainProcessTexData.rimColor);
								useMaterial.SetColor("_BLEND_COLOR",	mainProcessTexData.blendColor);
								
								useMaterial.SetFloat("_OUTER_GLOW_MIN_DVALUE",	mainProcessTexData.minRim);
								useMaterial.SetFloat("_OUTER_GLOW_MAX_DVALUE",	mainProcessTexData.maxRim);
								useMaterial.SetFloat("_mskUsed",	mainProcessTexData.rimFactor);
								useMaterial.SetFloat("_DESATURATION",	mainProcessTexData.desaturation);
								useMaterial.SetVector("_GLOW_UV_OFFSET",mainProcessTexData.glowOffset	);
							}
							
							useMaterial.SetTexture("_MainTex", tex);
							if(hasMsk) useMaterial.SetTexture("_MaskTex", texCache[i].mask);
							
							useMaterial.SetPass(0);
							
							// With the orthographic 0..1 projection, this quad fills the whole
							// target and maps the full source texture onto it.
							GL.Begin(GL.QUADS);
							GL.TexCoord2(0, 0);
							GL.Vertex3(0, 0, 0.1f);
							GL.TexCoord2(1, 0);
							GL.Vertex3(1, 0, 0.1f);
							GL.TexCoord2(1, 1);
							GL.Vertex3(1, 1, 0.1f);
							GL.TexCoord2(0, 1);
							GL.Vertex3(0, 1, 0.1f);
							GL.End();
							
							GL.PopMatrix();
							
							// For a Texture2D target, the rendered pixels are copied back from the
							// active render texture. Mipmaps are regenerated only when the source
							// has more than one mip level. Apply(false, false) uploads without
							// updating mipmaps again and leaves the texture readable.
							Texture2D t2d = texCache[i].targetTexture as Texture2D;
							if(t2d != null)
							{
								t2d.mipMapBias = tex.mipMapBias;
								t2d.ReadPixels(new Rect(0, 0, currentRt.width, currentRt.height), 0, 0, tex.mipmapCount > 1);
								t2d.Apply(false,false);
							}
						}
					}
				}
				
				if(temp) RenderTexture.ReleaseTemporary (temp);
				
				mat.SetColor("_AMBIENT_COLOR",	internalAmbientColor);
				mat.SetColor("_OUTER_GLOW_COLOR",	internalRimColor);
				mat.SetColor("_BLEND_COLOR",	internalBlendColor);
				
				mat.SetFloat("_OUTER_GLOW_MIN_DVALUE",	internalMinRim);
				mat.SetFloat("_OUTER_GLOW_MAX_DVALUE",	internalMaxRim);
				mat.SetFloat("_mskUsed",	internalRimFactor);
				mat.SetFloat("_DESATURATION",	internalDesaturation);
				mat.SetVector("_GLOW_UV_OFFSET",internalGlowOffset	);
				
				// Clears texture references left on the shared materials.
				mat.SetTexture("_MainTex", null);
				
				matMask.SetColor("_AMBIENT_COLOR",	internalAmbientColor);
				matMask.SetColor("_OUTER_GLOW_COLOR",	internalRimColor);
				matMask.SetColor("_BLEND_COLOR",	internalBlendColor);
				
				matMask.SetFloat("_OUTER_GLOW_MIN_DVALUE",	internalMinRim);
				matMask.SetFloat("_OUTER_GLOW_MAX_DVALUE",	internalMaxRim);
				matMask.SetFloat("_mskUsed",	internalRimFactor);
				matMask.SetFloat("_DESATURATION",	internalDesaturation);
				matMask.SetVector("_GLOW_UV_OFFSET",internalGlowOffset	);
				
				matMask.SetTexture("_MainTex", null);
				matMask.SetTexture("_MaskTex", null);
			}
			
			// END is set even when the cache is empty, so Update still completes the pass and
			// OnPostRender does no further work.
			state = RTT_State.END;
			if(!SaveData.instance.CurrentProfile().IsRightHanded()) GL.SetRevertBackfacing(true);
		}
	}
	
	public void Update()
	{
		if(state == RTT_State.END)
		{
			if(!SaveData.instance.CurrentProfile().IsRightHanded()) GL.SetRevertBackfacing(true);
			// Elapsed time in seconds since Go.
			Debug.Log("RTT Compute Tex. time: " + ((Util.GetCurrentMSec() - totalTime)/1000f));
			
			GlobalObj.instance.OnRTTComplete();
			
			// Once the object is inactive, no further Update or render callbacks reach this
			// component.
			gameObject.SetActive(false);
			camera.enabled = false;
		}
	}
}

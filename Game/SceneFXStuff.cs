/*
 * Bakes a sky renderer's texture into a render texture once, then switches the sky to a new
 * material that samples the baked result. SkyPreProcess sits on the sky object and sets itself as
 * the static instance in Awake. In Start it attaches a SkyPreProcess_RTT to the main camera and
 * hands it the sky renderer. On that camera's next OnRenderImage, the helper draws the sky into
 * the render texture owned by SkyPreProcess, then removes itself on a later Update. SkyPreProcess
 * also copies the render texture to a Texture2D on pause and blits it back after resume.
 */
using UnityEngine;
using System;

[Serializable]
public class SkyPreProcess : MonoBehaviour
{
[NonSerialized]
public static SkyPreProcess instance;
	
private SkyPreProcess_RTT skyPreProcess;
private RenderTexture screenRT;
public Texture2D screenRTBak;
public bool screenRTRestoreRequested;

/// <summary>
/// Reallocates only when the cached texture is missing or its size differs from the request; the
/// caller passes the sky texture's width and height.
/// </summary>
public virtual RenderTexture GetRT(float width, float height)
{
	if(screenRT==null || screenRT.width != width || screenRT.height != height)
	    screenRT = new RenderTexture((int)width, (int)height, 0); // depth=0
	return screenRT;
}

public virtual void Awake()
{
	instance = this;
}

public virtual void Start()
{
	// Baking needs both a renderer on this object and a main camera; otherwise no helper is added
	// and the sky keeps its original material.
	if(gameObject.renderer != null && Camera.main)
	{
		SkyPreProcess_RTT ap = Camera.main.gameObject.AddComponent(typeof(SkyPreProcess_RTT)) as SkyPreProcess_RTT; // append to game camera
		if(ap)
			ap.Go(gameObject.renderer);
	}
}

public virtual void OnDestroy()
{
	// Clears the static instance only while it still points here, so a newer SkyPreProcess that
	// has already registered is not unset.
	if(instance == this)
		instance = null;
	if(screenRT)
	{
		screenRT.Release();
		screenRT = null;
	}
}

public virtual void OnPause(bool paused)
{
	if(paused)
	{
		if(screenRT)
		{
			// The backup Texture2D is reused when its size already matches the render texture.
			if(screenRTBak == null || screenRTBak.width != screenRT.width || screenRTBak.height != screenRT.height)
			    screenRTBak = new Texture2D(screenRT.width, screenRT.height);
			if(screenRTBak != null)
			{
				// ReadPixels copies from the active render texture, so screenRT must be made
				// active first.
				RenderTexture.active = screenRT;
				screenRTBak.ReadPixels(new Rect(0, 0, screenRT.width, screenRT.height), 0, 0);
				// Uploads the copied pixels without mipmaps and drops the CPU-side copy.
				screenRTBak.Apply(false, true);
			}
		}
	}
	else
	{
		// Resume only sets a flag; the blit back runs in the next Update.
		if(screenRT && screenRTBak)
			screenRTRestoreRequested = true;
	}
}

public virtual void Update()
{
	if(screenRTRestoreRequested)
	{
		// The restore runs once: the backup is destroyed after the blit, so the next pause takes a
		// fresh copy.
		screenRTRestoreRequested = false;
		if(screenRT && screenRTBak)
			Graphics.Blit(screenRTBak, screenRT);
		if(screenRTBak != null)
			Destroy(screenRTBak);
		screenRTBak = null;
	}
}

}

[Serializable]
public class SkyPreProcess_RTT : MonoBehaviour
{
[NonSerialized]
public static int g_SkyHeight = 942;

public SkyPreProcessState state = SkyPreProcessState.IDLE;

public Renderer skyRenderer;

private float totalTime;

public ProcessTexData mainProcessTexData;
public ProcessTexData[] srcTextures;

public virtual void Awake()
{
	// With the global RTT_Process switch off, the component is disabled, so OnRenderImage and
	// Update never run and no bake happens.
	if(!GlobalObj.instance.RTT_Process)
		enabled = false;
}

public virtual void Go(Renderer _skyRenderer)
{
	// Start time in milliseconds, used for the timing log in Update.
	totalTime = Util.GetCurrentMSec();
	skyRenderer = _skyRenderer;
	state = SkyPreProcessState.RENDER;
}

public virtual void OnRenderImage(RenderTexture source, RenderTexture dest)
{
	if(state == SkyPreProcessState.RENDER)
	{
		Texture2D srcTex = skyRenderer.sharedMaterial.GetTexture("_MainTex") as Texture2D;
		RenderTexture destRT = null;
		if(SkyPreProcess.instance)
		    destRT = SkyPreProcess.instance.GetRT(srcTex.width, srcTex.height);
		if(destRT)
		{
			RenderTexture.active = destRT;
			GL.PushMatrix();
			// LoadOrtho maps 0..1 onto the whole target, so vertex positions are fractions of the
			// render texture.
			GL.LoadOrtho();
			
			var texST = skyRenderer.sharedMaterial.GetVector("_MainTex_ST");
			skyRenderer.sharedMaterial.SetPass(0);
			GL.Begin(GL.QUADS);
			if(texST.w == 0 || texST.w == 1) // stretch or repeat in Y
			{
				GL.TexCoord2(0, 1);
				GL.Vertex3(0, 1, 0.1f);
				GL.TexCoord2(1, 1);
				GL.Vertex3(1, 1, 0.1f);
				GL.TexCoord2(1, 0.55f);
				GL.Vertex3(1, 0.55f, 0.1f);
				GL.TexCoord2(0, 0.55f);
				GL.Vertex3(0, 0.55f, 0.1f);
			}
			else if(Mathf.Abs(texST.w-0.5f) <= 0.5f)
			{
				GL.TexCoord2(0, texST.w);
				GL.Vertex3(0, texST.w, 0.1f);
				GL.TexCoord2(1, texST.w);
				GL.Vertex3(1, texST.w, 0.1f);
				GL.TexCoord2(1, 1);
				GL.Vertex3(1, 1, 0.1f);
				GL.TexCoord2(0, 1);
				GL.Vertex3(0, 1, 0.1f);
			}
			else
			{
				GL.TexCoord2(0, 0);
				GL.Vertex3(0, 0, 0.1f);
				GL.TexCoord2(1, 0);
				GL.Vertex3(1, 0, 0.1f);
				GL.TexCoord2(1, 1);
				GL.Vertex3(1, 1, 0.1f);
				GL.TexCoord2(0, 1);
				GL.Vertex3(0, 1, 0.1f);
			}
			
			GL.End();
			GL.PopMatrix();
			RenderTexture.active = null;
			
			var newShader = Shader.Find("viking/BG/sky_baked");
			// If the shader is not found, the texture is still filled, but the sky keeps its
			// original material.
			if(newShader)
			{
				var mat = new Material(newShader);
				mat.name = "Baked_"+skyRenderer.sharedMaterial.name;
				mat.SetTexture("_MainTex", destRT);
				skyRenderer.sharedMaterial = mat;
			}
		}
		
		// END is set even when no render texture was available, so the helper still removes
		// itself.
		state = SkyPreProcessState.END;
		
		if(!SaveData.instance.CurrentProfile().IsRightHanded())
		    GL.SetRevertBackfacing(true);
	}
}

public virtual void  Update()
{
	if(state == SkyPreProcessState.END)
	{
		if(!SaveData.instance.CurrentProfile().IsRightHanded())
		    GL.SetRevertBackfacing(true);
		
		Debug.Log("SkyPreProcess Compute Tex. time: "+(Util.GetCurrentMSec()-totalTime)/1000f);
		Destroy(this);
	}
}
}

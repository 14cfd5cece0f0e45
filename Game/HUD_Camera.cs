/*
 * Draws a full-screen quad on this object that shows a captured screen image, a tinted blur or
 * desaturation of it, or a white fade, animated by a state machine in Update. SimpleScreenGrab
 * picks a camera, lazily creates screenRT and asks GlobalObj to grab into it, then StartFadeIn
 * chooses a material and duration in SetupMaterial. Each Update advances fadeTime by unscaled real
 * time until the state reaches BG_IN and the fade-in callback runs. StartFadeOut counts the same
 * duration down to BG_OUT, hides the quad and re-enables the captured camera. OnPause keeps a CPU
 * copy of screenRT that the next Update after resuming copies back.
 */
using System;

using Boo.Lang;

using Boo.Lang.Runtime;

using UnityEngine;

using UnityScript.Lang;

using Object = UnityEngine.Object;

using RuntimeServices = Boo.Lang.Runtime.RuntimeServices;

[Serializable]
public class HUD_Camera : MonoBehaviour
{
	public AspectType aspectType = AspectType.ASPECT_4_3;

	/// <summary>
	/// Fade duration in seconds; SetupMaterial sets it per mode and UpdateFadeSSInFinalFrame sets
	/// it to 1. Static, so every instance shares it.
	/// </summary>
	[NonSerialized]
	public static float pauseFadeTime = 0.500f;

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one referenced.
	/// </summary>
	[NonSerialized]
	public static HUD_Camera instance;

	private Mesh bgMesh;

	private Material bgMat;

	private Material bgMatBlur;

	private Renderer bgRenderer;

	private Material fadeMat;

	private Material overallMat;

	public Color fadeColor;

	public Texture2D fadeTex;

	public Color bgInColor = Color.grey;

	public float bgInDesatTarget = 0.25F;

	public Texture2D screenTex2D;

	public RenderTexture screenRT;

	/// <summary>
	/// Points at whichever of screenRT or screenTex2D is current; the two Destroy methods repoint
	/// it at the survivor, or null.
	/// </summary>
	public Texture screenTex;

	public float fadeDepth = 1.0F;

	public Texture2D maskTex;

	public FadeMode fadeMode = FadeMode.FADE_DESATURATE;

	public BGState state = BGState.BG_OUT;

	/// <summary>
	/// Seconds into the fade: counts up from 0 during fade-in and down from pauseFadeTime during
	/// fade-out; divided by pauseFadeTime it gives progress.
	/// </summary>
	private float fadeTime;

	/// <summary>
	/// Time.realtimeSinceStartup at the previous step, so fades are unaffected by Time.timeScale.
	/// </summary>
	private float currentTime;

	private ICallable fadeInCB;

	private object fadeInCBData;

	private ICallable fadeOutCB;

	private object fadeOutCBData;

	/// <summary>
	/// Camera whose image was grabbed; EnableRenderer disables it while the quad shows and
	/// re-enables and forgets it when the quad hides.
	/// </summary>
	private Camera capturedCamera;

	public Texture2D screenRTBak;

	public bool screenRTRestoreRequested;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void Start()
	{
		Init();
	}

	public virtual void Init()
	{
		// Returns early once the mesh exists, so repeated Init calls add no second set of
		// components.
		if (bgMesh)
		{
			return;
		}

		CreateBGMesh();
	}

	public virtual void InitScreenTexRT()
	{
		if (screenRT == null)
		{
			int width = Screen.width;
			int height = Screen.height;
			// Screen-sized with a 16-bit depth buffer; created only when none exists, so size is
			// fixed at first use.
			screenRT = new RenderTexture(width, height, 16);
			screenTex = screenRT;
			if (screenTex)
			{
				screenRT.Create();
				screenTex.filterMode = FilterMode.Point;
			}
		}
	}

	public virtual void InitScreenTex2D()
	{
		if (screenTex2D == null)
		{
			int width = Screen.width;
			int height = Screen.height;
			screenTex2D = new Texture2D(width, height, TextureFormat.RGB24, false);
			screenTex = screenTex2D;
			if (screenTex)
			{
				screenTex.filterMode = FilterMode.Point;
			}
		}
	}

	public virtual void DestroyScreenTex2D()
	{
		if (screenTex2D != null)
		{
			// Keeps screenTex on the surviving texture; it ends null if screenRT is also absent.
			if (screenTex == screenTex2D)
				screenTex = screenRT;

			UnityEngine.Object.Destroy(screenTex2D);
			screenTex2D = null;
		}
	}

	public virtual void DestroyScreenRT()
	{
		if (screenRT != null)
		{
			if (screenTex == screenRT)
				screenTex = screenTex2D;

			UnityEngine.Object.Destroy(screenRT);
			screenRT = null;
		}
	}

	public virtual void CreateBGMesh()
	{
		if (bgMesh)
		{
			return;
		}

		bgMesh = new Mesh();
		bgMesh.name = gameObject.name;
		// A unit quad from -0.5 to 0.5 at z = 1 with UVs 0 to 1, split into triangles 0,1,2 and
		// 0,2,3.
		float x1 = -0.5f;
		float x2 = 0.5f;
		Vector2 off = Vector2.zero;
		bgMesh.vertices = new Vector3[] {new Vector3(x1 - off.x, x1 - off.y, 1.0f),
			new Vector3(x2 - off.x, x1 - off.y, 1.0f), new Vector3(x2 - off.x, x2 - off.y, 1.0f),
			new Vector3(x1 - off.x, x2 - off.y, 1.0f)};
		bgMesh.uv = new Vector2[] {new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1)};
		bgMesh.SetTriangles(new int[] {0, 1, 2, 0, 2, 3}, 0);
		MeshFilter mf = (MeshFilter)gameObject.AddComponent(typeof(MeshFilter));
		if (mf)
		{
			mf.sharedMesh = bgMesh;
		}

		bgRenderer = (MeshRenderer)gameObject.AddComponent(typeof(MeshRenderer));
		if (bgRenderer)
		{
			bgMatBlur = new Material(Shader.Find("viking/Menu/HUD_BG_Blur"));
			bgMatBlur.name = "HUD_BG";
			// screenTex may still be null here; SetupMaterial rebinds mainTexture at every fade
			// start.
			bgMatBlur.SetTexture("_MainTex", screenTex);
			bgMatBlur.SetColor("_TintColor", Color.white);
			bgMatBlur.SetFloat("_BlurFactor", 0);
			bgMat = new Material(Shader.Find("viking/Menu/HUD_BG"));
			bgMat.name = "HUD_BG";
			bgMat.SetTexture("_MainTex", screenTex);
			bgMat.SetColor("_TintColor", Color.white);
			bgMat.SetFloat("_BlurFactor", 0);
			bgRenderer.sharedMaterial = bgMat;
			// The quad starts hidden; EnableRenderer shows it.
			bgRenderer.enabled = false;
			fadeMat = new Material(Shader.Find("viking/Menu/HUD_Fade_A8Tex"));
			// Fade material starts fully transparent.
			fadeColor.a = 0;
			fadeMat.SetColor("_Color", fadeColor);
			fadeMat.SetTexture("_MainTex", fadeTex);
			// A mask texture selects the masked variant; SetupOverallMaterial and FADE_FROM_SS
			// bind it only if the shader has _MaskTex.
			if (maskTex != null)
			{
				overallMat = new Material(Shader.Find("viking/Menu/HUD_Overall_Mask"));
			}
			else
			{
				overallMat = new Material(Shader.Find("viking/Menu/HUD_Overall"));
			}

			overallMat.SetColor("_Color", Color.white);
		}
	}

	public virtual void SetupMaterial()
	{
		// Durations: 0.25 s for FADE_FROM_SS, 0.33 s for both desaturate modes, 0.5 s for
		// FADE_TO_WHITE. FADE_FROM_SS_FINAL_FRAME hits default and leaves material and duration as
		// they were.
		switch (fadeMode)
		{
			case FadeMode.FADE_FROM_SS:
			{
				// Clears to white and shows the screenshot at full alpha; UpdateFadeSSIn then
				// lowers the alpha toward the white.
				if (gameObject.camera)
				{
					gameObject.camera.clearFlags = CameraClearFlags.SolidColor;
					gameObject.camera.backgroundColor = Color.white;
				}

				bgRenderer.sharedMaterial = overallMat;
				bgRenderer.sharedMaterial.color = Color.white;
				float fade = 1.0F;
				Color colo = bgRenderer.sharedMaterial.color;
				colo.a = fade;
				bgRenderer.sharedMaterial.color = colo;
				bgRenderer.sharedMaterial.mainTexture = screenTex;
				if (bgRenderer.sharedMaterial.HasProperty("_MaskTex"))
					bgRenderer.sharedMaterial.SetTexture("_MaskTex", maskTex);

				pauseFadeTime = 0.25f;
				break;
			}
			case FadeMode.FADE_BLUR_DESATURATE:
			{
				bgRenderer.sharedMaterial = bgMatBlur;
				bgMatBlur.mainTexture = screenTex;
				bgMatBlur.SetFloat("_BlurFactor", 0);
				bgMatBlur.SetColor("_TintColor", Color.white);
				pauseFadeTime = 0.33f;
				break;
			}
			case FadeMode.FADE_DESATURATE:
			{
				bgRenderer.sharedMaterial = bgMat;
				bgMat.mainTexture = screenTex;
				bgMat.SetFloat("_BlurFactor", 0);
				bgMat.SetColor("_TintColor", Color.white);
				pauseFadeTime = 0.33f;
				break;
			}
			case FadeMode.FADE_TO_WHITE:
			{
				bgRenderer.sharedMaterial = fadeMat;
				bgRenderer.sharedMaterial.color = Color.white;
				float fade = 0;
				Color colo = bgRenderer.sharedMaterial.color;
				colo.a = fade;
				bgRenderer.sharedMaterial.color = colo;
				pauseFadeTime = 0.500f;
				break;
			}
			default:
			{
				break;
			}
		}
	}

	/// <summary>
	/// Jumps straight to BG_IN with an opaque fade material, with no animation and no callback.
	/// </summary>
	public virtual void SetBackgroundIn()
	{
		GlobalObj.instance.SetHudMode(HudMode.FADE);
		state = BGState.BG_IN;
		fadeMode = FadeMode.FADE_TO_WHITE;
		GlobalObj.instance.SetHudLayer(HudLayer.FADE, true);
		bgRenderer.sharedMaterial = fadeMat;
		float fade = 1.0F;
		Color colo = fadeMat.color;
		colo.a = fade;
		fadeMat.color = colo;
		if (gameObject.camera)
		{
			// Depth-only clearing keeps colour already in the buffer under the quad.
			gameObject.camera.clearFlags = CameraClearFlags.Depth;
			gameObject.camera.enabled = true;
		}

		EnableRenderer(true);
	}

	public virtual Material SetupOverallMaterial(Texture tex)
	{
		overallMat.color = Color.white;
		float fade = 1.0F;
		Color colo = overallMat.color;
		colo.a = fade;
		overallMat.color = colo;
		overallMat.mainTexture = tex;
		if (overallMat.HasProperty("_MaskTex"))
			overallMat.SetTexture("_MaskTex", maskTex);

		return overallMat;
	}

	public virtual void SimpleScreenGrab(FadeMode _fadeMode)
	{
		SimpleScreenGrab(_fadeMode, null);
	}

	[DuckTyped()]
	public virtual object SimpleScreenGrab(FadeMode _fadeMode, GameObject currentCam)
	{
		GameObject goCam = null;
		// Camera priority: the argument, then InputMgr's current camera, then Camera.main; with
		// none, nothing happens. The return value is null on every path.
		if (currentCam != null)
			goCam = currentCam;
		else if (InputMgr.instance && InputMgr.instance.currentCam)
			goCam = InputMgr.instance.currentCam.gameObject;
		else if (Camera.main)
			goCam = Camera.main.gameObject;
		else
			return null;

		if (goCam)
		{
			InitScreenTexRT();
			GlobalObj.instance.RequestCamScreenGrab(goCam.camera, screenRT);
			capturedCamera = goCam.camera;
			// The fade begins in this same call, with no callback.
			OnScreenGrabbed(_fadeMode, null, null, 0);
		}

		return null;
	}

	public virtual void OnScreenGrabbed(FadeMode _fadeMode, ICallable fadeInCB, object fadeInCBData, int delay)
	{
		StartFadeIn(_fadeMode, fadeInCB, fadeInCBData, delay);
	}

	public virtual void StartFadeIn(FadeMode _fadeMode, ICallable inCallback, object inCallbackData, int delay)
	{
		GlobalObj.instance.SetHudMode(HudMode.FADE);
		fadeInCB = inCallback;
		fadeInCBData = inCallbackData;
		EnableRenderer(true);
		fadeMode = _fadeMode;
		SetupMaterial();
		state = BGState.BG_FADE_IN;
		// Resetting fadeTime and stamping currentTime makes the first Update measure elapsed time
		// from here.
		fadeTime = 0;
		currentTime = Time.realtimeSinceStartup;
	}

	public virtual void StartFadeOut()
	{
		StartFadeOut(null, null);
	}

	public virtual void StartFadeOut(ICallable outCallback, object outCallbackData)
	{
		fadeOutCB = outCallback;
		fadeOutCBData = outCallbackData;
		state = BGState.BG_FADE_OUT;
		// Counts down from the current pauseFadeTime, so fade-out takes as long as the mode chosen
		// at fade-in, e.g. 0.33 s for FADE_DESATURATE.
		fadeTime = pauseFadeTime;
		currentTime = Time.realtimeSinceStartup;
	}

	public virtual void UpdateBGFadeIn()
	{
		float ct = Time.realtimeSinceStartup;
		float elapsed = ct - currentTime;
		currentTime = ct;
		fadeTime += elapsed;

		switch (fadeMode)
		{
			case FadeMode.FADE_BLUR_DESATURATE:
			{
				UpdateFadeInBlurDesaturate();
				break;
			}
			case FadeMode.FADE_DESATURATE:
			{
				UpdateFadeInDesaturate();
				break;
			}
			case FadeMode.FADE_TO_WHITE:
			{
				UpdateFadeInToWhite();
				break;
			}
			case FadeMode.FADE_FROM_SS:
			{
				UpdateFadeSSIn();
				break;
			}
			case FadeMode.FADE_FROM_SS_FINAL_FRAME:
			{
				UpdateFadeSSInFinalFrame();
				break;
			}
			default:
			{
				break;
			}
		}
	}

	public virtual void UpdateFadeInBlurDesaturate()
	{
		if (fadeTime >= pauseFadeTime)
		{
			// Changing state to BG_IN stops Update calling the fade-in path, so the callback fires
			// once.
			bgMatBlur.SetFloat("_BlurFactor", 1.0F);
			bgMatBlur.SetColor("_TintColor", bgInColor);
			state = BGState.BG_IN;
			if (!(RuntimeServices.EqualityOperator(fadeInCB, null)))
				fadeInCB.Call(new object[] {fadeInCBData});
		}
		else
		{
			// Example: fadeTime 0.165 of 0.33 gives factor 0.5: blur 0.5 and tint halfway from
			// white to bgInColor.
			float factor = fadeTime / pauseFadeTime;
			bgMatBlur.SetFloat("_BlurFactor", Mathf.Lerp(0, 1.0F, factor));
			bgMatBlur.SetColor("_TintColor", Color.Lerp(Color.white, bgInColor, factor));
		}
	}

	public virtual void UpdateFadeInDesaturate()
	{
		if (fadeTime >= pauseFadeTime)
		{
			bgMat.SetFloat("_BlurFactor", bgInDesatTarget);
			bgMat.SetColor("_TintColor", bgInColor);
			state = BGState.BG_IN;
			if (!(RuntimeServices.EqualityOperator(fadeInCB, null)))
				fadeInCB.Call(new object[] {fadeInCBData});
		}
		else
		{
			float factor = fadeTime / pauseFadeTime;
			// Same ramp, but blur stops at bgInDesatTarget: 0.125 at factor 0.5 with the default
			// 0.25.
			bgMat.SetFloat("_BlurFactor", Mathf.Lerp(0, bgInDesatTarget, factor));
			bgMat.SetColor("_TintColor", Color.Lerp(Color.white, bgInColor, factor));
		}
	}

	public virtual float GetFadeFactor()
	{
		// 0 at fade start; can pass 1 on the final fade-in step and falls to 0 during fade-out.
		return fadeTime / pauseFadeTime;
	}

	public virtual void UpdateFadeInToWhite()
	{
		Color colo = Color.white;
		colo.a = fadeTime / pauseFadeTime;
		// Completion only once the ratio passes 1, then alpha is clamped to fully opaque.
		if (colo.a > 1.0F)
		{
			colo.a = 1.0F;
			state = BGState.BG_IN;
			if (!(RuntimeServices.EqualityOperator(fadeInCB, null)))
				fadeInCB.Call(new object[] {fadeInCBData});
		}

		fadeMat.color = colo;
	}

	/// <summary>
	/// Reached one Update after UpdateFadeSSIn hits zero. Fires the callback, switches to an opaque
	/// white fade with pauseFadeTime 1, so a later StartFadeOut fades from white over 1 s, and
	/// frees screenTex2D.
	/// </summary>
	public virtual void UpdateFadeSSInFinalFrame()
	{
		state = BGState.BG_IN;
		if (!(RuntimeServices.EqualityOperator(fadeInCB, null)))
			fadeInCB.Call(new object[] {fadeInCBData});

		fadeMode = FadeMode.FADE_TO_WHITE;
		if (gameObject.camera)
			gameObject.camera.clearFlags = CameraClearFlags.Depth;

		GlobalObj.instance.SetHudLayer(HudLayer.FADE, true);
		bgRenderer.sharedMaterial = fadeMat;
		float fade = 1.0F;
		Color colo = bgRenderer.sharedMaterial.color;
		colo.a = fade;
		bgRenderer.sharedMaterial.color = colo;
		pauseFadeTime = 1.0F;
		DestroyScreenTex2D();
	}

	public virtual void UpdateFadeSSIn()
	{
		Color colo = Color.white;
		// Example: fadeTime 0.125 of 0.25 gives alpha 0.5. At zero the mode changes while state
		// stays BG_FADE_IN, so the next Update runs the final-frame step.
		colo.a = Mathf.Clamp((1.0F - (fadeTime / pauseFadeTime)), 0, 1.0F);
		if (colo.a <= 0)
		{
			colo.a = 0;
			fadeMode = FadeMode.FADE_FROM_SS_FINAL_FRAME;
		}
		else
		{
			bgRenderer.sharedMaterial.color = colo;
		}
	}

	public virtual void UpdateBGFadeOut()
	{
		float ct = Time.realtimeSinceStartup;
		float elapsed = ct - currentTime;
		currentTime = ct;
		// When the current profile is not right-handed, backface culling is reverted on every
		// fade-out step.
		if (!SaveData.instance.CurrentProfile().IsRightHanded())
		{
			GL.SetRevertBackfacing(true);
		}

		fadeTime -= elapsed;

		// Only these three modes fade out; with any other mode fadeTime keeps falling and the
		// state stays BG_FADE_OUT.
		switch (fadeMode)
		{
			case FadeMode.FADE_BLUR_DESATURATE:
			{
				UpdateFadeOutBlurDesaturate();
				break;
			}
			case FadeMode.FADE_DESATURATE:
			{
				UpdateFadeOutDesaturate();
				break;
			}
			case FadeMode.FADE_TO_WHITE:
			{
				UpdateFadeOutToWhite();
				break;
			}
		}
	}

	public virtual void UpdateFadeOutBlurDesaturate()
	{
		if (fadeTime <= 0)
		{
			bgMatBlur.SetFloat("_BlurFactor", 0);
			bgMatBlur.SetColor("_TintColor", Color.white);
			state = BGState.BG_OUT;
			EnableRenderer(false);
			if (!(RuntimeServices.EqualityOperator(fadeOutCB, null)))
				fadeOutCB.Call(new object[] {fadeOutCBData});
		}
		else
		{
			float factor = fadeTime / pauseFadeTime;
			// Blur runs from 1 down to 0 and the tint from bgInColor toward black; on finishing
			// both snap back to 0 and white.
			bgMatBlur.SetFloat("_BlurFactor", factor);
			bgMatBlur.SetColor("_TintColor", Color.Lerp(Color.black, bgInColor, factor));
		}
	}

	public virtual void UpdateFadeOutDesaturate()
	{
		if (fadeTime <= 0)
		{
			bgMat.SetFloat("_BlurFactor", 0);
			bgMat.SetColor("_TintColor", Color.white);
			state = BGState.BG_OUT;
			EnableRenderer(false);
			if (!(RuntimeServices.EqualityOperator(fadeOutCB, null)))
				fadeOutCB.Call(new object[] {fadeOutCBData});
		}
		else
		{
			float factor = fadeTime / pauseFadeTime;
			bgMat.SetFloat("_BlurFactor", Mathf.Lerp(0, bgInDesatTarget, factor));
			bgMat.SetColor("_TintColor", Color.Lerp(Color.black, bgInColor, factor));
		}
	}

	public virtual void UpdateFadeOutToWhite()
	{
		// Reads the current colour so only alpha changes, going from 1 down to 0.
		Color colo = fadeMat.GetColor("_Color");
		colo.a = fadeTime / pauseFadeTime;
		if (colo.a <= 0)
		{
			colo.a = 0;
			state = BGState.BG_OUT;
			EnableRenderer(false);
			state = BGState.BG_OUT;
			if (!(RuntimeServices.EqualityOperator(fadeOutCB, null)))
				fadeOutCB.Call(new object[] {fadeOutCBData});
		}

		fadeMat.SetColor("_Color", colo);
	}

	public virtual void Update()
	{
		switch (state)
		{
			case BGState.BG_FADE_IN:
			{
				UpdateBGFadeIn();
				break;
			}
			case BGState.BG_FADE_OUT:
			{
				UpdateBGFadeOut();
				break;
			}
		}

		// The restore requested by OnPause runs here: the backup is blitted into screenRT and then
		// destroyed either way.
		if (screenRTRestoreRequested)
		{
			screenRTRestoreRequested = false;
			if (screenRT && screenRTBak)
			{
				Graphics.Blit(screenRTBak, screenRT);
			}

			if (screenRTBak != null)
				UnityEngine.Object.Destroy(screenRTBak);
			screenRTBak = null;
		}
	}

	public virtual void EnableRenderer(bool b)
	{
		// Showing the quad disables the captured camera so it stops rendering under the grabbed
		// image; hiding re-enables and releases it.
		if (capturedCamera)
		{
			if (b)
				capturedCamera.enabled = false;
			else
			{
				capturedCamera.enabled = true;
				capturedCamera = null;
			}
		}

		if (bgRenderer)
		{
			bgRenderer.enabled = b;
		}
	}

	public virtual Material GetBgBlurMat()
	{
		return bgMatBlur;
	}

	public virtual Material GetOverAllMaterial()
	{
		return overallMat;
	}

	[ContextMenu("Compute anchors")]
	public virtual void ComputeAnchorDesiredOffset()
	{
		// Editor context-menu action: every child anchor measures its offset against this object's
		// camera.
		Component[] anchors = GetComponentsInChildren(typeof(HUD_Anchor));
		int i = 0;
		int count = anchors.Length;
		for (; i < count; i++)
		{
			HUD_Anchor anchor = anchors[i] as HUD_Anchor;
			anchor.ComputeDesiredOffset(camera);
		}
	}

	public virtual void InitAnchorDesiredOffset()
	{
		InitAnchorDesiredOffsetEx(transform);
	}

	/// <summary>
	/// Depth-first over root and all descendants; each anchor's Init positions it and removes the
	/// component.
	/// </summary>
	public virtual void InitAnchorDesiredOffsetEx(Transform root)
	{
		HUD_Anchor anchor = (HUD_Anchor)root.gameObject.GetComponent(typeof(HUD_Anchor));
		if (anchor)
		{
			anchor.Init(camera);
		}

		int i = 0;
		for (; i < root.childCount; i++)
		{
			InitAnchorDesiredOffsetEx(root.GetChild(i));
		}
	}

	public virtual void OnPause(bool paused)
	{
		if (paused)
		{
			if (screenRT)
			{
				// Reallocates the backup only when missing or its size differs from screenRT.
				if (screenRTBak == null || screenRTBak.width != screenRT.width || screenRTBak.height != screenRT.height)
				{
					screenRTBak = new Texture2D(screenRT.width, screenRT.height);
				}

				if (screenRTBak != null)
				{
					// ReadPixels copies from the active render texture, so screenRT is made active
					// first; Apply uploads without mipmaps.
					RenderTexture.active = screenRT;
					screenRTBak.ReadPixels(new Rect(0, 0, screenRT.width, screenRT.height), 0, 0);
					screenRTBak.Apply(false, true);
				}
			}
		}
		else if (screenRT && screenRTBak)
		{
			screenRTRestoreRequested = true;
		}
	}

	public virtual void Main()
	{
	}
}

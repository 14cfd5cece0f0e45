using UnityEngine;
using System.IO;
using Boo.Lang;

/**
@class
Handle fading in/out, and color transition, on a renderer's material.
*/
[System.Serializable] 
public class MaterialFadeMgr
{
    /// <summary>
    /// Start calls do nothing while FADE_OUT, WHITE_OUT or BURN_OUT is running; HIGHLIGHT and
    /// PERMANENT_BLEND can be replaced by another effect.
    /// </summary>
    [System.Serializable]
    public enum MaterialFadeMgrState
    {
        IDLE,
        FADE_OUT,
        WHITE_OUT,
        BURN_OUT,
        HIGHLIGHT,
        PERMANENT_BLEND
    }

    // Fade-out mgt variables
	static public float fadeOutTime = 0.3f;
	
	public Color highlightColor = Color.white;
	static public float highlightTime = 0.15f;
    /// <summary>
    /// Only alphaRange below is pushed to the shader by the Start methods; this value is not read
    /// here.
    /// </summary>
    static public float alphaRangeOffset = 0.25f;  // The "softness" of the alpha transition from alpha to no alpha

	public MaterialFadeMgrState state = MaterialFadeMgrState.IDLE;

    public Renderer render;
    public Material stdMaterial;
    public Material instancedMaterial;
    public float timer;
    public float maxTimer;
    bool materialInstantiated = false;

    // alpha range control vars
    public Transform trans;     // Object whose position.x will be used to control the alpha range
    /// <summary>
    /// UpdateAlphaRange reverts the lighting once trans.position.x is strictly greater than this.
    /// </summary>
    public float targetTransX;  // pos.x obj must reach before resetting the lighting using this system
    /// <summary>
    /// Added to the standard material's render queue each time the instanced material is swapped in.
    /// </summary>
    public int matOffset;

    // Highlight cb vars
    ICallable highlightEndCB;
    object highlightEndCBData;
    /// <summary>
    /// Pushed as _AlphaRange by every Start method; -10000 matches DefaultAlphaRange.
    /// </summary>
    public float alphaRange = -10000;

    // Shadows
    bool shadowsSetup = false;

    // Tinting vars
    Color permanentBlendColor = new Color(1, 1, 1, 0);

    /// <summary>
    /// autoComputeMaterials false leaves stdMaterial and instancedMaterial null until
    /// BackupMaterials is called, and every effect needs them.
    /// </summary>
    public MaterialFadeMgr(Renderer _render, bool autoComputeMaterials)
    {
        // Alpha 0 means no permanent tint; IsPermanentBlend only checks alpha.
        permanentBlendColor = new Color(1, 1, 1, 0);
		render = _render;
		if (autoComputeMaterials) BackupMaterials();
    }
	
	virtual public void OnDestroy()
	{
		Reset();
	}

    virtual public void BackupMaterials()
    {
		// BGFLIGHTING hardcoded "TintBlend"
		var shaderName = render.sharedMaterial.shader.name;
		// A shader named "A/B" looks for "A/TintBlend/tintBlend_B"; if that is not found, the
		// original shader is kept.
		var shaderRoot = Path.GetDirectoryName(shaderName);
		var newShaderPath = 	shaderRoot + "/TintBlend/tintBlend_" + Path.GetFileName(shaderName);
		
		var newShader = Shader.Find(newShaderPath);
		if (!newShader)
			BackupMaterials(render.sharedMaterial.shader);
		else
        	BackupMaterials(newShader);
    }

    /// <summary>
    /// Must run while the renderer still shows its own material: the copy is taken from
    /// sharedMaterial, so calling it while swapped would back up the instance.
    /// </summary>
    virtual public void BackupMaterials(Shader shader)
    {
        stdMaterial = render.sharedMaterial;
        instancedMaterial = new Material(stdMaterial); // = backup and the material that will be used, and potentially lighten up
        // Reset render queue based on shader setup referred to by this material
        instancedMaterial.renderQueue = stdMaterial.renderQueue;
        
        // Reset shader so that background props standard shader will be used if ever fade out is required
		if (shader)
        	instancedMaterial.shader = shader;
        
		DefaultAlphaRange();
    }

    /// <summary>
    /// When a permanent tint is active, the tint multiplies the RGB and the larger alpha wins, e.g.
    /// (1,1,1,0.5) fade over tint (0.5,0,0,0.8) gives (0.5,0,0,0.8).
    /// </summary>
    virtual public void SetBlendColorParam(Color color)
    {
        // Need to combine the permanent blend color with the fading color
        if (permanentBlendColor.a <= 0)
            render.sharedMaterial.SetColor("_Blend", color);
        else
        {
            var col = new Color(color.r * permanentBlendColor.r, color.g * permanentBlendColor.g, color.b * permanentBlendColor.b, Mathf.Max(color.a, permanentBlendColor.a));
            render.sharedMaterial.SetColor("_Blend", col);
        }
    }

    /// <summary>
    /// These setters write to whatever material the renderer shows, so they only touch the copy
    /// after InstantiateMaterials(true).
    /// </summary>
    virtual public void SetColorParam(string param, Color color)
    {
        render.sharedMaterial.SetColor(param, color);
    }

    virtual public Color GetColorParam(string param)
    {
        // White stands in when the renderer has no material.
        return (render.sharedMaterial) ? render.sharedMaterial.GetColor(param) : Color.white;
    }

    virtual public void SetVectorParam(string param, Vector4 v)
    {
        render.sharedMaterial.SetVector(param, v);
    }

    virtual public void SetFloatParam(string param, float f)
    {
        render.sharedMaterial.SetFloat(param, f);
    }

    /// <summary>
    /// The light material uses a param to determine where an alpha transition occurs across the x axis. this overrides the alpha on that color pass to provide lighting on that material.
    /// </summary>
    /// <param name="pos">The new pos to set according to this object</param>
    /// <param name="_trans">The _trans object to use to determine when this reverts to a different lighting setup. Typically the obj itself, or character</param>
    /// <param name="_targetTransX">The _target trans x pos. Once passed, it resets the light based on the existing alpha param</param>
    virtual public void SetAlphaRange(float posX, Transform _trans, float _targetTransX)
    {
        if (render)
        {
            // Swap before writing params so the shared backup material is never changed.
            InstantiateMaterials(true);
            SetFloatParam("_AlphaRange", posX);
            trans = _trans;
            targetTransX = _targetTransX;
            SetColorParam("_Tint", Color.white);
        }
    }

    virtual public void ResetAlphaRange()
    {
        if (trans)
        {
            trans = null;
            // Only things in idle mode can be reverted back safely, because fadeouts/ other color transitions will conflict
            if (state == MaterialFadeMgrState.IDLE) 
            {
                // Reset the copy's params before swapping back, so the next swap starts clean.
                ResetInstantiatedMaterials();
                InstantiateMaterials(false);
            }
        }
    }

    virtual public void UpdateAlphaRange()
    {
        // Nothing happens until SetAlphaRange supplies a transform.
        if (trans)
            if (trans.position.x > targetTransX)
            {
                ResetAlphaRange();
            }
    }

    virtual public void StartFadeOut()
    {
        if (state == MaterialFadeMgrState.FADE_OUT || state == MaterialFadeMgrState.WHITE_OUT || state == MaterialFadeMgrState.BURN_OUT)
            return;

        if (render)
        {
            state = MaterialFadeMgrState.FADE_OUT;

            InstantiateMaterials(true);
            SetColorParam("_Tint", Color.white);
            SetFloatParam("_AlphaRange", alphaRange);
            // timer counts down from maxTimer; Update uses timer / maxTimer as the remaining
            // fraction.
            timer = fadeOutTime;
            maxTimer = fadeOutTime;
        }
    }

    virtual public void StartWhiteOut()
    {
        if (state == MaterialFadeMgrState.FADE_OUT || state == MaterialFadeMgrState.WHITE_OUT || state == MaterialFadeMgrState.BURN_OUT)
            return;

        if (render)
        {
            state = MaterialFadeMgrState.WHITE_OUT;

            InstantiateMaterials(true);
            SetColorParam("_Tint", Color.white);
            var col = Color.white;
            col.a = 0;
            SetBlendColorParam(col);
            SetFloatParam("_AlphaRange", alphaRange);
            timer = fadeOutTime;
            maxTimer = fadeOutTime;
        }
    }

    virtual public void StartBurnOut(float time)
    {
        if (state == MaterialFadeMgrState.FADE_OUT || state == MaterialFadeMgrState.WHITE_OUT || state == MaterialFadeMgrState.BURN_OUT)
            return;

        if (render)
        {
            state = MaterialFadeMgrState.BURN_OUT;

            // Written after the swap, so this black lands on the copy, not the backup material.
            InstantiateMaterials(true);
            SetBlendColorParam(Color.black);
            SetColorParam("_Tint", Color.black);
            SetFloatParam("_AlphaRange", alphaRange);
            // Zero or negative time falls back to fadeOutTime.
            maxTimer = (time <= 0) ? fadeOutTime : time;
            timer = maxTimer;
        }
    }

    virtual public void StartHighlight()
    {
        StartHighlight(null, null, Color.white);
    }

    virtual public void StartHighlight(ICallable callback, object callbackData, Color color)
    {
        // The colour and callback are stored even when the call is refused because a fade-out is
        // running; that callback then never fires.
        highlightColor = color;
        highlightEndCB = callback;
        highlightEndCBData = callbackData;

        if (state == MaterialFadeMgrState.FADE_OUT || state == MaterialFadeMgrState.WHITE_OUT || state == MaterialFadeMgrState.BURN_OUT)
            return;

        if (render)
        {
            state = MaterialFadeMgrState.HIGHLIGHT;

            InstantiateMaterials(true);
            SetBlendColorParam(highlightColor);
            SetColorParam("_Tint", highlightColor);
            SetFloatParam("_AlphaRange", alphaRange);
            timer = highlightTime;
            maxTimer = highlightTime;
        }
    }

    virtual public void SetPermanentBlend(Color color)
    {
        permanentBlendColor = color;

        if (IsPermanentBlend())
        {
            if (render)
            {
                InstantiateMaterials(true);
                SetColorParam("_Blend", permanentBlendColor);
                SetColorParam("_Tint", Color.white);
                SetFloatParam("_AlphaRange", alphaRange);
                // A running effect keeps its state; StartIdle switches to PERMANENT_BLEND when it
                // ends.
                if (state == MaterialFadeMgrState.IDLE) state = MaterialFadeMgrState.PERMANENT_BLEND;
            }
        }
        else if (state == MaterialFadeMgrState.PERMANENT_BLEND)
            StartIdle();
    }

    virtual public bool IsPermanentBlend()
    {
        return permanentBlendColor.a > 0;
    }

    virtual public void StartIdle()
    {
        if (IsPermanentBlend())
            state = MaterialFadeMgrState.PERMANENT_BLEND;
        else
        {
            state = MaterialFadeMgrState.IDLE;
            // An active alpha range keeps the copy shown; ResetAlphaRange swaps back later.
            if (trans == null) // If alpha range based lighting transition, don't switch back materials
            {
                ResetInstantiatedMaterials();
                InstantiateMaterials(false);
            }
        }
    }

    virtual public void Update()
    {
        switch (state)
        {
            case MaterialFadeMgrState.PERMANENT_BLEND:
            case MaterialFadeMgrState.IDLE:
                break;

            case MaterialFadeMgrState.FADE_OUT:
                UpdateFadeOut();
                break;

            case MaterialFadeMgrState.WHITE_OUT:
                UpdateWhiteOut();
                break;

            case MaterialFadeMgrState.BURN_OUT:
                UpdateBurnOut();
                break;

            case MaterialFadeMgrState.HIGHLIGHT:
                UpdateHightlight();
                break;
        }

        // Runs every frame in all states, so the alpha range can revert during effects too.
        UpdateAlphaRange();
    }

    virtual public void UpdateFadeOut()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            timer = 0;
            // The renderer stays hidden after a fade-out; only Reset enables it again.
            render.enabled = false;
        }

        Color col = Color.white;
        // Written before StartIdle, so on the last frame alpha 0 lands on the copy before any
        // swap back.
        col.a = timer / maxTimer;
        SetColorParam("_Tint", col); // col.a = 0 should have equal result "visually"
        if (timer <= 0) StartIdle();
    }

    virtual public void UpdateWhiteOut()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            timer = 0;
            render.enabled = false;
        }

        // White out for first half of transition
        if (timer >= maxTimer*0.5f)
        {
            Color col = Color.grey;
            // Blend alpha rises from 0 at the start to 1 at half time, e.g. timer/maxTimer 0.75
            // gives 0.5.
            col.a = Mathf.InverseLerp(1.0f, 0.5f, timer / maxTimer);
            col.a = Mathf.Clamp01(col.a);
            SetBlendColorParam(col);
        }

        // White -> Black transition over second half of transition
        if (timer <= maxTimer*0.5f)
        {
            Color col = Color.grey;
            // Tint alpha falls from 1 at half time to 0 at the end.
            col.a = timer / (maxTimer*0.5f);
            col.a = Mathf.Clamp(col.a, 0, 1);
            SetColorParam("_Tint", col);
            SetBlendColorParam(Color.grey);
        }

        if (timer <= 0) StartIdle();
    }

    virtual public void UpdateBurnOut()
    {
        timer -= Time.deltaTime;

        // Black is held until the last fadeOutTime seconds, then the timer drops by two frames per
        // frame, so that last part takes half as long.
        if (timer < fadeOutTime)
        {
            timer -= Time.deltaTime;

            if (timer <= 0)
            {
                timer = 0;
                render.enabled = false;
            }

            Color col = Color.black;
            // Divided by the full time, so the alpha starts below 1: time 1 with fadeOutTime 0.3
            // starts near 0.3.
            col.a = timer / maxTimer;
            SetColorParam("_Tint", col); // col.a = 0 should have equal result "visually"
            if (timer <= 0) StartIdle();
        }
        else
        {
            SetColorParam("_Tint", Color.black);
        }
    }

    virtual public void UpdateHightlight()
    {
        timer -= Time.deltaTime;

        if (timer <= 0)
        {
            timer = 0;
            StartIdle();

            if (highlightEndCB != null)
                highlightEndCB.Call(new object[] { highlightEndCBData });
        }

        Color col = highlightColor;
        col.a = timer / maxTimer;
        SetBlendColorParam(col);
    }

    virtual public void InstantiateMaterials(bool b)
    {
        if (!render) return;

        // Repeated calls with the same flag do nothing, so matOffset is added to the render queue
        // only on an actual swap.
        if (materialInstantiated != b)
        {
            materialInstantiated = b;

            if (materialInstantiated)
            {
                render.sharedMaterial = instancedMaterial;
                instancedMaterial.renderQueue = stdMaterial.renderQueue + matOffset;

                // Shadows are set up once per copy, the first time it is swapped in.
                if (!shadowsSetup && typeof(GlobalObj) != null && GlobalObj.instance.shadowSegments)
                {
                    shadowsSetup = true;
                    GlobalObj.SetupShadows(GlobalObj.instance.shadowSegments, instancedMaterial);
                }
            }
            else
                render.sharedMaterial = stdMaterial;
        }
    }

    virtual public void ResetInstantiatedMaterials()
    {
        if (instancedMaterial == null) return;

        var col = Color.white;
        col.a = 0;
        instancedMaterial.SetColor("_Blend", col);
        instancedMaterial.SetColor("_Tint", Color.white);
        DefaultAlphaRange();
    }

    virtual public void DefaultAlphaRange()
    {
        // -10000 is the value used for "no alpha range".
        instancedMaterial.SetFloat("_AlphaRange", -10000);
    }

    virtual public void Reset()
    {
		permanentBlendColor = new Color(1, 1, 1, 0);
		// Undoes render.enabled = false from the fade-out and burn-out ends.
		if (render) render.enabled = true;
        ResetInstantiatedMaterials();
        InstantiateMaterials(false);
        StartIdle();
    }
	
	virtual public void SetAlphaClampX(float clampX)
	{	
	}
}

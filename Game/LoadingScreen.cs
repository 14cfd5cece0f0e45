/*
 * Draws a material over the whole screen as an overlay whose alpha fades between 0 and 1, from one
 * instance that survives scene loads. Awake gives it a camera that renders no scene objects, so
 * Unity calls OnPostRender, where UpdateFadeGUI steps alpha and draws the quad. FadeIn drives
 * alpha to 1 and FadeOut to 0. When a fade ends, the render pass only sets a flag, and the next
 * Update runs the stored callback; a finished FadeOut also hides the overlay.
 */
using System;
using UnityEngine;

[Serializable]
public class LoadingScreen : MonoBehaviour
{
    [NonSerialized]
    public static LoadingScreen instance;
    
    private float fadeSpeed = 0.3f;
    private float drawDepth = -1000;
    /// <summary>
    /// Starting at -1, with FadeStartup setting alpha to 1, the overlay clears by itself at launch,
    /// taking about 3.3 seconds at the initial speed of 0.3 per second, unless a fade call changes
    /// it first.
    /// </summary>
    private int fadeDir = -1;
    private float fadeTime = 1;
    private int texSize = 1;
    public Color fadeColor;
    public Material mat;
    private Camera cam;
    public float defFadeTime;
    private Action<object> fadeOutCB;
    private object fadeOutCBData;
    private Action<object> fadeInCB;
    private object fadeInCBData;
    /// <summary>
    /// These two flags are set in the render pass and consumed in Update, so callbacks never run
    /// inside OnPostRender.
    /// </summary>
    private bool callFadeInCB;
    private bool callFadeOutCB;
    
    public LoadingScreen()
    {
        fadeColor = Color.white;
        defFadeTime = 0.33f;
    }
    
    public virtual void Awake()
    {
        // A later instance calls Util.DestroyOffspring on its object and removes this component,
        // so the first instance stays in charge.
        if ((LoadingScreen.instance))
        {
            Util.DestroyOffspring((this.gameObject));
            UnityEngine.Object.Destroy(this);
        }
        else 
        {
            instance = this;
            Util.RecursiveDontDestroyOnLoad((this.transform));
            if ((this.camera == null && cam == null))
            {
                // The camera stays disabled until Show(true), renders last at depth 1000, clears
                // nothing and culls every layer, so it serves only to trigger OnPostRender here.
                cam = (this.gameObject.AddComponent(typeof(Camera)) as Camera);
                if ((cam))
                {
                    cam.depth = 1000;
                    cam.enabled = false;
                    this.camera.clearFlags = CameraClearFlags.Nothing;
                    this.camera.cullingMask = 0;
                }
            }
            // When a material is assigned, its colour seeds the overlay tint.
            if ((mat))
                fadeColor = mat.GetColor("_Color");
        }
    }
    
    public virtual void Update()
    {
        if (callFadeInCB)
        {
            callFadeInCB = false;
            if (fadeInCB != null)
            {
                fadeInCB(fadeInCBData);
                fadeInCB = null;
                fadeInCBData = null;
            }
        }
        if (callFadeOutCB)
        {
            callFadeOutCB = false;
            if (fadeOutCB != null)
            {
                fadeOutCB(fadeOutCBData);
                fadeOutCB = null;
                fadeOutCBData = null;
            }
            // Deactivating the object stops both Update and drawing until a FadeIn or FadeOut call
            // runs Show(true).
            Show(false);
        }
    }
    
    public virtual void OnPostRender()
    {
        UpdateFadeGUI();
    }
    
    public virtual void Start()
    {
        FadeStartup();
    }
    
    public virtual void FadeStartup()
    {
        fadeColor.a = 1;
    }
    
    public virtual void UpdateFadeGUI()
    {
        float z = 0;
        if ((fadeDir != 0))
            if (!(Time.deltaTime <= 0))
            {
                // With FadeIn(0.33), the speed is about 3.03 per second, so at 60 frames per
                // second alpha rises about 0.05 a frame and reaches 1 in roughly 20 frames, where
                // it is clamped and fadeDir becomes 0.
                fadeColor.a = fadeColor.a + fadeDir * fadeSpeed * Time.deltaTime;
                if (!(fadeColor.a < 1))
                {
                    callFadeInCB = true;
                    fadeColor.a = 1;
                    fadeDir = (int)(z);
                }
                if (!(fadeColor.a > 0))
                {
                    callFadeOutCB = true;
                    fadeColor.a = 0;
                    fadeDir = (int)(z);
                }
            }
        // Nothing is drawn at zero alpha; otherwise each material pass draws a quad from -1 to 1,
        // covering the whole 0 to 1 view set by GL.LoadOrtho.
        if (!(fadeColor.a <= 0))
        {
            this.mat.SetColor("_Color", fadeColor);
            Vector2 _Position = new Vector2(0, 0);
            GL.PushMatrix();
            GL.LoadOrtho();
            for (int i = 0; i < this.mat.passCount; i++)
            {
                this.mat.SetPass(i);
                GL.Begin(GL.QUADS);
                GL.TexCoord2(0, 0 - _Position.y);
                GL.Vertex3(-1 - _Position.x, -1 - _Position.y, 0.1f);
                GL.TexCoord2(1, 0 - _Position.y);
                GL.Vertex3(1 - _Position.x, -1 - _Position.y, 0.1f);
                GL.TexCoord2(1, 1 - _Position.y);
                GL.Vertex3(1 - _Position.x, 1 - _Position.y, 0.1f);
                GL.TexCoord2(0, 1 - _Position.y);
                GL.Vertex3(-1 - _Position.x, 1 - _Position.y, 0.1f);
                GL.End();
            }
            GL.PopMatrix();
        }
    }
    
    public virtual void FadeIn()
    {
        FadeIn(DefFadeInTime(), (Action<object>)null, null);
    }
    
    public virtual void FadeIn(float _fadeTime)
    {
        FadeIn(_fadeTime, (Action<object>)null, null);
    }
    
    public virtual void FadeIn(float _fadeTime, Action<object> callback)
    {
        FadeIn(_fadeTime, callback, null);
    }
    
    public virtual void FadeIn(Action<object> callback)
    {
        FadeIn(DefFadeInTime(), callback, null);
    }
    
    public virtual void FadeIn(float _fadeTime, Action<object> callback, object cbData)
    {
        // Speed is the reciprocal of the duration, so a zero duration makes it infinite and the
        // fade ends on the first drawn frame; a new call replaces any pending callback.
        Show(true);
        fadeDir = 1;
        fadeSpeed = 1.0f / _fadeTime;
        fadeInCB = callback;
        fadeInCBData = cbData;
    }
    
    public virtual void FadeOut()
    {
        FadeOut(DefFadeOutTime(), (Action<object>)null, null);
    }
    
    public virtual void FadeOut(float _fadeTime)
    {
        FadeOut(_fadeTime, (Action<object>)null, null);
    }
    
    public virtual void FadeOut(float _fadeTime, Action<object> callback)
    {
        FadeOut(_fadeTime, callback, null);
    }
    
    public virtual void FadeOut(Action<object> callback)
    {
        FadeOut(DefFadeOutTime(), callback, null);
    }
    
    public virtual void FadeOut(float _fadeTime, Action<object> callback, object cbData)
    {
        Show(true);
        fadeDir = -1;
        fadeSpeed = 1.0f / _fadeTime;
        fadeOutCB = callback;
        fadeOutCBData = cbData;
    }
    
    public virtual void Show(bool b)
    {
        this.gameObject.SetActive(b);
        cam.enabled = b;
    }
    
    /// <summary>
    /// Fade-outs default to 2.5 times defFadeTime, which is 0.825 seconds with 0.33.
    /// </summary>
    public virtual float DefFadeOutTime()
    {
        return defFadeTime * 2.5f;
    }
    
    public virtual float DefFadeInTime()
    {
        return defFadeTime;
    }
    
    public virtual float GetAlpha()
    {
        return fadeColor.a;
    }
    
    public virtual void SetAlpha(float alpha)
    {
        fadeColor.a = alpha;
    }
    
    /// <summary>
    /// Only RGB change, so the current fade alpha is kept.
    /// </summary>
    public virtual void SetFadeColor(Color _color)
    {
        fadeColor.r = _color.r;
        fadeColor.g = _color.g;
        fadeColor.b = _color.b;
    }
    
    public virtual void Main()
    {
    }
}

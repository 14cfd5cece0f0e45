/// <summary>
/// Captures one camera frame into the HUD camera's screenRT for the ScreenGrab flow, with an
/// optional downscaled blurred copy. RequestGrab points the camera at screenRT and sets REQUESTED.
/// The next OnPostRender in that state first lets a ReflectCamera on the same object composite the
/// water, then blurs into blurRt, copies the frame back to the screen and sets CAPTURED. After
/// that, OnPreRender stops rendering into screenRT, and the base Update calls the OnScreenCaptured
/// override, which hands the frame to the HUD and restores the camera. InitBlur sets up the blur
/// state once, and every later grab reuses it.
/// </summary>
[System.Serializable]
public class ScreenGrab_RTT : ScreenGrab
{
    /// <summary>
    /// Holds the clear flags from before RequestGrab forced SolidColor; they are restored only if
    /// the camera still targets screenRT.
    /// </summary>
    public UnityEngine.CameraClearFlags camFlags;
    /// <summary>
    /// A non-null value marks the blur as set up, and InitBlur then returns early.
    /// </summary>
    public UnityEngine.RenderTexture blurRt;
    public int blurDownScale;
    /// <summary>
    /// With zero passes, the downsampled frame is copied to blurRt unblurred.
    /// </summary>
    public int blurIterations;
    public float blurSpread;
    public UnityEngine.Material blurMaterial;
    
    /// <summary>
    /// Redirects the camera into the HUD's screenRT, optionally blurs the frame, then restores the
    /// camera.
    /// </summary>
    public ScreenGrab_RTT()
    {
        this.blurSpread = 0.6f;
    }
    
    public override void RequestGrab(FadeMode _fadeMode, Boo.Lang.ICallable inCallback, object inCbData, int _delay)
    {
        // Only blur-desaturate fades create the blur target, and it is bound as _BlurTex on the
        // HUD background material.
        if (_fadeMode == FadeMode.FADE_BLUR_DESATURATE)
        {
            // This gives a down scale of 3, three passes and tap offsets of 0.5, 1.1 and 1.7.
            this.InitBlur(3, 3, 0.6f, HUD_Camera.instance.GetBgBlurMat());
        }
        base.RequestGrab(_fadeMode, inCallback, inCbData, _delay);
        // The clear flags are saved before being forced to SolidColor, and OnScreenCaptured
        // restores them.
        this.hudCamera.InitScreenTexRT();
        // The camera keeps rendering into screenRT until OnPreRender or OnScreenCaptured clears
        // the target.
        this.camera.targetTexture = this.hudCamera.screenRT;
        this.camFlags = this.camera.clearFlags;
        this.camera.clearFlags = UnityEngine.CameraClearFlags.SolidColor;
    }
    
    public virtual void OnPostRender()
    {
        ScreenGrab_RTT sg = this;
        // Checking the state limits the capture to one frame, even though the component stays
        // alive until Update sees CAPTURED.
        if (this.state == ScreenGrabState.REQUESTED)
        {
            ReflectCamera rc = (this.gameObject.GetComponent(typeof(ReflectCamera)) as ReflectCamera);
            if (rc)
            {
                // The water reflection is composited first, so the grabbed frame includes it.
                rc.DoOnPostRender();
            }
            // blurMaterial is null when no blur fade was requested or the shader was not found,
            // and then blurring is skipped.
            if (this.blurMaterial)
            {
                int i = default(int);
                UnityEngine.RenderTexture buffer = UnityEngine.RenderTexture.GetTemporary(UnityEngine.Screen.width >> (this.blurDownScale & 0x1f), UnityEngine.Screen.height >> (this.blurDownScale & 0x1f), 0);
                UnityEngine.RenderTexture buffer2 = UnityEngine.RenderTexture.GetTemporary(UnityEngine.Screen.width >> (this.blurDownScale & 0x1f), UnityEngine.Screen.height >> (this.blurDownScale & 0x1f), 0);
                // This samples the full-size captured frame into the first downscaled buffer.
                sg.DownSample(this.hudCamera.screenRT, buffer);
                bool last = true;
                for (i = 0; i < this.blurIterations; i++)
                {
                    if (last)
                    {
                        this.FourTapCone(buffer, buffer2, i);
                    }
                    else
                    {
                        this.FourTapCone(buffer2, buffer, i);
                    }
                    last = !last;
                }
                // For example, three passes go buffer to buffer2, buffer2 to buffer, then buffer
                // to buffer2, which leaves last false, so buffer2 is copied.
                if (last)
                {
                    UnityEngine.Graphics.Blit(buffer, this.blurRt);
                }
                else
                {
                    UnityEngine.Graphics.Blit(buffer2, this.blurRt);
                }
                UnityEngine.RenderTexture.active = null;
                UnityEngine.RenderTexture.ReleaseTemporary(buffer);
                UnityEngine.RenderTexture.ReleaseTemporary(buffer2);
            }
            // Blitting to null copies the captured frame back to the screen, so the frame does not
            // go blank.
            UnityEngine.RenderTexture actual = null;
            UnityEngine.Graphics.Blit(this.hudCamera.screenRT, actual);
            this.hudCamera.DestroyScreenTex2D();
            // The base Update sees CAPTURED on its next run and calls OnScreenCaptured.
            this.state = ScreenGrabState.CAPTURED;
        }
    }
    
    public virtual void OnPreRender()
    {
        // Once the capture is done, the camera stops rendering into screenRT so the frozen image
        // stays unchanged.
        if (this.state >= ScreenGrabState.CAPTURED && this.camera.targetTexture == this.hudCamera.screenRT)
        {
            this.camera.targetTexture = null;
        }
    }
    
    public override void OnScreenCaptured()
    {
        // The base call destroys this component, but Unity delays Destroy until the end of the
        // frame, so the restore below still runs.
        base.OnScreenCaptured();
        if (this.camera.targetTexture == this.hudCamera.screenRT)
        {
            this.camera.clearFlags = this.camFlags;
            this.camera.targetTexture = null;
        }
    }
    
    public virtual void InitBlur(int _blurDownScale, int _blurIterations, float _blurSpread, UnityEngine.Material blurTargetMat)
    {
        // Only the first call sets up the blur; later calls keep the existing settings.
        if (this.blurRt != null)
        {
            return;
        }
        if (_blurDownScale > 0)
        {
            this.blurDownScale = _blurDownScale;
            this.blurIterations = _blurIterations;
            this.blurSpread = _blurSpread;
            this.InitBlurMaterial();
            // For example, a down scale of 3 on a 1920x1080 screen gives a 240x135 target.
            this.blurRt = new UnityEngine.RenderTexture(UnityEngine.Screen.width >> (this.blurDownScale & 0x1f), UnityEngine.Screen.height >> (this.blurDownScale & 0x1f), 16, UnityEngine.RenderTextureFormat.ARGB32);
            this.blurRt.Create();
            blurTargetMat.SetTexture("_BlurTex", this.blurRt);
        }
    }
    
    public virtual void InitBlurMaterial()
    {
        if (this.blurMaterial == null)
        {
            UnityEngine.Shader foundShader;
            // If the shader is missing, blurMaterial stays null while blurRt still exists, so
            // grabs show an unfilled blur target.
            if ((foundShader = UnityEngine.Shader.Find("viking/PostProcess/BlurEffectConeTap")) != null)
            {
                this.blurMaterial = new UnityEngine.Material(foundShader);
                this.blurMaterial.hideFlags = UnityEngine.HideFlags.DontSave;
            }
        }
    }
    
    private void DownSample(UnityEngine.RenderTexture source, UnityEngine.RenderTexture dest)
    {
        float off = 1.0f;
        UnityEngine.Graphics.BlitMultiTap(source, dest, this.blurMaterial, new UnityEngine.Vector2
        [4]{new UnityEngine.Vector2(-off, -off), new UnityEngine.Vector2(-off, off), new UnityEngine.Vector2(off, off), new UnityEngine.Vector2(off, -off)});
        // Clearing the active target leaves later drawing aimed at the screen and not at dest.
        UnityEngine.RenderTexture.active = null;
    }
    
    public virtual void FourTapCone(UnityEngine.RenderTexture source, UnityEngine.RenderTexture dest, int iteration)
    {
        float off = 0.5f + (iteration * this.blurSpread);
        UnityEngine.Graphics.BlitMultiTap(source, dest, this.blurMaterial, new UnityEngine.Vector2
        [4]{new UnityEngine.Vector2(-off, -off), new UnityEngine.Vector2(-off, off), new UnityEngine.Vector2(off, off), new UnityEngine.Vector2(off, -off)});
        UnityEngine.RenderTexture.active = null;
    }
}

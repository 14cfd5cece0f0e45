/// <summary>
/// Draws a water surface with a mirrored reflection below a horizon line. Each frame OnPreCull
/// projects waterWorldPos to find the horizon's height as a screen fraction in scissorRect.y, and
/// OnPreRender arms pendingPosRender. After the camera renders, DoOnPostRender optionally blurs rt
/// into the smaller blurRt, then draws screen-wide GL quads: mat copies rt above the horizon,
/// reflectBlendMat fills a thin rim strip just above it, and reflectMat maps rt (or blurRt) flipped
/// vertically below it. Update advances four wrapping time phases for reflectBlendMat and
/// reflectMat and pushes them to each as "Time". Start builds the render textures and phase data
/// only when mat, reflectMat and reflectBlendMat are all set.
/// </summary>
[System.Serializable]
public class ReflectCamera : UnityEngine.MonoBehaviour
{
    public int waterSubDivs;
    public UnityEngine.Camera cam;
    public UnityEngine.Vector3 waterWorldPos;
    /// <summary>
    /// Only y is used here: the horizon height as a fraction of screen height, 0 at the bottom and
    /// 1 at the top, recomputed each frame by ComputeRectLimits.
    /// </summary>
    public UnityEngine.Rect scissorRect;
    public UnityEngine.RenderTexture rt;
    public UnityEngine.Material mat;
    public UnityEngine.Material reflectMat;
    public UnityEngine.Material reflectBlendMat;
    /// <summary>
    /// Height of the blended rim strip above the horizon, in the same 0 to 1 screen units as
    /// scissorRect.y.
    /// </summary>
    public float waterRimSize;
    public UnityEngine.RenderTexture blurRt;
    /// <summary>
    /// Blur textures are Screen size shifted right by this, so 2 gives a quarter of width and
    /// height; 0 or less means no blurRt is made.
    /// </summary>
    public int blurDownScale;
    public int blurIterations;
    /// <summary>
    /// Extra tap offset added per blur iteration, used by FourTapCone.
    /// </summary>
    public float blurSpread;
    /// <summary>
    /// Set by OnPreRender and cleared by DoOnPostRender, so the overlay is drawn once per render
    /// this component prepared.
    /// </summary>
    private bool pendingPosRender;
    public UnityEngine.Material[] matData;
    /// <summary>
    /// One entry per matData material: x is the running phase, y the value it wraps back toward and
    /// z the value that triggers the wrap; built by InitializeMaterial and advanced by
    /// UpdateMaterial.
    /// </summary>
    private UnityEngine.Vector3[] seaTimeCurve1;
    private UnityEngine.Vector3[] seaTimeCurve2;
    private UnityEngine.Vector3[] seaTimeCurve3;
    private UnityEngine.Vector3[] seaTimeCurve4;
    public UnityEngine.Material blurMaterial;
    public UnityEngine.Shader blurShader;
    
    public ReflectCamera()
    {
        this.waterSubDivs = 40;
        this.waterWorldPos = new UnityEngine.Vector3(0, 0, 0);
        this.scissorRect = new UnityEngine.Rect(0, 0, 1, 1);
        this.waterRimSize = 0.02f;
        this.blurSpread = 0.6f;
    }
    
    public virtual void Start()
    {
        this.cam = this.gameObject.camera;
        if (this.mat && this.reflectMat && this.reflectBlendMat)
        {
            // Full-screen colour target with a 16-bit depth buffer; mat and reflectBlendMat always
            // sample it, reflectMat only when blur is off.
            this.rt = new UnityEngine.RenderTexture(UnityEngine.Screen.width, UnityEngine.Screen.height, 16, UnityEngine.RenderTextureFormat.ARGB32);
            this.rt.Create();
            if (this.blurDownScale > 0)
            {
                this.InitBlurMaterial();
                // Example: 1280x720 with blurDownScale 2 gives 320x180. The & 0x1f keeps the shift
                // count within 0..31.
                this.blurRt = new UnityEngine.RenderTexture(UnityEngine.Screen.width >> (this.blurDownScale & 0x1f), UnityEngine.Screen.height >> (this.blurDownScale & 0x1f), 16, UnityEngine.RenderTextureFormat.ARGB32);
                this.blurRt.Create();
                this.reflectMat.SetTexture("_MainTex", this.blurRt);
            }
            else
            {
                this.reflectMat.SetTexture("_MainTex", this.rt);
            }
            this.reflectBlendMat.SetTexture("_MainTex", this.rt);
            this.mat.SetTexture("_MainTex", this.rt);
            // Reads the curve vectors from reflectBlendMat and reflectMat to build the phase
            // ranges that Update needs.
            this.InitializeMaterial();
            if (SceneDefs.instance)
            {
                SceneDefs.instance.waterLevel = true;
            }
        }
        // Runs even when the materials are missing: turns off rotational camera shake and gives
        // the input manager the water's world height.
        if (InputMgr.instance != null)
        {
            InputMgr.instance.shakeCamRotEnabled = false;
            InputMgr.instance.waterHeight = this.waterWorldPos.y;
        }
    }
    
    /// <summary>
    /// Makes cam draw only into sub-rect r (viewport units) while keeping the picture where a
    /// full-screen viewport would put it. A negative x or y shrinks the size by the overhang and
    /// moves to 0, then width and height are cut to end at 1; for example (-0.2, 0.1, 0.6, 2)
    /// becomes (0, 0.1, 0.4, 0.9).
    /// </summary>
    public static void SetScissorRect(UnityEngine.Camera cam, UnityEngine.Rect r)
    {
        if (!(0 <= r.x))
        {
            r.width = r.width + r.x;
            r.x = 0;
        }
        if (!(0 <= r.y))
        {
            r.height = r.height + r.y;
            r.y = 0;
        }
        r.width = UnityEngine.Mathf.Min(1 - r.x, r.width);
        r.height = UnityEngine.Mathf.Min(1 - r.y, r.height);
        // Starts from the default projection of a full viewport so the correction below is applied
        // to the uncropped matrix.
        cam.rect = new UnityEngine.Rect(0, 0, 1, 1);
        cam.ResetProjectionMatrix();
        UnityEngine.Matrix4x4 mProj = cam.projectionMatrix;
        cam.rect = r;
        // Together these map full-screen clip x to x/w + (1/w - 1) - 2x/w (the same for y), so the
        // slice [2x-1, 2(x+w)-1] fills the narrower viewport; with x 0.5 and w 0.5, the range 0..1
        // maps to -1..1.
        UnityEngine.Matrix4x4 mViewportInv = UnityEngine.Matrix4x4.TRS(new UnityEngine.Vector3(1 / r.width - 1, 1 / r.height - 1, 0), UnityEngine.Quaternion.identity, new UnityEngine.Vector3(1 / r.width, 1 / r.height, 1));
        UnityEngine.Matrix4x4 mScissor = UnityEngine.Matrix4x4.TRS(new UnityEngine.Vector3(-r.x * 2 / r.width, -r.y * 2 / r.height, 0), UnityEngine.Quaternion.identity, UnityEngine.Vector3.one);
        cam.projectionMatrix = mScissor * mViewportInv * mProj;
        // Profiles that are not right-handed get a horizontal mirror, multiplied on last.
        if (!SaveData.instance.CurrentProfile().IsRightHanded())
        {
            cam.projectionMatrix = cam.projectionMatrix * UnityEngine.Matrix4x4.Scale(new UnityEngine.Vector3(-1, 1, 1));
        }
    }
    
    /// <summary>
    /// Projects waterWorldPos to screen pixels, keeps its height within 0..Screen.height truncated
    /// to whole pixels, then divides by the height; on a 720-pixel screen a horizon at 540.7 gives
    /// 0.75, and one below the screen gives 0.
    /// </summary>
    public virtual void ComputeRectLimits()
    {
        UnityEngine.Vector2 horzPos = ((UnityEngine.Vector2)(this.cam.WorldToScreenPoint(this.waterWorldPos)));
        int horzPos_y = (int)UnityEngine.Mathf.Min(horzPos.y, UnityEngine.Screen.height);
        horzPos_y = UnityEngine.Mathf.Clamp(horzPos_y, 0, UnityEngine.Screen.height);
        this.scissorRect.y = ((float)(((double)(horzPos_y)))) / ((float)UnityEngine.Screen.height);
    }
    
    /// <summary>
    /// Runs before culling each frame, so DoOnPostRender draws against this frame's horizon.
    /// </summary>
    public virtual void OnPreCull()
    {
        this.ComputeRectLimits();
    }
    
    public virtual void OnPreRender()
    {
        UnityEngine.RenderTexture.active = this.rt;
        this.pendingPosRender = true;
    }
    
    public virtual void OnPostRender()
    {
        this.DoOnPostRender();
    }
    
    public virtual void DoOnPostRender()
    {
        ReflectCamera rc = this;
        if (this.pendingPosRender)
        {
            // Cleared first so a repeated call without a new OnPreRender draws nothing.
            this.pendingPosRender = false;
            int i = default(int);
            UnityEngine.RenderTexture.active = this.camera.targetTexture;
            if (this.blurMaterial)
            {
                // Two temporary targets at blurRt's downscaled size with no depth, used as
                // ping-pong buffers.
                UnityEngine.RenderTexture buffer = UnityEngine.RenderTexture.GetTemporary(UnityEngine.Screen.width >> (this.blurDownScale & 0x1f), UnityEngine.Screen.height >> (this.blurDownScale & 0x1f), 0);
                UnityEngine.RenderTexture buffer2 = UnityEngine.RenderTexture.GetTemporary(UnityEngine.Screen.width >> (this.blurDownScale & 0x1f), UnityEngine.Screen.height >> (this.blurDownScale & 0x1f), 0);
                rc.DownSample(this.rt, buffer);
                // While last is true the newest result is in buffer. Each pass reads the newest
                // and writes the other; with 3 iterations the path is buffer to buffer2 to buffer
                // to buffer2, leaving last false, and with 0 iterations the plain downsample in
                // buffer is copied.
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
                if (last)
                {
                    UnityEngine.Graphics.Blit(buffer, this.blurRt);
                }
                else
                {
                    UnityEngine.Graphics.Blit(buffer2, this.blurRt);
                }
                UnityEngine.RenderTexture.active = null;
                // The temporaries go back to the pool only after their result has been copied into
                // blurRt.
                UnityEngine.RenderTexture.ReleaseTemporary(buffer);
                UnityEngine.RenderTexture.ReleaseTemporary(buffer2);
            }
            // Back to a full viewport and default projection before the overlay, with the mirror
            // reapplied for profiles that are not right-handed.
            this.cam.rect = new UnityEngine.Rect(0, 0, 1, 1);
            this.cam.ResetProjectionMatrix();
            if (!SaveData.instance.CurrentProfile().IsRightHanded())
            {
                this.cam.projectionMatrix = this.cam.projectionMatrix * UnityEngine.Matrix4x4.Scale(new UnityEngine.Vector3(-1, 1, 1));
                // A mirrored projection reverses triangle winding, so backface culling is flipped
                // to match.
                UnityEngine.GL.SetRevertBackfacing(true);
            }
            UnityEngine.GL.PushMatrix();
            // GL.LoadOrtho maps 0..1 on both axes to the screen, so vertex positions below are
            // viewport fractions.
            UnityEngine.GL.LoadOrtho();
            for (i = 0; i < this.mat.passCount; i++)
            {
                this.mat.SetPass(i);
                UnityEngine.GL.Begin(UnityEngine.GL.QUADS);
                // One quad from the horizon to the top whose texture coordinates equal its
                // positions, so mat shows rt unchanged above the horizon.
                UnityEngine.GL.TexCoord2(0, this.scissorRect.y);
                UnityEngine.GL.Vertex3(0, this.scissorRect.y, 0.1f);
                UnityEngine.GL.TexCoord2(1, this.scissorRect.y);
                UnityEngine.GL.Vertex3(1, this.scissorRect.y, 0.1f);
                UnityEngine.GL.TexCoord2(1, 1);
                UnityEngine.GL.Vertex3(1, 1, 0.1f);
                UnityEngine.GL.TexCoord2(0, 1);
                UnityEngine.GL.Vertex3(0, 1, 0.1f);
                UnityEngine.GL.End();
            }
            // No water is visible when the horizon sits at or below the screen bottom, so both
            // water passes are skipped.
            if (!(this.scissorRect.y <= 0))
            {
                int j = default(int);
                float start_x = default(float);
                float end_x = default(float);
                for (i = 0; i < this.reflectBlendMat.passCount; i++)
                {
                    this.reflectBlendMat.SetPass(i);
                    UnityEngine.GL.Begin(UnityEngine.GL.QUADS);
                    // The strip is split into waterSubDivs columns; with 40, column 5 spans x
                    // 0.125 to 0.15. The third texture coordinate is 1 on the horizon edge and 0
                    // on the top edge, waterRimSize higher.
                    for (j = 0; j < this.waterSubDivs; j++)
                    {
                        start_x = ((float)(((double)(j)))) / this.waterSubDivs;
                        end_x = ((float)(((double)(j + 1)))) / this.waterSubDivs;
                        UnityEngine.GL.TexCoord3(start_x, this.scissorRect.y, 1);
                        UnityEngine.GL.Vertex3(start_x, this.scissorRect.y, 0.1f);
                        UnityEngine.GL.TexCoord3(end_x, this.scissorRect.y, 1);
                        UnityEngine.GL.Vertex3(end_x, this.scissorRect.y, 0.1f);
                        UnityEngine.GL.TexCoord3(end_x, this.scissorRect.y + this.waterRimSize, 0);
                        UnityEngine.GL.Vertex3(end_x, this.scissorRect.y + this.waterRimSize, 0.1f);
                        UnityEngine.GL.TexCoord3(start_x, this.scissorRect.y + this.waterRimSize, 0);
                        UnityEngine.GL.Vertex3(start_x, this.scissorRect.y + this.waterRimSize, 0.1f);
                    }
                    UnityEngine.GL.End();
                }
                for (i = 0; i < this.reflectMat.passCount; i++)
                {
                    this.reflectMat.SetPass(i);
                    UnityEngine.GL.Begin(UnityEngine.GL.QUADS);
                    // Each column runs from y -0.1, below the screen, up to the horizon. Texture v
                    // goes from 2.25 times the horizon at the bottom down to the horizon at the
                    // top, mirroring the image: with the horizon at 0.4, the bottom vertex maps to
                    // 0.9 and the screen's bottom edge to 0.8.
                    for (j = 0; j < this.waterSubDivs; j++)
                    {
                        start_x = ((float)(((double)(j)))) / this.waterSubDivs;
                        end_x = ((float)(((double)(j + 1)))) / this.waterSubDivs;
                        UnityEngine.GL.TexCoord3(start_x, 2.25f * this.scissorRect.y, 1);
                        UnityEngine.GL.Vertex3(start_x, -0.1f, 0.1f);
                        UnityEngine.GL.TexCoord3(end_x, 2.25f * this.scissorRect.y, 1);
                        UnityEngine.GL.Vertex3(end_x, -0.1f, 0.1f);
                        UnityEngine.GL.TexCoord3(end_x, this.scissorRect.y, 0);
                        UnityEngine.GL.Vertex3(end_x, this.scissorRect.y, 0.1f);
                        UnityEngine.GL.TexCoord3(start_x, this.scissorRect.y, 0);
                        UnityEngine.GL.Vertex3(start_x, this.scissorRect.y, 0.1f);
                    }
                    UnityEngine.GL.End();
                }
            }
            UnityEngine.GL.PopMatrix();
        }
    }
    
    public virtual void Update()
    {
        this.UpdateMaterial();
    }
    
    /// <summary>
    /// Advances every phase of each matData material by 0.05 per second of frame time. A phase that
    /// reaches its end z drops by one period z - y; with y 0 and z 3.14, a phase of 3.15 becomes
    /// 0.01. The four phases go to the material as the "Time" vector.
    /// </summary>
    public virtual void UpdateMaterial()
    {
        int i = default(int);
        for (i = 0; i < this.matData.Length; i++)
        {
            float increment = UnityEngine.Time.deltaTime * 0.05f;
            UnityEngine.Vector4 animSpeed = new UnityEngine.Vector4();
            this.seaTimeCurve1[i].x = this.seaTimeCurve1[i].x + increment;
            if (!(this.seaTimeCurve1[i].x < this.seaTimeCurve1[i].z))
            {
                this.seaTimeCurve1[i].x = this.seaTimeCurve1[i].x - (this.seaTimeCurve1[i].z - this.seaTimeCurve1[i].y);
            }
            this.seaTimeCurve2[i].x = this.seaTimeCurve2[i].x + increment;
            if (!(this.seaTimeCurve2[i].x < this.seaTimeCurve2[i].z))
            {
                this.seaTimeCurve2[i].x = this.seaTimeCurve2[i].x - (this.seaTimeCurve2[i].z - this.seaTimeCurve2[i].y);
            }
            // For a material without _FlowData this entry stays all zeros, so the period is 0 and
            // the phase only grows.
            this.seaTimeCurve3[i].x = this.seaTimeCurve3[i].x + increment;
            if (!(this.seaTimeCurve3[i].x < this.seaTimeCurve3[i].z))
            {
                this.seaTimeCurve3[i].x = this.seaTimeCurve3[i].x - (this.seaTimeCurve3[i].z - this.seaTimeCurve3[i].y);
            }
            this.seaTimeCurve4[i].x = this.seaTimeCurve4[i].x + increment;
            if (!(this.seaTimeCurve4[i].x < this.seaTimeCurve4[i].z))
            {
                this.seaTimeCurve4[i].x = this.seaTimeCurve4[i].x - (this.seaTimeCurve4[i].z - this.seaTimeCurve4[i].y);
            }
            animSpeed.x = this.seaTimeCurve1[i].x;
            animSpeed.y = this.seaTimeCurve2[i].x;
            animSpeed.z = this.seaTimeCurve3[i].x;
            animSpeed.w = this.seaTimeCurve4[i].x;
            this.matData[i].SetVector("Time", animSpeed);
        }
    }
    
    /// <summary>
    /// Fixes matData to reflectBlendMat then reflectMat and derives each phase range from a
    /// material vector's y and z: start -z/y, end (2π - z)/y, so y times the phase plus z sweeps 0
    /// to 2π. For example y 2 and z 1 give about -0.5 to 2.64.
    /// </summary>
    public virtual void InitializeMaterial()
    {
        UnityEngine.Vector4 waveData = new UnityEngine.Vector4();
        this.matData = new UnityEngine.Material[2];
        this.seaTimeCurve1 = new UnityEngine.Vector3[2];
        this.seaTimeCurve2 = new UnityEngine.Vector3[2];
        this.seaTimeCurve3 = new UnityEngine.Vector3[2];
        this.seaTimeCurve4 = new UnityEngine.Vector3[2];
        this.matData[0] = this.reflectBlendMat;
        this.matData[1] = this.reflectMat;
        int j = default(int);
        for (j = 0; j < this.matData.Length; j++)
        {
            waveData = this.matData[j].GetVector("_Curve1");
            this.seaTimeCurve1[j].x = 0;
            this.seaTimeCurve1[j].y = -waveData.z / waveData.y;
            this.seaTimeCurve1[j].z = (6.2831855f - waveData.z) / waveData.y;
            waveData = this.matData[j].GetVector("_Curve2");
            this.seaTimeCurve2[j].x = 0;
            this.seaTimeCurve2[j].y = -waveData.z / waveData.y;
            this.seaTimeCurve2[j].z = (6.2831855f - waveData.z) / waveData.y;
            // _FlowData is optional and its sweep ends at 1 rather than 2π; without it the third
            // phase keeps all zeros.
            if (this.matData[j].HasProperty("_FlowData"))
            {
                waveData = this.matData[j].GetVector("_FlowData");
                this.seaTimeCurve3[j].x = 0;
                this.seaTimeCurve3[j].y = -waveData.z / waveData.y;
                this.seaTimeCurve3[j].z = (1.0f - waveData.z) / waveData.y;
            }
            waveData = this.matData[j].GetVector("_WaterAnimData");
            this.seaTimeCurve4[j].x = 0;
            this.seaTimeCurve4[j].y = -waveData.z / waveData.y;
            this.seaTimeCurve4[j].z = (6.2831855f - waveData.z) / waveData.y;
        }
    }
    
    /// <summary>
    /// Builds blurMaterial from blurShader only when no material is assigned and a shader is;
    /// DontSave keeps this runtime material out of saved scenes, and OnDestroy destroys it.
    /// </summary>
    public virtual void InitBlurMaterial()
    {
        if (this.blurMaterial == null && this.blurShader != null)
        {
            this.blurMaterial = new UnityEngine.Material(this.blurShader);
            this.blurMaterial.hideFlags = UnityEngine.HideFlags.DontSave;
        }
    }
    
    /// <summary>
    /// Copies source into the smaller dest with blurMaterial sampling four diagonal taps one unit
    /// out, then clears the active target.
    /// </summary>
    private void DownSample(UnityEngine.RenderTexture source, UnityEngine.RenderTexture dest)
    {
        float off = 1.0f;
        UnityEngine.Graphics.BlitMultiTap(source, dest, this.blurMaterial, new UnityEngine.Vector2
        [4]{new UnityEngine.Vector2(-off, -off), new UnityEngine.Vector2(-off, off), new UnityEngine.Vector2(off, off), new UnityEngine.Vector2(off, -off)});
        UnityEngine.RenderTexture.active = null;
    }
    
    /// <summary>
    /// Uses the same four diagonal taps, spread wider on each pass: offset 0.5 + iteration *
    /// blurSpread, so with 0.6 passes 0, 1 and 2 use 0.5, 1.1 and 1.7.
    /// </summary>
    public virtual void FourTapCone(UnityEngine.RenderTexture source, UnityEngine.RenderTexture dest, int iteration)
    {
        float off = 0.5f + (iteration * this.blurSpread);
        UnityEngine.Graphics.BlitMultiTap(source, dest, this.blurMaterial, new UnityEngine.Vector2
        [4]{new UnityEngine.Vector2(-off, -off), new UnityEngine.Vector2(-off, off), new UnityEngine.Vector2(off, off), new UnityEngine.Vector2(off, -off)});
        UnityEngine.RenderTexture.active = null;
    }
    
    /// <summary>
    /// Releases blurMaterial at once with DestroyImmediate and clears the field.
    /// </summary>
    public virtual void OnDestroy()
    {
        if (this.blurMaterial)
        {
            UnityEngine.Object.DestroyImmediate(this.blurMaterial);
            this.blurMaterial = null;
        }
    }
}

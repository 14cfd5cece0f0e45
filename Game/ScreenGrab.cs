/// <summary>
/// Freezes one rendered frame so the HUD camera can fade from it. The static RequestScreenGrab
/// overloads fill in defaults and reach the six-argument form, which picks a camera object,
/// attaches a ScreenGrab_RTT or ScreenGrab_NoRTT component when it has no ScreenGrab, and calls
/// RequestGrab to store the fade mode, callback, data and delay and set REQUESTED. Once a subclass
/// or SetCaptured moves the state to CAPTURED, Update calls OnScreenCaptured, which passes the
/// stored values to the HUD camera and destroys the component. RT2Tex and SaveScreenshot read and
/// store the HUD camera's screen texture.
/// </summary>
[System.Serializable]
public class ScreenGrab : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// The most recent ScreenGrab to wake or receive a request; FindGrabByObj checks only this one.
    /// </summary>
    [System.NonSerialized]
    public static ScreenGrab instance;
    /// <summary>
    /// Next number tried for a screenshot file name; shared by all instances and only ever
    /// increased.
    /// </summary>
    [System.NonSerialized]
    public static int screenshotCount;
    public ScreenGrabState state;
    public HUD_Camera hudCamera;
    protected FadeMode fadeMode;
    protected Boo.Lang.ICallable fadeInCB;
    protected object fadeInCBData;
    /// <summary>
    /// Passed unchanged to the HUD camera along with the fade; it is not counted down here.
    /// </summary>
    protected int delay;
    
    public ScreenGrab()
    {
        this.state = ScreenGrabState.NONE;
        this.fadeMode = FadeMode.FADE_DESATURATE;
    }
    
    public virtual void Awake()
    {
        ScreenGrab.instance = this;
        this.state = ScreenGrabState.NONE;
        // Without a HUD camera the grab has nowhere to go, so the component removes itself.
        if (!this.InitHudCamera())
        {
            UnityEngine.Object.Destroy(this);
        }
    }
    
    public virtual bool InitHudCamera()
    {
        if (this.hudCamera == null && GlobalObj.instance.currentHudCam)
        {
            this.hudCamera = (GlobalObj.instance.currentHudCam.GetComponent("HUD_Camera") as HUD_Camera);
        }
        return this.hudCamera != null;
    }
    
    public virtual void RequestGrab(FadeMode _fadeMode, Boo.Lang.ICallable inCallback, object inCbData, int _delay)
    {
        // Pointing instance here lets FindGrabByObj find this pending request.
        ScreenGrab.instance = this;
        this.delay = _delay;
        this.fadeInCB = inCallback;
        this.fadeInCBData = inCbData;
        this.fadeMode = _fadeMode;
        this.state = ScreenGrabState.REQUESTED;
    }
    
    public virtual void Update()
    {
        // The hand-off waits for the next Update after the state became CAPTURED, set from
        // OnPostRender in the no-RTT subclass or through SetCaptured.
        if (this.state == ScreenGrabState.CAPTURED)
        {
            this.OnScreenCaptured();
        }
    }
    
    public virtual void OnScreenCaptured()
    {
        // The grab camera stops rendering once its frame is held, unless this object is named
        // HUD_Camera.
        if (this.gameObject.name != "HUD_Camera")
        {
            this.gameObject.camera.enabled = false;
        }
        if (this.InitHudCamera())
        {
            this.hudCamera.OnScreenGrabbed(this.fadeMode, this.fadeInCB, this.fadeInCBData, this.delay);
        }
        // Each grab is one-shot: the component removes itself after the hand-off, and a later
        // request adds a new one.
        UnityEngine.Object.Destroy(this);
    }
    
    /// <summary>
    /// Drops any pending state and asks the HUD camera to fade out.
    /// </summary>
    public virtual void HideGrab()
    {
        this.state = ScreenGrabState.NONE;
        if (this.hudCamera)
        {
            this.hudCamera.StartFadeOut();
        }
    }
    
    /// <summary>
    /// Reads the HUD camera's screenRT into screenTex2D, creating an RGB24 texture of the render
    /// texture's size on first use; ReadPixels copies a Screen-sized rectangle from the active
    /// target at 0,0.
    /// </summary>
    public virtual void RT2Tex()
    {
        if (this.hudCamera.screenRT)
        {
            UnityEngine.RenderTexture.active = this.hudCamera.screenRT;
            if (this.hudCamera.screenTex2D == null)
            {
                this.hudCamera.screenTex2D = new UnityEngine.Texture2D(this.hudCamera.screenRT.width, this.hudCamera.screenRT.height, UnityEngine.TextureFormat.RGB24, false);
            }
            this.hudCamera.screenTex2D.ReadPixels(new UnityEngine.Rect(0, 0, UnityEngine.Screen.width, UnityEngine.Screen.height), 0, 0);
            this.hudCamera.screenTex2D.Apply(false, false);
            UnityEngine.RenderTexture.active = null;
        }
    }
    
    /// <summary>
    /// Encodes screenTex2D to PNG under persistentDataPath, trying Screenshot_N.png names from
    /// screenshotCount upward and skipping files that exist, for at most 1000 tries; with numbers 0
    /// to 2 taken, the first call writes Screenshot_3.png.
    /// </summary>
    public virtual void SaveScreenshot()
    {
        this.RT2Tex();
        if (this.hudCamera.screenTex2D != null)
        {
            byte[] bytes = this.hudCamera.screenTex2D.EncodeToPNG();
            int i = default(int);
            for (i = 0; i < 1000; i++)
            {
                int index = ScreenGrab.screenshotCount;
                ScreenGrab.screenshotCount = index + 1;
                string path = UnityEngine.Application.persistentDataPath + "/Screenshot_" + index + ".png";
                if (System.IO.File.Exists(path))
                {
                    continue;
                }
                System.IO.FileStream file = new System.IO.FileStream(path, System.IO.FileMode.Create);
                System.IO.BinaryWriter writer = new System.IO.BinaryWriter(file);
                writer.Write(bytes);
                writer.Close();
                file.Close();
                break;
            }
        }
    }
    
    public static UnityEngine.Camera RequestScreenGrab()
    {
        return ScreenGrab.RequestScreenGrab(FadeMode.FADE_DESATURATE, null, null);
    }
    
    public static UnityEngine.Camera RequestScreenGrab(FadeMode fadeMode, Boo.Lang.ICallable fadeInCB, object fadeInCBData)
    {
        return ScreenGrab.RequestScreenGrab(fadeMode, fadeInCB, fadeInCBData, true, 0);
    }
    
    public static UnityEngine.Camera RequestScreenGrab(FadeMode fadeMode, Boo.Lang.ICallable fadeInCB, object fadeInCBData, bool useRTT)
    {
        return ScreenGrab.RequestScreenGrab(fadeMode, fadeInCB, fadeInCBData, useRTT, 0);
    }
    
    /// <summary>
    /// The pending or last grab requested with cbData as its callback data, or null. Only the
    /// latest request (instance) is looked at.
    /// </summary>
    public static ScreenGrab FindGrabByObj(object cbData)
    {
        return (ScreenGrab.instance && ScreenGrab.instance.fadeInCBData == cbData) ? ScreenGrab.instance : null;
    }
    
    /// <summary>
    /// True once the grab is no longer waiting for its frame.
    /// </summary>
    public virtual bool DoUpdate()
    {
        return this.state != ScreenGrabState.REQUESTED;
    }
    
    public static UnityEngine.Camera RequestScreenGrab(FadeMode fadeMode, Boo.Lang.ICallable fadeInCB, object fadeInCBData, bool useRTT, int bgDelay)
    {
        return ScreenGrab.RequestScreenGrab(fadeMode, fadeInCB, fadeInCBData, useRTT, bgDelay, null);
    }
    
    /// <summary>
    /// Uses the same component choice as RequestScreenGrab but makes no request, so the component
    /// and its Awake are set up ahead of time.
    /// </summary>
    public static void InitializeScreenGrab(UnityEngine.GameObject camObj, bool useRTT)
    {
        ScreenGrab grab;
        if ((grab = (camObj.GetComponent(typeof(ScreenGrab)) as ScreenGrab)) == null)
        {
            // The render-texture variant is used only when asked for and GlobalObj enables
            // RTT_Process, otherwise the pixel-read variant; an existing ScreenGrab of either kind
            // is reused.
            if (useRTT && GlobalObj.instance.RTT_Process)
            {
                grab = (camObj.AddComponent(typeof(ScreenGrab_RTT)) as ScreenGrab);
            }
            else
            {
                grab = (camObj.AddComponent(typeof(ScreenGrab_NoRTT)) as ScreenGrab);
            }
        }
    }
    
    public static UnityEngine.Camera RequestScreenGrab(FadeMode fadeMode, Boo.Lang.ICallable fadeInCB, object fadeInCBData, bool useRTT, int bgDelay, UnityEngine.GameObject currentCam)
    {
        // Camera choice: currentCam if given, else InputMgr's current camera, else Camera.main;
        // with none, no grab is made and null is returned.
        UnityEngine.GameObject camObj = null;
        if (currentCam != null)
        {
            camObj = currentCam;
        }
        else if (InputMgr.instance && InputMgr.instance.currentCam)
        {
            camObj = ((UnityEngine.Component)InputMgr.instance.currentCam).gameObject;
        }
        else if (UnityEngine.Camera.main)
        {
            camObj = ((UnityEngine.Component)UnityEngine.Camera.main).gameObject;
        }
        else
        {
            return null;
        }
        if (camObj)
        {
            ScreenGrab grab;
            if ((grab = (camObj.GetComponent(typeof(ScreenGrab)) as ScreenGrab)) == null)
            {
                if (useRTT && GlobalObj.instance.RTT_Process)
                {
                    grab = (camObj.AddComponent(typeof(ScreenGrab_RTT)) as ScreenGrab);
                }
                else
                {
                    grab = (camObj.AddComponent(typeof(ScreenGrab_NoRTT)) as ScreenGrab);
                }
            }
            // A request is made only when a HUD camera is found, but the camera is returned either
            // way.
            if (grab && grab.InitHudCamera())
            {
                grab.RequestGrab(fadeMode, fadeInCB, fadeInCBData, bgDelay);
            }
            return camObj.camera;
        }
        else
        {
            return null;
        }
    }
    
    /// <summary>
    /// Lets other code mark the frame as held so the next Update hands off to the HUD camera.
    /// </summary>
    public virtual void SetCaptured()
    {
        this.state = ScreenGrabState.CAPTURED;
    }
}

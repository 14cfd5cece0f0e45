/*
 * Turns touch or mouse input into camera pans, zooms and archer attacks for a side-on scene whose
 * play surface is the z = 0 plane. Each frame Update first eases the aspect ratio, then runs
 * either UpdateTouch or UpdateMouse, then the cinematic blend; LateUpdate re-clamps the camera
 * while scripted moves run. UpdateTouch relies on UpdateTouchInput, which sorts every finger into
 * a per-fingerId state (HUD, slingshot, handler, pan or attack) before any camera movement or
 * attack is applied. Proposed camera positions go through CheckZoom, which picks a distance so the
 * view fits the scene rect, and then UpdateWorldBounds, which shifts x and y so the view's
 * footprint on z = 0 stays inside that rect. Scripted moves use iTween and share the tweening and
 * interruptableTweening flags, which user input clears through CancelTween. A static instance is
 * set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[System.Serializable]
public class InputMgr : MonoBehaviour
{
    /// <summary>
    /// When false, CheckZoom and UpdateWorldBounds hand positions back unchanged, so the camera can
    /// leave the scene rect; onIntroComplete sets it back to true.
    /// </summary>
    public bool boundsEnabled = true;
    /// <summary>
    /// Chooses the touch path (UpdateTouch, finger states) or the mouse path (UpdateMouse) each
    /// frame; it is re-read from the global object in both Awake and Start.
    /// </summary>
    private bool touchInput = true;
    /// <summary>
    /// Zoom step per second while keypad plus or minus is held; UpdateZoom multiplies it by
    /// deltaTime, so 60 at a 0.016 s frame moves the camera about 0.96 units.
    /// </summary>
    public float keystrokeZoomSpeed = 60f;

    /// <summary>
    /// The position punch in ShakeCam lasts half of this value and the rotation punch lasts all of
    /// it.
    /// </summary>
    [System.NonSerialized]
    public static float shakeTime = 1f;
    /// <summary>
    /// These edges are built from currentCamDim, which only changes when UpdateWorldBounds runs
    /// with storeLimits true, so they reflect the last stored extent and may lag a camera move made
    /// another way.
    /// </summary>
    public virtual float GetCurrentCamMinX() { return this.currentCam.transform.position.x - this.currentCamDim.x * 0.5f; }
    public virtual float GetCurrentCamMaxX() { return this.currentCam.transform.position.x + this.currentCamDim.x * 0.5f; }
    public virtual float GetCurrentCamMinY() { return this.currentCam.transform.position.y - this.currentCamDim.y * 0.5f; }
    public virtual float GetCurrentCamMaxY() { return this.currentCam.transform.position.y + this.currentCamDim.y * 0.5f; }
    /// <summary>
    /// sceneWidth and the fields below it, down to currentCamDim, are written by UpdateWorldBounds
    /// when storeLimits is true, from the view corners projected onto z = 0.
    /// </summary>
    [UnityEngine.HideInInspector]
    public float sceneWidth = 0;
    [UnityEngine.HideInInspector]
    public float sceneHeight = 0;
    [UnityEngine.HideInInspector]
    public float leftMostX = 0.0f;
    [UnityEngine.HideInInspector]
    public float rightMostX = 0.0f;
    [UnityEngine.HideInInspector]
    public float topY = 0.0f;
    [UnityEngine.HideInInspector]
    public float bottomY = 0.0f;
    [UnityEngine.HideInInspector]
    public float waterHeight = float.MinValue;
    [UnityEngine.HideInInspector]
    public Vector2 currentCamDim = Vector2.zero;
    /// <summary>
    /// True while an iTween move or rotate, or the TweenLimits coroutine, is running; cleared by
    /// onTweenComplete, CancelTween, onIntroComplete or the end of TweenLimits.
    /// </summary>
    [UnityEngine.HideInInspector]
    public bool tweening = false;
    /// <summary>
    /// When false, CancelTween leaves the running tween alone, so pans and zooms that go through
    /// SetInputCamPosEx cannot stop a non-interruptible move.
    /// </summary>
    [UnityEngine.HideInInspector]
    public bool interruptableTweening = true;

    /// <summary>
    /// Set by Awake and cleared in OnDestroy only by the object that registered it; other scripts
    /// in this file reach the manager through it.
    /// </summary>
    [System.NonSerialized]
    public static InputMgr instance;
    /// <summary>
    /// Set in InitializeCameraData when the profile is not right-handed; the main camera projection
    /// is then flipped in x and back-face winding is reversed, and OnDestroy restores the winding.
    /// </summary>
    public bool mirrorCam;
    public float frustumWidth;
    public float frustumHeight;
    private bool transEnabled = true;
    [UnityEngine.HideInInspector]
    public bool attackEnabled = true;
    [UnityEngine.HideInInspector]
    public bool arrowAttackEnabled = true;
    [UnityEngine.HideInInspector]
    public bool handlersEnabled = true;
    [UnityEngine.HideInInspector]
    public bool hudEnabled = true;
    /// <summary>
    /// Blend factor read by SetInputCamPosEx: at 0 or below, input positions are applied directly;
    /// between 0 and 1 they are lerped; at 1 or above, user input is ignored and Update skips touch
    /// and mouse handling.
    /// </summary>
    public float cinematicCamera;
    /// <summary>
    /// When nonzero, UpdatecinematicCamera smooth-damps cinematicCamera toward it; StopCinematic
    /// sets it to 0, which leaves cinematicCamera at whatever value it had reached.
    /// </summary>
    private float targetCinematic;
    private Vector3 targetCinematicPos = new Vector3(0, 0, 0);
    private float targetCinematicVel;
    /// <summary>
    /// Input position from the previous frame, stored at the end of Update; mouse drag and orbit
    /// deltas are measured against it.
    /// </summary>
    private Vector2 lastMouse = new Vector2(0, 0);
    public Vector2 mouseBorderPan = new Vector2(50, 50);
    public float mouseBorderPanSpeed = 5f;
    private float mouseAxisPanSpeed = 20f;
    private float mouseWheelScale = 30f;
    /// <summary>
    /// Camera z limits: the camera sits at negative z, so minCameraDist (-33) is the closest
    /// allowed position and maxCameraDist (-145) the farthest, and a valid z lies between them;
    /// OnSceneReady replaces either one with a nonzero scene override.
    /// </summary>
    public float minCameraDist = -33f;
    public float maxCameraDist = -145f;
    /// <summary>
    /// GetPinchRatio reads this field; UpdateTouch declares a local of the same name that hides it.
    /// </summary>
    private float pinchRatio = 1f;
    /// <summary>
    /// Left at 0, so any nonzero change in the distance between two pinching fingers produces a
    /// zoom step.
    /// </summary>
    private float minPinchDistance;
    /// <summary>
    /// Used only by UpdateBounds, which negates the min components before clamping.
    /// </summary>
    public Vector3 worldMinBounds = new Vector3(-100f, -100f, -150f);
    public Vector3 worldMaxBounds = new Vector3(100f, 100f, 50f);
    private bool dragCamera;
    private Vector3 grabPos = new Vector3(0, 0, 0);
    private bool orbitCamera;
    private Vector3 orbitPoint = Vector3.zero;
    /// <summary>
    /// Camera position at the start of each frame's input step; OnDrag measures camSpeed from it.
    /// </summary>
    private Vector3 prevPos;
    public bool drawCameraRect;
    [UnityEngine.HideInInspector]
    public Camera currentCam;
    [UnityEngine.HideInInspector]
    public float currentCamInitAspect;
    /// <summary>
    /// Time multipliers for CamFocus with asymmetric zoom: moving closer takes ten times the given
    /// time, moving away takes the given time.
    /// </summary>
    private float zoomInTime = 10f;
    private float zoomOutTime = 1f;
    /// <summary>
    /// fingerId that owns the HUD, or -1 when none does; slingshotTouch and handlerTouch below
    /// follow the same convention.
    /// </summary>
    public int hudTouch = -1;
    /// <summary>
    /// Raised for one UpdateTouchInput call after the HUD finger lifts; that call's start clears it
    /// again.
    /// </summary>
    public bool hudTouchReleased;
    public int slingshotTouch = -1;
    public int handlerTouch = -1;
    /// <summary>
    /// Indexed by fingerId, not by position in Input.touches; a fingerId of 10 or more has no slot
    /// and is skipped with a warning log.
    /// </summary>
    public TouchState[] touchState = new TouchState[] { TouchState.NONE, TouchState.NONE, TouchState.NONE, TouchState.NONE, TouchState.NONE, TouchState.NONE, TouchState.NONE, TouchState.NONE, TouchState.NONE, TouchState.NONE };
    /// <summary>
    /// Counts update calls, not seconds, that a candidate finger has been stationary or moving.
    /// </summary>
    public int[] touchTime = new int[10];
    /// <summary>
    /// Running sum of |dx| + |dy| of a finger's screen-space movement, used to decide when a finger
    /// becomes a pan.
    /// </summary>
    public float[] touchDistance = new float[10];
    /// <summary>
    /// Holds the fingerId of the panning finger, or -1; at most one finger pans because promotion
    /// goes through NextPanIndex.
    /// </summary>
    public int panTouchIndex = -1;
    private int touchCount;
    public GameObject springCamRootPrefab;
    private GameObject springCamRootInstance;
    private Rigidbody camRigidBody;
    private SpringJoint camSpringJoint;
    /// <summary>
    /// While true, LateUpdate re-clamps the camera every frame, so iTween moves cannot leave the
    /// scene rect.
    /// </summary>
    private bool tweeningBoundsEnabled = true;
    /// <summary>
    /// Aspect ratio easing state: UpadateCameraMode steps currentAspectRatio toward
    /// targetAspectRatio while updateAspectRatio is set; camera fitting math reads
    /// currentAspectRatio instead of the camera's own aspect.
    /// </summary>
    private bool updateAspectRatio;
    private float targetAspectRatio = 1f;
    private float currentAspectRatio;
    [System.NonSerialized]
    public static float aspectRatioChangeSpeed = 1f;

    /// <summary>
    /// Disabling also clears drag, orbit and camSpeed, so a drag in progress does not resume when
    /// translation is turned back on.
    /// </summary>
    public virtual void TransEnabled(bool b)
    {
        if (b != this.transEnabled)
        {
            this.transEnabled = b;
            if (!this.transEnabled)
            {
                this.dragCamera = false;
                this.orbitCamera = false;
                this.camSpeed = Vector3.zero;
            }
        }
    }
    /// <summary>
    /// Translation also needs freeCam, which camera presets set through SetCurrentCam and
    /// SetIntroFinalCam; a fixed preset therefore blocks panning and zooming.
    /// </summary>
    public virtual bool TransEnabled()
    {
        bool a = this.transEnabled;
        if (a)
        {
            a = this.IsFreeCam();
        }
        return a;
    }
    /// <summary>
    /// Turning attacks off while the slingshot is aiming sets stickyBall on the slingshot before
    /// the flag is cleared.
    /// </summary>
    public virtual void AttackEnabled(bool b)
    {
        if (!b && SlingShot.instance.slingshotState == SlingshotState.AIMING)
            SlingShot.instance.stickyBall = true;
        this.attackEnabled = b;
    }
    public virtual void ArrowAttackEnabled(bool b) { this.arrowAttackEnabled = b; }
    public virtual void HandlersEnabled(bool b) { this.handlersEnabled = b; }
    public virtual void HudEnabled(bool b) { this.hudEnabled = b; }
    /// <summary>
    /// Leaves hudEnabled and arrowAttackEnabled as they are.
    /// </summary>
    public virtual void InputEnabled(bool b)
    {
        TransEnabled(b);
        AttackEnabled(b);
        HandlersEnabled(b);
    }
    /// <summary>
    /// Returns 0 when no finger is panning and -1 otherwise; callers only test for &gt;= 0, which
    /// limits pan promotion to one finger.
    /// </summary>
    public virtual int NextPanIndex()
    {
        return (this.panTouchIndex < 0) ? 0 : -1;
    }
    public virtual bool IsPanning()
    {
        return this.panTouchIndex >= 0;
    }

    /// <summary>
    /// Frame counts a stationary attack candidate must reach; PanAttackHeuristic blends between the
    /// min (0) and this max (8).
    /// </summary>
    [System.NonSerialized]
    public static int maxAttackCandidateTouchCount = 8;
    [System.NonSerialized]
    public static int minAttackCandidateTouchCount;
    private float minPanCandidateMovedDistance = 8f;          //el PAN candidate debe mover un minimo de distancia como para ser considerado PAN no un ATTACK
    /// <summary>
    /// Movement thresholds (in screen units) for turning a candidate into a pan; the heuristic
    /// picks 32 near a target and 8 far from one.
    /// </summary>
    private float maxPanCandidateMovedDistance = 32f;
    private float panAttackDist2Floor = 2.0f;
    public virtual float GetMaxArrowX() { return this.maxArrowX; }
    public Archer[] archer;
    public float noPredictionRange = 10;
    public Vector3 gravity = new Vector3(0, -9.8f, 0);
    public float maxArrowDist = 25;
    public float attackDistToGround = 2.0f;
        
    /// <summary>
    /// x limit for aiming: Start sets it to the fortress x minus 2, or to this object's x without a
    /// fortress.
    /// </summary>
    private float maxArrowX;
    [System.NonSerialized]
    public static float g_maxArrowX_Threshold = 4.66f;
    public bool verticalPanEnabled = true;
    public bool zoomAxisEnabled = false;
    public float zoomAxis = 18f;
    public float zoomAxisRadius = 0f;
    /// <summary>
    /// Registers the static instance before other objects' Start methods run.
    /// </summary>
    public virtual void Awake()
    {
        InputMgr.instance = this;
        this.touchInput = GlobalObj.ForceGlobalObjCreation().touchInput;

    }
	/// <summary>
	/// Only the registered instance clears the static, so destroying a second copy leaves the live
	/// one in place.
	/// </summary>
	public virtual void OnDestroy() {
		if(this == instance) {
			InputMgr.instance = null;
            if(mirrorCam)
                GL.SetRevertBackfacing(false);
		}
	}

    /// <summary>
    /// A zero override keeps the inspector value for that camera limit; the pan and zoom-axis
    /// settings are always copied from the scene.
    /// </summary>
    public virtual void OnSceneReady()
    {
        if (SceneDefs.instance.minCameraDistOverride != 0)
            minCameraDist = SceneDefs.instance.minCameraDistOverride;

        if (SceneDefs.instance.maxCameraDistOverride != 0)
            maxCameraDist = SceneDefs.instance.maxCameraDistOverride;

        verticalPanEnabled = SceneDefs.instance.verticalPanEnabled;
        zoomAxisEnabled = SceneDefs.instance.zoomAxisEnabled;
        zoomAxis = SceneDefs.instance.zoomAxis;
        zoomAxisRadius = SceneDefs.instance.zoomAxisRadius;
    }
    public virtual void Start()
    {
        this.touchInput = GlobalObj.ForceGlobalObjCreation().touchInput;
        this.maxArrowX = !Fortress.instance ? transform.position.x : Fortress.instance.GetPos().x - 2;
    }
    /// <summary>
    /// The camera lookup, clear flags and mirroring run only the first time; every call recomputes
    /// the initial aspect, the tilt factor and the clamped camera position.
    /// </summary>
    public virtual void InitializeCameraData()
    {
        // The camera is found by the object name "Main Camera".
        if ((this.currentCam==null))
        {
            this.currentCam = GameObject.Find("Main Camera").camera;
            if ((this.currentCam))
            {
                this.currentCam.transparencySortMode = TransparencySortMode.Orthographic;
            }

            // Each background channel is scaled by 256 and truncated; only when all four match the
            // listed values does the camera clear depth only, and any mismatch gives SolidColor.
            if (UnityBuiltins.parseInt(this.currentCam.backgroundColor.r * 256) == 179)
                if (UnityBuiltins.parseInt(this.currentCam.backgroundColor.g * 256) == 76)
                    if (UnityBuiltins.parseInt(this.currentCam.backgroundColor.b * 256) == 76)
                        if (UnityBuiltins.parseInt(this.currentCam.backgroundColor.a * 256) == 5)
                            this.currentCam.clearFlags = CameraClearFlags.Depth;
                        else this.currentCam.clearFlags = CameraClearFlags.SolidColor;
                    else this.currentCam.clearFlags = CameraClearFlags.SolidColor;
                else this.currentCam.clearFlags = CameraClearFlags.SolidColor;
            else this.currentCam.clearFlags = CameraClearFlags.SolidColor;

            this.mirrorCam = !SaveData.instance.CurrentProfile().IsRightHanded();

            if(this.mirrorCam && (Boolean)Camera.main)
            {
                Matrix4x4 mtx = Camera.main.projectionMatrix;
                // Scaling x by -1 after projection mirrors the image, which reverses triangle
                // winding, so backface culling is flipped to keep the same faces visible.
                mtx *= Matrix4x4.Scale (new Vector3(-1, 1, 1));
                Camera.main.projectionMatrix = mtx;

                GL.SetRevertBackfacing(true);
            }
        }

        this.currentCamInitAspect = this.currentCam.aspect;
        this.currentAspectRatio = this.currentCamInitAspect;

        float fovY = this.currentCam.fieldOfView * Mathf.Deg2Rad;
        float fovX = 2 * Mathf.Atan(Mathf.Tan(fovY * 0.5f) * this.currentCamInitAspect);

        Vector2 sceneSize = new Vector2(SceneDefs.instance.vMaxScene.x - SceneDefs.instance.vMinScene.x, SceneDefs.instance.vMaxScene.y - SceneDefs.instance.vMinScene.y);
        // camRotFactor is cos² of the camera pitch and is used by CheckZoom when capping distance
        // by scene height; a pitch of 20° gives 0.94² ≈ 0.88, and a level camera gives 1.
        float factor = Mathf.Cos(this.currentCam.transform.eulerAngles.x * Mathf.Deg2Rad);
        this.camRotFactor = factor;
        this.camRotFactor *= this.camRotFactor;

        Vector3 camPos = this.currentCam.transform.position;

        // Pulls z inside [maxCameraDist, minCameraDist]; with the defaults a camera at -20 goes to
        // -33 and one at -200 goes to -145.
        if (camPos.z >= this.minCameraDist)
            camPos.z = this.minCameraDist;
        else
            if (camPos.z <= this.maxCameraDist)
                camPos.z = this.maxCameraDist;
        // CheckZoom must run before UpdateWorldBounds because the x/y correction depends on the
        // view size at the chosen distance.
        camPos.z = this.CheckZoom(camPos);
        Vector3 newCamTrans = this.UpdateWorldBounds(camPos, true);
        this.currentCam.transform.position = newCamTrans;


        // HUD setup is skipped while a briefing is showing.
        if (!GlobalObj.instance.briefingShowing)
        {
            GlobalObj.instance.InitHUD(this.currentCamInitAspect);
            GlobalObj.instance.SetHudMode(HudMode.IN_GAME);
            this.StartCoroutine(GlobalObj.instance.StartInGameDropDownShow());
            GlobalObj.instance.ShowInGameHudLayer();
        }
    }

    
    /// <summary>
    /// Coroutine that moves the scene rect from its current min/max to the targets over time,
    /// re-clamping the camera each frame. It shares the tweening flag with iTween moves, so a
    /// CancelTween or an onTweenComplete from another tween stops it part way with the limits left
    /// where they reached.
    /// </summary>
    public virtual IEnumerator TweenLimits (Vector3 targetMin, Vector3 targetMax, float time)
    {
        float totalTime = time;
        Vector3 initMin = SceneDefs.instance.vMinScene;
        Vector3 initMax = SceneDefs.instance.vMaxScene;

        this.tweening = true;
        while (time > 0)
        {
            time = time - Time.deltaTime;
            // factor runs from near 1 down to 0 or below; Lerp clamps it, so the last frame lands
            // exactly on the targets. With time 2, after 0.5 s factor is 0.75 and each limit is
            // 75% initial, 25% target.
            float factor = time / totalTime;
            SceneDefs.instance.vMinScene = Vector3.Lerp(targetMin, initMin, factor);
            SceneDefs.instance.vMaxScene = Vector3.Lerp(targetMax, initMax, factor);

			this.currentCam.transform.position = UpdateWorldBounds(this.currentCam.transform.position, true);
            
            yield return null;

            // Checked after the yield so a cancel made during the frame is seen before the next
            // step.
            if (!this.tweening) //cancelled tween
                break;
        }
        this.tweening = false;
    }

    /// <summary>
    /// iTween.Stop with no arguments stops every running iTween, not only the camera's.
    /// </summary>
    public virtual void CancelTween()
    {
        if (this.tweening && this.interruptableTweening)
        {
            iTween.Stop();
            this.tweening = false;
        }
    }
    /// <summary>
    /// Reached by name through the "oncomplete" strings passed to iTween, so renaming it breaks
    /// those callbacks.
    /// </summary>
    public virtual void onTweenComplete()
    {
        this.tweening = false;
    }

    /// <summary>
    /// Called by Invoke from SetIntroFinalCam after the move time; turns every input channel but
    /// the HUD back on and restores free, interruptible, bounded camera behaviour.
    /// </summary>
    public virtual void onIntroComplete()
    {
        InputEnabled(true);
        TweeningBoundsEnabled(true);
        this.tweening = false;
        this.interruptableTweening = true;
        this.boundsEnabled = true;
    }

    public virtual void RotateTo(Vector3 targetRot, float time)
    {
        this.RotateTo(targetRot, time, true);
    }
    public virtual void RotateTo(Vector3 targetRot, float time, bool canBeInterrupted)
    {
        this.RotateTo(targetRot, time, canBeInterrupted, "easeInOutQuad", "onTweenComplete");
    }
    public virtual void RotateTo(Vector3 targetRot, float time, bool canBeInterrupted, String moveType)
    {
        this.RotateTo(targetRot, time, canBeInterrupted, moveType, "onTweenComplete");
    }

    /// <summary>
    /// Rotation targets are Euler angles. It always rotates the camera object itself, even when a
    /// spring root exists, while MoveTo moves the root.
    /// </summary>
    public virtual void RotateTo(Vector3 targetRot, float time, bool canBeInterrupted, String moveType, String onComplete)
    {
        this.tweening = true;
        this.interruptableTweening = canBeInterrupted;


        var obj = this.currentCam.gameObject;

        Hashtable hash = new Boo.Lang.Hash();
        hash.Add("x", targetRot.x);
        hash.Add("y", targetRot.y);
        hash.Add("z", targetRot.z);
        hash.Add("easeType", moveType);
        hash.Add("time", time);
        hash.Add("oncomplete", onComplete);//call OnTweenComplete when movement is complete

        iTween.RotateTo(obj, hash);

    }

    public virtual void MoveTo(Vector3 targetPos, float time)
    {
        this.MoveTo(targetPos, time, true);
    }
    
    /// <summary>
    /// Enabling spawns the prefab at the camera position and parents the camera under its "CamHook"
    /// child, so moving the root carries the camera. If no hook is found it calls itself with
    /// false, which unparents the camera and clears the reference so a later enable spawns a fresh
    /// root.
    /// </summary>
    public virtual void EnableCamSpring(bool b)
    {
        if(b)
        {
            if((this.springCamRootInstance==null) && ((Boolean)springCamRootPrefab))
            {
                //attach camera to this instance so it moves as camrig moves
                this.springCamRootInstance = (GameObject)Instantiate(springCamRootPrefab);
                if((Boolean)springCamRootInstance)
                {
                    this.springCamRootInstance.transform.position = this.currentCam.transform.position;

                    // The hook is looked up by the child name "CamHook".
                    Transform hook = this.springCamRootInstance.transform.Find("CamHook");

                    if((Boolean)hook)
                        this.currentCam.transform.parent = hook;  //IMPORTANT: We just located the currentCam under camHook transform
                    else
                        this.EnableCamSpring(false);
                }
            }

        }
        else
        {
            // Disabling only unparents the camera and drops the reference; the spawned root object
            // stays in the scene.
            if((Boolean)this.springCamRootInstance)
            {
                this.currentCam.transform.parent = null; //disattach from instance root
                springCamRootInstance = null;
            }
        }
    }

    public virtual void MoveTo(Vector3 targetPos, float time, bool canBeInterrupted)
    {
        this.MoveTo(targetPos, time, canBeInterrupted, "easeInOutQuad", "onTweenComplete");
    }

    public virtual void MoveTo(Vector3 targetPos, float time, bool canBeInterrupted, String moveType)
    {
        this.MoveTo(targetPos, time, canBeInterrupted, moveType, "onTweenComplete");
    }
    /// <summary>
    /// Moves the spring root when there is one, so the camera follows through its hook; otherwise
    /// moves the camera object.
    /// </summary>
    public virtual void MoveTo(Vector3 targetPos, float time, bool canBeInterrupted, String moveType, String onComplete)
    {
        this.tweening = true;
        this.interruptableTweening = canBeInterrupted;

        // Unity object truthiness: a destroyed root counts as false here.
        GameObject obj = springCamRootInstance? springCamRootInstance:currentCam.gameObject;
                
        Hashtable hash = new Boo.Lang.Hash();
        hash.Add("x", targetPos.x);
        hash.Add("y", targetPos.y);
        hash.Add("z", targetPos.z);
        hash.Add("easeType", moveType);
        hash.Add("time", time);
        hash.Add("oncomplete", onComplete);//call OnTweenComplete when movement is complete

        iTween.MoveTo(obj, hash);
    }
    
    /// <summary>
    /// Uses easeInQuad easing and the fixed onTweenComplete callback.
    /// </summary>
    public virtual void LinearMoveTo(Vector3 targetPos, float time)
    {
        this.LinearMoveTo(targetPos, time, true);
    }
    
    public virtual void LinearMoveTo(Vector3 targetPos, float time, bool canBeInterrupted)
    {
        this.tweening = true;
        this.interruptableTweening = canBeInterrupted;

        GameObject obj = springCamRootInstance? springCamRootInstance:currentCam.gameObject;
        
        Hashtable hash = new Boo.Lang.Hash();
        hash.Add("x", targetPos.x);
        hash.Add("y", targetPos.y);
        hash.Add("z", targetPos.z);
        hash.Add("easeType", "easeInQuad");
        hash.Add("time", time);
        hash.Add("oncomplete", "onTweenComplete");//call OnTweenComplete when movement is complete

        iTween.MoveTo(obj, hash);
    }
    
    public virtual void MoveBy(Vector3 targetPos, float time)
    {
        this.MoveBy(targetPos, time, true);
    }
    
    /// <summary>
    /// Relative move by the given offset, applied to the camera object with iTween's default
    /// easing.
    /// </summary>
    public virtual void MoveBy(Vector3 targetPos, float time, bool canBeInterrupted)
    {
        this.tweening = true;
        this.interruptableTweening = canBeInterrupted;

        var obj = this.currentCam.gameObject;

        
        Hashtable hash = new Boo.Lang.Hash();
        hash.Add("x", targetPos.x);
        hash.Add("y", targetPos.y);
        hash.Add("z", targetPos.z);
        hash.Add("time", time);
        hash.Add("oncomplete", "onTweenComplete");//call OnTweenComplete when movement is complete

        iTween.MoveBy(obj, hash);
    }

    public virtual void StopCinematic()
    {
        this.targetCinematic = 0;
    }

    /// <summary>
    /// Touch path: each finger in ATTACK fires once and moves to ATTACKED, so a held finger does
    /// not fire again; returns true if any fired. Mouse path: fires at the input position on every
    /// call and returns false, so UpdateMouse also tries pick objects after it.
    /// </summary>
    public virtual bool UpdateAttack()
    {
        bool attacked = false;
        if (this.touchInput)
        {
            int fingerId;
            int i;
            i = 0;
            for (; i < Input.touchCount; i++)
            {
                fingerId = Input.touches[i].fingerId;
                // fingerIds of 10 or more have no state slot and are skipped.
                if (fingerId < this.touchState.Length && this.touchState[fingerId] == TouchState.ATTACK)
                {
                    this.touchState[fingerId] = TouchState.ATTACKED;
                    this.UpdateAttackPos(Input.touches[i].position);
                    attacked = true;
                }
            }
        }
        else
        {
            this.UpdateAttackPos(GlobalObj.instance.GetInputPos());
        }
        return attacked;
    }

    public virtual bool ArrowAttackEnabled()
    {
        bool a = this.attackEnabled;
        if (a)
        {
            a = this.arrowAttackEnabled;
        }
        return a;
    }
    /// <summary>
    /// Casts the screen point onto z = 0 for the ground point, then tries characters on
    /// colLayer[0], then colLayer[1] objects, and falls back to a ground shot. Example with
    /// maxArrowX 10: a character hit at x 12 is pulled to 10 and attacked; one at x 16 keeps its x,
    /// is rejected, and the ground shot is tried instead.
    /// </summary>
    public virtual void UpdateAttackPos(Vector2 vAttackPos)
    {
        if (!this.ArrowAttackEnabled())
            return;

        Vector3 screenPos = (Vector3)vAttackPos;

        float offset;
        Ray ray = this.currentCam.ScreenPointToRay(screenPos);
        // Initial value is overwritten by Plane.Raycast, whose result is not checked here.
        float hitDistance = 10000;
        new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, 0)).Raycast(ray, out hitDistance);

        Vector3 hitPoint = ray.GetPoint(hitDistance);
        bool hitChar = false;
        SphereRayHit col = new SphereRayHit();
        // Raycast range is the camera's depth plus a 100 margin; a camera at z -60 gives 160.
        float maxRayCastDistance = -this.currentCam.transform.position.z + 100;
        if (ColSphereMgr.instance.colLayer[0].Raycast(ray, col, maxRayCastDistance, ConstData.instance.charAttackRaycastRadius))
        {
            // The snap only changes col.point; the attack itself is aimed at hitPoint with the
            // character as target.
            offset = col.point.x - maxArrowX;
            if (!(offset <= 0) && !(offset >= g_maxArrowX_Threshold))
                col.point.x = maxArrowX;

            // A character beyond maxArrowX leaves hitChar false, so the ground shot below is still
            // attempted, but colLayer[1] is not tried.
            if (!(col.point.x > maxArrowX))
            {
                if ((Boolean)col.obj)
                {
                    Attack(hitPoint, col.obj.gameObject);
                    hitChar = true;
                }
            }
        }
        else
        {
            // Fixed radius 3.75 for this layer; a hit attacks the nearest MovingObject ancestor
            // when there is one, otherwise the hit object.
            if (ColSphereMgr.instance.colLayer[1].Raycast(ray, col, maxRayCastDistance, 3.75f))
            {
                if ((Boolean)col.obj)
                {
                    MovingObject movingObject = MovingObject.GetMovingObjectComponentInAncestors(col.transform.gameObject);

                    Attack(hitPoint, !movingObject ? col.obj.gameObject : movingObject.gameObject);
                    hitChar = true;
                }
            }
        }

        // Ground shot: the same snap toward maxArrowX, then ValidAttackPos; in small-screen mode a
        // tap in the auto-target area fires at a nearby character instead.
        if (!hitChar)
        {
            offset = hitPoint.x - maxArrowX;
            if (!(offset <= 0) && !(offset >= g_maxArrowX_Threshold))
                hitPoint.x = maxArrowX;

            if (ValidAttackPos(hitPoint))
                if (!ConstData.instance.smallScreenMode || !InsideAutoTargetArea(hitPoint))
                    Attack(hitPoint, null);
        }
    }

    /// <summary>
    /// Filter for the auto-target search: accepts living characters whose attack point is within
    /// 1.25 of the floor at their x; floor 2 and a point at y 3 differ by 1 and pass.
    /// </summary>
    public virtual bool InsideAutoTargetAreaCB (ColObject colObj)
    {
        Character character = colObj as Character;
        int f;
        if (character != null && character.IsAlive())
        {
            Vector2 charPos = colObj.GetAttackPos();
            float groundHeight = SceneDefs.instance.GetFloorHeight(charPos.x);

            if (Mathf.Abs(charPos.y - groundHeight) < 1.25f)
                f = 1;
            else
                f = 0;
        }
        else
            f = 0;

        return f != 0;
    }

    /// <summary>
    /// The tap must be within 3.5 vertically of the floor and within 2 horizontally of maxArrowX;
    /// then the nearest matching character within 2.25 of maxArrowX is attacked. Returns true only
    /// when it fired, which makes the caller skip the ground shot.
    /// </summary>
    public virtual bool InsideAutoTargetArea (Vector3 hitPoint)
    {
        int ret;

        float groundHeight = SceneDefs.instance.GetFloorHeight(hitPoint.x);
        if (Mathf.Abs(hitPoint.y - groundHeight) > 3.5f)
            ret = 0;
        else
            if (Mathf.Abs(hitPoint.x - maxArrowX) > 2.0f)
                ret = 0;
            else
            {
                Debug.Log("Inside Autotarget Area");
                // Debug.Log runs on every tap that reaches this branch.
                ColObject target = Util.FindCharNearby(maxArrowX, 2.25f, InsideAutoTargetAreaCB);
                if (target != null)
                {
                    Debug.Log(RuntimeServices.op_Addition("Attacking: ", target.gameObject.name));
                    Attack(target.GetAttackPos(), target.gameObject);
                    ret = 1;
                }
                else
                    ret = 0;
            }

        return ret != 0;
    }
    /// <summary>
    /// A ground shot is accepted when it is at or left of maxArrowX or at or above the slingshot
    /// center, and also at least √3.25 ≈ 1.8 units from the slingshot itself.
    /// </summary>
    public virtual bool ValidAttackPos(Vector3 hitPoint)
    {
        int ret;
        if (((hitPoint.x <= maxArrowX) || (hitPoint.y >= SlingShot.instance.vSlingshotCenter.position.y)) && ((hitPoint - SlingShot.instance.trans.position).sqrMagnitude >= 3.25f))
            ret = 1;
        else
            ret = 0;
        return ret != 0;
    }
    public virtual void UpdateCameraInertia()
    {
    }
    /// <summary>
    /// Raycast callback for the handler layer: Runner, HudButton and Balloon are tried in that
    /// order and the first OnTouch that returns true decides.
    /// </summary>
    public virtual bool OnRayCol(SphereRayHit hit)
    {
        ColObject obj = hit.obj;

        if ((((Boolean)obj && (obj!=null) && (obj as Runner) != null) ? (obj as Runner).OnTouch() : false))
        {
            return true;
        }
        else if ((((Boolean)obj && (obj!=null) && (obj as HudButton) != null) ? (obj as HudButton).OnTouch() : false))
        {
            return true;
        }
        else if ((((Boolean)obj && (obj!=null) && (obj as Balloon) != null) ? (obj as Balloon).OnTouch() : false))
        {
            return true;
        }

        return false;
    }
    /// <summary>
    /// Mouse counterpart of the touch handler scan: casts into colLayer[3] with handleRaycastRadius
    /// and passes OnRayCol as the callback.
    /// </summary>
    public virtual bool UpdateMouseHandler()
    {
        int handled;
        if ((this.handlersEnabled && (Boolean)(Camera.main) == true))
        {
            Ray ray = Camera.main.ScreenPointToRay((Vector3)GlobalObj.instance.GetInputPos());
            SphereRayHit hit = new SphereRayHit();
            float maxRayCastDistance = -this.currentCam.transform.position.z + 100;
            if (ColSphereMgr.instance.colLayer[3].Raycast(ray, hit, maxRayCastDistance, ConstData.instance.handleRaycastRadius, this.OnRayCol))
            {
                handled = 1;
            }
            else
                handled = 0;
        }
        else
            handled = 0;
        return handled != 0;
    }
    /// <summary>
    /// Casts into colLayer[2]; a hit object that is not a PickObject returns false.
    /// </summary>
    public virtual bool UpdatePickObjectTouch(Vector3 pos)
    {
        bool ret;
        if ((this.handlersEnabled && (Boolean)(Camera.main) == true))
        {
            Ray ray = Camera.main.ScreenPointToRay(pos);
            SphereRayHit hit = new SphereRayHit();
            float maxRayCastDistance = -this.currentCam.transform.position.z + 100;
            if (ColSphereMgr.instance.colLayer[2].Raycast(ray, hit, maxRayCastDistance, ConstData.instance.pickObjRaycastRadius))
            {
                PickObject pickObject = hit.obj as PickObject;
                if ((Boolean)pickObject)
                {
                    ret = pickObject.OnTouch();
                }
                else
                    ret = false;
            }
            else
                ret = false;
        }
        else
            ret = false;
        return ret;
    }
    /// <summary>
    /// While dragging, only the drag and zoom run. Otherwise a press is offered first to handlers,
    /// then to attacks, then to pick objects; without a press the right or middle button starts a
    /// drag or orbit.
    /// </summary>
    public virtual void UpdateMouse()
    {
        if (this.dragCamera)
        {
            this.UpdateMouseDrag();
        }
        else
        {
            if (GlobalObj.instance.GetInputDown())
            {
                if (!this.UpdateMouseHandler())
                {
                    if (!this.UpdateAttack())
                    {
                        this.UpdatePickObjectTouch((Vector3)GlobalObj.instance.GetInputPos());
                    }
                }
            }
            else
            {
                if ((this.GetMouseDragInput()))
                {
                    this.dragCamera = true;
                }
                else if ((this.GetMouseOrbitInput()))
                {
                    // Orbit pivot is the point on z = 0 under the cursor at the moment the button
                    // is first seen held.
                    var ray = this.currentCam.ScreenPointToRay((Vector3)GlobalObj.instance.GetInputPos());
                    var plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, 0));
                    float hitDistance = 10000;
                    plane.Raycast(ray, out hitDistance);
                    this.orbitPoint = ray.GetPoint(hitDistance);
                    this.orbitCamera = true;
                }
            }
            // Axis and border pans run on every non-drag frame, pressed or not.
            this.UpdateAxisPan();
            this.UpdateMouseBorderPan();

        }
        // Zoom runs every frame, including while dragging.
        this.UpdateZoom(GlobalObj.instance.GetInputPos());
    }
    /// <summary>
    /// Debug aid: draws the camera view's footprint on z = 0 using currentAspectRatio, so it shows
    /// the eased aspect rather than the camera's own.
    /// </summary>
    public virtual void DrawCameraRect()
    {
        Camera cam = GameObject.Find("Main Camera").camera;
        float fovY = cam.fieldOfView * Mathf.Deg2Rad;
        float fovX = 2 * Mathf.Atan(Mathf.Tan(fovY * 0.5f) * this.currentAspectRatio);
        Vector3 camPos = cam.transform.position;
        float dist = Mathf.Abs(camPos.z);
        float halfWidth = dist * Mathf.Tan(fovX * 0.5f);
        float halfHeight = dist * Mathf.Tan(fovY * 0.5f);
        Vector3 center = camPos + cam.transform.forward * dist;
        Vector3 top = center + cam.transform.up * halfHeight;
        Vector3 bottom = center - cam.transform.up * halfHeight;
        Vector3 topLeft = top - cam.transform.right * halfWidth;
        Vector3 topRight = top + cam.transform.right * halfWidth;
        Vector3 bottomLeft = bottom - cam.transform.right * halfWidth;
        Vector3 bottomRight = bottom + cam.transform.right * halfWidth;
        float hitDistance = 10000;
        Plane plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, 0));
        Ray ray = new Ray(camPos, topLeft - camPos);
        if (plane.Raycast(ray, out hitDistance)) topLeft = ray.GetPoint(hitDistance);
        ray = new Ray(camPos, topRight - camPos);
        if (plane.Raycast(ray, out hitDistance)) topRight = ray.GetPoint(hitDistance);
        ray = new Ray(camPos, bottomLeft - camPos);
        if (plane.Raycast(ray, out hitDistance)) bottomLeft = ray.GetPoint(hitDistance);
        ray = new Ray(camPos, bottomRight - camPos);
        if (plane.Raycast(ray, out hitDistance)) bottomRight = ray.GetPoint(hitDistance);
        Debug.DrawLine(new Vector3(topLeft.x, topLeft.y, 0), new Vector3(topRight.x, topRight.y, 0));
        Debug.DrawLine(new Vector3(topLeft.x, topLeft.y, 0), new Vector3(bottomLeft.x, bottomLeft.y, 0));
        Debug.DrawLine(new Vector3(topRight.x, topRight.y, 0), new Vector3(bottomRight.x, bottomRight.y, 0));
        Debug.DrawLine(new Vector3(bottomLeft.x, bottomLeft.y, 0), new Vector3(bottomRight.x, bottomRight.y, 0));
    }
	
	public static void EditorDrawCamIntersection(Camera cam,  float depth)
	{
		
		
	}

    public virtual void UpdateGUICamera(Camera targetCam)
    {
    }
    public virtual void OnDrawGizmos()
    {
    }

    public virtual void UpdateHUD()
    {
        GlobalObj.instance.UpdateHP();
    }

    /// <summary>
    /// While paused (zero deltaTime or mgrUpdate off), only UpdateTouchInput runs, so finger states
    /// and HUD taps stay in step while camera moves and attacks wait.
    /// </summary>
    public virtual void Update()
    {
        // Re-applied every frame from the profile, independent of mirrorCam.
        if(!SaveData.instance.CurrentProfile().IsRightHanded())
            GL.SetRevertBackfacing(true);

        //hud layer
        this.UpdateHUD();

        if (Time.deltaTime<=0 || !GlobalObj.instance.mgrUpdate)
        {
            this.UpdateTouchInput();
        }
        else
        {
            // Aspect easing runs before input so this frame's fitting math uses the new ratio.
            UpadateCameraMode();

            if (this.drawCameraRect) //debug
                this.DrawCameraRect();

            // Recorded before input moves the camera; OnDrag compares against it.
            this.prevPos = this.currentCam.transform.position;

            // A cinematic blend of 1 or more blocks touch and mouse input entirely.
            if (!(this.cinematicCamera >= 1f))
            {
                if (this.touchInput)
                {
                    this.UpdateTouch();
                }
                else
                    this.UpdateMouse();

                this.UpdateCameraInertia();
            }

            // Smoothing and storing lastMouse run even when input was skipped, so the next drag
            // delta does not jump.
            this.UpdatecinematicCamera();
            this.lastMouse = GlobalObj.instance.GetInputPos();

            UpdateCamShake();
        }
    }

    public virtual void TweeningBoundsEnabled(bool b) { this.tweeningBoundsEnabled = b; }

    /// <summary>
    /// Called from LateUpdate, after iTween has moved the camera this frame, so the clamped result
    /// is what renders.
    /// </summary>
    public virtual void UpdateTweening()
    {
        if(this.tweeningBoundsEnabled)
        {
            Vector3 newCenter = this.currentCam.transform.position;
            newCenter.z = CheckZoom(newCenter);

            this.currentCam.transform.position = UpdateWorldBounds(newCenter, true);
        }

    }


    public virtual void UpdatecinematicCamera()
    {
        // SmoothDamp with a 0.1 s smoothing time; targetCinematicVel carries the velocity between
        // frames.
        if (this.targetCinematic != 0)
            this.cinematicCamera = Mathf.SmoothDamp(this.cinematicCamera, this.targetCinematic, ref this.targetCinematicVel, 0.1f);
    }
    public virtual void UpdateMouseBorderPan()
    {
    }
    /// <summary>
    /// Moves the camera by the axis values times 20 per second, then clamps through SetInputCamPos
    /// only when an axis was nonzero.
    /// </summary>
    public virtual void UpdateAxisPan()
    {
        if (this.TransEnabled())
        {
            float horizontal = 0;
            float vertical;

            Vector3 camPos = this.currentCam.transform.position;
            camPos.x = camPos.x + Time.deltaTime * this.mouseAxisPanSpeed * horizontal;
            this.currentCam.transform.position = camPos;

            if (this.verticalPanEnabled)
            {
                vertical = Input.GetAxisRaw("Vertical");

                camPos = this.currentCam.transform.position;
                camPos.y = camPos.y + Time.deltaTime * this.mouseAxisPanSpeed * vertical;
                this.currentCam.transform.position = camPos;
            }
            else
                vertical = 0;
            if ((horizontal != 0 || vertical != 0))
            {
                this.SetInputCamPos(this.UpdateWorldBounds(this.currentCam.transform.position,true));
            }
        }
    }

    /// <summary>
    /// The scroll wheel takes priority over the keypad keys; positive values zoom in toward the
    /// cursor point.
    /// </summary>
    public virtual void UpdateZoom(Vector2 vAxis)
    {
        if (this.TransEnabled())
        {
            // Wheel delta is scaled by 30 into world units.
            float wheel = Input.GetAxis("Mouse ScrollWheel") * this.mouseWheelScale;
            if (wheel != 0)
            {
                this.Ray2Zoom((Vector3)vAxis, wheel);
            }
            else if (Input.GetKey(KeyCode.KeypadPlus))
            {
                this.Ray2Zoom((Vector3)vAxis, this.keystrokeZoomSpeed * Time.deltaTime);
            }
            else if (Input.GetKey(KeyCode.KeypadMinus))
            {
                this.Ray2Zoom((Vector3)vAxis, -this.keystrokeZoomSpeed * Time.deltaTime);
            }
        }
    }
    /// <summary>
    /// Computes the zoom target and applies it as user input, which also cancels interruptible
    /// tweens.
    /// </summary>
    public virtual void Ray2Zoom(Vector3 vAxis, float scale)
    {
        Vector3 v = this.Ray2ZoomEx(vAxis, scale);
        this.SetInputCamPos(v);
    }
    /// <summary>
    /// Zooming in casts from the screen point to the near-limit plane z = minCameraDist; zooming
    /// out reverses the ray and casts to the far-limit plane. The camera steps scale units toward
    /// that impact point and snaps to it when the step would cross a limit. Example: camera at z
    /// -60, near limit -33, ray roughly along +z: scale 10 gives -50; scale 30 gives -30, past -33,
    /// so it snaps to the impact point.
    /// </summary>
    public virtual Vector3 Ray2ZoomEx(Vector3 vAxis, float scale)
    {
        Ray ray;
        Plane plane;
        float hitDistance = 10000;
        ray = this.currentCam.ScreenPointToRay(vAxis);
        // A negative scale flips both the ray and the sign, so later steps see a positive
        // distance.
        if (!(scale >= 0))
        {
            plane = new Plane(new Vector3(0, 0, 1), new Vector3(0, 0, this.maxCameraDist));
            ray.direction = ray.direction * -1;
            scale *= -1;
        }
        else
            plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, this.minCameraDist));

        if (plane.Raycast(ray, out hitDistance))
        {
            Vector3 impactPoint = ray.GetPoint(hitDistance);
            float ydiff;
            // Holds the impact y inside zoomAxis ± zoomAxisRadius; with axis 18 and radius 0,
            // zooming always slides the camera toward y 18.
            if (zoomAxisEnabled)
            {
                ydiff = zoomAxis - impactPoint.y;

                if (ydiff > zoomAxisRadius)
                    impactPoint.y = zoomAxis - zoomAxisRadius;
                else if (ydiff < -zoomAxisRadius)
                    impactPoint.y = zoomAxis + zoomAxisRadius;
            }

            Vector3 dir = impactPoint - this.currentCam.transform.position;

            // A zero direction means the camera already sits on the limit plane, so its position
            // is returned unchanged.
            if ((dir.x != 0 || dir.y != 0 || dir.z != 0))
            {
                Vector3 newPos = this.currentCam.transform.position + dir.normalized * scale;
                // z ≥ minCameraDist is closer than allowed and z ≤ maxCameraDist is farther, so
                // either case lands on the limit point.
                if ((newPos.z >= this.minCameraDist) || (newPos.z <= this.maxCameraDist))
                {
                    newPos = impactPoint;
                }
                // Order matters: distance first, then the x/y shift, with the visible extents
                // stored.
                newPos.z = this.CheckZoom(newPos);
                Vector3 impact = this.UpdateWorldBounds(newPos, true);
                return impact;
            }
        }
        // Also reached when the ray misses the limit plane.
        return this.currentCam.transform.position;
    }
    /// <summary>
    /// Any user camera move also resets the slingshot's auto-focus counters.
    /// </summary>
    public virtual void SetInputCamPos(Vector3 newPos)
    {
        this.SetInputCamPosEx(newPos);

        if ((Boolean)SlingShot.instance)
        {
            SlingShot.instance.ResetAutoFocusCounters();
        }
    }

    /// <summary>
    /// Cases by cinematicCamera: 0 or below sets the position and cancels an interruptible tween;
    /// between 0 and 1 moves that fraction of the way (at 0.25, from x 0 toward 8 lands at 2); 1 or
    /// above leaves the camera where it is.
    /// </summary>
    public virtual void SetInputCamPosEx(Vector3 newPos)
    {
        this.camSpeed = (this.currentCam.transform.position - newPos) * this.cinematicCamera;
        if (!(this.cinematicCamera > 0))
        {
            this.currentCam.transform.position = newPos;
            this.CancelTween();
        }
        else
        {
            if (!(this.cinematicCamera >= 1f))
            {
                newPos = Vector3.Lerp(this.currentCam.transform.position, newPos, this.cinematicCamera);
                this.currentCam.transform.position = newPos;
                this.CancelTween();
            }
        }
    }
    /// <summary>
    /// Steps scale units from the camera toward zoomAxis, then clamps through SetZoomPos; a zero
    /// direction does nothing.
    /// </summary>
    public virtual void ZoomCam(Vector3 zoomAxis, float scale)
    {
        Vector3 dir = zoomAxis - this.currentCam.transform.position;
        if ((dir.x == 0 && dir.y == 0 && dir.z == 0))
            return;
        Vector3 zoomPos = this.currentCam.transform.position + dir.normalized * scale;
        this.SetZoomPos(zoomPos);
    }
    /// <summary>
    /// Z values are negative, so Min caps closeness and Max caps distance: Min(-20, -33) gives -33,
    /// Max(-200, -145) gives -145.
    /// </summary>
    public virtual void SetZoomPos(Vector3 zoomPos)
    {
        zoomPos.z = Mathf.Min(zoomPos.z, this.minCameraDist);
        zoomPos.z = Mathf.Max(zoomPos.z, this.maxCameraDist);
        zoomPos.z = CheckZoom(zoomPos);
        Vector3 boundedPos = UpdateWorldBounds(zoomPos, true);
        this.SetInputCamPos(boundedPos);
    }
    /// <summary>
    /// Right mouse button drags; middle button orbits; both need translation enabled.
    /// </summary>
    public virtual bool GetMouseDragInput()
    {
        bool a = this.TransEnabled();
        if (a)
        {
            a = Input.GetMouseButton(1);
        }
        return a;
    }
    public virtual bool GetMouseOrbitInput()
    {
        bool a = this.TransEnabled();
        if (a)
        {
            a = Input.GetMouseButton(2);
        }
        return a;
    }
    /// <summary>
    /// Rotates the camera around orbitPoint about an axis perpendicular to the mouse delta, by
    /// delta length × 3 × deltaTime degrees; releasing the button ends the orbit.
    /// </summary>
    public virtual void UpdateMouseOrbit()
    {
        if ((this.GetMouseOrbitInput()))
        {
            Vector2 delta = GlobalObj.instance.GetInputPos() - this.lastMouse;
            if ((delta.x != 0 || delta.y != 0))
            {
                Vector3 axis = new Vector3(delta.y * -1, delta.x * 1, 0);
                Transform camTrans = this.currentCam.transform;
                camTrans.RotateAround(this.orbitPoint, axis, delta.magnitude * 3 * Time.deltaTime);
            }
        }
        else
            this.orbitCamera = false;
    }

    /// <summary>
    /// GetCamDragSpeed multiplies this by 4.
    /// </summary>
    public float camDragSpeed = 1;

    private Vector3 camSpeed = new Vector3(0, 0, 0);
    private Vector3 camCurrentVel = new Vector3(0, 0, 0);

    /// <summary>
    /// Both screen points are projected onto z = 0 and the camera moves opposite to the world delta
    /// scaled by dragSpeed. With camDragSpeed 1 (speed 4), a finger moving 0.5 world units right
    /// moves the camera 2 units left.
    /// </summary>
    public virtual void OnDrag(Vector2 lastScreenPos, Vector2 newScreenPos) { this.OnDrag(lastScreenPos, newScreenPos, GetCamDragSpeed()); }
    public virtual void OnDrag(Vector2 lastScreenPos, Vector2 newScreenPos, float dragSpeed)
    {
        Ray ray;
        Ray newRay;
        Plane plane;
        float hitDistance = 10000;
        Vector3 screenPosScaled;
        ray = this.currentCam.ScreenPointToRay(lastScreenPos);
        newRay = this.currentCam.ScreenPointToRay(newScreenPos);
        plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, 0));
        plane.Raycast(ray, out hitDistance);
        Vector3 lastWorldPos = ray.GetPoint(hitDistance);
        plane.Raycast(newRay, out hitDistance);
        Vector3 newWorldPos = newRay.GetPoint(hitDistance);
        Vector2 delta = new Vector2(newWorldPos.x - lastWorldPos.x, newWorldPos.y - lastWorldPos.y) * dragSpeed;
        Transform camTrans = this.currentCam.transform;
        float newX = camTrans.position.x - delta.x;
        float newY = camTrans.position.y - delta.y;
        Vector3 camPos = camTrans.position;
        screenPosScaled = new Vector3(newX, newY, camPos.z);

        camSpeed = prevPos - screenPosScaled;
        
        SetInputCamPos(UpdateWorldBounds(screenPosScaled, true));
    }
    /// <summary>
    /// Ends the drag as soon as the right button is released; with vertical pan off, the y delta is
    /// forced to 0 by reusing the previous y.
    /// </summary>
    public virtual void UpdateMouseDrag()
    {
        if (this.GetMouseDragInput())
        {
            Vector3 mouseInput = (Vector3)GlobalObj.instance.GetInputPos();

            if (!verticalPanEnabled)
                mouseInput.y = lastMouse.y;

            Vector2 delta = (Vector2)(mouseInput - (Vector3)lastMouse);
            if (delta.x != 0 || delta.y != 0)
            {
                OnDrag(lastMouse, mouseInput);
            }
        }
        else
            this.dragCamera = false;
    }
    /// <summary>
    /// Fires through the fortress's next archer; nothing happens when there is none.
    /// </summary>
    public virtual void Attack(Vector3 targetPos, GameObject pTarget)
    {
        Archer nextArcher = Fortress.instance.GetNextArcher();
        if ((Boolean)nextArcher && (Boolean)nextArcher.gameObject)
        {
            nextArcher.Attack(targetPos, pTarget);
        }
    }

    /// <summary>
    /// Moves this object's transform, not the camera, to the camera position clamped per axis.
    /// </summary>
    public virtual void UpdateBounds()
    {
        float clampedX = Mathf.Clamp(this.currentCam.transform.position.x, -this.worldMinBounds.x, this.worldMaxBounds.x);
        Vector3 pos = this.transform.position;
        pos.x = clampedX;
        this.transform.position = pos;
        float clampedY = Mathf.Clamp(this.currentCam.transform.position.y, -this.worldMinBounds.y, this.worldMaxBounds.y);
        pos = this.transform.position;
        pos.y = clampedY;
        this.transform.position = pos;
        float clampedZ = Mathf.Clamp(this.currentCam.transform.position.z, -this.worldMinBounds.z, this.worldMaxBounds.z);
        pos = this.transform.position;
        pos.z = clampedZ;
        this.transform.position = pos;
    }

    /// <summary>
    /// Finger classifier in five steps: release states of fingers that lifted, claim one free
    /// finger for the HUD, stop if paused, claim handler and slingshot fingers, turn the remaining
    /// free fingers into attack candidates or pans, then update candidates' counters. The order
    /// gives HUD touches priority over handlers, slingshot and attacks.
    /// </summary>
    public virtual void UpdateTouchInput()
    {
        int fingerId;
        int i;
        // The release flag lasts exactly one call.
        if (this.hudTouchReleased)
        {
            this.hudTouchReleased = false;
        }
        int j;
        bool stillTouching;
        i = 0;
        for (; i < this.touchState.Length; i++)
        {
            if (this.touchState[i] != TouchState.NONE)
            {
                stillTouching = false;
                j = 0;
                for (; j < Input.touchCount; j++)
                {
                    // A finger still reported with Ended or Canceled counts as lifted.
                    if ((((Input.touches[j].fingerId == i) && Input.touches[j].phase != TouchPhase.Ended) && Input.touches[j].phase != TouchPhase.Canceled))
                    {
                        stillTouching = true;
                        break;
                    }
                }
                // Lifting frees the finger's role and resets its counters.
                if ((!stillTouching))
                {
                    bool resetState = true;
                    TouchState state = this.touchState[i];
                    if (state == TouchState.HUD)
                    {
                        if (this.hudTouch != -1)
                        {
                            this.hudTouchReleased = true;
                            this.hudTouch = -1;
                        }
                    }
                    else
                        if (state == TouchState.SLINGSHOT)
                    {
                        this.slingshotTouch = -1;
                    }
                    else
                        if (state == TouchState.HANDLER)
                    {
                        this.handlerTouch = -1;
                    }
                    else
                        if (state == TouchState.PAN)
                    {
                        // Clearing the pan finger also ends the camera drag.
                        if ((this.panTouchIndex >= 0))
                        {
                            if (this.touchState[this.panTouchIndex] == TouchState.PAN)
                                this.touchState[this.panTouchIndex] = TouchState.NONE;
                            this.panTouchIndex = -1;
                            this.dragCamera = false;
                        }
                    }
                    else
                            if (state == TouchState.ATTACK_CANDIDATE || state == TouchState.PAN_ATTACK_CANDIDATE)
                    {
                        // A candidate that lifts becomes ATTACK instead of NONE, so UpdateAttack
                        // can fire it while the ended touch is still reported this frame; the next
                        // call then clears it.
                        this.touchState[i] = TouchState.ATTACK;
                        resetState = false;
                    }
                    if (resetState)
                        this.touchState[i] = TouchState.NONE;
                    this.touchTime[i] = 0;
                    this.touchDistance[i] = 0;
                }
            }
        }
        RaycastHit hitInfo;
        hitInfo = default(RaycastHit);
        Ray ray;
        ray = default(Ray);
        // The break claims at most one HUD finger per call.
        if (this.hudEnabled)
        {
            i = 0;
            for (; i < Input.touchCount; i++)
            {
                if ((fingerId = Input.touches[i].fingerId) < this.touchState.Length)
                {
                    if (this.touchState[fingerId] == TouchState.NONE && Input.touches[i].phase != TouchPhase.Ended && Input.touches[i].phase != TouchPhase.Canceled)
                    {
                        ray = GlobalObj.instance.currentHudCam.ScreenPointToRay(Input.touches[i].position);
                        // Layer masks need a single bit, so the layer number is masked to 0–31 and
                        // shifted.
                        if (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, 1 << (GlobalObj.instance.hudHandleLayer & 31)))
                        {
                            this.touchState[fingerId] = TouchState.HUD;
                            this.hudTouch = fingerId;
                            break;
                        }
                    }
                }
                else
                    Debug.Log("WARNING: fingerId >= touchState.Length looking for hud touches");
            }
        }
        // Same pause test as Update; in pause, HUD fingers are claimed but nothing else is.
        if (Time.deltaTime <= 0 ||  !GlobalObj.instance.mgrUpdate)
            return;

        bool slingShotFlag;
        bool handlerFlag;
        SphereRayHit hit;
        float maxRayCastDistance;
        bool foundHit;

        // At most one handler finger per call (handlerFlag) and one slingshot finger overall
        // (slingshotTouch); the loop stops once both are taken.
        if (this.handlersEnabled)
        {
            slingShotFlag = false;
            handlerFlag = false;
            i = 0;
            for (; i < Input.touchCount; i++)
            {
                if ((fingerId = Input.touches[i].fingerId) < this.touchState.Length)
                {
                    if (this.touchState[fingerId] == TouchState.NONE)
                    {
                        // Recomputed from slingshotTouch for each free finger, so a claim from an
                        // earlier call still blocks a new slingshot claim.
                        slingShotFlag = this.slingshotTouch >= 0;
                        if ((Input.touches[i].phase != TouchPhase.Ended && Input.touches[i].phase != TouchPhase.Canceled)
                            && Camera.main != null
                            )
                        {
                            ray = Camera.main.ScreenPointToRay(Input.touches[i].position);
                            if ((!handlerFlag))
                            {
                                hit = new SphereRayHit();
                                maxRayCastDistance = -this.currentCam.transform.position.z + 100;
                                foundHit = false;
                                // The four checks run in priority order; a hit that none of them
                                // accept falls through to the pick-object test.
                                if (ColSphereMgr.instance.colLayer[3].Raycast(ray, hit, maxRayCastDistance, ConstData.instance.handleRaycastRadius))
                                {
                                    if ((((Boolean)hit.obj && (hit.obj!=null) && (hit.obj as Runner) != null) ? (hit.obj as Runner).OnTouch() : false))
                                    {
                                        foundHit = true;
                                    }
                                    else if ((((Boolean)hit.obj && (hit.obj!=null) && (hit.obj as HudButton) != null) ? (hit.obj as HudButton).OnTouch() : false))
                                    {
                                        foundHit = true;
                                    }
                                    else if ((((Boolean)hit.obj && (hit.obj!=null)  && (hit.obj as Balloon) != null) ? (hit.obj as Balloon).OnTouch() : false))
                                    {
                                        foundHit = true;
                                    }
                                    else if (this.UpdatePickObjectTouch((Vector3)Input.touches[i].position))
                                        foundHit = true;
                                    if (foundHit)
                                    {
                                        this.handlerTouch = fingerId;
                                        if (slingShotFlag)
                                        {
                                            break;
                                        }
                                        handlerFlag = true;
                                    }
                                }

                                //if not hit any collider
                                if (!foundHit && this.UpdatePickObjectTouch((Vector3)Input.touches[i].position))
                                {
                                    // Pick objects count as handlers too, checked from the touch's
                                    // screen position.
                                    this.handlerTouch = fingerId;
                                    if (slingShotFlag)
                                    {
                                        break;
                                    }
                                    handlerFlag = true;
                                }
                            }
                            // Slingshot claim: the ray hits the handles layer or the slingshot's
                            // own test, and no finger owns the slingshot yet.
                            if ((!slingShotFlag) && (Physics.Raycast(ray, out hitInfo, float.PositiveInfinity, 1 << (GlobalObj.instance.handlesLayer & 31)) || SlingShot.instance.CheckInputRay(ray)))
                            {
                                this.touchState[fingerId] = TouchState.SLINGSHOT;
                                this.slingshotTouch = fingerId;
                                if (handlerFlag)
                                {
                                    break;
                                }
                                slingShotFlag = true;
                                continue;
                            }
                        }
                        // Fingers left without another role are tagged HANDLER once a handler has
                        // been claimed this call.
                        if ((handlerFlag))
                            this.touchState[fingerId] = TouchState.HANDLER;
                    }
                }
                else
                    Debug.Log("WARNING: fingerId >= touchState.Length looking for slingshot touches");
            }
        }
        // Free fingers become attack candidates when attacks are on, with the PAN_ATTACK variant
        // if the camera can move too; otherwise, with translation on, free and handler fingers
        // start panning at once.
        bool attackFlag = this.ArrowAttackEnabled();
        if (attackFlag || this.TransEnabled())
        {
            i = 0;
            for (; i < Input.touchCount; i++)
            {
                if ((fingerId = Input.touches[i].fingerId) < this.touchState.Length)
                {
                    if (this.touchState[fingerId] == TouchState.NONE || this.touchState[fingerId] == TouchState.HANDLER)
                    {
                        if ((Input.touches[i].phase != TouchPhase.Ended && Input.touches[i].phase != TouchPhase.Canceled))
                        {
                            if ((attackFlag && this.touchState[fingerId] == TouchState.NONE))
                                this.touchState[fingerId] = (this.TransEnabled() ? TouchState.PAN_ATTACK_CANDIDATE : TouchState.ATTACK_CANDIDATE);
                            else
                                    if (this.TransEnabled())
                            {
                                this.touchState[fingerId] = TouchState.PAN;
                                this.panTouchIndex = fingerId;
                                this.dragCamera = true;
                            }
                            this.touchTime[fingerId] = 0;
                            this.touchDistance[fingerId] = 0;
                        }
                    }
                }
                else
                    Debug.Log("WARNING: fingerId >= touchState.Length looking for attack toucheds");
            }
        }
        int attackThreshold;
        float panNorm;
        TouchPhase phase;
        int nextPanIndex;
        float thresh;
        i = 0;
        for (; i < Input.touchCount; i++)
        {
            if ((fingerId = Input.touches[i].fingerId) < this.touchState.Length)
            {
                panNorm = 0;
                // Per-frame promotion of candidates by how long they stay still versus how far
                // they move.
                switch (this.touchState[fingerId])
                {
                    case TouchState.PAN_ATTACK_CANDIDATE:
                    case TouchState.ATTACK_CANDIDATE:
                        phase = Input.touches[i].phase;
                        // A stationary candidate fires after a frame count blended from 0 (near a
                        // target) to 8 (far away); panNorm 0.5 gives a threshold of 4.
                        if (phase == TouchPhase.Stationary)
                        {
                            if (attackFlag)
                            {
                                this.touchTime[fingerId] = (this.touchTime[fingerId] + 1);
                                panNorm = this.PanAttackHeuristic(Input.touches[i].position);
                                attackThreshold = UnityBuiltins.parseInt(Mathf.Lerp(InputMgr.minAttackCandidateTouchCount, InputMgr.maxAttackCandidateTouchCount, panNorm));
                                if ((this.touchTime[fingerId] >= attackThreshold))
                                {
                                    this.touchState[fingerId] = TouchState.ATTACK;
                                    this.touchTime[fingerId] = 0;
                                    this.touchDistance[fingerId] = 0;
                                }
                            }
                        }
                        else if (phase == TouchPhase.Moved)
                        {
                            // Movement of a candidate accumulates; it becomes the pan finger once
                            // the sum passes a threshold blended from 32 near a target to 8 far
                            // away, as long as no finger pans yet.
                            this.touchTime[fingerId] = (this.touchTime[fingerId] + 1);
                            this.touchDistance[fingerId] = (this.touchDistance[fingerId] + (Mathf.Abs(Input.touches[i].deltaPosition.x) + Mathf.Abs(Input.touches[i].deltaPosition.y)));
                            nextPanIndex = this.NextPanIndex();
                            if ((nextPanIndex >= 0))
                            {
                                panNorm = this.PanAttackHeuristic(Input.touches[i].position);
                                thresh = Mathf.Lerp(this.maxPanCandidateMovedDistance, this.minPanCandidateMovedDistance, panNorm);
                                if ((this.touchDistance[fingerId] > thresh))
                                {
                                    this.touchState[fingerId] = TouchState.PAN;
                                    this.panTouchIndex = fingerId;
                                }
                            }
                        }
                        else if ((phase == TouchPhase.Ended) || (phase == TouchPhase.Canceled))
                        {
                            // Lifting before either threshold fires the attack.
                            if (attackFlag)
                            {
                                this.touchState[fingerId] = TouchState.ATTACK;
                                this.touchTime[fingerId] = 0;
                                this.touchDistance[fingerId] = 0;
                            }
                        }
                        else
                        {
                            this.touchTime[fingerId] = 0;
                            this.touchDistance[fingerId] = 0;
                        }
                        break;
                    case TouchState.ATTACK:
                    case TouchState.ATTACKED:
                        // A finger that already fired can still turn into a pan after more than 32
                        // units of movement.
                        if (Input.touches[i].phase == TouchPhase.Moved)
                        {
                            this.touchDistance[fingerId] = (this.touchDistance[fingerId] + (Mathf.Abs(Input.touches[i].deltaPosition.x) + Mathf.Abs(Input.touches[i].deltaPosition.y)));
                            nextPanIndex = this.NextPanIndex();
                            if ((nextPanIndex >= 0))
                            {
                                if ((this.touchDistance[fingerId] > this.maxPanCandidateMovedDistance))
                                {
                                    this.touchState[fingerId] = TouchState.PAN;
                                    this.panTouchIndex = fingerId;
                                }
                            }
                        }
                        break;
                }
            }
            else
                Debug.Log("WARNING: fingerId >= touchState.Length updating touch statistics");
        }
    }

    [System.NonSerialized]
    public static float setCamTime = 1f;

    /// <summary>
    /// Returns 0..1: 0 means a target is near the touch, favouring attack; 1 means nothing is near,
    /// favouring pan. With attacks off it returns 1; a colLayer[1] hit within 3.5 gives 0.
    /// </summary>
    public virtual float PanAttackHeuristic(Vector2 position)
    {
        float ret;

        if (!this.ArrowAttackEnabled())
            ret = 1;
        else
        {
            Ray ray = this.currentCam.ScreenPointToRay(position);
            SphereRayHit col = new SphereRayHit();
            float maxRayCastDistance = -this.currentCam.transform.position.z + 100;
            if ((ColSphereMgr.instance.colLayer[1].Raycast(ray, col, maxRayCastDistance, 3.5f) && col.obj!=null) )
            {
                ret = 0;
            }
            else
            {
                Plane plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, 0));
                float hitDistance = 10000;
                plane.Raycast(ray, out hitDistance);
                // Assigning the Vector3 to a Vector2 drops z.
                Vector2 hitPoint = ray.GetPoint(hitDistance);
                Character nearestChar = Util.GetNearestChar(hitPoint,4.25f);
                Vehicle nearestVehicle = VikingSpawnPoint.instance.GetNearestVehicle(hitPoint.x);
                // Characters use squared distance times their own multiplier; vehicles use their
                // ComputeDistance; a missing one counts as MaxValue.
                float disChar = (nearestChar == null) ? float.MaxValue : (nearestChar.trans.position - (Vector3)hitPoint).sqrMagnitude * nearestChar.PanAttackHeuristicMult();
                float disVehicle = (nearestVehicle == null) ? float.MaxValue : nearestVehicle.ComputeDistance(hitPoint);
                float minDist = Mathf.Min(disChar, disVehicle);
                // A 1.25 margin is subtracted and the result floored at 0.
                minDist -= 1.25f;
                if (minDist < 0)
                    minDist = 0;

                // InverseLerp(minDist, 0, 3) works out to (minDist − 3) / minDist, clamped:
                // minDist 6 gives 0.5, anything at or below 3 gives 0, and very large distances
                // approach 1.
                float ret2 = Mathf.Clamp01(Mathf.InverseLerp(minDist, 0, 3f));
                ret = ret2;
            }
        }
        return ret;
    }
    public virtual float GetCamDragSpeed()
    {
        return camDragSpeed*4;
    }
    /// <summary>
    /// Reads the field, not the local in UpdateTouch, so with the default it returns 2.
    /// </summary>
    public virtual float GetPinchRatio(){return pinchRatio*2;}
    /// <summary>
    /// After classification, if a finger pans, it looks for a second finger in a pan or attack
    /// state; two fingers pan and pinch-zoom together, one finger pans alone. Attacks are fired at
    /// the end in every case.
    /// </summary>
    public virtual void UpdateTouch()
    {
        this.UpdateTouchInput();

        float pinchRatio=0f;
        if ((this.IsPanning()))
        {
            int b;
            b=0;
            // Holds indexes into Input.touches, not fingerIds; if several other fingers qualify,
            // the last one found is used.
            int[] pinchIndex =  new int[2]{-1,-1};
            b = 0;
            for (; b < Input.touchCount; b++)
            {
                if (Input.touches[b].fingerId == this.panTouchIndex)
                {
                    pinchIndex[0] = b;
                    break;
                }
            }
            if ((pinchIndex[0] >= 0))
            {
                b = 0;
                for (; b < Input.touchCount; b++)
                {
                    if (b != pinchIndex[0])
                    {
                        int fingerIndex;
                        fingerIndex = Input.touches[b].fingerId;
                        if (fingerIndex < this.touchState.Length)
                        {
                            TouchState state = this.touchState[fingerIndex];
                            switch(state)
                            {
                                case TouchState.PAN:
                                case TouchState.PAN_ATTACK_CANDIDATE:
                                case TouchState.ATTACK:
                                case TouchState.ATTACKED:
                                    pinchIndex[1]=b;
                                break;
                            }
                        }
                    }
                }
                if ((pinchIndex[1] >= 0))
                {

                    Touch t = Input.touches[pinchIndex[0]];

                    Touch t2 = Input.touches[pinchIndex[1]];

                    // Nothing happens on frames where neither finger moved.
                    if ((t.phase == TouchPhase.Moved)
                        || (t2.phase == TouchPhase.Moved )
                        )
                    {
                        Plane plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, 0));
                        float hitDistance = 10000;
                        Vector3 t1Pos = t.position;
                        Vector3 t2Pos = t2.position;
                        // Old positions come from subtracting each touch's delta, then all four
                        // points are projected onto z = 0.
                        Vector3 t1OldPos = t.position - t.deltaPosition;
                        Vector3 t2OldPos = t2.position - t2.deltaPosition;
                        
                        Ray ray;
                        ray = default(Ray);

                        ray = this.currentCam.ScreenPointToRay(t1Pos);
                        plane.Raycast(ray, out hitDistance);
                        t1Pos = ray.GetPoint(hitDistance);

                        ray = this.currentCam.ScreenPointToRay(t2Pos);
                        plane.Raycast(ray, out hitDistance);
                        t2Pos = ray.GetPoint(hitDistance);

                        ray = this.currentCam.ScreenPointToRay(t1OldPos);
                        plane.Raycast(ray, out hitDistance);
                        t1OldPos = ray.GetPoint(hitDistance);

                        ray = this.currentCam.ScreenPointToRay(t2OldPos);
                        plane.Raycast(ray, out hitDistance);
                        t2OldPos = ray.GetPoint(hitDistance);


                        Vector2 moveVectorNorm = t.deltaPosition.normalized;
                        Vector2 moveVectorNorm2 = t2.deltaPosition.normalized;
                        // Dot of the two move directions; the clamp keeps it above 0 only when the
                        // dot exceeds 0.5 (directions within 60°), so fingers moving together pan
                        // and fingers moving apart only zoom. A dot of 0.8 gives 0.6.
                        float angleDiff = Vector2.Dot(moveVectorNorm, moveVectorNorm2);
                        //Pinch tolerance
                        float angleDiffClamp = Mathf.Clamp((angleDiff-0.5f)*2f, 0, 1);
                        
                        if (angleDiffClamp != 0){
                            Vector2 avgPos = ((Vector2)t1Pos * 0.5f + (Vector2)t2Pos * 0.5f);
                            Vector2 avgOldPos = ((Vector2)t1OldPos * 0.5f + (Vector2)t2OldPos * 0.5f);
                            
                            // Average world motion × drag speed × 2; the camera moves opposite to
                            // it.
                            Vector2 moveVector = new Vector2(avgPos.x - avgOldPos.x, avgPos.y - avgOldPos.y) * GetCamDragSpeed()*2;
                            if(!SceneDefs.instance.verticalPanEnabled)
                                moveVector.y = 0;

                            Vector3 newCamPos = UpdateWorldBounds(this.currentCam.transform.position - new Vector3(moveVector.x,moveVector.y,0), true);
                            
                            SetInputCamPos(newCamPos);
                        }
                        //2 finger pinch zoom
                        float prevDist = Vector2.Distance((Vector2)t1Pos, (Vector2)t2Pos);
                        // The first distance is the current one and this is the previous one, so
                        // spreading the fingers gives a positive difference and zooms in.
                        float dist = Vector2.Distance((Vector2)t1OldPos, (Vector2)t2OldPos);
                        float deltaMagnitudeDiff = prevDist - dist;

                        if (Mathf.Abs(deltaMagnitudeDiff) > this.minPinchDistance)
                        {
                            // Example: world distance grows from 10 to 11, so 1 × 2 × 4 = 8 units
                            // toward the touch midpoint.
                            pinchRatio = deltaMagnitudeDiff * GetPinchRatio() * 4;
                            Ray2Zoom((Vector3)(t.position * 0.5f + t2.position * 0.5f), pinchRatio);
                        }
                    }
                }
                else
                    this.UpdateTouchPan(pinchIndex[0]);
            }
        }
        // Runs even when no finger is panning.
        this.UpdateAttack();
    }

    /// <summary>
    /// The parameter is an index into Input.touches; it moves the camera by the finger's world
    /// delta × drag speed and does not apply the vertical-pan setting.
    /// </summary>
    public virtual void UpdateTouchPan(int fingerIndex)
    {
        var touch = Input.touches[fingerIndex];
        if (touch.phase == TouchPhase.Moved)
        {
            Plane plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, 0));
            float hitDistance = 10000;
            Vector3 t1Pos = touch.position;
            Vector3 t1OldPos = touch.position - touch.deltaPosition;

            Ray ray;
            ray = default(Ray);

            ray = this.currentCam.ScreenPointToRay(t1Pos);
            plane.Raycast(ray, out hitDistance);
            t1Pos = ray.GetPoint(hitDistance);

            ray = this.currentCam.ScreenPointToRay(t1OldPos);
            plane.Raycast(ray, out hitDistance);
            t1OldPos = ray.GetPoint(hitDistance);

            Vector2 moveVectorNorm = touch.deltaPosition.normalized;

            Vector2 avgPos = (Vector2)t1Pos;
            Vector2 avgOldPos = (Vector2)t1OldPos;

            Vector2 moveVector = new Vector2(avgPos.x - avgOldPos.x, avgPos.y - avgOldPos.y) * GetCamDragSpeed();

            Vector3 newCamPos = this.UpdateWorldBounds(this.currentCam.transform.position - new Vector3(moveVector.x, moveVector.y, 0), true);

            this.SetInputCamPos(newCamPos);

        }
    }
    /// <summary>
    /// Box around the fortress: right edge at fortressFocusLength past it and bottom at
    /// fortressFocusHeight below it, both from the scene, while maxLength sets the left edge and
    /// maxHeight the top.
    /// </summary>
    public virtual void CamFocusFromFortress(float maxLength, float maxHeight, float time, bool bAsymetric)
    {
        Vector3 vMax = Fortress.instance.GetPos();
        vMax.x = vMax.x + SceneDefs.instance.fortressFocusLength;
        vMax.y = vMax.y + maxHeight;
        Vector3 vMin = Fortress.instance.GetPos();
        vMin.x = vMin.x - maxLength;
        vMin.y = vMin.y - SceneDefs.instance.fortressFocusHeight;
        this.CamFocus(vMin, vMax, time, bAsymetric);
    }
    /// <summary>
    /// Square focus box of half-size radius around the object.
    /// </summary>
    public virtual void CamFocusObj(Transform trans, float radius, float time)
    {
        Vector3 vMax = trans.position;
        Vector3 vMin = trans.position;
        vMax.x = vMax.x + radius;
        vMax.y = vMax.y + radius;
        vMin.x = vMin.x - radius;
        vMin.y = vMin.y - radius;
        this.CamFocus(vMin, vMax, time, false);
    }
    /// <summary>
    /// Spawns a second prefab root under the target, enables the camera's own spring root, and
    /// joins that root to the target's hook with a SpringJoint on a light non-kinematic body, so
    /// physics pulls the camera after the target. Passing null stops following.
    /// </summary>
    public virtual void CamFollowObj(Transform trans)
    {
        if ((Boolean)trans)
        {
            // A follow is only set up when none exists; a destroyed instance compares equal to
            // null in Unity.
            if ((springFollowInstance==null) && ((Boolean)springCamRootPrefab))
            {
                //attach camera to trans instance so it moves as camrig moves
                this.springFollowInstance = (GameObject)Instantiate(springCamRootPrefab);
                if ((Boolean)this.springFollowInstance)
                {
                    this.springFollowInstance.transform.parent = trans;
                    this.springFollowInstance.transform.localPosition = Vector3.zero;
                    Transform hook = springFollowInstance.transform.Find("CamHook");

                    if ((Boolean)hook)
                    {
                        // Goes through the static instance rather than this object.
                        instance.EnableCamSpring(true);
                        if ((Boolean)this.springCamRootInstance)
                        {
                            SpringJoint joint = (springCamRootInstance.AddComponent(typeof(SpringJoint))) as SpringJoint;
                            if ((Boolean)joint)
                            {
                                springCamRootInstance.rigidbody.isKinematic = false;
                                springCamRootInstance.rigidbody.mass = 0.01f;
                                joint.connectedBody = hook.rigidbody;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            this.CamStopFollow();

        }
    }

    /// <summary>
    /// Removes the spring joint but keeps the camera under its spring root; without a root it only
    /// unparents the camera. The follow root is destroyed while the field keeps the reference,
    /// which Unity then treats as null.
    /// </summary>
    public virtual void CamStopFollow()
    {
        if ((Boolean)springCamRootInstance)
        {
            SpringJoint joint = springCamRootInstance.GetComponent(typeof(SpringJoint)) as SpringJoint;
            if ((Boolean)joint)
            {
                joint.connectedBody = null;
                Destroy(joint);
            }
        }
        else
            this.currentCam.transform.parent = null;

        if ((Boolean)springFollowInstance)
            Destroy(springFollowInstance);
    }
    GameObject springFollowInstance;

    /// <summary>
    /// Box that takes the larger max and smaller min of the fortress focus point and the object's
    /// square of half-size objRadius.
    /// </summary>
    public virtual void CamFocusObjFortress(Transform objTrans, float objRadius, float time)
    {
        Vector3 vMax = Fortress.instance.GetPos();
        Vector3 vMin = objTrans.position;
        Vector3 fortressPos = Fortress.instance.GetPos();
        vMax.x = Mathf.Max(fortressPos.x + SceneDefs.instance.fortressFocusLength, objTrans.position.x + objRadius);
        vMax.y = Mathf.Max(fortressPos.y + SceneDefs.instance.fortressFocusHeight, objTrans.position.y + objRadius);
        vMin.x = Mathf.Min(fortressPos.x + SceneDefs.instance.fortressFocusLength, objTrans.position.x - objRadius);
        vMin.y = Mathf.Min(fortressPos.y + SceneDefs.instance.fortressFocusHeight, objTrans.position.y - objRadius);
        this.CamFocus(vMin, vMax, time, false);
    }


    public float projectileMinFocusLength = 30f;
    public float projectileMinFocusHeight = 10f;
    public float focusAABoxTime = 0.33f;

    /// <summary>
    /// Predicts when the projectile returns to fortress height, where it lands and how high it
    /// climbs, then frames from the fortress using a third of the flight time.
    /// </summary>
    public virtual void CamFocusProjectile(Vector3 projectilePos, Vector3 vel)
    {
        float time = Arrow.PredictTime2Height(Fortress.instance.GetPos().y, projectilePos.y, vel.y, true, Physics.gravity.y);
        Vector3 expectedprojectilePos = Arrow.PredictPos(projectilePos, vel, time, Physics.gravity);
        float maxHeight = Arrow.PredictMaxHeight(vel.y, Physics.gravity.y);
        maxHeight = Mathf.Max(maxHeight, 0);
        float projectileMaxHeight = projectilePos.y + maxHeight;
        
        // Horizontal extent is the projectile's x minus the landing x, at least 30: a shot at x 0
        // landing at -50 gives 50; a peak 5 above the shot gives the minimum height of 10.
        float projectileMinHorzLength = Mathf.Max(projectilePos.x - expectedprojectilePos.x, projectileMinFocusLength);
        float projectileMinVertLength = Mathf.Max(projectileMaxHeight - projectilePos.y, projectileMinFocusHeight);
        this.CamFocusFromFortress(projectileMinHorzLength, projectileMinVertLength, time * 0.33f, true);
    }

    /// <summary>
    /// Centers x on the box and pulls back until the box fits both fields of view. Example: fovY
    /// 60°, aspect 1.5 gives tan halves 0.577 and 0.866; a 40×10 box needs max(20/0.866, 5/0.577) =
    /// 23.1 beyond the box's near face. y stays where the camera is.
    /// </summary>
    public virtual Vector3 Bounds2CamPos(Vector3 vMin, Vector3 vMax)
    {
        Vector3 boundsSize;
        Vector3 camPos = this.currentCam.transform.position;
        Vector3 boundsCenter = (vMin + vMax) * 0.5f;
        boundsSize = vMax - vMin;
        camPos.x = boundsCenter.x;
        camPos.z = -(boundsCenter.z + boundsSize.z * 0.5f);
        float fovY = currentCam.fieldOfView * Mathf.Deg2Rad;
        float fovX = 2 * Mathf.Atan(Mathf.Tan(fovY * 0.5f) * this.currentAspectRatio);
        camPos.z = camPos.z - Mathf.Max(boundsSize.x * 0.5f / Mathf.Tan(fovX * 0.5f), boundsSize.y * 0.5f / Mathf.Tan(fovY * 0.5f));
        camPos.z = CheckZoom(camPos);
        // Stored limits are not updated, since this is only a target for a tween.
        return UpdateWorldBounds(camPos, false);
    }
    /// <summary>
    /// With asymmetric zoom, a target closer than the camera (larger z) moves with easeInQuad over
    /// ten times the time; otherwise the normal eased move runs for the given time.
    /// </summary>
    public virtual void CamFocus(Vector3 vMin, Vector3 vMax, float fTime, bool asymetricZoom)
    {
        Vector3 camPos = Bounds2CamPos(vMin, vMax);
        if (asymetricZoom)
            if (!(camPos.z <= this.currentCam.transform.position.z))
                LinearMoveTo(camPos, fTime * this.zoomInTime);
            else
                MoveTo(camPos, fTime * this.zoomOutTime);
        else
            MoveTo(camPos, fTime);
    }
    /// <summary>
    /// Returns a z that keeps the view's footprint on z = 0 inside the scene rect. The view edges
    /// at camera distance are projected onto the plane; if the footprint is wider than the scene, x
    /// is centered and the distance is solved from scene width; if taller, y is moved and the
    /// distance capped using scene height and camRotFactor. A footprint that fits gives back −|z|.
    /// </summary>
    public virtual float CheckZoom(Vector3 vNewPos)
    {
        float fr;
        if (!boundsEnabled) 
            fr = vNewPos.z; 
        else
        {
            float fovY = currentCam.fieldOfView * Mathf.Deg2Rad;
            float fovX = 2 * Mathf.Atan(Mathf.Tan(fovY * 0.5f) * this.currentAspectRatio);
            float camDist = Mathf.Abs(vNewPos.z);
            float halfWidth = camDist * Mathf.Tan(fovX * 0.5f);
            float halfHeight = camDist * Mathf.Tan(fovY * 0.5f);
            Vector3 center = vNewPos + currentCam.transform.forward * camDist;
            Vector3 top = center + currentCam.transform.up * halfHeight;
            Vector3 bottom = center - currentCam.transform.up * halfHeight;
            Vector3 topLeft = top - currentCam.transform.right * halfWidth;
            Vector3 topRight = top + currentCam.transform.right * halfWidth;
            float hitDistance = 10000;
            Plane plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, 0));
            Ray ray = new Ray(vNewPos, top - vNewPos);
            if (plane.Raycast(ray, out hitDistance)) top = ray.GetPoint(hitDistance);
            ray = new Ray(vNewPos, bottom - vNewPos);
            if (plane.Raycast(ray, out hitDistance)) bottom = ray.GetPoint(hitDistance);
            ray = new Ray(vNewPos, center - vNewPos);
            if (plane.Raycast(ray, out hitDistance)) center = ray.GetPoint(hitDistance);
            ray = new Ray(vNewPos, topLeft - vNewPos);
            if (plane.Raycast(ray, out hitDistance)) topLeft = ray.GetPoint(hitDistance);
            ray = new Ray(vNewPos, topRight - vNewPos);
            if (plane.Raycast(ray, out hitDistance)) topRight = ray.GetPoint(hitDistance);

            var distX = topRight.x - topLeft.x;
            // distMult is frustum width at camDist over projected width, undoing the tilt's
            // stretching; for a level camera it is 1.
            float distMult = halfWidth / (distX * 0.5f);
            Vector2 sceneSize = new Vector2(SceneDefs.instance.vMaxScene.x - SceneDefs.instance.vMinScene.x, SceneDefs.instance.vMaxScene.y - SceneDefs.instance.vMinScene.y);
            float distY = top.y - bottom.y;
            // Example: scene 100 wide, tan(fovX/2) 0.866, level camera at z -80: projected width
            // 138.6 > 100, so x is centered and the distance becomes 50 / 0.866 = 57.7.
            if (!(distX <= sceneSize.x))
            {
                vNewPos.x = (SceneDefs.instance.vMaxScene.x + SceneDefs.instance.vMinScene.x) * 0.5f;
                camDist = sceneSize.x * 0.5f / Mathf.Tan(fovX * 0.5f) * distMult;
            }
            // The vertical cap takes the smaller of the width-based distance and the height-based
            // one, so both axes fit.
            if (!(distY <= sceneSize.y))
            {
                vNewPos.y = (SceneDefs.instance.vMaxScene.y - SceneDefs.instance.vMinScene.y) * 0.5f - currentCam.transform.forward.y * camDist;
                camDist = Mathf.Min(camDist, sceneSize.y * this.camRotFactor * 0.5f / Mathf.Tan(fovY * 0.5f));
            }

            fr = -camDist;
        }
        return fr;
    }
    /// <summary>
    /// cos² of the camera pitch, set in InitializeCameraData.
    /// </summary>
    private float camRotFactor = 1;





    public virtual void AddFocusAABox(Vector3 vCenter, Vector2 vMin, Vector2 vMax)
    {
        this.AddFocusAABox(vCenter, vMin, vMax, this.focusAABoxTime, true, false);
    }
    /// <summary>
    /// Computes the framed position and tweens to it with the default interruptible move.
    /// </summary>
    public virtual void AddFocusAABox(Vector3 vCenter, Vector2 vAABoxMin, Vector2 vAABoxMax, float fTime, bool respectCurrentFocus, bool continuousMode)
    {
        Vector3 newPos = ComputeAddFocusAABox(vCenter, vAABoxMin, vAABoxMax, respectCurrentFocus, continuousMode);
        this.MoveTo(newPos, fTime);
    }

    /// <summary>
    /// With respectCurrentFocus the box is cut to the current view rect at camera distance. The
    /// fitting distance is clamped to the camera limits (33 to 145 with defaults). Continuous mode
    /// zooms along the box center's screen point by the distance change; otherwise the camera moves
    /// along the center-to-camera line, is clamped, and is shifted right when the box extends past
    /// the view's right edge.
    /// </summary>
    public virtual Vector3 ComputeAddFocusAABox(Vector3 vCenter, Vector2 vAABoxMin, Vector2 vAABoxMax, bool respectCurrentFocus, bool continuousMode)
    {
        Vector2 vMin = Vector2.zero;
        Vector2 vMax = Vector2.zero;
        float fovY = currentCam.fieldOfView * Mathf.Deg2Rad;
        float fovX = 2 * Mathf.Atan(Mathf.Tan(fovY * 0.5f) * this.currentAspectRatio);
        float camDist = Mathf.Abs(this.currentCam.transform.position.z);
        if ((respectCurrentFocus))
        {
            float halfWidth = camDist * Mathf.Tan(fovX * 0.5f);
            float halfHeight = camDist * Mathf.Tan(fovY * 0.5f);
            Vector3 center = this.currentCam.transform.position + this.currentCam.transform.forward * camDist;
            Vector3 top = center + this.currentCam.transform.up * halfHeight;
            Vector3 bottom = center - this.currentCam.transform.up * halfHeight;
            Vector3 topRight = top + this.currentCam.transform.right * halfWidth;
            Vector3 bottomLeft = bottom - this.currentCam.transform.right * halfWidth;
            vMax.x = (topRight.x < vAABoxMax.x) ? topRight.x : vAABoxMax.x;
            vMax.y = (topRight.y < vAABoxMax.y) ? topRight.y : vAABoxMax.y;
            vMin.x = (bottomLeft.x > vAABoxMin.x) ? bottomLeft.x : vAABoxMin.x;
            vMin.y = (bottomLeft.y > vAABoxMin.y) ? bottomLeft.y : vAABoxMin.y;
        }
        else
        {
            vMax = vAABoxMax;
            vMin = vAABoxMin;
        }

        Vector3 camPos = this.currentCam.transform.position;
        Vector3 boxSize = (Vector3)(vMax - vMin);
        float focusDist = Mathf.Max(boxSize.x * 0.5f / Mathf.Tan(fovX * 0.5f), boxSize.y * 0.5f / Mathf.Tan(fovY * 0.5f));
        // The limits are negated because they are negative z values and focusDist is a positive
        // distance.
        focusDist = Mathf.Abs(Mathf.Clamp(focusDist, -this.minCameraDist, -this.maxCameraDist));
        // Example: camDist 80 and focusDist 50 give a zoom scale of 30 toward the center point.
        if ((continuousMode))
        {
            Vector2 vAxis = (Vector2)this.currentCam.WorldToScreenPoint(vCenter);
            float zoomScale = camDist - focusDist;
            return Ray2ZoomEx((Vector3)vAxis, zoomScale);
        }
        else
        {
            Vector3 dir = this.currentCam.transform.position - vCenter;
            float zoomDelta = focusDist - camDist;
            Vector3 newPos = this.currentCam.transform.position + dir.normalized * zoomDelta;
            newPos.z = CheckZoom(newPos);
            Vector3 boundedPos = UpdateWorldBounds(newPos, false);
            camDist = Mathf.Abs(boundedPos.z);
            float newHalfWidth = camDist * Mathf.Tan(fovX * 0.5f);
            Vector3 newCenter = boundedPos + currentCam.transform.forward * newHalfWidth;
            Vector3 newRight = newCenter + currentCam.transform.right * newHalfWidth;
            // A box edge past the view's right side shifts the camera right by the overflow;
            // overflow is never negative.
            float overflow = Mathf.Max(0, vAABoxMax.x - newRight.x);
            boundedPos.x = boundedPos.x + overflow;
            return boundedPos;
        }
    }

    /// <summary>
    /// Uses the current camera, eased aspect and scene rect.
    /// </summary>
    public virtual Vector3 UpdateWorldBounds(Vector3 vCamPos, bool storeLimits) { return UpdateWorldBounds(vCamPos, storeLimits, currentCam, currentAspectRatio, SceneDefs.instance.vMinScene, SceneDefs.instance.vMaxScene); }

    /// <summary>
    /// Projects the view corners at camera distance onto z = 0 and shifts the camera so they fall
    /// inside the scene rect. Per axis only one side is corrected (right before left, top before
    /// bottom), so a view larger than the rect ends up pinned to the right or top edge; callers run
    /// CheckZoom first to avoid that.
    /// </summary>
    public virtual Vector3 UpdateWorldBounds(Vector3 vCamPos, bool storeLimits, Camera currentCam, float currentAspectRatio, Vector3 vMinScene, Vector3 vMaxScene)
    {
        Vector3 ret;
        if (!boundsEnabled)
            ret = vCamPos;
        else
        {
            float fovY = currentCam.fieldOfView * Mathf.Deg2Rad;
            float fovX = 2 * Mathf.Atan(Mathf.Tan(fovY * 0.5f) * currentAspectRatio);
            float camDist = Mathf.Abs(vCamPos.z);
            float camDepthHalfCamWidth = camDist * Mathf.Tan(fovX * 0.5f);
            float camDepthHalfHeight = camDist * Mathf.Tan(fovY * 0.5f);
            Vector3 camDepth = vCamPos + currentCam.transform.forward * camDist;

            Vector3 vUp = camDepth + currentCam.transform.up * camDepthHalfHeight;
            Vector3 vDown = camDepth - currentCam.transform.up * camDepthHalfHeight;
            Vector3 vTopLeft = vUp - currentCam.transform.right * camDepthHalfCamWidth;
            Vector3 vTopRight = vUp + currentCam.transform.right * camDepthHalfCamWidth;
            Vector3 vBottomLeft = vDown - currentCam.transform.right * camDepthHalfCamWidth;

            float hitDistance = 10000;

            Plane plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, 0));
            
            Ray ray = new Ray(vCamPos, vTopLeft - vCamPos);
            if (plane.Raycast(ray, out hitDistance))
                vTopLeft = ray.GetPoint(hitDistance);

            ray = new Ray(vCamPos, vTopRight - vCamPos);
            if (plane.Raycast(ray, out hitDistance))
				vTopRight = ray.GetPoint(hitDistance);

            ray = new Ray(vCamPos, vBottomLeft - vCamPos);
            if (plane.Raycast(ray, out hitDistance))
				vBottomLeft = ray.GetPoint(hitDistance);

            ray = new Ray(vCamPos, camDepth - vCamPos);
            if (plane.Raycast(ray, out hitDistance)) camDepth = ray.GetPoint(hitDistance);
            
            // Example: scene max x 50 and projected top-right x 58 move the camera 8 left.
            if (vTopRight.x > vMaxScene.x)
                vCamPos.x -= (vTopRight.x - vMaxScene.x);
            else
                if (vTopLeft.x < vMinScene.x)
                vCamPos.x += (vMinScene.x - vTopLeft.x);
            if (vTopLeft.y > vMaxScene.y)
                vCamPos.y -= (vTopLeft.y - vMaxScene.y);
            else
                if (vBottomLeft.y < vMinScene.y)
                vCamPos.y += (vMinScene.y - vBottomLeft.y);

            // Extents are recorded from the corners found before the shift, with the center from
            // the shifted position.
            if (storeLimits)
            {
                sceneWidth = (vTopRight.x) - (vBottomLeft.x);
                leftMostX = (vCamPos.x) - (sceneWidth / 2.0f);
                rightMostX = (vCamPos.x) + (sceneWidth / 2.0f);
                sceneHeight = (vTopRight.y) - (vBottomLeft.y);
                bottomY = (vCamPos.y) - (sceneWidth / 2.0f);
                topY = (vCamPos.y) + (sceneWidth / 2.0f);
                currentCamDim.x = sceneWidth;
                currentCamDim.y = sceneHeight;
            }
            ret = vCamPos;
        }
        return ret;
    }


    /// <summary>
    /// Touch mode reports whether a finger owns the HUD; mouse mode reports the left button.
    /// </summary>
    public virtual bool HudInput()
    {
        return this.touchInput ? hudTouch >= 0 : Input.GetMouseButton(0);
    }
    /// <summary>
    /// False whenever attacks are off; otherwise a slingshot finger in touch mode, or the left
    /// button in mouse mode.
    /// </summary>
    public virtual bool SlingshotInput()
    {
        return attackEnabled ? this.touchInput ? slingshotTouch >= 0 : Input.GetMouseButton(0) : false;
    }
    public virtual bool HandlerInput()
    {
        bool ret;
        if(this.touchInput)
        {
            ret = this.handlerTouch >= 0;
        }
        else
            if (Input.GetMouseButton(0)
                && ((Boolean)Camera.main) == true
                )
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                SphereRayHit hit = new SphereRayHit();
                float maxRayCastDistance = -this.currentCam.transform.position.z + 100;
                // Mouse mode casts on every call into colLayer[3] with a fixed 3.5 radius.
                ret = ColSphereMgr.instance.colLayer[3].Raycast(ray, hit, maxRayCastDistance, 3.5f);
            }
            else
                ret = false;
        return ret;
    }
    /// <summary>
    /// Falls back to the mouse position when there is no HUD finger or it is no longer in the touch
    /// list.
    /// </summary>
    public virtual Vector2 GetHudInputPosition()
    {
        if (this.touchInput && this.hudTouch >= 0)
        {
            int d;
            d = 0;
            for (; d < Input.touchCount; d++)
            {
                if ((Input.touches[d].fingerId == this.hudTouch))
                {
                    return Input.touches[d].position;
                }
            }
        }
        return (Vector2)Input.mousePosition;
    }
    public virtual Vector2 SlingshotInputPosition()
    {
        if (this.touchInput && this.slingshotTouch >= 0)
        {
            int d;
            d = 0;
            for (; d < Input.touchCount; d++)
            {
                if ((Input.touches[d].fingerId == this.slingshotTouch))
                {
                    return Input.touches[d].position;
                }
            }
        }
        return (Vector2)Input.mousePosition;
    }
    /// <summary>
    /// Casts from the camera through initPos onto the plane z = depth and returns the hit, or
    /// initPos when the ray misses.
    /// </summary>
    public virtual Vector3 GetProjectedPos(Vector3 initPos, float depth)
    {
        Vector3 camPos = this.currentCam.transform.position;
        Plane plane;
        plane = default(Plane);
        float hitDistance = 10000;
        Ray ray = new Ray(camPos, initPos - camPos);
        if (!(initPos.z <= 0))
            plane = new Plane(new Vector3(0, 0, 1), new Vector3(0, 0, depth));
        else
            plane = new Plane(new Vector3(0, 0, -1), new Vector3(0, 0, depth));
        return !plane.Raycast(ray, out hitDistance) ? initPos : ray.GetPoint(hitDistance);
    }

    public virtual void UpdateCamShake()
    {
    }

    public virtual void ShakeCam()
    {
        this.ShakeCam(3);
    }
    /// <summary>
    /// Random x/y offset of up to ±intensity, punched for half of shakeTime; with rotation enabled,
    /// a random z roll punched for the full shakeTime.
    /// </summary>
    public virtual void ShakeCam(float intentsity)
    {
        this.lastShake = Time.time;
        Vector3 v;
        v = default(Vector3);
        v.x = UnityEngine.Random.Range(-1f, 1f) * intentsity;
        v.y = UnityEngine.Random.Range(-1f, 1f) * intentsity;
        v.z = 0;
        iTween.PunchPosition(this.currentCam.gameObject, v, shakeTime*0.5f);
        if (shakeCamRotEnabled)
        {
            v.x = 0;
            v.y = 0;
            v.z = UnityEngine.Random.Range(-1f, 1f) * intentsity;
            iTween.PunchRotation(this.currentCam.gameObject, v, shakeTime);
        }
    }
    private float shakeIntensity = 0;
    private float shakeDecay = 15;
    private float lastShake = 0;
    [HideInInspector]
    public bool shakeCamRotEnabled = true;

    /// <summary>
    /// Named camera presets; each holds position, Euler rotation and whether it allows free camera
    /// control.
    /// </summary>
    public CustomCamData[] camData;
    private bool freeCam=true;
    /// <summary>
    /// Appends a preset built from the current camera pose, named "Camera_" plus its index, with
    /// freeCam false; the array is grown by copying.
    /// </summary>
    public virtual void AddCurrentCam()
    {
        this.currentCam = GameObject.Find("Main Camera").camera;
        if ((this.currentCam!=null))
        {
            CustomCamData[] newCamData = new CustomCamData[camData.Length + 1];
            int i;
            i = default(int);
            i = 0;
            for (; i < camData.Length; i++)
            {
                newCamData[i] = camData[i];
            }
            newCamData[camData.Length] = new CustomCamData();
            newCamData[camData.Length].name = RuntimeServices.op_Addition("Camera_", camData.Length);
            newCamData[camData.Length].camPos = this.currentCam.transform.position;
            newCamData[camData.Length].camRot = this.currentCam.transform.eulerAngles;
            newCamData[camData.Length].freeCam = false;
            this.camData = newCamData;
        }
    }
    public virtual void SetCurrentCam(string camName)
    {
        this.SetCurrentCam(camName, InputMgr.setCamTime);
    }
    /// <summary>
    /// Returns the index of the first preset with that name, or -1.
    /// </summary>
    public virtual int FindCam(string camName)
    {
        int index;
        index = 0;
        for (; index < camData.Length; index++)
        {
            if (camData[index].name == camName)
            {
                return index;
            }
        }
        return -1;
    }
    /// <summary>
    /// An unknown name leaves the camera as it is.
    /// </summary>
    public virtual void SetCurrentCam(string camName, float time)
    {
        int index = this.FindCam(camName);
        if ((index >= 0))
            this.SetCurrentCam(index, time);
    }
    public virtual void SetCurrentCam(int currentCamIndex)
    {
        this.SetCurrentCam(currentCamIndex, InputMgr.setCamTime);
    }
    public virtual void SetCurrentCam(int currentCamIndex, float time)
    {
        if ((currentCamIndex >= 0) && (currentCamIndex < camData.Length))
        {
            this.SetCurrentCam(camData[currentCamIndex], time);
        }
    }
    /// <summary>
    /// Null for an index out of range.
    /// </summary>
    public virtual CustomCamData GetCamData(int currentCamIndex)
    {
        return (currentCamIndex >= 0) && (currentCamIndex < camData.Length) ? camData[currentCamIndex] : (CustomCamData)null;
    }
    public virtual void SetCurrentCam(CustomCamData camData)
    {
        this.SetCurrentCam(camData, InputMgr.setCamTime);
    }
    public virtual void SetCurrentCam(CustomCamData camData, float time)
    {
        this.SetCurrentCam(camData, time, "easeInOutQuad");
    }
    /// <summary>
    /// freeCam also decides whether the move can be interrupted, so a fixed preset blocks
    /// translation and resists CancelTween.
    /// </summary>
    public virtual void SetCurrentCam(CustomCamData camData, float time, String moveType) {
        this.freeCam = camData.freeCam;
        this.MoveTo(camData.camPos, time, camData.freeCam, moveType);
        this.RotateTo(camData.camRot, time, camData.freeCam, moveType);
    }
    public virtual void SetIntroFinalCam(CustomCamData camData)
    {
        this.SetIntroFinalCam(camData, InputMgr.setCamTime, "easeInOutQuad");
    }
    /// <summary>
    /// Schedules onIntroComplete by name after the move time, which re-enables input, bounds and
    /// interruptible tweening.
    /// </summary>
    public virtual void SetIntroFinalCam(CustomCamData camData, float time, string moveType)
    {
        this.freeCam = camData.freeCam;
        this.interruptableTweening = false;
        this.MoveTo(camData.camPos, time, camData.freeCam, moveType);
        this.RotateTo(camData.camRot, time, camData.freeCam, moveType);
        this.Invoke("onIntroComplete", time);
    }

    public virtual bool IsFreeCam() { return this.freeCam; }

    public virtual void SetCinematicMode ()
    {
        this.SetCinematicMode(true);
    }

    public Mode currentMode = Mode.GAME_MODE;
    /// <summary>
    /// Widens the target aspect to 4/3 of the initial one (1.5 becomes 2.0) and lets
    /// UpadateCameraMode ease toward it; calling it again while already cinematic does nothing.
    /// </summary>
    public virtual void SetCinematicMode(bool hideBoosterMgr)
    {
        if (currentMode != Mode.CINEMATIC_MODE)
        {
            currentMode = Mode.CINEMATIC_MODE;
            GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_SKIP);

            if (hideBoosterMgr)
                GlobalObj.instance.ShowBoosterMgr(false);
            this.targetAspectRatio = this.currentCamInitAspect * 1.3333333f;
            this.updateAspectRatio = true;
            AspectRatioEnforcer.cam = this.currentCam;
            AspectRatioEnforcer._landscapeModeOnly = true;
        }
    }

    /// <summary>
    /// Eases back to the initial aspect and shows the booster manager again.
    /// </summary>
    public virtual void SetGameMode ()
    {
        if (currentMode != Mode.GAME_MODE)
        {
            currentMode = Mode.GAME_MODE;
            GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_PAUSE_DISABLED);
            GlobalObj.instance.ShowBoosterMgr(true);

            this.targetAspectRatio = this.currentCamInitAspect;
            this.updateAspectRatio = true;
            AspectRatioEnforcer.cam = this.currentCam;
            AspectRatioEnforcer._landscapeModeOnly = true;
        }
    }

    /// <summary>
    /// Steps currentAspectRatio toward the target at aspectRatioChangeSpeed per second and snaps
    /// when it overshoots: from 1.5 to 2.0 at speed 1 takes about 0.5 s.
    /// </summary>
    public virtual void UpadateCameraMode()
    {
        if (this.updateAspectRatio)
        {
            if (this.currentAspectRatio < targetAspectRatio)
            {
                this.currentAspectRatio += InputMgr.aspectRatioChangeSpeed * Time.deltaTime;

                if (this.currentAspectRatio > targetAspectRatio)
                {
                    this.currentAspectRatio = this.targetAspectRatio;
                    this.updateAspectRatio = false;
                }
            }
            else
                if (this.currentAspectRatio > targetAspectRatio)
                {
                    // The pause button mode is set to PAUSE_PAUSE only when the ratio finishes
                    // decreasing.
                    this.currentAspectRatio -= InputMgr.aspectRatioChangeSpeed * Time.deltaTime;

                    if (this.currentAspectRatio < targetAspectRatio)
                {
                    GlobalObj.instance.SetPauseMode(PauseButtonMode.PAUSE_PAUSE);
                    this.currentAspectRatio = this.targetAspectRatio;
                    this.updateAspectRatio = false;
                }
            }
            // The enforcer gets the eased ratio every frame while easing runs.
            AspectRatioEnforcer.wantedAspectRatio = this.currentAspectRatio;
            AspectRatioEnforcer.SetCamera();

            // Back at the initial ratio the enforcer restores the camera.
            if(this.currentAspectRatio == this.currentCamInitAspect)
                AspectRatioEnforcer.Restore();
        }
    }


    /// <summary>
    /// Runs after Update and iTween's movement, so the bounds clamp has the last word each frame.
    /// </summary>
    public virtual void LateUpdate()
    {
        UpdateTweening();
    }
    public virtual bool IsDragging() {
        return this.dragCamera;
    }

    public virtual void Main()
    {
    }
}

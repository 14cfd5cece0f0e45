/*
 * Base for animated objects that move through root motion. It caches the Animation states by clip
 * name, attaching AnimMgr locomotion data to each. Its CrossFade wrappers record the clip, reset
 * root-motion tracking and drop pending timed events. UpdateRoot moves the transform along the
 * current clip's locomotion curve. AddMeanVelocity keeps a smoothed velocity that PredictPos uses
 * for targeting. UpdateMainAnimEvents fires callbacks at set times during the main clip.
 * SetAnimMgr has to run before InitializeAnim finds the Animation, or the table is built without
 * locomotion.
 */
using System;
using UnityEngine;
using System.Collections;

[Serializable]
public class MovingObject : ColObject
{
    [NonSerialized]
    public static int mainEventMax = 16;

    public Transform trans;
    
    public Vector3 prevPos;    
    public Vector3 meanVelocity = new Vector3(0,0,0);
    public float movingSpeed = 0;
    public Animation anim;
	public string currentAnim = System.String.Empty;
	
	protected Transform rootLocomotionTrans;
    [HideInInspector]
	public AnimationState currentMainAnimState;
	protected AnimState currentAnimState;
	protected int currentLocomotionIndex = 0;
	protected Vector2 currentLocomotionValue = new Vector2(0,0);
	protected float currentLocomotionTime = 0;
	protected float currentLocomotionMult = 1.0f;
    [Serializable]
    public class AnimState
	{
		public AnimationState state;
		public Locomotion locomotion;
	}
	
	protected AnimMgr animMgr;
	/// <summary>
	/// Maps clip name to its AnimState, built once in InitializeAnim.
	/// </summary>
	protected Hashtable animStateData = new Hashtable();
    public bool updateGravity = true;
	
    /// <summary>
    /// Parallel arrays: callback i fires when currentMainEventTime reaches mainEventTime[i], in
    /// seconds after speed scaling.
    /// </summary>
    protected IBltFunction[] mainEventCB = new IBltFunction[mainEventMax];
    protected float[] mainEventTime = new float[mainEventMax];
    protected int mainEventDataCount = 0;
    protected int currentMainEvent = 0;
    protected float currentMainEventTime = 0;

    
	// Returns the locomotion for the currently playing animation
	public virtual Locomotion CurrentMainLocomotion()
	{
		if (currentAnimState == null)
			return null;
		else
			return currentAnimState.locomotion;
	}
    
	/// <summary>
	/// Walks from obj up through its parents and returns the first MovingObject found, or null once
	/// the root has none.
	/// </summary>
	public static MovingObject GetMovingObjectComponentInAncestors(GameObject obj)
	{
		GameObject currentObject = obj;
		MovingObject mov = null;
		for (;;)
		{
			mov = (MovingObject)currentObject.GetComponent(typeof(MovingObject));
			if (mov)
				return mov;
			
			if (!currentObject.transform.parent)
				return null;
			
			currentObject = currentObject.transform.parent.gameObject;
		}
	}

    public virtual void SetLayer(int layerIndex)
	{
		SetLayerAux(layerIndex, trans);
	}
    
    /// <summary>
    /// Recursively sets every descendant of from to the layer; gameObject itself is set again on
    /// each recursive call.
    /// </summary>
    public virtual void SetLayerAux(int layerIndex, Transform from)
    {   
        gameObject.layer = layerIndex;
        
        for (int i=0; i < from.childCount; i++)
        {       
            from.GetChild(i).gameObject.layer = layerIndex;
            SetLayerAux(layerIndex, from.GetChild(i));
        }
    }

    // Initialize
    public override void Awake()
    {
        trans = this.transform;
        InitializeAnim();   
    }
    
	// Just finds all animation for later reference
	public virtual void InitializeAnim()
	{
		// The table is built only while anim is unset; later calls, such as the one from Recycle,
		// leave it unchanged.
		if (!anim)
		{
			anim = (Animation) gameObject.GetComponentInChildren(typeof(Animation));
			
			if (anim)
			{
				OnAnimReady();
				
				// Tell the AnimMgr to initialize its children
				if (animMgr)
					animMgr.Initialize(anim);
					
				// Create table for fast lookup
				animStateData = new Hashtable();
				foreach (AnimationState state in anim)
				{
					String clipName = state.clip.name;
				    AnimState a = new AnimState();
				    a.state = state;
					// Without an AnimMgr, every clip gets null locomotion, so UpdateRoot moves
					// nothing.
					a.locomotion = !animMgr ? null : animMgr.GetLocomotion(clipName);
					animStateData[clipName] = a;
				}
			}
		}
	}
    
    public virtual void OnAnimReady()
    {
    
    }
    
	public virtual void SetAnimMgr(AnimMgr am)
	{
		animMgr = am;
	}
	
    public override void Recycle()
    {
        base.Recycle();
        MovingObjectRecycle();
    }
    
    public virtual void MovingObjectRecycle()
    {
        InitializeAnim();
        
        meanVelocity = new Vector3(0,0,0);
        movingSpeed = 0;

        currentAnim = String.Empty;
        prevPos = trans.position;
        
        currentLocomotionMult = 1.0f;
    }
    
    public virtual void MovingObjectLateUpdate()
    {
    }
    
    public virtual void PlaySecondaryAnim(String animName, float blend)
    {
        // The secondary clip only crossfades while the main state loops or clamps forever, so
        // one-shot main clips are not interrupted.
        if (anim)
            if (currentMainAnimState)
                if (currentMainAnimState.wrapMode == WrapMode.Loop || currentMainAnimState.wrapMode == WrapMode.ClampForever)
                    anim.CrossFade(animName, blend);
    }
    
    public virtual void ResetLocomotion()
    {
        // The tracked root value starts from the x and y of rootLocomotionTrans's local position,
        // so the first UpdateRoot delta is measured from there.
        currentLocomotionIndex = 0;
        if (rootLocomotionTrans)
            currentLocomotionValue = rootLocomotionTrans.localPosition;
        else
            currentLocomotionValue = Vector2.zero;
        currentLocomotionTime = 0;
    }
    
    public virtual void CrossFade(String animName, float blend, PlayMode playMode)
    {
		currentAnim = animName;
        if (anim)
        {
            // animName must be a cached clip; otherwise the lookup gives null and reading .state
            // throws.
            currentAnimState = (AnimState)(animStateData[animName]);
            currentMainAnimState = currentAnimState.state;
            anim.CrossFade(animName, blend, playMode);
            ResetLocomotion();
            
            // Clearing the count drops the previous clip's pending events; SetMainEvent or
            // SetMainEventData must be called after the crossfade.
            mainEventDataCount = 0;
        }
    }
    
    public virtual void CrossFade(String animName, float blend)
    {
        CrossFade(animName, blend, PlayMode.StopSameLayer);
    }
    
    public virtual void CrossFade(String animName)
    {
        CrossFade(animName, 0.1f);
    }
    
    public virtual void CrossFadeQueued(String animName, float blend, PlayMode playMode)
    {
        CrossFadeQueued(animName, blend, playMode, QueueMode.PlayNow);
    }

	
    public virtual void CrossFadeQueued(String animName, float blend, PlayMode playMode, QueueMode queue)
    {
        currentAnim = animName;
        if (anim)
        {
            currentAnimState = (AnimState)(animStateData[animName]);
            // For queued playback, the main state is the queued copy returned by Unity, not the
            // cached state.
            currentMainAnimState = anim.CrossFadeQueued(animName, blend, queue, playMode);
            ResetLocomotion();
            
            mainEventDataCount = 0;
        }
    }
    
    public virtual void CrossFadeQueued(String animName, float blend)
    {
        CrossFadeQueued(animName, blend, PlayMode.StopSameLayer);
    }
    
    public virtual void CrossFadeQueued(String animName)
    {
        CrossFadeQueued(animName, 0.1f);
    }
    
    public virtual void AddMeanVelocity(Vector3 frameVelocity)
	{
		float delta = Time.deltaTime;
		// Zero-length frames are skipped to avoid dividing by zero. Lerp at 0.5 averages old and
		// new: frame velocity (2,0) and mean (4,0) give (3,0); z is never updated.
		if (delta > float.Epsilon)
		{
			frameVelocity /= delta;
			meanVelocity.x = Mathf.Lerp(frameVelocity.x, meanVelocity.x, 0.5f);
			meanVelocity.y = Mathf.Lerp(frameVelocity.y, meanVelocity.y, 0.5f);
		}
	}
    
    public virtual void UpdateRoot()
    {
        Locomotion l = CurrentMainLocomotion();
        if (l)
        {
            currentLocomotionIndex = l.ComputeRootTransIndexForward(currentLocomotionTime, currentLocomotionIndex);
            Vector2 tmpValue = l.ComputeRootTransForward(currentLocomotionTime, currentLocomotionIndex);
            
            // The delta is previous minus new: going from (0,0) to (-0.5,0.2) gives (0.5,-0.2), so
            // x moves +0.5 and y moves +0.2.
            Vector2 delta = (currentLocomotionValue - tmpValue) * currentLocomotionMult;
            if (l.computeX)
                trans.position = new Vector3(trans.position.x + delta.x, trans.position.y, trans.position.z); // X displacement (Y in local)
            if (l.computeY)
                trans.position = new Vector3(trans.position.x, trans.position.y - delta.y, trans.position.z); // Y displacement (Z in local)
            
            currentLocomotionValue = tmpValue;
    
            // Time advances at the state's playback speed and is clamped to the clip length.
            currentLocomotionTime += currentMainAnimState.speed * Time.deltaTime;
            currentLocomotionTime = Mathf.Clamp(currentLocomotionTime, 0.0f, currentMainAnimState.clip.length);
        }
    }
    
    public virtual bool CurrentLocomotionFinished()
    {
        if (CurrentMainLocomotion() == null)
            return true;
            
        // Having no locomotion counts as finished.
        return currentLocomotionTime >= CurrentMainLocomotion().Length();
    }
    
    public override bool HomingEnabled()
    { 
        return IsOnGround();
    }
    
    public override Vector3 GetAttackPos()
    {
        return trans.position;
    }
    
    public override Vector3 PredictPos(float timeToTarget)
    {
        Vector3 vel = meanVelocity;
        
        // Linear extrapolation: meanVelocity (3,0,0) over 0.5s predicts 1.5 units further along x.
        return trans.position + vel * timeToTarget;
    }
    
	public virtual void UpdateMainAnimEvents()
	{
		// If there's more events to consume
		if (currentMainEvent < mainEventDataCount)
		{
			// The event clock only runs while events remain, so it stops after the last one of a
			// non-looping clip.
			currentMainEventTime += Time.deltaTime;
			
			// Consume the events
			while (mainEventTime[currentMainEvent] <= currentMainEventTime)
			{
				// Each event whose time has passed fires in order. At the last event of a looping
				// clip, the index wraps to 0 and the clock drops by the clip length, then the loop
				// breaks so the table does not fire twice in one frame. With length 1 and the
				// clock at 0.95, an event at 0.9 fires and the clock becomes -0.05.
				int i = currentMainEvent;
				currentMainEvent++;
				if (currentMainEvent >= mainEventDataCount)
				{
					if (currentMainAnimState && currentMainAnimState.wrapMode == WrapMode.Loop)
					{
						currentMainEvent = 0;
						currentMainEventTime -= currentMainAnimState.clip.length;
					}
	
                    mainEventCB[i]();
					
					break;
				}
				else
                    mainEventCB[i]();
			}
		}
	}
    
    public virtual void SetMainEvent(IBltFunction newEventCB, float eventTime)
    {
        // Replaces the table with a single event; unlike SetMainEventData, its time is not scaled
        // by the playback speed.
        mainEventCB[0] = newEventCB;
        mainEventTime[0] = eventTime;
        
        mainEventDataCount = 1;
        currentMainEvent = 0;
        currentMainEventTime = 0;
    }
    
    public virtual void SetMainEventData(IBltFunction[] newEventCB, float[] eventTime)
    {
        // Clip times are divided by the playback speed to give real seconds: at speed 2, an event
        // at 1.0 fires after 0.5s. At speed 0, the old table stays in place.
        float speed = currentMainAnimState.speed;
        if (speed==0)
        	return;
        mainEventDataCount = Mathf.Min(newEventCB.Length, eventTime.Length);
        for (int i=0; i < mainEventDataCount; i++)
        {
            mainEventCB[i] = newEventCB[i];
            mainEventTime[i] = eventTime[i]*(1.0f/speed);
        }
        
        currentMainEvent = 0;
        currentMainEventTime = 0;
    }
}

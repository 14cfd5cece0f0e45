/*
 * Drives a pickable sheep through its own state machine layered on the pick-object states. When
 * READY it is stunned, runs back to the x where it was first placed, then idles on the ground,
 * while a nearby Viking able to pick things up is told to steal it. Picking parents it to the
 * carrier and springs it into a carry pose; after a fall, landing brings it back to READY. Ground
 * height and tilt come from SceneDefs floor samples, and runs are iTween moves whose completion
 * callbacks, named by string, idle or kill the sheep. A sheep at or past the fortress runs off and
 * is killed.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;
using UnityScript.Lang;
using System.Collections.Generic;

[System.Serializable]
public class Sheep : PickObject
{
    [Serializable]
    public enum SheepState
    {
        IDLE,
        RESCUE,
        STEAL,
        STUN,
        RETURN,
        RESCUED,
        NONE
    }
    /// <summary>
    /// Stays null until InitOnce runs, and InitOnce uses that null as its run-once guard.
    /// </summary>
    private UnityEngine.Animation anim;
    [NonSerialized]
    public static float sheepRadius;
    private UnityEngine.Transform sheep;
    /// <summary>
    /// Home x, captured from the position in InitOnce; StartStun measures distance to it and
    /// StartReturn runs back to it.
    /// </summary>
    private float targetX;
    /// <summary>
    /// Chosen only by StartStun, StartIdle, StartRunTo, StartPicked and ClearSheep; UpdateReady
    /// dispatches on it.
    /// </summary>
    private Sheep.SheepState sheepState;
    private UnityEngine.Vector3 initScale;
    public float maxStunTime;
    private float stunTime;
    /// <summary>
    /// Only its magnitude sets run duration in StartRunTo; FaceRight makes it negative and FaceLeft
    /// positive, so its sign follows facing.
    /// </summary>
    public float MovSpeed;
    public float heightOffset;
    private float MaxSpeed;
    private float currentSpeed;
    private float targetSpeed;
    private float movingSpeed;
    private float speedMult;
    private UnityEngine.Vector3 currentVelocity;
    private float NormalSmooth;
    /// <summary>
    /// -1 means no slot yet, so any other value passed to SetSlot counts as a change.
    /// </summary>
    private int slot;
    public Sheep()
    {
        this.sheepState = Sheep.SheepState.NONE;
        this.maxStunTime = 1.5f;
        this.MovSpeed = -10f;
        this.heightOffset = 0.75f;
        this.MaxSpeed = 10;
        this.currentSpeed = 1f;
        this.targetSpeed = 1f;
        this.speedMult = 1f;
        this.currentVelocity = new UnityEngine.Vector3(0, 0, 0);
        this.NormalSmooth = 8;
        this.slot = -1;
    }
    [NonSerialized]
    public static float g_sheepPoints = 75f;
    public override void Awake()
    {
        base.Awake();
        // Set after base.Awake so this radius is the one that stays.
        this.sphereRadius = 2f;
    }
    public override void Clear()
    {
        base.Clear();
        // The base clear runs first, then the sheep-specific fields are reset.
        this.ClearSheep();
    }
    public virtual void ClearSheep()
    {
        // With NONE, UpdateReady dispatches to no sheep update until StartStun or StartIdle picks
        // a state.
        this.sheepState = Sheep.SheepState.NONE;
        this.speedMult = 1f;
        this.MaxSpeed = 10;
        this.currentSpeed = 1f;
        this.targetSpeed = 1f;
        this.movingSpeed = 0;
    }
    public override void Start()
    {
        base.Start();
        // Without a manager the sheep was placed directly in the scene, so it registers itself
        // with the pick-object manager; with one, it only initializes.
        if (_swarmItemManager == null)
        {
            UnityEngine.Vector3 position = this.transform.position;
            UnityEngine.Quaternion rotation = this.transform.rotation;
            UnityEngine.Vector3 localScale = this.transform.localScale;
            UnityEngine.Transform parent = this.transform.parent;
            _swarmItemManager = PickObjMgr.GetMgr();
            // The slot argument evaluates to 10 - 1 = 9.
            _swarmItemManager.AddExternalItem(gameObject, UnityScript.Lang.UnityBuiltins.parseInt(10) - 1);
            // The pose and parent captured above are written back after registration, so the sheep
            // keeps its placed transform whatever registration did to it.
            this.transform.position = position;
            this.transform.rotation = rotation;
            this.transform.localScale = localScale;
            this.transform.parent = parent;
            Initialize();
            gameObject.SetActive(true);
        }
        else
        {
            Initialize();
        }
    }
    public override void InitOnce()
    {
        if (this.anim == null)
        {
            SceneDefs instance = SceneDefs.instance;
            // Runs once per sheep, so each sheep adds exactly one to the scene's pick item count.
            instance.pickItemCount = instance.pickItemCount + 1;
            // initScale is what StartFly and UpdateReady restore when any scale axis drops to zero
            // or below.
            this.initScale = trans.localScale;
            this.anim = animation;
            this.targetX = trans.position.x;
            if (this.sheep == null)
            {
                this.sheep = trans.Find("Root");
            }
            // A 50/50 coin flip sets the starting facing, which also sets the sign of MovSpeed.
            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
            {
                FaceLeft();
            }
            else
            {
                FaceRight();
            }
            float floorHeight = SceneDefs.instance.GetFloorHeight(this.targetX);
            UnityEngine.Vector3 position = trans.position;
            // Snaps to the floor height itself, without the sheepRadius offset that MapToGround
            // and StartDropped add.
            position.y = floorHeight;
            trans.position = position;
            SetSlot(VikingSpawnPoint.instance.GetSlot());
        }
    }
    public override void InitialState()
    {
        Initialize();
    }
    public virtual void Initialize()
    {
        this.InitOnce();
        this.StartReady();
    }
    public override void StartFly()
    {
        iTween.Stop(this.gameObject);
        AudioMgr.instance.PlayClip(SoundType.SHEEP, this.trans.position.x);
        // If any scale axis is zero or negative, the scale captured in InitOnce is restored before
        // flight.
        if (this.trans.localScale.x <= 0 || this.trans.localScale.y <= 0 || this.trans.localScale.z <= 0)
        {
            this.trans.localScale = this.initScale;
        }
        ComputeFloorRotation();
        // Detaching from any carrier makes later moves world-space.
        this.trans.parent = null;
        float loweredY = this.trans.position.y - 1f;
        UnityEngine.Vector3 position = this.trans.position;
        position.y = loweredY;
        this.trans.position = position;
        base.StartFly();
        // Whatever vertical velocity base.StartFly set is cut to 35%, so an upward 20 becomes 7.
        this.velocity.y = this.velocity.y * 0.35f;
    }
    public virtual void ComputeFloorRotation()
    {
        float x = this.trans.position.x;
        int floorIndex = SceneDefs.instance.GetFloorIndex(x);
        // Valid floor indices run from 0 to groundHeightSampleCount - 2; outside that the rotation
        // is left unchanged.
        if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1)
        {
            GroundHit floorHit = SceneDefs.instance.GetFloorHit(x, floorIndex);
            this.trans.rotation = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.up, floorHit.normal);
        }
    }
    public virtual void MapToGround()
    {
        float x = this.trans.position.x;
        int floorIndex = SceneDefs.instance.GetFloorIndex(x);
        if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1)
        {
            GroundHit floorHit = SceneDefs.instance.GetFloorHit(x, floorIndex);
            float height = floorHit.height;
            // The center sits sheepRadius above the sampled floor height.
            float centerY = height + Sheep.sheepRadius;
            UnityEngine.Vector3 position = this.trans.position;
            position.y = centerY;
            this.trans.position = position;
            // The yaw is saved and put back after the floor-normal rotation, so the 0 or 180
            // degree facing from FaceRight or FaceLeft survives the tilt.
            float y = this.trans.localEulerAngles.y;
            this.trans.rotation = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.up, floorHit.normal);
            UnityEngine.Vector3 localEulerAngles = this.trans.localEulerAngles;
            localEulerAngles.y = y;
            this.trans.localEulerAngles = localEulerAngles;
        }
    }
    public override void StartReady()
    {
        // Calling this while already READY does nothing, so repeated calls from UpdateDropped or
        // Initialize are harmless.
        if (this.state != PickObject.PickObjState.READY)
        {
            this.InitOnce();
            this.picked = false;
            this.state = PickObject.PickObjState.READY;
            // A sheep left of the runner limit is killed at once; one at or beyond the fortress x
            // runs off to be rescued instead.
            if (this.trans.position.x < SceneDefs.instance.GetMinRunnerX())
            {
                this.RequestKill();
                return;
            }
            if (this.trans.position.x >= Fortress.instance.GetPos().x)
            {
                this.StartRescued();
                return;
            }
            SceneDefs.instance.lastItem = this;
            // Physics stays off while READY; ground placement is done by MapToGround and
            // UpdateReturn instead.
            this.physicsEnabled = false;
            // StartStun goes straight to idle when the sheep is within 0.5 of home, otherwise it
            // stuns and later runs home.
            this.StartStun();
            this.InitializeCol(this.trans);
            this.UpdateColSector(this.trans.position);
        }
    }
    public override void UpdateReady()
    {
        // A negative colLayer skips the collision sector update.
        if (this.colLayer >= 0)
        {
            this.UpdateColSector(this.trans.position);
        }
        if (this.trans.localScale.x <= 0 || this.trans.localScale.y <= 0 || this.trans.localScale.z <= 0)
        {
            this.trans.localScale = this.initScale;
        }
        // The robber check runs on each UpdateReady whatever the sheep state is.
        this.CheckHerdRobber();
        // IDLE, STUN and RETURN have update steps; any other state only gets the checks above.
        Sheep.SheepState currentState = this.sheepState;
        if (currentState == Sheep.SheepState.IDLE)
        {
            this.UpdateIdle();
            return;
        }
        if (currentState == Sheep.SheepState.STUN)
        {
            this.UpdateStun();
            return;
        }
        if (currentState != Sheep.SheepState.RETURN)
        {
            return;
        }
        this.UpdateReturn();
    }
    /// <summary>
    /// Accepts only a Viking whose CanPickUpObjs returns true; any other ColObject, or null, is
    /// rejected.
    /// </summary>
    public virtual bool ValidHerdRobber(ColObject obj)
    {
        Viking viking = obj as Viking;
        bool canPick = viking != null;
        if (canPick)
        {
            canPick = viking.CanPickUpObjs();
        }
        return canPick;
    }
    public virtual void CheckHerdRobber()
    {
        // Searches 1.5 units around this x; a matching Viking is told to steal this sheep.
        Viking viking = Util.FindCharNearby(this.trans.position.x, 1.5f, this.ValidHerdRobber) as Viking;
        if (viking)
        {
            viking.StartStealObj(this);
        }
    }
    public override void Animate()
    {
    }
    public override void StartDropped()
    {
        base.StartDropped();
        // Sets the remaining lifespan to -1 and zeroes horizontal velocity so the sheep drops
        // straight down with floor collision on.
        this._lifeSpanLeft = -1f;
        this.checkFloorCol = true;
        this.velocity.x = 0;
        float x = this.trans.position.x;
        int floorIndex = SceneDefs.instance.GetFloorIndex(x);
        // If the floor index is in range the sheep is snapped onto the floor and tilted to its
        // normal; otherwise its position stays as dropped.
        if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1)
        {
            GroundHit floorHit = SceneDefs.instance.GetFloorHit(x, floorIndex);
            float height = floorHit.height;
            float centerY = height + Sheep.sheepRadius;
            UnityEngine.Vector3 position = this.trans.position;
            position.y = centerY;
            this.trans.position = position;
            this.trans.rotation = UnityEngine.Quaternion.FromToRotation(UnityEngine.Vector3.up, floorHit.normal);
        }
    }
    public override void UpdateDropped()
    {
        this.checkFloorCol = true;
        // When UpdateGravity returns true, floor checks stop and OnSheepDropped puts the sheep
        // back to READY.
        if (base.UpdateGravity(UnityEngine.Time.smoothDeltaTime))
        {
            this.checkFloorCol = false;
            this.OnSheepDropped();
        }
    }
    public virtual void OnSheepDropped()
    {
        this.StartReady();
    }
    public virtual void StartStun()
    {
        // For example x 12 with home 10 gives distance 2, above 0.5, so the sheep is stunned for
        // maxStunTime (1.5 s by default) and then runs home.
        float distToTarget = UnityEngine.Mathf.Abs(this.trans.position.x - this.targetX);
        if (distToTarget <= 0.5f)
        {
            this.StartIdle();
            return;
        }
        this.sheepState = Sheep.SheepState.STUN;
        this.stunTime = this.maxStunTime;
        this.StartIdleAnim();
    }
    public virtual void StartIdleAnim()
    {
        this.anim.CrossFade("idle", 0.2f);
        // A random start phase keeps sheep that enter idle together from playing in step.
        this.anim["idle"].normalizedTime = UnityEngine.Random.Range(0, 1f);
    }
    public virtual void UpdateStun()
    {
        // Counts down by frame time; at zero or below StartReturn starts the run home.
        this.stunTime -= UnityEngine.Time.deltaTime;
        if (this.stunTime <= 0)
        {
            this.StartReturn();
        }
    }
    public override void StartPicked(UnityEngine.Transform _target, UnityEngine.Vector2 dir)
    {
        AudioMgr.instance.PlayClip(SoundType.SHEEP, this.trans.position.x);
        // Base picking runs before StartCarried, which parents the sheep to the target, marks it
        // CARRIED and sets the carry animation.
        base.StartPicked(_target, dir);
        this.StartCarried();
        // This zero local position overrides the z of 0.5 set in StartCarried and becomes the
        // start of the spring tween below.
        this.trans.localPosition = UnityEngine.Vector3.zero;
        UnityEngine.Vector3 carryPos;
        carryPos = default(UnityEngine.Vector3);
        UnityEngine.Vector3 carryRot;
        carryRot = default(UnityEngine.Vector3);
        // The carry pose depends only on whether the target's name is exactly "Arm_R"; every other
        // name gets the second pose.
        if (_target.name == "Arm_R")
        {
            carryPos = new UnityEngine.Vector3(-1.069929f, 0.8281423f, 0.6f);
            carryRot = new UnityEngine.Vector3(0, 0, 188.4101f);
        }
        else
        {
            carryPos = new UnityEngine.Vector3(0.678039f, 1.163367f, 0.8053696f);
            carryRot = new UnityEngine.Vector3(0, 0, 155.6195f);
        }
        // Running tweens, such as a run home, are stopped so they don't fight the carry tweens.
        iTween.Stop(this.gameObject);
        // NONE makes UpdateReady skip every sheep update while carried.
        this.sheepState = Sheep.SheepState.NONE;
        GameObject moveTarget = this.gameObject;
        Hash moveArgs = new Hash();
        moveArgs.Add("x", carryPos.x);
        moveArgs.Add("y", carryPos.y);
        moveArgs.Add("z", carryPos.z);
        moveArgs.Add("time", 1f);
        moveArgs.Add("easeType", "spring");
        moveArgs.Add("islocal", true);
        iTween.MoveTo(moveTarget, moveArgs);
        GameObject rotateTarget = this.gameObject;
        Hash rotateArgs = new Hash();
        rotateArgs.Add("x", carryRot.x);
        rotateArgs.Add("y", carryRot.y);
        rotateArgs.Add("z", carryRot.z);
        rotateArgs.Add("time", 1f);
        rotateArgs.Add("easeType", "spring");
        rotateArgs.Add("islocal", true);
        iTween.RotateTo(rotateTarget, rotateArgs);
    }
    public virtual void StartIdle()
    {
        this.sheepState = Sheep.SheepState.IDLE;
        this.StartIdleAnim();
        // Idling always re-seats the sheep on the floor at sheepRadius height with the floor tilt,
        // keeping its facing.
        this.MapToGround();
    }
    public virtual void UpdateIdle()
    {
    }
    public virtual void CancelMoveToTarget()
    {
        // Stops only the tween named "MoveToTarget", which is the name StartRunTo gives its run.
        iTween.StopByName(this.gameObject, "MoveToTarget");
    }
    public virtual void OnMoveToTargetComplete()
    {
        this.StartIdle();
    }
    public virtual void StartReturn()
    {
        // When the run ends, iTween calls OnMoveToTargetComplete, which switches to idle.
        this.StartRunTo(this.targetX, "OnMoveToTargetComplete");
    }
    public virtual void StartRunTo(float _targetX, string onEndCB)
    {
        // A call while already RETURN is ignored, so a second run request can't replace one in
        // progress.
        if (this.sheepState != Sheep.SheepState.RETURN)
        {
            this.sheepState = Sheep.SheepState.RETURN;
            this.FaceTarget(_targetX);
            this.CancelMoveToTarget();
            // Duration is distance over speed magnitude: from x 0 to 20 at MovSpeed -10 the run
            // takes 2 s.
            float moveTime = UnityEngine.Mathf.Abs((_targetX - this.trans.position.x) / this.MovSpeed);
            GameObject moveTarget = this.gameObject;
            Hash hash = new Hash();
            hash.Add("x", _targetX);
            hash.Add("easeType", "easeInOutSine");
            // The callback is a method name on this object, so renaming OnMoveToTargetComplete or
            // OnRescued breaks the run's ending.
            hash.Add("oncomplete", onEndCB);
            hash.Add("name", "MoveToTarget");
            hash.Add("time", moveTime);
            iTween.MoveTo(moveTarget, hash);
            // At 80% of the run time (1.6 s of 2 s) the idle animation starts while the eased move
            // finishes its last stretch.
            this.StartCoroutine_Auto(this.WaitAndStop(moveTime * 0.8f));
            if (anim)
            {
                this.anim.CrossFade("run", 0.25f);
            }
        }
    }
    public virtual System.Collections.IEnumerator WaitAndStop(float t)
    {
        yield return new WaitForSeconds(t);
        // If the sheep left RETURN before the wait ended, the animation is left alone.
        if (this.sheepState == Sheep.SheepState.RETURN)
        {
            this.StartIdleAnim();
        }
    }
    public virtual void FaceRight()
    {
        float y = 0;
        UnityEngine.Vector3 eulerAngles = this.trans.eulerAngles;
        eulerAngles.y = y;
        this.trans.eulerAngles = eulerAngles;
        // Facing 0 degrees makes MovSpeed negative; FaceLeft uses 180 degrees and a positive
        // MovSpeed.
        this.MovSpeed = -UnityEngine.Mathf.Abs(this.MovSpeed);
    }
    public virtual void FaceLeft()
    {
        float y = 180f;
        UnityEngine.Vector3 eulerAngles = this.trans.eulerAngles;
        eulerAngles.y = y;
        this.trans.eulerAngles = eulerAngles;
        this.MovSpeed = UnityEngine.Mathf.Abs(this.MovSpeed);
    }
    public virtual void FaceTarget(float _targetX)
    {
        // A target at the same x as the sheep counts as left.
        if (this.trans.position.x < _targetX)
        {
            this.FaceRight();
            return;
        }
        this.FaceLeft();
    }
    public virtual void UpdateReturn()
    {
        UnityEngine.Vector3 position = this.trans.position;
        int floorIndex = SceneDefs.instance.GetFloorIndex(position.x);
        // A running sheep that leaves the sampled floor range is killed.
        if (floorIndex < 0 || floorIndex >= SceneDefs.instance.groundHeightSampleCount - 1)
        {
            this.Kill();
            return;
        }
        GroundHit floorHit = SceneDefs.instance.GetFloorHit(position.x, floorIndex);
        float height = floorHit.height;
        position = this.trans.position;
        // Only height changes here, at floor level without sheepRadius; x is driven by the tween.
        position.y = height;
        this.trans.position = position;
        this.UpdateUpFromGroundNormal(floorHit.normal);
    }
    public virtual void UpdateUpFromGroundNormal(UnityEngine.Vector3 groundNormal)
    {
        UnityEngine.Vector2 position;
        position = default(UnityEngine.Vector2);
        position.x = UnityEngine.Mathf.Lerp(this.trans.up.x, groundNormal.x, 0.5f);
        position.y = UnityEngine.Mathf.Lerp(this.trans.up.y, groundNormal.y, 0.5f);
    }
    public virtual void OnRescued()
    {
        this.Kill();
    }
    public virtual void StartRescued()
    {
        // Runs to 10 units past the fortress x and is killed on arrival; ignored if a run is
        // already under way.
        this.StartRunTo(Fortress.instance.GetPos().x + 10f, "OnRescued");
    }
    public virtual void SetSlot(int newSlot)
    {
        // When the slot changes, the render queue is taken from the third entry of
        // LayerDefs.g_RenderLayerQueue and set on the child renderer's shared material, so it
        // reaches every renderer using that material.
        if (newSlot != this.slot)
        {
            this.slot = newSlot;
            ((Renderer)gameObject.GetComponentInChildren(typeof(Renderer))).sharedMaterial.renderQueue = LayerDefs.g_RenderLayerQueue[2];
        }
    }
    public override bool ReleaseOffscreen()
    {
        return true;
    }
    public override bool CanBePickedState()
    {
        return base.CanBePickedState();
    }
    public override int ItemSlotCount()
    {
        return 2;
    }
    public override void StartCarried()
    {
        // Physics is off while carried; parenting happens only when a target exists.
        this.physicsEnabled = false;
        if (target)
        {
            this.trans.parent = this.target;
        }
        this.state = PickObject.PickObjState.CARRIED;
        int y = 0;
        UnityEngine.Vector3 localEulerAngles = this.trans.localEulerAngles;
        float z;
        UnityEngine.Vector3 localPosition;
        // Yaw is zeroed in the carrier's local space so the sheep's facing follows the carrier.
        localEulerAngles.y = y;
        this.trans.localEulerAngles = localEulerAngles;
        if (anim)
        {
            this.anim.CrossFade("becarried", 0.1f);
        }
        // The sheep sits 0.5 units forward on local z relative to its parent.
        z = 0.5f;
        localPosition = this.trans.localPosition;
        localPosition.z = z;
        this.trans.localPosition = localPosition;
    }
    public override void OnPickObjPicked()
    {
        UnityEngine.Vector3 position = this.trans.position;
        // The sheep event is raised 10 units left of and 6 units above the sheep.
        position.x = position.x - 10f;
        position.y = position.y + 6f;
        GlobalObj.instance.SpecialEvent(SpecialEventType.SHEEP_EVENT, position);
        base.OnPickObjPicked();
    }
    public override void OnStolen(Viking viking)
    {
        // Being stolen makes the stealing Viking retreat.
        viking.StartRetreat();
    }
}

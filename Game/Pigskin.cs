/*
 * A ground pickup that lies on the terrain until a nearby Viking steals it, is then carried, and
 * falls back or flies off under physics when knocked loose. Start and InitialState both go through
 * Initialize, which runs the one-time setup in InitOnce and then StartReady. StartReady either
 * idles the item on the floor or requests a kill if it lies left of the minimum runner x. Each
 * ready frame keeps the collision sector current, repairs a collapsed scale and looks for a
 * robber. The carrying Viking is kept in one field, and a collision or an arrow hit makes it drop
 * the item.
 */
using UnityEngine;

[System.Serializable]
public class Pigskin : PickObject {

	/// <summary>
	/// UNINITIALIZED gates the one-time setup in InitOnce. StartIdle sets IDLE and ClearPigskin
	/// sets NONE.
	/// </summary>
	public enum PigskinState
	{
		UNINITIALIZED,
		INITIALIZED,
		IDLE,
		NONE,
	}
	
	/// <summary>
	/// Shared by all instances and added to the floor height wherever the item is seated on the
	/// ground.
	/// </summary>
	[System.NonSerialized] public static  float pigskinRadius;
	 /// <summary>
	 /// The current carrier. StartPicked sets it, StartFly clears it, and collisions or arrow hits
	 /// make it drop the item while it is set.
	 /// </summary>
	 Viking viking;
	 PigskinState pigskinState;
	 /// <summary>
	 /// Scale recorded at first initialization and restored whenever any axis has shrunk to zero or
	 /// below.
	 /// </summary>
	 Vector3 initScale;
	        /// <summary>
	        /// Starts at -1 so that the first SetSlot call with a real slot always applies the
	        /// render change.
	        /// </summary>
	        int slot;

	public Pigskin()
	{
		pigskinState = PigskinState.UNINITIALIZED;
		slot = -1;
	}
	static Pigskin()
	{
	}
	
	public override void Awake()
	{
		base.Awake();
		sphereRadius = 2f;
	}
	
	public override void Clear()
	{
		base.Clear();
		ClearPigskin();
	}
	
	public virtual void ClearPigskin()
	{
		pigskinState = PigskinState.NONE;
		LockPos(null);
	}
	
	public override void  Start()
	{
		base.Start();
		Initialize();
	}
	
	public override void InitOnce()
	{
		// Only the first call does the setup, so StartReady and Initialize can both call this
		// safely in either order.
		if (pigskinState == PigskinState.UNINITIALIZED)
		{
			pigskinState = PigskinState.INITIALIZED;
			SceneDefs instance;
			(instance = SceneDefs.instance).pickItemCount = instance.pickItemCount + 1;
			initScale = trans.localScale;
			InitializeHeight();
			SetSlot(VikingSpawnPoint.instance.GetSlot());
		}
	}

	private void InitializeHeight()
	{
		float floorHeight = SceneDefs.instance.GetFloorHeight(trans.position.x);
		Transform _transform;
		(_transform = trans).position = Vectors.SetY(_transform.position, floorHeight);
	}

	public override void  InitialState()
	{
		Initialize();
	}
	
	public virtual void Initialize()
	{
		InitOnce();
		StartReady();
	}
	
	public override void  StartFly()
	{
		iTween.Stop(gameObject);
		viking = null;
		// Restores the recorded scale before the item is detached and thrown.
		if (trans.localScale.x <= 0 || trans.localScale.y <= 0 || trans.localScale.z <= 0)
			trans.localScale = initScale;
		trans.parent = null;
		base.StartFly();
		rigidbody.isKinematic = false;
		rigidbody.detectCollisions = true;
		// The random launch sends the item up and to the left. For example, it might get x = -2
		// and y = 10, with a spin of up to 30 about z.
		rigidbody.velocity = new Vector3(Random.Range(-5f, 0), Random.Range(8f, 12f), 0);
		rigidbody.angularVelocity = new Vector3(0, 0, Random.Range(-30f, 30f));
		StartReady();
		float terrainHeight = SceneDefs.instance.GetFloorHeight(trans.position.x);
		// Keeps the item at least 1.5 above the floor. With a floor at 3 and y = 3.4, the item is
		// moved to 4.5.
		if (trans.position.y - terrainHeight < 1.5f)
		{
			float _y;
			trans.position = Vectors.SetY(trans.position, _y = SceneDefs.instance.GetFloorHeight(trans.position.x) + 1.5f);
		}
	}
	
	public virtual void ComputeFloorRotation()
	{
		float x = trans.position.x;
		int floorIndex = SceneDefs.instance.GetFloorIndex(x);
		// Outside the sampled floor range, the rotation is left as it is.
		if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1)
		{
			GroundHit floorHit = SceneDefs.instance.GetFloorHit(x, floorIndex);
			trans.rotation = Quaternion.FromToRotation(Vector3.up, floorHit.normal);
		}
	}
	
	public virtual void MapToGround()
	{
		float x = trans.position.x;
		int floorIndex = SceneDefs.instance.GetFloorIndex(x);
		if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1)
		{
			GroundHit floorHit = SceneDefs.instance.GetFloorHit(x, floorIndex);
			float _y, totalOffset = floorHit.height + pigskinRadius;
			trans.position = Vectors.SetY(trans.position, _y = totalOffset);
			// FromToRotation overwrites the heading, so the previous local y angle is written back
			// after the item is tilted to the floor normal.
			float prevAngle = trans.localEulerAngles.y;
			trans.rotation = Quaternion.FromToRotation(Vector3.up, floorHit.normal);
			float _y1;
			trans.localEulerAngles = Vectors.SetY(trans.localEulerAngles, _y1 = prevAngle);
		}
	}
	
	public override void StartReady()
	{
		if (state != PickObjState.READY)
		{
			InitOnce();
			picked = false;
			state = PickObjState.READY;
			// Items behind the minimum runner x are removed instead of becoming ready.
			if (trans.position.x >= SceneDefs.instance.GetMinRunnerX())
			{
				SceneDefs.instance.lastItem = this;
				physicsEnabled = false;
				StartIdle();
				InitializeCol(trans);
				UpdateColSector(trans.position);
			}
			else
				RequestKill();
		}
	}
	
	public override void UpdateReady()
	{
		// A negative colLayer means collision is not yet set up, so the sector update is skipped.
		if (colLayer >= 0)
			UpdateColSector(trans.position);
		if (trans.localScale.x <= 0 || trans.localScale.y <= 0 || trans.localScale.z <= 0)
			trans.localScale = initScale;
		CheckRobber();
	}
	
	public virtual bool ValidRobber(ColObject obj)
	{
		Viking v = obj as Viking;
		// A robber must be a Viking that can pick up objects and stands less than 2.5 above or
		// below the item.
		return v != null
			&& v.CanPickUpObjs()
			&& Mathf.Abs(v.trans.position.y - trans.position.y) < 2.5f;
	}
	
	public virtual void CheckRobber()
	{
		// Searches within 1.5 horizontally and uses ValidRobber as the filter, then starts the
		// theft on the first match.
		var viking = Util.FindCharNearby(trans.position.x, 1.5f, ValidRobber) as Viking;
		if (viking)
			viking.StartStealObj(this);
	}
	
	public override void StartDropped()
	{
		base.StartDropped();
		_lifeSpanLeft = -1;
		velocity = new Vector3(Random.Range(-10f, 0), Random.Range(20f, 25f), 0);
		checkFloorCol = true;
		// The horizontal component is discarded, so the drop moves only vertically, with an upward
		// speed between 20 and 25.
		velocity.x = 0;
		float x = trans.position.x;
		int floorIndex = SceneDefs.instance.GetFloorIndex(x);
		if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1)
		{
			GroundHit floorHit = SceneDefs.instance.GetFloorHit(x, floorIndex);
			trans.position = Vectors.SetY(trans.position, floorHit.height + pigskinRadius);
			trans.rotation = Quaternion.FromToRotation(Vector3.up, floorHit.normal);
		}
	}
	
	public override void UpdateDropped()
	{
		checkFloorCol = true;
		// When the gravity step reports true, floor checking stops and the item returns to the
		// ready state.
		if (UpdateGravity(Time.smoothDeltaTime))
		{
			checkFloorCol = false;
			OnPigskinDropped();
		}
	}
	
	public virtual void OnPigskinDropped()
	{
		StartReady();
	}
	
	public override void StartPicked(Transform _target, Vector2 dir)
	{
		rigidbody.isKinematic = true;
		rigidbody.detectCollisions = false;
		base.StartPicked(_target, dir);
		StartCarried();
		viking = Viking.GetVikingComponentInAncestors(_target.gameObject);
		// On the right arm, the item is anchored and tweened into place. On any other target, it
		// snaps to a fixed local pose.
		if (_target.name == "Arm_R")
			LockPos(_target);
		else
		{
			trans.localPosition = new Vector3(0.678039f, 1.163367f, 0.8053696f);
			trans.localEulerAngles = new Vector3(0, 0, 155.6195f);
		}	
	}
	
	public virtual void StartIdle()
	{
		pigskinState = PigskinState.IDLE;
		MapToGround();
	}
	
	public virtual void UpdateIdle()
	{
	}
	
	public virtual void SetSlot(int newSlot)
	{
		// The renderer is touched only when the slot actually changes.
		if (newSlot != slot)
		{
			slot = newSlot;
			Renderer r = (Renderer)gameObject.GetComponentInChildren(typeof(Renderer));
			r.sharedMaterial.renderQueue = LayerDefs.g_RenderLayerQueue[2];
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
		physicsEnabled = false;
		state = PickObjState.CARRIED;
		float _z;
		trans.localPosition = Vectors.SetZ(trans.localPosition, _z = 0.5f);
	}
	
	public override void Animate()
	{
	}
	
	public override void Update()
	{
		// A non-kinematic item that sinks more than 2 below the floor is placed 2 above it.
		if (!rigidbody.isKinematic && trans.position.y < SceneDefs.instance.GetFloorHeight(trans.position.x) - 2f)
		{
			float _y;
			trans.position = Vectors.SetY(trans.position, _y = SceneDefs.instance.GetFloorHeight(trans.position.x) + 2f);
		}
		FrameUpdate();
	}
	
	public override void LateUpdate()
	{
		FrameLateUpdate();
	}
	
	public virtual void LockPos(Transform target)
	{
		if (target != null)
			CreateAnchor(target);
		else
			DestroyAnchor();
	}
	
	public virtual void CreateAnchor(Transform target)
	{
		trans.parent = target;
		iTween.Stop(gameObject);
		// Tweens to a fixed local pose over 1 second with spring easing, relative to the new
		// parent.
		iTween.MoveTo(gameObject, new Boo.Lang.Hash { { "x", -0.3961531f }, { "y", -0.6169839f }, { "z", 0.6f }, { "time", 1f }, { "easeType", "spring" }, { "islocal", true } });
		iTween.RotateTo(gameObject, new Boo.Lang.Hash { { "x", 357.7705f }, { "y", 180 }, { "z", 317.5861f }, { "time", 1f }, { "easeType", "spring" }, { "islocal", true } });
	}
	
	public virtual void DestroyAnchor()
	{
		trans.parent = null;
	}
	
	public override void OnCollisionEnter(Collision collision)
	{
		if (viking)
			viking.DropStolenPickObj();
	}
	
	public override bool OnArrowHit(Arrow arrow, SphereRayHit sphereHit)
	{
		if (viking)
			viking.DropStolenPickObj();
		else if (!rigidbody.isKinematic)
			rigidbody.AddForce(arrow.velocity.normalized * ConstData.instance.arrowVel2Force);
		arrow.StartRicochet(sphereHit.point, transform.position);
		// Always returns false after bouncing the arrow off, whether or not a carrier was present.
		return false;
	}
}

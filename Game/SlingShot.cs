using System;
using UnityEngine;

/// <summary>
/// The player's sling, one per level scene (instance). A gunner locks it and brings a rock
/// (OnNewRock); the player grabs the loaded rock (or a tutorial drives it with StartKinematic),
/// pulls it back at most fMaxSlingshotLength from vSlingshotCenter, and lets go
/// (OnSlingshotRelease): the rock swings back through the centre for up to fSwingTime and then
/// flies off along vSwingAxis, faster the longer the pull. The sling is then empty and asks the
/// fortress for the next reload.
/// </summary>
[Serializable]
public class SlingShot : MonoBehaviour
{
	[NonSerialized]
	public static SlingShot instance;

	public SlingshotState slingshotState = SlingshotState.INITIALIZE;

	/// <summary>Rest position of the pouch; its up axis points out of the sling.</summary>
	public Transform vSlingshotCenter;
	public float fMaxSlingshotLength = 3.0f;
	/// <summary>Launch speed of a full pull, before the power upgrade and the range level.</summary>
	public float maxLaunchSpeed = 30.0f;
	/// <summary>Pulls shorter than this part of the maximum length put the rock back instead of firing.</summary>
	public float minLaunchStretch = 0.2f;
	/// <summary>Launch speed added per sling range level above the first, as a fraction.</summary>
	public float slingRangeStep = 0.1f;
	/// <summary>Duration of the release swing; a reloading rock takes as long to fly in.</summary>
	public float fSwingTime = 0.15f;
	/// <summary>Radius around the centre in which a touch grabs the rock.</summary>
	public float grabRadius = 1.5f;
	/// <summary>Seconds the camera may stay away from a loaded sling before it comes back.</summary>
	public float autoFocusDelay = 4.0f;
	public AutoFocusMode autoFocusMode = AutoFocusMode.ONE_SHOT;

	/// <summary>The next release fires even if the pull is short (scripted shots).</summary>
	[HideInInspector] public bool forceLaunchBall;
	/// <summary>The next release does not fire: the rock goes back into the pouch.</summary>
	[HideInInspector] public bool stickyBall;
	/// <summary>
	/// Set by the challenge and tutorial scenes that turn the sling's heat off; nothing in these
	/// files reads it yet.
	/// </summary>
	public bool heatEnabled = true;

	[HideInInspector] public Transform trans;
	[HideInInspector] public Rigidbody pNewRockBody;
	[HideInInspector] public Vector3 rockTorque;
	[HideInInspector] public Vector3 vSwingAxis = Vector3.right;

	private Rock rock;
	private Rock.RockType presetRockType = Rock.RockType.ROCK_TYPE_COUNT;
	private Rock.RockType lockedRockType = Rock.RockType.ROCK_TYPE_COUNT;
	private bool locked;
	private bool reloadEnabled = true;
	private bool invaded;
	private Transform kinematicTarget;
	private Vector3 pullPos;
	private Vector3 launchVel;
	private float swingTime;
	private float swingDuration;
	private float autoFocusTimer;
	private bool autoFocusDone;

	public virtual void Awake()
	{
		instance = this;
		trans = transform;
		if (!vSlingshotCenter)
			vSlingshotCenter = trans;
		slingshotState = SlingshotState.UNLOADED;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	////////////////////////////////////////
	// Loading

	/// <summary>A gunner has taken the reload: nobody else is asked until its rock arrives.</summary>
	public virtual void Lock(Rock.RockType rockType)
	{
		locked = true;
		lockedRockType = rockType;
		slingshotState = SlingshotState.LOADING;
	}

	public virtual bool CanBeReloaded()
	{
		return reloadEnabled && !invaded && !locked && !rock && slingshotState == SlingshotState.UNLOADED;
	}

	public virtual void EnableReload(bool b)
	{
		reloadEnabled = b;
		if (b)
			RequestReload();
	}

	public virtual void RequestReload()
	{
		if (CanBeReloaded() && Fortress.instance)
			Fortress.instance.OnSlingshotReadyToReload();
	}

	/// <summary>The reloading rock reached the pouch.</summary>
	public virtual void OnNewRock(Rock newRock)
	{
		rock = newRock;
		locked = false;
		lockedRockType = Rock.RockType.ROCK_TYPE_COUNT;
		pNewRockBody = rock.rigidbody;
		if (pNewRockBody) {
			pNewRockBody.isKinematic = true;
			pNewRockBody.detectCollisions = false;
		}
		rock.trans.parent = vSlingshotCenter;
		rock.trans.position = vSlingshotCenter.position;
		rockTorque = Vector3.zero;
		pullPos = vSlingshotCenter.position;
		slingshotState = SlingshotState.LOADED;
		autoFocusTimer = 0;
		autoFocusDone = false;
		if (AudioMgr.instance)
			AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_RELOAD, trans.position.x);
	}

	public virtual Rock GetRock()
	{
		return rock;
	}

	/// <summary>
	/// The rock type the next reload must bring, preset by a scene; ROCK_TYPE_COUNT when the scene's
	/// own rock list decides.
	/// </summary>
	public virtual Rock.RockType GetRockType()
	{
		return presetRockType;
	}

	public virtual void SetRockType(Rock.RockType rockType)
	{
		presetRockType = rockType;
	}

	////////////////////////////////////////
	// Aiming and release

	/// <summary>The player holds the rock (aiming) or a script drags it.</summary>
	public virtual bool Grabbed()
	{
		return slingshotState == SlingshotState.AIMING_START || slingshotState == SlingshotState.AIMING || slingshotState == SlingshotState.KINEMATIC;
	}

	/// <summary>True when a touch ray reaches the loaded rock in the pouch.</summary>
	public virtual bool CheckInputRay(Ray ray)
	{
		if (slingshotState != SlingshotState.LOADED || !rock)
			return false;
		Vector3 center = vSlingshotCenter.position;
		Plane plane = new Plane(new Vector3(0, 0, -1), center);
		float distance;
		if (!plane.Raycast(ray, out distance))
			return false;
		return (ray.GetPoint(distance) - center).sqrMagnitude <= grabRadius * grabRadius;
	}

	/// <summary>A script (a tutorial hand) drags the pouch: it follows target until the release.</summary>
	public virtual void StartKinematic(Transform target)
	{
		kinematicTarget = target;
		slingshotState = SlingshotState.KINEMATIC;
		UpdatePull(target.position);
	}

	/// <summary>
	/// Lets go of the pouch. A sticky release, or a short pull that is not forced, puts the rock
	/// back; otherwise the rock swings out with the loaded type.
	/// </summary>
	public virtual void OnSlingshotRelease()
	{
		bool force = forceLaunchBall;
		bool sticky = stickyBall;
		forceLaunchBall = false;
		stickyBall = false;
		kinematicTarget = null;
		if (!Grabbed() && slingshotState != SlingshotState.LOADED)
			return;
		if (!rock) {
			slingshotState = SlingshotState.UNLOADED;
			return;
		}
		Vector3 center = vSlingshotCenter.position;
		Vector3 pull = center - pullPos;
		pull.z = 0;
		float stretch = Mathf.Clamp01(pull.magnitude / fMaxSlingshotLength);
		if (sticky || (!force && stretch < minLaunchStretch) || pull.sqrMagnitude <= 0) {
			ResetPouch();
			return;
		}
		vSwingAxis = pull.normalized;
		float speed = maxLaunchSpeed * stretch * LaunchSpeedFactor();
		launchVel = vSwingAxis * Rock.ProcessLaunchSpeed(speed, rock.rockType);
		swingTime = 0;
		swingDuration = Mathf.Min(fSwingTime, pull.magnitude / Mathf.Max(launchVel.magnitude, 0.001f));
		rock.trans.parent = null;
		rock.StartReleased();
		slingshotState = SlingshotState.RELEASED;
		SaveData.instance.CurrentProfile().AddStat(Profile.Stat.ROCKS_SHOT, 1);
		if (AudioMgr.instance)
			AudioMgr.instance.PlayClip(SoundType.SLINGSHOT_RELEASE, trans.position.x);
	}

	/// <summary>Power upgrade times the sling range level.</summary>
	public virtual float LaunchSpeedFactor()
	{
		float power = Profile.GetData(Profile.Improvement.slingshotPower);
		if (power <= 0)
			power = 1;
		int rangeLevel = 1;
		if (SaveData.instance && SaveData.instance.CurrentProfile() != null)
			rangeLevel = SaveData.instance.CurrentProfile().GetLevel((int)Profile.Upgrade.SLING_RANGE);
		return power * (1 + slingRangeStep * Mathf.Max(rangeLevel - 1, 0));
	}

	public virtual void UpdatePull(Vector3 target)
	{
		Vector3 center = vSlingshotCenter.position;
		Vector3 offset = target - center;
		offset.z = 0;
		if (offset.magnitude > fMaxSlingshotLength)
			offset = offset.normalized * fMaxSlingshotLength;
		pullPos = center + offset;
		if (rock)
			rock.trans.position = pullPos;
	}

	public virtual void ResetPouch()
	{
		pullPos = vSlingshotCenter.position;
		if (rock) {
			rock.trans.parent = vSlingshotCenter;
			rock.trans.position = pullPos;
			slingshotState = SlingshotState.LOADED;
		}
		else
			slingshotState = SlingshotState.UNLOADED;
	}

	/// <summary>The swing carries the rock back through the centre; then it flies.</summary>
	public virtual void UpdateReleased(float deltaTime)
	{
		swingTime += deltaTime;
		if (!rock || !rock.gameObject.activeInHierarchy) {
			OnRockGone();
			return;
		}
		if (swingTime < swingDuration) {
			rock.trans.position = Vector3.Lerp(pullPos, vSlingshotCenter.position, swingTime / swingDuration);
			if (rockTorque != Vector3.zero)
				rock.trans.Rotate(rockTorque * deltaTime);
			return;
		}
		rock.trans.position = vSlingshotCenter.position;
		Rock launched = rock;
		OnRockGone();
		launched.Launch(launchVel);
	}

	public virtual void OnRockGone()
	{
		rock = null;
		slingshotState = SlingshotState.UNLOADED;
		pullPos = vSlingshotCenter.position;
		RequestReload();
	}

	/// <summary>The fortress fell: the sling takes no more rocks.</summary>
	public virtual void OnInvaded()
	{
		invaded = true;
		reloadEnabled = false;
		if (Grabbed()) {
			stickyBall = true;
			OnSlingshotRelease();
		}
	}

	////////////////////////////////////////
	// Camera focus

	public virtual void FocusSlignshot()
	{
		if (!autoFocusDone)
			ForceFocusSlignshot();
	}

	public virtual void ForceFocusSlignshot()
	{
		autoFocusDone = true;
		autoFocusTimer = 0;
		if (InputMgr.instance)
			InputMgr.instance.CamFocusObj(vSlingshotCenter, fMaxSlingshotLength * 2, 1.0f);
	}

	/// <summary>The player moved the camera: the auto focus waits again.</summary>
	public virtual void ResetAutoFocusCounters()
	{
		autoFocusTimer = 0;
		if (autoFocusMode == AutoFocusMode.CONTINUOUS)
			autoFocusDone = false;
	}

	////////////////////////////////////////

	public virtual void Update()
	{
		float deltaTime = Time.deltaTime;
		switch (slingshotState) {
			case SlingshotState.UNLOADED:
				RequestReload();
				break;
			case SlingshotState.LOADED:
				if (InputMgr.instance && InputMgr.instance.SlingshotInput()) {
					slingshotState = SlingshotState.AIMING_START;
					break;
				}
				if (autoFocusMode != AutoFocusMode.DISABLED) {
					autoFocusTimer += deltaTime;
					if (autoFocusTimer >= autoFocusDelay)
						FocusSlignshot();
				}
				break;
			case SlingshotState.AIMING_START:
			case SlingshotState.AIMING:
				slingshotState = SlingshotState.AIMING;
				if (!InputMgr.instance || !InputMgr.instance.SlingshotInput()) {
					OnSlingshotRelease();
					break;
				}
				UpdatePull(InputWorldPos(InputMgr.instance.SlingshotInputPosition()));
				break;
			case SlingshotState.KINEMATIC:
				if (kinematicTarget)
					UpdatePull(kinematicTarget.position);
				break;
			case SlingshotState.RELEASED:
				UpdateReleased(deltaTime);
				break;
		}
	}

	/// <summary>Screen position to the sling's plane.</summary>
	public virtual Vector3 InputWorldPos(Vector2 screenPos)
	{
		Camera cam = InputMgr.instance.currentCam ? InputMgr.instance.currentCam : Camera.main;
		Vector3 center = vSlingshotCenter.position;
		if (!cam)
			return center;
		Ray ray = cam.ScreenPointToRay(screenPos);
		Plane plane = new Plane(new Vector3(0, 0, -1), center);
		float distance;
		return plane.Raycast(ray, out distance) ? ray.GetPoint(distance) : center;
	}
}

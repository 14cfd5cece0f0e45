/*
 * Builds a physics-driven war machine from its own child hierarchy and runs it for its whole life:
 * movement, balance, damage, crew seats, an optional catapult and an optional bulwark of
 * sheltering vikings. On first Start, Initialize scans the children by name and component, sizing
 * each array with a Compute* count pass and then filling it with a matching Initialize* pass in
 * the same traversal order. Every frame, Update runs wheels, crew, bulwark and the balance state
 * machine, and LateUpdate drives the catapult states. Rocks, arrows, bolts, explosions and flames
 * route their damage through UpdateDamage and StructuralDamage. When hit points run out or the
 * vehicle tips too far, OnVehicleDestroy tears it down, and FadeKill and DoKill remove it after a
 * delay.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Vehicle : MonoBehaviour
{
	/// <summary>
	/// Picks the entry in each of the three static tables below and the per-category profile stat
	/// counted in OnDestroyed.
	/// </summary>
	public VehicleCategory	vehicleCategory = VehicleCategory.TOWER_VEHICLE;
	/// <summary>
	/// Has six entries and is indexed by (int)vehicleCategory. OnDestroyed skips this table when
	/// the category is COUNT, so any other category must map to 0..5.
	/// </summary>
	public static Profile.Stat[]	vehicleCategoryStat = {	Profile.Stat.ASSAULT_TOWERS_DESTROYED,
														Profile.Stat.BALISTAS_DESTROYED,
														Profile.Stat.TORTOISES_DESTROYED,
														Profile.Stat.BATTERING_RAMS_DESTROYED,
														Profile.Stat.CATAPULTS_DESTROYED,
														Profile.Stat.CATAPULTS_DESTROYED };
	/// <summary>
	/// Gives the loop sound that SetWheelSpeed starts when the wheels get a nonzero speed. It is
	/// indexed by (int)vehicleCategory with no COUNT check.
	/// </summary>
	public static SoundType[]		moveSoundType = {	SoundType.VEHICLE_MOVE,
														SoundType.VEHICLE_MOVE,
														SoundType.SHIELD_MOVE,
														SoundType.VEHICLE_MOVE,
														SoundType.VEHICLE_MOVE,
														SoundType.VEHICLE_MOVE };
	/// <summary>
	/// Gives the sound that OnVehicleDestroy plays. It is indexed by (int)vehicleCategory with no
	/// COUNT check.
	/// </summary>
	public static SoundType[]		category2DestroySound = {	SoundType.VEHICLE_DESTROY,
																SoundType.VEHICLE_DESTROY,
																SoundType.SHIELD_DESTROY,
																SoundType.VEHICLE_DESTROY,
																SoundType.VEHICLE_DESTROY,
																SoundType.VEHICLE_DESTROY };

	/// <summary>
	/// Found once in Initialize when not already assigned.
	/// </summary>
	SkinnedMeshRenderer		skin;
	/// <summary>
	/// Holds the world-space union of collider bounds built by ComputeBounds. It supplies the
	/// default pushOffset, the squared distance in ComputeDistance and the half-width in
	/// GetRightmostPos.
	/// </summary>
	Bounds					bounds;
	/// <summary>
	/// Counts every rock hit, slow or fast. OnUnbalanceDropStart reads it to fire the knocked-down
	/// event, and it adds the profile stat only when the count is exactly one.
	/// </summary>
	int						rockHitCount = 0;

	// Effects

	public Transform[]	lightingStrikeTrans = null;
	/// <summary>
	/// Has fixed capacity maxObstacleCount. AddObstacle fills it in order, and obstacleCount is the
	/// next free slot.
	/// </summary>
	public Obstacle[]	obstacle = new Obstacle[maxObstacleCount];
	/// <summary>
	/// Counts the slots used so far by AddObstacle.
	/// </summary>
	public int			obstacleCount = 0;

	// Setup

	public VikingSpawnPoint.VehicleType		vehicleType			= VikingSpawnPoint.VehicleType.CATAPULT;
	/// <summary>
	/// When true, OnVehicleDestroy flings every living crew member with KillVikings.
	/// </summary>
	public bool								killCrewOnDestroy	= true;
	/// <summary>
	/// When true, DamageVikings may throw one random crew member off on every fifth qualifying hit.
	/// </summary>
	public bool								canDropCrew			= true;
	/// <summary>
	/// Chooses which axis of _root is dotted with the floor normal in CheckUnbalanceAngle.
	/// </summary>
	public VehicleAxis						unbalanceAxis		= VehicleAxis.Y_AXIS;
	/// <summary>
	/// Moves BALANCED to UNBALANCED in StartUnbalanced, back in OnBalanced, and to DESTROYED in
	/// OnVehicleDestroy. Barricades never leave BALANCED through UpdateVehicleState.
	/// </summary>
	public VehicleState						vehicleState		= VehicleState.BALANCED;
	/// <summary>
	/// OnVehicleDestroy calls RemoveVehicle on the spawn point only when this is zero or more.
	/// </summary>
	public int								vehicleIndex		= -1;

	/// <summary>
	/// Falls back to the child named "Base" when unassigned. Position, balance, bounds and the lock
	/// anchor all use it, and many methods fall back to transform when it is null.
	/// </summary>
	public Transform	_root;
	/// <summary>
	/// Holds the SpringJoint that CreateAnchor adds. Non-null means the vehicle is position-locked
	/// (IsAnchored).
	/// </summary>
	public SpringJoint	anchor;

	// Mobile parts info

	public static float	defJointHitPoints	= 25.0f;

	/// <summary>
	/// Lists every rigidbody below the vehicle in the order InitializeTrans visits them. Each index
	/// lines up with the same index in the *Bak arrays and isKinematic.
	/// </summary>
	public Rigidbody[]	mobileParts;

	/// <summary>
	/// Lists every joint found by InitializeJoint. BreakCanopy later sets entries to null, so
	/// readers must check for null. FindJoint then no longer matches those joints, and they stop
	/// taking damage.
	/// </summary>
	public Joint[]		joints;
	/// <summary>
	/// Marks structural joints, true unless a VehicleChunkData on the joint says otherwise. Hits on
	/// structural joints go to the vehicle's hitPoints, and hits on the others go to that joint's
	/// own jointHitPoints.
	/// </summary>
	public bool[]		jointIsStructural;
	/// <summary>
	/// Maps a joint index to its jointMatMgr index, or -1 when the joint has no highlight material
	/// manager.
	/// </summary>
	public int[]		jointMatMgrDict;
	public MaterialFadeMgr[]	jointMatMgr;
	/// <summary>
	/// Per-joint hit points, defJointHitPoints (25) unless VehicleChunkData sets a value.
	/// BreakJoint runs when one drops to zero or below.
	/// </summary>
	public float[]		jointHitPoints;

	// Workaround for a weird bug when obtaining mobilePart info
	// won't work with kinematic mobileparts (get all 0)

	public Vector3[]	localPosBak;
	public Quaternion[]	localRotBak;
	public Vector3[]	localScaleBak;

	/// <summary>
	/// Shares indexes with mobileParts. InitializeTrans fills these backups and RestoreTrans writes
	/// them back, so both must walk the hierarchy in the same order.
	/// </summary>
	public Vector3[]	velocityBak;
	public Vector3[]	angularVelocityBak;
	public Vector3[]	centerOfMassBak;
	public float[]		massBak;
	public bool[]		isKinematic;

	/// <summary>
	/// Shares indexes with joints. InitializeJoint captures each joint's connected body and break
	/// force, and RestoreJoint writes them back.
	/// </summary>
	public Rigidbody[]	jointBodyBak;
	public float[]		jointBreakForceBak;

	// Stats

	public float	hitPoints	= 50;
	/// <summary>
	/// Start resets this to hitPoints after setup. GetHpPercentage divides by it.
	/// </summary>
	public float	maxHitPoints	= 50;

	/// <summary>
	/// Makes StructuralDamage return false without subtracting. Non-structural (shield) joints
	/// still lose their own hit points.
	/// </summary>
	public bool	indestructible	= false;
	/// <summary>
	/// Arrows then only play a shield sound and ricochet, with no force and no damage.
	/// </summary>
	public bool	arrowProof	= false;

	// wheel info

	public static int	maxVehicleWheels	= 8;

	/// <summary>
	/// Wheels named "Wheel_01" upward, or else "Wheel_F"/"Wheel_B", filled by Initialize. Matches
	/// wheelJoint index for index.
	/// </summary>
	public Rigidbody[]		wheel;
	public HingeJoint[]		wheelJoint;
	/// <summary>
	/// Holds the last speed given to SetWheelSpeed. It lets repeated calls with the same speed do
	/// nothing, and Moving reads it.
	/// </summary>
	public float			currentWheelSpeed;

	// Catapult info

	public static float	vehicleBalancedAngle		= 0.9f;
	/// <summary>
	/// The three balance thresholds are dot products between the floor normal and a root axis, not
	/// degrees. Balanced turns unbalanced below 0.6, returns to balanced above 0.9, and is
	/// destroyed below 0.47; between these the state holds.
	/// </summary>
	public static float	vehicleUnbalanceAngle		= 0.6f;
	public static float	vehicleUnbalanceDropAngle	= 0.47f;
	
	/// <summary>
	/// A plain rock faster than this (units per second) counts as an attack in OnRockHit. A slower
	/// one just explodes.
	/// </summary>
	public static float	slowRockSpeed = 1.2f;

	/// <summary>
	/// CatapultCanAttack needs the x distance to the fortress to lie strictly between
	/// catapultTooNearDist and this value.
	/// </summary>
	public static float	catapultInRangeDist = 43;
	public static float	catapultTooNearDist = 15;

	/// <summary>
	/// Time a spoon stays READY, winding back, before StartCatapultAttack swings it forward.
	/// </summary>
	public static float	catapultMaxWaitTime = 1.5f;
	public static float	catapultRockSpawnMaxWaitTime = 2.0f;
	public static float	catapultCoolDownTime = 1.0f;
	
	// Check indestructible is used first!
	public static float defHitPoints = 50;

	protected CatapultMainState		catapultMainState;

	/// <summary>
	/// One entry per "CatapultSpoon" child. All per-spoon arrays below have the same length and
	/// index.
	/// </summary>
	protected HingeJoint[]		catapult;
	protected Transform[]		catapultRockAnchor;
	protected Rock[]			catapultRock;
	protected CatapultState[]	catapultState;
	protected float[]			catapultWaitTime;
	
	/// <summary>
	/// Each spoon's forward direction at setup. UpdateCatapultAttack releases the rock once the
	/// spoon has turned more than 50 degrees from it.
	/// </summary>
	protected Vector3[]			catapultRefForward;

	// Anchors

	private SpringJoint[]	springAnchor;
	/// <summary>
	/// Seat indexes (into initPos and vikings) whose seat transform carries a SpringJoint, meaning
	/// hanging seats. It stays null when there are none.
	/// </summary>
	private int[]		springAnchorIndex;
	/// <summary>
	/// False when the anchor's name contains "NoRot". UpdateCrew then skips copying rotation to
	/// that seat's viking.
	/// </summary>
	private bool[]		springAnchorRot;

	private FixedJoint[]	fixedAnchor;
	/// <summary>
	/// Seat indexes whose seat transform carries a FixedJoint but no SpringJoint.
	/// </summary>
	private int[]		fixedAnchorIndex;
	/// <summary>
	/// True when the fixed anchor's name contains "Run". Such seats play the run animation and
	/// update character height each frame.
	/// </summary>
	private bool[]		fixedAnchorRun;

	// warriors & positions

	public	static	int	maxObstacleCount	= 8;
	public	static	int	maxVehicleVikings	= 16;
	public	static	int	maxVehicleShields	= 8;

	/// <summary>
	/// Crew seats. Only vikings[0..vikingCount) are occupied, and capacity equals the number of
	/// "Warrior" markers found.
	/// </summary>
	protected Viking[]		vikings;
	/// <summary>
	/// Seat transform per seat: the parent of each "Warrior" marker.
	/// </summary>
	protected Transform[]	initPos;
	/// <summary>
	/// Number of occupied seats, kept contiguous by RemoveViking's swap-with-last.
	/// </summary>
	public	int				vikingCount = 0;

	// Components

	public Transform		trans;

	// crew type

	public VikingSpawnPoint.VikingType		crewType	= VikingSpawnPoint.VikingType.REGULAR_WARRIOR;

	/// <summary>
	/// Passed to CanPush, so FindPusher only returns characters able to push this vehicle.
	/// </summary>
	public VikingSpawnPoint.VikingPushType	pusherType	= VikingSpawnPoint.VikingPushType.PUSH_HARD;

	// Slot info

	public int				slot	= -1;

	// State

	public bool				alive	= true;

	// VFX

	public MultiMaterialFadeMgr	matMgr;

	// Specialized parts

	private Transform[]		canopyRoot;
	/// <summary>
	/// Maps a joint index to the canopy that owns it, or -1. BreakJoint uses it to break the whole
	/// canopy at once.
	/// </summary>
	private int[]			joint2Canopy;

	/// <summary>
	/// Keeps Initialize from scanning twice. Start also skips setup, registration points and crew
	/// spawning once it is set.
	/// </summary>
	private bool			initialized = false;

	/// <summary>
	/// Counts down on qualifying hits in DamageVikings. When already zero, a random crew member is
	/// dropped and it resets to 4.
	/// </summary>
	private int				dropHitCount = 4;

	/// <summary>
	/// Handle of the looping move sound from AudioMgr, or -1 when none is playing.
	/// </summary>
	protected int			loopIndex = -1;

	/// <summary>
	/// World x the pushed vehicle is heading for. UpdateMoveToTarget calls OnTargetArrived once the
	/// root reaches or passes it.
	/// </summary>
	public float			moveTargetPoint;

	protected VehicleState	prevVehicleState;
	/// <summary>
	/// The character currently pushing. Non-null enables bulwark gathering, and UpdatePusher looks
	/// for one while it is null.
	/// </summary>
	protected Character		pusherChar = null;

	/// <summary>
	/// A negative value means it is unset: Initialize replaces it with bounds.extents.x. It is also
	/// the search radius in FindPusher and the base range in CheckBulwarkCharacters.
	/// </summary>
	public float			pushOffset = -1;
	/// <summary>
	/// Target velocity for the wheel motors while a character pushes.
	/// </summary>
	public float			pushWheelSpeed = -100;

	/// <summary>
	/// Set by ComputeThreatLevel. OnVehicleDestroy removes it from SceneDefs and zeroes it.
	/// </summary>
	public float			threatLevel;

	// Miscellaneous
	public VehicleDamageVol[]	damageVol = new VehicleDamageVol[maxDamageVolCount];
	/// <summary>
	/// Counts the used slots in damageVol, which has fixed capacity maxDamageVolCount.
	/// </summary>
	public int					damageVolCount = 0;

	// Bulwark

	public int				maxBulwark;
	/// <summary>
	/// Created by EnableBulwark with length maxBulwark. While it is null or empty, BulwarkEnabled
	/// is false and all bulwark work is skipped.
	/// </summary>
	private Viking[]		bulwarkVikings;
	/// <summary>
	/// Occupied bulwark slots, kept contiguous by RemoveBulwarkViking shifting later entries down.
	/// </summary>
	private int				bulwarkVikingCount;

	// Obstacle & fortress interaction

	public static int		maxDamageVolCount = 4;

	public virtual int GetPoints()
	{
		// Score comes from a per-type table on the spawn point. It is counted once as spawned in
		// Start and once as earned in OnVehicleDestroy.
		return VikingSpawnPoint.vehiclePoints[(int)vehicleType];
	}

	public virtual bool CatapultInRange()
	{
		return catapultMainState == CatapultMainState.IN_RANGE;
	}

	public virtual Transform GetCatapultAnchor( int i )
	{
		return catapultRockAnchor[i];
	}


	public virtual void Awake()
	{
		// Caches transform before Start so methods that use trans work from the first frame.
		trans = transform;
		alive = true;
	}

	public virtual void DestroyObstacle()
	{
		// Walks the whole array rather than obstacleCount, calling OnDisabled on each non-null
		// entry and clearing the slot.
		for(int i = 0; i < obstacle.Length; i++)
			if(obstacle[i])
			{
				obstacle[i].OnDisabled();
				obstacle[i] = null;
			}
	}

	public virtual bool AddObstacle( Obstacle obs )
	{
		// Returns false, storing nothing, once all maxObstacleCount slots are used.
		if(obstacleCount < obstacle.Length)
		{
			obstacle[obstacleCount] = obs;
			obstacleCount++;
			return true;
		} else return false;
	}

	public virtual void OnDestroy()
	{
		// Teardown when the component is destroyed: crew links, loop sound, obstacles, bulwark and
		// rocks are released before the material manager resets. DestroyRocks asks for rock
		// removal, where OnVehicleDestroy explodes rocks instead.
		ClearCrew();
		StopLoop();
		DestroyObstacle();
		DestroyBulwark();
		DestroyRocks();
		matMgr.Reset();
	}


	public virtual void ClearCrew()
	{
		if(vikingCount > 0)
		{
			// Walks from the last seat down, telling each viking to forget the vehicle, then marks
			// all seats empty.
			for(int i = vikingCount - 1; i >= 0; i--)
			{
				vikings[i].ClearVehicle();
				vikings[i] = null;
			}
			vikingCount = 0;
		}
	}

	/// <summary>
	/// Counts rigidbodies on descendants only; the transform passed in is not counted. The
	/// traversal (children in reverse order, depth first) matches InitializeTrans so the count
	/// sizes its arrays exactly.
	/// </summary>
	public static int ComputeRigidbodyCount( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );
			count = ComputeRigidbodyCount( child, count );

			if(child.rigidbody)
				count++;
		}

		return count;
	}

	/// <summary>
	/// Fills mobileParts and the backup arrays at index count, depth first with children in reverse
	/// order, and stores a child only after its own subtree. Example: root children A and B (each
	/// with a rigidbody) and a child C under B give C=0, B=1, A=2. Returns the next free index, so
	/// arrays must already be sized by ComputeRigidbodyCount.
	/// </summary>
	public virtual int InitializeTrans( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );
			count = InitializeTrans( child, count );

			if(child.rigidbody)
			{
				mobileParts[count] = child.rigidbody;

				localPosBak[count] = child.rigidbody.transform.localPosition;
				localRotBak[count] = child.rigidbody.transform.localRotation;
				localScaleBak[count] = child.rigidbody.transform.localScale;

				velocityBak[count] = child.rigidbody.velocity;
				angularVelocityBak[count] = child.rigidbody.angularVelocity;
				centerOfMassBak[count] = child.rigidbody.centerOfMass;
				massBak[count] = child.rigidbody.mass;
				isKinematic[count] = child.rigidbody.isKinematic;

				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Writes the backups back in the same order InitializeTrans stored them. Any change to the
	/// hierarchy since then shifts indexes and restores the wrong values.
	/// </summary>
	public virtual int RestoreTrans( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );
			count = RestoreTrans( child, count );

			if(child.rigidbody)
			{
				child.rigidbody.transform.localPosition = localPosBak[count];
				child.rigidbody.transform.localRotation = localRotBak[count];
				child.rigidbody.transform.localScale = localScaleBak[count];
				child.rigidbody.velocity = velocityBak[count];
				child.rigidbody.angularVelocity = angularVelocityBak[count];
				child.rigidbody.centerOfMass = centerOfMassBak[count];
				child.rigidbody.mass = massBak[count];
				child.rigidbody.isKinematic = isKinematic[count];

				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Counts every Joint component on each descendant, so an object with two joints adds two. A
	/// child whose name starts with "Anchor" still has its own joints counted, but its subtree is
	/// not entered.
	/// </summary>
	public static int ComputeJointCount( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			if(child.gameObject.name.Length < 6 || child.gameObject.name.Substring( 0, 6 ) != "Anchor")
				count = ComputeJointCount( child, count );

			Component[] compList = null;

			compList = child.gameObject.GetComponents( typeof( Joint ) );

			for(int j = 0; j < compList.Length; j++)
			{
				Joint joint = compList[j] as Joint;

				if(joint)
					count++;
			}
		}

		return count;
	}

	/// <summary>
	/// Walks exactly like ComputeJointCount, storing each joint with its connected body and break
	/// force at the same index.
	/// </summary>
	public virtual int InitializeJoint( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			if(child.gameObject.name.Length < 6 || child.gameObject.name.Substring( 0, 6 ) != "Anchor")
				count = InitializeJoint( child, count );

			Component[] compList = null;

			compList = child.gameObject.GetComponents( typeof( Joint ) );

			for(int j = 0; j < compList.Length; j++)
			{
				Joint joint = compList[j] as Joint;

				if(joint)
				{
					joints[count] = joint;

					jointBodyBak[count] = joint.connectedBody;
					jointBreakForceBak[count] = joint.breakForce;

					count++;
				}

			}
		}

		return count;
	}

	/// <summary>
	/// Recurses into every child, "Anchor" subtrees included, and reads only one Joint per object.
	/// Its index order matches InitializeJoint only when no object has several joints and no
	/// "Anchor" subtree holds joints.
	/// </summary>
	public virtual int RestoreJoint( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );
			count = RestoreJoint( child, count );

			Joint joint = (Joint)child.gameObject.GetComponent( typeof( Joint ) );

			if(joint)
			{
				joint.connectedBody = jointBodyBak[count];
				joint.breakForce = jointBreakForceBak[count];
				count++;
			}
		}

		return count;
	}

	/// <summary>
	/// A child named "Warrior" counts as one seat and is not searched further. Any other child is
	/// searched recursively.
	/// </summary>
	public static int ComputeWarriorCount( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			if(child.name == "Warrior")
				count++;
			else
				count = ComputeWarriorCount( child, count );
		}

		return count;
	}

	/// <summary>
	/// Records the marker's parent as the seat transform, then passes the marker object to
	/// Util.DestroyOffspring. Seat order follows the same reverse, depth-first walk as
	/// ComputeWarriorCount.
	/// </summary>
	public virtual int InitializeWarrior( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			if(child.name == "Warrior")
			{

				initPos[count] = _trans;

				count++;

				Util.DestroyOffspring( child.gameObject );
			} else count = InitializeWarrior( child, count );
		}

		return count;
	}

	/// <summary>
	/// A "Canopy" child counts once and is not searched further. Same walk as InitializeCanopy.
	/// </summary>
	public static int ComputeCanopyCount( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			if(child.name == "Canopy")
			{
				count++;
			}
			else
				count = ComputeCanopyCount( child, count );
		}

		return count;
	}

	/// <summary>
	/// Stores each canopy root and tags every joint under it with the canopy index. This needs
	/// joints and joint2Canopy to exist already, which Initialize ensures by scanning joints first.
	/// </summary>
	public virtual int InitializeCanopy( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			if(child.name == "Canopy")
			{
				canopyRoot[count] = child;

				SetCanopyIndex( child, count ); // Set chunks to indexed canopy

				count++;
			} else count = InitializeCanopy( child, count );
		}

		return count;
	}

	public virtual void SetCanopyIndex( Transform _trans, int index )
	{
		// Tags the joints of all descendants of a canopy root, but not the root object itself.
		// Objects whose joint is not in joints are left at -1.
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			Joint joint = (Joint)child.gameObject.GetComponent( typeof( Joint ) );
			int j = FindJoint( joint );

			if(j >= 0)
				joint2Canopy[j] = index;

			SetCanopyIndex( child, index );
		}
	}

	/// <summary>
	/// A "CatapultSpoon" child counts once and is not searched further. Same walk as
	/// InitializeCatapult.
	/// </summary>
	public static int ComputeCatapultCount( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			if(child.name == "CatapultSpoon")
			{
				count++;
			}
			else
				count = ComputeCatapultCount( child, count );
		}

		return count;
	}

	public virtual int InitializeCatapult( Transform _trans, int count )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			if(child.name == "CatapultSpoon")
			{
				// The spoon's HingeJoint drives the swing. Its "Rock" child is where reloaded
				// rocks are held, and each spoon starts in WAIT_FOR_RANGE.
				catapult[count] = (HingeJoint)child.GetComponent( typeof( HingeJoint ) );
				catapultRockAnchor[count] = child.FindChild( "Rock" );
				catapultState[count] = CatapultState.WAIT_FOR_RANGE;

				count++;
			} else count = InitializeCatapult( child, count );
		}

		return count;
	}

	public virtual void ClasifyAnchors()
	{
		// Sorts seats into spring-anchored (hanging) and fixed-anchored (standing or running)
		// ones. A first pass counts and a second fills, so the arrays are sized exactly and stay
		// null when there are none. A seat with both joint types is treated only as a spring
		// anchor.
		if(initPos == null) return;

		int springAnchorCount = 0;
		int fixedAnchorCount = 0;

		SpringJoint springAnchor = null;
		FixedJoint fixedAnchor = null;

		for(int i = 0; i < initPos.Length; i++)
		{
			springAnchor = initPos[i].gameObject.GetComponent( typeof( SpringJoint ) ) as SpringJoint;

			if(springAnchor)
				springAnchorCount++;
			else
			{
				fixedAnchor = initPos[i].gameObject.GetComponent( typeof( FixedJoint ) ) as FixedJoint;

				if(fixedAnchor)
					fixedAnchorCount++;
			}

		}

		if(springAnchorCount > 0)
		{
			this.springAnchor	= new SpringJoint[springAnchorCount];
			springAnchorIndex	= new int[springAnchorCount];
			springAnchorRot		= new bool[springAnchorCount];
		}
		if(fixedAnchorCount > 0)
		{
			this.fixedAnchor	= new FixedJoint[fixedAnchorCount];
			fixedAnchorIndex	= new int[fixedAnchorCount];
			fixedAnchorRun		= new bool[fixedAnchorCount];
		}

		springAnchorCount = fixedAnchorCount = 0;

		for(int i = 0; i < initPos.Length; i++)
		{
			springAnchor = initPos[i].gameObject.GetComponent( typeof( SpringJoint ) ) as SpringJoint;

			if(springAnchor)
			{
				this.springAnchor[springAnchorCount] = springAnchor;
				springAnchorIndex[springAnchorCount]	= i;
				springAnchorRot[springAnchorCount]	= springAnchor.name.Contains( "NoRot" ) ? false : true;

				springAnchorCount++;
			}
			else
			{
				fixedAnchor = initPos[i].gameObject.GetComponent( typeof( FixedJoint ) ) as FixedJoint;

				if(fixedAnchor)
				{
					fixedAnchorRun[fixedAnchorCount]	= fixedAnchor.name.Contains( "Run" ) ? true : false;

					this.fixedAnchor[fixedAnchorCount]	= fixedAnchor;
					fixedAnchorIndex[fixedAnchorCount]	= i;
					fixedAnchorCount++;
				}
			}
		}
	}

	public virtual void Start()
	{
		// Registers with the spawn point on every Start, even for an already initialized vehicle.
		VikingSpawnPoint.instance.AddVehicle( this, vehicleType );

		if(!initialized)
		{
			// Keeps the spawn position before snapping y to the floor height at this x. Initialize
			// is handed the unsnapped position and writes it back, and wheels may then reposition
			// the vehicle.
			Vector3 vehiclePos = transform.position;

			float floorHeight = SceneDefs.instance.GetFloorHeight( transform.position.x );

			Vector3 v = transform.position;
			v.y = floorHeight;
			transform.position = v;

			Initialize( vehiclePos );

			// The vehicle destroys itself when not enough crew can be spawned for its seats.
			if(!InitializeCrew())
				Destroy( gameObject );

			// Barricades take no slot.
			if(vehicleType != VikingSpawnPoint.VehicleType.BARRICADE && VikingSpawnPoint.instance)
				VikingSpawnPoint.instance.ComputeVehicleSlot( this, VikingSpawnPoint.instance.GetSlot() );

			// Whatever hitPoints the prefab holds becomes the maximum for GetHpPercentage.
			maxHitPoints = hitPoints;

			if(SceneDefs.instance)
				SceneDefs.instance.AddSpawnedPoints( GetPoints() );
		}
	}

	public virtual bool InitializeCrew()
	{
		return VehicleInitializeCrew();
	}

	public virtual bool SupportsCrew()
	{
		// True only when there is at least one "Warrior" seat.
		bool eq = vikings != null;
		if( eq )
		{
			eq = vikings.Length > 0;
		}
		return eq;
	}

	public virtual bool VehicleInitializeCrew()
	{
		// A vehicle with no seats needs no crew and counts as a success.
		if( !SupportsCrew() )
		{
			return true;
		}

		// Needs a spawn point with at least as many available items of crewType as there are
		// seats. Otherwise Start destroys the vehicle.
		if(!VikingSpawnPoint.instance || VikingSpawnPoint.instance.AvailableItems( (int)crewType ) < vikings.Length)
		{
			Debug.Log( "Vehicle: Out of items in InitializeCrew!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" );
			return false;
		}

		if(vikings != null)
		{
			// Fills seats in order and stops early if the spawn point reports this crew type as
			// full, leaving the remaining seats empty.
			for(int i = 0; i < vikings.Length; i++)
			{
				// out of vikings
				if(VikingSpawnPoint.instance.IsFull( (int)crewType ))
				{
					break;
				}

				AddViking( VikingSpawnPoint.instance.WarriorSpawn( (int)crewType, false ) as Viking );
			}
		}

		return true;
	}

	/// <summary>
	/// Builds all per-part data from the hierarchy once. Order matters: joints before canopies
	/// (canopy tagging needs joints), warriors before ClasifyAnchors (which reads initPos), and
	/// catapults before the pusher setup. Bounds and pushOffset are computed on every call, even
	/// the early-return path.
	/// </summary>
	public virtual void Initialize( Vector3 vehiclePos )
	{
		if(initialized) return;

		matMgr.Init( gameObject );

		initialized = true;

		if(_root == null)
			_root = transform.Find( "Base" );

		trans = transform;
		trans.position = vehiclePos;

		// The full scan runs only while no seat transforms exist yet.
		if(initPos == null || initPos.Length <= 0)
		{
			// Compute and store "rigidbody" data

			int childCount = ComputeRigidbodyCount( transform, 0 );

			if(childCount > 0)
			{
				mobileParts = new Rigidbody[childCount];

				localPosBak = new Vector3[childCount];
				localRotBak = new Quaternion[childCount];
				localScaleBak = new Vector3[childCount];

				centerOfMassBak = new Vector3[childCount];

				velocityBak = new Vector3[childCount];
				angularVelocityBak = new Vector3[childCount];
				massBak = new float[childCount];
				isKinematic = new bool[childCount];

				InitializeTrans( trans, 0 );
			}

			int index;

			// Compute and store joint data

			childCount = ComputeJointCount( transform, 0 );

			if(childCount != 0)
			{
				joints = new Joint[childCount];

				jointBodyBak = new Rigidbody[childCount];
				jointBreakForceBak = new float[childCount];

				jointMatMgrDict = new int[childCount];
				jointIsStructural = new bool[childCount];
				joint2Canopy = new int[childCount];

				int jointMatCount = 0;
				Renderer rend = null;

				jointHitPoints = new float[childCount];

				InitializeJoint( trans, 0 );

				// Non-structural joints get a highlight material manager only when this shader is
				// found.
				Shader hlShader = Shader.Find( "viking/fx/Highlight" );

				// Compute damage behaviour info

				for(index = 0; index < childCount; index++)
				{
					// Defaults before VehicleChunkData overrides: structural, 25 hit points, no
					// material manager, no canopy.
					jointIsStructural[index] = true;

					jointHitPoints[index] = defJointHitPoints;

					jointMatMgrDict[index] = -1;

					joint2Canopy[index] = -1;

					VehicleChunkData data = (VehicleChunkData)joints[index].gameObject.GetComponent( typeof( VehicleChunkData ) );

					if(data)
					{
						jointIsStructural[index] = data.isStructural;

						if(!jointIsStructural[index] && hlShader != null)
						{
							rend = (Renderer)joints[index].gameObject.GetComponent( typeof( Renderer ) );

							// With no Renderer on the joint object, the first SkinnedMeshRenderer
							// under its parent is used instead.
							if(rend == null && joints[index].transform.parent != null)
								rend = joints[index].transform.parent.GetComponentInChildren( typeof( SkinnedMeshRenderer ) ) as Renderer;

							if(rend)
								jointMatMgrDict[index] = jointMatCount++;
						}

						jointHitPoints[index] = data.hitPoints;
						// Removed after reading, so the chunk data is used once per vehicle.
						Destroy( data );
					}
				}

				// The first pass only numbered the managers. Sizing the array afterwards makes its
				// length exactly the number of joints that got an index.
				jointMatMgr = new MaterialFadeMgr[jointMatCount];

				for(index = 0; index < childCount; index++)
				{
					int jointMgrIndex = jointMatMgrDict[index];

					if(jointMgrIndex >= 0)
					{
						rend = (Renderer)joints[index].gameObject.GetComponent( typeof( Renderer ) );

						if(rend == null && joints[index].transform.parent != null)
							rend = joints[index].transform.parent.GetComponentInChildren( typeof( SkinnedMeshRenderer ) ) as Renderer;

						jointMatMgr[jointMgrIndex] = new MaterialFadeMgr( rend, false );
						jointMatMgr[jointMgrIndex].BackupMaterials( hlShader );
						jointMatMgr[jointMgrIndex].matOffset = 1;

					}
				}
			}

			// Compute wheel info
			Transform wheelTrans = null;

			int c = 0;

			// Looks for "Wheel_01", "Wheel_02" and so on up to maxVehicleWheels, stopping at the
			// first missing number. Example: Wheel_01 and Wheel_02 present but Wheel_03 missing
			// gives two wheels even if Wheel_04 exists.
			for(index = 0; index < maxVehicleWheels; index++)
			{
				int id = index + 1;

				if(!trans.FindChild( id < 10 ? "Wheel_0" + id : "Wheel_" + id ))
				{
					break;
				}
				c++;
			}

			if(c > 0)
			{
				wheel = new Rigidbody[c];
				wheelJoint = new HingeJoint[c];

				for(index = 0; index < c; index++)
				{
					int id = index + 1;

					wheelTrans = trans.FindChild( id < 10 ? "Wheel_0" + id : "Wheel_" + id );

					if(wheelTrans)
					{
						wheel[index] = wheelTrans.rigidbody;
						wheelJoint[index] = wheelTrans.gameObject.GetComponent( typeof( HingeJoint ) ) as HingeJoint;
					}
				}
			} else
			{
				// Fallback naming when no numbered wheels exist: up to two wheels, front first,
				// then back.
				if(trans.FindChild( "Wheel_F" ))
					c++;
				if(trans.FindChild( "Wheel_B" ))
					c++;

				if(c > 0)
				{
					wheel = new Rigidbody[c];
					wheelJoint = new HingeJoint[c];

					c = 0;
					wheelTrans = trans.FindChild( "Wheel_F" );

					if(wheelTrans)
					{
						wheel[c] = wheelTrans.rigidbody;
						wheelJoint[c] = wheelTrans.gameObject.GetComponent( typeof( HingeJoint ) ) as HingeJoint;

						c++;
					}

					wheelTrans = trans.FindChild( "Wheel_B" );

					if(wheelTrans)
					{
						wheel[c] = wheelTrans.rigidbody;
						wheelJoint[c] = wheelTrans.gameObject.GetComponent( typeof( HingeJoint ) ) as HingeJoint;

						c++;
					}
				}
			}

			// Compute warrior info

			c = ComputeWarriorCount( trans, 0 );

			if(c > 0)
			{
				vikings = new Viking[c];
				initPos = new Transform[c];

				InitializeWarrior( trans, 0 );
			}

			// Compute canopy info

			c = ComputeCanopyCount( trans, 0 );

			if(c > 0)
			{
				canopyRoot = new Transform[c];

				InitializeCanopy( trans, 0 );
			}

			// Compute catapult info

			c = ComputeCatapultCount( trans, 0 );

			if(c > 0)
			{
				catapult = new HingeJoint[c];
				catapultRockAnchor = new Transform[c];
				catapultRock = new Rock[c];
				catapultState = new CatapultState[c];
				catapultRefForward = new Vector3[c];
			
				catapultWaitTime = new float[c];

				InitializeCatapult( trans, 0 );

				// Each spoon starts waiting for range (or idle when its HingeJoint is missing) and
				// records its rest forward for the release angle.
				for(index = 0; index < c; index++)
				{
					// Initialize catapults things
					StartCatapultWaitForRange( index );

					if(catapult[index])
						catapultRefForward[index] = catapult[index].transform.forward;
				}
			}

			// Place the vehicle on the floor at the first wheel

			if(wheelJoint.Length != 0)
			{
				// Moves the vehicle to the first wheel's x at the floor height there plus 0.5.
				// Floor heights are sampled for every wheel, but only the first is used.
				Vector2[] wheelPos = new Vector2[wheelJoint.Length];

				for(index = 0; index < wheelJoint.Length; index++)
				{
					wheelPos[index].x = wheelJoint[index].transform.position.x;
					wheelPos[index].y = SceneDefs.instance.GetFloorHeight( wheelPos[index].x );
				}

				trans.position = new Vector3( wheelPos[0].x, wheelPos[0].y + 0.5f, trans.position.z );
			}

			// Initialize pusher
			if(pusherChar)
				OnCharPush( pusherChar );

			ClasifyAnchors();

			OnInitVehicle();
		}

		// Compute size
		if(!skin)
			skin = (SkinnedMeshRenderer)GetComponentInChildren( typeof( SkinnedMeshRenderer ) );

		ComputeBounds();

		// Written as !(>= 0) so any negative, unset value is replaced by the bounds half-width.
		if(!(pushOffset >= 0))
			pushOffset = bounds.extents.x;
	}

	public virtual void ComputeBounds()
	{
		// Starts from a zero-size box at the root and grows it over every child collider except
		// those tagged "group" or "microlabel". An empty root box still adds the root position to
		// the bounds.
		Transform _trans = !_root ? transform : _root.transform;

		bounds = new Bounds( _trans.position, Vector3.zero );

		Component[] colliders = GetComponentsInChildren( typeof( Collider ) );
		Collider col;
		foreach( Component component in colliders )
		{
			col = component as Collider;

			if(col.tag != "group" && col.tag != "microlabel")
				bounds.Encapsulate( col.bounds );
		}
	}

	public virtual float ComputeDistance( Vector3 pos )
	{
		// Returns a squared distance, so callers must compare it against squared ranges.
		return bounds == null ? ((!_root ? transform.position : _root.transform.position) - pos).sqrMagnitude : bounds.SqrDistance( pos );
	}

	public virtual void OnInitVehicle()
	{
	}

	public virtual Viking GetViking( int i )
	{
		return vikings[i];
	}
	
	/// <summary>
	/// Gives this vehicle newSlot, then its crew the following vikingCount slots, and the pusher
	/// the slot after. Example: newSlot 5, 3 crew, pusher present: 5+3=8, the pusher gets 9, and 8
	/// is returned. Nothing changes when newSlot equals the current slot, and newSlot is returned
	/// as given.
	/// </summary>
	public virtual int SetSlot( int newSlot )
	{
		if(newSlot != slot)
		{
			slot = newSlot;

			newSlot += vikingCount;

			if(pusherChar != null)
			{
				newSlot++;
				pusherChar.SetSlot( newSlot-- );
			}
		}

		return newSlot;
	}

	public virtual int GetSlotCount()
	{
		// Example: 3 crew with no pusher gives 3+1+1 = 5; with a pusher it gives 4.
		return vikingCount + 1 + (pusherChar == null ? 1 : 0);
	}

	public virtual void AddViking( Viking viking )
	{
		// Extra vikings beyond the seat count are ignored silently.
		if(vikingCount >= vikings.Length) return;

		vikings[vikingCount] = viking;

		// The seat index and seat transform go to the viking, which RemoveViking later reads back
		// as vehicleIndex.
		viking.SetVehicle( this, vikingCount, initPos[vikingCount] );

		viking.StartVehicleIdle();

		vikingCount++;
	}

	public virtual void RemoveViking( Viking viking )
	{
		// Fills the gap by moving the last occupied seat's viking into the freed index, keeping
		// occupied seats contiguous. Example: crew at 0,1,2, removing 0 moves viking 2 into slot
		// 0. The moved viking gets the new index but keeps its old seat transform. AllDead fires
		// when the last one leaves.
		if(viking.vehicle == this && viking.vehicleIndex >= 0)
		{
			if(vikingCount > 0)
			{
				Viking lastViking = vikings[vikingCount - 1];

				vikings[viking.vehicleIndex] = lastViking;

				lastViking.vehicleIndex = viking.vehicleIndex;
				vikingCount--;

				if(vikingCount <= 0)
					AllDead();
			}

			viking.vehicleIndex = -1;
			viking.vehicle = null;
		}
	}

	public virtual void AllDead()
	{
	}


	/// <summary>
	/// Breaks every descendant that has exactly one HingeJoint by setting its break force to 0, and
	/// removes that joint from joints so it no longer takes damage. All colliders on descendants
	/// are disabled so the falling pieces stop colliding.
	/// </summary>
	public virtual void BreakCanopy( Transform _trans )
	{
		for(int i = _trans.childCount - 1; i >= 0; i--)
		{
			Transform child = _trans.GetChild( i );

			Component[] components = child.gameObject.GetComponents( typeof( HingeJoint ) );

			if(components.Length == 1)
			{
				Joint joint = components[0] as Joint;

				joint.breakForce = 0;

				for(int j = 0; j < joints.Length; j++)
					if(joints[j] == joint) joints[j] = null;
			}

			components = child.gameObject.GetComponents( typeof( Collider ) );

			for(int j = 0; j < components.Length; j++)
			{
				Collider col = components[j] as Collider;

				col.enabled = false;
			}

			BreakCanopy( child );
		}
	}

	public virtual void BreakJoint( int jointIndex )
	{
		// A joint that belongs to a canopy brings down the whole canopy, once; the root is nulled
		// so later hits do nothing.
		int canopyIndex = joint2Canopy[jointIndex];

		if(canopyRoot != null && canopyIndex >= 0)
		{
			if(canopyRoot[canopyIndex] != null)
			{
				BreakCanopy( canopyRoot[canopyIndex] );
				canopyRoot[canopyIndex] = null;
			}
		} else
		{
			Joint joint = joints[jointIndex];

			// Break force 0 makes the physics engine break the joint on the next step.
			joints[jointIndex].breakForce = 0;

			if(catapult != null)
			{
				for(int i = 0; i < catapult.Length; i++)
				{
					// Follows each spoon's connectedBody chain through up to eight joints. If the
					// chain passes through the body of the broken joint, that spoon has lost its
					// support and goes idle.
					Joint jCatapult = catapult[i];

					if(jCatapult)
					{
						Rigidbody connectedBody = jCatapult.connectedBody;

						// Check catapult ref reference
						for(int k = 8; connectedBody && connectedBody != _root && k > 0; k--)
						{
							if(connectedBody == joint.rigidbody)
							{
								StartCatapultIdle( i );
								break;
							}

							Joint jChild = (Joint)connectedBody.gameObject.GetComponent( typeof( Joint ) );

							if(jChild)
								connectedBody = jChild.connectedBody;
							else break;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Indestructible vehicles ignore the hit entirely, with no highlight. Otherwise it flashes the
	/// body and returns true once hitPoints reach zero or below, leaving the destroy call to the
	/// caller.
	/// </summary>
	public virtual bool StructuralDamage( float damage )
	{
		if( indestructible )
		{
			return false;
		}

		matMgr.StartHighlight();

		hitPoints -= damage;

		return hitPoints <= 0;
	}

	public virtual void OnJointMatMgrEnd( object data )
	{
		// Called when a joint highlight ends, with the joint's renderer as data. The renderer is
		// hidden again.
		Renderer renderer = data as Renderer;

		if(renderer)
			renderer.enabled = false;
	}


	public virtual void HighlightJoint( int jointIndex )
	{
		// Only joints that got a material manager in Initialize highlight. The renderer is shown
		// first so the highlight is visible.
		int matMgrIndex = jointMatMgrDict[jointIndex];

		if(matMgrIndex >= 0)
		{
			jointMatMgr[matMgrIndex].render.enabled = true;
			jointMatMgr[matMgrIndex].StartHighlight( OnJointMatMgrEnd, jointMatMgr[matMgrIndex].render, Color.white );
		}
	}

	// Structural != shield
	public virtual bool IsStructural( Transform hitTrans )
	{
		// The root body is structural. A broken joint (nulled in joints) or an unknown object
		// counts as not structural.
		if(hitTrans == _root) return true;

		Joint joint = (Joint)hitTrans.gameObject.GetComponent( typeof( Joint ) );
		int jointIndex = FindJoint( joint );

		return jointIndex >= 0 && joints[jointIndex] && jointIsStructural[jointIndex];
	}

	public virtual bool UpdateDamage( float damage, Transform hitTrans, bool playSound )
	{
		// Zero or negative damage has no effect and never destroys.
		if(damage <= 0)
		{
			return false;
		}

		// Root and structural-joint hits damage the whole vehicle and can destroy it. Shield hits
		// only wear down that joint and always return false. Hits on objects that are not tracked
		// joints do nothing.
		if(hitTrans == _root)
		{
			if(playSound)
				AudioMgr.instance.PlayArrowImpactThud( trans.position.x );

			return StructuralDamage( damage );
		} else
		{
			// Check if hitTrans is a joint

			Joint joint = (Joint)hitTrans.gameObject.GetComponent( typeof( Joint ) );
			int jointIndex = FindJoint( joint );

			if(jointIndex >= 0 && joints[jointIndex])
			{

				if(jointIsStructural[jointIndex]) // Structural
				{
					if(playSound)
						AudioMgr.instance.PlayArrowImpactThud( trans.position.x );

					return StructuralDamage( damage );
				} else // Non structural (shield!)
				{
					if(playSound)
						AudioMgr.instance.PlayArrowImpactShield( trans.position.x );

					HighlightJoint( jointIndex );

					jointHitPoints[jointIndex] -= damage;

					if(jointHitPoints[jointIndex] <= 0)
						BreakJoint( jointIndex );
				}
			}

			return false; // Shield is breakable, but the vehicle shouldn't die when they break
		}
	}

	public virtual void OnRockHit( Rock rock, Transform hitTrans )
	{
		// Counted before the speed check, so slow rocks also count toward the knocked-down stat.
		rockHitCount++;

		bool isAttacking;

		// A Pig decides for itself whether it attacks. Other rocks attack only when faster than
		// slowRockSpeed, e.g. 1.5 does and 1.0 does not.
		Pig pig = rock as Pig;
		if(pig)
			isAttacking = pig.Attacking();
		else
		{
			Rigidbody body = rock.rigidbody;
			isAttacking = body.velocity.magnitude > slowRockSpeed;
		}

		if(isAttacking)
		{
			// Rock damage is the base rock damage times the rock's own multiplier. A hit that does
			// not destroy still shakes, and may drop, the crew.
			if(UpdateDamage( ConstData.instance.warMachineRockBaseDamage * rock.VehicleDamageMultiplier(), hitTrans, false ))
				OnVehicleDestroy( rock.rigidbody.velocity );
			else if(vikingCount > 0)
				StartCoroutine( DamageVikings() );
		} else
			rock.Explode( false );
	}

	public virtual void OnArrowHit( Arrow arrow, RaycastHit hit )
	{
		// An arrowproof vehicle takes no force or damage, and the arrow still ricochets below.
		if(arrowProof)
			AudioMgr.instance.PlayArrowImpactShield( !_root ? trans.position.x : _root.position.x );
		else
		{
			if(hit.transform && hit.transform.rigidbody)
			{
				// Barricades get ten times the arrow push force.
				switch( vehicleType )
				{
					default:
						hit.transform.rigidbody.AddForce( arrow.velocity.normalized * ConstData.instance.arrowVel2Force );
						break;
					case VikingSpawnPoint.VehicleType.BARRICADE:
						hit.transform.rigidbody.AddForce( arrow.velocity.normalized * ConstData.instance.arrowVel2Force * 10 );
						break;
				}

			}

			if(UpdateDamage( ConstData.instance.warMachineArrowBaseDamage * arrow.arrowDamageMult, hit.transform, true ))
				OnVehicleDestroy( arrow.velocity );
		}

		// Every arrow that reaches here ricochets off the hit point, whether or not it did damage.
		if(arrow != null)
			arrow.StartRicochet( hit.point, hit.point, true );
	}

	/// <summary>
	/// Runs once per destruction and in order: stop projectile collisions and sound, free bulwark
	/// and obstacles, unlock, fling crew, drop canopies, break every remaining joint, release the
	/// pusher, mark dead and unregister, idle catapults, award points, drop threat, explode rocks
	/// and remove damage volumes, then schedule removal.
	/// </summary>
	public virtual void OnVehicleDestroy( Vector2 impactDir )
	{
		EnableProjectileCollision( false );
		StopLoop();

		AudioMgr.instance.PlayClip( category2DestroySound[(int)vehicleCategory], !_root ? trans.position.x : _root.position.x );

		DestroyBulwark();
		DestroyObstacle();

		LockPos( false );

		if(killCrewOnDestroy)
		{
			Vector2 vec = new Vector2();
			// Crew are always thrown toward negative x. Example: impact (3, 1) gives (-6, 1), and
			// KillVikings then randomizes each viking's copy.
			vec.x = -Mathf.Abs( impactDir.x * 2.0f );
			vec.y = impactDir.y;
			// Defensive velocity
			KillVikings( vec );
		}

		// Drop all canopies
		if(canopyRoot != null)
		{
			for(int i = 0; i < canopyRoot.Length; i++)
			{
				if(canopyRoot[i] != null)
				{
					BreakCanopy( canopyRoot[i] );
					canopyRoot[i] = null;
				}
			}
		}

		// With break force 0 on every remaining joint, the whole structure falls apart on the next
		// physics step.
		for(int i = 0; i < joints.Length; i++)
		{
			if(joints[i])
				joints[i].breakForce = 0;
		}

		if(pusherChar)
		{
			pusherChar.OnVehiclePushDestroyed();
			pusherChar = null;
		}

		alive = false;

		if(VikingSpawnPoint.instance && vehicleIndex >= 0)
			VikingSpawnPoint.instance.RemoveVehicle( this, vehicleType );

		vehicleState = VehicleState.DESTROYED;

		if(catapult != null)
			StartCatapultIdle();

		GlobalObj.instance.AddCharPoints( GetPoints() );

		if(threatLevel > 0 && SceneDefs.instance)
		{
			SceneDefs.instance.RemoveThreat( threatLevel );
			threatLevel = 0;
		}

		ExplodeRocks();
		DestroyDamageVol();

		OnDestroyed();
	}

	public virtual void OnDestroyed()
	{
		// Removal is delayed 2.5 s so the wreck stays visible, then FadeKill fades it before
		// DoKill.
		float kill_time = 2.5f;
		Invoke( "FadeKill", kill_time );

		// Barricades count only toward barricade stats. Other vehicles count toward the total and,
		// unless their category is COUNT, their category stat.
		if(vehicleType == VikingSpawnPoint.VehicleType.BARRICADE)
			SaveData.instance.CurrentProfile().AddStat( (int)Profile.Stat.BARRICADES_DESTROYED, 1 );
		else
		{
			SaveData.instance.CurrentProfile().AddStat( (int)Profile.Stat.VEHICLES_DESTROYED, 1 );

			if(vehicleCategory != VehicleCategory.COUNT)
				SaveData.instance.CurrentProfile().AddStat( (int)vehicleCategoryStat[(int)vehicleCategory], 1 );
		}
	}

	public virtual void FadeKill()
	{
		matMgr.StartFadeOut();
		// The object is removed only after the material fade has had its full time.
		Invoke( "DoKill", MaterialFadeMgr.fadeOutTime );
	}

	public virtual void DoKill()
	{
		Util.DestroyOffspring( gameObject );
	}

	public virtual void KillVikings( Vector2 impactDir )
	{
		// Only living crew are flung. Each gets x scaled by 0.8–1.2 and 1.5–5.5 added to y.
		// Example: (-6, 1) can become (-5.4, 4).
		for(int i = vikingCount - 1; i >= 0; i--)
			if(vikings[i].IsAlive())
			{
				vikings[i].ExitVehicle();
				vikings[i].StartDeadFly( new Vector2( impactDir.x * Random.Range( 0.8f, 1.2f ), impactDir.y + Random.Range( 1.5f, 5.5f ) ) );
				vikings[i].StartDeadCommon();
			}
	}

	public virtual void DropViking( int dropIndex )
	{
		Vector2 scale = new Vector2();

		// Scaling both jump components by -1 reverses the jump direction the viking chose in
		// StartJumping.
		scale.x = scale.y = -1.0f;

		DropViking( dropIndex, scale );
	}

	public virtual void DropViking( int dropIndex, Vector2 jumpVelScale )
	{
		// The viking is set upright before jumping so the jump starts vertical. Its jump velocity
		// is scaled by component after StartJumping sets it and before the viking leaves the
		// vehicle.
		if(vikings[dropIndex].IsAlive())
		{
			vikings[dropIndex].trans.up = Vector3.up;

			vikings[dropIndex].StartJumping( true );

			vikings[dropIndex].jumpVel.x *= jumpVelScale.x;
			vikings[dropIndex].jumpVel.y *= jumpVelScale.y;

			vikings[dropIndex].ExitVehicle();
		}
	}

	public virtual IEnumerator DropAllVikings( Vector2 jumpVel )
	{
		// Drops the crew one at a time, 0.1 s apart, last seat first, so earlier seats are not
		// reshuffled by the swap-with-last in RemoveViking.
		if(vikingCount <= 0) yield break;

		for(int i = vikingCount - 1; i >= 0; i--)
		{
			DropViking( i, jumpVel );
			yield return new WaitForSeconds( 0.1f );
		}
	}

	public virtual IEnumerator DropAllRangeVikings()
	{
		if(vikingCount <= 0) yield break;

		// Only living ranged crew members are dropped, 0.25 s apart, each with the reversed
		// default jump.
		for(int i = vikingCount - 1; i >= 0; i--)
		{
			if(vikings[i] != null && vikings[i].IsAlive() && vikings[i].vikingType == VikingSpawnPoint.VikingType.RANGE_WARRIOR)
			{
				DropViking( i );
				yield return new WaitForSeconds( 0.25f );
			}
		}
	}

	public virtual IEnumerator DamageVikings()
	{
		if(vikingCount > 0)
		{
			// With two or more crew, every fifth call drops one at random. dropHitCount goes 4, 3,
			// 2, 1, 0 on calls one to four, and on the fifth it is already 0, so the drop happens
			// and the counter resets.
			if(canDropCrew && vikingCount > 1)
			{
				if(dropHitCount <= 0)
				{
					dropHitCount = 4;

					int dropIndex = Random.Range( 0, vikingCount );

					DropViking( dropIndex );
				} else dropHitCount--;
			}

			// Plays the impact reaction on each living crew member, staggered by 0.033 s.
			for(int i = vikingCount - 1; i >= 0; i--)
				if(vikings[i].IsAlive())
				{
					vikings[i].PlaySecondaryAnim( "AssaultTower_Impact", 0.1f );
					yield return new WaitForSeconds( 0.033f );
				}
		}
	}

	//Returns null if we didn't find the parent
	public static Vehicle GetVehicleComponentInAncestors(GameObject obj)
	{
		// Returns the first Vehicle found on obj or any ancestor, checking obj itself first.
		GameObject curObj = obj;
		Vehicle ret = null;
		while(true)
		{
			ret = (Vehicle) curObj.GetComponent (typeof(Vehicle));
			if (ret)
			{
				return ret;
			}
			else if (!curObj.transform.parent)
			{
				return null;
			}
			else
			{
				curObj = curObj.transform.parent.gameObject;
			}
		}
	}

	public virtual void SetKinematic( bool b )
	{
		// Applies to every rigidbody found in Initialize, wheels and spoons included.
		for(int i = 0; i < mobileParts.Length; i++)
			mobileParts[i].isKinematic = b;
	}

	protected virtual void PlayLoop( SoundType type )
	{
		// Only one move loop plays at a time. Further calls do nothing until StopLoop clears
		// loopIndex.
		if(loopIndex < 0)
			loopIndex = AudioMgr.instance.PlayLoop( type, _root );
	}

	protected virtual void StopLoop()
	{
		if(loopIndex >= 0)
		{
			if(AudioMgr.instance != null)
				AudioMgr.instance.StopLoop( loopIndex );

			loopIndex = -1;
		}
	}

	public virtual void SetWheelSpeed( float speed )
	{
		// A destroyed vehicle ignores speed changes, and a repeated speed also does nothing. A
		// nonzero speed turns motors on with that target velocity; zero sets the velocity to 0 and
		// turns motors off. The motor struct is copied out, changed and written back, since
		// JointMotor is a value type.
		if(vehicleState == VehicleState.DESTROYED || wheelJoint.Length <= 0) return;

		if(speed != currentWheelSpeed)
		{
			currentWheelSpeed = speed;

			if(speed != 0)
			{
				PlayLoop( moveSoundType[(int)vehicleCategory] );

				for(int i = 0; i < wheelJoint.Length; i++)
					if(wheelJoint[i])
					{
						wheelJoint[i].useMotor = true;
						JointMotor motor = wheelJoint[i].motor;

						motor.targetVelocity = speed;

						wheelJoint[i].motor = motor;
					}
			} else
			{
				StopLoop();

				for(int i = 0; i < wheelJoint.Length; i++)
					if(wheelJoint[i])
					{
						int zero = 0;

						JointMotor motor = wheelJoint[i].motor;

						motor.targetVelocity = zero;

						wheelJoint[i].motor = motor;
						wheelJoint[i].useMotor = false;
					}
			}
		}
	}

	public virtual void LockPos( bool b )
	{
		// Locking adds a zero-length spring from the root to its current place in the world, and
		// unlocking removes it.
		if(b)
			CreateAnchor();
		else DestroyAnchor();
	}

	public virtual void CreateAnchor()
	{
		if(_root && !anchor)
		{
			// With no connected body, the spring pulls the root back toward where it was when the
			// joint was added. A distance of 0 keeps it there with spring strength 30.
			anchor = (SpringJoint)_root.gameObject.AddComponent( typeof( SpringJoint ) ) as SpringJoint;

			anchor.spring = 30.0f;
			anchor.minDistance = 0;
			anchor.maxDistance = 0;
		}
	}

	public virtual void DestroyAnchor()
	{
		if(anchor)
		{
			Destroy( anchor );

			anchor = null;
		}
	}

	public virtual bool IsAnchored()
	{
		return anchor != null;
	}

	public virtual bool IsAlive()
	{
		return alive;
	}

	public virtual Transform GetRootTrans()
	{
		return _root ? _root : trans;
	}

	public virtual float GetRightmostPos()
	{
		// Adds the bounds half-width to the root's current x. The bounds are measured once in
		// Initialize, so this follows the root as it moves.
		return GetRootTrans().position.x + bounds.extents.x;
	}

	public virtual void VehicleMatUpdate()
	{
		int i;

		// Advances the body fade or highlight and every joint highlight by one frame.
		matMgr.Update();

		for(i = 0; i < jointMatMgr.Length; i++)
			jointMatMgr[i].Update();
	}

	public virtual void UpdateVehicleState()
	{
		VehicleMatUpdate();
		VehicleBulwarkUpdate();

		// Barricades skip crew updates and the balance check, so they never tip over.
		if(vehicleType != VikingSpawnPoint.VehicleType.BARRICADE)
		{

			UpdateCrew();

			switch( vehicleState )
			{
				case VehicleState.BALANCED:
					{
						UpdateBalanced();
						break;
					}
				case VehicleState.UNBALANCED:
					{
						UpdateUnbalanced();
						break;
					}
			}
		}
	}

	public virtual void LateUpdateVehicleState()
	{
		// Catapult states run in LateUpdate, after the balance and crew work done in Update.
		if(catapult != null)
			UpdateCatapult();
	}

	public virtual bool IsBalanced()
	{
		return vehicleState == VehicleState.BALANCED;
	}

	public virtual void UpdateMoveToTarget()
	{
		// Only a pushed, balanced vehicle can arrive. Arrival releases its bulwark vikings.
		if(_root == null) return; // Vehicle is gone

		UpdatePusher();

		if(pusherChar)
			if(moveTargetPoint - _root.position.x <= 0 && IsBalanced())
				OnTargetArrived();
	}


	public virtual void OnTargetArrived()
	{
		ReleaseBulwarkVikings();
	}

	public virtual float CheckUnbalanceAngle()
	{
		// Dots the floor normal under the root with the chosen root axis. 1 means upright.
		// Example: a root up axis 60 degrees from the normal gives 0.5, below 0.6 so unbalanced,
		// but above 0.47 so not yet dropped. Off the sampled floor, 1 is returned.
		Vector2 wPos = _root.position;
		int i = SceneDefs.instance.GetFloorIndex( wPos.x );

		if(i >= 0 && i < SceneDefs.instance.groundHeightSampleCount - 1)
		{
			GroundHit floorHit = SceneDefs.instance.GetFloorHit( wPos.x, i );

			Vector2 axis = new Vector2();

			switch( unbalanceAxis )
			{
				case VehicleAxis.X_AXIS:
					axis = _root.right;
					break;
				case VehicleAxis.Y_AXIS:
					axis = _root.up;
					break;
				case VehicleAxis.Z_AXIS:
					axis = _root.forward;
					break;
			}

			return Vector2.Dot( floorHit.normal, axis );
		}

		return 1;
	}

	public virtual bool CheckUnbalanced()
	{
		if(_root == null) // Catapult is gone
			return false;

		float angle = CheckUnbalanceAngle();

		return angle < vehicleUnbalanceAngle;
	}

	public virtual void StartUnbalanced()
	{
		// Saves the old state, tells the pusher to wait and idles catapults so nothing fires while
		// tipping.
		if(vehicleState != VehicleState.UNBALANCED)
		{
			prevVehicleState = vehicleState;

			if(pusherChar)
				pusherChar.OnVehiclePushWait();

			vehicleState = VehicleState.UNBALANCED;

			if(_root)
				AudioMgr.instance.PlayClip( SoundType.VEHICLE_UNBALANCED, _root.position.x );

			if(catapult != null)
				StartCatapultIdle();
		}
	}

	public virtual void UpdateBalanced()
	{
		if(CheckUnbalanced())
			StartUnbalanced();
	}

	public virtual void UpdateUnbalanced()
	{
		// Between 0.47 and 0.9 the vehicle stays unbalanced. This gap stops it flipping back and
		// forth around a single threshold.
		float angle = CheckUnbalanceAngle();

		if(angle > vehicleBalancedAngle)
			OnBalanced();
		else if(angle < vehicleUnbalanceDropAngle)
			OnUnbalanceDropStart();
	}

	public virtual void OnBalanced()
	{
		// Balance restored: the pusher resumes and catapults choose their state again.
		vehicleState = VehicleState.BALANCED;

		if(pusherChar)
			pusherChar.OnVehiclePushResume();

		CatapultDecide();
	}

	public virtual void OnUnbalanceDropStart()
	{
		// Drop all vikings on other side to prevent clipping
		for(int i = vikingCount - 1; i >= 0; i--)
			if(vikings[i].IsAlive())
				vikings[i].OnVehicleUnablanceDrop( -_root.right * 5.0f );

		// Stop viking pushing
		if(pusherChar)
		{
			pusherChar.OnVehiclePushDestroyed();
			pusherChar = null;
		}

		// Only tipping after at least one rock hit fires the knocked-down event, and the stat is
		// added only when exactly one rock caused it.
		if(rockHitCount > 0)
		{
			Vector3 eventPos = !_root ? trans.position : _root.position;
			GlobalObj.instance.SpecialEvent( SpecialEventType.VEHICLE_KNOCKED_DOWN_EVENT, eventPos );

			if(rockHitCount == 1)
				SaveData.instance.CurrentProfile().AddStat( (int)Profile.Stat.VEHICLE_KNOCKED_DOWN, 1 );
		}

		// Tipping past the drop angle destroys the vehicle, with the impact along the root's
		// negative right axis.
		OnVehicleDestroy( -_root.right );
	}

	public virtual void OnStopVikingPush()
	{
		// Set wheel speed to zero
		SetWheelSpeed( 0 );
	}

	public virtual void Update()
	{
		UpdateVehicleState();
	}

	public virtual void LateUpdate()
	{
		LateUpdateVehicleState();
	}


	public virtual void OnCharPush( Character character )
	{
		// A null character only clears the pusher. Otherwise the vehicle is unlocked, made fully
		// dynamic and driven at pushWheelSpeed.
		pusherChar = character;

		if(pusherChar)
		{
			LockPos( false );
			SetKinematic( false );
			SetWheelSpeed( pushWheelSpeed );
		}
	}

	public virtual void OnCharPushStop()
	{
		// Stopping the push halts the wheels and lets the sheltering vikings go.
		if(pusherChar)
		{
			pusherChar = null;
			SetWheelSpeed( 0 );
			ReleaseBulwarkVikings();
		}
	}


	public virtual Character UpdatePusher()
	{
		// Check if we have a viking pushing the performer
		if(pusherChar == null && vehicleState == VehicleState.BALANCED)
		{
			Character character = FindPusher();

			if(character)
				character.SetPushVehicle( this );
		}

		return null;
	}

	/// <summary>
	/// Scans collision sectors from the one holding the root's x toward lower indexes, up to
	/// pushOffset / sectorWidth + 1 sectors. Example: pushOffset 3 and width 2 give 2 sectors. The
	/// scan stops after the first sector with any free, able character, and returns one only if it
	/// lies within pushOffset in x.
	/// </summary>
	public virtual Character FindPusher()
	{
		if(!ColSphereMgr.instance) return null;

		Character pusher = null;

		int j;
		int i;

		float x = GetRootTrans().position.x;

		ColSphereMgr.ColSphereLayer layer = ColSphereMgr.instance.colLayer[0];

		int sectorCount = layer.sectors.Length;
		if(sectorCount <= 0) return null;

		int sectorIndex = (int)layer.Pos2SectorIndex( x );

		if(sectorIndex < 0) return null;

		int range = (int)(pushOffset / layer.sectorWidth + 1);

		bool found = false;

		for(j = 0; j < range; j++)
		{
			for(i = layer.sectors[sectorIndex].sphereCount - 1; i >= 0; i--)
			{
				ColObject item = layer.sphereArray[layer.sectors[sectorIndex].objIndex[i]].obj;

				pusher = item.gameObject.GetComponent( typeof( Character ) ) as Character;

				if(pusher != null && pusher.pushVehicle == null && pusher && pusher.CanPush( pusherType ))
				{
					found = true;

					if(Mathf.Abs( x - pusher.trans.position.x ) < pushOffset)
					{
						return pusher;
					}
				}
			}

			sectorIndex--;

			if(found || sectorIndex < 0)
				break;
		}

		return null;
	}

	public virtual void StartVehicleIdle( Viking viking )
	{
		// Seat type picks the idle: hanging, running or standing. A random start time keeps crew
		// animations out of step.
		if(IsHanging( viking.vehicleIndex ))
		{
			viking.CrossFade( "AssaultTower_Idle", 0 );
			viking.currentMainAnimState.time = Random.Range( 0, viking.anim["AssaultTower_Idle"].clip.length );
		} else if(IsRunning( viking.vehicleIndex ))
		{
			viking.CrossFade( "Run", 0 );
			viking.currentMainAnimState.time = Random.Range( 0, viking.anim["Run"].clip.length );
		} else
		{
			// Either structure or machine
			viking.CrossFade( "Attack_01_Idle", 0 );
			viking.currentMainAnimState.time = Random.Range( 0, viking.anim["Attack_01_Idle"].clip.length );
		}
	}

	public virtual bool IsHanging( int vehicleIndex )
	{
		// True when the seat has a spring anchor. A vehicle without spring anchors has no hanging
		// seats.
		if(springAnchorIndex == null) return false;

		for(int i = 0; i < springAnchorIndex.Length; i++)
			if(springAnchorIndex[i] == vehicleIndex) return true;
		return false;
	}

	public virtual bool IsRunning( int vehicleIndex )
	{
		// True only for fixed-anchor seats whose anchor name contains "Run".
		if(fixedAnchorIndex == null) return false;

		for(int i = 0; i < fixedAnchorIndex.Length; i++)
			if(fixedAnchorIndex[i] == vehicleIndex) return fixedAnchorRun[i];

		return false;
	}

	public virtual bool IsStanding( int vehicleIndex )
	{
		return !IsHanging( vehicleIndex );
	}

	public virtual void UpdateVehicleIdle( Viking viking )
	{
	}

	public virtual void UpdateCrew()
	{
		// Lock direction for springAnchor
		if(springAnchorIndex != null)
		{
			for(int i = 0; i < springAnchorIndex.Length; i++)
				if(springAnchorRot[i])
				{
					int anchor = springAnchorIndex[i];

					if(anchor < vikingCount)
					{
						Viking viking = vikings[springAnchorIndex[i]];

						if(viking.trans.parent)
							viking.trans.localRotation = springAnchor[i].connectedBody.transform.localRotation;
					}
				}
		}

		// Running seats update the viking's height every frame. Empty seats are skipped by the
		// null check.
		if(fixedAnchorIndex != null)
		{
			for(int i = 0; i < fixedAnchorIndex.Length; i++)
				if(fixedAnchorRun[i] && vikings[fixedAnchorIndex[i]] != null) vikings[fixedAnchorIndex[i]].UpdateCharHeight();
		}
	}

	public virtual int FindJoint( Joint joint )
	{
		// Linear search, returning the first match or -1. Broken canopy joints are null in joints
		// and so are not found.
		for(int i = 0; i < joints.Length; i++)
			if(joints[i] == joint)
				return i;

		return -1;
	}

	public virtual int GetCatapultCount()
	{
		return catapultRockAnchor.Length;
	}

	// Main State
	public virtual void UpdateCatapultMainState()
	{
		switch(catapultMainState)
		{
			// Runs the range checks that move the shared state between waiting and in range.
			// Per-spoon swings are run separately in UpdateCatapult.
			case CatapultMainState.WAIT_FOR_RANGE:
				{
					UpdateCatapultWaitForRange();
					break;
				}
			case CatapultMainState.IN_RANGE:
				{
					UpdateCatapultInRange();
					break;
				}
			case CatapultMainState.IDLE:
				{
					break;
				}
		}
	}

	public virtual bool CatapultEnabled()
	{
		return catapult != null;
	}

	public virtual bool CatapultCanAttack()
	{
		// Only x distance counts. Example: 30 from the fortress is in range, 10 is too near and 50
		// too far.
		float dist = Mathf.Abs( Fortress.instance.GetPos().x - GetRootTrans().position.x );

		return dist < catapultInRangeDist && dist > catapultTooNearDist;
	}

	// Main State Transition
	public virtual void StartCatapultWaitForRange()
	{
		catapultMainState = CatapultMainState.WAIT_FOR_RANGE;

		// Also puts every spoon back to waiting, which turns its motor off, or idle when its joint
		// is missing.
		for(int i = 0; i < catapult.Length; i++)
			StartCatapultWaitForRange( i );
	}


	public virtual void UpdateCatapultWaitForRange()
	{
		if(CatapultCanAttack())
		{
			StartCatapultInRange();
		}
	}

	public virtual void StartCatapultInRange()
	{
		// Entering range asks the crew member in seat 0 to start reloading, which is expected to
		// lead to OnRockReload.
		if(catapult == null)
			StartCatapultIdle();
		else
		{
			catapultMainState = CatapultMainState.IN_RANGE;

			if(vikings.Length > 0 && vikings[0] != null)
				vikings[0].StartReloadVehicle();
		}
	}

	public virtual void UpdateCatapultInRange()
	{
		if(!CatapultCanAttack())
		{
			StartCatapultWaitForRange();
		}
	}

	public virtual void StartCatapultIdle()
	{
		catapultMainState = CatapultMainState.IDLE;

		if(catapult != null)
			for(int i = 0; i < catapult.Length; ++i)
				StartCatapultIdle( i );
	}

	public virtual void CatapultDecide()
	{
		// Only a living vehicle with catapults is in range or waiting. A dead one idles every
		// spoon.
		if(!CatapultEnabled()) return;

		if(alive)
		{
			if(CatapultCanAttack())
				StartCatapultInRange();
			else StartCatapultWaitForRange();
		} else StartCatapultIdle();
	}

	public virtual int UpdateCatapult()
	{
		UpdateCatapultMainState();

		// Per-spoon step: READY counts down toward the swing and ATTACK watches for the release
		// angle. Waiting and idle spoons do nothing here.
		for(int i = 0; i < catapult.Length; i++)
		{
			CatapultState state = catapultState[i];

			if(state == CatapultState.WAIT_FOR_RANGE)
				continue;

			if(state == CatapultState.READY)
			{
				UpdateCatapultReady( i );
			} else if(state == CatapultState.ATTACK)
			{
				UpdateCatapultAttack( i );
			} else if(state == CatapultState.IDLE)
			{
				continue;
			}
		}
		return 0;
	}

	// Machine State Transition
	public virtual void StartCatapultWaitForRange( int i )
	{
		// A spoon whose HingeJoint is gone drops to idle instead.
		if(catapult[i])
		{
			catapultState[i] = CatapultState.WAIT_FOR_RANGE;
			catapult[i].useMotor = false;
		}
		else StartCatapultIdle( i );
	}

	public virtual void StartCatapultIdle( int i )
	{
		catapultState[i] = CatapultState.IDLE;

		if(catapult[i]) catapult[i].useMotor = false;
	}

	public virtual void StartCatapultReady( int i )
	{
		StartCatapultReady( i, 0 );
	}

	/// <summary>
	/// Winds the spoon back with the motor at -200 for catapultMaxWaitTime plus waitOffset seconds.
	/// Example: offset 0.5 gives 2.0 s.
	/// </summary>
	public virtual void StartCatapultReady( int i, float waitOffset )
	{
		if(catapult[i])
		{
			catapultState[i] = CatapultState.READY;
			catapultWaitTime[i] = catapultMaxWaitTime + waitOffset;

			catapult[i].useMotor = true;

			float toTargetVelocity = -200.0f;

			JointMotor motor = catapult[i].motor;

			motor.targetVelocity = toTargetVelocity;

			catapult[i].motor = motor;
		}
		else StartCatapultIdle( i );
	}

	public virtual void OnRockReload( Rock rock, int i )
	{
		// An index outside the rock slots is ignored. A null rock clears the slot without arming
		// the spoon.
		if(catapultRock != null && i < catapultRock.Length)
		{
			catapultRock[i] = rock;

			if(catapultRock[i])
			{
				catapultRock[i].StartFetched( catapultRockAnchor[i] );

				StartCatapultReady( i );
			}
		}
	}

	public virtual void ExplodeRocks()
	{
		// On destruction the held rocks explode instead of being removed quietly.
		if(catapultRock != null)
		{
			for(int i = 0; i < catapultRock.Length; i++)
				if(catapultRock[i])
				{
					catapultRock[i].Explode();
					catapultRock[i] = null;
				}
		}
	}

	public virtual bool CanReloadCatapult( int i )
	{
		// A spoon can reload only while the shared state is in range and its rock slot is empty.
		return CatapultInRange() && catapultRock[i] == null;
	}

	public virtual void DestroyRocks()
	{
		// Teardown path: rocks are asked to remove themselves without exploding.
		if(catapultRock != null)
		{
			for(int i = 0; i < catapultRock.Length; i++)
				if(catapultRock[i])
				{
					catapultRock[i].RequestKill();
					catapultRock[i] = null;
				}
		}
	}


	public virtual void UpdateCatapultReady( int i )
	{
		// The countdown runs on frame time. At 60 fps, 1.5 s takes 90 frames.
		float dt = Time.deltaTime;

		catapultWaitTime[i] -= dt;

		if(catapultWaitTime[i] <= 0)
			StartCatapultAttack( i );
	}

	public virtual void StartCatapultAttack( int i )
	{
		if(catapult[i])
		{
			// Swings forward with the motor at +400. The body is woken so a sleeping spoon reacts
			// to the new motor target.
			catapultState[i] = CatapultState.ATTACK;

			catapult[i].useMotor = true;

			float toTargetVelocity = 400.0f;

			JointMotor motor = catapult[i].motor;

			motor.targetVelocity = toTargetVelocity;

			catapult[i].motor = motor;

			catapult[i].rigidbody.WakeUp();
		}
		else StartCatapultIdle( i );
	}

	public virtual void UpdateCatapultAttack( int i )
	{
		if(catapult[i] != null)
		{
			// Releases the rock once the spoon has turned more than 50 degrees from its rest
			// forward. The spoon stays in ATTACK, and later frames find an empty slot and do
			// nothing.
			float toAngle = Vector3.Angle( catapult[i].transform.forward, catapultRefForward[i] );

			if(toAngle > 50.0f)
				OnCatapultReleaseRock( i );
		}
		else StartCatapultIdle( i );
	}

	public virtual void OnCatapultReleaseRock( int i )
	{
		// Launches the held rock from its current position at the fortress's airborne target and
		// frees the slot for a reload.
		if(catapultRock[i])
		{
			catapultRock[i].StartCatapultAttack( catapultRock[i].trans.position, Fortress.instance.airborneAttackPos );
			catapultRock[i] = null;
		}
	}

	public static void OnBolt( Vehicle vehicle, object data )
	{
		// Dispatch entry point: data that is not BoltData is ignored.
		BoltData boltData = data as BoltData;

		if(boltData != null)
			vehicle.ProcessBolt( boltData );
	}

	public virtual void ProcessBolt( BoltData data )
	{
		// Only vehicles within the bolt radius in x are struck. Each strike point is added to the
		// bolt's target list until it is full.
		Transform baseTrans = !_root ? transform : _root.transform;
		float dist = Mathf.Abs( baseTrans.position.x - data.pos.x );

		if(dist < data.radius)
		{
			if(lightingStrikeTrans != null && lightingStrikeTrans.Length > 0)
			{

				for(int i = 0; i < lightingStrikeTrans.Length; i++)
				{
					if(data.targetCount >= data.target.Length)
					{
						break;
					}

					Transform trans = lightingStrikeTrans[i];

					if(trans == null) trans = baseTrans;

					data.target[data.targetCount++] = trans.position;

					// The strike is split over the strike points. Example: two points give two
					// explosions of radius 5 instead of one of radius 10. Strikes continue to be
					// placed until the target list fills.
					ProcessExplosion( trans.position, 10.0f / lightingStrikeTrans.Length );
				}
			} else
			{
				// Without strike points, one radius-10 explosion hits the root, which is added as
				// a target if there is room.
				ProcessExplosion( baseTrans.position, 10.0f );

				if(data.targetCount < data.target.Length)
				{
					data.target[data.targetCount++] = baseTrans.position;
				}
			}
		}
	}

	public virtual void ProcessExplosion( ExplosionData data )
	{
		ProcessExplosion( data.pos, data.radius );
	}

	/// <summary>
	/// Damage falls off linearly with distance to each part's nearest collider bounds. Across
	/// structural parts only the largest hit is kept and applied to the body once. Other hits go
	/// through UpdateDamage, and the loop stops if one destroys the vehicle. Every part is then
	/// pushed regardless of damage.
	/// </summary>
	public virtual void ProcessExplosion( Vector3 dataPos, float dataRadius )
	{
		// Dmg
		float maxDamage	= Mathf.Min( dataRadius * 10, 500.0f );

		float structureMaxDamage = float.MinValue;

		Vector3 structureImpactDir = Vector3.zero;

		for(int i = 0; i < mobileParts.Length; i++)
			if(mobileParts[i] != null)
			{
				Vector3 closestPoint = Vector3.zero;

				float collideDist = float.MaxValue;

				// Parts without their own collider use the nearest of their child colliders. With
				// none, the distance stays at float.MaxValue and the part takes no damage.
				if(mobileParts[i].collider)
				{
					closestPoint = mobileParts[i].collider.ClosestPointOnBounds( dataPos );

					collideDist = Vector3.Distance( closestPoint, dataPos );
				} else
				{
					Component[] colliderComp = mobileParts[i].gameObject.GetComponentsInChildren( typeof( Collider ) );

					if(colliderComp.Length >= 0)
					{
						for(int j = 0; j < colliderComp.Length; j++)
						{
							Collider collider = colliderComp[j] as Collider;

							if(collider)
							{
								Vector3 closestPointTemp = collider.ClosestPointOnBounds( dataPos );

								float collideDistTemp = Vector3.Distance( closestPointTemp, dataPos );

								if(collideDistTemp < collideDist)
								{
									closestPoint = closestPointTemp;
									collideDist = collideDistTemp;
								}
							}
						}
					}
				}

				// Calc damage

				if(collideDist < dataRadius)
				{
					// Example: radius 10, peak 100, part 4 away: (1 - 0.4) * 100 = 60.
					float damage = (1.0f - Mathf.Clamp01( collideDist / dataRadius )) * maxDamage;

					if(damage > 0)
					{
						// Update max structural damage info
						bool structural = IsStructural( mobileParts[i].transform );

						// A structural part that does not beat the running maximum falls to
						// UpdateDamage, which for a structural joint subtracts from the body right
						// away.
						if(structural && damage > structureMaxDamage)
						{
							structureMaxDamage	= damage;
							structureImpactDir	= closestPoint - dataPos;
						}

						// Apply damage
						else if(UpdateDamage( damage, mobileParts[i].transform, false ))
							break;
					}
				}
			}

		// Damage structure (main body) -- only structural damage!
		if(structureMaxDamage > 0)
		{
			// The strongest structural hit can destroy the vehicle along its impact direction.
			// Otherwise crew take the shake and may drop.
			if(StructuralDamage( structureMaxDamage ))
				OnVehicleDestroy( structureImpactDir.normalized );
			else if(vikingCount > 0)
				StartCoroutine( DamageVikings() );
		}


		// Apply force to all
		for(int i = 0; i < mobileParts.Length; i++)
			if(mobileParts[i] != null)
				mobileParts[i].AddExplosionForce( Mathf.Min( dataRadius * 8, 50.0f ), dataPos, dataRadius );
	}

	public static void OnExplosion( Vehicle vehicle, object data )
	{
		// Dispatch entry point: data that is not ExplosionData is ignored.
		ExplosionData explosionData = data as ExplosionData;

		if(explosionData != null)
			vehicle.ProcessExplosion( explosionData );
	}

	/// <summary>
	/// Same distance falloff as ProcessExplosion, but the peak is the fixed vehicleExplosionDamage
	/// from ConstData, and there is no push and no crew shake.
	/// </summary>
	public virtual void ProcessFlame( ExplosionData data )
	{
		float maxDamage = float.MinValue;
		Vector3 impactDir = Vector3.zero;

		for(int i = 0; i < mobileParts.Length; i++)
			if(mobileParts[i] != null)
			{
				Vector3 closestPoint = Vector3.zero;

				float collideDist = float.MaxValue;

				if(mobileParts[i].collider)
				{
					closestPoint = mobileParts[i].collider.ClosestPointOnBounds( data.pos );

					collideDist = Vector3.Distance( closestPoint, data.pos );
				} else
				{
					Component[] colliders = mobileParts[i].gameObject.GetComponentsInChildren( typeof( Collider ) );

					if(colliders.Length >= 0)
					{
						for(int j = 0; j < colliders.Length; j++)
						{
							Collider collider = colliders[j] as Collider;

							if(collider)
							{
								Vector3 closestPointTemp = collider.ClosestPointOnBounds( data.pos );

								float collideDistTemp = Vector3.Distance( closestPointTemp, data.pos );

								if(collideDistTemp < collideDist)
								{
									closestPoint = closestPointTemp;
									collideDist = collideDistTemp;
								}
							}
						}
					}
				}

				if(collideDist < data.radius)
				{
					float damage = (1.0f - Mathf.Clamp01( collideDist / data.radius )) * ConstData.instance.vehicleExplosionDamage;

					if(damage > 0)
					{
						bool structural = IsStructural( mobileParts[i].transform );

						if(structural && damage > maxDamage)
						{
							maxDamage	= damage;
							impactDir	= closestPoint - data.pos;
						}
						else if(UpdateDamage( damage, mobileParts[i].transform, false ))
							break;
					}
				}
			}

		// Damage structure (main body)
		if(maxDamage > 0)
		{
			if(StructuralDamage( maxDamage ))
				OnVehicleDestroy( impactDir.normalized );
		}
	}

	public static void OnFlame( Vehicle vehicle, object data )
	{
		// Dispatch entry point: data that is not ExplosionData is ignored.
		ExplosionData explosionData = data as ExplosionData;

		if(explosionData != null)
			vehicle.ProcessFlame( explosionData );
	}

	public virtual void ComputeThreatLevel()
	{
		// Example: 4 crew with mean armor 2 give 8, plus 10 for a non-barricade: 18.
		threatLevel = vikingCount * VikingSpawnPoint.instance.GetMeanArmor();

		if(vehicleType != VikingSpawnPoint.VehicleType.BARRICADE)
			threatLevel += 10;
	}

	public virtual float GetHpPercentage()
	{
		// A zero maximum gives 0 instead of dividing by zero. Example: 25 of 50 gives 0.5.
		return maxHitPoints == 0 ? 0 : hitPoints / maxHitPoints;
	}


	public virtual bool AddDamageVol( VehicleDamageVol obs )
	{
		// Returns false, storing nothing, once all maxDamageVolCount slots are used.
		if(damageVolCount < damageVol.Length)
		{
			damageVol[damageVolCount] = obs;
			damageVolCount++;
			return true;
		} else return false;
	}

	public virtual void DestroyDamageVol()
	{
		// Destroys each stored volume component and resets the count so AddDamageVol starts again
		// at slot 0.
		for(int i = 0; i < damageVolCount; i++)
			if(damageVol[i] != null)
			{
				Destroy( damageVol[i] );
				damageVol[i] = null;
			}

		damageVolCount = 0;
	}

	public virtual void DestroyBulwark()
	{
		// Frees every sheltering viking and turns the bulwark off until EnableBulwark runs again.
		if(BulwarkEnabled())
		{
			ReleaseBulwarkVikings();
			bulwarkVikings = null;
			bulwarkVikingCount = 0;
		}
	}

	public virtual void EnableBulwark()
	{
		// Only reallocates when maxBulwark is positive and the array is missing or the wrong size.
		// Existing members are released first, and the current root position seeds the velocity
		// tracking.
		if(maxBulwark > 0)
			if(bulwarkVikings == null || bulwarkVikings.Length != maxBulwark)
			{
				// Store previous position
				bulwarkPrevPos = GetRootTrans().position;

				ReleaseBulwarkVikings();

				bulwarkVikings = new Viking[maxBulwark];
				bulwarkVikingCount = 0;
			}
	}

	public virtual void ReleaseBulwarkVikings()
	{
		if(BulwarkEnabled())
		{
			// Releases from the last slot down, so the shift in RemoveBulwarkViking has nothing to
			// move.
			for(int i = bulwarkVikings.Length - 1; i >= 0; i--)
				if(bulwarkVikings[i] != null)
				{
					RemoveBulwarkViking( bulwarkVikings[i] );
					bulwarkVikings[i] = null;
				}

			bulwarkVikingCount = 0;
		}
	}

	public virtual bool BulwarkEnabled()
	{
		bool enabled = bulwarkVikings != null;
		if( enabled )
		{
			enabled = bulwarkVikings.Length > 0;
		}
		return enabled;
	}

	public virtual int AddBulwarkViking( Viking viking )
	{
		// Appends the viking, or returns -1 when the bulwark is off or full. The viking stores its
		// slot and this vehicle, and is then told it joined.
		if(bulwarkVikings != null && bulwarkVikingCount < bulwarkVikings.Length)
		{
			bulwarkVikings[bulwarkVikingCount] = viking;

			viking.vehicleBulwarkIndex = bulwarkVikingCount;
			viking.vehicleBulwark = this;

			bulwarkVikingCount++;

			OnAddBulwarkViking( viking );

			return viking.vehicleBulwarkIndex;
		}
		else
			return -1;
	}

	public virtual void RemoveBulwarkViking( Viking viking )
	{
		// Clears the slot and shifts later members down one, renumbering them, so slots stay
		// contiguous. Example: removing slot 1 of 3 moves slot 2 to 1.
		if(viking && bulwarkVikingCount > 0)
		{
			int indexOf = viking.vehicleBulwarkIndex;

			if(indexOf >= 0)
			{
				if(bulwarkVikings != null)
				{
					bulwarkVikings[indexOf] = null;
					viking.vehicleBulwarkIndex = -1;
					viking.vehicleBulwark = null;

					// Move all bulwark vikings down a slot
					for(int i = indexOf; i < bulwarkVikingCount - 1; i++)
					{
						bulwarkVikings[i] = bulwarkVikings[i + 1];
						bulwarkVikings[i].vehicleBulwarkIndex = i;
					}

					bulwarkVikingCount--;
				}

				OnRemoveBulwarkViking( viking );
			}
		}
	}

	public virtual void OnAddBulwarkViking( Viking viking )
	{
		viking.OnAddedToVehicleBulwark( this );
	}

	public virtual void OnRemoveBulwarkViking( Viking viking )
	{
		viking.OnRemovedFromVehicleBulwark( this );
	}

	public virtual bool CheckBulwarkCharactersEnabled()
	{
		return pusherChar != null;
	}

	/// <summary>
	/// Gathers sheltering vikings only while a character pushes. Without one it returns a boxed
	/// false; other exits return null.
	/// </summary>
	public virtual object CheckBulwarkCharacters()
	{
		if(!CheckBulwarkCharactersEnabled())
		{
			return false;
		}

		if(!ColSphereMgr.instance) return null;

		Character character = null;

		int j;
		int i;

		float x = GetRootTrans().position.x;

		ColSphereMgr.ColSphereLayer layer = ColSphereMgr.instance.colLayer[0];

		int sectorCount = layer.sectors.Length;
		if(sectorCount <= 0) return null;

		int sectorIndex = (int)layer.Pos2SectorIndex( x );

		if(sectorIndex < 0) return null;

		// Range grows with each member. Example: pushOffset 2 with no members gives 2 + 1 + 0.66 =
		// 3.66, and each member adds 0.66.
		float range = pushOffset + 1.0f + (bulwarkVikingCount + 1) * 0.66f;

		int secRange = (int)(range / layer.sectorWidth + 1);

		bool found = false;

		// Unlike FindPusher, every nearby eligible viking in a sector is added, until the bulwark
		// fills. The scan stops after the first sector where any were added.
		for(j = 0; j < secRange; j++)
		{
			for(i = layer.sectors[sectorIndex].sphereCount - 1; i >= 0; i--)
			{
				ColObject item = layer.sphereArray[layer.sectors[sectorIndex].objIndex[i]].obj;

				character = item.gameObject.GetComponent( typeof( Character ) ) as Character;

				if(character != null && character.pushVehicle == null && character)
				{
					Viking tempViking = character as Viking;

					if(tempViking != null && tempViking.CanShelter( this ))
					{
						float dist = Mathf.Abs( x - tempViking.trans.position.x );

						if(dist < range)
						{
							found = true;
							AddBulwarkViking( tempViking );
						}
					}
				}
			}

			sectorIndex--;

			if(found || sectorIndex < 0)
				break;
		}

		return null;
	}

	public virtual void UpdateVelocity()
	{
		// Feeds this frame's root displacement to AddMeanVelocity, then records the position for
		// the next frame.
		Vector3 pos = GetRootTrans().position;

		AddMeanVelocity( pos - bulwarkPrevPos );

		bulwarkPrevPos = GetRootTrans().position;
	}

	/// <summary>
	/// Smoothed x/y velocity of the root, updated only while the bulwark is enabled. z is never
	/// updated.
	/// </summary>
	[HideInInspector]
	public Vector3 meanVelocity = new Vector3(0.0f,0.0f,0.0f);
	float movingSpeed;
	Vector3 bulwarkPrevPos = Vector3.zero;

	public virtual void AddMeanVelocity( Vector3 frameVelocity )
	{
		// Displacement is turned into velocity by dividing by frame time, then averaged equally
		// with the previous value. Example: mean 2 and new 4 give 3. A zero-length frame is
		// skipped to avoid dividing by zero.
		float dt = Time.deltaTime;

		if(dt > float.Epsilon)
		{
			frameVelocity /= dt;

			meanVelocity.x = Mathf.Lerp( frameVelocity.x, meanVelocity.x, 0.5f );
			meanVelocity.y = Mathf.Lerp( frameVelocity.y, meanVelocity.y, 0.5f );
		}
	}

	public virtual void VehicleBulwarkUpdate()
	{
		// Velocity tracking and the search for sheltering vikings run only while the bulwark is
		// enabled.
		if(BulwarkEnabled())
		{
			UpdateVelocity();

			CheckBulwarkCharacters();
		}
	}

	public virtual bool Moving()
	{
		// A nonzero last wheel speed counts as moving, whether or not the vehicle actually moves.
		return currentWheelSpeed != 0;
	}

	public virtual Character GetPusherChar()
	{
		return pusherChar;
	}

	public virtual bool IsDestroyed()
	{
		return vehicleState == VehicleState.DESTROYED;
	}

	public virtual bool IsRunnerThreat()
	{
		// The vehicle counts as a threat while it has crew, or when it has no crew but someone is
		// pushing it.
		bool threat = vikingCount > 0;
		if( !threat )
		{
			threat = pusherChar != null;
		}
		return threat;
	}

	/// <summary>
	/// Swaps the layer of the whole hierarchy through Util.ReplaceLayerRecursive: false moves
	/// objects from vehicleLayer to destroyedVehicleLayer, and true moves them back.
	/// </summary>
	public virtual void EnableProjectileCollision( bool b )
	{
		// Disable collision with projectiles on destroy.
		// Fixes vehicles clipping through obstacles as physx has trouble computing
		// how disabling part of a colliding object affects stacked physics
		// Alternativelly, disabling collision with all arrows would merely try to
		// move the vehicle over the "colliding" ones, which is also no ideal

		if(b)
			Util.ReplaceLayerRecursive( gameObject,
				GlobalObj.instance.destroyedVehicleLayer ,
				GlobalObj.instance.vehicleLayer );
		else
			Util.ReplaceLayerRecursive( gameObject,
				GlobalObj.instance.vehicleLayer ,
				GlobalObj.instance.destroyedVehicleLayer );
	}
}

/*
 * Coordinates vikings besieging one point at siegeStartX. Each viking that reaches it goes into
 * one of three lists (ranged, bomb or melee) or is sent looting. Each list is kept packed by
 * swap-with-last removal and is linked back to the viking through an index stored on the viking.
 * Ranged and bomb attackers are spread over evenly sized position slots, while melee attackers may
 * be drafted into a four-viking shield tower whose progress towerStep tracks, and its top slot
 * feeds a climbing list. A static registry lets the static CheckSiegeArea route a viking to
 * whichever registered manager covers its x position, and Update periodically tears down a
 * finished tower once no candidates remain near it.
 */
using UnityEngine;

[System.Serializable]
public class SiegeMgr : MonoBehaviour 
{
	[System.NonSerialized]
	public static int g_uSiegeMgrCount;
	
	[System.NonSerialized]
	public static int g_uMaxSiegeMgrCount = 2;
	
	[System.NonSerialized]
	public static SiegeMgr[] g_aSiegeMgr = new SiegeMgr[g_uMaxSiegeMgrCount];

	public int maxSiegeViking = 50 ;
	public int maxRangedSiegeViking = 50 ;
	public int maxBombSiegeViking = 16 ;
	public int maxClimbingViking = 50 ;
	private int towerVikingMaxCount = 4 ;
	public int towerVikingCount;
	/// <summary>
	/// Tower slots 0..2 hold the building vikings and slot 3 (towerVikingMaxCount-1) holds the next
	/// viking waiting to climb.
	/// </summary>
	public Viking[] towerViking = new Viking[4] ;
	public bool rangeAttackEnabled = true ;
	public bool bombAttackEnabled = true ;
	
	/// <summary>
	/// Position of this manager in g_aSiegeMgr, so OnDestroy can remove it in constant time; -1
	/// means not registered.
	/// </summary>
	private int siegeMgrIndex = -1 ;
	/// <summary>
	/// Set by Retreat; afterwards AddViking orders every arriving viking to retreat instead of
	/// registering it.
	/// </summary>
	private bool retreat ;

	[System.NonSerialized]
	public static float towerVikingScale = 1.15f ;
	
	public int checkUnbuildTowerSectorCount = 5 ;

	public int siegeVikingCount;
	public Viking[] siegeViking = new Viking[50];
	
	public int rangedSiegeVikingCount;
	public Viking[] rangedSiegeViking = new Viking[50];
	
	public int bombSiegeVikingCount;
	public Viking[] bombSiegeViking = new Viking[16];
	
	public int climbingVikingCount;
	public Viking[] climbingViking = new Viking[50];
	/// <summary>
	/// climbingViking index of the viking currently climbing, or -1 when nobody is, which lets
	/// CheckClimber send the next viking straight up.
	/// </summary>
	public int climbingVikingIndex = -1;
	
	public SiegeType siegeType = SiegeType.FORTRESS ;
	public float[] meleeAttackTime = new float[2];
	/// <summary>
	/// Per melee attack type, the maximum distance left of siegeStartX at which that attack counts
	/// as in range.
	/// </summary>
	public float[] meleeAttackDist = new float[] {3.2f, 1.0f};
	public int nextMeleeAttack = 0;
	
	public float rangeAttackMinFlyTime = 2.0f;
	public float rangeAttackMaxFlyTime = 3.0f;
	public float minRangeAttackOffset = 10.0f;
	/// <summary>
	/// Start orders these two with Min/Max, so with 10 and 6 the ranged band becomes
	/// [siegeStartX-10, siegeStartX-6] whichever field is larger.
	/// </summary>
	public float maxRangeAttackOffset = 6.0f;
	public float rangedAttackSlotOffset = 1.0f;
	/// <summary>
	/// Number of ranged vikings assigned to each slot of rangedAttackDist; built in Start and
	/// decremented on removal.
	/// </summary>
	public int[] rangedAttackSlot;
	public int nextRangedAttackSlot;
	/// <summary>
	/// Ranged band along x: x is the far edge and y the near edge, both left of siegeStartX.
	/// </summary>
	public Vector2 rangedAttackDist;
	public int nextRangedAttack = 0;
	
	public float minBombAttackOffset = 7.0f;
	public float maxBombAttackOffset = 10.0f;
	public float bombAttackSlotOffset = 1.0f;
	public int[] bombAttackSlot;
	public int nextBombAttackSlot;
	public float minBombAttackDelay = 1.0f;
	public float maxBombAttackDelay = 1.5f;
	public Vector2 bombAttackDist;
	public int nextBombAttack = 0;
	
	/// <summary>
	/// x position of this object, captured in Start; every range test is measured from it.
	/// </summary>
	private float siegeStartX;

	public TowerStep towerStep = TowerStep.EMPTY_TOWER;
	
	
	private int siegeMgrSectorIndex = -1 ;

	/// <summary>
	/// Seconds accumulated since the last unbuild check, compared against
	/// lastCheckUnbuildTowerMaxTime.
	/// </summary>
	private float lastCheckUnbuildTowerTime ;
	private float lastCheckUnbuildTowerMaxTime = 1.0f ;

	public virtual int NextMeleeAttack()
	{
		// TowerStep values are compared by order here and throughout the file. Once the tower has
		// reached VIKING_0_READY every new melee viking gets attack 0, and the alternation counter
		// stops advancing.
		if (towerStep >= TowerStep.VIKING_0_READY)
			return 0;

		// Before that, attacks alternate 0,1,0,1 across successive calls.
		int attack = nextMeleeAttack ;
		nextMeleeAttack ++ ;

		if (nextMeleeAttack >= 2)
			nextMeleeAttack = 0;

		return attack;
	}

	public virtual float MeleeAttackDistance()
	{
		// Uses the attack type the next registered viking will get, or attack 0 once the tower is
		// up.
		if (towerStep < TowerStep.VIKING_0_READY)
			return MeleeAttackDistance(nextMeleeAttack);
		else
			return MeleeAttackDistance(0);
	}

	public virtual float MeleeAttackDistance(int attack)
	{
		return meleeAttackDist[attack];
	}

	public virtual bool InMeleeAttackRange(int attack, Vector3 pos)
	{
		// Only positions left of siegeStartX count. For example, with siegeStartX 0 and pos.x -2,
		// attack 0 is in range (2 < 3.2) but attack 1 is not (2 < 1.0 is false).
		if (pos.x >= siegeStartX)
			return false;

		if (towerStep < TowerStep.VIKING_0_READY)
			return siegeStartX - pos.x < meleeAttackDist[attack];
		else
			return siegeStartX - pos.x < meleeAttackDist[0];
	}

	public virtual bool InMeleeAttackRange(Vector3 pos)
	{
		return InMeleeAttackRange(nextMeleeAttack, pos);
	}

	public virtual bool InStartLootingRange(Vector3 pos)
	{
		// Looting starts once the viking is past the door's x position, so this depends on
		// Fortress.instance existing.
		return pos.x > Fortress.instance.GetOpenDoorPos().x;
	}

	public virtual int NextRangedAttack()
	{
		int attack = nextRangedAttack ;
		nextRangedAttack ++ ;

		// Alternates ranged attack types 0 and 1.
		if (nextRangedAttack >= 2)
			nextRangedAttack = 0;

		return attack;
	}
	
	public virtual bool InRangedAttackRange(float posX)
	{
		return posX > rangedAttackDist.x && posX < rangedAttackDist.y;
	}

	public virtual int NextBombAttack()
	{
		int attack = nextBombAttack ;
		nextBombAttack ++ ;

		// The counter wraps after one value, so each call returns 0 and leaves the counter at 0.
		if (nextBombAttack >= 1)
			nextBombAttack = 0;

		return attack;
	}

	public virtual bool InBombAttackRange(float posX)
	{
		// Both edges are exclusive, and a viking exactly on a band edge is not in range.
		return posX > bombAttackDist.x && posX < bombAttackDist.y;
	}
	
	public virtual bool TargetingEnabled()
	{
		// Vikings only target a fortress whose doors are still closed; other siege types never
		// target.
		return siegeType == SiegeType.FORTRESS && !SceneDefs.instance.openDoors ;
	}


	/// <summary>
	/// Same ranged test as the first stage of CheckSiegeArea, but it only reports a match and
	/// registers nothing.
	/// </summary>
	public static bool CheckSiegeAreaRange(Viking viking)
	{
		if (viking.ram)
			return false;

		if (viking.rangeAttackEnabled)
		{
			for (int i = 0; i < g_uSiegeMgrCount; i++)
			{
				// A viking already in a melee or bomb list is never pulled into a ranged list.
				if (g_aSiegeMgr[i] != null && 
					g_aSiegeMgr[i].rangeAttackEnabled && 
					g_aSiegeMgr[i].TargetingEnabled() &&
					viking.siegeIndex < 0 && viking.bombSiegeIndex < 0)
				{
					if (g_aSiegeMgr[i].InRangedAttackRange(viking.trans.position.x))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Routes a viking by priority. Ranged-capable vikings in a ranged band join that manager's
	/// ranged list, then bomb-capable vikings in a bomb band join its bomb list, and otherwise each
	/// manager's CheckViking may take it. Ram vikings are never routed. The first manager that
	/// accepts ends the search.
	/// </summary>
	public static bool CheckSiegeArea(Viking viking)
	{
		if (viking.ram)
			return false;


		if (viking.rangeAttackEnabled)
		{
			for (int i = 0; i < g_uSiegeMgrCount; i++)
			{
				if (g_aSiegeMgr[i] != null && 
					g_aSiegeMgr[i].rangeAttackEnabled && 
				    g_aSiegeMgr[i].TargetingEnabled() &&
					viking.siegeIndex < 0 && viking.bombSiegeIndex < 0)
				{
					if (g_aSiegeMgr[i].InRangedAttackRange(viking.trans.position.x))
					{
						g_aSiegeMgr[i].AddRangeViking(viking);
						return true;
					}
				}
			}
		}
		if (viking.bombAttackEnabled)
		{
			for (int i = 0; i < g_uSiegeMgrCount; i++)
			{
				if (g_aSiegeMgr[i] != null && 
					g_aSiegeMgr[i].bombAttackEnabled && 
				    g_aSiegeMgr[i].TargetingEnabled() &&
					viking.siegeIndex < 0 && viking.rangedSiegeIndex < 0)
				{
					if (g_aSiegeMgr[i].InBombAttackRange(viking.trans.position.x))
					{
						g_aSiegeMgr[i].AddBombViking(viking);
						return true;
					}
				}
			}
		}
		for (int i = 0; i < g_uSiegeMgrCount; i++)
		{
			if (g_aSiegeMgr[i] && g_aSiegeMgr[i].CheckViking(viking))
				return true;
		}
		return false;
	}

	public virtual bool CheckViking(Viking viking)
	{
		// For a fortress with open doors, only the looting test applies and melee registration is
		// skipped entirely.
		if (siegeType == SiegeType.FORTRESS && SceneDefs.instance.openDoors)
		{
			if(InStartLootingRange(viking.trans.position))
			{
				Fortress.instance.OnInvaded(viking);
				// OnInvaded runs first and may affect the viking, so looting starts only if it is
				// still alive.
				if (viking.IsAlive())
					viking.StartLooting();
				return true;
			}
		}
		else if (InMeleeAttackRange(viking.trans.position))
		{
			// A bomb carrier that reaches melee range while targeting is active explodes there
			// instead of joining the melee list.
			if (TargetingEnabled() && viking.bombAttackEnabled)
				viking.OnBombExplode();
			else
				AddViking(viking);

			return true;
		}
		return false;
	}

	/// <summary>
	/// Appends to the packed melee list, links the viking back through siegeIndex and siegeMgr, and
	/// hands it the next melee attack type. Returns -1 when the list is full.
	/// </summary>
	public virtual int AddSiegeViking(Viking viking)
	{
		if (siegeVikingCount < maxSiegeViking)
		{
			int index = siegeVikingCount++;
			
			siegeViking[index] = viking;
			viking.siegeIndex = index;
			viking.siegeMgr = this;
			
			viking.meleeAttackType = NextMeleeAttack();
			
			return index;
		}
		
		return -1;
	}
	
	/// <summary>
	/// Swap-with-last removal: the last entry moves into the freed index and gets its siegeIndex
	/// updated, so the list stays packed in [0, siegeVikingCount). An out-of-range index or an
	/// empty slot is ignored.
	/// </summary>
	public virtual void RemoveSiegeViking(int index)
	{
		if (index >= 0 && index < maxSiegeViking)
		{
			Viking viking = siegeViking[index];
			if (viking)
			{
				if (siegeVikingCount != 0 && viking.siegeIndex < siegeVikingCount-1)
				{
					siegeViking[index] = siegeViking[siegeVikingCount-1];
					siegeViking[index].siegeIndex = index;
				}
				else
					siegeViking[viking.siegeIndex] = null;
				
				viking.siegeIndex = -1;
				viking.siegeMgr = null;
				siegeVikingCount --;
			}
		}
	}

	/// <summary>
	/// Registers the viking without choosing a slot; ComputeRangedVikingData does that when the
	/// viking becomes ready.
	/// </summary>
	public virtual int AddRangedSiegeViking(Viking viking)
	{
		if (rangedSiegeVikingCount < maxRangedSiegeViking)
		{
			int index = rangedSiegeVikingCount++;
			
			rangedSiegeViking[index] = viking;
			viking.rangedSiegeIndex = index;
			viking.rangedSiegeMgr = this;
			
			return index;
		}
		
		return -1;
	}

	public virtual void RemoveRangedSiegeViking(int index)
	{
		if (index >= 0 && index < maxRangedSiegeViking)
		{
			Viking viking = rangedSiegeViking[index];
			if (viking)
			{
				if (rangedSiegeVikingCount != 0 && viking.rangedSiegeIndex < rangedSiegeVikingCount-1)
				{
					rangedSiegeViking[index] = rangedSiegeViking[rangedSiegeVikingCount-1];
					rangedSiegeViking[index].rangedSiegeIndex = index;
				}
				else
					rangedSiegeViking[viking.rangedSiegeIndex] = null;

				// Releases the viking's slot reservation, clamped so a slot count never drops
				// below zero.
				if (viking.rangedAttackSlot >= 0)
				{
					rangedAttackSlot[ viking.rangedAttackSlot ] = Mathf.Max(0, rangedAttackSlot[ viking.rangedAttackSlot ] - 1);
					viking.rangedAttackSlot = -1;
				}
				viking.rangedSiegeIndex = -1;
				viking.rangedSiegeMgr = null;
				rangedSiegeVikingCount --;
			}
		}
	}

	/// <summary>
	/// Chooses the least-used ranged slot and turns it into an x position. A viking that already
	/// holds a slot keeps it.
	/// </summary>
	public virtual void ComputeRangedVikingData(Viking viking)
	{
		if (viking.rangedAttackSlot >= 0)
			return;

		int i;
		
		int closestSlot = -1;
		int closestSlotCount = int.MaxValue;
		
		// Maps the viking's x onto a slot index. For example, with the band [-10,-6] and 4 slots,
		// x -7 gives 0.75 and startSlot 3.
		float slot = Mathf.InverseLerp(rangedAttackDist.x, rangedAttackDist.y, viking.transform.position.x);
		int startSlot = (int)(slot * rangedAttackSlot.Length);
		int currentSlot;
		// A viking deeper in the band than the round-robin cursor starts its search at its own
		// slot. Otherwise it starts at the cursor, and the cursor advances so consecutive vikings
		// begin at different slots.
		if (startSlot > nextRangedAttackSlot)
		{
			currentSlot = startSlot;
		}
		else
		{
			currentSlot = nextRangedAttackSlot;
			
			nextRangedAttackSlot ++;
			if (nextRangedAttackSlot >= rangedAttackSlot.Length)
				nextRangedAttackSlot = 0;
		}
		
		if (currentSlot < 0)
			currentSlot = 0;
		else if (currentSlot >= rangedAttackSlot.Length)
			currentSlot = rangedAttackSlot.Length-1;

		// Scans every slot once, wrapping around, and keeps the first slot with the lowest count;
		// an empty slot ends the search at once.
		for (i = 0; i < rangedAttackSlot.Length; i ++)
		{
			if (rangedAttackSlot[currentSlot] < closestSlotCount)
			{
				closestSlotCount = rangedAttackSlot[currentSlot];
				closestSlot = currentSlot;
				
				if (closestSlotCount <= 0)
				{
					break;
				}
			}
			
			currentSlot ++;
			if (currentSlot >= rangedAttackSlot.Length)
				currentSlot = 0;
		}
		
		if (closestSlot < 0)
			closestSlot = 0;
		
		// With 4 slots, slot 3 gives slotValue 0.75, so on [-10,-6] the position is -7.
		float slotValue = (float)(closestSlot) / (float)(rangedAttackSlot.Length);
		
		viking.rangedAttackPos = Mathf.Lerp(rangedAttackDist.x, rangedAttackDist.y, slotValue);

		// The fractional offset is indexed by how many vikings already held the slot, so
		// co-located vikings fan out. For example, a slot with count 1 adds
		// 0.5*rangedAttackSlotOffset, giving -6.5 in the example above.
		float[] TypesToOffSet = new float[] {0.0f, 0.5f, 0.25f, 0.75f, 0.125f, 0.875f, 0.375f, 0.625f} ;
		float TypeOffset = TypesToOffSet[closestSlotCount%TypesToOffSet.Length];
		viking.rangedAttackPos += rangedAttackSlotOffset * TypeOffset;

		// The reservation is counted only after the offset is chosen, and RemoveRangedSiegeViking
		// undoes it.
		rangedAttackSlot[closestSlot] = rangedAttackSlot[closestSlot] + 1;
		viking.rangedAttackSlot = closestSlot;

		viking.rangedAttackType = NextRangedAttack();
	}

	public virtual int AddBombSiegeViking(Viking viking)
	{
		if (bombSiegeVikingCount < maxBombSiegeViking)
		{
			int index = bombSiegeVikingCount++;
			
			bombSiegeViking[index] = viking;
			viking.bombSiegeIndex = index;
			viking.bombSiegeMgr = this;
			
			return index;
		}
		
		return -1;
	}
	
	public virtual void RemoveBombSiegeViking(int index)
	{
		if (index >= 0 && index < maxBombSiegeViking)
		{
			Viking viking = bombSiegeViking[index];
			if (viking)
			{
				if (bombSiegeVikingCount != 0 && viking.bombSiegeIndex < bombSiegeVikingCount-1)
				{
					bombSiegeViking[index] = bombSiegeViking[bombSiegeVikingCount-1];
					bombSiegeViking[index].bombSiegeIndex = index;
				}
				else
					bombSiegeViking[viking.bombSiegeIndex] = null;
				
				if (viking.bombAttackSlot >= 0)
				{
					bombAttackSlot[ viking.bombAttackSlot ] = Mathf.Max(0, bombAttackSlot[ viking.bombAttackSlot ] - 1);
					viking.bombAttackSlot = -1;
				}
				viking.bombSiegeIndex = -1;
				viking.bombSiegeMgr = null;
				bombSiegeVikingCount --;
			}
		}
	}

	/// <summary>
	/// Same slot search and fan-out as ComputeRangedVikingData, applied to the bomb band and bomb
	/// slots.
	/// </summary>
	public virtual void ComputeBombVikingData(Viking viking)
	{
		if (viking.bombAttackSlot >= 0)
			return;

		int i;
		
		int closestSlot = -1;
		int closestSlotCount = int.MaxValue;
		
		// For example, with siegeStartX 0 and the default offsets, the band is [-10,-7] with 3
		// slots; x -8.5 gives 0.5 and startSlot 1.
		float slot = Mathf.InverseLerp(bombAttackDist.x, bombAttackDist.y, viking.transform.position.x);
		int startSlot = (int)(slot * bombAttackSlot.Length);
		int currentSlot;
		if (startSlot > nextBombAttackSlot)
		{
			currentSlot = startSlot;
		}
		else
		{
			currentSlot = nextBombAttackSlot;
			
			nextBombAttackSlot ++;
			if (nextBombAttackSlot >= bombAttackSlot.Length)
				nextBombAttackSlot = 0;
		}
		
		if (currentSlot >= bombAttackSlot.Length)
			currentSlot = bombAttackSlot.Length-1;
		else if (currentSlot < 0)
			currentSlot = 0;

		for (i = 0; i < bombAttackSlot.Length; i ++)
		{
			if (bombAttackSlot[currentSlot] < closestSlotCount)
			{
				closestSlotCount = bombAttackSlot[currentSlot];
				closestSlot = currentSlot;
				
				if (closestSlotCount <= 0)
				{
					break;
				}
			}
			
			currentSlot ++;
			if (currentSlot >= bombAttackSlot.Length)
				currentSlot = 0;
		}
		
		if (closestSlot < 0)
			closestSlot = 0;
		
		float slotValue = (float)(closestSlot) / (float)(bombAttackSlot.Length);
		
		viking.bombAttackPos = Mathf.Lerp(bombAttackDist.x, bombAttackDist.y, slotValue);

		float[] TypesToOffSet = new float[] {0.0f, 0.5f, 0.25f, 0.75f, 0.125f, 0.875f, 0.375f, 0.625f} ;
		float TypeOffset = TypesToOffSet[closestSlotCount%TypesToOffSet.Length];
		viking.bombAttackPos += bombAttackSlotOffset * TypeOffset;

		bombAttackSlot[closestSlot] = bombAttackSlot[closestSlot] + 1;
		viking.bombAttackSlot = closestSlot;

		viking.bombAttackType = NextBombAttack();
	}

	/// <summary>
	/// A viking already climbing is refused, as is any viking once the list is full. Stopping all
	/// coroutines first ends whatever behaviour the viking was running before the climb starts.
	/// </summary>
	public virtual int AddClimbingViking(Viking viking)
	{
		if (viking.climbIndex < 0 && climbingVikingCount < maxClimbingViking)
		{
			int index = climbingVikingCount++;

			climbingViking[index] = viking;
			viking.climbIndex = index;

			viking.StopAllCoroutines();
			viking.StartClimbTower();

			return index;
		}
		
		return -1;
	}

	/// <summary>
	/// Removes by swapping the last climber into the gap. When the current-climber marker pointed
	/// at the moved entry, the marker follows it to its new index.
	/// </summary>
	public virtual void RemoveClimbingViking(int index)
	{
		if (index >= 0 && index < maxClimbingViking)
		{
			if (climbingVikingIndex == index)
				climbingVikingIndex = -1;

			Viking viking = climbingViking[index];
			if (viking)
			{
				if (climbingVikingCount != 0 &&
				    viking.climbIndex < climbingVikingCount)
				{
					climbingViking[index] = climbingViking[climbingVikingCount-1];
					climbingViking[index].climbIndex = index;
					if (climbingVikingIndex == climbingVikingCount-1)
						climbingVikingIndex = index;

					climbingVikingCount --;
				}
				else
				{
					// Reached only when the stored climbIndex is not below the count, and then the
					// whole list is treated as empty.
					climbingViking[viking.climbIndex] = null;
					climbingVikingCount = 0;
				}

				// When the removed viking was last, it was copied onto itself; in that case the
				// marker must not keep pointing at it.
				if (climbingVikingIndex == index && climbingViking[index] == viking)
					climbingVikingIndex = -1;

				viking.climbIndex = -1;
			}
		}
	}


	public virtual void Awake()
	{
		
		int i;
		for (i = 0; i < 2; i ++)
		{
			meleeAttackTime[i] = 0;
		}
		
		// Registration order decides the order CheckSiegeArea queries managers in.
		siegeMgrIndex = g_uSiegeMgrCount ;
		g_aSiegeMgr[ g_uSiegeMgrCount ] = this;
		g_uSiegeMgrCount ++ ;
	}

	// Use this for initialization
	public virtual void Start () 
	{
		// Range bands are fixed from this position at start and are not recomputed if the object
		// moves.
		siegeStartX = transform.position.x;

		if (rangeAttackEnabled)
		{
			rangedAttackDist.x = siegeStartX - Mathf.Max(minRangeAttackOffset, maxRangeAttackOffset);
			rangedAttackDist.y = siegeStartX - Mathf.Min(minRangeAttackOffset, maxRangeAttackOffset);
			float dist = Mathf.Abs(minRangeAttackOffset - maxRangeAttackOffset);
			// Slot count is the band width divided by the slot spacing, with at least one slot.
			// For example, |10-6|/1.0 gives 4 slots.
			int numSlots = Mathf.Max(1,(int)(dist / rangedAttackSlotOffset ));
			rangedAttackSlot = new int[numSlots];
			int i;
			for (i = 0; i < numSlots; i ++)
			{
				rangedAttackSlot[i] = 0;
			}
			nextRangedAttackSlot = 0;
		}
		if (bombAttackEnabled)
		{
			// Unlike the ranged band, this assumes maxBombAttackOffset is at least
			// minBombAttackOffset; with the defaults the band is [x-10, x-7] and 3 slots.
			bombAttackDist.x = siegeStartX - maxBombAttackOffset;
			bombAttackDist.y = siegeStartX - minBombAttackOffset;
			float dist = Mathf.Abs(minBombAttackOffset - maxBombAttackOffset);
			int numSlots = Mathf.Max(1,(int)(dist / bombAttackSlotOffset ));
			bombAttackSlot = new int[numSlots];
			int i;
			for (i = 0; i < numSlots; i ++)
			{
				bombAttackSlot[i] = 0;
			}
			nextBombAttackSlot = 0;
		}
	}
	
	public virtual void OnDestroy()
	{
		if (siegeMgrIndex >= 0)
		{
			g_uSiegeMgrCount -- ;
			// Moves the last registered manager into this slot and fixes its stored index, keeping
			// the registry packed.
			g_aSiegeMgr[siegeMgrIndex] = g_aSiegeMgr[g_uSiegeMgrCount];
			if (g_aSiegeMgr[siegeMgrIndex] != null)
				g_aSiegeMgr[siegeMgrIndex].siegeMgrIndex = siegeMgrIndex;
			g_aSiegeMgr[g_uSiegeMgrCount] = null;
			siegeMgrIndex = -1;
		}
	}

	public virtual void BuildTowerStep0Ready()
	{
		// Each step-ready event only applies while a tower exists and before it has reached the
		// following phase, so an event arriving later is ignored.
		if (towerStep != TowerStep.EMPTY_TOWER && towerStep < TowerStep.TOWER_STEP3_START)
			towerStep = TowerStep.VIKING_0_READY;
	}
	
	public virtual void BuildTowerStep1Ready()
	{
		if (towerStep != TowerStep.EMPTY_TOWER && towerStep < TowerStep.TOWER_STEP4_START)
			towerStep = TowerStep.VIKING_1_READY;
	}
	
	public virtual void BuildTowerStep2Ready()
	{
		if (towerStep != TowerStep.EMPTY_TOWER && towerStep < TowerStep.TOWER_STEP5_START)
			towerStep = TowerStep.VIKING_2_READY;
	}
	
	public virtual void BuildTowerStep3Ready()
	{
		if (towerStep != TowerStep.EMPTY_TOWER && towerStep < TowerStep.TOWER_FINISHED)
			towerStep = TowerStep.VIKING_3_READY;
	}

	public virtual bool IsTowerReady()
	{
		return towerStep >= TowerStep.TOWER_STEP5_START;
	}

	/// <summary>
	/// The viking leaves both the climbing list and the melee list here.
	/// </summary>
	public virtual void BuildTowerStep4Ready(Viking viking)
	{
		RemoveClimbingViking(viking.climbIndex);
		RemoveSiegeViking(viking.siegeIndex);
	}

	public virtual void OnTowerFinished()
	{
	}

	public virtual void OnStartBuildTowerStep2()
	{
		if (towerViking[2])
			towerViking[2].StartBuildTowerStep2();
	}

	/// <summary>
	/// A climb candidate must be alive-state melee, waiting, running or jumping, must be in the
	/// melee list and not climbing, and must be either outside the tower or in its top waiting
	/// slot. Returns a boxed bool that callers cast.
	/// </summary>
	public virtual object CheckValidClimbViking(Viking viking)
	{
		Viking climber;
		if (((climber = viking) && (viking.state == Viking.VikingState.MELEE_ATTACK || 
		                                      viking.state == Viking.VikingState.TOWER_WAIT || 
		                                      	viking.state == Viking.VikingState.RUNNING || 
		                                      	viking.state == Viking.VikingState.JUMPING)) &&
			(viking.towerIndex < 0 ||
		     viking.towerIndex >= towerVikingMaxCount-1) 
		   && viking.climbIndex < 0
		   && viking.siegeIndex >= 0
		   && climber.armor >= 0)
		{
			return true;
		}
		return false;
	}

	public virtual void NextClimbingViking()
	{
		climbingVikingIndex = -1;
		NextClimber();
	}

	public virtual void OnStartBuildTowerStep3()
	{
		NextClimbingViking();
	}

	/// <summary>
	/// Expects all four tower slots filled, as CheckTower ensures. Slots 0..2 start building, slot
	/// 3 waits to climb, and slot 0 additionally starts step 0.
	/// </summary>
	public virtual void StartBuildTower()
	{
		if (towerStep == TowerStep.EMPTY_TOWER)
		{
			towerStep = TowerStep.TOWER_START;
			
			int i;
			for (i = 0; i < towerVikingMaxCount-1; i ++)
			{
				towerViking[i].StartBuildTower();
			}
			towerViking[towerVikingMaxCount-1].StopAllCoroutines();
			towerViking[towerVikingMaxCount-1].StartTowerWait();
			towerViking[0].StartBuildTowerStep0();
		}
	}

	public virtual void OnEventShieldTowerJumpViking4_SlowMo()
	{
		// Slows global time; nothing in this class restores Time.timeScale.
		Time.timeScale = 0.25f;
	}
	
	/// <summary>
	/// Tower members must carry a shield, must not already be in the tower, and must be in one of
	/// three states. Returns a boxed bool.
	/// </summary>
	public virtual object CheckValidTowerViking(Viking viking)
	{
		Viking climber;
		if (((climber = viking) && (viking.state == Viking.VikingState.TOWER_WAIT || 
		                                      viking.state == Viking.VikingState.MELEE_ATTACK || 
		                                      	viking.state == Viking.VikingState.RUNNING)) &&
			viking.shieldOn && viking.towerIndex < 0 && climber.armor >= 0 )
		{
			return true;
		}
		return false;
	}

	public virtual void CheckTower()
	{
		// A tower needs at least four melee vikings registered, so smaller groups return at once.
		if (siegeVikingCount < towerVikingMaxCount)
			return;
		
		int i;
		Viking viking = null;
		int count = 0;
		for (i = 0; i < siegeVikingCount; i ++)
		{
			viking = siegeViking[i];
			if ((bool)CheckValidTowerViking(viking))
			{
				count ++;
				if (count >= towerVikingMaxCount)
				{
					break;
				}
			}
		}
		
		if (count >= towerVikingMaxCount)
		{
			// Resets any leftover tower state, without sound, before assigning new members.
			DestroyTower(false);
			
			for (i = 0; i < siegeVikingCount; i ++)
			{
				viking = siegeViking[i];
				if ((bool)CheckValidTowerViking(viking))
				{
					// Slot 0 goes to the first valid viking with melee attack type 1, if any;
					// otherwise every slot is filled in list order below.
					if (viking.meleeAttackType == 1)
					{
						towerViking[0] = viking;
						viking.towerIndex = 0;
						towerVikingCount ++;
						break ;
					}
				}
			}
			
			for (i = 0; i < siegeVikingCount; i ++)
			{
				viking = siegeViking[i];
				if ((bool)CheckValidTowerViking(viking) && 
					viking.towerIndex < 0)
				{
					towerViking[towerVikingCount] = viking;
					viking.towerIndex = towerVikingCount;
					towerVikingCount ++;
					if (towerVikingCount >= towerVikingMaxCount)
					{
						break;
					}
				}
			}
			
			// The tower starts only when all four slots were filled.
			if (towerVikingCount >= towerVikingMaxCount)
				StartBuildTower();
			else
			{
				for (i = towerVikingCount; i < towerVikingCount; i ++)
				{
					if (towerViking[i])
					{
						towerViking[i].towerIndex = -1;
						towerViking[i] = null;
					}
				}
				towerVikingCount = 0; 
			}
		}
	}
	
	/// <summary>
	/// Releases the top-slot viking. If the tower has reached VIKING_0_READY and the viking still
	/// qualifies, it starts climbing and becomes the current climber; otherwise it is re-dispatched
	/// through OnVikingReady. The slot is then refilled from the melee list.
	/// </summary>
	public virtual void NextClimber()
	{
		Viking climber = towerViking[towerVikingMaxCount - 1];
		if (climber)
		{
			towerViking[towerVikingMaxCount - 1] = null;
			towerVikingCount --;
			climber.towerIndex = -1;

			if (towerStep >= TowerStep.VIKING_0_READY && (bool)CheckValidClimbViking(climber))
			{
				AddClimbingViking(climber);
				climbingVikingIndex = climber.climbIndex;
			}
			else
				OnVikingReady(climber);

			FindClimbCandidate();
		}
	}
	
	/// <summary>
	/// Takes a valid viking only when the top slot is free. With no current climber it climbs at
	/// once; otherwise it waits in the top slot. Returns whether the viking was taken.
	/// </summary>
	public virtual bool CheckClimber(Viking viking)
	{
		if ((bool)CheckValidClimbViking(viking) && 
			towerVikingCount < towerVikingMaxCount)
		{
			int index = towerVikingMaxCount - 1;
			
			if (towerViking[index] == null)
			{
				if (climbingVikingIndex < 0)
				{
					AddClimbingViking(viking);
					climbingVikingIndex = viking.climbIndex;
				}
				else
				{
					towerViking[index] = viking;
					viking.towerIndex = index;
					viking.StartTowerWait();
					towerVikingCount ++;
				}
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Vikings already in the tower or climbing are left alone.
	/// </summary>
	public virtual void OnVikingReady(Viking viking)
	{
		if (viking.towerIndex >= 0 || viking.climbIndex >= 0)
			return;

		if (viking.camouflage)
		{
			AudioMgr.instance.PlayClip(SoundType.ARROW_BUSH, viking.trans.position.x);
			viking.ClearCamouflage();
		}
		
		if (siegeType == SiegeType.FORTRESS && Fortress.instance.DoorsDestroyed())
		{
			viking.StartLooting();
		}
		else
		{
			// With no tower yet, this arrival may complete a group of four and start one.
			if (towerStep == TowerStep.EMPTY_TOWER)
				CheckTower();
			if (towerStep > TowerStep.VIKING_0_READY)
				CheckClimber(viking);
			
			// A viking that neither the tower nor the climbing list took falls back to the
			// behaviour of the siege type.
			if (viking.towerIndex < 0 && viking.climbIndex < 0)
			{
				switch(siegeType)
				{
				case SiegeType.JUST_BUILD_TOWER:
					viking.StartTowerWait();
					break;
				case SiegeType.ATTACK_AND_BUILD:
				case SiegeType.FORTRESS:
					viking.state = Viking.VikingState.TOWER_WAIT;
					viking.StartMeleeAttack();
					break;
				default:
					break;
				}
			}
		}
	}

	public virtual void OnCheckTower()
	{
		if (towerStep == TowerStep.EMPTY_TOWER)
			CheckTower();
	}

	public virtual void OnRangedVikingReady(Viking viking)
	{
		if (viking.camouflage)
		{
			AudioMgr.instance.PlayClip(SoundType.ARROW_BUSH, viking.trans.position.x);
			viking.ClearCamouflage();
		}

		if (siegeType == SiegeType.FORTRESS && Fortress.instance.DoorsDestroyed())
		{
			viking.StartLooting();
		}
		else
		{
			ComputeRangedVikingData(viking);
			viking.StartRangedAttack();
		}
	}

	public virtual void OnBombVikingReady(Viking viking)
	{
		// Camouflage is cleared unconditionally here, without the sound the ranged path plays.
		viking.ClearCamouflage();

		if (siegeType == SiegeType.FORTRESS && Fortress.instance.DoorsDestroyed())
		{
			viking.StartLooting();
		}
		else
		{
			ComputeBombVikingData(viking);
			viking.StartBombAttack();
		}
	}

	public virtual void AddRangeViking(Viking viking)
	{
		if (!viking)
			return;

		if (viking.rangedSiegeIndex < 0)
		{
			AddRangedSiegeViking(viking);
			
			// A jumping viking is registered but not started here.
			if (viking.state != Viking.VikingState.JUMPING)
				OnRangedVikingReady(viking);
		}
	}

	public virtual void AddBombViking(Viking viking)
	{
		if (!viking)
			return;

		if (viking.bombSiegeIndex < 0)
		{
			AddBombSiegeViking(viking);
			
			if (viking.state != Viking.VikingState.JUMPING)
				OnBombVikingReady(viking);
		}
	}

	public virtual void AddViking(Viking viking)
	{
		if (!viking)
			return;

		if (retreat)
			viking.OrderRetreat();
		else if (viking.siegeIndex < 0)
		{
			// Leaving the ranged and bomb lists first keeps each viking in at most one of the
			// three lists.
			viking.RemoveFromRangedSiegeMgr();
			viking.RemoveFromBombSiegeMgr();

			AddSiegeViking(viking);
			
			if (viking.state != Viking.VikingState.JUMPING)
				OnVikingReady(viking);
		}
	}
	
	/// <summary>
	/// Notifies every tower and climbing viking, empties both lists and returns to EMPTY_TOWER, so
	/// CheckTower can later form a new tower.
	/// </summary>
	public virtual void DestroyTower(bool playSound)
	{
		if (playSound && AudioMgr.instance)
			AudioMgr.instance.PlayClip(SoundType.TOWER_DESTROY);

		int i;
		for (i = 0; i < towerVikingMaxCount; i ++)
		{
			if (towerViking[i])
			{
				towerViking[i].TowerDestroyed(); 
				towerViking[i] = null;
			}
		}
		towerVikingCount = 0;
		
		for (i = 0; i < climbingVikingCount; i ++)
		{
			if (climbingViking[i])
			{
				climbingViking[i].TowerDestroyed(); 
				climbingViking[i] = null;
			}
		}

		climbingVikingCount = 0;
		climbingVikingIndex = -1;

		towerStep = TowerStep.EMPTY_TOWER;
	}
	
	/// <summary>
	/// Walks the melee list in order and stops as soon as some viking has been placed in the top
	/// tower slot.
	/// </summary>
	public virtual void FindClimbCandidate()
	{
		int i;
		
		for (i = 0; i < siegeVikingCount; i ++)
		{
			Viking viking = siegeViking[i];
			if (viking)
			{
				CheckClimber(viking);
				if (viking.towerIndex == towerVikingMaxCount-1)
					break;
			}
		}
	}

	
	/// <summary>
	/// vikingIndex is a tower slot. Losing the waiting climber in slot 3 only refills that slot,
	/// while losing any building slot collapses the tower and immediately tries to form a new one.
	/// </summary>
	public virtual void RemoveViking(int vikingIndex)
	{
		if (vikingIndex >= 0)
		{
			if (vikingIndex == towerVikingMaxCount-1)
			{
				towerViking[vikingIndex] = null;
				towerVikingCount --;
				
				FindClimbCandidate();
			}
			else
			{
				DestroyTower(true);
				CheckTower();
			}
		}
	}

	public virtual void TowerReorder()
	{
		// Insertion-sorts tower and climbing vikings by height, highest first.
		Viking[] sites = new Viking[towerVikingCount+climbingVikingCount];

		int count = 0;
		int i;
		int j;
		bool found;
		for (i = 0; i < towerVikingCount; i ++)
		{
			Viking viking = towerViking[i];
			found = false;
			for (j = 0; j < count; j ++)
			{
				if (viking.trans.position.y > sites[j].trans.position.y)
				{
					int l;
					for (l = count; l > j; l --)
						sites[l] = sites[l-1];

					sites[j] = viking;
					count ++;
					found = true;
					break;
				}
			}

			if (!found)
			{
				sites[count++] = viking;
			}
		}

		for (i = 0; i < climbingVikingCount; i ++)
		{
			Viking viking = climbingViking[i];
			found = false;
			for (j = 0; j < count; j ++)
			{
				if (viking.trans.position.y > sites[j].trans.position.y)
				{
					int l;
					for (l = count; l > j; l --)
						sites[l] = sites[l-1];
					
					sites[j] = viking;
					count ++;
					found = true;
					break;
				}
			}
			
			if (!found)
			{
				sites[count++] = viking;
			}
		}

		// Assigns layer slots from the lowest viking upward in steps of 6. With four vikings, the
		// lowest gets maxLayerSlots-24 and the highest gets maxLayerSlots-6.
		int lowestLayer = GlobalObj.maxLayerSlots - 24;
		for (i = sites.Length - 1; i >= 0; i --)
		{
			sites[i].SetSlot(lowestLayer);
			lowestLayer   += 6;
		}
	}

	public virtual object CheckVikingClimbingCandidate(Viking viking)
	{
		if (viking && viking.towerIndex < 0 && viking.armor >= 0)
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Runs at most about once per lastCheckUnbuildTowerMaxTime seconds, and only for a finished
	/// tower with nobody climbing. If none of the nearby sectors holds a viking that could still
	/// join, the tower is destroyed.
	/// </summary>
	public virtual void CheckUnbuildTower()
	{
		if (siegeType == SiegeType.JUST_BUILD_TOWER)
			return;

		lastCheckUnbuildTowerTime += Time.deltaTime;
		if (lastCheckUnbuildTowerTime > lastCheckUnbuildTowerMaxTime)
		{
			lastCheckUnbuildTowerTime = 0;

			if (IsTowerReady() && climbingVikingCount <= 0)
			{
				if (siegeMgrSectorIndex < 0)
				{
					// Computed once: the sector just right of siegeStartX, clamped to the last
					// sector.
					siegeMgrSectorIndex = (int)ColSphereMgr.instance.colLayer[0].Pos2SectorIndex(siegeStartX);
					siegeMgrSectorIndex ++;
					
					if (siegeMgrSectorIndex >= ColSphereMgr.instance.colLayer[0].sectors.Length)
						siegeMgrSectorIndex = ColSphereMgr.instance.colLayer[0].sectors.Length - 1;
				}
				
				bool unbuildTower = true;
				int sectorIndex;
				int j;
				int currentSector = siegeMgrSectorIndex;
				
				ColSphereMgr.ColSphereLayer layer = ColSphereMgr.instance.colLayer[0];
				
				Viking viking = null;
				
				// Scans up to checkUnbuildTowerSectorCount sectors leftward. For example, starting
				// at sector 11 with the default 5, it checks sectors 11, 10, 9, 8 and 7, and stops
				// early at sector 0.
				for (sectorIndex = 0; sectorIndex < checkUnbuildTowerSectorCount; sectorIndex ++)
				{
					for (j = layer.sectors[currentSector].sphereCount-1; j >= 0; j --)
					{
						ColObject obj = layer.sphereArray[ layer.sectors[currentSector].objIndex[j] ].obj;
						viking = (Viking)obj.gameObject.GetComponent(typeof(Viking));
						if ((bool)CheckVikingClimbingCandidate(viking))
						{
							unbuildTower = false;
							break;
						}
					}
					
					currentSector --;
					if (currentSector < 0)
					{
						break;
					}
				}
				
				if (unbuildTower)
					DestroyTower(true);
			}
		}
	}

	public virtual void Update()
	{
		CheckUnbuildTower();
	}

	public virtual void OnDoorsDestroyed()
	{
		DestroyTower(true);
	}

	public virtual void Retreat()
	{
		// The flag also makes later AddViking calls order a retreat.
		retreat = true;
		if (siegeViking != null && siegeVikingCount > 0)
		{
			int i;
			for (i = 0; i < siegeVikingCount; i ++)
			{
				if (siegeViking[i] != null)
					siegeViking[i].OrderRetreat();
			}
		}

		DestroyTower(true);
	}

	public virtual void Main()
	{
	}

}

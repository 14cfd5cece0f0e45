/*
 * Detects rocks that pass through a circular hoop. Each frame, Update moves the hoop plane to the
 * transform and runs CheckRockVsPlaneCB on nearby projectile-layer objects. It then rescans the
 * candidate slots. A rock inside the hoop's disc is stored in a slot with the side of the plane it
 * started on, and it scores once when it is seen on the other side. A hoop can ride on an Airborne
 * parent, and OnRelease detaches it, fades it and destroys it. EnableCollision allocates the
 * slots, so it must run before any candidate method.
 */
using UnityEngine;

[System.Serializable]
public class CandidateData
{
	public Rock rock;
	public bool front;
	public int lastFrame;
	public bool scored;
	
	public CandidateData(){}
	public CandidateData(Rock _rock, bool _front, int _lastFrame)
	{
		rock = _rock;
		front = _front;
		lastFrame = _lastFrame;
	}
}

[System.Serializable]
public class Hoop : MonoBehaviour
{
	[System.NonSerializedAttribute]
	static public int maxCandidateCount = 4;
	
	public float radius;
	
	private Transform trans;
	private HingeJoint hinge;
	private Plane plane;
	private bool colEnabled;
	
	private Airborne airborneParent;
	
	public int hoopScore = 1;
	
	public MultiMaterialFadeMgr matMgr;
	
	private CandidateData[] candidate;
	
	// Use this for initialization
	public virtual void Start()
	{
		InitHoop();
	}
	
	public virtual void InitHoop()
	{
		InitHoop(null, Vector3.zero);
	}

	public virtual void InitHoop(Airborne parent, Vector3 offset)
	{
		// A non-null trans marks the hoop as initialised, so a later call does nothing. Start
		// therefore leaves a hoop already set up by InitHoop(parent, offset) untouched.
		if(trans == null)
		{
			matMgr.Init(gameObject);			
			
			airborneParent = parent;
			
			trans = transform;
			
			if(airborneParent)
			{
				airborneParent.SetHoop(this);
				// Position is set before parenting, so the offset is applied from the parent's
				// world position.
				trans.position = airborneParent.trans.position + offset;
				trans.parent = airborneParent.trans;
				rigidbody.isKinematic = true;
			}
			
			EnableCollision();
			
			gameObject.SetActive(true);		
		}
	}

	public virtual void EnableCollision()
	{
		// The plane and slots are created only once; re-enabling keeps the existing slots and
		// their contents.
		if(candidate == null)
		{	
			plane.SetNormalAndPosition(trans.forward, trans.position);
			candidate = new CandidateData[maxCandidateCount];
			for(int i=0;i<candidate.Length;i++)
				candidate[i] = new CandidateData();
		}
		colEnabled = true;
	}
	
	public virtual void DisableCollision()
	{
		colEnabled = false;
	}
	
	public virtual bool CollisionEnabled()
	{
		return(colEnabled);
	}
	
	public virtual void UpdatePlaneData()
	{
		if(CollisionEnabled())
			plane.SetNormalAndPosition(trans.forward, trans.position);
	}
	
	public virtual void UpdatePlaneCollision()
	{
		if(CollisionEnabled() && SceneDefs.instance != null)
			Util.ForAllColObjNearby (trans.position.x, radius * 2, ColSphereMgr.ColLayer.PROJECTILE_LAYER, CheckRockVsPlaneCB, this);
	}
	
	// Note: optimize this if required by maintaining a dictionary
	public virtual CandidateData Rock2CandidateData(Rock rock)
	{
		if(CollisionEnabled())
		{
			for(int i=0;i<candidate.Length;i++)
				if(candidate[i].rock == rock)
					return candidate[i];
		}
		
		return null;
	}
	
	public virtual bool AddRockCandidate(Rock rock)
	{
		// Takes the first empty slot; if all are full the rock is not tracked. The result is false
		// in every case.
		for(int i=0;i<candidate.Length;i++)
		{
			if(candidate[i].rock == null)
			{
				candidate[i].rock = rock;
				candidate[i].scored = false;
				candidate[i].front = plane.GetSide(rock.trans.position);
				candidate[i].lastFrame = GlobalObj.instance.frameCount;
				break;
			}
		}
		
		return(false);
	}
	
	public virtual bool CheckRock(Rock rock)
	{
		if(CollisionEnabled())
		{
			Vector3 rockPos = rock.trans.position;
			float planeDist = plane.GetDistanceToPoint(rockPos);
			float rockRadius = Rock.g_RockRadius[(int)rock.rockType];
			
			// A hit needs the rock centre within one rock radius of the plane and its projection
			// within radius of the hoop centre. Squared distances avoid a square root: with radius
			// 2, a projection 1.5 away gives 2.25 <= 4, a hit.
			if(Mathf.Abs(planeDist) <= rockRadius)
			{
				Vector3 projPoint = MathUtil.ProjectPointOnPlane(trans.forward, trans.position, rockPos);
				float rad2 = (projPoint - trans.position).sqrMagnitude;
				
				if(rad2 <= (radius * radius))
					return OnRockCollide(rock);
			}	
		}		

		return false;
	}
		
	public virtual bool OnRockCollide(Rock rock)
	{
		// Note: optimize this if required by maintaining a dictionary
		CandidateData candidateData = Rock2CandidateData(rock);
		
		// The first contact only records the rock and its starting side. A score needs a later
		// contact on the opposite side, and the scored flag stops a second score.
		if(candidateData != null)
		{
			candidateData.lastFrame = GlobalObj.instance.frameCount;
			bool front = plane.GetSide(rock.trans.position);
			if(front != candidateData.front && !candidateData.scored)
			{
				candidateData.scored = true;
				return OnHoop(rock);
			}
		}
		else
			AddRockCandidate(rock);
		
		return false;
	}
	
	public virtual bool OnHoop(Rock rock)
	{
		int multiplier = 1;
		SpecialEventType eventType = SpecialEventType.HOOP;
		
		// A burning rock triples the score and a ball doubles it; other types use 1. With
		// hoopScore 1, a burning rock shows "+3".
		switch(rock.rockType)
		{
		case Rock.RockType.BURNING_ROCK:
			multiplier = 3;
			eventType = SpecialEventType.HOOP_3X;
			break;
		case Rock.RockType.BALL:
			multiplier = 2;
			eventType = SpecialEventType.HOOP_2X;
			break;
		}

		string scoreText = "+" + (hoopScore * multiplier).ToString();
		GlobalObj.instance.SpecialEvent(eventType, trans.position, hoopScore * multiplier, scoreText);
		
		if(SceneDefs.instance)
			SceneDefs.instance.AddTransientStat(Profile.TransientStat.NUM_HOOP, hoopScore);
		
		if(airborneParent)
			airborneParent.OnHoop();
		
		return(true);
	}
	
    public virtual bool ValidRock(Rock rock) 
	{
        return((rock != null) && (rock.state == Rock.RockState.FLYING));
    }
	
	static public bool CheckRockVsPlaneCB(ColObject obj, object _data)
	{
        Rock rockObj = obj as Rock;
        Hoop self = _data as Hoop;
        // Short-circuit evaluation runs CheckRock only for rocks in the FLYING state.
        return(self.ValidRock(rockObj) && self != null && self.CheckRock(rockObj));
    }
	
	public virtual bool UpdateCandidates()
	{
		if(CollisionEnabled())
		{
			for(int i=0;i<candidate.Length;i++)
			{
				if(ValidRock(candidate[i].rock))
				{
					// This catches side changes outside the contact band, e.g. a fast rock in
					// front one frame and behind the next.
					if(!candidate[i].scored && (candidate[i].front != plane.GetSide(candidate[i].rock.trans.position)))
					{
						candidate[i].scored = true;
						OnHoop(candidate[i].rock);
						// Returns after the first score, so other slots are checked on the next
						// frame.
						return true;
					}
					// A rock not touched for more than one frame frees its slot. A slot whose
					// rock stops flying is freed as well.
					if((GlobalObj.instance.frameCount - candidate[i].lastFrame) > 1)
						candidate[i].rock = null;
				}
				else
					candidate[i].rock = null;
			}
		}
		
		return false;
	}
	
	// Update is called once per frame
	public virtual void Update()
	{
		// The plane is refreshed first, so collision and candidate checks both use the hoop's
		// current pose.
		UpdatePlaneData();
		UpdatePlaneCollision();
		UpdateCandidates();
		
		if(matMgr != null)
			matMgr.Update();
	}
		
	public virtual void OnRelease()
	{
		// Collision is disabled first, so a released hoop cannot score while it falls.
		DisableCollision();
		if(hinge)
			hinge.connectedBody = null;
		if(rigidbody)
		{
			rigidbody.gameObject.SetActive(true);
			rigidbody.isKinematic = false;
		}
		
		trans.parent = null;
		// Invoke by name: FadeAndDestroy runs after 0.5 s, then Kill after
		// MaterialFadeMgr.fadeOutTime.
		Invoke("FadeAndDestroy", 0.5f);
	}
	
	public virtual void FadeAndDestroy()
	{
		if(matMgr != null)
			matMgr.StartFadeOut();
		Invoke("Kill", MaterialFadeMgr.fadeOutTime);
	}
	
	public virtual void Kill()
	{
		Util.DestroyOffspring(gameObject);
	}
}

/*
 * Runs one archer through a small state machine. ReInit places the archer, registers it with
 * Fortress and starts the Show sequence, which ends in READY. While in READY, each late frame
 * bends the Spine2 bone by the angle that Attack last computed toward its target, and eases it
 * back to zero once a timer runs out. Hide and hide-show play the Show clip in reverse; a finished
 * hide kills the archer and unregisters it. Each coroutine re-checks state after every wait, so a
 * newer state change cancels an older sequence.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Archer : Soldier
{
    [System.NonSerialized]
    public static float RestoreMaxTimer = 2.5f;

	/// <summary>
	/// -1 means not registered with Fortress; ReInit sets it from AddArcher, and StartInvaded
	/// resets it so RemoveArcher runs only once.
	/// </summary>
	[HideInInspector] public int archerIndex = -1;

	private Transform pHierarchyRoot;
    private Transform spine2Trans;//root/pelvis/spine1/spine2
    private Transform arrowTrans;
    private Transform arcTrans;
    private AnimationState attackAnim;
    private AnimationState AimAnim;
    /// <summary>
    /// Degrees of extra rotation about Spine2's local Z, applied each READY frame; Attack sets it
    /// and UpdateReady eases it back to 0.
    /// </summary>
    private float spine2rot;
    /// <summary>
    /// Degrees per second at which spine2rot returns to zero, so with 60, a 30-degree bend clears
    /// in 0.5 s.
    /// </summary>
    public float spineRotSpeed = 1f;

    [HideInInspector] public bool restoreRotation;
    private float restoreTimer;
    private float lastAttackTime;

    public enum ArcherState
    {
        SHOW = 0,
        READY = 1,
        HIDE = 2,
        HIDE_SHOW = 3,
        INVADED = 4,
    }

    public ArcherState state;

    public override void Awake()
    {
        base.Awake();

        // The bone lookups run only while pHierarchyRoot is still unset; any missing link leaves
        // the deeper transforms null.
        if (pHierarchyRoot == null)
        {
            pHierarchyRoot = transform.FindChild("Archer_01");
            if (pHierarchyRoot != null)
            {
                spine2Trans = pHierarchyRoot.Find("Root/Pelvis/Spine1/Spine2");
                if (spine2Trans)
                {
					arcTrans = spine2Trans.Find ("Arm_L/Arc");
					if( arcTrans != null)
						arrowTrans = arcTrans.Find ("Arrow");
                }
            }
        }
    }

    public override void Start()
    {
        base.Start();
    }

	/// <summary>
	/// InitializeAnim runs before the Shoot and Aimming states are fetched from anim; the archer is
	/// always put in render slot 0.
	/// </summary>
	public virtual void ReInit( Vector3 pos, RenderLayer layer )
	{
		InitializeAnim();

		this.SetSlot ( 0, layer );

		//set animation
		attackAnim = anim[ "Shoot" ];
        AimAnim = anim["Aimming"];
		
		transform.position = pos;

		//add to defense
		archerIndex = Fortress.instance.AddArcher ( this );

		//init state
		StartShow();
	}

	public override void FrameLateUpdate()
	{
		switch( state )
		{
			case ArcherState.READY:
				UpdateReady();
				break;

			case ArcherState.SHOW:
			case ArcherState.HIDE:
			case ArcherState.INVADED:
				break;
		}
	}

    public virtual bool IsReady()
    {
        bool ready = (state == ArcherState.READY);

        if (ready)
        {
            // Ready once more than the scaled delay has passed since lastAttackTime, e.g.
            // ARROW_DELAY 1.0 × arrow mult 0.5 × global 2 = 1.0 s.
            ready = Mathf.Abs(Time.time - lastAttackTime) > (Profile.GetData(Profile.Improvement.ARROW_DELAY) * Arrow.arrowDelayMult[(int)Fortress.instance.selectedArrow] * SceneDefs.instance.globalArcherDelayMult);
        }

        return ready;
    }

	public virtual void Attack( Vector3 targetPos, GameObject pTarget )
	{
        lastAttackTime = Time.time;
		restoreRotation = false;

		// Shoot is queued first and Aimming after it, so the aim pose comes back when the shot
		// finishes.
		CrossFadeQueued("Shoot", 0, PlayMode.StopSameLayer, QueueMode.CompleteOthers);
		CrossFadeQueued("Aimming", 0, PlayMode.StopSameLayer);

		Arrow.ArrowType selArrow = Fortress.instance.selectedArrow;
		Arrow arrow = Fortress.instance.SpawnArrow();

		if( arrow )
		{
			GameObject pArrow = arrow.gameObject;
			if( pArrow )
			{
                switch (selArrow)
                {
                    case Arrow.ArrowType.NORMAL:
                    case Arrow.ArrowType.BERSERKER:
                        // Stats are counted per arrow the chosen type fires (2 for double, 3 for
                        // triple) before the extra arrows are spawned.
                        SaveData.instance.CurrentProfile().AddStat(Profile.Stat.NORMAL_ARROWS, 1);
                        SaveData.instance.AddArrowTotalStat(1);
                        break;
                    case Arrow.ArrowType.DOUBLE_ARROW:
                        SaveData.instance.CurrentProfile().AddStat(Profile.Stat.NORMAL_ARROWS, 2);
                        SaveData.instance.AddArrowTotalStat(2);
                        break;
                    case Arrow.ArrowType.TRIPLE_ARROW:
                        SaveData.instance.CurrentProfile().AddStat(Profile.Stat.NORMAL_ARROWS, 3);
                        SaveData.instance.AddArrowTotalStat(3);
                        break;
                    case Arrow.ArrowType.POWER_ARROW:
                        SaveData.instance.CurrentProfile().AddStat(Profile.Stat.POWER_ARROWS, 1);
                        SaveData.instance.AddArrowTotalStat(1);
                        break;
                    case Arrow.ArrowType.FLAK:
                        SaveData.instance.CurrentProfile().AddStat(Profile.Stat.FLAK_ARROWS, 1);
                        SaveData.instance.AddArrowTotalStat(1);
                        break;
                    case Arrow.ArrowType.FIRECRACKER:
                        SaveData.instance.CurrentProfile().AddStat(Profile.Stat.FIRECRACKER_ARROWS, 1);
                        SaveData.instance.AddArrowTotalStat(1);
                        break;

                    default:
                        break;
                }

				//if we are here, the arrow will shoot :D
				
				pArrow.transform.position = this.transform.position;
				// The arrow starts 1 unit above the archer, with z flattened to 0.
				pArrow.transform.position = new Vector3 ( pArrow.transform.position.x, pArrow.transform.position.y + 1, pArrow.transform.position.z );
				pArrow.transform.position = new Vector3 ( pArrow.transform.position.x, pArrow.transform.position.y, 0 );

				SceneDefs.SetupLayer ( pArrow.transform, GlobalObj.maxLayerSlots - 1, (int)RenderLayer.ARROW, arrow.GetArrowMat() );

				arrow.Initialize( targetPos, pTarget != null ? pTarget.transform : null );

				// 1 when the target is at or left of the archer, -1 when right; this matches the
				// signs FaceLeft and FaceRight use.
				float scaleX = targetPos.x <= trans.position.x ? 1f : -1;
				trans.localScale = new Vector3( scaleX, trans.localScale.y, trans.localScale.z );

                Vector3 arrDir = arrow.trans.right;
                Vector3 archerDir = trans.right * scaleX;
                // Both vectors are unit length, so the dot product is the cosine between them;
                // e.g. 0.5 gives Acos 60°. The clamp keeps rounding past ±1 from making Acos
                // return NaN.
                float angle = Vector3.Dot(arrDir, archerDir);
                spine2rot = Mathf.Acos(Mathf.Clamp(angle, -1f, 1f)) * Mathf.Rad2Deg;

                // Acos only yields 0–180, so a target below the archer flips the sign to bend
                // downward.
                if ( targetPos.y < trans.position.y)
                {
                    spine2rot *= -1;
                }

                spine2rot += Fortress.instance.spineAngleCompensation;
                // After the shared compensation is added, the bend is capped at ±100 degrees.
                spine2rot = Mathf.Clamp(spine2rot, -100, 100);

                restoreTimer = RestoreMaxTimer;
			}

			int multi;

			// Extra arrows carry no target transform. Double fires one aimed 1.5 below the target;
			// triple fires two, at -1.5 and then +1.5, because each extra raises targetPos by 3.
			switch( selArrow )
			{
				case Arrow.ArrowType.DOUBLE_ARROW:
					targetPos.y -= 1.5f;
					multi = 1;
					break;

				case Arrow.ArrowType.TRIPLE_ARROW:
					targetPos.y -= 1.5f;
					multi = 1 + 1;
					break;

				default:
					multi = 0;
					break;
			}

			for( int i = 0; i < multi; i++ )
			{
				arrow = Fortress.instance.SpawnArrow();

				if( arrow )
				{
					pArrow = arrow.gameObject;

					if( pArrow )
					{
						pArrow.transform.position = this.transform.position;
                        pArrow.transform.position = new Vector3(pArrow.transform.position.x, pArrow.transform.position.y + 1, pArrow.transform.position.z);
                        pArrow.transform.position = new Vector3(pArrow.transform.position.x, pArrow.transform.position.y, 0);

                        SceneDefs.SetupLayer(pArrow.transform, GlobalObj.maxLayerSlots - 1, (int)RenderLayer.ARROW, arrow.GetArrowMat());

                        arrow.Initialize(targetPos, null);

						targetPos.y += 3f;
					}
				}
			}
		}		
	}

	public virtual void StartReady()
	{
		CrossFade( "Aimming", 0.1f );
		state = ArcherState.READY;
	}

	public virtual void UpdateReady()
	{
        // Nothing happens while spine2rot is exactly zero; otherwise the rotation is applied every
        // READY frame, including while the countdown is still running.
        if (spine2rot != 0)
        {
            if (restoreTimer > 0)
            {
                // Restore triggers only on the frame the timer drops below zero; after that the >0
                // check stops further countdown until Attack resets it.
                restoreTimer -= Time.deltaTime;
                if (restoreTimer < 0)
                {
                    OnRestoreRotation();
                }
            }

            if (restoreRotation)
            {
                // Each branch steps toward zero and snaps to exactly 0 on overshoot, which also
                // clears restoreRotation.
                if (spine2rot > 0)
                {
                    spine2rot -= Time.deltaTime * spineRotSpeed;
                    if (spine2rot <= 0)
                    {
                        spine2rot = 0;
                        restoreRotation = false;
                    }
                }
                else if (spine2rot < 0)
                {
                    spine2rot += Time.deltaTime * spineRotSpeed;
                    if (spine2rot >= 0)
                    {
                        spine2rot = 0;
                        restoreRotation = false;
                    }
                }
            }
            spine2Trans.Rotate(new Vector3(0, 0, spine2rot), Space.Self);
        }
    }

	public virtual void StartInvaded()
	{
		state = ArcherState.INVADED;
		RequestKill();

		if( archerIndex >= 0 ) 
		{
			Fortress.instance.RemoveArcher( this );
			archerIndex = -1;
		}
	}

	public virtual void StartShow()
	{
		state = ArcherState.SHOW;
		StartCoroutine(DoShow());
	}

	IEnumerator DoShow()
	{
        // All renderer objects are hidden for a random 0.5–1.5 s so archers pop in staggered; they
        // are re-enabled before the state check.
        Component[] renderers = GetComponentsInChildren(typeof(Renderer));

        foreach (Renderer render in renderers)
        {
            render.gameObject.SetActive(false);
        }

        yield return new WaitForSeconds(Random.Range( .5f, 1.5f ));

        foreach (Renderer render in renderers)
        {
            render.gameObject.SetActive(true);
        }

		if( state != ArcherState.SHOW ) yield break;

		CrossFade( "Show", 0f );
        float animSpeed = Random.Range(.8f, 1.2f);
        // A random 0.8–1.2 speed varies each archer's Show; the wait uses the clip length.
        anim["Show"].speed = animSpeed;
		yield return new WaitForSeconds( anim["Show"].length );
		
		if( state != ArcherState.SHOW ) yield break;
		
		if( state != ArcherState.INVADED )
			StartReady();
	}

	public virtual void StartHide( float delayTime )
	{
		if( state != ArcherState.HIDE )
		{
			state = ArcherState.HIDE;
			StartCoroutine( DoHide( delayTime ) );
		}
	}

	/// <summary>
	/// Show is played backwards from its end to act as a hide; if still in HIDE after the clip
	/// length, the archer is invaded.
	/// </summary>
	IEnumerator DoHide( float delayTime )
	{
		yield return new WaitForSeconds( delayTime );

		if( state != ArcherState.HIDE ) yield break;

		CrossFade( "Show", 0f );
		AnimationState aState = anim[ "Show" ];
		aState.normalizedTime = 1f;
		aState.speed = -1f;
		yield return new WaitForSeconds( anim[ "Show" ].length );
		
		if( state != ArcherState.HIDE ) yield break;
		
		StartInvaded();
	}

	public virtual void StartHideShow( float delayTime, float hideTime )
	{
		if( state != ArcherState.HIDE_SHOW )
		{
			state = ArcherState.HIDE_SHOW;
			StartCoroutine( DoHideShow( delayTime, hideTime ) );
		}
	}

	/// <summary>
	/// Same reversed Show, but it waits hideTime instead of the clip length, then restarts the full
	/// StartShow sequence.
	/// </summary>
	IEnumerator DoHideShow( float delayTime, float hideTime )
	{
		yield return new WaitForSeconds( delayTime );

		if( state != ArcherState.HIDE_SHOW ) yield break;

		CrossFade( "Show", 0f );
		AnimationState aState = anim[ "Show" ];
		aState.normalizedTime = 1f;
		aState.speed = -1f;
		yield return new WaitForSeconds( hideTime );
		
		if( state != ArcherState.HIDE_SHOW ) yield break;
		
		StartShow();
	}

	/// <summary>
	/// For each material, the render queue is rewritten only when the shared material's queue
	/// differs from the layer's entry.
	/// </summary>
	public virtual void SetSlot( int newSlot, RenderLayer layer )
	{
		SceneDefs.SetupLayer ( null, newSlot, (int)layer );
		
		foreach( Renderer rndr in GetComponentsInChildren( typeof( Renderer ) ) )
		{
			//do each material in the model (both material data for optimize care)
			for( int j = 0; j < rndr.materials.Length; j++ )
			{
				if( rndr.sharedMaterials[ j ].renderQueue != LayerDefs.g_RenderLayerQueue[ (int)layer ] )
					rndr.materials[ j ].renderQueue = LayerDefs.g_RenderLayerQueue[ (int)layer ];
			}
		}
	}

	public virtual void OnInvaded( float delayTime )
	{
		StartHide( delayTime );
	}

    public virtual void OnHiveHit(float delayTime, float hideTime)
    {
        StartHideShow(delayTime, hideTime);
    }

    public virtual void OnRestoreRotation()
    {
        restoreRotation = true;
    }

	public virtual bool ValidArcher()
	{
		// True in SHOW, READY and HIDE_SHOW.
		return ( state != ArcherState.HIDE ) && ( state != ArcherState.INVADED );
	}

	public virtual bool CanHideShow()
	{
		// Only SHOW and READY qualify, so a hide-show cannot restart itself or interrupt a hide.
		return ( state == ArcherState.SHOW ) || ( state == ArcherState.READY );
	}

	public virtual void FaceRight()
	{
		transform.localScale = new Vector3( -1f, transform.localScale.y, transform.localScale.z );
	}
	
	public virtual void FaceLeft()
	{
		transform.localScale = new Vector3( 1f, transform.localScale.y, transform.localScale.z );
	}

	public override void EndTalk()
	{
		// After talking, the archer returns to the aim pose.
		if( talking )
		{
			talking = false;
			CrossFade (  "Aimming", 0.1f );
		}
	}

	public override Color GetTalkColor()
	{
		return ConstData.instance.archerColor;
	}

	public override SoundType GetSpeechType()
	{
		return SoundType.SOLDIER_SPEECH_01;
	}
}

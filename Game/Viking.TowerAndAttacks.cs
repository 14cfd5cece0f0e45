    /*
     * Runs a viking's siege behaviour: building a shield tower with other vikings, climbing it,
     * setting up melee, ranged and bomb attacks, leaving siege managers, and dying. Tower building
     * is staged: the Step0/1/2 starters each run a coroutine that moves the viking to its spot by
     * the wall, plays a jump clip while scaling to SiegeMgr.towerVikingScale, then reports back to
     * siegeMgr, which starts the next stage. Climbing pairs DoStartClimbAnim with the per-frame
     * UpdateClimbTower. Animation event callbacks set the bClimbing, bClimbTerminalVelocity,
     * bClimbCheckHeight and bTowerClimbed flags that drive that update. State, towerIndex,
     * climbIndex and posParent are shared by all these paths, and StopAllCoroutines calls cancel
     * any stage still pending when the viking leaves it.
     */
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    using Boo.Lang;
    using UnityScript.Lang;

public partial class Viking : Character
{
    /// <summary>
    /// Checks once per second until siegeMgr's towerStep passes 1 while this viking still holds a
    /// climb slot, then starts the final jump. If the slot is gone (climbIndex &lt; 0) it hands the
    /// viking back through OnVikingReady instead. It ends without acting if state leaves
    /// CLIMB_TOWER between checks.
    /// </summary>
    IEnumerator DoStartClimbAnim()
    {
        if (!siegeMgr)
            yield break;

        while (true)
        {
            if ((int)siegeMgr.towerStep > 1 && climbIndex >= 0)
            {
                AudioMgr.instance.PlayClip(SoundType.VIKING_JUMP, trans.position.x);
                // The jump resets every climb flag, so UpdateClimbTower only moves the viking once
                // animation events set bClimbTerminalVelocity, bClimbCheckHeight or bTowerClimbed
                // again.
                Shield_Tower_Jump_Viking_4(0.15f);
                bClimbing = true;
                bClimbCheckHeight = false;
                bTowerClimbed = false;
                bClimbTerminalVelocity = false;

                float animLength = anim.animation["Shield_Tower_Jump_Viking_4"].length;
                // The scale tween ends just before the clip does, with a floor of 0.1 s: a 0.5 s
                // clip scales over 0.45 s, and a 0.12 s clip over 0.1 s.
                iTween.ScaleTo(gameObject, iTween.Hash("x", SiegeMgr.towerVikingScale, "y", SiegeMgr.towerVikingScale, "time", Mathf.Max(0.1f, animLength - 0.05f)));

                yield return new WaitForSeconds(animLength);
                // When the viking has left CLIMB_TOWER by the time the clip ends, any tween still
                // running on it is stopped.
                if (state != VikingState.CLIMB_TOWER)
                    iTween.Stop(gameObject);
                yield break;
            }

            if (climbIndex < 0)
            {
                siegeMgr.OnVikingReady(this);
                yield break;
            }

            yield return new WaitForSeconds(1f);
            if (state != VikingState.CLIMB_TOWER)
                yield break;
        }
    }

    /// <summary>
    /// Per-frame climb update. Vertical motion comes from gravity first, then from the climb flags
    /// that animation events set in turn.
    /// </summary>
    public virtual void UpdateClimbTower()
    {
        // While the attack idle clip is still showing, the climb sequence is started from here.
        if (currentAnim == "Attack_01_Idle")
            StartClimbAnim();

        // Gravity runs until UpdateGravity reports done, then it is switched off and the viking is
        // marked airborne for the climb.
        if (updateGravity)
            if (UpdateGravity())
            {
                updateGravity = false;
                onGround = false;
            }

        if (bClimbing)
        {
            float floorHeight = 0f;

            // The landing check runs only after OnClimbTop. Once the viking reaches or passes the
            // floor height, it is snapped to the floor and the clip is given its normal speed
            // again, since the terminal-velocity phase froze it. The climb then ends and the
            // landing handler runs.
            if (bClimbCheckHeight)
            {
                floorHeight = GetFloorHeight();
                if (trans.position.y <= floorHeight)
                {
                    Vector3 position = trans.position;
                    position.y = floorHeight;
                    trans.position = position;
                    bClimbTerminalVelocity = false;
                    anim.animation["Shield_Tower_Jump_Viking_4"].speed = 1f;
                    bClimbing = false;
                    OnEventShieldTowerJump4_End();
                    return;
                }
            }

            // In the terminal-velocity phase the clip is frozen and the viking drifts by
            // meanVelocity each frame. For example, (2, -5) with a smoothDeltaTime of 0.02 moves
            // it 0.04 right and 0.1 down.
            if (bClimbTerminalVelocity)
            {
                anim.animation["Shield_Tower_Jump_Viking_4"].speed = 0f;

                float x = trans.position.x + meanVelocity.x * Time.smoothDeltaTime;
                Vector3 position = trans.position;
                position.x = x;
                trans.position = position;

                float y = trans.position.y + meanVelocity.y * Time.smoothDeltaTime;
				position = trans.position;
                position.y = y;
                trans.position = position;
            }
            else if (bTowerClimbed)
            {
                // After OnBuildTowerStep4Ready, landing is accepted within 0.2 of the floor on
                // either side: y 3.15 over a floor at 3.0 snaps down. bClimbing is cleared by
                // ExitTower inside the landing handler.
                floorHeight = GetFloorHeight();
                if (Mathf.Abs(trans.position.y - floorHeight) < 0.2f)
                {
                    Vector3 position = trans.position;
                    position.y = floorHeight;
                    trans.position = position;
                    OnEventShieldTowerJump4_End();
                }
            }
        }
    }

    /// <summary>
    /// Cancels pending coroutines, such as a climb or attack stage, so none of them can act after
    /// the switch to tower building.
    /// </summary>
    public virtual void StartBuildTower()
    {
		StopAllCoroutines();
        state = VikingState.BUILD_TOWER;
    }

    public virtual bool IsBuildingTower()
    {
        return state == VikingState.BUILD_TOWER;
    }

    public virtual void UpdateBuildTower()
    {
        if (updateGravity)
            if (UpdateGravity())
                updateGravity = false;
    }

    /// <summary>
    /// Releases the viking from a tower that no longer exists. Its scale is kept while it is
    /// destroying an object; otherwise it gets its stored scale back. Its slots, protection,
    /// pending stages and parent link are all dropped before it starts jumping.
    /// </summary>
    public virtual void TowerDestroyed()
    {
        if (state != VikingState.DESTROYING_OBJ)
            OnRestoreScale();
        towerIndex = -1;
        climbIndex = -1;
        shieldTowerProtected = false;
        StopAllCoroutines();
        posParent = null;
        if (anim)
            StartJumping(false);
    }

    /// <summary>
    /// Each tower entry point and event handler needs a tower slot and the BUILD_TOWER state, so
    /// late events from an abandoned tower are ignored.
    /// </summary>
    public virtual void StartBuildTowerStep0()
    {
        if (towerIndex < 0 || state != VikingState.BUILD_TOWER)
            return;
        StartCoroutine(DoStartBuildTowerStep0());
    }

    /// <summary>
    /// Stage 0, the bottom viking. It straightens any tilt over 3.5 degrees, steps back to
    /// MeleeAttackDistance(1) from the wall if it is more than 0.1 off, then plays
    /// Shield_Tower_Init. Unity reports eulerAngles.z in the range 0..360, so a slight clockwise
    /// tilt reading 358 is straightened too.
    /// </summary>
    IEnumerator DoStartBuildTowerStep0()
    {
        if (Mathf.Abs(trans.eulerAngles.z) > 3.5f)
        {
            iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easeType", "linear", "time", 0.1f));
            yield return new WaitForSeconds(0.11f);
        }

        float targetDist = siegeMgr.MeleeAttackDistance(1);
        float dist2Wall = siegeMgr.transform.position.x - trans.position.x;
        // Worked example: targetDist 1.5, wall at x 10 and viking at 8.2 give dist2Wall 1.8 and a
        // correction of -0.3, so the viking steps to x 8.5 on the floor.
        float correctionDist = targetDist - dist2Wall;
        if (Mathf.Abs(correctionDist) > 0.1f)
        {
            CrossFade("StepBack_Attack_01", 0.1f);
            Vector2 vTargetPos = siegeMgr.transform.position;
			vTargetPos.x = vTargetPos.x - targetDist;
			vTargetPos.y = SceneDefs.instance.GetFloorHeight(vTargetPos.x);

			float backTime = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", vTargetPos.x, "y", vTargetPos.y, "easeType", "linear", "time", backTime));

            yield return new WaitForSeconds(backTime + 0.1f);
            if (state != VikingState.BUILD_TOWER)
            {
                iTween.Stop(gameObject);
                yield break;
            }
            // After the tween, the viking is put exactly on the target so that later tower offsets
            // start from the computed spot.
            trans.position = new Vector3(vTargetPos.x, vTargetPos.y, trans.position.z);
            Shield_Tower_Init(0.15f);
        }
        else
        {
            Shield_Tower_Init(0.15f);
        }

        // The viking in tower slot 1 starts its stage while this one is still playing
        // Shield_Tower_Init, so the two clips overlap.
        siegeMgr.towerViking[1].StartBuildTowerStep1();
        float animLength = anim.animation["Shield_Tower_Init"].length;
        iTween.ScaleTo(gameObject, iTween.Hash("x", SiegeMgr.towerVikingScale, "y", SiegeMgr.towerVikingScale, "time", Mathf.Max(0.1f, animLength - 0.05f)));

        yield return new WaitForSeconds(animLength);
        if (state != VikingState.BUILD_TOWER)
            yield break;

        // siegeMgr is told only after the full init clip, and only if the viking is still
        // building.
        siegeMgr.BuildTowerStep0Ready();
    }

    public virtual void StartBuildTowerWait()
    {
        if (towerIndex < 0 || state != VikingState.BUILD_TOWER)
            return;
        StartCoroutine(DoStartBuildTowerWait());
    }

    /// <summary>
    /// Waits one clip length when the current clip does not loop; with a looping clip it ends at
    /// once.
    /// </summary>
    IEnumerator DoStartBuildTowerWait()
    {
        if (anim.animation[currentAnim].wrapMode != WrapMode.Loop)
            yield return new WaitForSeconds(anim.animation[currentAnim].length);
    }

    public virtual void StartBuildTowerStep1()
    {
        if (towerIndex < 0 || state != VikingState.BUILD_TOWER)
            return;
        StartCoroutine(DoStartBuildTowerStep1());
    }

    /// <summary>
    /// Stage 1 for the second viking. It straightens like stage 0, but aligns to
    /// MeleeAttackDistance(0) with a looser 0.25 tolerance. It is marked airborne because it jumps
    /// onto the viking below.
    /// </summary>
    IEnumerator DoStartBuildTowerStep1()
    {
        onGround = false;

        if (Mathf.Abs(trans.eulerAngles.z) > 3.5f)
        {
            iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easeType", "linear", "time", 0.1f));
            yield return new WaitForSeconds(0.11f);
        }

        float targetDist = siegeMgr.MeleeAttackDistance(0);
        float dist2Wall = siegeMgr.transform.position.x - trans.position.x;
        float correctionDist = targetDist - dist2Wall;
        if (Mathf.Abs(correctionDist) > 0.25f)
        {
            CrossFade("StepBack_Attack_01", 0.1f);
            
            Vector2 vTargetPos = siegeMgr.transform.position;
            vTargetPos.x = vTargetPos.x - targetDist;
            vTargetPos.y = SceneDefs.instance.GetFloorHeight(vTargetPos.x);

			float backTime = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", vTargetPos.x, "y", vTargetPos.y, "easeType", "linear", "time", backTime));

            yield return new WaitForSeconds(backTime + 0.1f);
            if (state != VikingState.BUILD_TOWER)
                yield break;
        }

		// The jump and the scale tween run together. BuildTowerStep1Ready is reported only if the
		// viking is still building once the clip ends.
		AudioMgr.instance.PlayClip(SoundType.VIKING_JUMP, trans.position.x);
		Shield_Tower_Jump_Viking_2(0.15f);

        float animLength = anim.animation["Shield_Tower_Jump_Viking_2"].length;
		iTween.ScaleTo(gameObject, iTween.Hash("x", SiegeMgr.towerVikingScale, "y", SiegeMgr.towerVikingScale, "time", Mathf.Max(0.1f, animLength - 0.05f)));

		yield return new WaitForSeconds(animLength);
        if (state != VikingState.BUILD_TOWER)
            yield break;

        siegeMgr.BuildTowerStep1Ready();
    }

    public virtual void StartBuildTowerStep2()
    {
        if (towerIndex < 0 || state != VikingState.BUILD_TOWER)
            return;
        StartCoroutine(DoStartBuildTowerStep2());
    }

    /// <summary>
    /// Stage 2 follows stage 1's steps, using the Shield_Tower_Jump_Viking_3 clip and reporting
    /// BuildTowerStep2Ready.
    /// </summary>
    IEnumerator DoStartBuildTowerStep2()
    {
        onGround = false;

        if (Mathf.Abs(trans.eulerAngles.z) > 3.5f)
        {
            iTween.RotateTo(gameObject, iTween.Hash("z", 0, "easeType", "linear", "time", 0.1f));
            yield return new WaitForSeconds(0.11f);
        }

        float targetDist = siegeMgr.MeleeAttackDistance(0);
        float dist2Wall = siegeMgr.transform.position.x - trans.position.x;
        float correctionDist = targetDist - dist2Wall;
        if (Mathf.Abs(correctionDist) > 0.25f)
        {
            CrossFade("StepBack_Attack_01", 0.1f);
            Vector2 vTargetPos = siegeMgr.transform.position;
			vTargetPos.x = vTargetPos.x - targetDist;
			vTargetPos.y = SceneDefs.instance.GetFloorHeight(vTargetPos.x);

			float backTime = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", vTargetPos.x, "y", vTargetPos.y, "easeType", "linear", "time", backTime));

			yield return new WaitForSeconds(backTime + 0.1f);
            if (state != VikingState.BUILD_TOWER)
            {
                iTween.Stop(gameObject);
                yield break;
            }
        }

        AudioMgr.instance.PlayClip(SoundType.VIKING_JUMP, trans.position.x);
		Shield_Tower_Jump_Viking_3(0.15f);

        float animLength = anim.animation["Shield_Tower_Jump_Viking_3"].length;
		iTween.ScaleTo(gameObject, iTween.Hash("x", SiegeMgr.towerVikingScale, "y", SiegeMgr.towerVikingScale, "time", Mathf.Max(0.1f, animLength - 0.05f)));

        yield return new WaitForSeconds(animLength);
        if (state != VikingState.BUILD_TOWER)
            yield break;

        siegeMgr.BuildTowerStep2Ready();
    }

    /// <summary>
    /// Animation-event handlers: once an init, impact or jump clip ends, the viking holds the
    /// shield idle pose and counts as shield-protected.
    /// </summary>
    public virtual void OnEventShield_Tower_Init_End()
    {
        if (towerIndex < 0 || state != VikingState.BUILD_TOWER)
            return;
        CrossFade("Shield_Tower_Idle", 0.1f);
        shieldTowerProtected = true;
    }

    public virtual void OnEventShield_Tower_Impact_End()
    {
        if (towerIndex < 0 || state != VikingState.BUILD_TOWER)
            return;
        CrossFade("Shield_Tower_Idle", 0.1f);
        shieldTowerProtected = true;
    }

    /// <summary>
    /// After a jump, the viking also settles onto its parent, 0.25 below the parent point, over
    /// 0.05.
    /// </summary>
    public virtual void OnEventShieldTowerJump_End()
    {
        if (towerIndex < 0 || state != VikingState.BUILD_TOWER)
            return;
        CrossFade("Shield_Tower_Idle", 0.1f);
        shieldTowerProtected = true;

        if (posParent)
        {
            Vector3 posOffset = new Vector3(0f, -0.25f, 0f);
            SetPosParentOffsetTarget(posParent, 0.05f, posOffset);
        }
    }

    public virtual void OnRestoreScale()
    {
        trans.localScale = scale;
    }

    /// <summary>
    /// Detaches the viking from tower motion but keeps towerIndex and climbIndex; TowerDestroyed is
    /// the method that resets those.
    /// </summary>
    public virtual void ExitTower()
    {
        shieldTowerProtected = false;
        bClimbing = false;
        StopAllCoroutines();
        posParent = null;
    }

    /// <summary>
    /// Set by an animation event; switches UpdateClimbTower to constant-velocity drift.
    /// </summary>
    public virtual void OnClimbTerminalVelocity()
    {
        bClimbTerminalVelocity = true;
    }

    /// <summary>
    /// Set by an animation event; enables the floor check that ends the climb.
    /// </summary>
    public virtual void OnClimbTop()
    {
        bClimbCheckHeight = true;
    }

    /// <summary>
    /// Ends the climb. Landing past the fortress x counts as inside the fortress; otherwise the
    /// viking goes back to running.
    /// </summary>
    public virtual void OnEventShieldTowerJump4_End()
    {
        onGround = true;
        ExitTower();
		if(trans.position.x > Fortress.instance.GetPos().x)
            OnInsideFortress();
        else
            StartRunning();
    }

    /// <summary>
    /// IsAlive is checked after OnInvade, so if the viking is no longer alive then, neither door
    /// breaking nor looting starts. Doors are attacked only while intact and the fortress can be
    /// invaded.
    /// </summary>
    public virtual void OnInsideFortress()
    {
        OnInvade();
        if (IsAlive())
        {
            if (!Fortress.instance.DoorsDestroyed() && Fortress.instance.canBeInvaded)
                StartDestroyDoors();
            else
                StartLooting();
        }
    }

    /// <summary>
    /// Runs on the viking being stood on: it plays the step sound, then the impact clip at once on
    /// its layer, and re-seats it on its parent.
    /// </summary>
    public virtual void OnStepOnViking()
    {
        AudioMgr.instance.PlayClipEx(SoundType.TOWER_STEP, trans.position.x, 1f, 16);
        Shield_Tower_Impact(0.1f, PlayMode.StopSameLayer, QueueMode.PlayNow);
        if (posParent)
            SetPosParentOffset(posParent, 0.05f);
    }

    /// <summary>
    /// Passes the step to the viking one slot lower. The bottom viking, at slot 0, has nobody below
    /// it.
    /// </summary>
    public virtual void OnStepOnVikingBelow()
    {
        if (towerIndex < 0 || state != VikingState.BUILD_TOWER)
            return;
        if (towerIndex > 0)
        {
            Viking viking = siegeMgr.towerViking[towerIndex - 1];
            if (viking)
                viking.OnStepOnViking();
        }
    }

    /// <summary>
    /// Like OnStepOnVikingBelow, but it also parents this viking to the lower viking's shield, 0.25
    /// below it.
    /// </summary>
    public virtual void OnLinkToVikingBelow()
    {
        if (towerIndex < 0 || state != VikingState.BUILD_TOWER)
            return;
        if (towerIndex > 0)
        {
            Viking viking = siegeMgr.towerViking[towerIndex - 1];
            if (viking)
            {
                viking.OnStepOnViking();
                Vector3 posOffset = new Vector3(0f, -0.25f, 0f);
                SetPosParentOffsetTarget(viking.shield, 0.05f, posOffset);
            }
        }
    }

    /// <summary>
    /// Reports to siegeMgr only for a viking holding a climb slot. bTowerClimbed is set regardless,
    /// which enables the near-floor landing test in UpdateClimbTower.
    /// </summary>
    public virtual void OnBuildTowerStep4Ready()
    {
        if (siegeMgr && climbIndex >= 0)
            siegeMgr.BuildTowerStep4Ready(this);
        bTowerClimbed = true;
    }

    public virtual bool IsMeleeAttacking()
    {
        return state == VikingState.MELEE_ATTACK;
    }

    /// <summary>
    /// Steps back along the floor to targetDist from the wall when more than 0.25 off, then waits
    /// out the step clip plus 0.1 s. Within tolerance it finishes at once.
    /// </summary>
    public virtual IEnumerator CheckStepBack(float targetDist)
    {
        float dist2Wall = siegeMgr.transform.position.x - trans.position.x;
        float correctionDist = targetDist - dist2Wall;
        if (Mathf.Abs(correctionDist) > 0.25f)
        {
            CrossFade("StepBack_Attack_01", 0.1f);
            Vector2 vTargetPos = siegeMgr.transform.position;
            vTargetPos.x = vTargetPos.x - targetDist;
            vTargetPos.y = SceneDefs.instance.GetFloorHeight(vTargetPos.x);

			float backTime = anim.animation["StepBack_Attack_01"].length;
			iTween.MoveTo(gameObject, iTween.Hash("x", vTargetPos.x, "y", vTargetPos.y, "easeType", "linear", "time", backTime));

            yield return new WaitForSeconds(backTime + 0.1f);
        }
    }

    public virtual void ExitMeleeAttack()
    {
        StopAllCoroutines();
    }

    public virtual void StartMeleeAttack()
    {
        // Guards against re-entry. The state is set before the coroutine starts so repeated calls
        // in the same frame return early.
        if (!siegeMgr || state == VikingState.MELEE_ATTACK)
            return;
        state = VikingState.MELEE_ATTACK;
        StartCoroutine(DoStartMeleeAttack());
    }

    public virtual bool IsRangedAttacking()
    {
        return state == VikingState.RANGED_ATTACK;
    }

    public virtual void ExitRangedAttack()
    {
        StopAllCoroutines();
    }

    public virtual void StartDelayedRangedAttack(float delay)
    {
        state = VikingState.DELAYED_RANGED_ATTACK;
        rangeAttackDelay = delay;
        CrossFade("Attack_01_Idle", 0.33f, PlayMode.StopAll);
    }

    /// <summary>
    /// Counts the delay down by frame time; for example, 0.5 s at 60 fps fires after about 30
    /// frames, the first frame where the delay is at or below 0.
    /// </summary>
    public virtual void UpdateDelayedRangedAttack()
    {
        rangeAttackDelay = rangeAttackDelay - Time.deltaTime;
        if (rangeAttackDelay <= 0)
            StartRangedAttack();
    }

    /// <summary>
    /// Needs a ranged siege manager or a RangeAttackObstacle, otherwise Decide picks a new action.
    /// A camouflaged viking is revealed. In a vehicle it attacks where it is; on foot it walks to
    /// rangedAttackPos first.
    /// </summary>
    public virtual void StartRangedAttack()
    {
        if (!rangedSiegeMgr)
        {
            RangeAttackObstacle rangeAttackObstacle = obstacle as RangeAttackObstacle;
            if (!rangeAttackObstacle)
            {
                Decide();
                return;
            }
        }
        if (camouflage)
            UnhideFromCamouflage();
        if (vehicle != null)
        {
            state = VikingState.RANGED_ATTACK;
            StartCoroutine(DoStartRangedAttack());
        }
        else
        {
            // The viking walks only when the attack spot is more than 0.15 ahead: a spot at 5 and
            // x 4.7 gives 0.3, so it moves. At x 5.4 it gives -0.4, so it attacks from where it
            // stands.
            float distToAttackPos = rangedAttackPos - trans.position.x;
            if (distToAttackPos > 0.15f)
                MoveTo(rangedAttackPos, VikingState.RANGED_ATTACK);
            else
            {
                state = VikingState.RANGED_ATTACK;
                StartCoroutine(DoStartRangedAttack());
            }
        }
    }

    /// <summary>
    /// The step-back clip starts before the source is checked. The move needs a ranged siege
    /// manager or a RangeAttackObstacle; with neither, Decide runs and no tween starts. The target
    /// x comes from targetPos and y from the floor, replacing the source's coordinates.
    /// </summary>
    public virtual IEnumerator CheckRangedStepBack(float targetPos)
    {
        CrossFade("StepBack_Attack_01", 0.1f);
        Vector2 vTargetPos = new Vector2();
        if (rangedSiegeMgr)
            vTargetPos = rangedSiegeMgr.transform.position;
        else
        {
            RangeAttackObstacle rangeAttackObstacle = obstacle as RangeAttackObstacle;
            if (rangeAttackObstacle)
                vTargetPos = rangeAttackObstacle.attackPoint;
            else
            {
                Decide();
                yield break;
            }
        }
        vTargetPos.x = targetPos;
        vTargetPos.y = SceneDefs.instance.GetFloorHeight(vTargetPos.x);

		float backTime = anim.animation["StepBack_Attack_01"].length;
		iTween.MoveTo(gameObject, iTween.Hash("x", vTargetPos.x, "y", vTargetPos.y, "easeType", "linear", "time", backTime));

        yield return new WaitForSeconds(backTime + 0.1f);
    }

    public virtual void UpdateRangedAttack()
    {
        UpdateCharHeight();
    }

    /// <summary>
    /// Snaps the viking to the sampled ground height and aligns its up direction to the ground
    /// normal. This applies only when the floor index leaves at least one sample after it;
    /// elsewhere the position is unchanged.
    /// </summary>
    public virtual void UpdateCharHeight()
    {
        float posX = trans.position.x;
        int floorIndex = SceneDefs.instance.GetFloorIndex(trans.position.x);
        if (floorIndex >= 0 && floorIndex < SceneDefs.instance.groundHeightSampleCount - 1)
        {
            GroundHit floorHit = SceneDefs.instance.GetFloorHit(posX, floorIndex);
            UpdateUpFromGroundNormal(floorHit.normal);
            float height = floorHit.height;
			Vector3 position = trans.position;
			position.y = height;
			trans.position = position;
		}
    }

    public virtual bool IsBombAttacking()
    {
        return state == VikingState.BOMB_ATTACK;
    }

    public virtual void ExitBombAttack()
    {
        StopAllCoroutines();
    }

    public virtual void StartBombAttack()
    {
        // Without a bomb siege manager or any bombs left, the viking retreats. Otherwise it
        // follows the same 0.15 walk-or-attack rule as the ranged attack.
        if (!bombSiegeMgr || bombCount <= 0)
            StartRetreat();
        else
        {
            float distToAttackPos = bombAttackPos - trans.position.x;
            if (distToAttackPos > 0.15f)
                MoveTo(bombAttackPos, VikingState.BOMB_ATTACK);
            else
            {
                state = VikingState.BOMB_ATTACK;
                StartCoroutine(DoStartBombAttack());
            }
        }
    }

    /// <summary>
    /// Reads bombSiegeMgr.transform directly, so callers must have bombSiegeMgr set.
    /// </summary>
    public virtual IEnumerator CheckBombStepBack(float targetPos)
    {
        CrossFade("StepBack_Attack_01", 0.1f);
        Vector2 vTargetPos = bombSiegeMgr.transform.position;
        vTargetPos.x = targetPos;
        vTargetPos.y = SceneDefs.instance.GetFloorHeight(vTargetPos.x);

        float backTime = anim.animation["StepBack_Attack_01"].length;
		iTween.MoveTo(gameObject, iTween.Hash("x", vTargetPos.x, "y", vTargetPos.y, "easeType", "linear", "time", backTime));

		yield return new WaitForSeconds(backTime + 0.1f);
    }

    /// <summary>
    /// Releases each slot the viking holds and resets its index to -1, then drops the manager, so a
    /// second call does nothing.
    /// </summary>
    public virtual void RemoveFromSiegeMgr()
    {
        if (siegeMgr)
        {
            if (towerIndex >= 0)
            {
                siegeMgr.RemoveViking(towerIndex);
                towerIndex = -1;
            }
            if (climbIndex >= 0)
            {
                siegeMgr.RemoveClimbingViking(climbIndex);
                climbIndex = -1;
            }		
            if (siegeIndex >= 0)
            {
                siegeMgr.RemoveSiegeViking(siegeIndex);
                siegeIndex = -1;
            }
            siegeMgr = null;
        }
    }

    public virtual void RemoveFromRangedSiegeMgr()
    {
        if (rangedSiegeMgr)
        {
            if (rangedSiegeIndex >= 0)
            {
                rangedSiegeMgr.RemoveRangedSiegeViking(rangedSiegeIndex);
                rangedSiegeIndex = -1;
            }
            rangedSiegeMgr = null;
        }
    }

    public virtual void RemoveFromBombSiegeMgr()
    {
        if (bombSiegeMgr)
        {
            if (bombSiegeIndex >= 0)
            {
                bombSiegeMgr.RemoveBombSiegeViking(bombSiegeIndex);
                bombSiegeIndex = -1;
            }
            bombSiegeMgr = null;
        }
    }

    public virtual bool Squashed()
    {
        bool squashed = deadState == DeadState.DEAD_SQUASH;
        if (!squashed)
            squashed = deadState == DeadState.DEAD_SQUASH_RUN;
        return squashed;
    }

    /// <summary>
    /// For an already dead viking, only LastBreath plays. The StartDead overloads use the true
    /// result to skip dying again.
    /// </summary>
    public virtual bool CheckDead()
    {
        if (state == VikingState.DEAD)
        {
            LastBreath();
            return true;
        }
        return false;
    }

    public virtual void LastBreath()
    {
        if (lastBreathEnabled)
            CrossFade("LastBreath", 0.3f);
    }

    /// <summary>
    /// Dies with no impact direction, no rock and standard damage.
    /// </summary>
    public virtual void StartDead()
    {
        StartDead(Vector2.zero, null, Character.DamageType.STANDARD);
    }

    public virtual void StartDead(DeadState subState)
    {
        if (CheckDead())
            return;
        anim.Stop();
        deadState = subState;
        StartDeadCommon();
    }

    public override void StartDead(Vector2 impactDir, Rock pRock, Character.DamageType damageType)
    {
        if (CheckDead())
            return;

        anim.Stop();
        ComputeDeadState(impactDir, pRock, damageType);
        StartDeadCommon();
    }

    /// <summary>
    /// Adds a per-type bonus to the base points; for example, a base of 10 and a
    /// fastVikingKillPoints of 25 give 35. Types not listed get only regularVikingKillPoints,
    /// without the base points.
    /// </summary>
    public override int GetPoints()
    {
        int points = base.GetPoints();
        switch (vikingType)
        {
            case VikingSpawnPoint.VikingType.WEAK_WARRIOR:
                return points + ConstData.instance.weakVikingKillPoints;
            case VikingSpawnPoint.VikingType.FAST_WARRIOR:
                return points + ConstData.instance.fastVikingKillPoints;
            case VikingSpawnPoint.VikingType.STRONG_WARRIOR:
            case VikingSpawnPoint.VikingType.BOMB_STRONG_WARRIOR:
                return points + ConstData.instance.strongVikingKillPoints;
            case VikingSpawnPoint.VikingType.RANGE_WARRIOR:
            case VikingSpawnPoint.VikingType.REGULAR_WARRIOR:
            case VikingSpawnPoint.VikingType.BOMB_REGULAR_WARRIOR:
                return points + ConstData.instance.regularVikingKillPoints;
        }
        return ConstData.instance.regularVikingKillPoints;
    }

    /// <summary>
    /// Work that belongs to the first death runs only while state is not yet DEAD: kill count,
    /// camouflage trophy and reveal, bomb drop and the character death. The cleanup below runs on
    /// every call.
    /// </summary>
    public virtual void StartDeadCommon()
    {
        if (state != VikingState.DEAD)
        {
            SaveData.instance.CurrentProfile().AddKillCount(7);
            if (camouflage)
            {
                if (camouflage)
                    GlobalObj.instance.CheckTrophy(Profile.Trophy.CAMOUFLAGE_KILL, this);
                UnhideFromCamouflage();
            }
            if (bombCount > 0)
                OnBombDrop();
            StartCharDead();
            state = VikingState.DEAD;
        }

        StopAllCoroutines();
        posParent = null;
        // siegeMgr is copied because RemoveFromSiegeMgr clears the field. The tower size is read
        // before removal, so the stat is added only when this viking was the last tower member,
        // for example when the count goes from 1 to 0.
        SiegeMgr sMgr = siegeMgr;
        if (sMgr)
        {
            int count = -1;
            if (towerIndex >= 0)
                count = sMgr.towerVikingCount;
            RemoveFromSiegeMgr();
            if (count > 0 && sMgr.towerVikingCount <= 0)
                SaveData.instance.CurrentProfile().AddStat(16, 1);
        }
        RemoveFromRangedSiegeMgr();
        RemoveFromBombSiegeMgr();

        // Strips armour, collision, carried items and attachments, then moves the body to the
        // debris layer.
        armor = -1;
        DestroyCol();
        ClearRam(true);
        ClearAirborne();
        ClearVehicle();
        ClearVikingCatapult();
        ClearCarriedRock();
        SetPushVehicle(null);
        ClearObstacle();
        DropRock();
        DropStolenPickObj();
        nextObstacle = null;
        SetLayer(GlobalObj.instance.debrisLayer);
    }
}

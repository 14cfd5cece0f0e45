/*
 * Runs a balloon through a small state machine whose steps are started by StartInit, StartLoop and
 * StartEnd. Each start is ignored if the balloon is already in that state; otherwise it activates
 * the object and cross-fades an animation. Init and End schedule a callback after their clip
 * length. That callback reports to Fortress.instance only if the state still matches, so a
 * transition made in the meantime suppresses the report. StartInit registers a collision sphere on
 * the Root_Balloon child, and StartEnd removes it.
 */
using System;
using UnityEngine;

[Serializable]
public class Balloon : ColObject {
    [Serializable]
    public enum BallonState {
        IDLE,
        INIT,
        LOOP,
        END,
    }
    
    Transform rootTrans;
    public Balloon.BallonState ballonState = BallonState.IDLE;

    public override void Start () {
        this.gameObject.layer = GlobalObj.instance.handlesLayer;
        // This radius is overwritten with 3 in StartInit before the sphere is registered, so 3 is
        // the radius the collision system receives.
        sphereRadius = 4;
        rootTrans = this.transform.Find("Root_Balloon");
    }

    public virtual void StartInit () {
        if (ballonState != BallonState.INIT) {
            this.gameObject.SetActive(true);
            ballonState = BallonState.INIT;
            animation.CrossFade("Init");
            // If another state is entered before the clip ends, OnInitEnd still fires, but its
            // state check stops the report.
            Invoke("OnInitEnd", animation["Init"].clip.length); 
            
            // The child is looked up again because StartInit can run before Start has filled
            // rootTrans.
            if (rootTrans == null) {
                rootTrans = this.transform.Find("Root_Balloon");
            }

            if (rootTrans) {
                sphereRadius = 3;
                InitializeCol(rootTrans);
                UpdateColSector(rootTrans.position);
            }
        }
    }

    public virtual void StartEnd () {
        if (ballonState != BallonState.END) {
            this.gameObject.SetActive(true);
            ballonState = BallonState.END;
            // The sphere is removed at once, so the balloon cannot be hit during its End
            // animation.
            DestroyCol();
            animation.CrossFade("End");
            Invoke("OnEndEnd", animation["End"].clip.length);
        }
    }
    
    public virtual void OnInitEnd () {
        if (ballonState == BallonState.INIT) {
            Fortress.instance.OnBalloonInitEnd();
        }
    }

    public virtual void OnEndEnd () {
        if (ballonState == BallonState.END) {
            Fortress.instance.OnBalloonEndEnd();
        }
    }
    
    public virtual bool OnTouch () {
        return Fortress.instance.OnBalloonTouch();
    }
    
    public virtual void StartLoop () {
        if (ballonState != BallonState.LOOP) {
            this.gameObject.SetActive(true);
            ballonState = BallonState.LOOP;
            animation.CrossFade("Take 001");
        }
    }
}

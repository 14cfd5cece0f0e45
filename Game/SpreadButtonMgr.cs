/*
 * Makes this button spread and gather a set of buttons from input checked in UpdateButtons each
 * frame. In SPREAD_OUT or SPREAD_READY, CheckSpreadIn waits for spread-in input and moves to
 * SPREAD_IN. In any other state it waits for spread-out input, calls ActivateButtons(true) and
 * moves to SPREAD_OUT. The Start* methods only set spreadState, and the empty OnStart* hooks are
 * left for subclasses.
 */
using UnityEngine;

[System.Serializable]
public class SpreadButtonMgr : ButtonExMgr {
	
	public enum SpreadState {
		SPREAD_NONE,		 // none
		SPREAD_IN,			 // displaying spreads
		SPREAD_READY,
		SPREAD_OUT,			 // displaing root
		
	}
	
	protected bool toggle; // same button as showing
	
	public bool disabledSpread;
	
	protected SpreadState spreadState;
	protected GameObject spreadButtonRoot;
	
	private bool pressed;
	
	public SpreadButtonMgr() {
		toggle = true;
		spreadState = SpreadState.SPREAD_NONE;
	}
	
	public virtual void Start () {
	
	}
		
	public virtual void StartSpreadIn() {
		if(spreadState != SpreadState.SPREAD_IN)
			spreadState = SpreadState.SPREAD_IN;
	}
	
	public virtual void OnStartSpreadIn() {
		
	}

	public virtual void StartSpreadOut() {
		if(spreadState != SpreadState.SPREAD_OUT)
			spreadState = SpreadState.SPREAD_OUT;
	}
	
	public virtual void OnStartSpreadOut() {

	}
	
	public virtual void StartSpreadReady () {
		if(spreadState != SpreadState.SPREAD_READY)
			spreadState = SpreadState.SPREAD_READY;
	}

	public virtual void StartSpreadNone () {
		if(spreadState != SpreadState.SPREAD_NONE)
			spreadState = SpreadState.SPREAD_NONE;
	}

	public override void UpdateButtons (float delta) {
		base.UpdateButtons(delta);

		UpdateSpreadState();
	}
	
	public virtual void UpdateSpreadState() {
		CheckSpreadIn();
	}
	
	public virtual bool CheckToggle() {
		if(GetInput()) {
			// Without a collider any press counts, so the toggle fires on release.
			if(!collider) { pressed = true; return false; } // assume no collider ? true
			
			Ray ray = GlobalObj.instance.currentHudCam.ScreenPointToRay(GetInputPos());
			RaycastHit hit = new RaycastHit();
			// In SPREAD_READY a press counts if the first physics hit is this transform or if
			// nothing is hit at all. A hit on another object does not count.
			if(spreadState == SpreadState.SPREAD_READY) {
				pressed = Physics.Raycast(ray, out hit, Mathf.Infinity);
				if(pressed) pressed = hit.transform && hit.transform == transform;
				else pressed = !pressed;
			} else {
				pressed = collider.Raycast(ray, out hit, Mathf.Infinity); 
			}
		} else if(pressed) {
			pressed = false;
			return true;
		}
		return false;
	}
	
	public virtual bool GetSpreadOutInput() {
		if(disabledSpread)
			return false;
		
		if(toggle) return CheckToggle();
		else if(GetInputDown()) {
			if(!collider) return true; // assume no collider ? true
			Ray ray = GlobalObj.instance.currentHudCam.ScreenPointToRay(GetInputPos());
			RaycastHit hit = new RaycastHit();
			return collider.Raycast(ray, out hit, Mathf.Infinity); 
		}
		return false;
	}
	
	public virtual bool GetSpreadInInput() {
		if(toggle) {
			if(GlobalObj.instance.BackButtonPressed()) {
				GlobalObj.instance.ProcessBackButton(); return true;
			} else {
				return CheckToggle();
			}
		} else {
			return !GetInput(); 
		}
	}
	
	public virtual void CheckSpreadIn() {
		switch(spreadState) {
		case SpreadState.SPREAD_OUT: case SpreadState.SPREAD_READY:
			if( GetSpreadInInput() )
				StartSpreadIn();
			break;
			
		default:
			if(GetSpreadOutInput()) {
				ActivateButtons(true);
				StartSpreadOut();
			}
			break;
		}
	}

	public virtual void OnDestroy () {
		ClearSpreadButtonRoot();
	}
	
	public virtual void ClearSpreadButtonRoot() {
		// Destroys the managed buttons, then the root, and clears the field so
		// InitSpreadButtonRoot can build a new root.
		if(spreadButtonRoot != null) {
			DestroyButtons();
			Destroy(spreadButtonRoot);
			spreadButtonRoot = null;
		}
	}
	
	public virtual void InitSpreadButtonRoot() {
		if(spreadButtonRoot == null) {
			// The root sits beside this object under the same parent, with matching world position
			// and rotation and unit local scale. An existing root is kept.
			spreadButtonRoot = new GameObject();
			spreadButtonRoot.name = "SpreadButtonRoot";
			spreadButtonRoot.transform.position = transform.position;
			spreadButtonRoot.transform.eulerAngles = transform.eulerAngles;
			spreadButtonRoot.transform.parent = transform.parent;
			spreadButtonRoot.transform.localScale = Vector3.one;
		}		
	} // must be called before CreateButton
}

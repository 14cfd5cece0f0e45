/*
 * Lets the player touch physics props under the pointer. Pressing on a non-kinematic rigidbody
 * either drags it on a spring or gives it a single hit force and a sound. Update keeps the touched
 * body in hitBody and the hold time in hitCount, and both StartDrag and OnHit clear them after
 * use. Dragging uses one kinematic helper object with a SpringJoint, created on first use and
 * reused, which the DragObject coroutine moves along the pointer ray until release.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DragRigidbody : MonoBehaviour
{
	public float spring;
	public float damper;
	public float drag;
	public float angularDrag;
	public float distance;
	public bool attachToCenterOfMass;
	public float breakForce;
	
	public float hitCount;
	public Vector3 helmetHitForce;
	public Vector3 shieldHitForce;
	public Vector3 spearHitForce;
	public Vector3 maceHitForce;
	public float startDragTime;
	
	private Rigidbody hitBody;
	private Vector3 hitPoint;
	private float hitDistance;
	private SpringJoint springJoint;
	
	public DragRigidbody()
	{
		spring = 50;
		damper = 5.0f;
		drag = 10;
		angularDrag = 5;
		distance = 0.2f;
		breakForce = 1000.0f;
		helmetHitForce = Vector3.down * 10000f;
		shieldHitForce = Vector3.right * 10000f;
		spearHitForce = Vector3.right * 25f;
		maceHitForce = Vector3.down * 25f;
		startDragTime = 0.33f;
	}
	
	public virtual void Update ()
	{	
		// While MainMenu blocks touches, any pending touch is dropped so no hit or drag fires
		// afterwards.
		if ( MainMenu.instance.disableDrakkarTouch )
		{
			hitBody = null;
			hitCount = 0;
			return;
		}
		
		bool download;
		// With a body pending, holding the button continues the touch; otherwise only a fresh
		// press starts one.
		if ( hitBody )
			download = Input.GetMouseButton( 0 );
		else
			download = Input.GetMouseButtonDown( 0 );
		
		if ( download )
		{
			var mainCamera = FindCamera();
		    
		    RaycastHit hit = new RaycastHit();
			if ( Physics.Raycast( mainCamera.ScreenPointToRay(Input.mousePosition), out hit, Mathf.Infinity ) )
			{
				// If the pointer is now over static or kinematic geometry while a body is pending,
				// the pending body is dragged.
				if ( !hit.rigidbody || hit.rigidbody.isKinematic )
				{
					if ( hitBody )
						StartDrag();
				}
				else if ( hit.rigidbody != hitBody )
				{
					if ( hitBody )
						StartDrag();
					else
					{
						hitBody = hit.rigidbody;
						hitPoint = hit.point;
						hitDistance = hit.distance;
						hitCount = 0;
						
						// A newly touched body is dragged at once if CanBeDragged allows it;
						// otherwise it is hit at once, which clears hitBody.
						if ( CanBeDragged( hit.rigidbody ) )
							StartDrag();
						else
							OnHit();
					}
				}
				else
				{
					// While the same body stays under the pointer, hold time builds up and becomes
					// a drag at startDragTime, 0.33 s by default.
					hitCount += Time.deltaTime;
					if ( hitCount >= startDragTime )
						StartDrag();
				}
		    }
		    else
		    {
		    	if ( hitBody )
			    	StartDrag();
		    }
		}
	    else
	    {
	    	// A release after a hold longer than zero and no longer than startDragTime counts as a
	    	// tap.
	    	if ( hitBody && hitCount > 0 && hitCount <= startDragTime )
	    		OnHit();
	    }
	}
	
	public void StartDrag()
	{	
		if ( !springJoint )
		{
			var go = new GameObject("Rigidbody dragger");
		    Rigidbody body = go.AddComponent("Rigidbody") as Rigidbody;
		    springJoint = go.AddComponent("SpringJoint") as SpringJoint;
		    body.isKinematic = true;
		}
		
		// The helper starts at the touched point, so with a zero anchor the spring pulls from
		// where the body was touched.
		springJoint.transform.position = hitPoint;
		if (attachToCenterOfMass)
		{
			var anchor = transform.TransformDirection(hitBody.centerOfMass) + hitBody.transform.position;
			anchor = springJoint.transform.InverseTransformPoint(anchor);
			springJoint.anchor = anchor;
		}
		else
			springJoint.anchor = Vector3.zero;
		
		springJoint.spring = spring;
		springJoint.damper = damper;
		springJoint.maxDistance = distance;
		springJoint.connectedBody = hitBody;
		springJoint.breakForce = breakForce;
		
		// Passes the ray distance of the touch so the body stays that far from the camera while
		// dragged.
		StartCoroutine( "DragObject", hitDistance );
		hitBody = null;
		hitCount = 0;
	}
	
	public void OnHit()
	{
		if ( MainMenu.instance.IsShield( hitBody ) )
		{
			MainMenu.instance.OnTouchShield( hitBody );
			hitBody.transform.rigidbody.AddRelativeForce( shieldHitForce );
		}
		else if ( MainMenu.instance.IsHelmet( hitBody ) )
		{
			MainMenu.instance.OnTouchHelmet( hitBody );
			hitBody.transform.rigidbody.AddForce( helmetHitForce );
		}
		else if ( MainMenu.instance.IsSpear( hitBody ) )
		{
			hitBody.transform.rigidbody.AddRelativeForce( spearHitForce );
		}
		else if ( MainMenu.instance.IsMace( hitBody ) )
		{
			hitBody.transform.rigidbody.AddForce( maceHitForce );
		}
		AudioClipScript clipSc = hitBody.gameObject.GetComponent( typeof( AudioClipScript ) ) as AudioClipScript;
		if ( clipSc != null )
			AudioMgr.instance.Play( clipSc.clip );
		hitBody = null;
		hitCount = 0;
	}
	
	public virtual bool CanBeDragged( Rigidbody body ) { return MainMenu.instance.IsMace( body ); }
	
	public IEnumerator DragObject( float distance )
	{
		var draggedBody = springJoint.connectedBody;
		// Raises drag while the body is held to damp its motion under the spring; the old values
		// are restored after the loop.
		var oldDrag = springJoint.connectedBody.drag;
		var oldAngularDrag = springJoint.connectedBody.angularDrag;
		springJoint.connectedBody.drag = drag;
		springJoint.connectedBody.angularDrag = angularDrag;
		var mainCamera = FindCamera();
		// Ends on release, or when the joint has been destroyed, for example by exceeding
		// breakForce.
		while ( Input.GetMouseButton(0) && springJoint )
		{
			var ray = mainCamera.ScreenPointToRay (Input.mousePosition);
			springJoint.transform.position = ray.GetPoint(distance);
			yield return null;
		}
		// The joint may have broken under breakForce, so the body is restored through its own
		// reference and detached only if the joint still exists.
		if ( draggedBody )
		{
			draggedBody.drag = oldDrag;
			draggedBody.angularDrag = oldAngularDrag;
		}
		if ( springJoint && springJoint.connectedBody )
		{
			springJoint.connectedBody = null;
		}
	}
	
	public virtual Camera FindCamera ()
	{
		return camera != null ? camera : Camera.main;
	}
}

/*
 * Keeps this object at the parent's center of mass in world space plus a fixed offset, refreshed
 * every frame.
 */
using UnityEngine;

[System.Serializable]
public class ShieldShadow : MonoBehaviour
{
	public Transform trans;
	public Transform transParent;
	Vector3 center=Vector3.zero;
	public Vector3 offset=Vector3.zero;
	
    public virtual void Start ()
    {
    	trans=transform;
    	transParent=transform.parent;
    	
    	PhysicsSetup psetup=(PhysicsSetup)transform.parent.gameObject.GetComponent(typeof(PhysicsSetup));
    	// Without a PhysicsSetup on the parent, the center stays at the parent's origin.
    	if(psetup) center=psetup.centerOfMass;
    }

    public virtual void Update ()
    {
    	Vector3 pos=transParent.TransformPoint(center);
    	trans.position=pos+offset;
    }
}

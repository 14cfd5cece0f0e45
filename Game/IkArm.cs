using System;
using UnityEngine;

/// <summary>
/// Two-bone arm IK: turns upperArm and forearm so that hand reaches target, bending the elbow in
/// the arm's own plane. The giant viking uses it to keep his hand on the catapult's push handle;
/// CalculateIK runs after the animation each frame.
/// </summary>
[Serializable]
public class IkArm : MonoBehaviour
{
	public Transform upperArm;
	public Transform forearm;
	public Transform hand;
	public Transform target;
	public bool IsEnabled = true;
	public bool debug;
	/// <summary>Skips the solve while neither the shoulder nor the target has moved.</summary>
	public bool idleOptimization;

	private float upperLength;
	private float lowerLength;
	private Vector3 lastRootPos;
	private Vector3 lastTargetPos;
	private bool solved;

	/// <summary>Measures the bone lengths from the current pose.</summary>
	public virtual void Initialize()
	{
		upperLength = (forearm.position - upperArm.position).magnitude;
		lowerLength = (hand.position - forearm.position).magnitude;
		solved = false;
	}

	public virtual void CalculateIK()
	{
		if (!IsEnabled || !upperArm || !forearm || !hand || !target)
			return;
		Vector3 root = upperArm.position;
		Vector3 goal = target.position;
		if (idleOptimization && solved && root == lastRootPos && goal == lastTargetPos)
			return;
		lastRootPos = root;
		lastTargetPos = goal;
		solved = true;

		Vector3 toGoal = goal - root;
		float maxReach = upperLength + lowerLength;
		float dist = Mathf.Clamp(toGoal.magnitude, Mathf.Abs(upperLength - lowerLength) + 0.0001f, maxReach - 0.0001f);
		if (toGoal.sqrMagnitude < 0.000001f || upperLength <= 0 || lowerLength <= 0)
			return;
		Vector3 goalDir = toGoal.normalized;

		// The elbow bends around the normal of the plane the arm lies in now.
		Vector3 bendAxis = Vector3.Cross(forearm.position - root, hand.position - forearm.position);
		if (bendAxis.sqrMagnitude < 0.000001f)
			bendAxis = Vector3.forward;
		bendAxis.Normalize();

		// Law of cosines: the angle at the shoulder between the goal and the upper bone; the upper
		// bone lies that far back from the goal direction, against the bend.
		float cosShoulder = (upperLength * upperLength + dist * dist - lowerLength * lowerLength) / (2 * upperLength * dist);
		float shoulderAngle = Mathf.Acos(Mathf.Clamp(cosShoulder, -1, 1)) * Mathf.Rad2Deg;
		Vector3 upperDir = Quaternion.AngleAxis(-shoulderAngle, bendAxis) * goalDir;

		upperArm.rotation = Quaternion.FromToRotation(forearm.position - root, upperDir) * upperArm.rotation;
		Vector3 elbow = forearm.position;
		forearm.rotation = Quaternion.FromToRotation(hand.position - elbow, goal - elbow) * forearm.rotation;

		if (debug) {
			Debug.DrawLine(root, elbow);
			Debug.DrawLine(elbow, hand.position);
			Debug.DrawLine(hand.position, goal);
		}
	}
}

/*
 * Copies parentTrans's world rotation after each frame's Update calls.
 */
using UnityEngine;

[System.Serializable]
public class Shield : MonoBehaviour
{
	public Transform parentTrans;
	
	public virtual void LateUpdate ()
	{
		transform.rotation=parentTrans.rotation;
	}
}

/*
 * Tween-completion callbacks that destroy or deactivate this component's GameObject.
 */
using UnityEngine;

[System.Serializable]
public class DestroyUtility : MonoBehaviour
{
	public virtual void DestroyOnTweenComplete()
	{
		Destroy( gameObject );
	}
	
	public virtual void DisableOnTweenComplete()
	{
		gameObject.SetActive( false );
	}
}

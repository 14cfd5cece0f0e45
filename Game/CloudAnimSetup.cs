/*
 * Sets the default animation clip to loop and plays Cloud_long at animSpeed.
 */
using UnityEngine;

[System.Serializable]
public class CloudAnimSetup : MonoBehaviour
{	
	public float animSpeed = 0.5f;
	
	public virtual void Start()
	{
		animation.clip.wrapMode = WrapMode.Loop;
		animation["Cloud_long"].speed = animSpeed;
	}
}

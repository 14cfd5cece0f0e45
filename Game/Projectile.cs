using UnityEngine;

/// <summary>
/// Base for thrown objects; all hooks are empty for subclasses to override.
/// </summary>
[System.Serializable]
public class Projectile : MonoBehaviour{
	
	// Use this for initialization
	public virtual void  Start (){
	}
	
	// Update is called once per frame
	public virtual void  Update (){
	}
	
	public virtual void Main(){}
}

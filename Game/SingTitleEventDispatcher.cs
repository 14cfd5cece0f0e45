/*
 * Plays the "Loop" animation clip whenever OnEnd is called.
 */
using UnityEngine;

[System.Serializable]
public class SingTitleEventDispatcher : MonoBehaviour
{

  public virtual void OnEnd ()
	{
		animation.Play("Loop");
		return;
	}

	public virtual void Main ()
	{
		return;
	}

}

/*
 * Relays a tween-complete notification to the StageSelect singleton.
 */
using UnityEngine;


[System.Serializable]
public class StageSelectHandlerDispatcher : MonoBehaviour 
{



	public StageSelectHandlerDispatcher()
	{
	
	}

	public virtual void OnTweenComplete()
    {
		 StageSelect.instance.OnTweenComplete();
    }


	public virtual void Main () 
	{
	
	}

}

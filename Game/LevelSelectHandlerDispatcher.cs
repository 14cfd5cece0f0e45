/*
 * Forwards tween and scroll completion callbacks to the LevelSelect singleton.
 */
using UnityEngine;

[System.Serializable]
public class LevelSelectHandlerDispatcher : MonoBehaviour
{
	public virtual void OnTweenComplete()
	{
		LevelSelect.instance.OnTweenComplete();
	}

	public virtual void OnScrollComplete()
	{
		LevelSelect.instance.OnScrollComplete();
	}
}

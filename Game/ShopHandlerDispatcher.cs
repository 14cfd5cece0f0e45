/*
 * Forwards tween-complete and scroll-complete callbacks received on this GameObject to the shared
 * Shop instance.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopHandlerDispatcher : MonoBehaviour
{
	public virtual void OnTweenComplete()
	{
		Shop.instance.OnTweenComplete();
	}

	public virtual void OnScrollComplete()
	{
		Shop.instance.OnScrollComplete();
	}

	public virtual void Main()
	{
	}
}

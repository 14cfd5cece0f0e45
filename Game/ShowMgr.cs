/*
 * Shows and hides this object by tweening its local scale with iTween, tracked by a state that
 * moves through NONE, SHOWING, IN, HIDING and OUT. In grows the object toward the scale captured
 * in Awake, and Out shrinks it to zero and then deactivates it. Both wait in real time and only
 * settle the state if no reversal happened in the meantime.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ShowMgr : MonoBehaviour
{


	[System.NonSerialized]
	public static float			g_DefTime=0.66f;
	ShowMgrState 				state;
	Vector3 					initScale;
	
	
	public ShowMgr()
	{
		state = ShowMgrState.NONE;
	}
	
	public virtual  void  Awake ()
	{
		initScale = transform.localScale;
	}
	
	public virtual  void  Show (bool b)
	{
		if(b)
			In();
		else
			Out();
	}
	
	
	public virtual  void  In ()
	{
	
		In(g_DefTime);
	}

	public virtual  void  In (float time)
	{
		switch(state)
		{
		case ShowMgrState.NONE:
		case ShowMgrState.HIDING:
		case ShowMgrState.OUT:
			// Activation comes first because a coroutine can't start on an inactive object; calls
			// while SHOWING or IN are ignored.
			gameObject.SetActive(true);
			StartCoroutine( DoIn(time) );
			break;
		}
	}


	public virtual  IEnumerator  DoIn (float time)
	{
		// Only the first show starts from zero; from HIDING it grows from the current scale.
		if(state == ShowMgrState.NONE)
			transform.localScale= Vector3.zero;
		state = ShowMgrState.SHOWING;
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash("x",  initScale.x, "y",  initScale.y, "z",  initScale.z, "time",  time, "easeType",  "spring", "islocal",  true, "ignoretimescale",  true));
		yield return StartCoroutine(  Util.WaitForRealTime(time) );
		// An Out issued during the wait changes the state, so this leaves it as HIDING.
		if(state == ShowMgrState.SHOWING)
			state=ShowMgrState.IN;

	}


	public virtual  IEnumerator  WaitForShow ()
	{
		while(state == ShowMgrState.SHOWING)  yield return null;;
	}

	public virtual  bool  IsShown ()
	{
		return state == ShowMgrState.IN;
		
	}
	
	
	//-------------
	public virtual  void  Out ()
	{
	
		Out(g_DefTime);
	}

	public virtual  void  Out (float time)
	{
		switch(state)
		{
		// Never shown, so there is nothing to hide; HIDING and OUT fall through unchanged.
		case ShowMgrState.NONE:
			return ;
		case ShowMgrState.SHOWING:
		case ShowMgrState.IN:
			gameObject.SetActive(true);
			StartCoroutine( DoOut(time) );
			break;
		}
	}
	

	public virtual  IEnumerator  DoOut (float time)
	{
		state = ShowMgrState.HIDING;
		iTween.Stop(gameObject);
		iTween.ScaleTo(gameObject, iTween.Hash("x",  0, "y",  0, "z",  0, "time",  time, "easeType",  "spring", "islocal",  true, "ignoretimescale",  true));
		yield return StartCoroutine(  Util.WaitForRealTime(time) );
		if(state == ShowMgrState.HIDING)
		{
			state=ShowMgrState.OUT;
			gameObject.SetActive(false);
		}
	}

	public virtual  IEnumerator  WaitForHide ()
	{
		while(state == ShowMgrState.HIDING)  yield return null;;
	}
	

	public virtual  bool  IsHidden ()
	{
		return state == ShowMgrState.OUT;
		
	}
}

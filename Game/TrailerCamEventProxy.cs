/*
 * Forwards each call to the current SceneDefs.instance cast to TrailerIntroScene; if the scene is
 * another type the cast yields null and the call throws. PrincessScared runs the scene's coroutine
 * on this component, so it stops if this object is disabled or destroyed.
 */
using UnityEngine;

[System.Serializable]
public class TrailerCamEventProxy : MonoBehaviour
{
	public virtual void PrincessScared()
	{
		TrailerIntroScene mgr = SceneDefs.instance as TrailerIntroScene;
		StartCoroutine(mgr.PrincessScared());
	}
	
	public virtual void SpawnVikings()
	{
		TrailerIntroScene mgr = SceneDefs.instance as TrailerIntroScene;
		mgr.SpawnVikings();
	}
	
	public virtual void SpawnSoldiers()
	{
		TrailerIntroScene mgr = SceneDefs.instance as TrailerIntroScene;
		mgr.SpawnSoldiers();
	}

	public virtual void StartSpawn()
	{
        TrailerIntroScene mgr = SceneDefs.instance as TrailerIntroScene;
        mgr.StartSpawn();
	}

    public virtual void Main()
    {
    }
}

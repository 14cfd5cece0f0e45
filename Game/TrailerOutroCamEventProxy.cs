/*
 * Forwards five trailer steps to the current SceneDefs.instance cast to TrailerOutroScene; if the
 * scene is another type the cast gives null and each call throws a NullReferenceException. Main
 * does nothing.
 */
using UnityEngine;

[System.Serializable]
public class TrailerOutroCamEventProxy : MonoBehaviour
{
	public virtual void PrincessScared()
	{
		TrailerOutroScene mgr = SceneDefs.instance as TrailerOutroScene;
		mgr.PrincessScared();
	}
	
	public virtual void SpawnVikings()
	{
		TrailerOutroScene mgr = SceneDefs.instance as TrailerOutroScene;
		mgr.SpawnVikings();
	}
	
	public virtual void SpawnSoldiers()
	{
		TrailerOutroScene mgr = SceneDefs.instance as TrailerOutroScene;
		mgr.SpawnSoldiers();
	}

	public virtual void StartSpawn()
	{
        TrailerOutroScene mgr = SceneDefs.instance as TrailerOutroScene;
        mgr.StartSpawn();
	}
	
	public virtual void ArcherAttack()
	{
		TrailerOutroScene mgr = SceneDefs.instance as TrailerOutroScene;
		mgr.ArcherAttack();
	}

    public virtual void Main()
    {
    }
}

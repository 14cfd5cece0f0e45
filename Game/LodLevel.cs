/*
 * Carries lodLevel and deleteRecursivelly values in the scene and removes itself on Start.
 */
using UnityEngine;

[System.Serializable]
public class LodLevel : MonoBehaviour
{
	public int  lodLevel=1;
	public bool deleteRecursivelly=true;

    public virtual  void  Start ()
	{ Destroy(this);}
}

/*
 * Serializable pairing of a stage's transform with its slot number.
 */
using UnityEngine;

[System.Serializable]
public class LevelData 
{ 
    // properties
	
    // variables
    public Transform stageTrans;
	public int stageSlot;
		
	// functions
}

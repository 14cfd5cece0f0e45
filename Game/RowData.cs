/*
 * Serializable record of one level-select row: rowIndex starts at -1, and the tower, position and
 * rotation arrays are each sized by LevelSelect.towersPerRow.
 */
using UnityEngine;

[System.Serializable]
public class RowData
{
	// properties	 
	
	// variables
	public int rowIndex;
	public Transform row;
	public TowerButton[] tower;
	public Vector2[] towerInitPos;
	public Quaternion[] towerInitQuat;
	public float height;

	// functions
	public RowData()
	{
		this.rowIndex = -1;
				
		this.tower = new TowerButton[LevelSelect.towersPerRow];
		this.towerInitPos = new Vector2[LevelSelect.towersPerRow];
		this.towerInitQuat = new Quaternion[LevelSelect.towersPerRow];
	}
}

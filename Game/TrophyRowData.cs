/*
 * Holds one trophy-room row: its transform, its trophy buttons, and their starting positions and
 * rotations, in arrays sized to TrophyRoom.tophiesPerRow.
 */
using UnityEngine;

[System.Serializable]
public class TrophyRowData
{
	public int rowIndex; //index in TrophyRoom
	public Transform row;
	public TrophyButton[] tower;
	public Vector2[] towerInitPos;
	public Quaternion[] towerInitQuat;
	public float height;

	public TrophyRowData()
	{
		// The value stays -1 until an index is assigned.
		rowIndex = -1;
		this.tower = new TrophyButton[TrophyRoom.tophiesPerRow];
		this.towerInitPos = new Vector2[TrophyRoom.tophiesPerRow];
		this.towerInitQuat = new Quaternion[TrophyRoom.tophiesPerRow];
	}


}

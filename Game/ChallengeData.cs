/*
 * Holds one pooled challenge row: its transform, its row index (-1 until assigned), its buttons
 * and their starting local poses, with arrays sized by ChallengeSelect.challengesPerRow.
 */
using System;
using UnityEngine;

[Serializable]
public class ChallengeData
{
	public int rowIndex;
	public Transform row;
	public ChallengeButton[] tower;
	public Vector2[] towerInitPos;
	public Quaternion[] towerInitQuat;
	public float height;

	public ChallengeData ()
	{
		rowIndex = -1;
		tower = new ChallengeButton [ ChallengeSelect.challengesPerRow ];
		towerInitPos = new Vector2 [ ChallengeSelect.challengesPerRow ];
		towerInitQuat = new Quaternion [ ChallengeSelect.challengesPerRow ];
		return;
	}

}

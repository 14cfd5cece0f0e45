/*
 * Per-row layout record that pairs a row transform with its LeaderboardEntry; rowIndex is -1 until
 * it is assigned.
 */
using System;
using UnityEngine;

[System.Serializable]
public class LeaderboardItemData {
    public int rowIndex;
    public Transform row;
    public LeaderboardEntry leaderboardEntry;
    public Vector2 leaderboardEntryInitPos;
    public Quaternion leaderboardEntryInitQuat;
    public float height;

    public LeaderboardItemData()
    {
	this.rowIndex = -1;
    }
}

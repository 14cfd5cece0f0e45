/*
 * Holds one stage's transform, slot, label text, button and star root.
 */
using UnityEngine;

[System.Serializable]
public class StageData
{
	public Transform stageTrans;
	public int stageSlot;
	public TextMesh textMesh;
	public bool textMeshVisible;
	public StageSelectButton stageButton;
	public GameObject starRoot;
}

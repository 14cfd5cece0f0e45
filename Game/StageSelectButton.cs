/*
 * A ButtonEx that holds an assignable audio clip for selection.
 */
using UnityEngine;

[System.Serializable]
public class StageSelectButton : ButtonEx {
	public AudioClip onSelectClip;
	
	public StageSelectButton () {

	}
}

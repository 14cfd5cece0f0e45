using UnityEngine;

public partial class MainMenu : MonoBehaviour
{
	/// <summary>
	/// Puts the text of every TextMesh below root (root itself excluded) through LocMgr.GetText,
	/// so the keys the prefab holds show in the current language.
	/// </summary>
	virtual public void TranslateHierarchy(Transform root)
	{
		int i;
		for (i = 0; i < root.childCount; i++) {
			Transform child = root.GetChild(i);
			TranslateHierarchy(child);
			TextMesh tm = (TextMesh)child.gameObject.GetComponent(typeof(TextMesh));
			if (tm)
				tm.text = LocMgr.GetText(tm.text);
		}
	}
}

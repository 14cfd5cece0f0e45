/*
 * Swaps a TextMesh's font, size, line spacing and renderer texture for a configured replacement
 * when ConstData.instance.forceCJKFont is set, choosing the entry whose srcFont equals the current
 * font's name.
 */
using UnityEngine;

public class LanguageFontOverrideData : MonoBehaviour {
	//NOTE: srcFont must be the name of the Unity Font Asset
	[System.Serializable]
	public class FontOverrideData {
		public string srcFont;

		public Font font;
		public Texture2D fontOverrideTex;
		public float fontScaleFactor = 0;
		public float lineSpacingOverride = -1;
	}
	public FontOverrideData[] fontOverrideData;

	public TextMesh OverrideFont(TextMesh text) {
		if (ConstData.instance.forceCJKFont && text) {
			FontOverrideData data = FindFontOverrideData(text.font.name);

			// The check against data.font stops a second call on the same TextMesh from scaling
			// characterSize again.
			if (data != null && (text.font != data.font)) {
				text.font = data.font;
				// Multiplies the current size: 0.1 with a factor of 1.5 gives 0.15, and the
				// default factor of 0 gives 0.
				text.characterSize = text.characterSize * data.fontScaleFactor;
				if (data.lineSpacingOverride >= 0) {
					text.lineSpacing = data.lineSpacingOverride;
				}

				Renderer renderer = text.gameObject.renderer;
				renderer.material.mainTexture = data.fontOverrideTex;
			}
		}

		return text;
	}

	public FontOverrideData FindFontOverrideData(string name) {
		for (int i = 0; i < fontOverrideData.Length; i++) {
			if (name == fontOverrideData[i].srcFont) {
				return fontOverrideData[i];
			}
		}

		return null;
	}
}

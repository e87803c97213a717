using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A line of text drawn with a bitmap font: one child SpriteRenderer per letter, centred on the label, all
/// letters the same width. The font is the sprites named after their characters.
/// </summary>
public class BitmapFontLabel : MonoBehaviour {

	public Sprite[] letterSprites;

	private List<Transform> letterList = new List<Transform>();
	private string text = "";
	private float scale = 1f;
	private Color color = Color.white;

	public void SetText(string text) {
		foreach (Transform letter in letterList) {
			Destroy(letter.gameObject);
		}
		letterList.Clear();
		this.text = text;
		for (int i = 0; i < text.Length; i++) {
			if (text[i] == ' ') continue;
			GameObject letterGO = new GameObject("" + text[i]);
			letterGO.layer = gameObject.layer;
			letterGO.transform.SetParent(transform, false);
			SpriteRenderer spriteRenderer = letterGO.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = GetLetterSprite(text[i]);
			spriteRenderer.color = color;
			letterList.Add(letterGO.transform);
		}
		Layout();
	}

	public void SetScale(float scale) {
		this.scale = scale;
		Layout();
	}

	public void SetColor(Color color) {
		this.color = color;
		foreach (Transform letter in letterList) {
			letter.GetComponent<SpriteRenderer>().color = color;
		}
	}

	/// <summary>
	/// Null when the label is empty.
	/// </summary>
	public Transform GetLeftmostLetter() {
		return letterList.Count > 0 ? letterList[0] : null;
	}

	public Transform GetRightmostLetter() {
		return letterList.Count > 0 ? letterList[letterList.Count - 1] : null;
	}

	private Sprite GetLetterSprite(char c) {
		foreach (Sprite sprite in letterSprites) {
			if (sprite.name == "" + c) return sprite;
		}
		return null;
	}

	/// <summary>
	/// Spaces keep their slot; each slot is as wide as the font's first sprite at the label's scale.
	/// </summary>
	private void Layout() {
		float letterWidth = letterSprites[0].rect.width / letterSprites[0].pixelsPerUnit * scale;
		float left = -(text.Length - 1) * letterWidth / 2f;
		int letterIndex = 0;
		for (int i = 0; i < text.Length; i++) {
			if (text[i] == ' ') continue;
			Transform letter = letterList[letterIndex];
			letter.localPosition = new Vector3(left + i * letterWidth, 0f);
			letter.localScale = new Vector3(scale, scale, 1f);
			letterIndex++;
		}
	}
}

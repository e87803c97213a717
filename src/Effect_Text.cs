using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text in the world that writes itself out one character at a time, in real time. It stays until
/// DestroySelf.
/// </summary>
public class Effect_Text : MonoBehaviour {

	private Text text;
	private string fullText;
	private float charTime;
	private float timer;
	private int charCount;

	public void Setup(string fullText, float charTime) {
		text = transform.Find("Text").GetComponent<Text>();
		this.fullText = fullText;
		this.charTime = charTime;
		timer = charTime;
		charCount = 0;
		text.text = "";
	}

	private void Update() {
		if (fullText == null || charCount >= fullText.Length) return;
		timer -= Time.unscaledDeltaTime;
		while (timer <= 0f && charCount < fullText.Length) {
			timer += charTime;
			charCount++;
		}
		text.text = fullText.Substring(0, charCount);
	}

	public void DestroySelf() {
		Destroy(gameObject);
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A black screen over the battle. Show fades its alpha from one value to another over a time in real
/// seconds (0 = at once); once faded out to 0 it hides.
/// </summary>
public class Window_FadeToBlack : MonoBehaviour {

	private static Window_FadeToBlack instance;

	private Image image;
	private float alpha;
	private float alphaTo;
	private float alphaPerSecond;

	private void Awake() {
		instance = this;
		image = GetComponent<Image>();
		gameObject.SetActive(false);
	}

	public static void Show(float time, float alphaFrom, float alphaTo) {
		instance.Show_Instance(time, alphaFrom, alphaTo);
	}

	private void Show_Instance(float time, float alphaFrom, float alphaTo) {
		this.alphaTo = alphaTo;
		if (time <= 0f) {
			alpha = alphaTo;
		} else {
			alpha = alphaFrom;
			alphaPerSecond = Mathf.Abs(alphaTo - alphaFrom) / time;
		}
		gameObject.SetActive(true);
		Refresh();
	}

	private void Update() {
		// Real time, so the fade runs the same whatever the game's time scale.
		alpha = Mathf.MoveTowards(alpha, alphaTo, alphaPerSecond * Time.unscaledDeltaTime);
		Refresh();
	}

	private void Refresh() {
		image.color = new Color(0f, 0f, 0f, alpha);
		if (alpha <= 0f && alphaTo <= 0f) gameObject.SetActive(false);
	}
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays its frames once on the Image of its object, in real time so slowed time does not stretch it, and
/// stops on the last frame.
/// </summary>
public class ImageAnimator : MonoBehaviour {

	public Sprite[] frames;
	public float frameTime = .05f;

	private int frameIndex;
	private float timer;
	private bool isPlaying;

	public void PlayStart() {
		frameIndex = 0;
		timer = frameTime;
		isPlaying = true;
		GetComponent<Image>().sprite = frames[frameIndex];
	}

	public void GoToLastFrame() {
		frameIndex = frames.Length - 1;
		isPlaying = false;
		GetComponent<Image>().sprite = frames[frameIndex];
	}

	private void Update() {
		if (!isPlaying) return;
		timer -= Time.unscaledDeltaTime;
		if (timer <= 0f) {
			timer += frameTime;
			frameIndex++;
			if (frameIndex >= frames.Length - 1) {
				GoToLastFrame();
			} else {
				GetComponent<Image>().sprite = frames[frameIndex];
			}
		}
	}
}

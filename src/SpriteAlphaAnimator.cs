using System;
using UnityEngine;

/// <summary>
/// Pulses a SpriteRenderer's alpha between 0 and the given colour's alpha. Real time, so it pulses while paused too.
/// </summary>
public class SpriteAlphaAnimator : MonoBehaviour {

	SpriteRenderer spriteRenderer;
	Color color;
	float speed;
	float timer;

	public void Setup(SpriteRenderer spriteRenderer, Color color, float speed) {
		this.spriteRenderer = spriteRenderer;
		this.color = color;
		this.speed = speed;
		timer = 0f;
		spriteRenderer.color = color;
	}

	void Update() {
		if (spriteRenderer == null) return;

		timer += Time.unscaledDeltaTime * speed;
		Color pulseColor = color;
		// Starts at full alpha, fades out and back in
		pulseColor.a = color.a * (Mathf.Cos(timer) + 1f) * .5f;
		spriteRenderer.color = pulseColor;
	}
}

// Stand-in for the LeanTween tweening library: tweens of scale as the game calls them, advanced by the
// frame loop (unscaled time where asked). Written from the callers, not from the library.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only five ease types here; LeanTween itself has many more, such as easeInOutQuad.
/// </summary>
public enum LeanTweenType { linear, easeOutQuad, easeInQuad, easeOutQuint, easeOutBack }

public class LTDescr {
	internal GameObject target;
	internal Vector3 from;
	internal Vector3 to;
	internal float duration;
	internal float delay;
	internal float passed;
	internal bool started;
	internal bool ignoreTimeScale;
	internal LeanTweenType ease = LeanTweenType.linear;

	public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
	public LTDescr setDelay(float delay) { this.delay = delay; return this; }
	public LTDescr setIgnoreTimeScale(bool ignoreTimeScale) { this.ignoreTimeScale = ignoreTimeScale; return this; }

	internal static float Ease(LeanTweenType ease, float t) {
		switch (ease) {
		case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
		case LeanTweenType.easeInQuad: return t * t;
		case LeanTweenType.easeOutQuint: return 1 - Mathf.Pow(1 - t, 5);
		case LeanTweenType.easeOutBack: { float c = 1.70158f; return 1 + (c + 1) * Mathf.Pow(t - 1, 3) + c * Mathf.Pow(t - 1, 2); }
		default: return t;
		}
	}
}

public static class LeanTween {
	private static readonly List<LTDescr> tweens = new List<LTDescr>();

	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) {
		LTDescr tween = new LTDescr { target = gameObject, to = to, duration = time };
		tweens.Add(tween);
		return tween;
	}

	public static void cancel(GameObject gameObject) { tweens.RemoveAll(t => t.target == gameObject); }

	/// <summary>Called by the engine stand-in once a frame.</summary>
	internal static void Update() {
		foreach (LTDescr tween in tweens.ToArray()) {
			if (tween.target == null) { tweens.Remove(tween); continue; }
			float dt = tween.ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
			if (tween.delay > 0) { tween.delay -= dt; continue; }
			if (!tween.started) { tween.started = true; tween.from = tween.target.transform.localScale; }
			tween.passed += dt;
			float t = tween.duration <= 0 ? 1 : Mathf.Clamp01(tween.passed / tween.duration);
			tween.target.transform.localScale = Vector3.Lerp(tween.from, tween.to, LTDescr.Ease(tween.ease, t));
			if (t >= 1) tweens.Remove(tween);
		}
	}
}

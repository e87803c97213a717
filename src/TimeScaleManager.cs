using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns Time.timeScale for the game's slow-motion effects: the slowest active effect sets it, and it
/// is back at 1 when none is left. An effect added without instant eases the time scale down over
/// EASE_TIME real seconds. The combo and intro timers run on their own clocks (GetDeltaTime).
/// </summary>
public static class TimeScaleManager {

	public enum Effect {
		Combo_Slowdown,
		Combo_SuperSelf,
		Hero_Intro,
	}

	public enum TimeType {
		Combo_RefreshTimer,
		Combo_SuperSelfTimer,
		Hero_Intro,
	}

	private const float EASE_TIME = .5f;

	private static List<Effect> effectList = new List<Effect>();
	private static float targetTimeScale = 1f;

	public static void Init() {
		Time.timeScale = 1f;
		Dont_Destroy_Creator.updateFunc += Update;
	}

	public static void ResetEffects() {
		effectList.Clear();
		targetTimeScale = 1f;
		Time.timeScale = 1f;
	}

	private static float GetTimeScale(Effect effect) {
		switch (effect) {
		default:
		case Effect.Combo_Slowdown: return .1f;
		case Effect.Combo_SuperSelf: return .16f;
		case Effect.Hero_Intro: return .05f;
		}
	}

	public static void AddEffect(Effect effect, bool instant = true) {
		if (!effectList.Contains(effect)) effectList.Add(effect);
		Refresh(instant);
	}

	public static void RemoveEffect(Effect effect) {
		effectList.Remove(effect);
		Refresh(true);
	}

	private static void Refresh(bool instant) {
		targetTimeScale = 1f;
		foreach (Effect effect in effectList) {
			targetTimeScale = Mathf.Min(targetTimeScale, GetTimeScale(effect));
		}
		if (instant) Time.timeScale = targetTimeScale;
	}

	private static void Update() {
		if (Time.timeScale > targetTimeScale) {
			Time.timeScale = Mathf.Max(targetTimeScale, Time.timeScale - Time.unscaledDeltaTime / EASE_TIME);
		}
	}

	/// <summary>
	/// The intro's clock is real time; the combo timers run in real time too but stand still while a
	/// knight's intro holds the game.
	/// </summary>
	public static float GetDeltaTime(TimeType timeType) {
		switch (timeType) {
		default:
		case TimeType.Hero_Intro: return Time.unscaledDeltaTime;
		case TimeType.Combo_RefreshTimer:
		case TimeType.Combo_SuperSelfTimer: return effectList.Contains(Effect.Hero_Intro) ? 0f : Time.unscaledDeltaTime;
		}
	}
}

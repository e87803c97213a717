using UnityEngine;

/// <summary>
/// Owns Time.timeScale for the game's slow-motion effects.
/// </summary>
public static class TimeScaleManager {

	public static void Init() {
		Time.timeScale = 1f;
	}
}

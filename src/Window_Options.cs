using UnityEngine;

/// <summary>
/// The options window: volumes, language, VSync, run in background, key bindings and Twitch channel.
/// </summary>
public class Window_Options : MonoBehaviour {

	private static Window_Options instance;

	private void Awake() {
		instance = this;
	}

	/// <summary>
	/// Re-reads every Options value into the window's controls, if the window exists.
	/// </summary>
	public static void RefreshAll_Static() {
		if (instance != null) instance.RefreshAll();
	}

	private void RefreshAll() {
	}
}

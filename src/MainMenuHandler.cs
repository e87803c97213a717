using UnityEngine;

/// <summary>
/// Runs the MainMenu scene: each window is a child named Window_ + its WindowType, and exactly one of
/// them shows at a time.
/// </summary>
public class MainMenuHandler : MonoBehaviour {

	public enum WindowType {
		Main,
		Play,
		Options,
		Credits,
		GameMode,
		LoadGame,
	}

	public static bool alreadyInit = false;
	private static MainMenuHandler instance;

	private void Awake() {
		instance = this;
		alreadyInit = true;
		// Steam is up once boot has run: the options and saves kept in its cloud are read back once.
		if (SteamManager.Initialized && !Steamworks_Cloud.isInit) Steamworks_Cloud.Init();
		transform.Find("Window_Options").GetComponent<Window_Options>().SetBackFunc(() => ActiveWindow(WindowType.Main));
		ActiveWindow(WindowType.Main);
		Workshop.LoadAll(true);
	}

	public static void ActiveWindow_Static(WindowType windowType) {
		instance.ActiveWindow(windowType);
	}

	/// <summary>
	/// Shows the window of that type and hides the others; a type with no window in the scene
	/// changes nothing.
	/// </summary>
	private void ActiveWindow(WindowType windowType) {
		if (GetWindow(windowType) == null) return;
		foreach (WindowType type in System.Enum.GetValues(typeof(WindowType))) {
			IMainMenuWindow window = GetWindow(type);
			if (window == null) continue;
			if (type == windowType) window.Show(); else window.Hide();
		}
	}

	private IMainMenuWindow GetWindow(WindowType windowType) {
		Transform windowTransform = transform.Find("Window_" + windowType);
		return windowTransform == null ? null : windowTransform.GetComponent<IMainMenuWindow>();
	}
}

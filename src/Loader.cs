using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Loads a scene by name, showing the loading screen until the new scene replaces it. The input
/// listeners of the scene being left are cleared.
/// </summary>
public static class Loader {

	public static void Load(string sceneName) {
		Debug.Log("Loader.Load(" + sceneName + ")");
		InputHandler.ClearChangeInputFuncs();
		GameObject loading = new GameObject("LoadingUI", typeof(RectTransform));
		GameObject label = new GameObject("Loading_Label", typeof(RectTransform));
		label.transform.SetParent(loading.transform, false);
		label.AddComponent<Text>();
		loading.AddComponent<LoadingUI>();
		Application.LoadLevel(sceneName);
	}
}

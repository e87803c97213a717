using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the plain UI objects the scene builders need: panels, labels and menu entries.
/// </summary>
public static class SceneUI {

	public static GameObject Panel(Transform parent, string name, bool active = true) {
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent != null) go.transform.SetParent(parent, false);
		go.SetActive(active);
		return go;
	}

	public static Text Label(Transform parent, string name, string text = "") {
		Text label = Panel(parent, name).AddComponent<Text>();
		label.text = text;
		return label;
	}

	/// <summary>
	/// A menu entry: a Text child for its label and a Background child lit while it is selected.
	/// </summary>
	public static GameObject Entry(Transform parent, string name, string text = "") {
		GameObject entry = Panel(parent, name);
		Label(entry.transform, "Text", text);
		Panel(entry.transform, "Background", false).AddComponent<Image>();
		return entry;
	}

	/// <summary>
	/// The options window, with the inactive row template it makes its rows from.
	/// </summary>
	public static Window_Options OptionsWindow(Transform parent) {
		GameObject window = Panel(parent, "Window_Options", false);
		GameObject row = Entry(window.transform, "Row");
		Label(row.transform, "Value");
		row.SetActive(false);
		Window_Options options = window.AddComponent<Window_Options>();
		options.pfOptionRow = row.transform;
		return options;
	}
}

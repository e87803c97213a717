using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An overmap message box: Show opens it with a text, and Select or Back closes it and runs onClose.
/// </summary>
public class Window_Message : MonoBehaviour {

	private static Window_Message instance;

	private MyUtils.DelVoid onClose;

	private void Awake() {
		instance = this;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The third argument is null at every caller and is not used.
	/// </summary>
	public static void Show(string text, MyUtils.DelVoid onClose, object third = null) {
		instance.transform.Find("Text").GetComponent<Text>().text = text;
		instance.onClose = onClose;
		instance.gameObject.SetActive(true);
	}

	private void Update() {
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			gameObject.SetActive(false);
			if (onClose != null) onClose();
		}
	}
}

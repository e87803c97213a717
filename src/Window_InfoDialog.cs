using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message box: Show opens it with a text, and Select or Back closes it and runs onClose.
/// </summary>
public class Window_InfoDialog : MonoBehaviour {

	private static Window_InfoDialog instance;

	private MyUtils.DelVoid onClose;

	private void Awake() {
		instance = this;
		gameObject.SetActive(false);
	}

	public static void Show(string text, MyUtils.DelVoid onClose) {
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

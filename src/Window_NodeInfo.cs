using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A visit to a friendly node: its type and garrison. Back closes it and gives the controls back.
/// </summary>
public class Window_NodeInfo : MonoBehaviour {

	private static Window_NodeInfo instance;

	private void Awake() {
		instance = this;
		gameObject.SetActive(false);
	}

	public static void Show(OvermapNode overmapNode) {
		instance.transform.Find("Title").GetComponent<Text>().text = ("" + overmapNode.type).ToUpper();
		instance.transform.Find("Garrison").GetComponent<Text>().text = "Garrison: " + overmapNode.GetArmy().soldierAmount;
		instance.gameObject.SetActive(true);
	}

	private void Update() {
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			gameObject.SetActive(false);
			OvermapControls.isEnabled = true;
		}
	}
}

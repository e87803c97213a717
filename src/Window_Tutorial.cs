using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tutorial panels shown over the battle; Select closes them. Controls lists the battle buttons with their icons
/// for the active input device.
/// </summary>
public class Window_Tutorial : MonoBehaviour {

	public enum State {
		Controls,
	}

	private static Window_Tutorial instance;

	private void Awake() {
		instance = this;
		gameObject.SetActive(false);
	}

	public static void Show(State state) {
		instance.Show_Instance(state);
	}

	private void Show_Instance(State state) {
		// Activated first; the rows are looked up by name and need Icon and Text children.
		gameObject.SetActive(true);
		switch (state) {
		case State.Controls:
			transform.Find("Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.Controls).ToUpper();
			SetRow("Attack_X", InputHandler.ButtonAction.Attack_X, Localization.GetString(Localization.Key.Options_K_Attack_X).ToUpper());
			SetRow("Attack_Y", InputHandler.ButtonAction.Attack_Y, Localization.GetString(Localization.Key.Options_K_Attack_Y).ToUpper());
			SetRow("Dash", InputHandler.ButtonAction.Dash, Localization.GetString(Localization.Key.Options_K_Dash).ToUpper());
			SetRow("Counter", InputHandler.ButtonAction.Counter, Localization.GetString(Localization.Key.Options_K_Counter).ToUpper());
			SetRow("ComboWindow", InputHandler.ButtonAction.ComboWindow, Localization.GetString(Localization.Key.Options_K_ComboWindow).ToUpper());
			SetRow("StartButton", InputHandler.ButtonAction.StartButton, Localization.GetString(Localization.Key.Menu).ToUpper());
			break;
		}
		// Set for every state, after the state's own rows.
		SetRow("Continue", InputHandler.ButtonAction.Menu_Select, Localization.GetString(Localization.Key.Menu_Continue).ToUpper());
	}

	private void SetRow(string rowName, InputHandler.ButtonAction buttonAction, string text) {
		Transform row = transform.Find(rowName);
		// The icon is taken when shown, so a change of input device while open keeps the old
		// icons.
		row.Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(buttonAction);
		row.Find("Text").GetComponent<Text>().text = text;
	}

	private void Update() {
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
			gameObject.SetActive(false);
		}
	}
}

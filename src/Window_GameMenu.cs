using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's pause menu, opened with Start: the game stands still and the controls are off until Resume
/// (or Start/Back) closes it. Retreat leaves the battle through GameHandler.Retreat.
/// </summary>
public class Window_GameMenu : MonoBehaviour {

	private static Window_GameMenu instance;

	private CursorMenu cursorMenu;
	private MyUtils.DelVoid setLocalization;
	private float timeScaleBefore;
	private bool activeControlsBefore;
	private int hideFrame = -1;

	private void Awake() {
		instance = this;

		setLocalization = delegate () {
			transform.Find("Label_Menu").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu).ToUpper();
			transform.Find("Resume").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Resume).ToUpper();
			transform.Find("Retreat").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Retreat).ToUpper();
			transform.Find("ControlledDisconnectedMessage").GetComponent<Text>().text = Localization.GetString(Localization.Key.ControllerDisconnected).ToUpper();
		};
		setLocalization();
		Localization.onChangeLanguage += setLocalization;

		cursorMenu = new CursorMenu();
		cursorMenu.AddCursorAction(0, 1, 1, -1, -1, SetBackgroundVisibility("Resume", false), SetBackgroundVisibility("Resume", true), Click_Resume);
		cursorMenu.AddCursorAction(1, 0, 0, -1, -1, SetBackgroundVisibility("Retreat", false), SetBackgroundVisibility("Retreat", true), Click_Retreat);
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();

		// Hidden until ShowControllerDisconnectedMessage; every Hide hides it again.
		transform.Find("ControlledDisconnectedMessage").gameObject.SetActive(false);
		// Starts hidden; instance is already set, so Show works before the menu is first opened.
		gameObject.SetActive(false);
	}

	private void OnDestroy() {
		Localization.onChangeLanguage -= setLocalization;
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate () { transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
	}

	private void Click_Resume() {
		Hide_Instance();
	}

	private void Click_Retreat() {
		// Hidden first so time scale and controls are restored before the battle is left.
		Hide_Instance();
		Debug.Log("Retreat");
		GameHandler.instance.Retreat();
	}

	private void Update() {
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			Hide_Instance();
			return;
		}
		cursorMenu.Update();
	}

	public static void Show() {
		instance.Show_Instance();
	}

	private void Show_Instance() {
		// The Start press that closed the menu must not open it again in the same frame.
		if (Time.frameCount == hideFrame) return;
		// Already open: returning here keeps the saved time scale from being overwritten with 0.
		if (gameObject.activeSelf) return;
		// Saved so Hide restores them rather than forcing 1 and true; a pause set elsewhere
		// outlasts the menu.
		timeScaleBefore = Time.timeScale;
		activeControlsBefore = GameHandler.activeControls;
		Time.timeScale = 0f;
		GameHandler.activeControls = false;
		// Update still runs at time scale 0, so Start and Back can close it.
		gameObject.SetActive(true);
		cursorMenu.SelectFirstAction();
	}

	public static void ShowControllerDisconnectedMessage() {
		instance.transform.Find("ControlledDisconnectedMessage").gameObject.SetActive(true);
	}

	private void Hide_Instance() {
		hideFrame = Time.frameCount;
		Time.timeScale = timeScaleBefore;
		GameHandler.activeControls = activeControlsBefore;
		transform.Find("ControlledDisconnectedMessage").gameObject.SetActive(false);
		gameObject.SetActive(false);
	}
}

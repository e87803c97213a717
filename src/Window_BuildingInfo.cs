using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's own building: its name and what it does. Wait keeps overmap time running at the
/// building while the player stands still (moving cancels it, see OvermapControls); Back closes.
/// It is opened with the controls on, so it turns them off itself and on again when it closes.
/// </summary>
public class Window_BuildingInfo : MonoBehaviour {

	private static Window_BuildingInfo instance;

	private CursorMenu cursorMenu;

	private Overmap_Building overmapBuilding;

	private void Awake() {
		instance = this;
		cursorMenu = new CursorMenu();
		cursorMenu.AddCursorAction(0, 1, 1, -1, -1, SetBackgroundVisibility("Wait", false), SetBackgroundVisibility("Wait", true), Click_Wait);
		cursorMenu.AddCursorAction(1, 0, 0, -1, -1, SetBackgroundVisibility("Back", false), SetBackgroundVisibility("Back", true), Close);
		cursorMenu.SetupDirections();
		gameObject.SetActive(false);
	}

	public static void Show(Overmap_Building overmapBuilding) {
		instance.Show_Instance(overmapBuilding);
	}

	private void Show_Instance(Overmap_Building overmapBuilding) {
		OvermapControls.isEnabled = false;
		this.overmapBuilding = overmapBuilding;
		transform.Find("Title").GetComponent<Text>().text = Overmap_Building.GetName(overmapBuilding.type).ToUpper();
		transform.Find("Description").GetComponent<Text>().text = Overmap_Building.GetDescription(overmapBuilding.type);
		transform.Find("Wait").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.WaitHere).ToUpper();
		transform.Find("Back").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
		gameObject.SetActive(true);
		cursorMenu.SelectFirstAction();
	}

	/// <summary>
	/// Stops the building's work, as the player moves away.
	/// </summary>
	public static void CancelBuilding() {
		OvermapSceneHandler.SetActiveBuilding(null);
		instance.gameObject.SetActive(false);
	}

	private void Update() {
		cursorMenu.Update();
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			Close();
		}
	}

	private void Click_Wait() {
		OvermapSceneHandler.SetActiveBuilding(overmapBuilding);
		Close();
	}

	private void Close() {
		gameObject.SetActive(false);
		OvermapControls.isEnabled = true;
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate () { transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
	}
}

/*
 * A building-placement popup on the overmap lets the player pick one of three building types with
 * up, left or right menu input, then builds it at the overmap player's position. Awake runs only
 * after the main menu has initialised. It records the single static instance, sets the localized
 * labels and starts the window hidden. The static Show, Hide and IsVisible_Static calls forward to
 * that instance, so they need Awake to have run first. SelectButton is the one place that
 * highlights a choice, fills in its name and description, and shows the range overlays for that
 * type. Select tries to build: success re-enables overmap controls and hides the window, and
 * failure flashes a warning.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Window_OvermapBuilding : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake, and read by every static method below, so those methods need Awake to have
	/// passed its alreadyInit check.
	/// </summary>
	private static Window_OvermapBuilding instance;
	
	/// <summary>
	/// The member names must match the child objects named "Btn" plus the name, because
	/// SelectButton builds the lookup path from the enum text.
	/// </summary>
	private enum Dir {
		Up, Down, Left, Right
	}
	
	/// <summary>
	/// Kept while the window is hidden, so Show_Instance reselects the same choice.
	/// </summary>
	private Dir activeDir;
	private MyUtils.DelVoid setLocalization;
	
	
	private void Awake() {
		if (!MainMenuHandler.alreadyInit) return;
		instance = this;
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
		
		// Stored in a field so OnDestroy can unsubscribe the same delegate from onChangeLanguage.
		setLocalization = delegate() {
			transform.Find("BtnUp").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Building_Trebuchet).ToUpper();
			transform.Find("BtnLeft").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Building_Safehouse).ToUpper();
			transform.Find("BtnRight").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Building_Mine).ToUpper();
		};
		setLocalization();
		Localization.onChangeLanguage += setLocalization;
		
		// Selecting fills in activeDir and the texts and shows range overlays. Hide_Instance then
		// clears those overlays again until the window is shown.
		SelectButton(Dir.Up);
		Hide_Instance();
	}
	
	
	
	/// <summary>
	/// Points all three gamepad icons at the current Menu_Select sprite. It runs on input changes
	/// through the Start subscription, and again on each show.
	/// </summary>
	private void OnChangeInput() {
	
		transform.Find("BtnUp").Find("GamepadButton").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
		transform.Find("BtnLeft").Find("GamepadButton").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
		transform.Find("BtnRight").Find("GamepadButton").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
		
	}
	
	private void Start () {
		InputHandler.onChangeInput += OnChangeInput;
	}
	
	private void OnDestroy() {
		Localization.onChangeLanguage -= setLocalization;
	}
	
	private void Update() {
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Up)) SelectButton(Dir.Up);
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Left)) SelectButton(Dir.Left);
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Right)) SelectButton(Dir.Right);
		
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
			
			Overmap_Building.Type buildingType;
			switch (activeDir) {
				// The default case shares the Up branch, so buildingType is always assigned.
				// SelectButton and ShowWarning repeat this same Dir-to-type mapping, and all three
				// must stay in step.
				default:
				case Dir.Up:		buildingType = Overmap_Building.Type.Trebuchet; break;
				case Dir.Left:		buildingType = Overmap_Building.Type.Safehouse; break;
				case Dir.Right:		buildingType = Overmap_Building.Type.Mine; break;
			}
			int errorCode;
			
			// On failure errorCode picks the warning text: ShowWarning handles codes 0 and 1.
			if (Overmap_Building.TryBuild(buildingType, Overmap.overmapPlayer.GetPosition(), false, out errorCode)) {
				OvermapControls.isEnabled = true;
				Hide_Instance();
			} else {
				// Failed to build
				ShowWarning(errorCode);
			}
		}
		
		// Back and Prev both close the window without building and hand input back to the overmap.
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back) ||
		    InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Prev)) {
			
			OvermapControls.isEnabled = true;
			Hide_Instance();
		}
	}
	
	/// <summary>
	/// Icons and costs are refreshed on every open. SelectButton(activeDir) then restores the range
	/// overlays that Hide_Instance cleared.
	/// </summary>
	private void Show_Instance() {
		OnChangeInput();
		gameObject.SetActive(true);
		transform.Find("BtnUp").Find("Cost").GetComponent<Text>().text     = "" + Overmap_Building.GetBuildCost(Overmap_Building.Type.Trebuchet);
		transform.Find("BtnLeft").Find("Cost").GetComponent<Text>().text   = "" + Overmap_Building.GetBuildCost(Overmap_Building.Type.Safehouse);
		transform.Find("BtnRight").Find("Cost").GetComponent<Text>().text  = "" + Overmap_Building.GetBuildCost(Overmap_Building.Type.Mine);
		SelectButton(activeDir);
	}
	
	/// <summary>
	/// First all three backgrounds are reset to dark and their gamepad icons hidden, then only the
	/// chosen button is lit. Alpha stays 173/255 in both states.
	/// </summary>
	private void SelectButton(Dir dir) {
		activeDir = dir;
		
		transform.Find("BtnUp").Find("Background").GetComponent<Image>().color      = new Color(0, 0, 0, 173f/255f);
		transform.Find("BtnLeft").Find("Background").GetComponent<Image>().color    = new Color(0, 0, 0, 173f/255f);
		transform.Find("BtnRight").Find("Background").GetComponent<Image>().color   = new Color(0, 0, 0, 173f/255f);
		
		transform.Find("BtnUp").Find("GamepadButton").gameObject.SetActive(false);
		transform.Find("BtnLeft").Find("GamepadButton").gameObject.SetActive(false);
		transform.Find("BtnRight").Find("GamepadButton").gameObject.SetActive(false);
		
		// The path comes from the enum's ToString, so Dir.Left gives "BtnLeft".
		transform.Find("Btn" + dir).Find("Background").GetComponent<Image>().color = new Color(1, 1, 1, 173f/255f);
		transform.Find("Btn" + dir).Find("GamepadButton").gameObject.SetActive(true);
		
		Overmap_Building.Type buildingType;
		switch (dir) {
			default:
			case Dir.Up:		buildingType = Overmap_Building.Type.Trebuchet; break;
			case Dir.Left:		buildingType = Overmap_Building.Type.Safehouse; break;
			case Dir.Right:		buildingType = Overmap_Building.Type.Mine; break;
		}
		transform.Find("Text").GetComponent<Text>().text = Overmap_Building.GetName(buildingType).ToUpper();
		transform.Find("Text2").GetComponent<Text>().text = Overmap_Building.GetDescription(buildingType);
		
		// All overlays are cleared first, so only the selected type's ranges stay visible.
		OvermapHandler.HideAllBuildingRangeVisual();
		OvermapHandler.ShowAllBuildingRangeVisualOfType(buildingType);
		// Any warning from an earlier failed build is cleared whenever the selection changes.
		transform.Find("Warning").gameObject.SetActive(false);
	}
	
	//0 = Overmap_Building.TryBuild.too_close_to_other_building
	//1 = Not enough gold
	private void ShowWarning(int errorCode) {
		// Any code other than 0 or 1 keeps whatever text the Warning object already held.
		Text warningText = transform.Find("Warning").GetComponent<Text>();
		if (errorCode == 0) {
			Overmap_Building.Type buildingType;
			switch (activeDir) {
				default:
				case Dir.Up:		buildingType = Overmap_Building.Type.Trebuchet; break;
				case Dir.Left:		buildingType = Overmap_Building.Type.Safehouse; break;
				case Dir.Right:		buildingType = Overmap_Building.Type.Mine; break;
			}
			warningText.text = Localization.GetString(Localization.Key.CannotBuild).ToUpper() + "\n" + Localization.GetString(Localization.Key.TooCloseToOtherBuilding).ToUpper() + " " + Overmap_Building.GetName(buildingType).ToUpper();
		}
		if (errorCode == 1) {
			warningText.text = Localization.GetString(Localization.Key.NotEnoughGold).ToUpper();
		}
		transform.Find("Warning").gameObject.SetActive(true);
		// The timer starts at 0.1s. State 0 turns the text white, then every 0.05s it alternates
		// red and white through state 8, which is reached at 0.5s and holds white for 3s. State 9
		// comes at about 3.5s: it hides the warning and returns true to end the updater.
		int state = 0;
		float timer = .1f;
		FunctionUpdater.NewFunc(delegate () {
			timer -= Time.deltaTime;
			if (timer <= 0) {
				switch (state) {
				case 0:
				case 2:
				case 4:
				case 6:
				case 8:
					warningText.color = new Color(1, 1, 1);
					timer = .05f;
					if (state == 8) timer = 3f;
					break;
				case 1:
				case 3:
				case 5:
				case 7:
					warningText.color = new Color(1, 0, 0);
					timer = .05f;
					break;
				case 9:
					transform.Find("Warning").gameObject.SetActive(false);
					return true;
				}
				state++;
			}
			return false;
		}, "WINDOW_OVERMAPBUILDING_WARNING", true);
	}
	
	public static void Hide() {
		instance.Hide_Instance();
	}
	
	/// <summary>
	/// Hiding also clears the range overlays so they do not linger on the overmap.
	/// </summary>
	private void Hide_Instance() {
		gameObject.SetActive(false);
		OvermapHandler.HideAllBuildingRangeVisual();
	}

	public static void Show() {
		instance.Show_Instance();
	}
	
	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}

	private bool IsVisible() {
		// This reads the object's own active flag, not whether its parents are active.
		return gameObject.activeSelf;
	}
	
	
}

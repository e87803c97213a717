/*
 * A pause menu on the overmap offers Resume, Save, Options and Main Menu through a CursorMenu with
 * four entries that wrap around. Awake registers the static instance only after the main menu has
 * initialised, sets the localized labels and starts the window hidden. Showing the menu disables
 * overmap controls. Resume, closing with Start or Back, and the save and quit dialog callbacks
 * turn them back on. Options saves the fog-of-war render texture before hiding, and the back
 * function handed to the options window reloads it and reopens this menu.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class Window_OvermapMenu : MonoBehaviour {
	
	private static Window_OvermapMenu instance;
	
	/// <summary>
	/// Holds the select and deselect callbacks and the click action for each entry. Update advances
	/// it every frame.
	/// </summary>
	private CursorMenu cursorMenu;
	private MyUtils.DelVoid setLocalization;
	
	public Window_Options window_Options;
	
	private void Awake() {
		if (!MainMenuHandler.alreadyInit) return;
		instance = this;
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
		
		setLocalization = delegate() {
			transform.Find("Label_Menu").GetComponent<Text>().text 				= Localization.GetString(Localization.Key.Menu).ToUpper();
			transform.Find("Resume").Find("Text").GetComponent<Text>().text   	= Localization.GetString(Localization.Key.Resume).ToUpper();
			transform.Find("Save").Find("Text").GetComponent<Text>().text  		= Localization.GetString(Localization.Key.Save).ToUpper();
			transform.Find("Options").Find("Text").GetComponent<Text>().text  	= Localization.GetString(Localization.Key.Menu_Options).ToUpper();
			transform.Find("QuitDesktop").Find("Text").GetComponent<Text>().text  = Localization.GetString(Localization.Key.Menu_Quit).ToUpper();
			transform.Find("QuitMainMenu").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.MainMenu).ToUpper();
			transform.Find("ControlledDisconnectedMessage").GetComponent<Text>().text = Localization.GetString(Localization.Key.ControllerDisconnected).ToUpper();
		};
		setLocalization();
		Localization.onChangeLanguage += setLocalization;
		
		cursorMenu = new CursorMenu();
		// Arguments are the index and its up and down neighbours, with -1 for no left or right
		// move; the indices wrap so 0 and 3 link to each other.
		cursorMenu.AddCursorAction(0, 3, 1, -1, -1, SetBackgroundVisibility("Resume", false), SetBackgroundVisibility("Resume", true), Click_Resume);
		cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Save", false), SetBackgroundVisibility("Save", true), Click_Save);
		cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Options", false), SetBackgroundVisibility("Options", true), Click_Options);
		cursorMenu.AddCursorAction(3, 2, 0, -1, -1, SetBackgroundVisibility("QuitMainMenu", false), SetBackgroundVisibility("QuitMainMenu", true), Click_QuitMainMenu);
		// The hidden QuitDesktop button has no cursor entry, so index 3 (QuitMainMenu) wraps to
		// Resume.
		transform.Find("QuitDesktop").gameObject.SetActive(false); //Hide QuitDesktop button
		// This is called after all four entries are added, because their up and down links name
		// the indices of other entries.
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
		
		// Back from Options reopens this menu and reloads the fog texture that Click_Options
		// saved.
		window_Options.SetBackFunc(() => {
			Show();
			FogOfWarRenderTextureSave.Load();
		});
		
		Hide_Instance();
	}
	
	private void OnDestroy() {
		Localization.onChangeLanguage -= setLocalization;
	}
	
	/// <summary>
	/// Builds the closure used as the deselect (false) and select (true) callback; it toggles the
	/// named entry's Background child.
	/// </summary>
	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate () { transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
	}
	
	private void Click_Resume() {
		OvermapControls.isEnabled = true;
		Hide_Instance();
	}
	
	private void Click_Save() {
		// The menu is hidden before saving. Controls stay disabled until the info dialog's
		// callback turns them back on.
		Hide_Instance();
		SaveLoad.Save(null);
		Window_InfoDialog.Show(Localization.GetString(Localization.Key.GameSaved) + "...", delegate() {
			OvermapControls.isEnabled = true;
		});
	}
	
	private void Click_QuitMainMenu() {
		Hide_Instance();
		// Yes loads the MainMenu scene. No only re-enables controls and leaves this menu hidden.
		Window_QuestionDialog.Show(Localization.GetString(Localization.Key.QuitToMainMenu), Window_QuestionDialog.Buttons.YesNo, delegate() {
			Loader.Load("MainMenu");
		}, delegate () {
			OvermapControls.isEnabled = true;
		}, 1);
	}
	
	private void Click_Options() {
		// Saved before the options window opens, and restored by the back function set in Awake.
		FogOfWarRenderTextureSave.Save();
		Hide_Instance();
		window_Options.Show();
	}
	
	
	
	void Update () {
		// If a click handled here hides the window this frame, the check below stops the close
		// handling from also running.
		cursorMenu.Update();
		if (!gameObject.activeSelf) return;
		// Start and Back are ignored while Options or a question dialog is open, so that press
		// does not close this menu underneath them.
		if (!Window_Options.IsVisible() && !Window_QuestionDialog.IsVisible_Static()) {
			if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton) ||
			    InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
				//Close Menu
				OvermapControls.isEnabled = true;
				Hide_Instance();
			}
		}
	}
	
	private void Show_Instance() {
		gameObject.SetActive(true);
		OvermapControls.isEnabled = false;
		
		// Every open starts the cursor on the first entry.
		cursorMenu.SelectFirstAction();
	}
	
	public static void ShowControllerDisconnectedMessage() {
		// The message stays visible until the next Hide_Instance turns it off.
		instance.transform.Find("ControlledDisconnectedMessage").gameObject.SetActive(true);
	}
	
	public static void Hide() {
		instance.Hide_Instance();
	}
	
	private void Hide_Instance() {
		transform.Find("ControlledDisconnectedMessage").gameObject.SetActive(false);
		gameObject.SetActive(false);
	}

	public static void Show() {
		instance.Show_Instance();
	}
	
	public static bool IsVisible_Static() {
		return instance.IsVisible();
	}

	private bool IsVisible() {
		return gameObject.activeSelf;
	}
	
}

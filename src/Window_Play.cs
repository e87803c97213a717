/*
 * The main menu's play submenu offers Continue, New Game, Load Game and Workshop entries through a
 * CursorMenu. Awake builds the entries once. With a save that can be continued, four entries wrap
 * over indices 0–3; otherwise Continue is greyed out and left out, and three entries wrap over
 * 0–2. Each entry either switches the main menu window through MainMenuHandler or sets static
 * flags and loads a scene. Back returns to the main window.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using System;

public class Window_Play : MonoBehaviour, IMainMenuWindow {
	
	CursorMenu cursorMenu;
	MyUtils.DelVoid setLocalization;

	private void Awake() {
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
		setLocalization = delegate() {
			transform.Find("Continue").Find("Text").GetComponent<Text>().text  = Localization.GetString(Localization.Key.Menu_Continue).ToUpper();
			transform.Find("NewGame").Find("Text").GetComponent<Text>().text   = Localization.GetString(Localization.Key.Menu_NewGame).ToUpper();
			transform.Find("LoadGame").Find("Text").GetComponent<Text>().text  = Localization.GetString(Localization.Key.Menu_LoadGame).ToUpper();
		};
		setLocalization();
		Localization.onChangeLanguage += setLocalization;
		
		cursorMenu = new CursorMenu();
		// This is checked only in Awake, so the entry list is fixed for the lifetime of this
		// object.
		if (Save_Load_Handler.CanContinue()) {
			cursorMenu.AddCursorAction(0, 3, 1, -1, -1, SetBackgroundVisibility("Continue", false), SetBackgroundVisibility("Continue", true), Click_Continue);
			cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("NewGame", false), SetBackgroundVisibility("NewGame", true), Click_NewGame);
			cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("LoadGame", false), SetBackgroundVisibility("LoadGame", true), Click_LoadGame);
			cursorMenu.AddCursorAction(3, 2, 0, -1, -1, SetBackgroundVisibility("Workshop", false), SetBackgroundVisibility("Workshop", true), Click_Workshop);
		} else {
			// Only the text is greyed out. With no cursor entry, Continue cannot be selected or
			// clicked.
			transform.Find("Continue").Find("Text").GetComponent<Text>().color = new Color(.6f, .6f, .6f);
			cursorMenu.AddCursorAction(0, 2, 1, -1, -1, SetBackgroundVisibility("NewGame", false), SetBackgroundVisibility("NewGame", true), Click_NewGame);
			cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("LoadGame", false), SetBackgroundVisibility("LoadGame", true), Click_LoadGame);
			cursorMenu.AddCursorAction(2, 1, 0, -1, -1, SetBackgroundVisibility("Workshop", false), SetBackgroundVisibility("Workshop", true), Click_Workshop);
		}
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}
	
	private void OnDestroy() {
		Localization.onChangeLanguage -= setLocalization;
	}
	
	// Update is called once per frame
	void Update () {
		cursorMenu.Update();
		
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Main);
		}
	}
	
	/// <summary>
	/// These static fields are set before Loader.Load, so their values carry over into the Overmap
	/// scene. load true with newGame false marks a continued game.
	/// </summary>
	private void Click_Continue() {
		GameState.autosave = false;
		OvermapSceneHandler.load = true;
		OvermapSceneHandler.newGame = false;
		Overmap.ResetInit();
		Save_Load_Handler.Continue();
		Loader.Load("Overmap");
	}
	
	private void Click_NewGame() {
		// With New Game Plus unlocked, the mode choice goes to the GameMode window. Otherwise
		// Campaign is set on both OvermapSceneHandler and GameState, and NewGameSettings loads
		// with Workshop preselect off.
		if (Options.IsNewGamePlusUnlocked()) {
			//Show Gamemode menu
			MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.GameMode);
		} else {
			//Load game directly
			GameState.autosave = false;
			OvermapSceneHandler.load = false;
			OvermapSceneHandler.newGame = true;
			OvermapSceneHandler.gameMode = GameState.GameMode.Campaign;
			GameState.SetGameMode(GameState.GameMode.Campaign);
			Overmap.ResetInit();
			NewGameSettings.preSelect_Workshop = false;
			Loader.Load("NewGameSettings");
		}
	}
	
	private void Click_LoadGame() {
		MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.LoadGame);
	}
	
	private void Click_Workshop() {
		Loader.Load("Workshop");
	}
	
	/// <summary>
	/// Select plays LeanTweenBubble and deselect plays LeanTweenOut on the entry. Both toggle its
	/// Background child.
	/// </summary>
	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate () { 
			if (visibility) {
				MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
			} else {
				MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
			}
			transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}
	
	/// <summary>
	/// Show and Hide only toggle the object's active state. The cursor keeps its last selection,
	/// since SelectFirstAction runs only in Awake.
	/// </summary>
	public void Show() {
		transform.gameObject.SetActive(true);
	}
	
	public void Hide() {
		transform.gameObject.SetActive(false);
	}
}

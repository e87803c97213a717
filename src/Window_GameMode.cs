using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's game-mode window, reached from New Game once New Game Plus is unlocked: the
/// campaign or New Game Plus, then on to the new-game screen in that mode.
/// </summary>
public class Window_GameMode : MonoBehaviour, IMainMenuWindow {

	CursorMenu cursorMenu;
	MyUtils.DelVoid setLocalization;

	private void Awake() {
		setLocalization = delegate () {
			transform.Find("Campaign").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Campaign).ToUpper();
			transform.Find("NewGamePlus").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_NewGamePlus).ToUpper();
		};
		setLocalization();
		Localization.onChangeLanguage += setLocalization;

		cursorMenu = new CursorMenu();
		cursorMenu.AddCursorAction(0, 1, 1, -1, -1, SetBackgroundVisibility("Campaign", false), SetBackgroundVisibility("Campaign", true), () => Click_GameMode(GameState.GameMode.Campaign));
		cursorMenu.AddCursorAction(1, 0, 0, -1, -1, SetBackgroundVisibility("NewGamePlus", false), SetBackgroundVisibility("NewGamePlus", true), () => Click_GameMode(GameState.GameMode.NewGamePlus));
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}

	private void OnDestroy() {
		Localization.onChangeLanguage -= setLocalization;
	}

	private void Update() {
		cursorMenu.Update();
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Play);
		}
	}

	/// <summary>
	/// Starts a new game in that mode, as Play's New Game does for the campaign.
	/// </summary>
	private void Click_GameMode(GameState.GameMode gameMode) {
		GameState.autosave = false;
		OvermapSceneHandler.load = false;
		OvermapSceneHandler.newGame = true;
		OvermapSceneHandler.gameMode = gameMode;
		GameState.SetGameMode(gameMode);
		Overmap.ResetInit();
		NewGameSettings.preSelect_Workshop = false;
		Loader.Load("NewGameSettings");
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate {
			if (visibility)
				MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
			else
				MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
			transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}

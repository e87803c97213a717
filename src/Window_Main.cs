using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first window of the main menu: its entries open the Play, Options and Credits windows.
/// </summary>
public class Window_Main : MonoBehaviour, IMainMenuWindow {

	CursorMenu cursorMenu;
	MyUtils.DelVoid setLocalization;

	private void Awake() {
		setLocalization = delegate () {
			transform.Find("Play").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Play).ToUpper();
			transform.Find("Options").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Options).ToUpper();
			transform.Find("Credits").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Credits).ToUpper();
		};
		setLocalization();
		Localization.onChangeLanguage += setLocalization;

		cursorMenu = new CursorMenu();
		// Play, Options and Credits are 0, 1 and 2; each lists the other two as neighbours, so the
		// cursor wraps.
		cursorMenu.AddCursorAction(0, 2, 1, -1, -1, SetBackgroundVisibility("Play", false), SetBackgroundVisibility("Play", true), delegate { MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Play); });
		cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Options", false), SetBackgroundVisibility("Options", true), delegate { MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Options); });
		cursorMenu.AddCursorAction(2, 1, 0, -1, -1, SetBackgroundVisibility("Credits", false), SetBackgroundVisibility("Credits", true), delegate { MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Credits); });
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}

	private void OnDestroy() {
		Localization.onChangeLanguage -= setLocalization;
	}

	private void Update() {
		cursorMenu.Update();
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate {
			// The highlighted entry bubbles and the one left tweens out; each call looks the entry
			// up again by name.
			if (visibility)
				MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
			else
				MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
			transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}

	/// <summary>
	/// The cursor is not reset here, so it stays on the entry last chosen.
	/// </summary>
	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}

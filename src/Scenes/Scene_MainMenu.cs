using UnityEngine;

/// <summary>
/// The MainMenu scene: MainMenuHandler with its Main, Play, GameMode, LoadGame, Options and Credits windows.
/// </summary>
public static class Scene_MainMenu {

	public static void Build() {
		GameObject mainMenu = SceneUI.Panel(null, "MainMenu");
		mainMenu.AddComponent<Canvas>();
		mainMenu.AddComponent<MainMenuHandler>();
		Transform root = mainMenu.transform;

		GameObject main = SceneUI.Panel(root, "Window_Main", false);
		SceneUI.Entry(main.transform, "Play");
		SceneUI.Entry(main.transform, "Options");
		SceneUI.Entry(main.transform, "Credits");
		main.AddComponent<Window_Main>();

		GameObject play = SceneUI.Panel(root, "Window_Play", false);
		SceneUI.Entry(play.transform, "Continue");
		SceneUI.Entry(play.transform, "NewGame");
		SceneUI.Entry(play.transform, "LoadGame");
		SceneUI.Entry(play.transform, "Workshop", "WORKSHOP");
		play.AddComponent<Window_Play>();

		GameObject gameMode = SceneUI.Panel(root, "Window_GameMode", false);
		SceneUI.Entry(gameMode.transform, "Campaign");
		SceneUI.Entry(gameMode.transform, "NewGamePlus");
		gameMode.AddComponent<Window_GameMode>();

		GameObject loadGame = SceneUI.Panel(root, "Window_LoadGame", false);
		SceneUI.Panel(loadGame.transform, "Entries");
		GameObject entry = SceneUI.Entry(loadGame.transform, "EntryTemplate");
		// The template is kept inactive and passed over as pfEntry.
		entry.SetActive(false);
		// pfEntry is assigned after Awake has already run.
		loadGame.AddComponent<Window_LoadGame>().pfEntry = entry.transform;

		SceneUI.OptionsWindow(root);

		GameObject credits = SceneUI.Panel(root, "Window_Credits", false);
		SceneUI.Label(credits.transform, "Label_Developer");
		SceneUI.Label(credits.transform, "Label_CheckOut");
		SceneUI.Label(credits.transform, "Label_ThankYou");
		foreach (string link in new string[] { "Twitter", "Facebook", "Forum", "Website", "Art" }) {
			// The button text is the link's name in capitals, e.g. TWITTER.
			SceneUI.Entry(credits.transform, link, link.ToUpper());
		}
		credits.AddComponent<Window_Credits>();
	}
}

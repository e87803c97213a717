using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu's Load Game window: one entry a save, the most recent first; selecting one loads
/// that campaign, as Continue does with the most recent.
/// </summary>
public class Window_LoadGame : MonoBehaviour, IMainMenuWindow {

	public Transform pfEntry;

	private CursorMenu cursorMenu;

	private void Update() {
		cursorMenu.Update();
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Play);
		}
	}

	private void Click_Load(string file) {
		GameState.autosave = false;
		OvermapSceneHandler.load = true;
		OvermapSceneHandler.newGame = false;
		Overmap.ResetInit();
		Save_Load_Handler.Load(file);
		Loader.Load("Overmap");
	}

	/// <summary>
	/// Lists the saves anew each time the window opens.
	/// </summary>
	public void Show() {
		gameObject.SetActive(true);
		Transform entries = transform.Find("Entries");
		MyUtils.DestroyChildren(entries);
		cursorMenu = new CursorMenu();
		List<FileInfo> saveList = Save_Load_Handler.GetSaveList();
		int count = saveList.Count;
		for (int i = 0; i < count; i++) {
			FileInfo save = saveList[i];
			Transform entry = Instantiate(pfEntry, entries);
			entry.name = "Entry_" + i;
			entry.gameObject.SetActive(true);
			entry.Find("Text").GetComponent<Text>().text = Path.GetFileNameWithoutExtension(save.Name);
			cursorMenu.AddCursorAction(i, (i + count - 1) % count, (i + 1) % count, -1, -1,
				delegate { entry.Find("Background").gameObject.SetActive(false); },
				delegate { entry.Find("Background").gameObject.SetActive(true); },
				delegate { Click_Load(save.FullName); });
		}
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}

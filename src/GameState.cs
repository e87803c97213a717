using UnityEngine;

/// <summary>
/// The running campaign's state: its game mode and the settings that go with it.
/// </summary>
public static class GameState {

	public enum GameMode {
		Campaign,
		NewGamePlus,
	}

	public static bool autosave = true;
	public static GameMode gameMode;
	private static bool isInit = false;

	private static Color[] skinColorArr = new Color[] {
		MyUtils.GetColor255(255, 224, 189, 255), MyUtils.GetColor255(241, 194, 125, 255), MyUtils.GetColor255(224, 172, 105, 255),
		MyUtils.GetColor255(198, 134, 66, 255), MyUtils.GetColor255(141, 85, 36, 255),
	};

	/// <summary>
	/// Keeps the game mode and autosave, which the menus set before this runs.
	/// </summary>
	public static void ResetInit() {
		isInit = false;
	}

	public static void SetGameMode(GameMode gameMode) {
		GameState.gameMode = gameMode;
	}

	public static Color GetSkinColor(int index) {
		return skinColorArr[index];
	}

	public static bool IsGameMode_NewGamePlus() {
		return gameMode == GameMode.NewGamePlus;
	}

	public static int GetMaxSkinColorCount() {
		return skinColorArr.Length;
	}
}

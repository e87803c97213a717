using System.IO;
using UnityEngine;

/// <summary>
/// Writes the running campaign to a save file, and to the Steam cloud, and reads it back: the version, GameState,
/// GameSettings and the overmap. References between loaded objects are linked once everything is
/// loaded, through LinkReferences.
/// </summary>
public static class SaveLoad {

	// The version of the save being read; GameHandler.GetPreviousSaveVersions adapts older formats.
	public static string saveVersion = GameHandler.version;
	public static MyUtils.DelVoid LinkReferences;

	/// <summary>
	/// A null name saves to the campaign's own slot, named after its start.
	/// </summary>
	public static void Save(string saveName) {
		if (saveName == null) saveName = GameState.saveName;
		string[] save = {
			GameHandler.version,
			GameState.Save(),
			GameSettings.Save(),
			Overmap.Save(),
		};
		string text = string.Join("#SAVELOAD#", save);
		File.WriteAllText(Save_Load_Handler.SAVE_LOC + saveName + ".sav", text);
		Steamworks_Cloud.Save_ByteArr(saveName + ".sav", System.Text.Encoding.ASCII.GetBytes(text));
		Debug.Log("Saved: " + saveName);
	}

	public static void Load(string save) {
		string[] content = MyUtils.SplitString(save, "#SAVELOAD#");
		saveVersion = content[0];
		LinkReferences = null;
		Overmap.ResetInit();
		Overmap.Load(content[3]);
		GameState.Load(content[1]);
		GameSettings.Load(content[2]);
		if (LinkReferences != null) LinkReferences();
		LinkReferences = null;
		saveVersion = GameHandler.version;
	}
}

using System.IO;
using UnityEngine;

/// <summary>
/// The campaign saves on disk, one file a save in the Saves folder; Continue picks the most recent.
/// </summary>
public static class Save_Load_Handler {

	public static string SAVE_LOC;
	public static string continueSave;

	public static void Init() {
		SAVE_LOC = Application.persistentDataPath + "/Saves/";
		Directory.CreateDirectory(SAVE_LOC);
	}

	public static bool CanContinue() {
		return GetMostRecentSave() != null;
	}

	/// <summary>
	/// Reads the most recent save, for the Overmap scene to load.
	/// </summary>
	public static void Continue() {
		string file = GetMostRecentSave();
		Debug.Log("Continue: " + file);
		continueSave = File.ReadAllText(file);
	}

	private static string GetMostRecentSave() {
		FileInfo mostRecent = null;
		foreach (FileInfo fileInfo in new DirectoryInfo(SAVE_LOC).GetFiles("*.sav")) {
			if (mostRecent == null || fileInfo.LastWriteTime > mostRecent.LastWriteTime) mostRecent = fileInfo;
		}
		return mostRecent == null ? null : mostRecent.FullName;
	}

	/// <summary>
	/// Copies the saves kept in Steam Cloud into the Saves folder.
	/// </summary>
	public static void Cloud_Load() {
		foreach (string file in Steamworks_Cloud.GetAllCloudFiles()) {
			if (!file.EndsWith(".sav")) continue;
			File.WriteAllBytes(SAVE_LOC + file, Steamworks_Cloud.Load_ByteArr(file));
			Debug.Log("Cloud Load: " + file);
		}
	}
}

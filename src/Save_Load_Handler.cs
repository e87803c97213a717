using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Steamworks;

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
		Load(GetMostRecentSave());
	}

	/// <summary>
	/// Reads a save, for the Overmap scene to load.
	/// </summary>
	public static void Load(string file) {
		Debug.Log("Load: " + file);
		continueSave = File.ReadAllText(file);
	}

	/// <summary>
	/// The save files, the most recent first.
	/// </summary>
	public static List<FileInfo> GetSaveList() {
		List<FileInfo> saveList = new List<FileInfo>(new DirectoryInfo(SAVE_LOC).GetFiles("*.sav"));
		saveList.Sort((a, b) => b.LastWriteTime.CompareTo(a.LastWriteTime));
		return saveList;
	}

	private static string GetMostRecentSave() {
		List<FileInfo> saveList = GetSaveList();
		return saveList.Count == 0 ? null : saveList[0].FullName;
	}

	/// <summary>
	/// Copies the saves kept in Steam Cloud that the Saves folder lacks, with the time they were saved in the
	/// cloud, so the most recent save stays the most recent.
	/// </summary>
	public static void Cloud_Load() {
		foreach (string file in Steamworks_Cloud.GetAllCloudFiles()) {
			if (!file.EndsWith(".sav") || File.Exists(SAVE_LOC + file)) continue;
			File.WriteAllBytes(SAVE_LOC + file, Steamworks_Cloud.Load_ByteArr(file));
			File.SetLastWriteTimeUtc(SAVE_LOC + file, System.DateTimeOffset.FromUnixTimeSeconds(SteamRemoteStorage.GetFileTimestamp(file)).UtcDateTime);
			Debug.Log("Cloud Load: " + file);
		}
	}
}

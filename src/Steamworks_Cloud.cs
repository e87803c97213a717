/*
 * Wraps Steam Remote Storage so the game can list, read, write, forget and delete cloud files,
 * either as ASCII text or as raw bytes. Every public operation first checks
 * SteamManager.Initialized, and if Steam is not up it returns an empty list, the string "-1", null
 * or false. Init marks the class ready and then starts the options and save-data cloud loads.
 */
using System.Collections.Generic;
using UnityEngine;
using Steamworks;
using System.Text;

public static class Steamworks_Cloud {


    public static bool isInit = false;

	// Use this for initialization
	public static void Init () {
        Debug.Log("Steam Cloud Init");
        // The flag is set before the two cloud loaders run, and it becomes true even when Steam
        // itself is not initialized.
        isInit = true;
        Options.Cloud_Load();
        Save_Load_Handler.Cloud_Load();
	}
    //delete all files in steam cloud - use with caution
    private static void ForgetAll() {
        // Removes each listed file through Delete; with Steam down the list is empty and nothing
        // happens.
        List<string> files = GetAllCloudFiles();
        foreach (string file in files) {
            Delete(file);
        }
    }
    //get all Cloud files
    public static List<string> GetAllCloudFiles() {
        List<string> files = new List<string>();
        if (!SteamManager.Initialized) {
            return files;
        }
        int fileCount = SteamRemoteStorage.GetFileCount();
        for (int k = 0; k < fileCount; k++) {
            int size = 0;
            // The size out-parameter is discarded here, and names are kept in index order.
            string name = SteamRemoteStorage.GetFileNameAndSize(k, out size);
            files.Add(name);
        }
        return files;
    }

    public static string Load(string fileName) {
        if (!SteamManager.Initialized) {
            return "-1";
        }
        // Files are found by a linear scan of names so the exact byte size is known before
        // reading. A missing file and an uninitialized Steam both yield "-1", which a caller
        // cannot tell apart from a file whose text is "-1".
        int fileCount = SteamRemoteStorage.GetFileCount();
        for (int k = 0; k < fileCount; k++) {
            int size = 0;
            string name = SteamRemoteStorage.GetFileNameAndSize(k, out size);
            if (name == fileName) {
                byte[] data = new byte[size];
                SteamRemoteStorage.FileRead(fileName, data, size);
                return Encoding.ASCII.GetString(data);
            }
        }
        return "-1";

    }
    public static byte[] Load_ByteArr(string fileName) {
        if (!SteamManager.Initialized) {
            return null;
        }
        // Same scan as Load, but the bytes are returned undecoded, and null stands for both "not
        // found" and "Steam down".
        int fileCount = SteamRemoteStorage.GetFileCount();
        for (int k = 0; k < fileCount; k++) {
            int size = 0;
            string name = SteamRemoteStorage.GetFileNameAndSize(k, out size);
            if (name == fileName) {
                byte[] data = new byte[size];
                SteamRemoteStorage.FileRead(fileName, data, size);
                return data;
            }
        }
        return null;

    }

    public static bool Save_ByteArr(string fileName, byte[] bytes) {
        if (!SteamManager.Initialized) {
            return false;
        }
        return SteamRemoteStorage.FileWrite(fileName, bytes, bytes.Length);
    }

    public static bool Save(string fileName, string what) {
        if (!SteamManager.Initialized) {
            return false;
        }
        // Text is written as ASCII bytes, matching the decoding in Load.
        byte[] data = Encoding.ASCII.GetBytes(what);
        return SteamRemoteStorage.FileWrite(fileName, data, data.Length);
    }

    public static bool Forget(string fileName) {
        if (!SteamManager.Initialized) {
            return false;
        }
        // FileForget drops the file from the cloud but keeps the local copy, whereas Delete
        // removes both.
        return SteamRemoteStorage.FileForget(fileName);
    }
    public static bool Delete(string fileName) {
        if (!SteamManager.Initialized) {
            return false;
        }
        return SteamRemoteStorage.FileDelete(fileName);
    }
}

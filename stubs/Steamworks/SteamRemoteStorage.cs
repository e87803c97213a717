// Stands in for Steamworks.NET's SteamRemoteStorage (Steam Cloud files) in the local Steam client
// stand-in (see SteamAPI.cs): each cloud file is a file in <persistentDataPath>/steam/remote/, listed
// sorted by name. Files forgotten by FileForget stay on disk but leave the cloud listing; their names
// are kept in steam/remote_forgotten.txt, one a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace Steamworks {

    public static class SteamRemoteStorage {

        private static string ForgottenFile { get { return SteamAPI.RootFile("remote_forgotten.txt"); } }

        /// <summary>Path of a cloud file, or null for a name that is not a plain file name.</summary>
        private static string PathOf(string name) {
            if (!SteamAPI.IsRunning || string.IsNullOrEmpty(name) || name.Length > 260 || name == "." || name == ".."
                || name.IndexOfAny(new char[] { '/', '\\', ':', '\0' }) >= 0) {
                return null;
            }
            return Path.Combine(SteamAPI.Folder("remote"), name);
        }

        private static List<string> ReadForgotten() {
            List<string> names = new List<string>();
            if (File.Exists(ForgottenFile)) {
                foreach (string line in File.ReadAllLines(ForgottenFile)) {
                    if (line.Length > 0 && !names.Contains(line)) {
                        names.Add(line);
                    }
                }
            }
            return names;
        }

        private static void SetForgotten(string name, bool forgotten) {
            List<string> names = ReadForgotten();
            if (names.Contains(name) == forgotten) {
                return;
            }
            if (forgotten) {
                names.Add(name);
            } else {
                names.Remove(name);
            }
            File.WriteAllLines(ForgottenFile, names);
        }

        private static List<string> Listing() {
            List<string> names = new List<string>();
            if (!SteamAPI.IsRunning) {
                return names;
            }
            List<string> forgotten = ReadForgotten();
            foreach (string file in Directory.GetFiles(SteamAPI.Folder("remote"))) {
                string name = Path.GetFileName(file);
                if (!forgotten.Contains(name)) {
                    names.Add(name);
                }
            }
            names.Sort(StringComparer.Ordinal);
            return names;
        }

        public static int GetFileCount() {
            return Listing().Count;
        }

        public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes) {
            pnFileSizeInBytes = 0;
            List<string> names = Listing();
            if (iFile < 0 || iFile >= names.Count) {
                return "";
            }
            pnFileSizeInBytes = (int)new FileInfo(PathOf(names[iFile])).Length;
            return names[iFile];
        }

        /// <summary>When the file was last written, in seconds since 1970 (UTC); 0 if it is missing.</summary>
        public static long GetFileTimestamp(string pchFile) {
            string path = PathOf(pchFile);
            if (path == null || !File.Exists(path)) {
                return 0;
            }
            return new DateTimeOffset(File.GetLastWriteTimeUtc(path)).ToUnixTimeSeconds();
        }

        /// <summary>Reads up to cubDataToRead bytes into pvData; returns the count read (0 if missing).</summary>
        public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead) {
            string path = PathOf(pchFile);
            if (path == null || pvData == null || cubDataToRead <= 0 || !File.Exists(path)) {
                return 0;
            }
            byte[] data = File.ReadAllBytes(path);
            int count = Math.Min(data.Length, Math.Min(cubDataToRead, pvData.Length));
            Array.Copy(data, pvData, count);
            return count;
        }

        /// <summary>Writes the first cubData bytes as the whole file, which (again) goes to the cloud.</summary>
        public static bool FileWrite(string pchFile, byte[] pvData, int cubData) {
            string path = PathOf(pchFile);
            if (path == null || cubData < 0 || (cubData > 0 && (pvData == null || pvData.Length < cubData))) {
                return false;
            }
            byte[] data = new byte[cubData];
            if (cubData > 0) {
                Array.Copy(pvData, data, cubData);
            }
            File.WriteAllBytes(path, data);
            SetForgotten(pchFile, false);
            return true;
        }

        /// <summary>Takes the file out of the cloud; the local copy stays (FileRead still reads it).</summary>
        public static bool FileForget(string pchFile) {
            string path = PathOf(pchFile);
            if (path == null || !File.Exists(path)) {
                return false;
            }
            SetForgotten(pchFile, true);
            return true;
        }

        /// <summary>Removes the file from the cloud and from the disk.</summary>
        public static bool FileDelete(string pchFile) {
            string path = PathOf(pchFile);
            if (path == null || !File.Exists(path)) {
                return false;
            }
            File.Delete(path);
            SetForgotten(pchFile, false);
            return true;
        }
    }
}

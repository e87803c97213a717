// Stands in for Steamworks.NET's SteamUGC (Steam Workshop items) in the local Steam client stand-in (see
// SteamAPI.cs). The Workshop's servers are not rebuilt: the published items live in a folder shared by
// every local player, named by the environment variable STEAM_UGC (default <persistentDataPath>/steam/ugc):
// items/<id>/content/ (a flat snapshot of the uploaded folder), items/<id>/preview.<ext>, items/<id>/item.txt
// (app, title, visibility, tags, created, updated), items/<id>/description.txt, and nextId.txt. This user's
// side stays under <persistentDataPath>/steam/ugc/: subscriptions.txt (one id a line) and installed/<id>/,
// where a subscribed item is installed (outside the game's own folders). Results come on the next
// SteamAPI.RunCallbacks, never inside the call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Steamworks {

    public static class SteamUGC {

        /// <summary>An item update opened by StartItemUpdate; null fields are left as they are.</summary>
        private class ItemUpdate {
            public ulong id;
            public string title, description, content, preview;
            public string visibility;
            public string[] tags;
        }

        private static readonly Dictionary<ulong, ItemUpdate> updates = new Dictionary<ulong, ItemUpdate>();
        private static ulong lastUpdate = 0;

        private static string Store {
            get {
                string env = Environment.GetEnvironmentVariable("STEAM_UGC");
                if (string.IsNullOrEmpty(env)) {
                    return SteamAPI.Folder("ugc");
                }
                string path = Path.GetFullPath(env);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        private static string ItemFolder(ulong id) {
            return Path.Combine(Store, "items", id.ToString(CultureInfo.InvariantCulture));
        }

        private static string InstalledFolder(ulong id) {
            return Path.Combine(SteamAPI.Folder("ugc"), "installed", id.ToString(CultureInfo.InvariantCulture));
        }

        private static string SubscriptionsFile { get { return Path.Combine(SteamAPI.Folder("ugc"), "subscriptions.txt"); } }

        private static uint Now() {
            return (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static List<ulong> Subscriptions() {
            List<ulong> ids = new List<ulong>();
            if (!SteamAPI.IsRunning || !File.Exists(SubscriptionsFile)) {
                return ids;
            }
            ulong id;
            foreach (string line in File.ReadAllLines(SubscriptionsFile)) {
                if (ulong.TryParse(line, NumberStyles.None, CultureInfo.InvariantCulture, out id) && !ids.Contains(id)) {
                    ids.Add(id);
                }
            }
            return ids;
        }

        private static void WriteSubscriptions(List<ulong> ids) {
            List<string> lines = new List<string>();
            foreach (ulong id in ids) {
                lines.Add(id.ToString(CultureInfo.InvariantCulture));
            }
            File.WriteAllLines(SubscriptionsFile, lines);
        }

        /// <summary>Replaces the folder `to` with a copy of the files (not subfolders) of `from`.</summary>
        private static void CopyFlat(string from, string to) {
            if (Directory.Exists(to)) {
                Directory.Delete(to, true);
            }
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) {
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            }
        }

        /// <summary>Downloads the item's content to this user's install folder; false if it has none.</summary>
        private static bool Install(ulong id) {
            string content = Path.Combine(ItemFolder(id), "content");
            if (!Directory.Exists(content)) {
                return false;
            }
            CopyFlat(content, InstalledFolder(id));
            return true;
        }

        private static void PostInstalled(ulong id) {
            uint app;
            string text;
            ItemInstalled_t installed = new ItemInstalled_t();
            installed.m_unAppID = new AppId_t(SteamAPI.ReadPairs(Path.Combine(ItemFolder(id), "item.txt")).TryGetValue("app", out text)
                && uint.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out app) ? app : 0);
            installed.m_nPublishedFileId = new PublishedFileId_t(id);
            SteamAPI.Post(installed);
        }

        public static uint GetNumSubscribedItems() {
            return (uint)Subscriptions().Count;
        }

        /// <summary>Fills the array with the subscribed ids, in the order subscribed; returns how many.</summary>
        public static uint GetSubscribedItems(PublishedFileId_t[] pvecPublishedFileID, uint cMaxEntries) {
            List<ulong> ids = Subscriptions();
            int count = (int)Math.Min(Math.Min(cMaxEntries, (uint)pvecPublishedFileID.Length), (uint)ids.Count);
            for (int i = 0; i < count; i++) {
                pvecPublishedFileID[i] = new PublishedFileId_t(ids[i]);
            }
            return (uint)count;
        }

        /// <summary>True, with the install folder, its size and the item's update time, once the item is installed.</summary>
        public static bool GetItemInstallInfo(PublishedFileId_t nPublishedFileID, out ulong punSizeOnDisk, out string pchFolder, uint cchFolderSize, out uint punTimeStamp) {
            punSizeOnDisk = 0;
            pchFolder = string.Empty;
            punTimeStamp = 0;
            if (!SteamAPI.IsRunning || nPublishedFileID.m_PublishedFileId == 0) {
                return false;
            }
            string folder = InstalledFolder(nPublishedFileID.m_PublishedFileId);
            if (!Directory.Exists(folder)) {
                return false;
            }
            foreach (string file in Directory.GetFiles(folder)) {
                punSizeOnDisk += (ulong)new FileInfo(file).Length;
            }
            pchFolder = folder.Length < cchFolderSize ? folder : folder.Substring(0, (int)Math.Max(cchFolderSize, 1) - 1);
            punTimeStamp = (uint)new DateTimeOffset(Directory.GetLastWriteTimeUtc(folder)).ToUnixTimeSeconds();
            return true;
        }

        /// <summary>Downloads a subscribed item again; ItemInstalled_t follows. False if not subscribed or empty.</summary>
        public static bool DownloadItem(PublishedFileId_t nPublishedFileID, bool bHighPriority) {
            ulong id = nPublishedFileID.m_PublishedFileId;
            if (!Subscriptions().Contains(id) || !Install(id)) {
                return false;
            }
            PostInstalled(id);
            return true;
        }

        /// <summary>Subscribes and installs the item: the subscribe result, then ItemInstalled_t. An unknown id gives FileNotFound.</summary>
        public static SteamAPICall_t SubscribeItem(PublishedFileId_t nPublishedFileID) {
            if (!SteamAPI.IsRunning) {
                return new SteamAPICall_t(0);
            }
            ulong id = nPublishedFileID.m_PublishedFileId;
            RemoteStorageSubscribePublishedFileResult_t result = new RemoteStorageSubscribePublishedFileResult_t();
            result.m_nPublishedFileId = nPublishedFileID;
            if (id == 0 || !Directory.Exists(ItemFolder(id))) {
                result.m_eResult = EResult.k_EResultFileNotFound;
                return SteamAPI.PostResult(result);
            }
            List<ulong> ids = Subscriptions();
            if (!ids.Contains(id)) {
                ids.Add(id);
                WriteSubscriptions(ids);
            }
            result.m_eResult = EResult.k_EResultOK;
            SteamAPICall_t call = SteamAPI.PostResult(result);
            if (Install(id)) {
                PostInstalled(id);
            }
            return call;
        }

        /// <summary>Unsubscribes; the installed copy is removed. Not called by the game: the player does it in Steam.</summary>
        public static SteamAPICall_t UnsubscribeItem(PublishedFileId_t nPublishedFileID) {
            if (!SteamAPI.IsRunning) {
                return new SteamAPICall_t(0);
            }
            ulong id = nPublishedFileID.m_PublishedFileId;
            RemoteStorageUnsubscribePublishedFileResult_t result = new RemoteStorageUnsubscribePublishedFileResult_t();
            result.m_nPublishedFileId = nPublishedFileID;
            List<ulong> ids = Subscriptions();
            result.m_eResult = ids.Remove(id) ? EResult.k_EResultOK : EResult.k_EResultFail;
            WriteSubscriptions(ids);
            if (Directory.Exists(InstalledFolder(id))) {
                Directory.Delete(InstalledFolder(id), true);
            }
            return SteamAPI.PostResult(result);
        }

        /// <summary>Publishes a new, empty item with the next id.</summary>
        public static SteamAPICall_t CreateItem(AppId_t nConsumerAppId, EWorkshopFileType eFileType) {
            if (!SteamAPI.IsRunning) {
                return new SteamAPICall_t(0);
            }
            string next = Path.Combine(Store, "nextId.txt");
            ulong id;
            if (!File.Exists(next) || !ulong.TryParse(File.ReadAllText(next).Trim(), NumberStyles.None, CultureInfo.InvariantCulture, out id) || id == 0) {
                id = 1;
            }
            File.WriteAllText(next, (id + 1).ToString(CultureInfo.InvariantCulture));
            Directory.CreateDirectory(ItemFolder(id));
            string now = Now().ToString(CultureInfo.InvariantCulture);
            Dictionary<string, string> meta = new Dictionary<string, string>();
            meta["app"] = nConsumerAppId.ToString();
            meta["type"] = eFileType.ToString();
            meta["created"] = now;
            meta["updated"] = now;
            SteamAPI.WritePairs(Path.Combine(ItemFolder(id), "item.txt"), meta);

            CreateItemResult_t result = new CreateItemResult_t();
            result.m_eResult = EResult.k_EResultOK;
            result.m_nPublishedFileId = new PublishedFileId_t(id);
            result.m_bUserNeedsToAcceptWorkshopLegalAgreement = false;
            return SteamAPI.PostResult(result);
        }

        /// <summary>Opens an update of an existing item; the invalid handle (0) for an unknown one.</summary>
        public static UGCUpdateHandle_t StartItemUpdate(AppId_t nConsumerAppId, PublishedFileId_t nPublishedFileID) {
            if (!SteamAPI.IsRunning || nPublishedFileID.m_PublishedFileId == 0 || !Directory.Exists(ItemFolder(nPublishedFileID.m_PublishedFileId))) {
                return new UGCUpdateHandle_t(0);
            }
            ItemUpdate update = new ItemUpdate();
            update.id = nPublishedFileID.m_PublishedFileId;
            updates[++lastUpdate] = update;
            return new UGCUpdateHandle_t(lastUpdate);
        }

        private static ItemUpdate Pending(UGCUpdateHandle_t handle) {
            ItemUpdate update;
            return updates.TryGetValue(handle.m_UGCUpdateHandle, out update) ? update : null;
        }

        public static bool SetItemTitle(UGCUpdateHandle_t handle, string pchTitle) {
            ItemUpdate update = Pending(handle);
            if (update == null || pchTitle == null) {
                return false;
            }
            update.title = pchTitle;
            return true;
        }

        public static bool SetItemDescription(UGCUpdateHandle_t handle, string pchDescription) {
            ItemUpdate update = Pending(handle);
            if (update == null || pchDescription == null) {
                return false;
            }
            update.description = pchDescription;
            return true;
        }

        public static bool SetItemVisibility(UGCUpdateHandle_t handle, ERemoteStoragePublishedFileVisibility eVisibility) {
            ItemUpdate update = Pending(handle);
            if (update == null) {
                return false;
            }
            update.visibility = eVisibility.ToString();
            return true;
        }

        public static bool SetItemTags(UGCUpdateHandle_t updateHandle, IList<string> pTags) {
            ItemUpdate update = Pending(updateHandle);
            if (update == null || pTags == null) {
                return false;
            }
            update.tags = new List<string>(pTags).ToArray();
            return true;
        }

        /// <summary>The folder whose files are the item's content, read when the update is submitted.</summary>
        public static bool SetItemContent(UGCUpdateHandle_t handle, string pszContentFolder) {
            ItemUpdate update = Pending(handle);
            if (update == null || pszContentFolder == null) {
                return false;
            }
            update.content = pszContentFolder;
            return true;
        }

        public static bool SetItemPreview(UGCUpdateHandle_t handle, string pszPreviewFile) {
            ItemUpdate update = Pending(handle);
            if (update == null || pszPreviewFile == null) {
                return false;
            }
            update.preview = pszPreviewFile;
            return true;
        }

        /// <summary>
        /// Snapshots the content folder and the preview into the item at once (the folders may change or go
        /// later); the result follows. A missing content folder or preview file gives FileNotFound and
        /// changes nothing.
        /// </summary>
        public static SteamAPICall_t SubmitItemUpdate(UGCUpdateHandle_t handle, string pchChangeNote) {
            if (!SteamAPI.IsRunning) {
                return new SteamAPICall_t(0);
            }
            SubmitItemUpdateResult_t result = new SubmitItemUpdateResult_t();
            ItemUpdate update = Pending(handle);
            if (update == null) {
                result.m_eResult = EResult.k_EResultFail;
                return SteamAPI.PostResult(result);
            }
            updates.Remove(handle.m_UGCUpdateHandle);
            if ((update.content != null && !Directory.Exists(update.content)) || (update.preview != null && !File.Exists(update.preview))) {
                result.m_eResult = EResult.k_EResultFileNotFound;
                return SteamAPI.PostResult(result);
            }

            string item = ItemFolder(update.id);
            if (update.content != null) {
                CopyFlat(update.content, Path.Combine(item, "content"));
            }
            if (update.preview != null) {
                foreach (string old in Directory.GetFiles(item, "preview.*")) {
                    File.Delete(old);
                }
                File.Copy(update.preview, Path.Combine(item, "preview" + Path.GetExtension(update.preview)));
            }
            if (update.description != null) {
                File.WriteAllText(Path.Combine(item, "description.txt"), update.description);
            }
            string metaFile = Path.Combine(item, "item.txt");
            Dictionary<string, string> meta = SteamAPI.ReadPairs(metaFile);
            if (update.title != null) {
                meta["title"] = update.title.Replace('\n', ' ');
            }
            if (update.visibility != null) {
                meta["visibility"] = update.visibility;
            }
            if (update.tags != null) {
                meta["tags"] = string.Join(",", update.tags);
            }
            meta["updated"] = Now().ToString(CultureInfo.InvariantCulture);
            meta["changeNote"] = pchChangeNote == null ? string.Empty : pchChangeNote.Replace('\n', ' ');
            SteamAPI.WritePairs(metaFile, meta);

            result.m_eResult = EResult.k_EResultOK;
            result.m_bUserNeedsToAcceptWorkshopLegalAgreement = false;
            return SteamAPI.PostResult(result);
        }
    }
}

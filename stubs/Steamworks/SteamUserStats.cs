// Stands in for Steamworks.NET's SteamUserStats: stats, achievements and leaderboards of the local Steam
// client stand-in (see SteamAPI.cs). The Steam servers are not rebuilt: the committed stats and
// achievements live in <persistentDataPath>/steam/userstats/stats.txt, the user's leaderboard entries in
// steam/userstats/leaderboards.txt, one `name=value` a line.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Steamworks {

    public static class SteamUserStats {

        // The app's Steam configuration (what the app's Steamworks settings define): its stats (ints),
        // its achievements, and its leaderboards with their handles and sort order.
        private static readonly string[] statNames = {
            "unitsKilled", "battlesWon", "battlesLost", "regionsTaken", "combosUsed",
        };
        private static readonly string[] achievementNames = {
            "kill30UnitsSuperSelf", "joinFriendlyKnight", "defeatMainCastle",
            "fightAlongside4FriendlyKnights", "winVersus4Knights", "recruit10Knights",
        };
        private class Board {
            public string name;
            public ulong handle;
            public bool ascending; // true: lower scores are better
            public Board(string name, ulong handle, bool ascending) {
                this.name = name;
                this.handle = handle;
                this.ascending = ascending;
            }
        }
        private static readonly Board[] boards = {
            new Board("mostKillsSingleBatte", 1902321, false),
            new Board("mostKillsSingleCombo", 1902320, false),
            new Board("mostKillsWithoutTakingDamage", 1902322, false),
            new Board("fastestTimeNewGamePlus", 1951188, true),
        };

        // The client's copy of the user's stats, loaded at SteamAPI.Init; null while Steam is not running.
        private static Dictionary<string, int> stats = null;
        private static Dictionary<string, bool> achievements = null;

        private static string StatsFile { get { return Path.Combine(SteamAPI.Folder("userstats"), "stats.txt"); } }
        private static string BoardsFile { get { return Path.Combine(SteamAPI.Folder("userstats"), "leaderboards.txt"); } }

        internal static void LoadLocal() {
            Dictionary<string, string> saved = SteamAPI.ReadPairs(StatsFile);
            stats = new Dictionary<string, int>();
            achievements = new Dictionary<string, bool>();
            string text;
            int value;
            foreach (string name in statNames) {
                stats[name] = saved.TryGetValue(name, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
            }
            foreach (string name in achievementNames) {
                achievements[name] = saved.TryGetValue(name, out text) && text == "1";
            }
        }

        internal static void UnloadLocal() {
            stats = null;
            achievements = null;
        }

        private static void Commit() {
            List<KeyValuePair<string, string>> lines = new List<KeyValuePair<string, string>>();
            foreach (string name in statNames) {
                lines.Add(new KeyValuePair<string, string>(name, stats[name].ToString(CultureInfo.InvariantCulture)));
            }
            foreach (string name in achievementNames) {
                lines.Add(new KeyValuePair<string, string>(name, achievements[name] ? "1" : "0"));
            }
            SteamAPI.WritePairs(StatsFile, lines);
        }

        private static void PostStored() {
            UserStatsStored_t stored = new UserStatsStored_t();
            stored.m_nGameID = SteamAPI.AppId;
            stored.m_eResult = EResult.k_EResultOK;
            SteamAPI.Post(stored);
        }

        /// <summary>The stats are already loaded at Init; this queues UserStatsReceived_t for the listeners.</summary>
        public static bool RequestCurrentStats() {
            if (stats == null) {
                return false;
            }
            UserStatsReceived_t received = new UserStatsReceived_t();
            received.m_nGameID = SteamAPI.AppId;
            received.m_eResult = EResult.k_EResultOK;
            SteamAPI.Post(received);
            return true;
        }

        public static bool GetStat(string pchName, out int pData) {
            pData = 0;
            return stats != null && pchName != null && stats.TryGetValue(pchName, out pData);
        }

        /// <summary>Changes the client's copy only; StoreStats commits it.</summary>
        public static bool SetStat(string pchName, int nData) {
            if (stats == null || pchName == null || !stats.ContainsKey(pchName)) {
                return false;
            }
            stats[pchName] = nData;
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved) {
            pbAchieved = false;
            return achievements != null && pchName != null && achievements.TryGetValue(pchName, out pbAchieved);
        }

        /// <summary>Unlocks in the client's copy only; StoreStats commits it.</summary>
        public static bool SetAchievement(string pchName) {
            if (achievements == null || pchName == null || !achievements.ContainsKey(pchName)) {
                return false;
            }
            achievements[pchName] = true;
            return true;
        }

        /// <summary>Commits stats and achievements to the file and queues UserStatsStored_t.</summary>
        public static bool StoreStats() {
            if (stats == null) {
                return false;
            }
            Commit();
            PostStored();
            return true;
        }

        /// <summary>Zeroes every stat (and locks every achievement if asked) and commits at once.</summary>
        public static bool ResetAllStats(bool bAchievementsToo) {
            if (stats == null) {
                return false;
            }
            foreach (string name in statNames) {
                stats[name] = 0;
            }
            if (bAchievementsToo) {
                foreach (string name in achievementNames) {
                    achievements[name] = false;
                }
            }
            Commit();
            PostStored();
            return true;
        }

        /// <summary>Queues LeaderboardFindResult_t; an unknown name is not found (handle 0).</summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName) {
            if (!SteamAPI.IsRunning) {
                return new SteamAPICall_t(0);
            }
            LeaderboardFindResult_t result = new LeaderboardFindResult_t();
            foreach (Board board in boards) {
                if (board.name == pchLeaderboardName) {
                    result.m_hSteamLeaderboard = new SteamLeaderboard_t(board.handle);
                    result.m_bLeaderboardFound = 1;
                }
            }
            return SteamAPI.PostResult(result);
        }

        /// <summary>
        /// Sets the user's entry (KeepBest keeps the better of the stored and new score by the board's
        /// sort order; ForceUpdate always replaces) and queues LeaderboardScoreUploaded_t. Bad detail
        /// arguments give the invalid call handle.
        /// </summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount) {
            if (!SteamAPI.IsRunning || cScoreDetailsCount < 0 || cScoreDetailsCount > 64
                || (cScoreDetailsCount > 0 && (pScoreDetails == null || pScoreDetails.Length < cScoreDetailsCount))) {
                return new SteamAPICall_t(0);
            }
            LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t();
            result.m_hSteamLeaderboard = hSteamLeaderboard;
            result.m_nScore = nScore;
            Board board = null;
            foreach (Board b in boards) {
                if (b.handle != 0 && b.handle == hSteamLeaderboard.m_SteamLeaderboard) {
                    board = b;
                }
            }
            bool keepBest = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest;
            bool force = eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate;
            if (board != null && (keepBest || force)) {
                Dictionary<string, string> entries = SteamAPI.ReadPairs(BoardsFile);
                string text;
                int old = 0;
                bool has = entries.TryGetValue(board.name, out text) && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out old);
                bool better = !has || (board.ascending ? nScore < old : nScore > old);
                if (force || better) {
                    entries[board.name] = nScore.ToString(CultureInfo.InvariantCulture);
                    string[] details = new string[cScoreDetailsCount];
                    for (int i = 0; i < cScoreDetailsCount; i++) {
                        details[i] = pScoreDetails[i].ToString(CultureInfo.InvariantCulture);
                    }
                    entries[board.name + ".details"] = string.Join(",", details);
                    SteamAPI.WritePairs(BoardsFile, entries);
                }
                result.m_bSuccess = 1;
                result.m_bScoreChanged = (byte)((force ? !has || nScore != old : better) ? 1 : 0);
            }
            return SteamAPI.PostResult(result);
        }
    }
}

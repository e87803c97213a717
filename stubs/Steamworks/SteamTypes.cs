// Stands in for the Steamworks.NET handle types, enums and callback structs the game uses
// (part of the local Steam client stand-in; see SteamAPI.cs).
using System;
using System.Globalization;

namespace Steamworks {

    public enum EResult {
        k_EResultOK = 1,
        k_EResultFail = 2,
        k_EResultFileNotFound = 9,
        /// <summary>
        /// 14 here; in Steamworks.NET this value is 24.
        /// </summary>
        k_EResultInsufficientPrivilege = 14,
        k_EResultTimeout = 16,
        k_EResultNotLoggedOn = 21,
    }

    public enum ELeaderboardUploadScoreMethod {
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
        k_ELeaderboardUploadScoreMethodForceUpdate = 2,
    }

    /// <summary>Handle of an async call; 0 is the invalid handle.</summary>
    public struct SteamAPICall_t : IEquatable<SteamAPICall_t> {
        /// <summary>
        /// Unlike Steamworks.NET, this type has no == or != operators; compare with Equals.
        /// </summary>
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value) {
            m_SteamAPICall = value;
        }

        public bool Equals(SteamAPICall_t other) { return m_SteamAPICall == other.m_SteamAPICall; }
        public override bool Equals(object other) { return other is SteamAPICall_t && Equals((SteamAPICall_t)other); }
        public override int GetHashCode() { return m_SteamAPICall.GetHashCode(); }
        public override string ToString() { return m_SteamAPICall.ToString(CultureInfo.InvariantCulture); }
    }

    /// <summary>Handle of a leaderboard; ToString gives the number.</summary>
    public struct SteamLeaderboard_t : IEquatable<SteamLeaderboard_t> {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value) {
            m_SteamLeaderboard = value;
        }

        public bool Equals(SteamLeaderboard_t other) { return m_SteamLeaderboard == other.m_SteamLeaderboard; }
        public override bool Equals(object other) { return other is SteamLeaderboard_t && Equals((SteamLeaderboard_t)other); }
        public override int GetHashCode() { return m_SteamLeaderboard.GetHashCode(); }
        public override string ToString() { return m_SteamLeaderboard.ToString(CultureInfo.InvariantCulture); }
        public static bool operator ==(SteamLeaderboard_t a, SteamLeaderboard_t b) { return a.m_SteamLeaderboard == b.m_SteamLeaderboard; }
        public static bool operator !=(SteamLeaderboard_t a, SteamLeaderboard_t b) { return a.m_SteamLeaderboard != b.m_SteamLeaderboard; }
    }

    public struct UserStatsReceived_t {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct LeaderboardFindResult_t {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    public struct LeaderboardScoreUploaded_t {
        public byte m_bSuccess;
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public int m_nScore;
        public byte m_bScoreChanged;
    }
}

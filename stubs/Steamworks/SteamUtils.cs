// Stands in for Steamworks.NET's SteamUtils and CGameID: the running app's id as the local Steam client
// stand-in reports it in callbacks (see SteamAPI.cs).
namespace Steamworks {

    public static class SteamUtils {
        public static AppId_t GetAppID() {
            return new AppId_t((uint)SteamAPI.AppId);
        }
    }

    /// <summary>A game id; an app's game id is its app id.</summary>
    public struct CGameID {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID) {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID that) { return that.m_GameID; }
    }
}

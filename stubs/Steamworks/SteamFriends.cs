// Stands in for Steamworks.NET's SteamFriends (only the overlay web page) in the local Steam client
// stand-in (see SteamAPI.cs). There is no overlay here: the address it would open is printed.
namespace Steamworks {

    public static class SteamFriends {

        public static void ActivateGameOverlayToWebPage(string pchURL) {
            if (!SteamAPI.IsRunning) {
                return;
            }
            UnityEngine.Debug.Log("Steam overlay: " + pchURL);
        }
    }
}

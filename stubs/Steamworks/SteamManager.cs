// Stands in for the SteamManager component that Steamworks.NET projects add: it starts the local Steam
// client stand-in (see SteamAPI.cs), runs its callbacks every frame and shuts it down.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour {

    private static SteamManager instance = null;
    private static bool initialized = false;

    public static bool Initialized { get { return initialized; } }

    private void Awake() {
        // Only the first one drives Steam.
        if (instance != null) {
            return;
        }
        instance = this;
        initialized = SteamAPI.Init();
        if (!initialized) {
            Debug.Log("SteamAPI.Init() failed");
        }
    }

    private void Update() {
        if (instance == this && initialized) {
            SteamAPI.RunCallbacks();
        }
    }

    private void OnDestroy() {
        if (instance != this) {
            return;
        }
        instance = null;
        if (initialized) {
            SteamAPI.Shutdown();
        }
        initialized = false;
    }
}

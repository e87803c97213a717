using UnityEngine;

/// <summary>
/// Starts the Overmap scene and drives it: a new campaign, a loaded save or the return from a battle,
/// then each frame the controls and the overmap's time at the speed they ask for.
/// </summary>
public class OvermapSceneHandler : MonoBehaviour {

	public enum OvermapSimState {
		Paused,
		Normal,
		Fast,
		Building,
	}

	public static bool load = false;
	public static bool newGame = true;
	public static GameState.GameMode gameMode;

	// The player's building whose work keeps time running while the player waits beside it.
	public static Overmap_Building activeBuilding;

	/// <summary>
	/// Runs before the scene's other scripts wake, so the overmap exists when OvermapHandler builds
	/// its visuals.
	/// </summary>
	private void Awake() {
		if (!MainMenuHandler.alreadyInit) {
			Loader.Load("ControllerRecommended");
			return;
		}
		if (newGame) {
			newGame = false;
			Overmap.Init(gameMode);
			Overmap.SpawnInitialHeroes(Overmap.map);
			LogCampaign("New campaign");
		} else if (load) {
			load = false;
			SaveLoad.Load(Save_Load_Handler.continueSave);
			LogCampaign("Loaded campaign");
		} else {
			// Back from a battle.
			Overmap.LoadedOvermap();
		}
		OvermapBuilder.Build_Walls(Overmap.map);
		activeBuilding = null;
		OvermapControls.isEnabled = true;
	}

	private void LogCampaign(string what) {
		Debug.Log(what + ": " + Overmap.regionList.Count + " regions, " + Overmap.nodeList.Count + " nodes, hideout at " + Overmap.overmapNodePlayerHideout.position
			+ ", the player's knight at " + Overmap.overmapPlayer.position + ", " + Overmap.roamerList.Count + " roamers, " + (Overmap.heroList.Count - 1) + " knights");
	}

	private void Update() {
		OvermapControls.Update();
		Overmap.Update(Time.deltaTime * GetOvermapSimSpeed_Static());
	}

	public static void SetActiveBuilding(Overmap_Building overmapBuilding) {
		activeBuilding = overmapBuilding;
	}

	/// <summary>
	/// Overmap time runs only while the player moves, faster while the run button is held, and
	/// while a building works.
	/// </summary>
	public static float GetOvermapSimSpeed_Static() {
		switch (OvermapControls.overmapSimState) {
		default:
		case OvermapSimState.Paused: return 0f;
		case OvermapSimState.Normal: return 1f;
		case OvermapSimState.Fast: return 4f;
		case OvermapSimState.Building: return 1f;
		}
	}
}

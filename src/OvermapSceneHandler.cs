using UnityEngine;

/// <summary>
/// Starts the Overmap scene: loads a save or builds a new campaign, as the main menu chose.
/// </summary>
public class OvermapSceneHandler : MonoBehaviour {

	public static bool load = false;
	public static bool newGame = true;
	public static GameState.GameMode gameMode;
}

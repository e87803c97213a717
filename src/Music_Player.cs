using UnityEngine;

/// <summary>
/// Plays the background music on the persistent Music_Player object, across scene loads.
/// </summary>
public class Music_Player : MonoBehaviour {

	public static Music_Player instance;

	private void Awake() {
		instance = this;
	}
}

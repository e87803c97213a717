using UnityEngine;

/// <summary>
/// The player's knight in battle.
/// </summary>
public class Player : MonoBehaviour {

	public enum GamepadButton {
		A,
		B,
		X,
		Y,
		All,
	}
}

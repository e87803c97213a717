/// <summary>
/// The tutorial battle, in which the player learns to fight with no squads. No node of this build
/// starts it, so Init leaves it off.
/// </summary>
public static class GameState_Tutorial {

	public static bool active;

	public static void Init() {
		active = false;
	}

	public static bool IsActive() {
		return active;
	}

	/// <summary>
	/// Steps the running tutorial; there is none to run.
	/// </summary>
	public static void Update() {
	}
}

/// <summary>
/// Scripted events of a battle map. The battle maps of this build have none.
/// </summary>
public static class Scenario_Event {

	public static void Init() {
	}
}

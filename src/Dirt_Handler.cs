/// <summary>
/// The battle's dust effects, stepped each frame by GameHandler. Nothing in a battle kicks up dust,
/// so there is nothing to step.
/// </summary>
public static class Dirt_Handler {

	public static void Update_Static() {
	}
}

/// <summary>
/// A unit of the player's side.
/// </summary>
public abstract class Friendly : Unit {

	public override bool IsEnemy() {
		return false;
	}
}

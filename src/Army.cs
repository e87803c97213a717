/// <summary>
/// A body of soldiers: a node's garrison, a unit's troops or the player's army.
/// </summary>
public class Army {

	public int soldierAmount;

	public Army(int soldierAmount) {
		this.soldierAmount = soldierAmount;
	}

	/// <summary>
	/// The survivors of a battle go back into the army.
	/// </summary>
	public void ReplenishSoldierAmount(int aliveAmount) {
		soldierAmount += aliveAmount;
	}
}

/// <summary>
/// A body of soldiers: a node's garrison, a unit's troops or the player's army.
/// </summary>
public class Army {

	public int soldierAmount;

	public Army(int soldierAmount) {
		this.soldierAmount = soldierAmount;
	}
}

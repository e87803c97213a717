using UnityEngine;

/// <summary>
/// A node's side and garrison, as a battleable thing. Generated battle nodes wrap the army of the unit they
/// were made around.
/// </summary>
public class Overmap_NodeArmyHolder : IOvermapBattleable {

	public OvermapNode overmapNode;
	public bool isEnemy;
	public Army army;

	/// <summary>
	/// A soldierAmount of -1 leaves the garrison to be rolled by OvermapNode.Init from the node's range.
	/// </summary>
	public Overmap_NodeArmyHolder(OvermapNode overmapNode, bool isEnemy, int soldierAmount) {
		this.overmapNode = overmapNode;
		this.isEnemy = isEnemy;
		army = new Army(soldierAmount);
	}

	/// <summary>
	/// The side is that of the unit owning the army (enemy if no listed unit owns it).
	/// </summary>
	public Overmap_NodeArmyHolder(OvermapNode overmapNode, Army army) {
		this.overmapNode = overmapNode;
		this.army = army;
		isEnemy = true;
		foreach (IOvermapBattleable overmapBattleable in Overmap.GetOvermapBattleableList()) {
			if (overmapBattleable.GetArmy() == army) isEnemy = overmapBattleable.IsEnemy();
		}
	}

	public Vector3 GetPosition() {
		return overmapNode.GetPosition();
	}

	public bool IsEnemy() {
		return isEnemy;
	}

	public Army GetArmy() {
		return army;
	}
}

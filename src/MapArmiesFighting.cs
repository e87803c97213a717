using System.Collections.Generic;

/// <summary>
/// The armies in the GameScene battle. The attackers are the player's side (the player's army first), so
/// an army that arrives during the battle joins the attackers when its owner is friendly.
/// </summary>
public class MapArmiesFighting {

	private List<Army> attackerList;
	private List<Army> defenderList;

	public MapArmiesFighting(List<Army> attackers, List<Army> defenders) {
		attackerList = new List<Army>(attackers);
		defenderList = new List<Army>(defenders);
	}

	public void AddArmy(Army army) {
		GetSide(army).Add(army);
	}

	/// <summary>
	/// Merges the soldiers into the first army of the side.
	/// </summary>
	public void AddArmySoldierAmount(Army army) {
		GetSide(army)[0].soldierAmount += army.soldierAmount;
	}

	public bool ContainsArmy(Army army) {
		return attackerList.Contains(army) || defenderList.Contains(army);
	}

	private List<Army> GetSide(Army army) {
		foreach (IOvermapBattleable overmapBattleable in Overmap.GetOvermapBattleableList()) {
			if (overmapBattleable.GetArmy() == army) return overmapBattleable.IsEnemy() ? defenderList : attackerList;
		}
		return defenderList;
	}
}

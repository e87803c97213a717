using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The armies in the GameScene battle. The attackers are the player's side (the player's army first), so
/// an army that arrives during the battle joins the attackers when its owner is friendly.
/// </summary>
public class MapArmiesFighting {

	// The player's own army and the first enemy army, which get back the battle's survivors.
	public Army armyPlayer;
	public Army armyEnemy;

	private List<Army> attackerList;
	private List<Army> defenderList;

	public MapArmiesFighting(List<Army> attackers, List<Army> defenders) {
		attackerList = new List<Army>(attackers);
		defenderList = new List<Army>(defenders);
		armyPlayer = GameState.playerInfo.GetArmy();
		armyEnemy = defenderList[0];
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

	/*
	 * Battle
	 * */
	private List<Army> GetArmyList(bool isEnemy) {
		return isEnemy ? defenderList : attackerList;
	}

	/// <summary>
	/// The soldiers of the side not yet on the battlefield.
	/// </summary>
	public int GetSoldierAmount(bool isEnemy) {
		int soldierAmount = 0;
		foreach (Army army in GetArmyList(isEnemy)) {
			soldierAmount += army.soldierAmount;
		}
		return soldierAmount;
	}

	public bool IsArmyDepleted(bool isEnemy) {
		return GetSoldierAmount(isEnemy) <= 0;
	}

	/// <summary>
	/// A soldier of the side's first army that has one goes onto the battlefield; false when none is left.
	/// </summary>
	public bool TakeSoldier(bool isEnemy) {
		foreach (Army army in GetArmyList(isEnemy)) {
			if (army.soldierAmount > 0) {
				army.soldierAmount--;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The knights whose armies fight here, the player's included.
	/// </summary>
	public List<Overmap_Hero> GetHeroesInBattle() {
		List<Overmap_Hero> heroList = new List<Overmap_Hero>();
		foreach (Overmap_Hero overmapHero in Overmap.heroList) {
			if (ContainsArmy(overmapHero.GetArmy())) heroList.Add(overmapHero);
		}
		return heroList;
	}

	/// <summary>
	/// The survivors are back in armyPlayer and armyEnemy; the knights stay listed for the end of the battle.
	/// </summary>
	public void BattleOver() {
		Debug.Log("Battle over: friendly soldiers " + GetSoldierAmount(false) + ", enemy soldiers " + GetSoldierAmount(true));
	}
}

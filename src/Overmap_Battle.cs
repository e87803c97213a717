using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// A battle between the AI's armies on the overmap, at a node (its garrison defending) or between two units
/// (on a wilderness or convoy node made for it). Every second each side loses one soldier plus LOSS_RATE per
/// soldier of the other side, until one side has none. It waits while the player fights it in GameScene.
/// </summary>
public class Overmap_Battle {

	private const float LOSS_RATE = .05f;

	public static List<Overmap_Battle> instanceList;

	public OvermapNode battleLocationOvermapNode;

	private bool isNodeBattle;
	private List<IOvermapBattleable> unitList;
	// Soldiers merged into a side rather than fighting as a unit.
	private Army friendlyReinforcements;
	private Army enemyReinforcements;
	private float friendlyLosses;
	private float enemyLosses;

	public static void Init_Static() {
		instanceList = new List<Overmap_Battle>();
	}

	public static void Update_Static(float deltaTime) {
		foreach (Overmap_Battle overmapBattle in new List<Overmap_Battle>(instanceList)) {
			overmapBattle.Update(deltaTime);
		}
	}

	/// <summary>
	/// Back from GameScene: battles the player decided there end; the node's fate was settled in GameScene.
	/// </summary>
	public static void LoadedOvermap() {
		foreach (Overmap_Battle overmapBattle in new List<Overmap_Battle>(instanceList)) {
			if (overmapBattle.GetSoldierAmount(false) <= 0 || overmapBattle.GetSoldierAmount(true) <= 0) {
				overmapBattle.End(false);
			}
		}
	}

	public static Overmap_Battle GetBattleWithNode(OvermapNode overmapNode) {
		foreach (Overmap_Battle overmapBattle in instanceList) {
			if (overmapBattle.battleLocationOvermapNode == overmapNode) return overmapBattle;
		}
		return null;
	}

	public static Overmap_Battle GetBattleWithUnit(IOvermapBattleable overmapBattleable) {
		foreach (Overmap_Battle overmapBattle in instanceList) {
			if (overmapBattle.unitList.Contains(overmapBattleable)) return overmapBattle;
		}
		return null;
	}

	public Overmap_Battle(OvermapNode overmapNode) {
		isNodeBattle = true;
		Start(overmapNode, new List<IOvermapBattleable>() { overmapNode.overmapNodeArmyHolder });
	}

	public Overmap_Battle(IOvermapBattleable attacker, IOvermapBattleable defender) {
		OvermapNode overmapNode = defender is Overmap_Convoy ? Overmap.GenerateConvoyNode((IOvermapUnit)defender) : Overmap.GenerateWildernessNode((IOvermapUnit)defender);
		Overmap.AddTemporaryNode(overmapNode);
		Start(overmapNode, new List<IOvermapBattleable>() { defender, attacker });
	}

	private void Start(OvermapNode overmapNode, List<IOvermapBattleable> unitList) {
		battleLocationOvermapNode = overmapNode;
		this.unitList = unitList;
		friendlyReinforcements = new Army(0);
		enemyReinforcements = new Army(0);
		instanceList.Add(this);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_Battle_Start, this);
	}

	private void Update(float deltaTime) {
		foreach (Army army in GetArmies(false)) if (Overmap.IsCurrentlyEngagedInBattle(army)) return;
		foreach (Army army in GetArmies(true)) if (Overmap.IsCurrentlyEngagedInBattle(army)) return;
		int friendlySoldierAmount = GetSoldierAmount(false);
		int enemySoldierAmount = GetSoldierAmount(true);
		friendlyLosses = RemoveSoldiers(false, friendlyLosses + (1f + enemySoldierAmount * LOSS_RATE) * deltaTime);
		enemyLosses = RemoveSoldiers(true, enemyLosses + (1f + friendlySoldierAmount * LOSS_RATE) * deltaTime);
		if (GetSoldierAmount(false) <= 0 || GetSoldierAmount(true) <= 0) {
			End(true);
		}
	}

	/// <summary>
	/// Takes the whole soldiers of losses from the side's armies in order; returns the fraction left.
	/// </summary>
	private float RemoveSoldiers(bool isEnemy, float losses) {
		foreach (Army army in GetArmies(isEnemy)) {
			int soldierAmount = Mathf.Min(army.soldierAmount, (int)losses);
			army.soldierAmount -= soldierAmount;
			losses -= soldierAmount;
		}
		return losses;
	}

	/// <summary>
	/// Units left without soldiers die. At a node, the defenders' merged soldiers join the garrison if they
	/// held; otherwise the node is raided.
	/// </summary>
	private void End(bool applyOutcome) {
		instanceList.Remove(this);
		bool enemyWon = GetSoldierAmount(true) > 0;
		foreach (IOvermapBattleable overmapBattleable in unitList) {
			if (overmapBattleable.GetArmy().soldierAmount > 0 || overmapBattleable is Overmap_NodeArmyHolder) continue;
			UnitDied(overmapBattleable, GetUnits(!overmapBattleable.IsEnemy()));
		}
		if (applyOutcome && isNodeBattle) {
			Army winnerReinforcements = enemyWon ? enemyReinforcements : friendlyReinforcements;
			if (battleLocationOvermapNode.IsEnemy() == enemyWon) {
				battleLocationOvermapNode.AddReinforcements(winnerReinforcements.soldierAmount);
			} else {
				battleLocationOvermapNode.Raided(enemyWon, winnerReinforcements.soldierAmount);
			}
		}
		Event_Speaker.Broadcast(Event_Trigger.Overmap_Battle_End, this);
	}

	/// <summary>
	/// Takes a unit whose soldiers are gone off the overmap and reports it in the feed.
	/// </summary>
	public static void UnitDied(IOvermapBattleable overmapBattleable, List<IOvermapBattleable> attackers) {
		if (overmapBattleable is Overmap_Roamer) Overmap.RoamerDiedInOvermapBattle((Overmap_Roamer)overmapBattleable);
		if (overmapBattleable is Overmap_Convoy) Overmap.ConvoyDiedInOvermapBattle((Overmap_Convoy)overmapBattleable);
		if (overmapBattleable is Overmap_Building) Overmap.BuildingDiedInOvermapBattle((Overmap_Building)overmapBattleable);
		OvermapFeed.AddEvent_UnitDied(overmapBattleable, attackers);
	}

	public void ReceiveReinforcements(bool isEnemy, int soldierAmount) {
		(isEnemy ? enemyReinforcements : friendlyReinforcements).soldierAmount += soldierAmount;
	}

	public void AddUnit(IOvermapBattleable overmapBattleable) {
		unitList.Add(overmapBattleable);
	}

	/// <summary>
	/// A copy: the caller may add to it.
	/// </summary>
	public List<Army> GetFriendlyArmies() {
		return GetArmies(false);
	}

	public List<Army> GetEnemyArmies() {
		return GetArmies(true);
	}

	private List<Army> GetArmies(bool isEnemy) {
		List<Army> armyList = new List<Army>();
		foreach (IOvermapBattleable overmapBattleable in GetUnits(isEnemy)) {
			armyList.Add(overmapBattleable.GetArmy());
		}
		Army reinforcements = isEnemy ? enemyReinforcements : friendlyReinforcements;
		if (reinforcements.soldierAmount > 0) armyList.Add(reinforcements);
		return armyList;
	}

	private List<IOvermapBattleable> GetUnits(bool isEnemy) {
		return unitList.FindAll(overmapBattleable => overmapBattleable.IsEnemy() == isEnemy);
	}

	private int GetSoldierAmount(bool isEnemy) {
		int soldierAmount = 0;
		foreach (Army army in GetArmies(isEnemy)) {
			soldierAmount += army.soldierAmount;
		}
		return soldierAmount;
	}
}

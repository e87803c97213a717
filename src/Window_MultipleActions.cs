using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/// <summary>
/// Lists every node and unit in reach when there is more than one; choosing one does what pressing
/// beside that target alone does (OvermapHandler.PlayerButtonPress_Instance). It is opened with the
/// controls on, so it turns them off itself; Back closes it and turns them on again.
/// </summary>
public class Window_MultipleActions : MonoBehaviour {

	private static Window_MultipleActions instance;

	// Inactive entry template, copied once per target under "Entries".
	public Transform pfEntry;

	private CursorMenu cursorMenu;

	private void Awake() {
		instance = this;
		gameObject.SetActive(false);
	}

	public static void Show(List<OvermapNode> overmapNodeList, List<IOvermapBattleable> overmapBattleableList) {
		instance.Show_Instance(overmapNodeList, overmapBattleableList);
	}

	private void Show_Instance(List<OvermapNode> overmapNodeList, List<IOvermapBattleable> overmapBattleableList) {
		OvermapControls.isEnabled = false;
		transform.Find("Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.Choose).ToUpper();
		Transform entries = transform.Find("Entries");
		MyUtils.DestroyChildren(entries);

		List<string> labelList = new List<string>();
		List<MyUtils.DelVoid> clickList = new List<MyUtils.DelVoid>();
		foreach (OvermapNode overmapNode in overmapNodeList) {
			labelList.Add(GetLabel("" + overmapNode.type, overmapNode.IsEnemy(), overmapNode.GetArmy().soldierAmount));
			clickList.Add(() => Click_Node(overmapNode));
		}
		foreach (IOvermapBattleable overmapBattleable in overmapBattleableList) {
			labelList.Add(GetLabel(GetName(overmapBattleable), overmapBattleable.IsEnemy(), overmapBattleable.GetArmy().soldierAmount));
			clickList.Add(() => Click_Battleable(overmapBattleable));
		}

		cursorMenu = new CursorMenu();
		int count = labelList.Count;
		for (int i = 0; i < count; i++) {
			Transform entry = Instantiate(pfEntry, entries);
			entry.name = "Entry_" + i;
			entry.gameObject.SetActive(true);
			entry.Find("Text").GetComponent<Text>().text = labelList[i];
			GameObject background = entry.Find("Background").gameObject;
			cursorMenu.AddCursorAction(i, (i + count - 1) % count, (i + 1) % count, -1, -1, () => background.SetActive(false), () => background.SetActive(true), clickList[i]);
		}
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
		gameObject.SetActive(true);
	}

	private static string GetLabel(string name, bool isEnemy, int soldierAmount) {
		return Localization.GetString(Localization.Key.ArmyEntry, name.ToUpper() + (isEnemy ? " (" + Localization.GetString(Localization.Key.Enemy).ToUpper() + ")" : ""), soldierAmount);
	}

	/// <summary>
	/// A readable name for a unit on the overmap.
	/// </summary>
	public static string GetName(IOvermapBattleable overmapBattleable) {
		if (overmapBattleable is Overmap_Hero) return Localization.GetString(Localization.Key.KnightName, (overmapBattleable as Overmap_Hero).GetName());
		if (overmapBattleable is Overmap_Building) return Overmap_Building.GetName((overmapBattleable as Overmap_Building).type);
		if (overmapBattleable is Overmap_Convoy) return Localization.GetString(Localization.Key.Convoy);
		if (overmapBattleable is Overmap_Roamer) return Localization.GetString(Localization.Key.Roamers);
		return Localization.GetString(Localization.Key.Garrison);
	}

	private void Update() {
		cursorMenu.Update();
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			gameObject.SetActive(false);
			OvermapControls.isEnabled = true;
		}
	}

	/// <summary>
	/// As OvermapHandler does for one node alone: a friendly node is visited, an enemy node attacked,
	/// joining the battle already fought there.
	/// </summary>
	private void Click_Node(OvermapNode overmapNode) {
		gameObject.SetActive(false);
		if (!overmapNode.IsEnemy()) {
			Sound_Manager.PlaySound(Sound.Open_Map);
			Window_NodeInfo.Show(overmapNode);
			return;
		}
		ShowBattle(Overmap_Battle.GetBattleWithNode(overmapNode), overmapNode.GetArmy(), () => overmapNode, overmapNode.region);
	}

	/// <summary>
	/// As OvermapHandler does for one unit alone: the player's own building shows its info, any other
	/// unit is fought on a node generated where it stands, or in the battle it is already in.
	/// </summary>
	private void Click_Battleable(IOvermapBattleable battleableOvermapUnit) {
		gameObject.SetActive(false);
		if (battleableOvermapUnit is Overmap_Building && !battleableOvermapUnit.IsEnemy()) {
			Window_BuildingInfo.Show(battleableOvermapUnit as Overmap_Building);
			return;
		}
		ShowBattle(Overmap_Battle.GetBattleWithUnit(battleableOvermapUnit), battleableOvermapUnit.GetArmy(), () => {
			if (battleableOvermapUnit is Overmap_Roamer || battleableOvermapUnit is Overmap_Hero || battleableOvermapUnit is Overmap_Building) {
				return Overmap.GenerateWildernessNode((IOvermapUnit)battleableOvermapUnit);
			}
			return Overmap.GenerateConvoyNode((IOvermapUnit)battleableOvermapUnit);
		}, Region.GetRegionWithPosition(battleableOvermapUnit.GetPosition()));
	}

	/// <summary>
	/// The player joins the battle already fought there, on the friendly side, or starts one against
	/// the defender's army on the node newNode gives.
	/// </summary>
	private void ShowBattle(Overmap_Battle overmapBattle, Army defenderArmy, Func<OvermapNode> newNode, Region region) {
		List<Army> attackerArmyList;
		List<Army> defenderArmyList;
		OvermapNode battleLocationOvermapNode;
		if (overmapBattle != null) {
			attackerArmyList = overmapBattle.GetFriendlyArmies();
			attackerArmyList.Add(GameState.playerInfo.army);
			defenderArmyList = overmapBattle.GetEnemyArmies();
			battleLocationOvermapNode = overmapBattle.battleLocationOvermapNode;
		} else {
			attackerArmyList = new List<Army>() { GameState.playerInfo.army };
			defenderArmyList = new List<Army>() { defenderArmy };
			battleLocationOvermapNode = newNode();
		}
		OvermapWindow_Battle.Show(battleLocationOvermapNode, attackerArmyList, defenderArmyList, region, false);
	}
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The window before a battle: both sides and their soldiers, then Attack loads the battle or Cancel
/// gives the controls back. The first army list is the player's side.
/// </summary>
public class OvermapWindow_Battle : MonoBehaviour {

	private static OvermapWindow_Battle instance;

	private CursorMenu cursorMenu;

	private OvermapNode battleNode;
	private List<Army> attackers;
	private List<Army> defenders;
	private Region region;

	private void Awake() {
		instance = this;
		cursorMenu = new CursorMenu();
		cursorMenu.AddCursorAction(0, 1, 1, -1, -1, SetBackgroundVisibility("Attack", false), SetBackgroundVisibility("Attack", true), Click_Attack);
		cursorMenu.AddCursorAction(1, 0, 0, -1, -1, SetBackgroundVisibility("Cancel", false), SetBackgroundVisibility("Cancel", true), Click_Cancel);
		cursorMenu.SetupDirections();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The last argument is false at both callers and is not used.
	/// </summary>
	public static void Show(OvermapNode battleNode, List<Army> attackers, List<Army> defenders, Region region, bool b) {
		instance.Show_Instance(battleNode, attackers, defenders, region);
	}

	private void Show_Instance(OvermapNode battleNode, List<Army> attackers, List<Army> defenders, Region region) {
		this.battleNode = battleNode;
		this.attackers = attackers;
		this.defenders = defenders;
		this.region = region;
		transform.Find("Title").GetComponent<Text>().text = (Localization.GetString(Localization.Key.Battle) + ": " + battleNode.type).ToUpper();
		transform.Find("Attackers").GetComponent<Text>().text = Localization.GetString(Localization.Key.Attackers) + ": " + GetSoldierAmount(attackers);
		transform.Find("Defenders").GetComponent<Text>().text = Localization.GetString(Localization.Key.Defenders) + ": " + GetSoldierAmount(defenders);
		transform.Find("Attack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Attack).ToUpper();
		transform.Find("Cancel").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Cancel).ToUpper();
		gameObject.SetActive(true);
		cursorMenu.SelectFirstAction();
	}

	private static int GetSoldierAmount(List<Army> armyList) {
		int soldierAmount = 0;
		foreach (Army army in armyList) {
			soldierAmount += army.soldierAmount;
		}
		return soldierAmount;
	}

	private void Update() {
		cursorMenu.Update();
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			Click_Cancel();
		}
	}

	private void Click_Attack() {
		GameHandler.overmapNode = battleNode;
		GameHandler.mapArmiesFighting = new MapArmiesFighting(attackers, defenders);
		// A node generated for this battle (around a roamer, knight, building or convoy) belongs to no
		// list yet: it takes the region where the unit stands and is held as the temporary node, which
		// LoadedOvermap drops on return. Nodes already in temporaryNodeList are kept there.
		if (!Overmap.nodeList.Contains(battleNode) && !Overmap.temporaryNodeList.Contains(battleNode)) {
			battleNode.region = region;
			Overmap.temporaryNode = battleNode;
		}
		Debug.Log("OvermapWindow_Battle: attack " + battleNode.type + ", " + GetSoldierAmount(attackers) + " vs " + GetSoldierAmount(defenders));
		Loader.Load("GameScene");
	}

	private void Click_Cancel() {
		gameObject.SetActive(false);
		OvermapControls.isEnabled = true;
	}

	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
		return delegate () { transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A castle's patrol. It walks between the roam points of its castle's region, attacks convoys of the
/// other side that it meets, and can be sent to a node: a node of its side takes its soldiers, a node of
/// the other side is attacked, the roamer fighting as a unit of its own.
/// </summary>
public class Overmap_Roamer : IOvermapBattleable, IOvermapUnit {

	private const float SPEED = 15f;
	private const float WAIT_TIME = 3f;
	private const float INTERCEPT_RANGE = 20f;

	public OvermapNode castle;
	public Army army;

	private List<Vector3> roamPositionList;
	private Vector3 position;
	private bool isEnemy;
	private OvermapNode reinforceNode;
	private List<Vector3> path;
	private float waitTimer;

	public Overmap_Roamer(OvermapNode castle, List<Vector3> roamPositionList, int soldierAmount) {
		this.castle = castle;
		this.roamPositionList = roamPositionList;
		isEnemy = castle.IsEnemy();
		army = new Army(soldierAmount);
		position = castle.GetPosition();
		castle.roamerList.Add(this);
	}

	private Overmap_Roamer() {
	}

	public void Update() {
		if (IsDead() || Overmap_Battle.GetBattleWithUnit(this) != null || Overmap.IsCurrentlyEngagedInBattle(army)) return;
		if (reinforceNode == null && TryInterceptConvoy()) return;
		if (path == null) {
			waitTimer -= Overmap.deltaTime;
			if (waitTimer > 0f) return;
			path = MyPathfinding.FindPath(position, reinforceNode != null ? reinforceNode.GetPosition() : GetNextRoamPosition());
		}
		if (!MyPathfinding.MoveAlongPath(ref position, path, SPEED * Overmap.deltaTime)) return;
		path = null;
		waitTimer = WAIT_TIME;
		if (reinforceNode != null) {
			Overmap.RoamerReinforcedNode(this, reinforceNode, reinforceNode.IsEnemy() == isEnemy);
			reinforceNode = null;
		}
	}

	private Vector3 GetNextRoamPosition() {
		if (roamPositionList.Count == 0) return castle.GetPosition();
		return roamPositionList[Random.Range(0, roamPositionList.Count)];
	}

	private bool TryInterceptConvoy() {
		foreach (Overmap_Convoy overmapConvoy in Overmap.convoyList) {
			if (overmapConvoy.IsEnemy() == isEnemy || overmapConvoy.IsDead()) continue;
			if (Vector3.Distance(overmapConvoy.GetPosition(), position) >= INTERCEPT_RANGE) continue;
			if (Overmap_Battle.GetBattleWithUnit(overmapConvoy) != null || Overmap.IsCurrentlyEngagedInBattle(overmapConvoy.army)) continue;
			new Overmap_Battle(this, overmapConvoy);
			return true;
		}
		return false;
	}

	public bool CanReinforceNode(OvermapNode overmapNode) {
		return !IsDead() && reinforceNode == null && Overmap_Battle.GetBattleWithUnit(this) == null;
	}

	public void GoToReinforceNode(OvermapNode overmapNode) {
		reinforceNode = overmapNode;
		path = null;
		waitTimer = 0f;
	}

	/// <summary>
	/// A node this roamer was sent to attack is already down: it goes back to its patrol.
	/// </summary>
	public void NodeRaided(OvermapNode overmapNode) {
		if (overmapNode == reinforceNode && overmapNode.IsEnemy() != isEnemy) {
			reinforceNode = null;
			path = null;
		}
	}

	public Army GetArmy() {
		return army;
	}

	public Vector3 GetPosition() {
		return position;
	}

	public bool IsEnemy() {
		return isEnemy;
	}

	public bool IsDead() {
		return army.soldierAmount <= 0;
	}

	public static string Save_Static(Overmap_Roamer overmapRoamer) {
		string[] save = {
			MyUtils.Save_Float(overmapRoamer.position.x),
			MyUtils.Save_Float(overmapRoamer.position.y),
			overmapRoamer.isEnemy ? "1" : "0",
			"" + overmapRoamer.army.soldierAmount,
			"" + MyUtils.Save_Index(Overmap.nodeList, overmapRoamer.castle),
			"" + MyUtils.Save_Index(Overmap.nodeList, overmapRoamer.reinforceNode),
		};
		return string.Join("#OVERMAPROAMER#", save);
	}

	/// <summary>
	/// Nodes load after roamers, so the castle and the destination are linked afterwards.
	/// </summary>
	public static Overmap_Roamer Load(string save) {
		string[] content = MyUtils.SplitString(save, "#OVERMAPROAMER#");
		Overmap_Roamer overmapRoamer = new Overmap_Roamer();
		overmapRoamer.position = new Vector3(MyUtils.Load_Float(content[0]), MyUtils.Load_Float(content[1]));
		overmapRoamer.isEnemy = content[2] == "1";
		overmapRoamer.army = new Army(int.Parse(content[3]));
		SaveLoad.LinkReferences += () => {
			overmapRoamer.castle = MyUtils.Load_Index(Overmap.nodeList, content[4]);
			overmapRoamer.castle.roamerList.Add(overmapRoamer);
			overmapRoamer.roamPositionList = overmapRoamer.castle.region.roamerAreas;
			overmapRoamer.reinforceNode = MyUtils.Load_Index(Overmap.nodeList, content[5]);
		};
		return overmapRoamer;
	}

	public OvermapNode GetReinforceNode() {
		return reinforceNode;
	}

	/// <summary>
	/// The node it was going to help is lost: back to its patrol.
	/// </summary>
	public void CancelReinforceNode() {
		reinforceNode = null;
		path = null;
	}
}

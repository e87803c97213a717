using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Soldiers and gold on their way to a node; on arrival the node takes both. Without a destination it
/// heads for the closest castle of its side.
/// </summary>
public class Overmap_Convoy : IOvermapBattleable, IOvermapUnit {

	private const float SPEED = 12f;

	public OvermapNode to;
	public int goldAmount;
	public Army army;

	private Vector3 position;
	private bool isEnemy;
	private List<Vector3> path;

	public Overmap_Convoy(Vector2 fromPos, bool isEnemy, OvermapNode to, int soldierAmount, int goldAmount) {
		position = fromPos;
		this.isEnemy = isEnemy;
		// With a null destination, the convoy heads for the castle of its own side closest to its
		// start.
		this.to = to != null ? to : Overmap.GetClosestCastle(fromPos, isEnemy);
		army = new Army(soldierAmount);
		this.goldAmount = goldAmount;
	}

	/// <summary>
	/// Start position and side come from the source node.
	/// </summary>
	public Overmap_Convoy(OvermapNode from, OvermapNode to, int soldierAmount, int goldAmount) : this(from.position, from.IsEnemy(), to, soldierAmount, goldAmount) {
	}

	/// <summary>
	/// Used only by Load, which sets every field itself.
	/// </summary>
	private Overmap_Convoy() {
	}

	public void Update() {
		// Holds still while dead, while part of an overmap battle, or while its army is engaged in
		// a battle.
		if (IsDead() || Overmap_Battle.GetBattleWithUnit(this) != null || Overmap.IsCurrentlyEngagedInBattle(army)) return;
		// The path is computed once, on the first move after spawn or load, so to must be set by
		// then.
		if (path == null) path = MyPathfinding.FindPath(position, to.GetPosition());
		// Step length is SPEED times the overmap delta, e.g. 12 * 0.5 = 6 units. A true result
		// reports arrival.
		if (MyPathfinding.MoveAlongPath(ref position, path, SPEED * Overmap.deltaTime)) {
			Overmap.ConvoyReachedDestination(this);
		}
	}

	public bool IsDead() {
		// Zero or negative soldiers count as dead.
		return army.soldierAmount <= 0;
	}

	public Vector3 GetPosition() {
		return position;
	}

	public bool IsEnemy() {
		return isEnemy;
	}

	public Army GetArmy() {
		return army;
	}

	public static string Save_Static(Overmap_Convoy overmapConvoy) {
		// Order must match the indices read in Load: x, y, side, soldiers, gold, destination
		// index. The path is not saved and is recomputed after loading.
		string[] save = {
			MyUtils.Save_Float(overmapConvoy.position.x),
			MyUtils.Save_Float(overmapConvoy.position.y),
			overmapConvoy.isEnemy ? "1" : "0",
			"" + overmapConvoy.army.soldierAmount,
			"" + overmapConvoy.goldAmount,
			"" + MyUtils.Save_Index(Overmap.nodeList, overmapConvoy.to),
		};
		return string.Join("#OVERMAPCONVOY#", save);
	}

	/// <summary>
	/// Nodes load after convoys, so the destination is linked afterwards.
	/// </summary>
	public static Overmap_Convoy Load(string save) {
		string[] content = MyUtils.SplitString(save, "#OVERMAPCONVOY#");
		Overmap_Convoy overmapConvoy = new Overmap_Convoy();
		overmapConvoy.position = new Vector3(MyUtils.Load_Float(content[0]), MyUtils.Load_Float(content[1]));
		overmapConvoy.isEnemy = content[2] == "1";
		overmapConvoy.army = new Army(int.Parse(content[3]));
		overmapConvoy.goldAmount = int.Parse(content[4]);
		// Index resolved later, once nodeList has been filled.
		SaveLoad.LinkReferences += () => {
			overmapConvoy.to = MyUtils.Load_Index(Overmap.nodeList, content[5]);
		};
		return overmapConvoy;
	}
}

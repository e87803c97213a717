using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trebuchet's rock. It flies to its target and kills damage soldiers there; a unit left with none dies.
/// </summary>
public class Overmap_Rock {

	private const float SPEED = 80f;

	private Vector3 position;
	private IOvermapBattleable target;
	private int damage;

	public Overmap_Rock(Vector2 position, IOvermapBattleable target, int damage) {
		this.position = position;
		this.target = target;
		this.damage = damage;
	}

	public void Update() {
		// A target that could not be restored from a save leaves nothing to hit.
		if (target == null) {
			Overmap.DestroyRock(this);
			return;
		}
		position = Vector3.MoveTowards(position, target.GetPosition(), SPEED * Overmap.deltaTime);
		if (position != target.GetPosition()) return;
		Army army = target.GetArmy();
		if (army.soldierAmount > 0) {
			army.soldierAmount = Mathf.Max(0, army.soldierAmount - damage);
			if (army.soldierAmount == 0 && !(target is Overmap_NodeArmyHolder) && !(target is OvermapNode)) {
				Overmap_Battle.UnitDied(target, new List<IOvermapBattleable>());
			}
		}
		Overmap.DestroyRock(this);
	}

	public Vector3 GetPosition() {
		return position;
	}

	/// <summary>
	/// A node target is saved as its node. Targets load before nodes, so the target is linked afterwards.
	/// </summary>
	public static string Save_Static(Overmap_Rock rock) {
		IOvermapBattleable target = rock.target is Overmap_NodeArmyHolder ? ((Overmap_NodeArmyHolder)rock.target).overmapNode : rock.target;
		string[] save = {
			MyUtils.Save_Float(rock.position.x),
			MyUtils.Save_Float(rock.position.y),
			Overmap.Save_Index_IOvermapBattleable(target),
			"" + rock.damage,
		};
		return string.Join("#OVERMAPROCK#", save);
	}

	public static Overmap_Rock Load(string save) {
		string[] content = MyUtils.SplitString(save, "#OVERMAPROCK#");
		Overmap_Rock rock = new Overmap_Rock(new Vector2(MyUtils.Load_Float(content[0]), MyUtils.Load_Float(content[1])), null, int.Parse(content[3]));
		SaveLoad.LinkReferences += () => {
			rock.target = Overmap.Load_Index_IOvermapBattleable(content[2]);
		};
		return rock;
	}
}

using System.Collections.Generic;

/// <summary>
/// A cart of the convoy being raided, placed at the map's Convoy_N markers. It belongs to the defenders.
/// </summary>
public class Building_Convoy : Building {

	private static List<Building_Convoy> convoyList;

	public static new void Init_Static() {
		convoyList = new List<Building_Convoy>();
	}

	protected override void Awake() {
		base.Awake();
		convoyList.Add(this);
	}

	public static bool AllConvoysDead() {
		foreach (Building_Convoy convoy in convoyList) {
			if (!convoy.IsDead()) return false;
		}
		return true;
	}
}

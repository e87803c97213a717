using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A castle gate. Attackers spread along its front: with sort, each unit keeps its own spot of
/// SPOT_COUNT spots SPOT_SPACING apart, handed out in turn.
/// </summary>
public class Building_Gate : Building {

	private const int SPOT_COUNT = 5;
	private const float SPOT_SPACING = 8f;

	private static List<Building_Gate> gateList;

	public static new void Init_Static() {
		gateList = new List<Building_Gate>();
	}

	private Dictionary<Unit, int> spotDic;

	protected override void Awake() {
		base.Awake();
		spotDic = new Dictionary<Unit, int>();
		gateList.Add(this);
	}

	public Vector3 GetUnitAttackPosition(Unit unit, bool sort = false) {
		if (!sort) return base.GetUnitAttackPosition(unit);
		int spot;
		if (!spotDic.TryGetValue(unit, out spot)) {
			spot = spotDic.Count % SPOT_COUNT;
			spotDic[unit] = spot;
		}
		float side = unit.GetPosition().y < GetPosition().y ? -1f : 1f;
		return GetPosition() + new Vector3((spot - (SPOT_COUNT - 1) / 2f) * SPOT_SPACING, side * (size + 5f));
	}
}

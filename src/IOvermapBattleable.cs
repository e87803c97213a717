using UnityEngine;

/// <summary>
/// Anything on the overmap that can be fought: roamers, convoys, knights, buildings and node garrisons.
/// </summary>
public interface IOvermapBattleable {
	Vector3 GetPosition();
	bool IsEnemy();
	Army GetArmy();
}

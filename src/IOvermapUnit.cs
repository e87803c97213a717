using UnityEngine;

/// <summary>
/// Something a battle node can be generated around: roamers, convoys, knights and buildings.
/// </summary>
public interface IOvermapUnit {
	Vector3 GetPosition();
	Army GetArmy();
}

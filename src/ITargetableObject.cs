using UnityEngine;

/// <summary>
/// A projectile that hits targets: arrows, bolts, drones and turret shots.
/// </summary>
public interface ITargetableObject {
	Vector3 GetPosition();
	bool IsFromEnemy();
	bool IsFromPlayer();
}

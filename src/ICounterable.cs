using UnityEngine;

/// <summary>
/// An attack the player can counter while it is in GameHandler.counterList: among the entries that
/// CanBeCountered within GetMaxCounterDistance, the highest GetCounterPriority is countered.
/// </summary>
public interface ICounterable {
	Vector3 GetPosition();
	bool IsDead();
	bool IsEnemy();
	bool CanBeCountered();
	void GetCountered();
	float GetMaxCounterDistance();
	int GetCounterPriority();
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Anything in a battle that can be aimed at and hit: units, knights, the player and buildings.
/// FindTarget adds an attacker on the target it hands out; whoever drops the target removes it again.
/// </summary>
public interface ITargetable {
	Vector3 GetPosition();
	/// <summary>Radius; ranges are measured from the edge (size + 15 melee, + 150 archers).</summary>
	float GetSize();
	/// <summary>The transform carrying the obstacle collider, compared with raycast hits.</summary>
	Transform GetTransform();
	bool IsDead();
	bool IsEnemy();
	bool CanBeTargeted();
	void AddAttacker();
	void RemAttacker();
	void Damage(ITargetable attacker, Damage_Info damageInfo);
	void Damage(ITargetableObject attackerObject, Damage_Info damageInfo);
	/// <summary>A player button press; true when it was the right button.</summary>
	bool Damage(Player.GamepadButton gamepadButton);
	/// <summary>The buttons left to press, front first; null when there is none.</summary>
	List<Player.GamepadButton> GetHealthButtonList();
	void Knockback(Vector3 from, float amount);
	void GetStunned();
	/// <summary>Normalised direction of movement, zero when still.</summary>
	Vector3 GetMoveVector();
	float GetMoveSpeed();
}

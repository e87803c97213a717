using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// A building on the battle map that the other side can attack: tents, towers, flags, convoys, gates.
/// It sits on its obstacle collider's transform. Destroyed, it bursts into debris, leaves the lists and
/// broadcasts Building_DamagedToDeath. A neutral building (set in the inspector) is no one's target.
/// </summary>
public class Building : MonoBehaviour, ITargetable {

	public static List<Building> instanceList;

	public static void Init_Static() {
		instanceList = new List<Building>();
	}

	public int healthMax = 20;
	public float size = 15f;
	public bool isNeutral;

	protected int health;
	protected bool isEnemy;
	protected bool dead;
	private int attackerCount;

	protected virtual void Awake() {
		health = healthMax;
		instanceList.Add(this);
	}

	public virtual void Setup(bool isEnemy) {
		this.isEnemy = isEnemy;
	}

	public bool IsNeutral() {
		return isNeutral;
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	public float GetSize() {
		return size;
	}

	public Transform GetTransform() {
		return transform;
	}

	public bool IsDead() {
		return dead;
	}

	public bool IsEnemy() {
		return isEnemy;
	}

	public bool CanBeTargeted() {
		return !dead && !isNeutral;
	}

	public void AddAttacker() {
		attackerCount++;
	}

	public void RemAttacker() {
		attackerCount--;
	}

	/// <summary>
	/// A melee spot for the unit on the building's edge, on the unit's side.
	/// </summary>
	public Vector3 GetUnitAttackPosition(Unit unit) {
		Vector3 dir = (unit.GetPosition() - GetPosition()).normalized;
		if (dir == Vector3.zero) dir = new Vector3(1, 0);
		return GetPosition() + dir * (size + 5f);
	}

	public void Damage(ITargetable attacker, Damage_Info damageInfo) {
		Damage(damageInfo.building);
	}

	public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
		Damage(damageInfo.building);
	}

	/// <summary>
	/// Any button hits a building for 1.
	/// </summary>
	public bool Damage(Player.GamepadButton gamepadButton) {
		Damage(1);
		return true;
	}

	private void Damage(int amount) {
		if (dead) return;
		health -= amount;
		if (health <= 0) DamagedToDeath();
	}

	protected virtual void DamagedToDeath() {
		dead = true;
		instanceList.Remove(this);
		Emiter_DebrisFlying.Spawn(GetPosition(), new Vector3(0, 1));
		Debug.Log("Building destroyed: " + name);
		Event_Speaker.Broadcast(Event_Trigger.Building_DamagedToDeath, this);
		Destroy(gameObject);
	}

	public List<Player.GamepadButton> GetHealthButtonList() {
		return null;
	}

	public void Knockback(Vector3 from, float amount) {
	}

	public void GetStunned() {
	}

	public Vector3 GetMoveVector() {
		return Vector3.zero;
	}

	public float GetMoveSpeed() {
		return 0f;
	}
}

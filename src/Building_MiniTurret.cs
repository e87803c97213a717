using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A small turret that shoots (Object_MiniTurretProjectile) every FIRE_TIME at the nearest living
/// target of the other side within RANGE: units, and the player when it is the enemy's. Its shots
/// deal its damageInfo. Its side is the battle node's owner.
/// </summary>
public class Building_MiniTurret : Building {

	private const float FIRE_TIME = 2f;
	private const float RANGE = 150f;

	private static List<Building_MiniTurret> miniTurretList;

	public static new void Init_Static() {
		miniTurretList = new List<Building_MiniTurret>();
	}

	// As an archer's arrow: 15 to the player, 1 to everything else.
	public Damage_Info damageInfo = new Damage_Info(15, 1, 1, 1, 1, 1);

	private float fireTimer = FIRE_TIME;

	protected override void Awake() {
		base.Awake();
		miniTurretList.Add(this);
		Setup(GameHandler.overmapNode.IsEnemy());
	}

	private void Update() {
		if (GameHandler.IsMapOver()) return;
		fireTimer -= Time.deltaTime;
		if (fireTimer > 0f) return;
		List<ITargetable> targetList = Unit.GetUnitsInsideAoeArea(GetPosition(), RANGE, !isEnemy);
		if (isEnemy && Player.instance.CanBeTargeted() && Vector3.Distance(GetPosition(), Player.instance.GetPosition()) <= RANGE) targetList.Add(Player.instance);
		if (targetList.Count == 0) return;
		targetList.Sort((a, b) => Vector3.Distance(GetPosition(), a.GetPosition()).CompareTo(Vector3.Distance(GetPosition(), b.GetPosition())));
		fireTimer = FIRE_TIME;
		Debug.Log("Mini turret fires at " + targetList[0].GetTransform().name);
		Object_MiniTurretProjectile.Spawn(this, targetList[0], true);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A built trebuchet on the overmap within range of the battle bombards it: every FIRE_TIME seconds a
/// rock falls on a random living unit of the other side.
/// </summary>
public class GameScene_Trebuchet {

	private const float FIRE_TIME = 6f;

	private static GameScene_Trebuchet instance;

	public static void Reset() {
		instance = null;
	}

	public static void Update() {
		if (instance != null) instance.Update_Instance();
	}

	private Overmap_Building overmapBuilding;
	private float fireTimer;

	public GameScene_Trebuchet(Overmap_Building overmapBuilding) {
		instance = this;
		this.overmapBuilding = overmapBuilding;
		fireTimer = FIRE_TIME;
	}

	private void Update_Instance() {
		if (GameHandler.IsMapOver()) return;
		fireTimer -= Time.deltaTime;
		if (fireTimer > 0f) return;
		fireTimer = FIRE_TIME;
		List<Unit> targetList = GameHandler.GetAliveUnitList(!overmapBuilding.IsEnemy());
		if (targetList.Count == 0) return;
		Object_TrebuchetRock.Spawn(targetList[Random.Range(0, targetList.Count)].GetPosition(), overmapBuilding.IsEnemy());
	}
}

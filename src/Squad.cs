using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of units that walk to one point: the player's squads (one per command button), an enemy
/// knight's followers and the AI's attack squad. Its headquarters fills it with units up to its cap.
/// Members wear the squad's colour on their SquadIcon. The player's squads and knights follow the
/// player until sent to a point.
/// </summary>
public class Squad {

	// Members this close to the move-to point count as in position.
	private const float AT_POSITION_DISTANCE = 40f;

	public static List<Squad> instanceList;

	public static void Init_Static() {
		instanceList = new List<Squad>();
	}

	private Player.GamepadButton gamepadButton;
	private Color squadColor;
	private bool isEnemy;
	private Vector3 moveTo;
	private Hero followable;
	private bool followPlayer;
	private Unit.BehaviourType behaviourType;
	private List<Unit> unitList;
	private List<Hero> heroList;
	private int unitsMax;

	public Squad(Player.GamepadButton gamepadButton, Color squadColor) {
		this.gamepadButton = gamepadButton;
		this.squadColor = squadColor;
		behaviourType = Unit.BehaviourType.FollowFollowable;
		unitList = new List<Unit>();
		heroList = new List<Hero>();
		instanceList.Add(this);
	}

	public void SetIsEnemy(bool isEnemy) {
		this.isEnemy = isEnemy;
	}

	public bool IsEnemy() {
		return isEnemy;
	}

	public void SetMoveTo(Vector3 moveTo) {
		this.moveTo = moveTo;
		followPlayer = false;
	}

	public void SetFollowPlayer() {
		followPlayer = true;
	}

	/// <summary>
	/// Where a followed knight stands while it lives (or the player, when following the player), else
	/// the last point set.
	/// </summary>
	public Vector3 GetMoveTo() {
		if (followable != null && !followable.IsDead()) moveTo = followable.GetPosition();
		else if (followPlayer) moveTo = Player.instance.GetPosition();
		return moveTo;
	}

	public void SetFollowable(Hero followable) {
		this.followable = followable;
	}

	public void SetBehaviourType(Unit.BehaviourType behaviourType) {
		this.behaviourType = behaviourType;
		foreach (Unit unit in GetUnitList()) {
			unit.SetBehaviourType(behaviourType);
		}
	}

	public void AddUnit(Unit unit) {
		unitList.Add(unit);
		unit.SetSquad(this);
		unit.SetBehaviourType(behaviourType);
		unit.transform.Find("SquadIcon").GetComponent<SpriteRenderer>().color = squadColor;
	}

	public void AddHeroToSquad(Hero hero) {
		heroList.Add(hero);
	}

	/// <summary>
	/// The living members.
	/// </summary>
	public List<Unit> GetUnitList() {
		unitList.RemoveAll(unit => unit == null || unit.IsDead());
		return unitList;
	}

	public void SetUnitsMax(int unitsMax) {
		this.unitsMax = unitsMax;
	}

	public bool IsFull() {
		return GetUnitList().Count >= unitsMax;
	}

	/// <summary>
	/// The share of living members within AT_POSITION_DISTANCE of the move-to point; an empty squad
	/// counts as in position.
	/// </summary>
	public float GetUnitRatioAtPosition() {
		List<Unit> livingList = GetUnitList();
		if (livingList.Count == 0) return 1f;
		Vector3 moveTo = GetMoveTo();
		int atPosition = 0;
		foreach (Unit unit in livingList) {
			if (Vector3.Distance(unit.GetPosition(), moveTo) < AT_POSITION_DISTANCE) atPosition++;
		}
		return (float)atPosition / livingList.Count;
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One of a knight's skills: its type, the levels it was set up with, and its cooldown in battle.
/// </summary>
public class Hero_ActionInfo {

	public enum Type {
		FovAttack,
		Inspire,
		Healing,
		Passive_Regeneration,
		Passive_ArrowDeflect,
		Mortars,
		Passive_UnitRandomHealthButtons,
		Earthshatter,
		ThrowTraps,
		Passive_RiposteWrongButton,
		Dash,
	}

	public Type type;
	private int attackLevel;
	private int defenseLevel;
	private float cooldown;
	private float nextUseTime;

	private Hero_ActionInfo(Type type) {
		this.type = type;
	}

	public static Hero_ActionInfo Spawn(Type type) {
		return new Hero_ActionInfo(type);
	}

	/// <summary>
	/// The skills a knight of this side and level can learn, as a new list the caller may change.
	/// Stronger skills come at levels 2 and 5; the two that punish the player's button presses are
	/// for enemy knights only.
	/// </summary>
	public static List<Type> GetAllTypesList(bool isEnemy, int level) {
		List<Type> list = new List<Type>() { Type.FovAttack, Type.Inspire, Type.Healing, Type.Passive_Regeneration, Type.Passive_ArrowDeflect };
		if (level >= 2) {
			list.Add(Type.Mortars);
			if (isEnemy) list.Add(Type.Passive_UnitRandomHealthButtons);
		}
		if (level >= 5) {
			list.Add(Type.Earthshatter);
			list.Add(Type.ThrowTraps);
			if (isEnemy) list.Add(Type.Passive_RiposteWrongButton);
		}
		return list;
	}

	/// <summary>
	/// level is the knight's level plus its attack stat, 0 to 18. Level 0 keeps the skill's full
	/// cooldown, 18 halves it.
	/// </summary>
	public void SetupAttack(int level) {
		attackLevel = level;
		cooldown = GetBaseCooldown(type) * (1f - (level / 18f) * .5f);
	}

	/// <summary>
	/// level is the knight's level plus its defense stat, 0 to 18.
	/// </summary>
	public void SetupDefense(int level) {
		defenseLevel = level;
	}

	private static float GetBaseCooldown(Type type) {
		switch (type) {
		default:
			// Passive skills are always on.
			return 0f;
		case Type.Dash: return 4f;
		case Type.FovAttack: return 6f;
		case Type.ThrowTraps: return 12f;
		case Type.Mortars: return 15f;
		case Type.Earthshatter: return 15f;
		case Type.Inspire: return 20f;
		case Type.Healing: return 20f;
		}
	}

	public bool IsPassive() {
		switch (type) {
		case Type.Passive_Regeneration:
		case Type.Passive_ArrowDeflect:
		case Type.Passive_UnitRandomHealthButtons:
		case Type.Passive_RiposteWrongButton:
			return true;
		}
		return false;
	}

	/// <summary>
	/// False while the cooldown started by the last use is running (battle time).
	/// </summary>
	public bool CanUse() {
		return Time.time >= nextUseTime;
	}

	public void ActionSpawned(Hero_Action action) {
		nextUseTime = Time.time + cooldown;
	}

	/// <summary>
	/// Localization keys Skill_<Type> and Skill_<Type>_Desc.
	/// </summary>
	public static string GetName(Type type) {
		return Localization.GetString(MyUtils.GetEnumFromString<Localization.Key>("Skill_" + type));
	}

	public static string GetDescription(Type type) {
		return Localization.GetString(MyUtils.GetEnumFromString<Localization.Key>("Skill_" + type + "_Desc"));
	}

	/// <summary>
	/// Dash is not listed among a knight's skills in battle.
	/// </summary>
	public static bool ShowTypeInGameSceneHeroWindow(Type type) {
		return type != Type.Dash;
	}

	public static string Save_Static(Hero_ActionInfo single) {
		return "" + single.type;
	}

	/// <summary>
	/// Only the type is saved: Hero_Info's load runs SetupAll, which sets the levels again.
	/// </summary>
	public static Hero_ActionInfo Load(string save) {
		return new Hero_ActionInfo(MyUtils.GetEnumFromString<Type>(save));
	}
}

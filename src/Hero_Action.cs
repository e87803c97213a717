using UnityEngine;
using myNameSpace;

/// <summary>
/// A knight's skill being performed in battle, made from its Hero_ActionInfo. An active skill is
/// updated by its knight until Update returns true; a passive one is made once and ticks (or is
/// looked up with Hero.HasPassive) for the whole battle.
/// </summary>
public class Hero_Action {

	/// <summary>Health a regenerating knight gets back each second.</summary>
	private const float REGENERATION_PER_SECOND = 2f;
	private const int MORTAR_SHELLS = 3;
	private const float MORTAR_INTERVAL = .6f;
	private const float MORTAR_RADIUS = 15f;
	private const float TRAP_RADIUS = 8f;
	private const float TRAP_TIME = 10f;

	public Hero_ActionInfo actionInfo;

	private Hero hero;
	private ITargetable target;
	private float timer;
	private int step;
	private float regeneration;

	private Hero_Action(Hero_ActionInfo actionInfo, Hero hero, ITargetable target) {
		this.actionInfo = actionInfo;
		this.hero = hero;
		this.target = target;
	}

	/// <summary>
	/// Passive skills come with no animation and no target.
	/// </summary>
	public static Hero_Action Spawn(Hero_ActionInfo actionInfo, Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) {
		Hero_Action action = new Hero_Action(actionInfo, hero, target);
		if (!actionInfo.IsPassive()) {
			Debug.Log("Knight skill: " + hero.heroInfo.GetName() + " " + actionInfo.type);
			unitAnimation.MovementDir((target.GetPosition() - hero.GetPosition()).normalized, UnitAnimType.Idle);
			action.timer = GetWindup(actionInfo.type);
		}
		return action;
	}

	private static float GetWindup(Hero_ActionInfo.Type type) {
		switch (type) {
		default: return .5f;
		case Hero_ActionInfo.Type.Dash: return .2f;
		case Hero_ActionInfo.Type.Healing: return 1f;
		case Hero_ActionInfo.Type.Earthshatter: return .8f;
		case Hero_ActionInfo.Type.Mortars: return MORTAR_INTERVAL;
		}
	}

	/// <summary>
	/// True once the skill is over.
	/// </summary>
	public bool Update(float deltaTime) {
		if (actionInfo.type == Hero_ActionInfo.Type.Dash) {
			// Covers 40 units toward the target in the 0.2 s.
			hero.MoveBy((target.GetPosition() - hero.GetPosition()).normalized * 200f * deltaTime);
		}
		timer -= deltaTime;
		if (timer > 0f) return false;

		switch (actionInfo.type) {
		case Hero_ActionInfo.Type.FovAttack:
			// Everything in a 90 degree cone of 35 units toward the target.
			Vector3 dir = (target.GetPosition() - hero.GetPosition()).normalized;
			foreach (ITargetable foe in hero.GetFoesInRadius(hero.GetPosition(), 35f)) {
				Vector3 toFoe = foe.GetPosition() - hero.GetPosition();
				if (toFoe == Vector3.zero || Vector3.Dot(toFoe.normalized, dir) >= Mathf.Cos(45f * Mathf.Deg2Rad)) Hit(foe);
			}
			Sound_Manager.PlaySound(Sound.Minion_Sword, hero.GetPosition());
			return true;
		case Hero_ActionInfo.Type.Inspire:
			// Friends' knights within 80 units get healthAmountPerCombo back.
			foreach (Hero other in Hero.instanceList) {
				if (other.IsEnemy() == hero.IsEnemy() && !other.IsDead() && Vector3.Distance(other.GetPosition(), hero.GetPosition()) <= 80f) other.Heal(hero.heroInfo.healthAmountPerCombo);
			}
			return true;
		case Hero_ActionInfo.Type.Healing:
			hero.Heal(hero.heroInfo.healthAmountPerCombo * 2);
			return true;
		case Hero_ActionInfo.Type.Mortars:
			// One shell a MORTAR_INTERVAL on where the target stands.
			foreach (ITargetable foe in hero.GetFoesInRadius(target.GetPosition(), MORTAR_RADIUS)) Hit(foe);
			step++;
			timer = MORTAR_INTERVAL;
			return step >= MORTAR_SHELLS || target.IsDead();
		case Hero_ActionInfo.Type.Earthshatter:
			foreach (ITargetable foe in hero.GetFoesInRadius(hero.GetPosition(), 40f)) {
				foe.Knockback(hero.GetPosition(), 15f);
				foe.GetStunned();
			}
			return true;
		case Hero_ActionInfo.Type.ThrowTraps:
			ThrowTrap(target.GetPosition());
			return true;
		}
		return true;
	}

	private void Hit(ITargetable foe) {
		foe.Damage(hero, hero.heroInfo.damageInfo);
	}

	/// <summary>
	/// A trap on pos stuns the first foe that steps within TRAP_RADIUS, for TRAP_TIME seconds.
	/// </summary>
	private void ThrowTrap(Vector3 pos) {
		Transform trap = Object.Instantiate(GameHandler.pfObject_Trap, pos, Quaternion.identity);
		Hero owner = hero;
		float trapTimer = TRAP_TIME;
		FunctionUpdater.NewFunc(() => {
			if (trap == null) return true;
			trapTimer -= Time.deltaTime;
			foreach (ITargetable foe in owner.GetFoesInRadius(trap.position, TRAP_RADIUS)) {
				foe.GetStunned();
				trapTimer = 0f;
				break;
			}
			if (trapTimer > 0f) return false;
			Object.Destroy(trap.gameObject);
			return true;
		}, "Hero_Trap");
	}

	/// <summary>
	/// Passive_Regeneration heals; the other passives are looked up by the knight.
	/// </summary>
	public void UpdatePassive(float deltaTime) {
		if (actionInfo.type != Hero_ActionInfo.Type.Passive_Regeneration) return;
		regeneration += REGENERATION_PER_SECOND * deltaTime;
		if (regeneration >= 1f) {
			hero.Heal((int)regeneration);
			regeneration -= (int)regeneration;
		}
	}
}

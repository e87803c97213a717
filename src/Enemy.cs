using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit of the enemy side. Its attacks can be countered while it is in GameHandler.counterList.
/// </summary>
public abstract class Enemy : Unit, ICounterable {

	protected bool b_SpawnStaticDeadBody = true;
	protected bool b_IgnoreTargetsBehindWalls = true;

	public override bool IsEnemy() {
		return true;
	}

	public virtual bool IsStunned() {
		return false;
	}

	/// <summary>
	/// Stops and drops any attack under way; the subclass then waits for the combo to kill it.
	/// </summary>
	public virtual void PrepareToDieFromCombo() {
		StopMoving();
		transform.Find("Attacking").gameObject.SetActive(false);
		GameHandler.counterList.Remove(this);
	}

	public virtual int GetCounterPriority() {
		return 10;
	}

	public bool CanBeCountered() {
		return !IsDead();
	}

	public float GetMaxCounterDistance() {
		return 30f;
	}

	/// <summary>
	/// Every button left becomes GamepadButton.All, shown as a blank key.
	/// </summary>
	public void SetHealthButtonsAsAny(bool asAny) {
		if (asAny) {
			for (int i = 0; i < healthButtons.Count; i++) healthButtons[i] = Player.GamepadButton.All;
		}
		UpdateVisualHealthButtons();
	}

	public void SetHealthButtonsToNMaximum(int maximum) {
		while (healthButtons.Count > maximum) healthButtons.RemoveAt(healthButtons.Count - 1);
		UpdateVisualHealthButtons();
	}

	/// <summary>
	/// The nearest living player-side unit, knight or the player within range of pos, skipping
	/// ignoreList and, with ignoreBehindWalls, anything behind an obstacle.
	/// </summary>
	protected ITargetable GetFriendlyTarget(Vector3 pos, float range, List<ITargetable> ignoreList, bool ignoreBehindWalls) {
		List<ITargetable> candidateList = new List<ITargetable>();
		foreach (Unit unit in friendlyList) candidateList.Add(unit);
		foreach (Hero hero in Hero.instanceList) {
			if (!hero.IsEnemy()) candidateList.Add(hero);
		}
		candidateList.Add(Player.instance);

		ITargetable closest = null;
		float closestDistance = range;
		foreach (ITargetable candidate in candidateList) {
			if (!candidate.CanBeTargeted() || ignoreList.Contains(candidate)) continue;
			Vector3 toCandidate = candidate.GetPosition() - pos;
			if (toCandidate.magnitude > closestDistance) continue;
			if (ignoreBehindWalls) {
				RaycastHit2D hit = Physics2D.Raycast(pos, toCandidate, toCandidate.magnitude, GameHandler.layerMaskObstacles);
				if (hit.collider != null && hit.transform != candidate.GetTransform()) continue;
			}
			closest = candidate;
			closestDistance = toCandidate.magnitude;
		}
		return closest;
	}

	protected ITargetable GetFriendlyTarget(Vector3 pos, float range, ITargetable ignore, bool ignoreBehindWalls) {
		return GetFriendlyTarget(pos, range, new List<ITargetable>() { ignore }, ignoreBehindWalls);
	}
}

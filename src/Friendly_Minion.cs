/*
 * Drives a friendly sword minion through a per-frame state machine in which Update reads the state
 * field and most other methods only switch it. The unit finds and chases a target. It walks to a
 * building's attack position, or to within a distance of any other target. A random attack timer
 * runs only inside the attack band. Attack enters Attacking, Attack_Hit applies the damage, and
 * finishing the attack animation returns the unit to Chasing. Damage, counters, button presses and
 * stuns change the state from outside the loop, and the next Update handles Dead by removing the
 * unit.
 */
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;

public class Friendly_Minion : Friendly {

	private enum State {
		Wait,
		ForcedMovement,
		LookingForTarget,
		Chasing,
		RelocatingAroundTarget,
		Attacking,
		Stunned,
		Dead,
	}

	/// <summary>
	/// Seconds left before the next attack. It counts down only while the target is inside the
	/// attack band and is re-rolled by ResetAttackTimer on each Attack.
	/// </summary>
	private float attackTimer;
	private float stunnedTimer;
	private ITargetable target;
	private State state;

	protected override void Awake() {
		base.Awake();
		this.health = 3;
		this.healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.X, Player.GamepadButton.X };
		ResetAttackTimer();
		stunnedTimer = 0f;
		state = State.LookingForTarget;
		transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);
		transform.GetComponent<UnitAnimation_FMinion>().enemy = this;
		SetBaseSpeed(35f);
	}

	protected override void Start() {
		unitSkeleton.Init(new Sprite_Tiles(level), baseFrameRateMod);
		if(onStart != null) onStart();
	}

	/// <summary>
	/// Scales speed, frame rate and health with level. Level 2 gives speed 35 + 10.5 = 45.5, frame
	/// rate mod 1.6 and health 3 + 2 + 1 = 6, with the last point from the level &gt;= 2 bonus.
	/// Health is assigned, not added, so it replaces the Awake value.
	/// </summary>
	public override void SetLevel(int level) {
		base.SetLevel(level);
		SetBaseSpeed(35f + 5.25f * level);
		SetBaseFrameRateMod(1f + 0.3f * level);
		this.health = 3 + level;
		ResetAttackTimer();
		if(level >= 2) this.health++;
	}

	private void ResetAttackTimer() {
		// The upper bound shrinks with the level field: level 0 rolls between 0.4 and 2 seconds,
		// level 2 between 0.4 and 0.9.
		attackTimer = Random.Range(0.4f, 2f - level * 0.55f);
	}

	protected override void ArrivedAtForceMoveTo(string str) {
		switch(str) {
		case "MovingAwayFromBuilding":
			state = State.LookingForTarget;
			break;
		case "RelocateAroundHere":
			if(TryStopMoving()) {
				state = State.LookingForTarget;
			} else {
				RelocateAroundHere();
			}
			break;
		}
	}

	public override void ForceMoveTo(Vector3 pos, string str) {
		base.ForceMoveTo(pos, str);
		state = State.ForcedMovement;
	}

	public override void Wait(float waitTime) {
		this.waitTimer = waitTime;
		state = State.Wait;
		StopMoving();
	}

	protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
		switch(unitAnimType) {
		case UnitAnimType.Victory    : return UnitAnimType.Minion_Victory;
		}
		return unitAnimType;
	}

    protected override void Update() {
		base.Update();
		switch(state) {
		case State.Wait:
			unitAnimation.MovementDir(new Vector3(0, -1), GetUnitAnimType(UnitAnimType.Idle));
			waitTimer -= Time.deltaTime;
			if(waitTimer <= 0f) {
				state = State.LookingForTarget;
			}
			break;
		case State.ForcedMovement:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
			break;
		case State.LookingForTarget:
			if(target == null) {
				target = FindTarget(null);
			}
			if(target == null) {
				UpdateBehaviourType();
			} else {
				state = State.Chasing;
			}
			break;
		case State.Chasing:
			if(IsTargetDead(target)) {
				target = null;
				state = State.LookingForTarget;
			} else {
				TryGetBetterTargetTimer(ref target);
				Vector3 dirToEnemy = target.GetPosition() - transform.position;
				Vector3 dir = dirToEnemy.normalized;
				// A building is approached at the attack position it returns, not at its centre.
				// The unit walks while that spot is farther than 7 and runs its attack timer
				// within 14. It still faces the building itself through faceDir.
				if(target is Building) {
					Vector3 attackPosition;
					if(target is Building_Gate) {
						attackPosition = (target as Building_Gate).GetUnitAttackPosition(this, true);
					} else {
						attackPosition = (target as Building).GetUnitAttackPosition(this);
					}
					Vector3 faceDir = dir;
					dirToEnemy = attackPosition - transform.position;
					dir = dirToEnemy.normalized;
					if(dirToEnemy.magnitude > 7f) {
						visualUnit_Stopped.SetActive(false);
						unitWalker.MoveToTestDistance(attackPosition);
						unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
					} else {
						if(IsStopped()) {
							unitAnimation.MovementDir(faceDir, UnitAnimType.Idle);
						} else {
							StopMoving();
							unitAnimation.MovementDir(faceDir, UnitAnimType.Idle);
						}
					}
					if(dirToEnemy.magnitude <= 7f + 7f) {
						attackTimer -= Time.deltaTime;
						if(attackTimer <= 0f) {
							if(IsStopped()) {
								Attack();
								unitAnimation.MovementDir(faceDir, UnitAnimType.Minion_Attack);
							} else {
								StopMoving();
								Attack();
								unitAnimation.MovementDir(faceDir, UnitAnimType.Minion_Attack);
							}
						}
					}
				} else {
					// Other targets use their size plus a 15 margin for stopping and twice that
					// margin for attacking. With size 5 the unit walks until within 20 and ticks
					// its timer while closer than 35.
					if(dirToEnemy.magnitude > target.GetSize() + 15f) {
						visualUnit_Stopped.SetActive(false);
						unitWalker.MoveToTestDistance(target.GetPosition());
						unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
					} else {
						if(IsStopped()) {
							unitAnimation.MovementDir(dir, UnitAnimType.Idle);
						} else {
							// When the unit cannot stop here it relocates around the target, and
							// the break ends this frame before any attack can start.
							if(!TryStopMoving()) {
								RelocateAroundTarget();
								break;
							} else {
								unitAnimation.MovementDir(dir, UnitAnimType.Idle);
							}
						}
					}
					if(dirToEnemy.magnitude < target.GetSize() + 15f + 15f) {
						attackTimer -= Time.deltaTime;
						if(attackTimer <= 0f) {
							if(IsStopped()) {
								Attack();
								unitAnimation.MovementDir(dir, UnitAnimType.Minion_Attack);
							} else {
								if(!TryStopMoving()) {
									RelocateAroundTarget();
									break;
								} else {
									Attack();
									unitAnimation.MovementDir(dir, UnitAnimType.Minion_Attack);
								}
							}
						}
					}
				}
			}
			break;
		case State.RelocatingAroundTarget:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
			break;
		case State.Attacking:
			if(IsTargetDead(target)) {
				CancelAttack();
				target = null;
				state = State.LookingForTarget;
			} else {
				if(IsTargetTooFarToContinueAttack()) {
					CancelAttack();
				} else {
					Vector3 dirToEnemy = target.GetPosition() - transform.position;
					Vector3 dir = dirToEnemy.normalized;
					unitAnimation.UpdateAnimDir(dir, UnitAnimType.Minion_Attack);
				}
			}
			break;
		case State.Stunned:
			stunnedTimer -= Time.deltaTime;
			if(stunnedTimer <= 0f) StunOver();
			break;
		case State.Dead:
			if(target != null) {
				target.RemAttacker();
			}
			DestroySelf();
			Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 3, 0f, new Vector3(6f, 6f), false);
			break;
		}
    }

	/// <summary>
	/// Buildings never count as too far. Any other target must stay within size + 30, the same band
	/// that lets the attack timer run, or the attack is cancelled back to Chasing.
	/// </summary>
	private bool IsTargetTooFarToContinueAttack() {
		if(target is Building) {
			return false;
		} else {
			return Vector3.Distance(target.GetPosition(), this.transform.position) > target.GetSize() + 15f + 15f;
		}
	}

	private void RelocateAroundTarget() {
		Vector3 tryPos;
		// Tries the listed radii and angle offsets around the target. On success the walker
		// callback returns the unit to Chasing when it arrives. On failure the target is released
		// with RemAttacker, FindTarget is called with the old target, and the search state
		// resumes.
		if(TryRelocateAroundTarget(target, new float[] { 10f, 14f, 18f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out tryPos)) {
			unitWalker.MoveToImmediate(tryPos, () => { state = State.Chasing; });
			state = State.RelocatingAroundTarget;
		} else {
			target.RemAttacker();
			target = FindTarget(target);
			state = State.LookingForTarget;
		}
	}

	public void OnAnimComplete(UnitAnimType unitAnimtype) {
		switch(unitAnimtype) {
		case myNameSpace.UnitAnimType.Minion_Attack: if(state == State.Dead) return; state = State.Chasing; break;
		}
	}

	/// <summary>
	/// Damage is applied here, apart from Attack, so it lands when this is called rather than when
	/// the attack starts. A target cleared in the meantime takes no damage.
	/// </summary>
	public void Attack_Hit() {
		if(target != null) target.Damage(this, damageInfo);
		Sound_Manager.PlaySound(myNameSpace.Sound.Minion_Sword, GetPosition());
		transform.Find("Attacking").gameObject.SetActive(false);
	}

	private void StunStart() {
		if(state == State.Dead) return;
		unitWalker.StopMoving();
		state = State.Stunned;
		stunnedTimer = 4f;
		unitAnimation.PlayAnim(UnitAnimType.Idle);
		transform.Find("Stunned").gameObject.SetActive(true);
	}
	private void StunOver() {
		state = State.Chasing;
		transform.Find("Stunned").gameObject.SetActive(false);
	}

	public override void GetStunned() {
		StunStart();
	}
	public override void GetCountered() {
		if(state == State.Attacking) CancelAttack();
		Sound_Manager.PlaySound(myNameSpace.Sound.Countered, GetPosition());
		Vector3 dirFromPlayer = (Player.instance.transform.position-transform.position);
		transform.position += -dirFromPlayer.normalized * 20f;
		StunStart();
	}

	/// <summary>
	/// Object hits such as projectiles deal the minion damage value plus one for an Object_Arrow. A
	/// death here broadcasts no events.
	/// </summary>
	public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
		if(state == State.Dead) return;
		int damage = damageInfo.minion;
		if(attackerObject is Object_Arrow) {
			damage++;
		}
		health -= damage;
		Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
		if(health <= 0) {
			Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
			state = State.Dead;
		} else {
			BodyFlashRed();
		}
	}

	public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
		if(state == State.Dead) return;
		int damage = damageInfo.minion;
		health -= damage;
		Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
		if(health <= 0) {
			Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
			state = State.Dead;
			if(attacker is Hero) {
				Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByHero, this, attacker);
			}
			Event_Speaker.Broadcast(Event_Trigger.UnitDied_By, this, attacker);
		} else {
			BodyFlashRed();
		}
	}

	/// <summary>
	/// Each press that matches the first entry of healthButtons removes it, and emptying the list
	/// kills the unit; this minion needs X then X. The return value says whether the press matched.
	/// Any press, matching or not, cancels a running attack.
	/// </summary>
	public override bool Damage(Player.GamepadButton gamepadButton) {
		if(state == State.Attacking) CancelAttack();
		if(healthButtons[0] == gamepadButton) {
			healthButtons.RemoveAt(0);
			if(healthButtons.Count <= 0) {
				state = State.Dead;
			}
			return true;
		} else {
			return false;
		}
	}

	private void CancelAttack() {
		state = State.Chasing;
	}

	private void Attack() {
		ResetAttackTimer();
		state = State.Attacking;
	}
}

/*
 * Drives a friendly unit that fights with the same per-frame state machine as Friendly_Minion and
 * also turns away enemy projectiles. Update reads the state field. While the unit searches with no
 * target, chases, relocates or attacks a living target, it calls TryDeflectArrows, which counters
 * nearby projectiles from the other side until arrowsDeflected reaches arrowsDeflectedMax.
 * SetLevel raises that cap together with speed, frame rate and health. Damage, counters, button
 * presses and stuns change the state from outside the loop, and the next Update handles Dead by
 * removing the unit.
 */
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;

public class Friendly_Shielder : Friendly {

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
	/// Total number of projectiles this unit may deflect. It starts at 3 and is recomputed by
	/// SetLevel.
	/// </summary>
	private int arrowsDeflectedMax = 3;

	private float attackTimer;
	private float stunnedTimer;
	private int shieldHealth;
	private Sprite_Tiles spriteTiles;
	/// <summary>
	/// Projectiles deflected so far. Nothing in this class resets it, so the cap limits deflections
	/// over the unit's whole life.
	/// </summary>
	private int arrowsDeflected;
	private ITargetable target;
	private State state;

	protected override void Awake() {
		base.Awake();
		this.shieldHealth = 1;
		this.healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X };
		this.health = 4;
		ResetAttackTimer();
		stunnedTimer = 0f;
		state = State.Chasing;
		transform.Find("Attacking").gameObject.SetActive(false);
		transform.Find("Stunned").gameObject.SetActive(false);
		transform.GetComponent<UnitAnimation_FShielder>().enemy = this;
		SetBaseSpeed(28f);
	}

	protected override void Start() {
		spriteTiles = new Sprite_Tiles(level);
		unitSkeleton.Init(spriteTiles, baseFrameRateMod);
		if(onStart != null) onStart();
	}

	/// <summary>
	/// Level 2 gives speed 28 + 11.2 = 39.2, frame rate mod 1.4, health 4 + 2 + 1 = 7 and a deflect
	/// cap of 3 + 4 + 1 = 8. The extra health and cap points start at level 1.
	/// </summary>
	public override void SetLevel(int level) {
		base.SetLevel(level);
		SetBaseSpeed(28f + 5.6f * level);
		SetBaseFrameRateMod(1f + 0.2f * level);
		this.health = 4 + level;
		if(level >= 1) this.health++;
		ResetAttackTimer();

		arrowsDeflectedMax = 3 + level * 2;
		if(level >= 1) arrowsDeflectedMax++;
	}

	private void ResetAttackTimer() {
		// Level 0 rolls between 0.4 and 2 seconds, level 2 between 0.4 and 1.
		attackTimer = Random.Range(0.4f, 2f - level * 0.5f);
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

	/// <summary>
	/// Maps generic idle, walk and victory requests to the shielder's own animations. Other types
	/// pass through unchanged.
	/// </summary>
	protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
		switch(unitAnimType) {
		case UnitAnimType.Idle       : return UnitAnimType.Shielder_Idle;
		case UnitAnimType.Walk       : return UnitAnimType.Shielder_Walk;
		case UnitAnimType.Victory    : return UnitAnimType.Shielder_Victory;
		}
		return unitAnimType;
	}

	public override void Wait(float waitTime) {
		this.waitTimer = waitTime;
		state = State.Wait;
		StopMoving();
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
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
			break;
		// Deflection still runs while no target is found, so an idle unit keeps countering
		// projectiles.
		case State.LookingForTarget:
			if(target == null) {
				target = FindTarget(null);
			}
			if(target == null) {
				UpdateBehaviourType();
				TryDeflectArrows();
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
				// Buildings are approached at their attack position: the unit walks while farther
				// than 7, runs the attack timer within 14 and faces the building through faceDir.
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
						unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Shielder_Walk);
					} else {
						if(IsStopped()) {
							unitAnimation.MovementDir(faceDir, UnitAnimType.Shielder_Idle);
						} else {
							StopMoving();
							unitAnimation.MovementDir(faceDir, UnitAnimType.Shielder_Idle);
						}
					}
					if(dirToEnemy.magnitude <= 7f + 7f) {
						attackTimer -= Time.deltaTime;
						if(attackTimer <= 0f) {
							if(IsStopped()) {
								Attack();
								unitAnimation.MovementDir(faceDir, UnitAnimType.Shielder_Attack);
							} else {
								StopMoving();
								Attack();
								unitAnimation.MovementDir(faceDir, UnitAnimType.Shielder_Attack);
							}
						}
					}
				} else {
					// Other targets use size + 15 to stop and size + 30 to attack. With size 5 the
					// unit walks until within 20 and ticks its timer while closer than 35.
					if(dirToEnemy.magnitude > target.GetSize() + 15f) {
						visualUnit_Stopped.SetActive(false);
						unitWalker.MoveToTestDistance(target.GetPosition());
						unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Shielder_Walk);
					} else {
						if(IsStopped()) {
							unitAnimation.MovementDir(dir, UnitAnimType.Shielder_Idle);
						} else {
							// The break leaves the switch, so a frame that starts a relocation
							// skips the TryDeflectArrows call at the end of this branch.
							if(!TryStopMoving()) {
								RelocateAroundTarget();
								break;
							} else {
								unitAnimation.MovementDir(dir, UnitAnimType.Shielder_Idle);
							}
						}
					}
					if(dirToEnemy.magnitude < target.GetSize() + 15f + 15f) {
						attackTimer -= Time.deltaTime;
						if(attackTimer <= 0f) {
							if(IsStopped()) {
								Attack();
								unitAnimation.MovementDir(dir, UnitAnimType.Shielder_Attack);
							} else {
								if(!TryStopMoving()) {
									RelocateAroundTarget();
									break;
								} else {
									Attack();
									unitAnimation.MovementDir(dir, UnitAnimType.Shielder_Attack);
								}
							}
						}
					}
				}
				// Deflection runs after movement and attack handling on each frame that reaches
				// this point.
				TryDeflectArrows();
			}
			break;
		case State.RelocatingAroundTarget:
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Shielder_Walk);
			TryDeflectArrows();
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
					unitAnimation.UpdateAnimDir(dir, UnitAnimType.Shielder_Attack);
				}
				TryDeflectArrows();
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
	/// Buildings never count as too far. Other targets beyond size + 30 cancel the attack back to
	/// Chasing.
	/// </summary>
	private bool IsTargetTooFarToContinueAttack() {
		if(target is Building) {
			return false;
		} else {
			return Vector3.Distance(target.GetPosition(), this.transform.position) > target.GetSize() + 15f + 15f;
		}
	}

	/// <summary>
	/// Scans arrows, turret shots and mini-turret shots within 20 that come from the other side and
	/// can be countered. Each break only leaves its own loop, so each later loop checks the cap
	/// before it deflects.
	/// </summary>
	private void TryDeflectArrows() {
		if(arrowsDeflected < arrowsDeflectedMax) {
			foreach(Object_Arrow arrow in Object_Arrow.instanceList) {
				// Skips projectiles whose side matches this unit's side.
				if(this.IsEnemy() == arrow.IsFromEnemy()) continue;
				if(!arrow.CanBeCountered()) continue;
				if(Vector3.Distance(arrow.GetPosition(), this.GetPosition()) < 20f) {
					// Deflect it!
					arrow.GetCountered();
					arrowsDeflected++;
					if(arrowsDeflected >= arrowsDeflectedMax) {
						break;
					}
				}
			}
			foreach(Object_TurretProjectile turretProjectile in Object_TurretProjectile.instanceList) {
				if(arrowsDeflected >= arrowsDeflectedMax) break;
				if(this.IsEnemy() == turretProjectile.IsFromEnemy()) continue;
				if(!turretProjectile.CanBeCountered()) continue;
				if(Vector3.Distance(turretProjectile.GetPosition(), this.GetPosition()) < 20f) {
					// Deflect it!
					turretProjectile.GetCountered();
					arrowsDeflected++;
					if(arrowsDeflected >= arrowsDeflectedMax) {
						break;
					}
				}
			}
			foreach(Object_MiniTurretProjectile miniTurretProjectile in Object_MiniTurretProjectile.instanceList) {
				if(arrowsDeflected >= arrowsDeflectedMax) break;
				if(this.IsEnemy() == miniTurretProjectile.IsFromEnemy()) continue;
				if(!miniTurretProjectile.CanBeCountered()) continue;
				if(Vector3.Distance(miniTurretProjectile.GetPosition(), this.GetPosition()) < 20f) {
					// Deflect it!
					miniTurretProjectile.GetCountered();
					arrowsDeflected++;
					if(arrowsDeflected >= arrowsDeflectedMax) {
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Tries radii 10, 14 and 18 at the listed angle offsets. On success the walker callback
	/// returns the unit to Chasing on arrival. On failure the target is released and FindTarget is
	/// called with the old target.
	/// </summary>
	private void RelocateAroundTarget() {
		Vector3 tryPos;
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
		case myNameSpace.UnitAnimType.Shielder_Attack: if(state == State.Dead) return; state = State.Chasing; break;
		}
	}

	/// <summary>
	/// Applies the hit to the current target if there is one. Unlike the minion's version, it
	/// leaves the "Attacking" child unchanged.
	/// </summary>
	public void Attack_Hit() {
		if(target != null) target.Damage(this, damageInfo);
		Sound_Manager.PlaySound(myNameSpace.Sound.Minion_Sword, GetPosition());
	}

	private void StunStart() {
		if(state == State.Dead) return;
		unitWalker.StopMoving();
		state = State.Stunned;
		stunnedTimer = 4f;
		transform.Find("Stunned").gameObject.SetActive(true);
		unitAnimation.PlayAnim(UnitAnimType.Shielder_Idle);
	}
	private void StunOver() {
		state = State.Chasing;
		transform.Find("Stunned").gameObject.SetActive(false);
	}
	public override void GetStunned() {
		StunStart();
	}
	/// <summary>
	/// Cancels any attack, pushes the unit 20 units directly away from the player, then stuns it
	/// for 4 seconds.
	/// </summary>
	public override void GetCountered() {
		if(state == State.Attacking) CancelAttack();
		Sound_Manager.PlaySound(myNameSpace.Sound.Countered, GetPosition());
		Vector3 dirFromPlayer = (Player.instance.transform.position-transform.position);
		transform.position += -dirFromPlayer.normalized * 20f;
		StunStart();
	}

	/// <summary>
	/// Object hits deal the shielder damage value with no projectile bonus, and a death here
	/// broadcasts no events.
	/// </summary>
	public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
		if(state == State.Dead) return;
		health -= damageInfo.shielder;
		Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
		if(health <= 0) {
			Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
			state = State.Dead;
		} else {
			BodyFlashRed();
		}
	}

	/// <summary>
	/// An Enemy_Minion attacker deals one extra point. On death, UnitDied_ByHero is broadcast first
	/// when the killer is a Hero, then UnitDied_By.
	/// </summary>
	public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
		if(state == State.Dead) return;
		int damage = damageInfo.shielder;
		if(attacker is Enemy_Minion) {
			damage++;
		}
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
	/// Presses must match healthButtons in order (Y, X, X). Each match removes the first entry, and
	/// the empty list kills the unit. Any press cancels a running attack.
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
	private void BreakShield() {
		
	}

	private void CancelAttack() {
		state = State.Chasing;
	}

	private void Attack() {
		ResetAttackTimer();
		state = State.Attacking;
	}
}

/*
 * Drives an enemy minion through a per-frame state machine. It finds a target, chases it and
 * attacks: buildings from a fixed attack position, other targets from a spot around them that it
 * moves to if needed. At level 2 it can also throw a stun rock. Update reads the state field each
 * frame, while public callbacks (OnAnimComplete, Attack_Hit, Trigger_Skill_StunRock) and the
 * damage and stun overrides change that same field from outside the frame loop. Health works two
 * ways: a numeric pool reduced by attacks, and a queue of gamepad buttons the player must press in
 * order. Attack adds the minion to GameHandler.counterList, and Attack_Hit or CancelAttack removes
 * it again, so the list holds minions whose attack is in progress.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using myNameSpace;

public class Enemy_Minion : Enemy {

    private enum State {
        Wait,
        DoNothing,
        ForcedMovement,
        LookingForTarget,
        Chasing,
        RelocatingAroundTarget,
        Attacking,
        Skill_StunRock,
        Stunned,
        Dead,
    }


    /// <summary>
    /// Seconds until the next attack may start while chasing, re-rolled by ResetAttackTimer after
    /// each attack.
    /// </summary>
    private float attackTimer;
    /// <summary>
    /// Seconds left in the Stunned state, set to 6 by StunStart and counted down in Update.
    /// </summary>
    private float stunnedTimer;
    private bool thrownDrone = false;

    
    /// <summary>
    /// Current target, shared by chasing, attacking, the stun rock skill and the death cleanup,
    /// which calls RemAttacker on it.
    /// </summary>
    public ITargetable target;
    private State state;


    /// <summary>
    /// Starts at zero, so a level 2 minion can use the stun rock as soon as it is in range; it is
    /// decremented every frame and may go negative.
    /// </summary>
    private float skillStunRock_Cooldown;


    /// <summary>
    /// Sets level-0 defaults: 3 health, three X buttons and speed 35, and hides the attack and stun
    /// markers until they are needed.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
        health = 3;
        healthButtons = new List<Player.GamepadButton> {
            Player.GamepadButton.X,
            Player.GamepadButton.X,
            Player.GamepadButton.X,
        };
        ResetAttackTimer();
        stunnedTimer = 0f;

        state = State.LookingForTarget;
        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);
        // Links the animation component back to this minion.
        transform.GetComponent<UnitAnimation_Minion>().enemy = this;
        SetupVisualHealthButtons();

        SetBaseSpeed(35);
    }

    /// <summary>
    /// Initialises the skeleton with level-based sprite tiles and starts idle, facing the last walk
    /// direction.
    /// </summary>
    protected override void Start() {
        unitSkeleton.Init(new Sprite_Tiles(level), baseFrameRateMod);

        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Idle);

        if (onStart != null) {
            onStart();
        }
    }

    /// <summary>
    /// Level 1 keeps three buttons but rebuilds their visuals, and level 2 uses four. Example for
    /// level 2: speed 35 + 5.25 * 2 = 45.5, frame rate mod 1 + 0.2 * 2 = 1.4, health 3 + 2 = 5.
    /// </summary>
    public override void SetLevel(int level) {
        base.SetLevel(level);

        if (level == 1) {
            // Level 2
            SetupVisualHealthButtons();
        }
        if (level == 2) {
            // Level 3
            healthButtons = new List<Player.GamepadButton> {
                Player.GamepadButton.X,
                Player.GamepadButton.X,
                Player.GamepadButton.X,
                Player.GamepadButton.X,
            };
            SetupVisualHealthButtons();
        }

        SetBaseSpeed(35 + 5.25f * level);
        SetBaseFrameRateMod(1 + 0.2f * level);

        health = 3 + level;
        // Re-rolled because the timer range depends on the new level.
        ResetAttackTimer();
    }


    private void ResetAttackTimer() {
        // The upper bound shrinks with level: level 0 picks 0.5 to 2 seconds, level 2 picks 0.5 to
        // 1.2.
        attackTimer = Random.Range(0.5f, 2f - level * 0.4f);
    }

    /// <summary>
    /// Any other arrival tag leaves the state at ForcedMovement.
    /// </summary>
    protected override void ArrivedAtForceMoveTo(string str) {
        switch (str) {
            case "MovingAwayFromBuilding":
                state = State.LookingForTarget;
                break;
            case "RelocateAroundHere":
                // If the minion cannot stop here, it picks another spot and keeps moving instead
                // of resuming the search.
                if (TryStopMoving()) {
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
    /// Update counts waitTimer down and returns to LookingForTarget when it reaches zero.
    /// </summary>
    public override void Wait(float waitTime) {
        waitTimer = waitTime;
        state = State.Wait;

        StopMoving();
    }

    /// <summary>
    /// Only Victory has a minion-specific animation; every other type passes through unchanged.
    /// </summary>
    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        switch (unitAnimType) {
            case UnitAnimType.Victory: return UnitAnimType.Minion_Victory;
        }
        return unitAnimType;
    }

    public override void PrepareToDieFromCombo() {
        base.PrepareToDieFromCombo();
        // Freezes all behaviour, since the DoNothing case in Update does nothing.
        state = State.DoNothing;
    }

    protected override void Update() {
        base.Update();

        // Runs before the switch, so the skill cooldown also runs down while waiting, stunned or
        // attacking.
        TryHandleSpecialSkills_Timers();

        switch (state) {
            case State.DoNothing:
                break;

            case State.Wait:
                waitTimer -= Time.deltaTime;
                if (waitTimer <= 0f) {
                    state = State.LookingForTarget;
                }
                break;

            case State.ForcedMovement:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
                break;

            case State.LookingForTarget:
                // Keeps a target that is already set instead of searching again.
                if (target == null) {
                    target = FindTarget();
                }
                if (target == null) {
                    UpdateBehaviourType();
                } else {
                    state = State.Chasing;
                }
                break;

            case State.Chasing:
                if (IsTargetDeadOrTooFar(target)) {
                    target = null;
                    state = State.LookingForTarget;
                } else {
                    // The skill check comes first; when it fires, the rest of the chase is skipped
                    // for this frame.
                    if (TryHandleSpecialSkills()) {
                        break;
                    }

                    TryGetBetterTargetTimer(ref target);

                    Vector3 diff = target.GetPosition() - transform.position;
                    Vector3 animDir = diff.normalized;
                    // Buildings are attacked from a position the building hands out, never by
                    // circling around them.
                    if (target is Building) {
                        // Attacking a building
                        // Do not relocate around building
                        Vector3 attackPosition;
                        if (target is Building_Gate) {
                            // Gates get a sorted attack position; other buildings get an unsorted
                            // one.
                            attackPosition = (target as Building_Gate).GetUnitAttackPosition(this, sort: true);
                        } else {
                            attackPosition = (target as Building).GetUnitAttackPosition(this);
                        }

                        // Keeps facing the target's centre while walking toward the attack
                        // position.
                        Vector3 lastAnimDir = animDir;
                        diff = attackPosition - transform.position;
                        animDir = diff.normalized;
                        // The minion walks if it is more than 7 units from the attack position and
                        // stands still otherwise. It may attack from up to 14 units away, so it
                        // can attack before it has fully arrived.
                        if (diff.magnitude > 7f) {
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveToTestDistance(attackPosition);
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
                        } else {
                            if (IsStopped()) {
                                unitAnimation.MovementDir(lastAnimDir, UnitAnimType.Idle);
                            } else {
                                StopMoving();
                                unitAnimation.MovementDir(lastAnimDir, UnitAnimType.Idle);
                            }
                        }
                        if (diff.magnitude <= 14f) {
                            attackTimer -= Time.deltaTime;
                            if (attackTimer <= 0f) {
                                if (IsStopped()) {
                                    Attack();
                                    unitAnimation.MovementDir(lastAnimDir, UnitAnimType.Minion_Attack);
                                } else {
                                    StopMoving();
                                    Attack();
                                    unitAnimation.MovementDir(lastAnimDir, UnitAnimType.Minion_Attack);
                                }
                            }
                        }
                    }
                    else {
                        // Attacking something that is not a building
                        // Can relocate

                        if (diff.magnitude > target.GetSize() + 15) {
                            visualUnit_Stopped.SetActive(false);
                            
                            unitWalker.MoveToTestDistance(target.GetPosition());
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
                        } else if (IsStopped()) {
                            unitAnimation.MovementDir(animDir, UnitAnimType.Idle);
                        } else if (TryStopMoving()) {
                            unitAnimation.MovementDir(animDir, UnitAnimType.Idle);
                        } else {
                            // Moving but unable to stop, so it relocates; the break skips the
                            // attack timer for this frame.
                            RelocateAroundTarget();
                            break;
                        }
                        // In this branch the timer runs even when the target is out of attack
                        // range, so an attack can follow as soon as the minion gets close.
                        attackTimer -= Time.deltaTime;
                        if (diff.magnitude < target.GetSize() + 30 && attackTimer <= 0f) {
                            if (IsStopped()) {
                                Attack();
                                unitAnimation.MovementDir(animDir, UnitAnimType.Minion_Attack);
                            } else {
                                if (TryStopMoving()) {
                                    Attack();
                                    unitAnimation.MovementDir(animDir, UnitAnimType.Minion_Attack);
                                } else {
                                    RelocateAroundTarget();
                                    break;
                                }
                            }
                        }
                    }

                }
                break;


            case State.RelocatingAroundTarget:
                // The walk that RelocateAroundTarget starts sets the state back to Chasing in its
                // completion callback.
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
                break;

            case State.Attacking:
                // The Attacking state ends when OnAnimComplete sees the attack animation finish or
                // when CancelAttack is called.
                if (IsTargetDead(target)) {
                    CancelAttack();
                    target = null;
                    state = State.LookingForTarget;
                } else {
                    unitWalker.StopMoving();
                    // CancelAttack sets the state to Chasing, and the next frame re-evaluates
                    // distance.
                    if (IsTargetTooFarToContinueAttack()) {
                        CancelAttack();
                    } else {
                        Vector3 dirToLook = (target.GetPosition() - transform.position).normalized;
                        unitAnimation.UpdateAnimDir(dirToLook, UnitAnimType.Minion_Attack);
                    }
                }
                break;

            case State.Stunned:
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0f) {
                    StunOver();
                }
                break;

            case State.Skill_StunRock:
                break;




            // Death takes effect on the next Update after health runs out, not inside Damage.
            case State.Dead:
                if (target != null) {
                    target.RemAttacker();
                }
                DestroySelf();
                if (b_SpawnStaticDeadBody) {
                    // Add static
                    Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 0, 0f, new Vector3(6f, 6f), false);
                }
                break;
        }
    }


    public override bool IsDead() {
        // Also checks the base dead flag, so a minion counts as dead either way.
        return state == State.Dead || dead;
    }

    private bool IsTargetTooFarToContinueAttack() {
        // Buildings never count as too far, so an attack on a building is never cancelled for
        // distance.
        if (target is Building) return false;
        return Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 30;
    }

    // SPECIAL SKILLS START

    #region STUN ROCK SKILL
    private void TryHandleSpecialSkills_Timers() {
        skillStunRock_Cooldown -= Time.deltaTime;
    }

    /// <summary>
    /// Only a level 2 minion with the cooldown expired and a living target within 80 units uses the
    /// skill. Returning true makes the chase stop for this frame while the throw animation plays.
    /// </summary>
    private bool TryHandleSpecialSkills() {
        if (level == 2) {
            if (skillStunRock_Cooldown <= 0f) {
                if (target != null && !target.IsDead()) {
                    Vector3 diff = target.GetPosition() - transform.position;
                    if (diff.magnitude <= 80f) {
                        skillStunRock_Cooldown = 4f;

                        transform.Find("SpecialAttack").gameObject.SetActive(true);
                        FunctionTimer.NewTimer(() => {
                            // The minion may be destroyed before the one-second timer fires, so
                            // this checks it still exists.
                            if (this != null && transform != null) {
                                transform.Find("SpecialAttack").gameObject.SetActive(false);
                            }
                        }, 1f);
                        StopMoving();
                        // This state blocks all damage and raises counter priority until
                        // OnAnimComplete sees the skill animation end.
                        state = State.Skill_StunRock;
                        Vector3 animDir = diff.normalized;
                        unitAnimation.PlayAnim(UnitAnimType.Minion_Skill_StunRock, animDir, 1f);

                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// If the target has died during the wind-up, this looks for a replacement within 100 units
    /// before spawning the rock.
    /// </summary>
    public void Trigger_Skill_StunRock() {
        if (target == null || target.IsDead()) {
            target = GetFriendlyTarget(GetPosition(), 100f, target, b_IgnoreTargetsBehindWalls);
        }
        if (target != null && !target.IsDead()) {
            Object_StunRock.Spawn(this, target);
        }
    }
    #endregion

    // SPECIAL SKILLS END

    private void RelocateAroundTarget() {
        // Tries each radius with each angle offset. If no spot is found, the minion gives up its
        // attacker slot on this target and passes it to FindTarget.
        if (TryRelocateAroundTarget(target, new float[] { 10f, 14f, 18f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out Vector3 relocatePoint)) {
            unitWalker.MoveToImmediate(relocatePoint, delegate () {
                state = State.Chasing;
            });
            state = State.RelocatingAroundTarget;
        } else {
            target.RemAttacker();
            target = FindTarget(target);
            state = State.LookingForTarget;
        }
    }

    /// <summary>
    /// The Dead checks keep a late animation callback from bringing a dying minion back to Chasing.
    /// </summary>
    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype) {
            case UnitAnimType.Minion_Attack:
                if (state == State.Dead) return;
                state = State.Chasing;
                break;

            case UnitAnimType.Minion_Skill_StunRock:
                if (state == State.Dead) return;
                state = State.Chasing;
                unitAnimation.PlayAnim(UnitAnimType.Idle);
                break;
        }
    }

    /// <summary>
    /// Applies the damage, then hides the attack marker and removes the minion from counterList,
    /// which ends the attack's counter window.
    /// </summary>
    public void Attack_Hit() {
        if (target != null) {
            target.Damage(this, damageInfo);
        }
        Sound_Manager.PlaySound(Sound.Minion_Sword, GetPosition());

        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    private void StunStart() {
        if (state == State.Dead) return;
        unitWalker.StopMoving();
        state = State.Stunned;
        // A stun lasts 6 seconds, and StunOver returns the minion to Chasing.
        stunnedTimer = 6f;
        unitAnimation.PlayAnim(UnitAnimType.Idle);
        transform.Find("Stunned").gameObject.SetActive(true);

        // Make sure this special attack is disabled
        transform.Find("SpecialAttack").gameObject.SetActive(false);
    }

    private void StunOver() {
        if (state == State.Dead) return;
        state = State.Chasing;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    /// <summary>
    /// Cancels only if the minion is in the Attacking state, then stuns it.
    /// </summary>
    public override void GetStunned() {
        CancelAttackIfAttacking();
        StunStart();
    }

    public override bool IsStunned() {
        return state == State.Stunned;
    }

    public override void GetCountered() {
        if (state == State.Attacking) {
            CancelAttack();
        }
        Sound_Manager.PlaySound(Sound.Countered, GetPosition());
        // Knocked back 10 units away from the player, compared with 3 for a correct button hit.
        Knockback(Player.instance.GetPosition(), 10);
        StunStart();
    }

    public override int GetCounterPriority() {
        // Returns 50 instead of the base value only during the stun rock skill.
        if (state == State.Skill_StunRock) {
            // While doing a stun rock thing, have a greater CounterPriority value to override other attackers
            return 50;
        }
        return base.GetCounterPriority();
    }


    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        // While the stun rock skill plays, all damage is ignored, so the minion cannot be killed
        // mid-throw by arrows or units, and a dead minion dies only once.
        if (state == State.Skill_StunRock || state == State.Dead) {
            return;
        }
        // Example: an arrow whose damageInfo.minion is 1 deals 2.
        int damage = damageInfo.minion;

        if (attackerObject is Object_Arrow) {
            // Extra damage from arrows
            damage += 1;
        }

        health -= damage;
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
        if (health <= 0) {
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = State.Dead;
        } else {
            BodyFlashRed();
        }
    }

    /// <summary>
    /// Behaves like the object overload without the arrow bonus. On death it also broadcasts
    /// events, and a Hero killer gets both the hero-specific event and the generic one.
    /// </summary>
    public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
        if (state == State.Skill_StunRock || state == State.Dead) {
            return;
        }
        int damage = damageInfo.minion;

        health -= damage;
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
        if (health <= 0) {
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = State.Dead;
            if (attacker is Hero) {
                Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByHero, this, attacker);
            }
            Event_Speaker.Broadcast(Event_Trigger.UnitDied_By, this, attacker);
        } else {
            BodyFlashRed();
        }
    }

    /// <summary>
    /// Only the first remaining button counts, and All matches any button. Example with three X
    /// buttons: each correct X removes one, and the third empties the list and kills the minion. A
    /// wrong button removes nothing and returns false.
    /// </summary>
    public override bool Damage(Player.GamepadButton gamepadButton) {
        if (state == State.Dead) return false;
        if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            healthButtons.RemoveAt(0);
            if (healthButtons.Count <= 0) {
                Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition());
                state = State.Dead;
                Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByPlayer, this);
            } else {
                Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition());
                Knockback(Player.instance.GetPosition(), 3);
            }
            UpdateVisualHealthButtons();
            BodyFlashRed();
            Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - Player.instance.GetPosition());
            return true;
        } else {
            FlashWrongHealthButton();
            Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
            return false;
        }
    }

    private void CancelAttack() {
        // Dead guard stops a cancel from reviving the minion into Chasing.
        if (state == State.Dead) return;
        state = State.Chasing;
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    private void CancelAttackIfAttacking() {
        if (state == State.Attacking) {
            CancelAttack();
        }
    }

    /// <summary>
    /// Shows a half-transparent attack marker at 3x scale and adds the minion to counterList while
    /// the attack animation plays; Attack_Hit or CancelAttack removes it.
    /// </summary>
    private void Attack() {
        if (state == State.Dead) return;
        ResetAttackTimer();
        state = State.Attacking;
        transform.Find("Attacking").localScale = new Vector3(3f, 3f, 1f);
        transform.Find("Attacking").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, .5f);
        transform.Find("Attacking").gameObject.SetActive(true);
        GameHandler.counterList.Add(this);
    }

}

/*
 * Drives a ranged enemy through a per-frame state machine. Update reads the current State, finds
 * or keeps a target, and walks until it is in range and has a clear raycast line to it. It then
 * stops and starts an attack; FireArrow turns that attack into a projectile, and OnAnimComplete
 * returns the unit to Chasing. At level 2 a three-shot burst takes over Chasing whenever its
 * cooldown runs out, and can pick new targets for the second and third shots. Damage, stun and
 * counter calls from outside switch the state directly, while Attack and CancelAttack keep the
 * Attacking marker and GameHandler.counterList membership in step.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using myNameSpace;

/*
 * Class for minion that stays away from the main tree and shoot arrows at players structures
 * */
public class Enemy_Arrow : Enemy {
    /// <summary>
    /// Update switches on the current value each frame. Skill_TripleShot and RelocatingAroundTarget
    /// do no real per-frame work, so they are left through callbacks or outside calls such as
    /// GetStunned, GetCountered or Damage.
    /// </summary>
    private enum State {
        Wait,
        DoNothing,
        ForcedMovement,
        LookingForTarget,
        Chasing,
        RelocatingAroundTarget,
        Attacking,
        Skill_TripleShot,
        Stunned,
        Dead,
    }


    /// <summary>
    /// Seconds until the next shot may start. It counts down on every Chasing frame, even while
    /// walking, and ResetAttackTimer refills it when an attack begins.
    /// </summary>
    private float attackTimer;
    private float stunnedTimer;

    /// <summary>
    /// Seconds spent backing away from a target that is too close. Once it reaches 3 the unit stops
    /// retreating and shoots from where it is, until LookingForTarget zeroes it for a new target.
    /// </summary>
    private float runawayTimer;

    /// <summary>
    /// The unit calls RemAttacker on this target when it gives it up in RelocateAroundTarget or
    /// when it dies.
    /// </summary>
    private ITargetable target;
    private State state;


    // Triple Shot
    private float skillTripleShot_Cooldown;
    /// <summary>
    /// Shots fired in the current burst. It is 0 to 2 between calls, because reaching 3 triggers
    /// Skill_TripleShot_Reset.
    /// </summary>
    private int skillTripleShot_State;
    /// <summary>
    /// Targets already shot in this burst, passed to GetFriendlyTarget along with the position and
    /// the 150 radius; cleared by Skill_TripleShot_Reset.
    /// </summary>
    private List<ITargetable> skillTripleShot_TargetList;


    protected override void Awake() {
        base.Awake();

        // SetLevel replaces these health values and buttons, so the ones set here hold only until
        // it runs.
        damageInfo = new Damage_Info(15, 1, 1, 1, 1, 1);
        health = 2;
        healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y };

        skillTripleShot_TargetList = new List<ITargetable>();

        ResetAttackTimer();
        stunnedTimer = 0f;
        state = State.Chasing;
        // Both marker children start hidden; Attack, StunStart and StunOver toggle them later.
        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);
        transform.GetComponent<UnitAnimation_Arrow>().enemy = this;
        SetupVisualHealthButtons();

        SetBaseSpeed(30f);
    }

    protected override void Start() {
        // Replaces the base Start without calling it: it builds the skeleton sprites for the
        // current level, then runs the optional onStart callback.
        unitSkeleton.Init(new Sprite_Tiles(level), baseFrameRateMod);

        if (onStart != null) onStart();
    }


    /// <summary>
    /// Scales stats with level. For example, level 2 gives speed 30 + 9 = 39, a frame-rate modifier
    /// of 1.4, health 4 and four Y combo buttons; level 1 keeps the current button list but
    /// rebuilds its visuals.
    /// </summary>
    public override void SetLevel(int level) {
        base.SetLevel(level);
        if (level == 1) {
            SetupVisualHealthButtons();
        }
        if (level == 2) {
            healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y };
            SetupVisualHealthButtons();
        }
        SetBaseSpeed(30f + 4.5f * level);
        SetBaseFrameRateMod(1f + 0.2f * level);
        health = 2 + level;
        ResetAttackTimer();
    }

    private void ResetAttackTimer() {
        // The upper bound shrinks with level: level 0 draws from 0.5–0.9 s, level 1 from 0.5–0.7
        // s, and level 2 gets exactly 0.5 s because both bounds meet.
        attackTimer = Random.Range(.5f, .9f - level * .2f);
    }

    /// <summary>
    /// Reacts to the tag passed to ForceMoveTo. After leaving a building the unit searches for a
    /// target; after a relocation move it resumes searching only if it can stop there, and
    /// otherwise asks for another spot.
    /// </summary>
    protected override void ArrivedAtForceMoveTo(string str) {
        switch (str) {
            case "MovingAwayFromBuilding":
                state = State.LookingForTarget;
                break;
            case "RelocateAroundHere":
                if (TryStopMoving()) {
                    // Can stop
                    state = State.LookingForTarget;
                } else {
                    RelocateAroundHere();
                }
                break;
        }
    }

    public override void ForceMoveTo(Vector3 pos, string str) {
        base.ForceMoveTo(pos, str);
        // Set after the base call, so Update only plays the walk animation until
        // ArrivedAtForceMoveTo changes the state.
        state = State.ForcedMovement;
    }

    public override void Wait(float waitTime) {
        // The current target is kept. Update counts waitTimer down and then goes to
        // LookingForTarget.
        this.waitTimer = waitTime;
        state = State.Wait;
        StopMoving();
    }


    /// <summary>
    /// Maps generic idle and walk requests to the arrow variants; any other type passes through
    /// unchanged.
    /// </summary>
    protected override UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
        switch (unitAnimType) {
            case UnitAnimType.Idle: return UnitAnimType.Arrow_Idle;
            case UnitAnimType.Walk: return UnitAnimType.Arrow_Walk;
        }
        return unitAnimType;
    }

    public override void PrepareToDieFromCombo() {
        base.PrepareToDieFromCombo();
        // From here Update does nothing for this unit unless another call changes the state.
        state = State.DoNothing;
    }

    protected override void Update() {
        base.Update();
        // Runs before the state switch in every state, so the burst cooldown keeps falling even
        // while the unit is stunned or waiting.
        TryHandleSpecialSkills_Timers();

        switch (state) {
            case State.DoNothing:
                break;
            case State.Wait:
                waitTimer -= Time.deltaTime;
                if (waitTimer <= 0) {
                    state = State.LookingForTarget;
                }
                break;
            case State.ForcedMovement:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);
                break;

            case State.LookingForTarget:
                // A target can survive into this state, for example after Wait, so a new one is
                // looked up only when none is held.
                if (target == null) target = FindTarget();
                if (target == null) {
                    // With nothing to attack the unit falls back to the base behaviour update, and
                    // the search repeats on later frames while the state stays LookingForTarget.
                    UpdateBehaviourType();
                } else {
                    // A new target gets a fresh retreat allowance.
                    runawayTimer = 0f;
                    state = State.Chasing;
                }
                break;

            case State.Chasing:
                if (IsTargetDeadOrTooFar(target)) {
                    target = null;
                    state = State.LookingForTarget;
                } else {
                    // The skill check comes first, and when it starts a burst shot it ends this
                    // frame's chase logic.
                    if (TryHandleSpecialSkills()) break;

                    TryGetBetterTargetTimer(ref target);

                    UnityEngine.Vector3 toTarget = target.GetPosition() - transform.position;
                    Vector3 toTargetDir = toTarget.normalized;
                    bool isIdleAndShooting = false;
                    // Range bands are relative to target size. With size 30: beyond 180 the unit
                    // walks in. Within that, if the raycast hits nothing or hits the target
                    // itself, it backs off under 70 and otherwise stops to shoot. A blocked line
                    // always walks in.
                    if (toTarget.magnitude > target.GetSize() + 150f) {
                        // Far away, go closer
                        visualUnit_Stopped.SetActive(false);
                        unitWalker.MoveToTestDistance(target.GetPosition());
                        unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);
                    } else {
                        // Close to target, can attack
                        RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition(), toTargetDir, toTarget.magnitude, GameHandler.layerMaskObstacles);
                        if (raycastHit2D.collider == null || raycastHit2D.collider.transform == target.GetTransform()) {
                            // Visible
                            if (runawayTimer < 3f && toTarget.magnitude < target.GetSize() + 40f) {
                                // Too close, move back to a better distance
                                visualUnit_Stopped.SetActive(false);
                                // Aims at a point 55 units from the target on this unit's side, so
                                // the unit backs off along the line between them.
                                unitWalker.MoveToTestDistance(target.GetPosition() + -toTargetDir * 55f);
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);

                                runawayTimer += Time.deltaTime;
                                // Inside size + 20 (50 for size 30) the retreat allowance is spent
                                // at once, so from the next frame the unit stops and shoots
                                // instead of backing further away.
                                if (toTarget.magnitude < target.GetSize() + 20f) {
                                    runawayTimer = 3f;
                                }
                            } else if (IsStopped()) {
                                // Already stopped
                                unitAnimation.MovementDir(toTargetDir, UnitAnimType.Arrow_Idle);
                                isIdleAndShooting = true;
                            } else if (TryStopMoving()) {
                                // Can stop
                                unitAnimation.MovementDir(toTargetDir, UnitAnimType.Arrow_Idle);
                                isIdleAndShooting = true;
                            } else {
                                // Could not stop
                                RelocateAroundTarget();
                                // Leaves the switch so no attack is tried this frame once
                                // relocation has taken over.
                                break;
                            }
                        } else {
                            // Blocked view, move closer
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveToTestDistance(target.GetPosition());
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);
                        }
                    }
                    // Because the timer ticks even while walking, a unit that walked in may fire
                    // the moment it stands still.
                    attackTimer -= Time.deltaTime;
                    if (isIdleAndShooting && toTarget.magnitude < target.GetSize() + 160f) { ;
                        if (attackTimer <= 0f) {
                            // Firing needs the unit to be stopped; if it cannot stop now, it
                            // relocates around the target instead of shooting.
                            if (IsStopped()) {
                                // Already stopped, shoot
                                Attack();
                                unitAnimation.MovementDir(toTargetDir, UnitAnimType.Arrow_Attack);
                            } else {
                                if (TryStopMoving()) {
                                    // Just stopped, shoot
                                    Attack();
                                    unitAnimation.MovementDir(toTargetDir, UnitAnimType.Arrow_Attack);
                                } else {
                                    // Could not stop
                                    RelocateAroundTarget();
                                    break;
                                }
                            }
                        }
                    }
                }
                break;

            case State.RelocatingAroundTarget:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Arrow_Walk);
                break;

            // While the shot plays, the attack is kept only if the target lives, stays within size
            // + 180 and stays in clear sight; CancelAttack otherwise sends the unit back to
            // Chasing.
            case State.Attacking:
                if (IsTargetDead(target)) {
                    CancelAttack();
                    target = null;
                    state = State.LookingForTarget;
                } else {
                    // Check if target went too far away
                    if(Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 180f) {
                        CancelAttack();
                    } else {
                        RaycastHit2D raycastHit2D = Physics2D.Raycast(GetPosition(), target.GetPosition() - GetPosition(), Vector3.Distance(target.GetPosition(), GetPosition()), GameHandler.layerMaskObstacles);
                        if (raycastHit2D.collider == null || raycastHit2D.collider.transform == target.GetTransform()) {
                            Vector3 toTarget = target.GetPosition() - transform.position;
                            Vector3 toTargetDir = toTarget.normalized;
                            // Only turns the unit to face the target; the projectile itself comes
                            // from FireArrow.
                            unitAnimation.UpdateAnimDir(toTargetDir, UnitAnimType.Arrow_Attack);
                        } else {
                            CancelAttack();
                        }
                    }
                }

                
                break;

            // Nothing happens per frame here; OnAnimComplete for the attack animation moves the
            // unit back to Chasing, where the next burst shot is considered.
            case State.Skill_TripleShot:
                break;

            case State.Stunned:
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0f) {
                    StunOver();
                }
                break;

            case State.Dead:
                // Frees the target's attacker slot, then the optional static body is added at the
                // current position.
                if (target != null) target.RemAttacker();
                DestroySelf();


                if (b_SpawnStaticDeadBody) {
                    Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0, 1, 0, new Vector3(6, 6, 0), false);
                }
                break;
        }
    }

    public override bool IsDead() {
        // Either the local Dead state or the base class dead flag counts as dead.
        return state == State.Dead || dead;
    }




    /// <summary>
    /// Picks a new spot near the target when the unit cannot stop. It tries radii of the current
    /// distance (at least 100), 16 less and 32 less, with offsets 10, 20, 30, -10, -20, -30; a
    /// distance of 60 gives radii 100, 84 and 68. On success it walks there and returns to Chasing
    /// on arrival; otherwise it releases the target, calls FindTarget(target) and goes to
    /// LookingForTarget.
    /// </summary>
    private void RelocateAroundTarget() {
        float minDistance = Mathf.Max(Vector3.Distance(GetPosition(), target.GetPosition()), 100f);
        float[] distList = new float[] { minDistance, minDistance - 16f, minDistance - 32f };
        if (TryRelocateAroundTarget(target, distList, new int[] { 10, 20, 30, -10, -20, -30 }, out Vector3 moveToPosition)) {
            // New position
            unitWalker.MoveToImmediate(moveToPosition, delegate () {
                state = State.Chasing;
            });
            state = State.RelocatingAroundTarget;
        } else {
            target.RemAttacker();
            target = FindTarget(target);
            state = State.LookingForTarget;
        }
    }










    // Handle Special Skills

    private void TryHandleSpecialSkills_Timers() {
        // The value may go negative; TryHandleSpecialSkills only checks that it is at most zero.
        skillTripleShot_Cooldown -= Time.deltaTime;
    }

    /// <summary>
    /// Level 2 only. The cooldown starts at zero, so the first burst can begin as soon as the unit
    /// chases a live target. Each call fires one shot: the first at the held target with a PlayAnim
    /// value of 2, and later ones at a live target from GetFriendlyTarget when there is one, with
    /// 10. The third call resets the count to 0 before the PlayAnim line, which is why it also gets
    /// 10.
    /// </summary>
    private bool TryHandleSpecialSkills() {
        if (level == 2 && skillTripleShot_Cooldown <= 0f && target != null && !target.IsDead()) {
            // Cooldown ready, use skill
            if (skillTripleShot_State > 0) {
                // Already shot at least once
                ITargetable newTarget = GetFriendlyTarget(GetPosition(), 150f, skillTripleShot_TargetList, b_IgnoreTargetsBehindWalls);
                if (newTarget != null && !newTarget.IsDead()) {
                    // Has a new target
                    target = newTarget;
                }
            }
            // The target is recorded before counting, so the list holds every target shot in this
            // burst.
            skillTripleShot_TargetList.Add(target);
            skillTripleShot_State++;
            if (skillTripleShot_State >= 3) {
                Skill_TripleShot_Reset();
            }
            if(skillTripleShot_State == 1) {
                // Shown only on the burst's first shot; Skill_TripleShot_Reset and StunStart hide
                // it.
                transform.Find("SpecialAttack").gameObject.SetActive(true);
            }
            StopMoving();
            state = State.Skill_TripleShot;


            Vector3 toTarget = target.GetPosition() - transform.position;
            Vector3 toTargetDir = toTarget.normalized;
            unitAnimation.PlayAnim(UnitAnimType.Arrow_Attack, toTargetDir, skillTripleShot_State == 1 ? 2f : 10f);
            // Returning true makes Chasing break out, and the Skill_TripleShot state holds the
            // unit until the animation completes.
            return true;
        }
        return false;
    }

    /// <summary>
    /// Also called from GetCountered, so countering mid-burst starts the full 6 s cooldown. The
    /// marker is hidden 0.1 s later through a timer that first checks this object still exists,
    /// since it may be destroyed in between.
    /// </summary>
    void Skill_TripleShot_Reset() {
        skillTripleShot_Cooldown = 6f;
        skillTripleShot_State = 0;
        skillTripleShot_TargetList.Clear();

        FunctionTimer.NewTimer(delegate () {
            if(this!= null && transform != null) transform.Find("SpecialAttack").gameObject.SetActive(false);
        }, .1f);
    }




    /// <summary>
    /// Spawns a projectile at the current target with this unit's level and damage info, or drops a
    /// dead target and searches again. Either way it clears the Attacking marker and the
    /// counter-list entry added by Attack.
    /// </summary>
    public void FireArrow() {
        if (IsTargetDead(target)) {
            CancelAttack();
            target = null;
            state = State.LookingForTarget;
        } else {
            Sound_Manager.PlaySound(Sound.Arrow_Fire, GetPosition());
            Object_Arrow.Spawn(this, target, level, damageInfo);
        }
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }


    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype) {
            case UnitAnimType.Arrow_Attack: {
                    // Any finished attack animation, whether a burst shot or a normal one, returns
                    // a living unit to Chasing.
                    if (state == State.Dead) return;

                    state = State.Chasing;
                    break;
                }
        }
    }
    /// <summary>
    /// Holds the unit for 6 s. The burst count is not reset here, so after a stun from GetStunned
    /// the burst goes on with its remaining shots once Chasing resumes.
    /// </summary>
    private void StunStart() {
        if (state == State.Dead) return;

        unitWalker.StopMoving();
        state = State.Stunned;
        stunnedTimer = 6f;
        transform.Find("Stunned").gameObject.SetActive(true);
        transform.Find("SpecialAttack").gameObject.SetActive(false);
        unitAnimation.PlayAnim(UnitAnimType.Arrow_Idle);
    }

    private void StunOver() {
        if (state == State.Dead) return;

        // Resumes with the old target; Chasing drops it if it died or moved too far away.
        state = State.Chasing;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    public override void GetStunned() {

        CancelAttackIfAttacking();
        StunStart();
    }

    public override bool IsStunned() {
        return state == State.Stunned;
    }

    public override void GetCountered() {
        // The attack and the burst are cleared while the state still shows them, before StunStart
        // overwrites the state.
        if(state == State.Attacking) CancelAttack();
        if (state == State.Skill_TripleShot) Skill_TripleShot_Reset();
        Sound_Manager.PlaySound(Sound.Countered, GetPosition());
        Knockback(Player.instance.GetPosition(), 10f);
        StunStart();
    }

    public override int GetCounterPriority() {
        // Priority 50 during a burst; other states use the base value.
        if (state == State.Skill_TripleShot) {
            return 50;
        } else {
            return base.GetCounterPriority();
        }
    }




    /// <summary>
    /// Reduces numeric health by the damage info's arrow field; calls after death are ignored.
    /// </summary>
    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        if (state == State.Dead) return;
        health -= damageInfo.arrow;
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
        if (health <= 0) {
            // DEAD
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = State.Dead;
        } else {
            BodyFlashRed();
        }

    }

    /// <summary>
    /// Same as the object overload, but a killing blow also broadcasts UnitDied_By, preceded by
    /// UnitDied_ByHero when the attacker is a Hero.
    /// </summary>
    public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
        if (state == State.Dead) return;
        health -= damageInfo.arrow;
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
        if (health <= 0) {
            // DEAD
            Sound_Manager.PlaySound(Sound.Minion_Dead, GetPosition());
            state = State.Dead;

            if(attacker is Hero) {
                Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByHero, new object[] { this, attacker });
            }
            Event_Speaker.Broadcast(Event_Trigger.UnitDied_By, new object[] { this, attacker });
        } else {
            BodyFlashRed();
        }

    }

    /// <summary>
    /// Only the front entry of healthButtons, or All, counts, and each correct press removes it, so
    /// three Y entries need three correct presses; numeric health is untouched. A wrong button
    /// flashes and returns false, leaving the list as it was.
    /// </summary>
    public override bool Damage(Player.GamepadButton gamepadButton) {
        //states that cant be hit
        if (state == State.Dead)
            return false;


        if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            healthButtons.RemoveAt(0);
            if (healthButtons.Count <= 0) {
                //DEAD
                Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition());
                state = State.Dead;
                Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByPlayer, this);
            } else {
                //NORMAL HIT
                Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition());
                Knockback(Player.instance.GetPosition(), 3f);
            }

            UpdateVisualHealthButtons();
            BodyFlashRed();
            Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - Player.instance.GetPosition());
            return true;
        } else {
            //wrong key
            FlashWrongHealthButton();
            Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
            return false;
        }
    }

    private void CancelAttack() {
        // Ignored once dead; otherwise returns to Chasing and undoes both markers that Attack set.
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
    /// Draws a new delay, enters Attacking and registers in GameHandler.counterList; FireArrow or
    /// CancelAttack undo this.
    /// </summary>
    void Attack() {
        if (state == State.Dead) return;

        ResetAttackTimer();
        state = State.Attacking;
        transform.Find("Attacking").gameObject.SetActive(true);
        GameHandler.counterList.Add(this);
    }

    
}

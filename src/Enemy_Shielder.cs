/*
 * An enemy unit driven by a per-frame state machine in Update. It finds a target, chases it, stops
 * in range and attacks on a random timer, walks to a nearby spot when it cannot stop, and counters
 * nearby player projectiles up to a capped count. An attack has two steps: Attack enters Attacking
 * and joins GameHandler.counterList, then Attack_Hit deals the damage and OnAnimComplete returns
 * the unit to Chasing. At level 2, TryHandleSpecialSkills starts a charge, and the public
 * Trigger_Skill_Charge methods move it through its phases. Three Damage overloads can set Dead,
 * and the next Update then releases the target and destroys the unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy_Shielder : Enemy {

    private enum State
    {
        Wait,
        DoNothing,
        ForcedMovement,
        LookingForTarget,
        Chasing,
        RelocatingAroundTarget,

        Skill_Charge,
        Skill_Charge_Move,
        Skill_Charge_Stop,

        Attacking,
        Stunned,
        Dead,
    }

    /// <summary>
    /// Seconds left before the next attack may start. It only counts down inside the Chasing
    /// branches, and Attack refills it through ResetAttackTimer.
    /// </summary>
    private float attackTimer;
    private float stunnedTimer;

    private int shieldHealth;

    private Sprite_Tiles spriteTiles;

    /// <summary>
    /// Lifetime cap on countered projectiles. arrowsDeflected is never reset here, so once the cap
    /// is reached TryDeflectArrows does nothing for the rest of the unit's life. SetLevel raises
    /// the cap to 3 + 2 * level.
    /// </summary>
    private int arrowsDeflectedMax = 3;
    private int arrowsDeflected;

    private ITargetable target;
    private State state;

    protected override void Awake()
    {
        base.Awake();
        damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
        shieldHealth = 1;
        // Button sequence the player must press in order. Damage(GamepadButton) removes from the
        // front, and the unit dies when the list empties.
        healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.Y };
        // Separate pool used by the two non-gamepad Damage overloads. It is independent of
        // healthButtons, and either one reaching its end kills the unit.
        health = 4;
        ResetAttackTimer();
        stunnedTimer = 0f;
        state = State.Chasing;
        // The Attacking and Stunned child objects start hidden. Attack, CancelAttack and
        // Attack_Hit toggle the first one, and StunStart and StunOver toggle the second.
        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);
        // Hands this instance to the animation component, which needs it for the animation
        // callbacks.
        transform.GetComponent<UnitAnimation_Shielder>().enemy = this;
        SetupVisualHealthButtons();

        // Level-0 speed; SetLevel replaces it with a value that grows with level.
        SetBaseSpeed(28f);
    }

    protected override void Start()
    {
        // The sprite tiles take whatever level is set when Start runs. A later SetLevel changes
        // stats but does not rebuild these tiles.
        spriteTiles = new Sprite_Tiles(level);

        unitSkeleton.Init(spriteTiles, baseFrameRateMod);
        // Optional callback, invoked once the skeleton is initialised.
        if (onStart != null) onStart();
    }


    /// <summary>
    /// Scales stats by level. At level 1: speed 32.2, frame-rate mod 1.2, health 5, deflect cap 5.
    /// At level 2: speed 36.4, frame-rate mod 1.4, health 7, deflect cap 7, and four health buttons
    /// instead of three. Level 2 is also the only level that enables the charge skill.
    /// </summary>
    public override void SetLevel(int level)
    {
        base.SetLevel(level);

        if (level == 1)
        {
            SetupVisualHealthButtons();
        }
        if (level == 2)
        {
            healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.Y, Player.GamepadButton.X };
            SetupVisualHealthButtons();
        }

        SetBaseSpeed(28f + 4.2f * level);
        SetBaseFrameRateMod(1 + 0.2f * level);
        // Level 2 gets an extra point on top of 4 + level, so health is 4 + 2 + 1 = 7.
        health = 4 + level; if (level == 2) health++;
        // The timer is rolled again because its upper bound depends on the level that was just
        // set.
        ResetAttackTimer();

        arrowsDeflectedMax = 3 + level * 2;
    }

    private void ResetAttackTimer()
    {
        // The upper bound shrinks with level: 0.5 to 2 s at level 0, 0.5 to 1.6 s at level 1, and
        // 0.5 to 1.2 s at level 2.
        attackTimer = UnityEngine.Random.Range(0.5f, 2f - level * 0.4f);
    }

    /// <summary>
    /// Called with the tag given to ForceMoveTo. For any tag not listed, the unit stays in
    /// ForcedMovement.
    /// </summary>
    protected override void ArrivedAtForceMoveTo(string str)
    {
        switch (str)
        {
            default: break;
            case "MovingAwayFromBuilding":
                {
                    state = State.LookingForTarget;
                }
                break;
            case "RelocateAroundHere":
                {
                    // If the unit cannot stop here, it picks another spot, which starts a new
                    // forced move with the same tag.
                    if (TryStopMoving())
                    {
                        state = State.LookingForTarget;
                    }
                    else
                    {
                        RelocateAroundHere();
                    }
                }
                break;
        }
    }

    public override void ForceMoveTo(Vector3 pos, string str)
    {
        base.ForceMoveTo(pos, str);
        // State is set after the base call, so the walk animation plays until ArrivedAtForceMoveTo
        // changes the state.
        state = State.ForcedMovement;
    }

    public override void Wait(float waitTime)
    {
        // Wait counts waitTimer down in Update and then moves on to LookingForTarget.
        waitTimer = waitTime;
        state = State.Wait;
        StopMoving();
    }

    /// <summary>
    /// Maps generic animation requests to the Shielder-specific clips. Any other type is passed
    /// through unchanged.
    /// </summary>
    protected override myNameSpace.UnitAnimType GetUnitAnimType(myNameSpace.UnitAnimType unitAnimType)
    {
        switch (unitAnimType)
        {
            default: return unitAnimType;
            case myNameSpace.UnitAnimType.Idle: return myNameSpace.UnitAnimType.Shielder_Idle;
            case myNameSpace.UnitAnimType.Walk: return myNameSpace.UnitAnimType.Shielder_Walk;
            case myNameSpace.UnitAnimType.Victory: return myNameSpace.UnitAnimType.Shielder_Victory;
        }
    }

    public override void PrepareToDieFromCombo()
    {
        base.PrepareToDieFromCombo();
        // Update takes no action in DoNothing, so the unit stays still until another call changes
        // its state.
        state = State.DoNothing;
    }
    protected override void Update()
    {
        base.Update();

        // The charge cooldown ticks every frame in every state, including Stunned and Attacking.
        TryHandleSpecialSkills_Timers();

        switch (state)
        {
            case State.DoNothing:
                break;
            case State.Wait:
                {
                    waitTimer -= Time.deltaTime;
                    if (waitTimer <= 0f)
                    {
                        state = State.LookingForTarget;
                    }
                }
                break;
            case State.ForcedMovement:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Shielder_Walk);
                break;
            case State.LookingForTarget:
                {
                    // An existing target is kept; a search only runs when none is held.
                    if (target == null) target = FindTarget(null);
                    if (target == null)
                    {
                        // With no target found, the unit still updates its behaviour and still
                        // counters projectiles.
                        UpdateBehaviourType();
                        TryDeflectArrows();
                    }
                    else
                    {
                        state = State.Chasing;
                    }
                }
                break;
            case State.Chasing:
                {
                    if (IsTargetDeadOrTooFar(target))
                    {
                        target = null;
                        state = State.LookingForTarget;
                    }
                    else
                    {
                        // True only when a charge was just started. The state is now Skill_Charge,
                        // so the rest of the chase logic is skipped for this frame.
                        if (TryHandleSpecialSkills())
                        {
                            break;
                        }

                        // May swap the target, so the directions below are computed after this
                        // call.
                        TryGetBetterTargetTimer(ref target);

                        Vector3 dirToTarget = target.GetPosition() - transform.position;
                        Vector3 normalDirToTarget = dirToTarget.normalized;

                        // Buildings are approached at the attack position they return, not at
                        // their centre. Gates are asked through their own type.
                        if (target is Building)
                        {
                            //If attacking Building
                            Vector3 buildingTargetPos = (target is Building_Gate) 
                                ? (target as Building_Gate).GetUnitAttackPosition(this) : (target as Building).GetUnitAttackPosition(this);

                            // Keeps facing the building itself, while dirToTarget is re-aimed at
                            // the attack position.
                            Vector3 alwaysFaceFoeDir = normalDirToTarget;
                            dirToTarget = buildingTargetPos - transform.position;
                            normalDirToTarget = dirToTarget.normalized;

                            // The unit walks while more than 7 from the attack position and waits
                            // within 7. The timer ticks within 14, so at a distance of 10 it keeps
                            // walking and can still attack, stopping first.
                            if (dirToTarget.magnitude > 7f)
                            {
                                //Move closer
                                visualUnit_Stopped.SetActive(false);
                                unitWalker.MoveToTestDistance(buildingTargetPos, null, null);
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Shielder_Walk);
                            }
                            else
                            {
                                if (IsStopped())
                                {
                                    unitAnimation.MovementDir(alwaysFaceFoeDir, myNameSpace.UnitAnimType.Shielder_Idle);
                                }
                                else
                                {
                                    StopMoving();
                                    unitAnimation.MovementDir(alwaysFaceFoeDir, myNameSpace.UnitAnimType.Shielder_Idle);
                                }
                            }

                            // Unlike the unit branch, the timer pauses while the unit is farther
                            // than 14 from the attack position.
                            if (dirToTarget.magnitude <= 14f)
                            {
                                attackTimer -= Time.deltaTime;
                                if (attackTimer <= 0f)
                                {
                                    if (IsStopped())
                                    {
                                        Attack();
                                        unitAnimation.MovementDir(alwaysFaceFoeDir, myNameSpace.UnitAnimType.Shielder_Attack);
                                    }
                                    else
                                    {
                                        StopMoving();
                                        Attack();
                                        unitAnimation.MovementDir(alwaysFaceFoeDir, myNameSpace.UnitAnimType.Shielder_Attack);
                                    }
                                }
                            }
                        }
                        else
                        {
                            //If attacking Unit
                            if (dirToTarget.magnitude > target.GetSize() + 15f)
                            {
                                //Move closer
                                visualUnit_Stopped.SetActive(false);
                                // The unit walks while farther than target size + 15. With a
                                // target of size 5, that means beyond 20.
                                unitWalker.MoveToTestDistance(target.GetPosition(), null, null);
                                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Shielder_Walk);
                            }
                            else
                            {
                                if (IsStopped())
                                {
                                    unitAnimation.MovementDir(normalDirToTarget, myNameSpace.UnitAnimType.Shielder_Idle);
                                }
                                else if (TryStopMoving())
                                {
                                    unitAnimation.MovementDir(normalDirToTarget, myNameSpace.UnitAnimType.Shielder_Idle);
                                }
                                else
                                {
                                    RelocateAroundTarget();
                                    break;
                                }
                            }

                            // The timer ticks every frame here, even while walking. With size 5
                            // the unit can attack once within 35, stopping first if it is still
                            // moving.
                            attackTimer -= Time.deltaTime;
                            if (dirToTarget.magnitude < target.GetSize() + 30f && attackTimer <= 0f)
                            {
                                if (IsStopped())
                                {
                                    Attack();
                                    unitAnimation.MovementDir(normalDirToTarget, myNameSpace.UnitAnimType.Shielder_Attack);
                                }
                                else
                                {
                                    if (TryStopMoving())
                                    {
                                        Attack();
                                        unitAnimation.MovementDir(normalDirToTarget, myNameSpace.UnitAnimType.Shielder_Attack);
                                    }
                                    else
                                    {
                                        RelocateAroundTarget();
                                        break;
                                    }
                                }
                            }
                        }

                        // Only reached when neither branch broke out early.
                        TryDeflectArrows();
                    }
                }
                break;
            // The unit stays here until the walker's arrival callback in RelocateAroundTarget sets
            // Chasing.
            case State.RelocatingAroundTarget:
                //Relocating
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Shielder_Walk);

                TryDeflectArrows();
                break;
            case State.Attacking:
                //The Anim will automatically start Attack_Hit() at the right frame
                if (IsTargetDead(target))
                {
                    //Target is dead, cancel.
                    CancelAttack();
                    // CancelAttack has just set Chasing. This line clears the dead target, and the
                    // next line then overrides that state with LookingForTarget.
                    target = null;
                    state = State.LookingForTarget;
                }
                else
                {
                    // CancelAttack returns the unit to Chasing. Buildings never count as too far.
                    if (IsTargetTooFarToContinueAttack())
                    {
                        //Target is too far for shielder weapon. Cancel attack.
                        CancelAttack();
                    }
                    else
                    {
                        Vector3 dir = target.GetPosition() - transform.position;
                        Vector3 normalDirToTarget = dir.normalized;
                        // Keeps the attack animation turned toward a moving target.
                        unitAnimation.UpdateAnimDir(normalDirToTarget, myNameSpace.UnitAnimType.Shielder_Attack);
                    }
                    TryDeflectArrows();
                }
                break;
            #region SpecialSkill_Charge
            // Wind-up phase: the unit waits here until Trigger_Skill_Charge_Start switches it to
            // Skill_Charge_Move.
            case State.Skill_Charge:
                //Prepare to charge
                skillCharge_DistanceTravelled = 0f;
                break;
            case State.Skill_Charge_Move:
                //Charging right now
                {
                    // The charge moves at 90 units per second, which is 1.5 units per frame at 60
                    // fps.
                    float moveDistance = Time.deltaTime * 90.0f;

                    RaycastHit2D raycast = TestRaycast(skillCharge_Direction, moveDistance);
                    if (raycast.collider == null)
                    {
                        //No obstacle
                    }
                    else
                    {
                        // Stops 1 unit short of the obstacle. A hit at distance 0.6 gives -0.4,
                        // which is clamped to 0, so the unit does not move.
                        moveDistance = raycast.distance - 1f;
                        if (moveDistance < 0) moveDistance = 0f;
                    }

                    // A 90-degree cone reaching 15 past this frame's step. This runs every frame
                    // of the charge, so a unit that stays in the cone is knocked back and stunned
                    // again each frame. The loop variable hides the target field, which stays
                    // unchanged.
                    List<ITargetable> targetList = GetUnitsInsideFovArea(GetPosition(), skillCharge_Direction, 90f, moveDistance + 15f, false);
                    foreach (ITargetable target in targetList)
                    {
                        target.Knockback(GetPosition(), 10f);
                        target.GetStunned();
                    }

                    // Moves by teleport rather than through the walker, so the walker's pathing
                    // plays no part during the charge.
                    TeleportTo(GetPosition() + skillCharge_Direction * moveDistance);

                    skillCharge_DistanceTravelled += moveDistance;
                }
                break;
            // The unit waits here until OnAnimComplete for the charge animation returns it to
            // Chasing.
            case State.Skill_Charge_Stop:
                break;
#endregion
            case State.Stunned:
                // Counts down the 6 s set by StunStart.
                stunnedTimer -= Time.deltaTime;
                if(stunnedTimer <= 0f)
                {
                    StunOver();
                }
                break;
            case State.Dead:
                // Runs on the first Update after death. It frees the attacker slot on the target
                // before the object is destroyed.
                if (target != null) target.RemAttacker();
                DestroySelf();
                if (b_SpawnStaticDeadBody) Generic_Mesh_Script.AddGeneric("Mesh_Bodies", GetPosition(), 0f, 2, 0f, new Vector3(6f, 6f, 0f), false);
                break;
        }
    }

    public override bool IsDead()
    {
        // Also true when the inherited dead flag is set, even if the state machine has not reached
        // Dead.
        return state == State.Dead || dead;
    }

    private bool IsTargetTooFarToContinueAttack()
    {
        if(target is Building)
        {
            //If target is a building check should not matter
            return false;
        }
        // Uses the same size + 30 reach that lets an attack begin on a unit.
        return Vector3.Distance(target.GetPosition(), transform.position) > target.GetSize() + 30f;
    }

    /// <summary>
    /// Counts down without limit and may go negative. It starts at 0, so a level 2 unit can charge
    /// as soon as a target comes within 40.
    /// </summary>
    private float skillCharge_Cooldown;
    private float skillCharge_DistanceTravelled;
    private Vector3 skillCharge_Direction;
    private void TryHandleSpecialSkills_Timers()
    {
        skillCharge_Cooldown -= Time.deltaTime;

    }

    /// <summary>
    /// Needs level 2, an expired cooldown and a live target within 40. It sets an 8 s cooldown,
    /// shows SpecialAttack, stops, and locks the charge direction at this moment. Returning true
    /// tells the Chasing branch to skip the rest of its logic for this frame.
    /// </summary>
    private bool TryHandleSpecialSkills()
    {
        if (level == 2)
        {
            if (skillCharge_Cooldown <= 0f)
            {
                if(target != null && !target.IsDead())
                {
                    Vector3 dirToTarget = target.GetPosition() - transform.position;
                    if (dirToTarget.magnitude <= 40f)
                    {
                        //Charge at target
                        skillCharge_Cooldown = 8f;

                        transform.Find("SpecialAttack").gameObject.SetActive(true);
                        StopMoving();
                        state = State.Skill_Charge;

                        skillCharge_Direction = dirToTarget.normalized;

                        unitAnimation.PlayAnim(myNameSpace.UnitAnimType.Shielder_Skill_Charge, skillCharge_Direction, 0.9f);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public void Trigger_Skill_Charge_Start()
    {
        //Charging right now.

        if (target == null || target.IsDead())
        {
            // If the target was lost during the wind-up, a replacement within 100 is searched for
            // and the charge is re-aimed at it. If none is found, the original direction is kept.
            target = GetFriendlyTarget(GetPosition(), 100f, target, b_IgnoreTargetsBehindWalls);
            if(target != null)
            {
                skillCharge_Direction = (target.GetPosition() - GetPosition()).normalized;
                unitAnimation.UpdateAnimDir(myNameSpace.UnitAnimType.Shielder_Skill_Charge, skillCharge_Direction, 0.9f);
            }
        }

        // The charge starts either way, even with no target.
        state = State.Skill_Charge_Move;
    }

    public void Trigger_Skill_Charge_Stop()
    {
        // Ends the per-frame charge movement; OnAnimComplete later restores Chasing.
        state = State.Skill_Charge_Stop;
    }

    private void TryDeflectArrows()
    {
        // Scans three projectile lists in turn. It skips enemy projectiles and those that cannot
        // be countered, counters any within 20, and stops once the cap is reached. With a cap of 3
        // and 2 already countered, one more arrow in range ends the scan before the turret lists.
        if (arrowsDeflected < arrowsDeflectedMax)
        {
            foreach (Object_Arrow objectArrow in Object_Arrow.instanceList)
            {
                if(objectArrow.IsFromEnemy())
                {
                    continue;
                }
                if (!objectArrow.CanBeCountered())
                {
                    continue;
                }
                if (Vector3.Distance(objectArrow.GetPosition(), GetPosition()) < 20f)
                {
                    objectArrow.GetCountered();
                    arrowsDeflected++;
                    if(arrowsDeflected >= arrowsDeflectedMax)
                    {
                        //No more arrows are needed to be deflected, full capacity.
                        return;
                    }
                }
            }
            foreach (Object_TurretProjectile objectTurretProjectile in Object_TurretProjectile.instanceList)
            {
                if (objectTurretProjectile.IsFromEnemy())
                {
                    continue;
                }
                if (!objectTurretProjectile.CanBeCountered())
                {
                    continue;
                }
                if (Vector3.Distance(objectTurretProjectile.GetPosition(), GetPosition()) < 20f)
                {
                    objectTurretProjectile.GetCountered();
                    arrowsDeflected++;
                    if (arrowsDeflected >= arrowsDeflectedMax)
                    {
                        //No more arrows are needed to be deflected, full capacity.
                        return;
                    }
                }
            }
            foreach (Object_MiniTurretProjectile objectMiniTurretProjectile in Object_MiniTurretProjectile.instanceList)
            {
                if (objectMiniTurretProjectile.IsFromEnemy())
                {
                    continue;
                }
                if (!objectMiniTurretProjectile.CanBeCountered())
                {
                    continue;
                }
                if (Vector3.Distance(objectMiniTurretProjectile.GetPosition(), GetPosition()) < 20f)
                {
                    objectMiniTurretProjectile.GetCountered();
                    arrowsDeflected++;
                    // This is the last loop, so the break also ends the method.
                    if (arrowsDeflected >= arrowsDeflectedMax)
                    {
                        //No more arrows are needed to be deflected, full capacity.
                        break;
                    }
                }
            }
        }
    }

    private void RelocateAroundTarget()
    {
        Vector3 pickWorldPosition;
        // Tries rings of radius 10, 14 and 18 at the listed angle offsets.
        if (TryRelocateAroundTarget(target, new float[] { 10f, 14f, 18f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out pickWorldPosition))
        {
            //Can be walked here
            unitWalker.MoveToImmediate(pickWorldPosition, () =>
            {
                //Arrived
                state = State.Chasing;
            });
            state = State.RelocatingAroundTarget;
        }
        else
        {
            //Can't even remotely walk here. Try to find a new spot?
            target.RemAttacker();
            // Frees the attacker slot first, then searches again with the current target passed
            // in.
            target = FindTarget(target);
            state = State.LookingForTarget;
        }
    }

    public void OnAnimComplete(myNameSpace.UnitAnimType unitAnimtype)
    {
        // The Dead checks keep a finishing animation from overwriting death before Update destroys
        // the unit.
        switch (unitAnimtype)
        {
            default: break;
            case myNameSpace.UnitAnimType.Shielder_Attack:
                if (state == State.Dead) return;
                state = State.Chasing;
                break;
            case myNameSpace.UnitAnimType.Shielder_Skill_Charge:
                if (state == State.Dead) return;
                transform.Find("SpecialAttack").gameObject.SetActive(false);
                state = State.Chasing;
                // Plays the generic Idle, which GetUnitAnimType maps to Shielder_Idle.
                unitAnimation.PlayAnim(myNameSpace.UnitAnimType.Idle);
                break;
        }
    }

    //Attack
    public void Attack_Hit()
    {
        // Damage is applied only if a target is still held, but the sound and clean-up always run.
        // Leaving counterList ends the window that Attack opened.
        if (target != null)
        {
            target.Damage(this, damageInfo);
        }
        Sound_Manager.PlaySound(myNameSpace.Sound.Minion_Sword, GetPosition());
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    private void StunStart()
    {
        // Ignored once dead. Otherwise it stops walking, stuns for 6 s, and hides SpecialAttack,
        // which interrupts any charge.
        if (state == State.Dead) return;
        unitWalker.StopMoving();
        state = State.Stunned;
        stunnedTimer = 6f;
        transform.Find("Stunned").gameObject.SetActive(true);
        transform.Find("SpecialAttack").gameObject.SetActive(false);
        unitAnimation.PlayAnim(myNameSpace.UnitAnimType.Shielder_Idle);
    }
    private void StunOver()
    {
        if (state == State.Dead) return;
        // Also guarded against Dead, so a stun expiring cannot bring the unit back.
        state = State.Chasing;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    public override void GetStunned()
    {
        // Cancelling first hides the Attacking indicator and leaves counterList before the state
        // becomes Stunned.
        CancelAttackIfAttacking();
        StunStart();
    }

    public override bool IsStunned()
    {
        return state == State.Stunned;
    }

    public override void GetCountered()
    {
        // CancelAttack sets Chasing, so the charge check below only matters if the unit was
        // charging.
        if (state == State.Attacking) CancelAttack();
        if (state == State.Skill_Charge || state == State.Skill_Charge_Move || state == State.Skill_Charge_Stop)
        {
            transform.Find("SpecialAttack").gameObject.SetActive(false);
        }
        Sound_Manager.PlaySound(myNameSpace.Sound.Countered, GetPosition());
        // Pushed 10 away from the player's position, then stunned.
        Knockback(Player.instance.GetPosition(), 10f);
        StunStart();
    }

    public override int GetCounterPriority()
    {
        if (state == State.Skill_Charge || state == State.Skill_Charge_Move || state == State.Skill_Charge_Stop)
        {
            // Raised priority while in any of the three charge phases.
            return 50;
        }
        return base.GetCounterPriority();
    }

    /// <summary>
    /// Uses the Damage_Info field named shielder. No death events are broadcast from this overload.
    /// </summary>
    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo)
    {
        if (state == State.Dead) return;
        int _damage = damageInfo.shielder;

        health -= _damage;
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attackerObject.GetPosition());
        if (health <= 0)
        {
            //Minion killed
            Sound_Manager.PlaySound(myNameSpace.Sound.Minion_Dead, GetPosition());
            state = State.Dead;
            //Player gets no exp or healing if killed by other sources than the player
        }
        else
        {
            //Minion survived, not killed
            BodyFlashRed();
        }
    }

    public override void Damage(ITargetable attacker, Damage_Info damageInfo)
    {
        if (state == State.Dead) return;
        int _damage = damageInfo.shielder;
        // Enemy_Minion attackers deal 1 extra damage, so a value of 1 becomes 2.
        if (attacker is Enemy_Minion) _damage += 1;

        health -= _damage;
        Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - attacker.GetPosition());
        if (health <= 0)
        {
            //Minion killed
            Sound_Manager.PlaySound(myNameSpace.Sound.Minion_Dead, GetPosition());
            state = State.Dead;
            if (attacker is Hero)
            {
                // Hero kills broadcast an extra event; the general UnitDied_By event is sent in
                // every case.
                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.UnitDied_ByHero, new object[] { this, attacker });
            }

            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.UnitDied_By, new object[] { this, attacker });
        }
        else
        {
            //Minion survived, not killed
            BodyFlashRed();
        }
    }

    public override bool Damage(Player.GamepadButton gamepadButton)
    {
        if (state == State.Dead)
        {
            //Already dead
            return false;
        }
        // healthButtons is non-empty whenever the state is not Dead, because emptying it sets Dead
        // and the guard above returns early. All matches any front button.
        if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All)
        {
            healthButtons.RemoveAt(0);
            if (healthButtons.Count <= 0)
            {
                //Just died
                Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Kill, GetPosition());
                state = State.Dead;
                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.UnitDied_ByPlayer, this);
            }
            else
            {
                //Have not died yet
                Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Hit, GetPosition());
                // Only a light knockback, 3, on a hit that does not kill.
                Knockback(Player.instance.GetPosition(), 3f);
            }
            UpdateVisualHealthButtons();
            BodyFlashRed();
            Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - Player.instance.GetPosition());
            return true;
        }
        else
        {
            FlashWrongHealthButton();
            Sound_Manager.PlaySound(myNameSpace.Sound.Sword_Wrong, GetPosition());
            return false;
        }
    }

    private void BreakShield()
    {

    }

    /// <summary>
    /// No-op once dead. List.Remove does nothing if the unit is not in counterList, so calling this
    /// when no attack is active is harmless.
    /// </summary>
    private void CancelAttack()
    {
        if (state == State.Dead) return;
        state = State.Chasing;
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    private void CancelAttackIfAttacking()
    {
        if (state == State.Attacking)
        {
            CancelAttack();
        }
    }

    private void Attack()
    {
        if (state == State.Dead) return;
        // The timer is rolled before the state changes, so the next attack waits a fresh random
        // interval.
        ResetAttackTimer();
        state = State.Attacking;
        transform.Find("Attacking").gameObject.SetActive(true);
        // Joining counterList pairs with the removals in Attack_Hit and CancelAttack.
        GameHandler.counterList.Add(this);
    }



}

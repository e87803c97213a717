/*
 * A simpler enemy with the same state-machine pattern. It finds a target, chases it to within
 * target size + 12, and when stopped with its timer expired it strikes once directly in Update:
 * knockback, damage, then a stun on the target. Attacking has no Update case and only ends when
 * OnAnimComplete reports that the attack animation has finished. Damage(GamepadButton) removes
 * buttons from healthButtons, while the other two Damage overloads subtract damageInfo.minion from
 * health. Dead is handled on the next Update, which releases the target and destroys the unit.
 */
using System.Collections.Generic;
using UnityEngine;

public class Enemy_Stunner : Enemy {

    private enum State {
        ForcedMovement,
        LookingForTarget,
        Chasing,
        RelocatingAroundTarget,
        Holding,

        Stunned,
        Attacking,
        Dead,
    }

    private float attackTimer;
    private float stunnedTimer;

    private ITargetable target;

    private Sprite_Tiles spriteTiles;

    private State state;
    protected override void Awake()
    {
        base.Awake();
        healthButtons = new List<Player.GamepadButton> { Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.X };
        health = 3;
        // The first attack waits 0.5 to 2 s; each later attack rolls 1 to 3 s.
        attackTimer = UnityEngine.Random.Range(0.5f, 2f);
        stunnedTimer = 0f;
        state = State.Chasing;
        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);
        transform.GetComponent<UnitAnimation_Stunner>().enemy = this;
        SetupVisualHealthButtons();
    }

    protected override void Start()
    {
        spriteTiles = new Sprite_Tiles(0, 0, 0, 0);

        unitSkeleton.Init(spriteTiles, 1);
    }

    protected override void ArrivedAtForceMoveTo(string str)
    {
        // Only MovingAwayFromBuilding ends a forced move. Any other tag leaves the unit in
        // ForcedMovement.
        switch (str)
        {
            default: break;
            case "MovingAwayFromBuilding":
                {
                    state = State.LookingForTarget;
                }
                break;
        }
    }

    public override void ForceMoveTo(Vector3 pos, string str)
    {
        base.ForceMoveTo(pos, str);
        state = State.ForcedMovement;
    }


    protected override void Update()
    {
        switch (state)
        {
            case State.ForcedMovement:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Walk);
                break;
            case State.LookingForTarget:
                {
                    if (target == null) target = FindTarget(null);
                    // The unit stays in LookingForTarget and searches again next frame.
                    if (target == null)
                    {
                        //No target found.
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
                        TryGetBetterTargetTimer(ref target);

                        Vector3 dirToTarget = target.GetPosition() - transform.position;
                        Vector3 normalDirToTarget = dirToTarget.normalized;
                        // The timer ticks while the unit walks, so it may already be expired on
                        // arrival and strike immediately.
                        attackTimer -= Time.deltaTime;
                        // With a target of size 4, the unit walks while farther than 16.
                        if (dirToTarget.magnitude > target.GetSize() + 12f)
                        {
                            //Move closer
                            visualUnit_Stopped.SetActive(false);
                            unitWalker.MoveTo(target.GetPosition(), null, null);
                            unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Stunner_Walk);
                        }
                        else
                        {
                            if (IsStopped())
                            {
                                //Can attack
                                unitAnimation.MovementDir(normalDirToTarget, myNameSpace.UnitAnimType.Stunner_Idle);
                                if (attackTimer <= 0f)
                                {
                                    // Knockback comes before the damage and the stun. damageInfo
                                    // is inherited and is not set in this class.
                                    target.Knockback(GetPosition(), 10f);
                                    unitAnimation.MovementDir(normalDirToTarget, myNameSpace.UnitAnimType.Stunner_Attack);
                                    target.Damage(this, damageInfo);
                                    target.GetStunned();
                                    attackTimer = UnityEngine.Random.Range(1f, 3f);
                                    // Update has no Attacking case, so the unit stands here until
                                    // OnAnimComplete sets Chasing.
                                    state = State.Attacking;
                                }
                            }
                            else if (TryStopMoving())
                            {
                                unitAnimation.MovementDir(normalDirToTarget, myNameSpace.UnitAnimType.Stunner_Idle);
                            }
                            else
                            {
                                // Walks to a new spot; the break skips the rest of this frame.
                                RelocateAroundTarget();
                                break;
                            }
                        }
                    }
                }
                break;
            case State.RelocatingAroundTarget:
                //Relocating
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), myNameSpace.UnitAnimType.Stunner_Walk);
                break;
            case State.Stunned:
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0f)
                {
                    StunOver();
                }
                break;
            case State.Dead:
                // Frees the attacker slot on the target before the object is destroyed.
                if (target != null) target.RemAttacker();
                DestroySelf();
                break;
        }
    }

    private void RelocateAroundTarget()
    {
        Vector3 pickWorldPosition;
        // Tries rings of radius 10 and 14 only, one fewer than the Shielder.
        if (TryRelocateAroundTarget(target, new float[] { 10f, 14f }, new int[] { 45, -45, 90, -90, 135, -135, 180 }, out pickWorldPosition))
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
            target = FindTarget(target);
            state = State.LookingForTarget;
        }
    }

    public void OnAnimComplete(myNameSpace.UnitAnimType unitAnimtype)
    {
        switch (unitAnimtype)
        {
            default: break;
            case myNameSpace.UnitAnimType.Stunner_Attack:
                if (state == State.Dead) return;
                state = State.Chasing;
                break;
        }
    }

    /// <summary>
    /// Never leaves Dead, like the shielder.
    /// </summary>
    private void StunStart()
    {
        if (state == State.Dead) return;
        unitWalker.StopMoving();
        state = State.Stunned;
        // 4 s stun, shorter than the Shielder's 6 s.
        stunnedTimer = 4f;
        transform.Find("Stunned").gameObject.SetActive(true);
        unitAnimation.PlayAnim(myNameSpace.UnitAnimType.Stunner_Idle);
    }
    private void StunOver()
    {
        // Only reached from the Stunned case in Update.
        state = State.Chasing;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    public override void GetStunned()
    {
        StunStart();
    }

    public override void GetCountered()
    {
        // Pushed 20 units straight away from the player by setting transform.position directly. If
        // the player stands at the same spot, the normalized direction is zero and the unit does
        // not move.
        Vector3 dir = Player.instance.transform.position - transform.position;
        transform.position += -dir.normalized * 20f;
        StunStart();
    }

    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo)
    {
        // Uses the Damage_Info field named minion. There is no blood, sound or event here.
        int _damage = damageInfo.minion;

        health -= _damage;
        if (health <= 0)
        {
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
        int _damage = damageInfo.minion;

        health -= _damage;
        if (health <= 0)
        {
            state = State.Dead;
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
        // A match removes one button. There is no sound, knockback or flash on a hit, and a wrong
        // button just returns false.
        if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All)
        {
            healthButtons.RemoveAt(0);
            if (healthButtons.Count <= 0)
            {
                //Just died
                state = State.Dead;
            }
            UpdateVisualHealthButtons();
            return true;
        }
        else
        {
            return false;
        }
    }
    
}

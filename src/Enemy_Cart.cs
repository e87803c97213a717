/*
 * Moves a slow cart enemy toward a capture point and removes it when it gets there or when its
 * health runs out. While delivering, Update calls unitWalker.MoveTo every frame with
 * ArrivedAtEndOfLane as the arrival callback, which sets Dead; the Dead case then releases any
 * target and destroys the unit. Forced moves and 4 s stuns interrupt delivery, and the cart
 * returns to it afterwards. It can be worn down by numeric damage or by a six-button X X Y Y X X
 * combo.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeMonkey.Utils;
using myNameSpace;

public class Enemy_Cart : Enemy {
    private enum State {
        ForcedMovement,
        DeliveringPayload,
        Stunned,
        Dead,
    }

    private float attackTimer;
    private float stunnedTimer;

    /// <summary>
    /// Must be set through DeliverToCapturePoint before the first Update, because Awake starts in
    /// DeliveringPayload and that case reads capturePoint.pos.
    /// </summary>
    public CapturePoint capturePoint;
    public Building_Mine fromMine;

    public ITargetable target;
    private State state;


    protected override void Awake() {
        base.Awake();
        health = 6;
        healthButtons = new List<Player.GamepadButton>() { Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X, };

        attackTimer = Random.Range(.5f, 2f);
        stunnedTimer = 0f;
        state = State.DeliveringPayload;
        transform.Find("Attacking").gameObject.SetActive(false);
        transform.Find("Stunned").gameObject.SetActive(false);
        transform.GetComponent<UnitAnimation_Cart>().enemy = this;
        SetupVisualHealthButtons();

        unitWalker.SetSpeed(16f);
    }


    private void ArrivedAtEndOfLane() {
        state = State.Dead;
    }


    protected override void ArrivedAtForceMoveTo(string str) {
        switch (str) {
            case "MovingAwayFromBuilding":
                state = State.DeliveringPayload;
                break;
        }
    }

    public override void ForceMoveTo(Vector3 pos, string str) {
        base.ForceMoveTo(pos, str);
        state = State.ForcedMovement;
    }


    public void DeliverToCapturePoint(CapturePoint capturePoint, Building_Mine fromMine) {
        this.capturePoint = capturePoint;
        this.fromMine = fromMine;
    }


    /// <summary>
    /// Does not call base.Update. Because MoveTo is re-issued on every delivering frame, no
    /// separate restart is needed after a stun or a forced move ends.
    /// </summary>
    protected override void Update() {
        switch (state) {
            case State.ForcedMovement:
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
                break;

            case State.DeliveringPayload:
                unitWalker.MoveTo(capturePoint.pos, ArrivedAtEndOfLane);
                unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
                break;
            case State.Stunned:
                stunnedTimer -= Time.deltaTime;
                if (stunnedTimer <= 0f) {
                    StunOver();
                }
                break;

            // Reached on arrival as well as on death, so a cart that finishes its lane is removed
            // the same way as a killed one.
            case State.Dead:
                if (target != null) target.RemAttacker();
                DestroySelf();
                break;

        }

    }




    public void OnAnimComplete(UnitAnimType unitAnimtype) {
        switch (unitAnimtype) {
            case UnitAnimType.Minion_Attack:
                break;
        }
    }


    public void Attack_Hit() {
        if (target != null) {
            target.Damage(this, damageInfo);
        }
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    /// <summary>
    /// Stops the walker and holds the idle animation for 4 s; StunOver then resumes delivery.
    /// </summary>
    private void StunStart() {
        unitWalker.StopMoving();
        state = State.Stunned;
        stunnedTimer = 4f;
        unitAnimation.PlayAnim(UnitAnimType.Idle);
        transform.Find("Stunned").gameObject.SetActive(true);
    }

    private void StunOver() {
        state = State.DeliveringPayload;
        transform.Find("Stunned").gameObject.SetActive(false);
    }

    public override void GetStunned() {

        CancelAttackIfAttacking();
        StunStart();
    }

    /// <summary>
    /// Shifts the cart 20 units directly away from the player by editing its position rather than
    /// using the walker, then stuns it.
    /// </summary>
    public override void GetCountered() {
        Vector3 diff = Player.instance.GetPosition() - transform.position;
        transform.position += -diff.normalized * 20f;
        StunStart();
    }




    /// <summary>
    /// Object_Arrow hits deal one extra point. With a minion value of 2, for example, an arrow
    /// deals 3, so two arrows end the starting 6 health.
    /// </summary>
    public override void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
        CancelAttackIfAttacking();
        int dmg = damageInfo.minion;
        if (attackerObject is Object_Arrow) dmg += 1;

        health -= dmg;
        if (health <= 0) {
            // DEAD
            state = State.Dead;
        } else {
            BodyFlashRed();
        }

    }

    public override void Damage(ITargetable attacker, Damage_Info damageInfo) {
        int dmg = damageInfo.minion;
        health -= dmg;
        if (health <= 0) {
            // DEAD
            state = State.Dead;
        } else {
            BodyFlashRed();
        }

    }

    /// <summary>
    /// Each correct press removes the front button of the sequence, and the sixth correct press
    /// kills the cart. A wrong button returns false with no other effect.
    /// </summary>
    public override bool Damage(Player.GamepadButton gamepadButton) {
        //states that cant be hit
        if (state == State.Dead)
            return false;

        
        
        if (healthButtons[0] == gamepadButton || gamepadButton == Player.GamepadButton.All) {
            healthButtons.RemoveAt(0);
            if (healthButtons.Count <= 0) {
                //DEAD
                state = State.Dead;
            }

            UpdateVisualHealthButtons();
            return true;
        } else {
            //wrong key
            return false;
        }
    }

    private void CancelAttack() {
        state = State.DeliveringPayload;
        transform.Find("Attacking").gameObject.SetActive(false);
        GameHandler.counterList.Remove(this);
    }

    private void CancelAttackIfAttacking() {
        if (state == State.DeliveringPayload) {
            CancelAttack();

        }
    }

    void Attack() {
        attackTimer = Random.Range(.5f, 2f);
        state = State.DeliveringPayload;
        transform.Find("Attacking").gameObject.SetActive(true);
        GameHandler.counterList.Add(this);
    }


    /// <summary>
    /// A null target counts as dead.
    /// </summary>
    private bool IsTargetDead() {
        return target == null || target.IsDead();
    }
}

/*
 * Steers one enemy squad between capture points. On each Time_Tick_10 event it checks whether at
 * least 80% of the squad's units have arrived and, depending on the current behaviour, asks its
 * EnemyAI for a new order. A CapturePointTaken event for the point it is heading to forces a new
 * order at once. ActivateSquadAIOrder stores the order, adopts its behaviour and sends the squad
 * to the point's position.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemySquadAI {

    public enum Behaviour {
        Patrol,
        Defend,
        Attack,
        Follow_Hero,
    }

    /// <summary>
    /// Every constructed instance is added here, so Init_Static must run before the first
    /// constructor.
    /// </summary>
    public static List<EnemySquadAI> instanceList;
    public Squad squad;
    private EnemyAI enemyAI;
    private Behaviour behaviour;
    private EnemyAI.SquadAIOrder activeSquadAIOrder;

    public EnemySquadAI(EnemyAI enemyAI, Squad squad, Behaviour behaviour = Behaviour.Patrol) {
        instanceList.Add(this);
        this.enemyAI = enemyAI;
        this.squad = squad;
        this.behaviour = behaviour;

        Event_Speaker.Add_Listener(Event_Callback, "EnemySquadAI");
    }

    public static void Init_Static() {
        instanceList = new List<EnemySquadAI>();
    }

    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch (trigger) {
            case myNameSpace.Event_Trigger.Time_Tick_10:
                float unitRatioAtPosition = squad.GetUnitRatioAtPosition();
                if (unitRatioAtPosition >= 0.8f) {
                    // 80% of squad is in position
                    switch (behaviour) {
                        // Patrol asks for a new order every time the squad arrives; Follow_Hero
                        // has no case and keeps its current target.
                        case Behaviour.Patrol:
                            ActivateSquadAIOrder(enemyAI.SquadRequestOrder(this));
                            break;
                        case Behaviour.Defend:
                            // Check if Capture Point is being taken and needs defending
                            if (activeSquadAIOrder.capturePoint == null || !activeSquadAIOrder.capturePoint.NeedsDefending()) {
                                // Doesn't need defending
                                ActivateSquadAIOrder(enemyAI.SquadRequestOrder(this));
                            }
                            break;
                        case Behaviour.Attack:
                            // Check if Capture Point is no longer an enemy
                            if (activeSquadAIOrder.capturePoint == null || activeSquadAIOrder.capturePoint.IsEnemy() == IsEnemy()) {
                                ActivateSquadAIOrder(enemyAI.SquadRequestOrder(this));
                            }
                            break;
                    }
                }
                break;
            case myNameSpace.Event_Trigger.CapturePointTaken:
                CapturePoint capturePoint = (CapturePoint)obj;
                // Until an order is activated, the stored order's capturePoint is null, so this
                // matches only once the squad has a target.
                if (capturePoint == activeSquadAIOrder.capturePoint) {
                    ActivateSquadAIOrder(enemyAI.SquadRequestOrder(this));
                }
                break;
        }
    }

    public bool IsEnemy() {
        return squad.IsEnemy();
    }

    public Vector3 GetMoveTo() {
        return squad.GetMoveTo();
    }

    private void ActivateSquadAIOrder(EnemyAI.SquadAIOrder squadAIOrder) {
        // Activate given Squad AI Order
        activeSquadAIOrder = squadAIOrder;

        this.behaviour = squadAIOrder.behaviour;
        // The order's capturePoint must not be null here; EnemyAI.SquadRequestOrder picks one from
        // the headquarters' capture point list.
        squad.SetMoveTo(squadAIOrder.capturePoint.pos);
    }
    
}

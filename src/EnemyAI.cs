using System;
using UnityEngine;

/// <summary>
/// Hands out orders to enemy squads for one Headquarters.
/// </summary>
public class EnemyAI {

    public struct SquadAIOrder {
        public EnemySquadAI.Behaviour behaviour;
        public CapturePoint capturePoint;
    }


    public Headquarters headquarters;

    public EnemyAI(Headquarters headquarters) {
        this.headquarters = headquarters;
        // The headquarters' attack squad takes its orders from this AI.
        if (headquarters.attackSquad != null) new EnemySquadAI(this, headquarters.attackSquad);
        Event_Speaker.Add_Listener(Event_Callback, "EnemyAI");
    }

    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch (trigger) {
            case myNameSpace.Event_Trigger.Time_Tick_10: break;
        }
    }

    public SquadAIOrder SquadRequestOrder(EnemySquadAI enemySquadAI) {
        // Squad has reached its order, what should it do next
        SquadAIOrder squadAIOrder = new SquadAIOrder();

        // Patrol around a random Capture Point of the Headquarters
        squadAIOrder.behaviour = EnemySquadAI.Behaviour.Patrol;
        // Fails if the headquarters has no capture points, as Range(0, 0) gives 0.
        squadAIOrder.capturePoint = headquarters.GetCapturePointList()[UnityEngine.Random.Range(0, headquarters.GetCapturePointList().Count)];
        return squadAIOrder;
    }
    
}

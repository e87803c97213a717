using myNameSpace;

/// <summary>
/// The enemy minion's animations: the sword hits and the stun rock leaves the hand on their frames.
/// </summary>
public class UnitAnimation_Minion : UnitAnimation_Base {

	public Enemy_Minion enemy;

	protected override void OnAnimTrigger(UnitAnimType unitAnimType, int index) {
		switch (unitAnimType) {
		case UnitAnimType.Minion_Attack: enemy.Attack_Hit(); break;
		case UnitAnimType.Minion_Skill_StunRock: enemy.Trigger_Skill_StunRock(); break;
		}
	}

	protected override void OnAnimComplete(UnitAnimType unitAnimType) {
		enemy.OnAnimComplete(unitAnimType);
	}
}

using myNameSpace;

/// <summary>
/// The enemy shielder's animations: the weapon hits, and the charge starts and stops, on their frames.
/// </summary>
public class UnitAnimation_Shielder : UnitAnimation_Base {

	public Enemy_Shielder enemy;

	protected override void OnAnimTrigger(UnitAnimType unitAnimType, int index) {
		switch (unitAnimType) {
		case UnitAnimType.Shielder_Attack: enemy.Attack_Hit(); break;
		case UnitAnimType.Shielder_Skill_Charge:
			if (index == 0) enemy.Trigger_Skill_Charge_Start();
			else enemy.Trigger_Skill_Charge_Stop();
			break;
		}
	}

	protected override void OnAnimComplete(UnitAnimType unitAnimType) {
		enemy.OnAnimComplete(unitAnimType);
	}
}

using myNameSpace;

/// <summary>
/// The friendly minion's animations: the sword hits on its frame.
/// </summary>
public class UnitAnimation_FMinion : UnitAnimation_Base {

	public Friendly_Minion enemy;

	protected override void OnAnimTrigger(UnitAnimType unitAnimType, int index) {
		if (unitAnimType == UnitAnimType.Minion_Attack) enemy.Attack_Hit();
	}

	protected override void OnAnimComplete(UnitAnimType unitAnimType) {
		enemy.OnAnimComplete(unitAnimType);
	}
}

using myNameSpace;

/// <summary>
/// The friendly shielder's animations: the weapon hits on its frame.
/// </summary>
public class UnitAnimation_FShielder : UnitAnimation_Base {

	public Friendly_Shielder enemy;

	protected override void OnAnimTrigger(UnitAnimType unitAnimType, int index) {
		if (unitAnimType == UnitAnimType.Shielder_Attack) enemy.Attack_Hit();
	}

	protected override void OnAnimComplete(UnitAnimType unitAnimType) {
		enemy.OnAnimComplete(unitAnimType);
	}
}

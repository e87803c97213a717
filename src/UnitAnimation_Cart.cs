using myNameSpace;

/// <summary>
/// The cart's animations.
/// </summary>
public class UnitAnimation_Cart : UnitAnimation_Base {

	public Enemy_Cart enemy;

	protected override void OnAnimTrigger(UnitAnimType unitAnimType, int index) {
		// Only the Minion_Attack trigger lands the hit; the index and other triggers are ignored.
		if (unitAnimType == UnitAnimType.Minion_Attack) enemy.Attack_Hit();
	}

	protected override void OnAnimComplete(UnitAnimType unitAnimType) {
		enemy.OnAnimComplete(unitAnimType);
	}
}

using myNameSpace;

/// <summary>
/// The archer's animations: the arrow is released on its frame.
/// </summary>
public class UnitAnimation_Arrow : UnitAnimation_Base {

	public Enemy_Arrow enemy;

	protected override void OnAnimTrigger(UnitAnimType unitAnimType, int index) {
		if (unitAnimType == UnitAnimType.Arrow_Attack) enemy.FireArrow();
	}

	protected override void OnAnimComplete(UnitAnimType unitAnimType) {
		enemy.OnAnimComplete(unitAnimType);
	}
}

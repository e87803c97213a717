using myNameSpace;

/// <summary>
/// The stunner's animations: its strike lands at once, so only the end of the swing is reported.
/// </summary>
public class UnitAnimation_Stunner : UnitAnimation_Base {

	public Enemy_Stunner enemy;

	protected override void OnAnimComplete(UnitAnimType unitAnimType) {
		enemy.OnAnimComplete(unitAnimType);
	}
}

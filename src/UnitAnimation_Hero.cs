using System;
using myNameSpace;

/// <summary>
/// The animation of a knight in battle. The knight and its actions (Hero_Action) listen for the
/// trigger frames and the end of the one-shot animations they play.
/// </summary>
public class UnitAnimation_Hero : UnitAnimation_Base {

	public Action<UnitAnimType, int> onAnimTrigger;
	public Action<UnitAnimType> onAnimComplete;

	protected override void OnAnimTrigger(UnitAnimType unitAnimType, int index) {
		if (onAnimTrigger != null) onAnimTrigger(unitAnimType, index);
	}

	protected override void OnAnimComplete(UnitAnimType unitAnimType) {
		if (onAnimComplete != null) onAnimComplete(unitAnimType);
	}
}

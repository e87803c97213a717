/// <summary>
/// A knight's skill being performed in battle, made from its Hero_ActionInfo.
/// </summary>
public class Hero_Action {

	public Hero_ActionInfo actionInfo;

	public static Hero_Action Spawn(Hero_ActionInfo actionInfo, Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) {
		// No battle scene is in the build yet, so nothing can perform an action: none is spawned (callers accept null).
		return null;
	}
}

/// <summary>
/// The animation of a knight in battle; the battle fills it in.
/// </summary>
public class UnitAnimation_Hero {
}

/// <summary>
/// Anything in a battle that can be aimed at and hit; the battle fills it in.
/// </summary>
public interface ITargetable {
}

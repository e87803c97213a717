/// <summary>
/// The flag of the node's owner, on every battle map.
/// </summary>
public class Building_Flag : Building {
}

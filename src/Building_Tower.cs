/// <summary>
/// A watchtower of an outpost or castle.
/// </summary>
public class Building_Tower : Building {
}

/// <summary>
/// A mine whose carts (Enemy_Cart) haul to a capture point. The battle maps of this build place none.
/// </summary>
public class Building_Mine : Building {
}

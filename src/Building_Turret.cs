using System.Collections.Generic;

/// <summary>
/// A turret building (prefab pfBuilding_Turret). The battle maps of this build place none.
/// </summary>
public class Building_Turret : Building {

	private static List<Building_Turret> turretList;

	public static new void Init_Static() {
		turretList = new List<Building_Turret>();
	}

	protected override void Awake() {
		base.Awake();
		turretList.Add(this);
	}
}

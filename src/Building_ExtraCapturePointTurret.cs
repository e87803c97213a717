using System.Collections.Generic;

/// <summary>
/// The turret guarding an extra capture point. The battle maps of this build place none.
/// </summary>
public class Building_ExtraCapturePointTurret : Building {

	private static List<Building_ExtraCapturePointTurret> turretList;

	public static new void Init_Static() {
		turretList = new List<Building_ExtraCapturePointTurret>();
	}

	protected override void Awake() {
		base.Awake();
		turretList.Add(this);
	}
}

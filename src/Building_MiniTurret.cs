using System.Collections.Generic;

/// <summary>
/// A small turret whose shots (Object_MiniTurretProjectile) deal its damageInfo. The battle maps of
/// this build place none.
/// </summary>
public class Building_MiniTurret : Building {

	private static List<Building_MiniTurret> miniTurretList;

	public static new void Init_Static() {
		miniTurretList = new List<Building_MiniTurret>();
	}

	public Damage_Info damageInfo = new Damage_Info();

	protected override void Awake() {
		base.Awake();
		miniTurretList.Add(this);
	}
}

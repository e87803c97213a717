using System.Collections.Generic;

/// <summary>
/// A resources building (prefab pfBuilding_Resources). The battle maps of this build place none.
/// </summary>
public class Building_Resources : Building {

	private static List<Building_Resources> resourcesList;

	public static new void Init_Static() {
		resourcesList = new List<Building_Resources>();
	}

	protected override void Awake() {
		base.Awake();
		resourcesList.Add(this);
	}
}

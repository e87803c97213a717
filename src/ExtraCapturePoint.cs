using System.Collections.Generic;

/// <summary>
/// A capture point outside the map's chain, guarded by ExtraCapturePointDefender units and a turret.
/// The battle maps of this build place none.
/// </summary>
public class ExtraCapturePoint {

	public static List<ExtraCapturePoint> instanceList;

	public static void Init_Static() {
		instanceList = new List<ExtraCapturePoint>();
	}
}

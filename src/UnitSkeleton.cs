using UnityEngine;

/// <summary>
/// The animated body of a unit, drawn from sprite sheet tiles.
/// </summary>
public class UnitSkeleton : MonoBehaviour {

	private static bool isInit = false;

	public static void Init_Static() {
		isInit = true;
	}
}

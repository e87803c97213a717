using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A turret building's shot, as the shielders that deflect it see it. No turret in this build fires,
/// so the list stays empty.
/// </summary>
public class Object_TurretProjectile : MonoBehaviour {

	public static List<Object_TurretProjectile> instanceList;

	public static void Init_Static() {
		instanceList = new List<Object_TurretProjectile>();
	}

	private bool fromEnemy;
	private bool countered;

	public bool IsFromEnemy() {
		return fromEnemy;
	}

	public bool CanBeCountered() {
		return !countered;
	}

	public void GetCountered() {
		countered = true;
	}

	public Vector3 GetPosition() {
		return transform.position;
	}
}

using UnityEngine;

/// <summary>
/// A tent of an outpost or castle.
/// </summary>
public class Building_Tent : Building {

	/// <summary>
	/// Facing right mirrors the tent.
	/// </summary>
	public void SetDirRight(bool dirRight) {
		Vector3 scale = transform.localScale;
		scale.x = dirRight ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
		transform.localScale = scale;
	}
}

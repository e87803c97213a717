using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A trebuchet's rock: it drops onto its target point in FALL_TIME seconds and hits every unit of the
/// other side within RADIUS, and the player when it is an enemy rock, shaking the camera.
/// </summary>
public class Object_TrebuchetRock : MonoBehaviour, ITargetableObject {

	private const float FALL_TIME = 1.5f;
	private const float FALL_HEIGHT = 150f;
	private const float RADIUS = 20f;

	public static List<Object_TrebuchetRock> instanceList;

	public static void Init_Static() {
		instanceList = new List<Object_TrebuchetRock>();
	}

	/// <summary>
	/// Init_Static must run first, or Setup adds to a null instanceList.
	/// </summary>
	public static void Spawn(Vector3 targetPosition, bool isEnemy) {
		GameObject rock = new GameObject("TrebuchetRock", typeof(SpriteRenderer));
		rock.GetComponent<SpriteRenderer>().sortingOrder = 20000;
		rock.AddComponent<Object_TrebuchetRock>().Setup(targetPosition, isEnemy);
	}

	private Vector3 targetPosition;
	private bool isEnemy;
	private Damage_Info damageInfo;
	private float timer;

	private void Setup(Vector3 targetPosition, bool isEnemy) {
		this.targetPosition = targetPosition;
		this.isEnemy = isEnemy;
		damageInfo = new Damage_Info(3, 3, 3, 3, 3, 3);
		timer = FALL_TIME;
		transform.position = targetPosition + new Vector3(0, FALL_HEIGHT);
		instanceList.Add(this);
	}

	private void Update() {
		timer -= Time.deltaTime;
		// Height falls linearly to zero: with FALL_TIME 1.5 and FALL_HEIGHT 150, after 0.75 s the
		// rock sits 75 above the target. Max(0) keeps it from going below once timer passes zero.
		transform.position = targetPosition + new Vector3(0, FALL_HEIGHT * Mathf.Max(0f, timer) / FALL_TIME);
		if (timer > 0f) return;

		foreach (ITargetable target in Unit.GetUnitsInsideAoeArea(targetPosition, RADIUS, !isEnemy)) {
			target.Damage(this, damageInfo);
		}
		if (isEnemy && !Player.instance.IsDead() && Vector3.Distance(targetPosition, Player.instance.GetPosition()) < RADIUS) {
			Player.instance.Damage(this, damageInfo);
		}
		GameHandler.ShakeCamera(2f, .2f);
		// Leaves instanceList before Destroy, so the list never holds a destroyed rock.
		instanceList.Remove(this);
		Destroy(gameObject);
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	public bool IsFromEnemy() {
		return isEnemy;
	}

	public bool IsFromPlayer() {
		return false;
	}
}

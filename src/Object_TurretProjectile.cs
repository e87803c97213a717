using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Straight shot from a turret building that hits the player or the first opposing unit; like the
/// mini turret's shot it flies over walls and can be deflected while fired by the enemy.
/// </summary>
public class Object_TurretProjectile : MonoBehaviour, ICounterable, ITargetableObject {

	public static List<Object_TurretProjectile> instanceList;

	public static void Init_Static() {
		instanceList = new List<Object_TurretProjectile>();
	}

	private enum State {
		Flying,
		Countered,
	}

	private Vector3 aimVector;
	private ITargetable from;
	private Damage_Info damageInfo;
	private float distanceTravelled;
	private State state;
	private float counteredTimer;
	private Vector3 counteredEuler;
	private Vector3 counteredScale;
	private float speed = 100f;

	/// <summary>
	/// With leadTarget it aims where the target will be when the shot gets there.
	/// </summary>
	public void Setup(ITargetable from, ITargetable target, Damage_Info damageInfo, bool leadTarget) {
		this.from = from;
		this.damageInfo = damageInfo;
		state = State.Flying;

		Vector3 aimPosition = target.GetPosition();
		if (leadTarget) {
			float timeTakenToReachTarget = Vector3.Distance(target.GetPosition(), from.GetPosition()) / speed;
			aimPosition += target.GetMoveVector() * target.GetMoveSpeed() * timeTakenToReachTarget;
		}
		aimVector = (aimPosition - from.GetPosition()).normalized;

		// Starts 5 units out so it does not start within hit range of the turret.
		transform.position = from.GetPosition() + aimVector * 5f;
		transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(aimVector.y, aimVector.x) * Mathf.Rad2Deg);
		transform.Find("Counterable").gameObject.SetActive(false);

		instanceList.Add(this);
		if (from.IsEnemy()) {
			GameHandler.counterList.Add(this);
		}
	}

	private void Update() {
		switch (state) {
		case State.Flying:
			float moveSpeed = speed * Time.deltaTime;
			transform.position += aimVector * moveSpeed;
			distanceTravelled += moveSpeed;

			if (distanceTravelled >= 300f) {
				DestroySelf();
				return;
			}
			if (from.IsEnemy() && Player.instance.CanBeTargeted()) {
				float distance = Vector3.Distance(transform.position, Player.instance.GetPosition());
				if (distance < 5f) {
					Player.instance.Damage(this, damageInfo);
					DestroySelf();
					return;
				}
				transform.Find("Counterable").gameObject.SetActive(distance < GetMaxCounterDistance());
			}
			foreach (ITargetable unit in from.IsEnemy() ? Unit.friendlyList : Unit.enemyList) {
				if (Vector3.Distance(transform.position, unit.GetPosition()) < 5f) {
					unit.Damage(this, damageInfo);
					DestroySelf();
					return;
				}
			}
			break;
		case State.Countered:
			// Deflected shots drift back spinning and shrinking for 1 second.
			transform.position += aimVector * 20f * Time.deltaTime;
			counteredEuler.z += 1080f * Time.deltaTime;
			transform.localEulerAngles = counteredEuler;
			counteredScale -= counteredScale * Time.deltaTime;
			transform.localScale = counteredScale;
			counteredTimer += Time.deltaTime;
			if (counteredTimer >= 1f) {
				DestroySelf();
			}
			break;
		}
	}

	private void DestroySelf() {
		instanceList.Remove(this);
		GameHandler.counterList.Remove(this);
		Destroy(gameObject);
	}

	public bool IsDead() {
		return false;
	}

	public bool CanBeCountered() {
		return state != State.Countered;
	}

	public void GetCountered() {
		state = State.Countered;
		aimVector *= -1;
		counteredEuler = transform.localEulerAngles;
		counteredScale = transform.localScale;
		GameHandler.counterList.Remove(this);
		transform.Find("Counterable").gameObject.SetActive(false);
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	public float GetMaxCounterDistance() {
		return 40f;
	}

	public int GetCounterPriority() {
		return 25;
	}

	public bool IsEnemy() {
		return from.IsEnemy();
	}

	public bool IsFromEnemy() {
		return from.IsEnemy();
	}

	public bool IsFromPlayer() {
		return false;
	}

	public static void Spawn(ITargetable from, ITargetable target, Damage_Info damageInfo, bool leadTarget) {
		Transform projectile = Instantiate(GameHandler.pfObject_TurretProjectile);
		projectile.GetComponent<Object_TurretProjectile>().Setup(from, target, damageInfo, leadTarget);
	}
}

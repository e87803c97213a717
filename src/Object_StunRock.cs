using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A rock an enemy minion throws over walls at the spot its target stood on; it stuns the target if
/// the target is still within reach where the rock lands.
/// </summary>
public class Object_StunRock : MonoBehaviour {

	public static List<Object_StunRock> instanceList;

	public static void Init_Static() {
		instanceList = new List<Object_StunRock>();
	}

	private const float SPEED = 110f;
	private const float HIT_RADIUS = 8f;

	private ITargetable target;
	private Vector3 targetPosition;

	public static void Spawn(Unit from, ITargetable target) {
		Instantiate(GameHandler.pfObject_StunRock).GetComponent<Object_StunRock>().Setup(from, target);
	}

	private void Setup(Unit from, ITargetable target) {
		this.target = target;
		targetPosition = target.GetPosition();
		transform.position = from.GetPosition();
		instanceList.Add(this);
	}

	private void Update() {
		transform.position = Vector3.MoveTowards(transform.position, targetPosition, SPEED * Time.deltaTime);
		transform.localEulerAngles += new Vector3(0, 0, 720f * Time.deltaTime);

		if (Vector3.Distance(transform.position, targetPosition) < .1f) {
			if (!target.IsDead() && Vector3.Distance(transform.position, target.GetPosition()) < HIT_RADIUS) {
				target.GetStunned();
			}
			instanceList.Remove(this);
			Destroy(gameObject);
		}
	}
}

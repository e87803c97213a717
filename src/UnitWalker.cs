using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Walks its unit along A* paths from AstarPath.active at a set speed. Arrival (and failure) callbacks
/// run from Update, never inside a MoveTo call, so a caller can change its state right after asking.
/// </summary>
public class UnitWalker : MonoBehaviour {

	/// <summary>
	/// MoveToTestDistance asks for a new path only once the goal has moved this far.
	/// </summary>
	private const float TEST_DISTANCE = 5f;

	private float speed = 30f;
	private List<Vector3> path;
	private bool hasGoal;
	private Vector3 goal;
	private bool pathFailed;
	private Action onArrive;
	private Action onFail;
	private Vector3 lastMoveDir = new Vector3(0, -1);

	public void SetSpeed(float speed) {
		this.speed = speed;
	}

	public float GetSpeed() {
		return speed;
	}

	public bool IsMoving() {
		return path != null;
	}

	/// <summary>
	/// The direction of the last step taken; down before the first.
	/// </summary>
	public Vector3 GetLastMoveDir() {
		return lastMoveDir;
	}

	/// <summary>
	/// Walks to pos, calling onArrive there or onFail if no way leads there. Asked again with the
	/// same goal while walking, it only takes the new callbacks.
	/// </summary>
	public void MoveTo(Vector3 pos, Action onArrive = null, Action onFail = null) {
		MoveToIfMoved(pos, 0f, onArrive, onFail);
	}

	/// <summary>
	/// As MoveTo, but keeps the current path until the goal has moved more than TEST_DISTANCE; for
	/// chasing a target every frame.
	/// </summary>
	public void MoveToTestDistance(Vector3 pos, Action onArrive = null, Action onFail = null) {
		MoveToIfMoved(pos, TEST_DISTANCE, onArrive, onFail);
	}

	private void MoveToIfMoved(Vector3 pos, float distance, Action onArrive, Action onFail) {
		if (hasGoal && (IsMoving() || pathFailed) && Vector3.Distance(pos, goal) <= distance + .01f) {
			this.onArrive = onArrive;
			this.onFail = onFail;
			return;
		}
		MoveToImmediate(pos, onArrive, onFail);
	}

	/// <summary>
	/// Finds a new path to pos now.
	/// </summary>
	public void MoveToImmediate(Vector3 pos, Action onArrive, Action onFail = null) {
		hasGoal = true;
		goal = pos;
		this.onArrive = onArrive;
		this.onFail = onFail;
		path = AstarPath.active.astarData.gridGraph.FindPath(transform.position, pos);
		pathFailed = path == null;
	}

	public void StopMoving() {
		path = null;
		hasGoal = false;
		pathFailed = false;
		onArrive = null;
		onFail = null;
	}

	private void Update() {
		if (pathFailed && onFail != null) {
			Action fail = onFail;
			onFail = null;
			onArrive = null;
			fail();
		}
		if (path == null) return;

		Vector3 position = transform.position;
		float distance = speed * Time.deltaTime;
		while (path.Count > 0 && distance > 0f) {
			Vector3 next = path[0];
			next.z = position.z;
			Vector3 toNext = next - position;
			float toNextDistance = toNext.magnitude;
			if (toNextDistance > .0001f) lastMoveDir = toNext / toNextDistance;
			if (toNextDistance > distance) {
				position += lastMoveDir * distance;
				distance = 0f;
			} else {
				position = next;
				distance -= toNextDistance;
				path.RemoveAt(0);
			}
		}
		transform.position = position;

		if (path.Count == 0) {
			path = null;
			Action arrive = onArrive;
			onArrive = null;
			onFail = null;
			if (arrive != null) arrive();
		}
	}
}

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Arrows on the screen that point at objectives: each sits where its target is seen, kept inside the screen
/// edge when the target is off screen, and turned towards it. An arrow goes when its removeWhen is true, or
/// with RemoveArrows of its group.
/// </summary>
public class Window_ObjectiveArrow : MonoBehaviour {

	private const float EdgeMargin = 40f;

	private class Arrow {
		public Transform transform;
		public Func<Vector3> getTarget;
		public Func<bool> removeWhen;
		public string group;
	}

	private static Window_ObjectiveArrow instance;
	private static List<Arrow> arrowList;

	public Transform pfArrow;

	public static void Init_Static() {
		arrowList = new List<Arrow>();
	}

	private void Awake() {
		instance = this;
	}

	public static void SpawnArrow(Func<Vector3> getTarget, Func<bool> removeWhen, string group) {
		Transform arrowTransform = Instantiate(instance.pfArrow);
		arrowTransform.SetParent(instance.transform, false);
		Arrow arrow = new Arrow { transform = arrowTransform, getTarget = getTarget, removeWhen = removeWhen, group = group };
		arrowList.Add(arrow);
		instance.PlaceArrow(arrow);
	}

	public static void RemoveArrows(string group) {
		foreach (Arrow arrow in arrowList.ToArray()) {
			if (arrow.group == group) RemoveArrow(arrow);
		}
	}

	private static void RemoveArrow(Arrow arrow) {
		arrowList.Remove(arrow);
		Destroy(arrow.transform.gameObject);
	}

	private void LateUpdate() {
		foreach (Arrow arrow in arrowList.ToArray()) {
			if (arrow.removeWhen()) {
				RemoveArrow(arrow);
			} else {
				PlaceArrow(arrow);
			}
		}
	}

	/// <summary>
	/// The window is centred on the screen and one of its units is one screen pixel.
	/// </summary>
	private void PlaceArrow(Arrow arrow) {
		Camera camera = Camera.main;
		float pixelsPerUnit = (Screen.height / 2f) / camera.orthographicSize;
		Vector3 dir = arrow.getTarget() - camera.transform.position;
		dir.z = 0f;
		float halfWidth = Screen.width / 2f - EdgeMargin;
		float halfHeight = Screen.height / 2f - EdgeMargin;
		Vector3 pos = dir * pixelsPerUnit;
		pos.x = Mathf.Clamp(pos.x, -halfWidth, halfWidth);
		pos.y = Mathf.Clamp(pos.y, -halfHeight, halfHeight);
		arrow.transform.localPosition = pos;
		arrow.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
	}
}

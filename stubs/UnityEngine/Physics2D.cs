// Stand-in for the Unity engine's 2D physics (not rebuilt): real geometry over the enabled box
// colliders of active objects, with layers and masks, for the raycasts and overlaps the game
// calls. Boxes are axis-aligned; scale applies, rotation does not.
using System.Collections.Generic;

namespace UnityEngine {

	public abstract class Collider2D : Behaviour {
		public Vector2 offset;
		internal Vector2 Center { get { return (Vector2)transform.position + Vector2.Scale2(offset, transform.lossyScale); } }
		/// <summary>Distance along the ray to the first contact, or -1.</summary>
		internal abstract float Cast(Vector2 origin, Vector2 direction, float distance);
		internal abstract bool OverlapsCircle(Vector2 point, float radius);
	}

	public class BoxCollider2D : Collider2D {
		public Vector2 size = Vector2.one;

		private void Bounds(out Vector2 min, out Vector2 max) {
			Vector3 s = transform.lossyScale;
			Vector2 half = new Vector2(Mathf.Abs(size.x * s.x) / 2, Mathf.Abs(size.y * s.y) / 2);
			min = Center - half;
			max = Center + half;
		}

		internal override float Cast(Vector2 origin, Vector2 direction, float distance) {
			Vector2 min, max;
			Bounds(out min, out max);
			float tMin = 0f, tMax = distance;
			for (int axis = 0; axis < 2; axis++) {
				float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? direction.x : direction.y;
				float lo = axis == 0 ? min.x : min.y, hi = axis == 0 ? max.x : max.y;
				if (Mathf.Abs(d) < 1e-8f) {
					if (o < lo || o > hi) return -1f;
				} else {
					float t1 = (lo - o) / d, t2 = (hi - o) / d;
					if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
					tMin = Mathf.Max(tMin, t1);
					tMax = Mathf.Min(tMax, t2);
					if (tMin > tMax) return -1f;
				}
			}
			return tMin;
		}

		internal override bool OverlapsCircle(Vector2 point, float radius) {
			Vector2 min, max;
			Bounds(out min, out max);
			Vector2 closest = new Vector2(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y));
			return (closest - point).sqrMagnitude <= radius * radius;
		}
	}

	public struct RaycastHit2D {
		public Collider2D collider;
		public Vector2 point;
		public float distance;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public static class Physics2D {
		private static IEnumerable<Collider2D> Colliders(int layerMask) {
			foreach (GameObject root in EngineHost.Roots()) {
				foreach (Collider2D collider in root.GetComponentsInChildren<Collider2D>()) {
					if (collider.enabled && (layerMask & (1 << collider.gameObject.layer)) != 0) yield return collider;
				}
			}
		}

		/// <summary>
		/// The default mask ~0 also takes layer 2 (Ignore Raycast). Unity's default,
		/// DefaultRaycastLayers, leaves that layer out.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = ~0) {
			RaycastHit2D hit = new RaycastHit2D();
			Vector2 dir = direction.normalized;
			float best = distance;
			foreach (Collider2D collider in Colliders(layerMask)) {
				float t = collider.Cast(origin, dir, best);
				if (t >= 0f && (hit.collider == null || t < best)) {
					best = t;
					hit.collider = collider;
					hit.distance = t;
					hit.point = origin + dir * t;
				}
			}
			return hit;
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = ~0) {
			foreach (Collider2D collider in Colliders(layerMask)) {
				if (collider.OverlapsCircle(point, radius)) return collider;
			}
			return null;
		}
	}
}

// Stand-in for the Unity engine (not rebuilt): objects, components and their messages, run headless
// by EngineHost. Only the members the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

	public class Object {
		internal bool destroyed;
		public string name;

		public static bool operator ==(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public static void Destroy(Object obj) { if (!ReferenceEquals(obj, null)) EngineHost.QueueDestroy(obj); }
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			// Unity applies DontDestroyOnLoad only to root objects and warns otherwise; this stub
			// marks the whole hierarchy's root as kept instead.
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static Object Instantiate(Object original) {
			if (original is GameObject go) return EngineHost.Clone(go, null);
			if (original is Component c) return EngineHost.CloneComponentOwner(c, null);
			throw new ArgumentException("Cannot instantiate " + original);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			Object clone = Instantiate(original);
			Transform t = clone is GameObject g ? g.transform : ((Component)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		// As in Unity, the copy is made under parent, so it wakes only if parent is active.
		public static T Instantiate<T>(T original, Transform parent) where T : Object {
			if (original is GameObject go) return (T)(Object)EngineHost.Clone(go, parent);
			return (T)(Object)EngineHost.CloneComponentOwner((Component)(Object)original, parent);
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
	}

	public class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		internal bool keep;
		internal bool isPrefab;
		public int layer;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components) {
			this.name = name;
			Transform t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			t.gameObject = this;
			this.components.Add(t);
			EngineHost.AddRoot(this);
			foreach (Type type in components) {
				if (type != typeof(RectTransform) && type != typeof(Transform)) AddComponent(type);
			}
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					if (!t.gameObject.activeSelfValue) return false;
				}
				return !destroyed;
			}
		}

		public void SetActive(bool value) {
			if (activeSelfValue == value) return;
			bool wasActive = activeInHierarchy;
			activeSelfValue = value;
			if (!wasActive && activeInHierarchy) EngineHost.OnActivated(this);
			else if (wasActive && !activeInHierarchy) EngineHost.OnDeactivated(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			// A RectTransform takes the place of the plain Transform, as in Unity.
			if (type == typeof(RectTransform) && !(transform is RectTransform)) {
				RectTransform rect = new RectTransform();
				Transform old = transform;
				rect.gameObject = this;
				rect.parentValue = old.parentValue;
				rect.localPosition = old.localPosition;
				rect.localRotation = old.localRotation;
				rect.localScale = old.localScale;
				rect.children.AddRange(old.children);
				foreach (Transform child in rect.children) child.parentValue = rect;
				if (old.parentValue != null) old.parentValue.children[old.parentValue.children.IndexOf(old)] = rect;
				components[0] = rect;
				return rect;
			}
			Component c = Construct(type);
			c.gameObject = this;
			c.name = name;
			components.Add(c);
			if (activeInHierarchy) EngineHost.Awaken(c);
			return c;
		}

		internal static Component Construct(Type type) {
			Random.constructing++;
			try { return (Component)Activator.CreateInstance(type, true); } finally { Random.constructing--; }
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			}
			return null;
		}
		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components) {
				if (!c.destroyed && c is T t) list.Add(t);
			}
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return transform.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> list = new List<T>();
			transform.CollectInChildren(list, includeInactive);
			return list.ToArray();
		}
	}

	public class Behaviour : Component {
		private bool enabledValue = true;
		public bool enabled {
			get { return enabledValue; }
			set {
				if (enabledValue == value) return;
				enabledValue = value;
				if (gameObject.activeInHierarchy && this is MonoBehaviour mb) EngineHost.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken;
		internal bool started;
	}

	public class Transform : Component, IEnumerable {
		internal Transform parentValue;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent {
			get { return parentValue; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform newParent, bool worldPositionStays) {
			Vector3 world = position;
			if (parentValue != null) parentValue.children.Remove(this);
			else EngineHost.RemoveRoot(gameObject);
			parentValue = newParent;
			if (newParent != null) newParent.children.Add(this);
			else EngineHost.AddRoot(gameObject);
			// Unlike Unity, which also keeps world rotation and scale, only the world position is
			// kept; the local rotation and scale stay as they were.
			if (worldPositionStays) position = world;
		}

		public Transform root { get { Transform t = this; while (t.parentValue != null) t = t.parentValue; return t; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		/// <summary>A child by name, inactive ones included; a path "a/b" goes down level by level.</summary>
		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				Transform next = null;
				foreach (Transform child in t.children) {
					if (!child.destroyed && child.name == part) { next = child; break; }
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		public new string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public Vector3 position {
			get {
				if (parentValue == null) return localPosition;
				return parentValue.position + parentValue.rotation * Vector3.Scale(parentValue.lossyScale, localPosition);
			}
			set {
				if (parentValue == null) { localPosition = value; return; }
				Vector3 local = Quaternion.Inverse(parentValue.rotation) * (value - parentValue.position);
				Vector3 s = parentValue.lossyScale;
				localPosition = new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
			}
		}
		public Vector3 lossyScale { get { return parentValue == null ? localScale : Vector3.Scale(parentValue.lossyScale, localScale); } }
		public Quaternion rotation {
			get { return parentValue == null ? localRotation : parentValue.rotation * localRotation; }
			set { localRotation = parentValue == null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
		}
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
		public Vector3 InverseTransformPoint(Vector3 point) {
			Vector3 local = Quaternion.Inverse(rotation) * (point - position);
			Vector3 s = lossyScale;
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		internal void CollectInChildren<T>(List<T> list, bool includeInactive) {
			if (!includeInactive && !gameObject.activeInHierarchy) return;
			list.AddRange(gameObject.GetComponents<T>());
			foreach (Transform child in children) child.CollectInChildren(list, includeInactive);
		}
	}

	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta = new Vector2(100, 100);
		public Vector2 pivot = new Vector2(.5f, .5f);
		public Vector2 anchorMin = new Vector2(.5f, .5f);
		public Vector2 anchorMax = new Vector2(.5f, .5f);
		public Vector2 offsetMin;
		public Vector2 offsetMax;
	}
}

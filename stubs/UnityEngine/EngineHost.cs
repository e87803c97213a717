// Stand-in for the Unity engine's player loop (not rebuilt): runs the scripts headless. Scenes are
// built by code registered under their names; a frame is 1/60 s; Awake, Start, Update, LateUpdate,
// OnPostRender (beside a camera) and OnDestroy are found by reflection; Destroy and scene loads take
// effect at the end of the frame.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace UnityEngine {

	public static class EngineHost {
		private static readonly List<GameObject> roots = new List<GameObject>();
		private static readonly List<Object> destroyQueue = new List<Object>();
		private static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		private static readonly Dictionary<Type, int> executionOrder = new Dictionary<Type, int>();
		private static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();
		private static List<MonoBehaviour> deferredAwake;
		private static string pendingLevel;
		internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

		public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }
		/// <summary>Like Unity's Script Execution Order setting: lower runs earlier each frame.</summary>
		public static void SetExecutionOrder(Type type, int order) { executionOrder[type] = order; }

		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
		internal static List<GameObject> Roots() { return new List<GameObject>(roots); }

		/// <summary>Loads a scene at once (the first scene of the start).</summary>
		public static void LoadSceneNow(string name) {
			foreach (GameObject root in Roots()) {
				if (!root.keep) DestroyNow(root);
			}
			Application.loadedLevelName = name;
			// Unlike Unity, which leaves the current scene in place when the scene name is
			// unknown, this stub has already destroyed every object that is not kept before it
			// reports the error.
			if (!sceneBuilders.TryGetValue(name, out Action builder)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded: no such scene");
				return;
			}
			deferredAwake = new List<MonoBehaviour>();
			try {
				builder();
			} finally {
				List<MonoBehaviour> toAwake = deferredAwake;
				deferredAwake = null;
				foreach (MonoBehaviour mb in toAwake) {
					if (!mb.destroyed && mb.gameObject.activeInHierarchy) Awaken(mb);
				}
			}
		}

		internal static void RequestLoad(string name) { pendingLevel = name; }

		/// <summary>
		/// Makes a built hierarchy a prefab: kept across loads and asleep; Instantiate gives an
		/// active copy, as instantiating a prefab asset does.
		/// </summary>
		public static T Prefab<T>(T obj) where T : Component {
			GameObject go = obj.gameObject;
			go.keep = true;
			go.isPrefab = true;
			go.activeSelfValue = false;
			return obj;
		}

		public static void KeyDown(KeyCode key) {
			keysHeld.Add(key);
			keysDown.Add(key);
		}
		public static void KeyUp(KeyCode key) {
			if (keysHeld.Remove(key)) keysUp.Add(key);
		}

		/// <summary>Runs one frame: Start for new scripts, Update, LateUpdate, then destroys and a pending load.</summary>
		public static void RunFrame() {
			Time.Advance();
			List<MonoBehaviour> behaviours = Behaviours();
			foreach (MonoBehaviour mb in behaviours) {
				if (!mb.started && Runs(mb)) {
					mb.started = true;
					Send(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours) {
				if (mb.started && Runs(mb)) {
					Send(mb, "Update");
				}
			}
			foreach (MonoBehaviour mb in behaviours) {
				if (mb.started && Runs(mb)) Send(mb, "LateUpdate");
			}
			LeanTween.Update();
			// Cameras have rendered: scripts beside a camera get OnPostRender.
			foreach (MonoBehaviour mb in behaviours) {
				if (mb.started && Runs(mb) && mb.gameObject.GetComponent<Camera>() != null) Send(mb, "OnPostRender");
			}
			keysDown.Clear();
			keysUp.Clear();
			EndOfFrame();
		}

		private static void EndOfFrame() {
			while (destroyQueue.Count > 0) {
				Object obj = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(obj);
			}
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadSceneNow(level);
			}
		}

		/// <summary>
		/// Unity disables and destroys the scene's objects after OnApplicationQuit; this stub sends
		/// neither OnDisable nor OnDestroy here.
		/// </summary>
		public static void Quit() {
			foreach (MonoBehaviour mb in Behaviours()) {
				if (Runs(mb)) Send(mb, "OnApplicationQuit");
			}
			PlayerPrefs.Save();
		}

		private static bool Runs(MonoBehaviour mb) {
			return !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
		}

		private static List<MonoBehaviour> Behaviours() {
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject root in Roots()) Collect(root.transform, list);
			// A stable sort keeps hierarchy order within the same execution order.
			List<KeyValuePair<int, MonoBehaviour>> ordered = new List<KeyValuePair<int, MonoBehaviour>>();
			for (int i = 0; i < list.Count; i++) {
				int order;
				executionOrder.TryGetValue(list[i].GetType(), out order);
				ordered.Add(new KeyValuePair<int, MonoBehaviour>(order, list[i]));
			}
			List<int> index = new List<int>();
			for (int i = 0; i < ordered.Count; i++) index.Add(i);
			index.Sort((a, b) => ordered[a].Key != ordered[b].Key ? ordered[a].Key.CompareTo(ordered[b].Key) : a.CompareTo(b));
			List<MonoBehaviour> result = new List<MonoBehaviour>();
			foreach (int i in index) result.Add(ordered[i].Value);
			return result;
		}

		private static void Collect(Transform t, List<MonoBehaviour> list) {
			if (!t.gameObject.activeSelfValue) return;
			foreach (Component c in t.gameObject.components) {
				if (c is MonoBehaviour mb) list.Add(mb);
			}
			foreach (Transform child in t.children.ToArray()) Collect(child, list);
		}

		internal static void Awaken(Component c) {
			if (!(c is MonoBehaviour mb) || mb.awoken) return;
			if (deferredAwake != null) {
				if (!deferredAwake.Contains(mb)) deferredAwake.Add(mb);
				return;
			}
			mb.awoken = true;
			Send(mb, "Awake");
			if (mb.enabled && !mb.destroyed) Send(mb, "OnEnable");
		}

		internal static void OnActivated(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb && !mb.destroyed) {
					if (!mb.awoken) Awaken(mb);
					else if (mb.enabled) Send(mb, "OnEnable");
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.activeSelfValue) OnActivated(child.gameObject);
			}
		}

		internal static void OnDeactivated(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (c is MonoBehaviour mb && mb.awoken && mb.enabled) Send(mb, "OnDisable");
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.activeSelfValue) OnDeactivated(child.gameObject);
			}
		}

		internal static void QueueDestroy(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				foreach (Component c in go.components.ToArray()) {
					// Unlike Unity, which sends OnDisable before OnDestroy to an enabled script on
					// an active object, this stub sends only OnDestroy.
					if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
					c.destroyed = true;
				}
				go.destroyed = true;
				if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
				else roots.Remove(go);
			} else if (obj is Transform t) {
				DestroyNow(t.gameObject);
			} else if (obj is Component comp) {
				if (comp is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
			} else {
				obj.destroyed = true;
			}
		}

		/// <summary>Calls a message by name if the script has it; an exception is logged, as Unity does.</summary>
		internal static void Send(MonoBehaviour mb, string message) {
			Type type = mb.GetType();
			string key = type.FullName + ":" + message;
			if (!methodCache.TryGetValue(key, out MethodInfo method)) {
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
					method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
					if (method != null) break;
				}
				methodCache[key] = method;
			}
			if (method == null) return;
			try {
				method.Invoke(mb, null);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " in " + type.Name + "." + message + "\n" + e.InnerException.StackTrace);
			}
		}

		// Instantiate: a deep copy of the hierarchy; component fields that point into the copied
		// hierarchy are pointed at the copies.
		internal static GameObject Clone(GameObject original, Transform parent) {
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<MonoBehaviour> created = new List<MonoBehaviour>();
			List<MonoBehaviour> outer = deferredAwake;
			deferredAwake = created;
			GameObject clone;
			try {
				clone = CloneTree(original, parent, map);
				clone.name = original.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map) {
					if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
				}
				if (parent == null) clone.keep = false;
			} finally {
				deferredAwake = outer;
			}
			foreach (MonoBehaviour mb in created) {
				if (mb.gameObject.activeInHierarchy) Awaken(mb);
			}
			return clone;
		}

		internal static Component CloneComponentOwner(Component c, Transform parent) {
			GameObject clone = Clone(c.gameObject, parent);
			int index = c.gameObject.components.IndexOf(c);
			return clone.components[index];
		}

		private static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			go.activeSelfValue = src.activeSelfValue || src.isPrefab;
			go.layer = src.layer;
			go.tag = src.tag;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			if (parent != null) t.SetParent(parent, false);
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			if (src.transform is RectTransform srcRect) {
				RectTransform rect = (RectTransform)t;
				rect.anchoredPosition = srcRect.anchoredPosition;
				rect.sizeDelta = srcRect.sizeDelta;
			}
			for (int i = 1; i < src.components.Count; i++) {
				Component c = GameObject.Construct(src.components[i].GetType());
				c.gameObject = go;
				c.name = go.name;
				go.components.Add(c);
				map[src.components[i]] = c;
				if (c is MonoBehaviour mb) deferredAwake.Add(mb);
			}
			foreach (Transform child in src.transform.children) CloneTree(child.gameObject, t, map);
			return go;
		}

		private static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			for (Type type = src.GetType(); type != null && type != typeof(Object); type = type.BaseType) {
				// Unlike Unity, which copies only serialized fields, this copies every instance
				// field, private and NonSerialized ones included; readonly fields keep the values
				// the constructor gave them.
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (field.Name == "<gameObject>k__BackingField" || field.Name == "awoken" || field.Name == "started" || field.Name == "destroyed") continue;
					if (field.IsInitOnly) continue;
					object value = field.GetValue(src);
					if (value is Object o && !ReferenceEquals(o, null) && map.TryGetValue(o, out Object mapped)) value = mapped;
					field.SetValue(dst, value);
				}
			}
		}

		/// <summary>The visible UI in hierarchy order: each active Text with its text, each active Image.</summary>
		public static string ScreenText() {
			StringBuilder sb = new StringBuilder();
			foreach (GameObject root in Roots()) AppendScreen(root.transform, root.name, sb);
			return sb.ToString();
		}

		private static void AppendScreen(Transform t, string path, StringBuilder sb) {
			if (!t.gameObject.activeSelfValue) return;
			foreach (Component c in t.gameObject.components) {
				if (c is UI.Graphic g && g.enabled) sb.AppendLine(path + " " + g.Describe());
			}
			foreach (Transform child in t.children) AppendScreen(child, path + "/" + child.name, sb);
		}
	}
}

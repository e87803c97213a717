// Stand-in for the Unity engine's scene components (not rebuilt; there is no renderer): cameras,
// renderers and materials hold their values only; text assets hold their text.
namespace UnityEngine {

	public class Camera : Behaviour {
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>Orthographic: world units to pixels of a Screen.width x Screen.height screen centred on the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			float scale = Screen.height / (2f * orthographicSize);
			Vector3 offset = position - transform.position;
			return new Vector3(Screen.width / 2f + offset.x * scale, Screen.height / 2f + offset.y * scale, offset.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) {
			float scale = (2f * orthographicSize) / Screen.height;
			return transform.position + new Vector3((position.x - Screen.width / 2f) * scale, (position.y - Screen.height / 2f) * scale, position.z);
		}

		/// <summary>The first enabled camera tagged MainCamera.</summary>
		public static Camera main {
			get {
				foreach (GameObject root in EngineHost.Roots()) {
					foreach (Camera camera in root.GetComponentsInChildren<Camera>()) {
						if (camera.enabled && camera.tag == "MainCamera") return camera;
					}
				}
				return null;
			}
		}
	}

	public class Material : Object {
		public Texture mainTexture;
		public Color color = Color.white;
		public Material(Material source) { mainTexture = source.mainTexture; color = source.color; name = source.name; }
		public Material() { }
	}

	public struct Bounds {
		public Vector3 center;
		public Vector3 size;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
	}

	public class Renderer : Behaviour {
		/// <summary>A renderer without drawn geometry covers its object's scale at its position.</summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		private Material instanceMaterial;
		public Material sharedMaterial = new Material();
		public int sortingOrder;
		/// <summary>A copy for this renderer, made on first use, as Unity does.</summary>
		public Material material {
			get { if (instanceMaterial == null) instanceMaterial = new Material(sharedMaterial); return instanceMaterial; }
			set { instanceMaterial = value; }
		}
	}

	public class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class MeshRenderer : Renderer { }

	/// <summary>Geometry held as arrays; nothing draws it.</summary>
	public class Mesh : Object {
		public Vector3[] vertices;
		public Vector2[] uv;
		public int[] triangles;
	}

	public class MeshFilter : Component {
		public Mesh mesh;
	}

	public class TextAsset : Object {
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}

	public struct CharacterInfo {
		public Rect vert;
		public float advance;
	}

	/// <summary>A fixed-width font: each character is size wide and high.</summary>
	public class Font : Object {
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) {
			info = new CharacterInfo { vert = new Rect(0, 0, size, size), advance = size };
			return true;
		}
	}
}

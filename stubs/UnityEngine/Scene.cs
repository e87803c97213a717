// Stand-in for the Unity engine's scene components (not rebuilt; there is no renderer): cameras,
// renderers and materials hold their values only; text assets hold their text.
namespace UnityEngine {

	public class Camera : Behaviour {
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;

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

	public class Renderer : Behaviour {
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
		public bool flipX;
	}

	public class MeshRenderer : Renderer { }

	public class TextAsset : Object {
		public string text { get; private set; }
		public TextAsset(string text) { this.text = text; }
	}
}

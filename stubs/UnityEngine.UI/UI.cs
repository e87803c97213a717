// Stand-in for Unity's UI package (not rebuilt; there is no renderer): UI components hold their values,
// and EngineHost.ScreenText lists the active ones as a player would see them.
using System.Globalization;

namespace UnityEngine {
	public class Canvas : Behaviour { }
}

namespace UnityEngine.UI {

	public abstract class Graphic : MonoBehaviour {
		public Color color = Color.white;
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		internal abstract string Describe();

		internal string ColorSuffix() {
			if (color == Color.white) return string.Empty;
			return string.Format(CultureInfo.InvariantCulture, " (color {0:0.##},{1:0.##},{2:0.##},{3:0.##})", color.r, color.g, color.b, color.a);
		}
	}

	public class Text : Graphic {
		public string text = string.Empty;
		public Font font = new Font();
		internal override string Describe() { return "[Text] " + text.Replace("\n", "\\n") + ColorSuffix(); }
	}

	public class Image : Graphic {
		public Sprite sprite;
		internal override string Describe() { return "[Image]" + (sprite == null ? string.Empty : " " + sprite.name) + ColorSuffix(); }
	}

	public class RawImage : Graphic {
		public Texture texture;
		internal override string Describe() { return "[RawImage]" + ColorSuffix(); }
	}
}

/// <summary>
/// Which tiles of the sprite sheet a body is made of: one variant index per body part.
/// </summary>
public class Sprite_Tiles {

	public int body;
	public int head;
	public int weapon;
	public int secondary;

	public Sprite_Tiles() : this(0, 0, 0, 0) {
	}

	/// <summary>
	/// Units of each level wear their own row of the sheet.
	/// </summary>
	public Sprite_Tiles(int level) : this(level, level, level, level) {
	}

	public Sprite_Tiles(int body, int head, int weapon, int secondary) {
		this.body = body;
		this.head = head;
		this.weapon = weapon;
		this.secondary = secondary;
	}
}

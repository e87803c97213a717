using UnityEngine;

/// <summary>
/// The animated body of a unit, drawn from sprite sheet tiles.
/// It holds the frame shown, the sheet it is cut from and how fast its animations run.
/// </summary>
public class UnitSkeleton : MonoBehaviour {

	private static bool isInit = false;

	private int frameIndex;
	private Texture2D spriteSheet;
	private float frameRateMod = 1f;

	public static void Init_Static() {
		isInit = true;
	}

	/// <summary>
	/// Takes the sheet from this body's MeshRenderer. A frameRateMod of 0 holds the first frame still.
	/// </summary>
	public void Init(Sprite_Tiles spriteTiles, float frameRateMod) {
		spriteSheet = GetComponent<MeshRenderer>().material.mainTexture as Texture2D;
		this.frameRateMod = frameRateMod;
		frameIndex = 0;
	}

	public float GetFrameRateMod() {
		return frameRateMod;
	}

	public void SetFrame(int frameIndex) {
		this.frameIndex = frameIndex;
	}
}

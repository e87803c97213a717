using UnityEngine;

/// <summary>
/// A knight's looks: the sprite sheets its body is drawn from, and the string they are saved as.
/// </summary>
public interface ISkeleton {

	Texture2D GetSkeletonSpriteSheet();

	Texture2D GetSkeletonSpriteSheetOvermap();

	string Save();
}

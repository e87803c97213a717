using System;
using UnityEngine;

/// <summary>
/// One region of an overmap, set in the inspector: its crop of the colour areas and border lines, and
/// the border sprites in neutral, friendly and enemy colours.
/// </summary>
[Serializable]
public class MapRegionInfo {
	public Texture2D regionArea;
	public Vector2 regionAreaPixelsOrigin;
	public Texture2D regionLines;
	public Sprite regionLinesSprite;
	public Sprite regionLinesSpriteBlue;
	public Sprite regionLinesSpriteRed;
}

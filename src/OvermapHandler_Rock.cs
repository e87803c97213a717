using System;
using UnityEngine;

/// <summary>
/// Visual of an Overmap_Rock, a trebuchet shot in flight.
/// </summary>
public class OvermapHandler_Rock : MonoBehaviour {

	public Overmap_Rock overmapRock;

	public static OvermapHandler_Rock Spawn(Overmap_Rock overmapRock) {
		GameObject go = new GameObject("OvermapRock");
		go.transform.SetParent(OvermapHandler.instance.transform, true);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = Sprite.Create(Texture2D.Blank("OvermapRock", 8, 8), new Rect(0, 0, 8, 8), new Vector2(.5f, .5f), 1f);
		// At 8x8 it is half the size of the other markers; order 13 draws it above units and below
		// battles.
		spriteRenderer.sortingOrder = 13;

		OvermapHandler_Rock overmapHandlerRock = go.AddComponent<OvermapHandler_Rock>();
		overmapHandlerRock.overmapRock = overmapRock;
		overmapHandlerRock.MyUpdate();
		return overmapHandlerRock;
	}

	public void MyUpdate() {
		// Only the position follows the rock; there is no team tint.
		transform.position = overmapRock.GetPosition();
	}

	public void DestroySelf() {
		Destroy(gameObject);
	}
}

using System;
using UnityEngine;

/// <summary>
/// Visual of the player's army on the overmap. Movement itself is OvermapControls' job.
/// </summary>
public class OvermapHandler_Player : MonoBehaviour {

	public Overmap_Hero overmapHero;

	public static OvermapHandler_Player Spawn(Overmap_Hero overmapHero) {
		GameObject go = new GameObject("OvermapPlayer");
		go.transform.SetParent(OvermapHandler.instance.transform, true);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = Sprite.Create(Texture2D.Blank("OvermapPlayer", 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f), 1f);
		// Order 15 is the highest of the overmap visuals, so the player's army draws on top.
		spriteRenderer.sortingOrder = 15;

		OvermapHandler_Player overmapHandlerPlayer = go.AddComponent<OvermapHandler_Player>();
		overmapHandlerPlayer.overmapHero = overmapHero;
		overmapHandlerPlayer.MyUpdate();
		return overmapHandlerPlayer;
	}

	public void MyUpdate() {
		// No tint is set here; only the position follows the hero.
		transform.position = overmapHero.GetPosition();
	}

	public Vector3 GetPosition() {
		return transform.position;
	}
}

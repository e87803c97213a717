using System;
using UnityEngine;

/// <summary>
/// Visual of an AI Overmap_Hero (a knight), tinted by team.
/// </summary>
public class OvermapHandler_Hero : MonoBehaviour {

	public Overmap_Hero overmapHero;

	SpriteRenderer spriteRenderer;

	public static OvermapHandler_Hero Spawn(Overmap_Hero overmapHero) {
		GameObject go = new GameObject("OvermapHero");
		go.transform.SetParent(OvermapHandler.instance.transform, true);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = Sprite.Create(Texture2D.Blank("OvermapHero", 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f), 1f);
		spriteRenderer.sortingOrder = 12;

		OvermapHandler_Hero overmapHandlerHero = go.AddComponent<OvermapHandler_Hero>();
		overmapHandlerHero.overmapHero = overmapHero;
		overmapHandlerHero.spriteRenderer = spriteRenderer;
		// Synced at once, so position and tint are right from the first frame.
		overmapHandlerHero.MyUpdate();
		return overmapHandlerHero;
	}

	public void MyUpdate() {
		transform.position = overmapHero.GetPosition();
		// Only position and tint follow the hero; nothing here hides the sprite.
		spriteRenderer.color = overmapHero.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	/// <summary>
	/// The army is read from the hero each call, not kept on this object.
	/// </summary>
	public Army GetArmy() {
		return overmapHero.GetArmy();
	}
}

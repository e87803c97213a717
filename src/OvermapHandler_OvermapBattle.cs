using System;
using UnityEngine;

/// <summary>
/// Marker of an AI-versus-AI Overmap_Battle, shown on the node where it is fought.
/// </summary>
public class OvermapHandler_OvermapBattle : MonoBehaviour {

	public Overmap_Battle overmapBattle;

	public static OvermapHandler_OvermapBattle Spawn(Overmap_Battle overmapBattle) {
		GameObject go = new GameObject("OvermapBattle");
		go.transform.SetParent(OvermapHandler.instance.transform, true);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = Sprite.Create(Texture2D.Blank("OvermapBattle", 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f), 1f);
		// Order 14 draws it above rocks (13) and units (12), but below the player (15).
		spriteRenderer.sortingOrder = 14;

		OvermapHandler_OvermapBattle overmapHandlerOvermapBattle = go.AddComponent<OvermapHandler_OvermapBattle>();
		overmapHandlerOvermapBattle.overmapBattle = overmapBattle;
		overmapHandlerOvermapBattle.MyUpdate();
		return overmapHandlerOvermapBattle;
	}

	public void MyUpdate() {
		// Sits on the battle's node, not on any unit taking part.
		transform.position = overmapBattle.battleLocationOvermapNode.GetPosition();
	}

	public void DestroySelf() {
		Destroy(gameObject);
	}
}

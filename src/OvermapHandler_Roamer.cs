using System;
using UnityEngine;

/// <summary>
/// Visual of an Overmap_Roamer: tinted by team, hidden once the roamer is dead.
/// </summary>
public class OvermapHandler_Roamer : MonoBehaviour {

	public Overmap_Roamer overmapRoamer;

	SpriteRenderer spriteRenderer;

	public static OvermapHandler_Roamer Spawn(Overmap_Roamer overmapRoamer) {
		GameObject go = new GameObject("OvermapRoamer");
		go.transform.SetParent(OvermapHandler.instance.transform, true);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = Sprite.Create(Texture2D.Blank("OvermapRoamer", 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f), 1f);
		// Order 12 is shared with convoys and heroes: above buildings at 11, below rocks at 13.
		spriteRenderer.sortingOrder = 12;

		OvermapHandler_Roamer overmapHandlerRoamer = go.AddComponent<OvermapHandler_Roamer>();
		overmapHandlerRoamer.overmapRoamer = overmapRoamer;
		overmapHandlerRoamer.spriteRenderer = spriteRenderer;
		// Synced at once, so position, tint and visibility are right from the first frame.
		overmapHandlerRoamer.MyUpdate();
		return overmapHandlerRoamer;
	}

	public void MyUpdate() {
		transform.position = overmapRoamer.GetPosition();
		spriteRenderer.color = overmapRoamer.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;
		// A dead roamer is hidden, not destroyed; DestroySelf removes the object.
		spriteRenderer.enabled = !overmapRoamer.IsDead();
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	public void DestroySelf() {
		Destroy(gameObject);
	}
}

using System;
using UnityEngine;

/// <summary>
/// Visual of an Overmap_Convoy: tinted by team, hidden once the convoy is dead.
/// </summary>
public class OvermapHandler_Convoy : MonoBehaviour {

	public Overmap_Convoy overmapConvoy;

	SpriteRenderer spriteRenderer;

	public static OvermapHandler_Convoy Spawn(Overmap_Convoy overmapConvoy) {
		GameObject go = new GameObject("OvermapConvoy");
		go.transform.SetParent(OvermapHandler.instance.transform, true);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = Sprite.Create(Texture2D.Blank("OvermapConvoy", 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f), 1f);
		// Order 12 is shared with heroes and roamers: above buildings at 11, below rocks at 13.
		spriteRenderer.sortingOrder = 12;

		OvermapHandler_Convoy overmapHandlerConvoy = go.AddComponent<OvermapHandler_Convoy>();
		overmapHandlerConvoy.overmapConvoy = overmapConvoy;
		overmapHandlerConvoy.spriteRenderer = spriteRenderer;
		// Synced at once, so position, tint and visibility are right from the first frame.
		overmapHandlerConvoy.MyUpdate();
		return overmapHandlerConvoy;
	}

	public void MyUpdate() {
		transform.position = overmapConvoy.GetPosition();
		spriteRenderer.color = overmapConvoy.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;
		// A dead convoy is hidden, not destroyed; DestroySelf removes the object.
		spriteRenderer.enabled = !overmapConvoy.IsDead();
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	public void DestroySelf() {
		Destroy(gameObject);
	}
}

using System;
using UnityEngine;

/// <summary>
/// Visual of an Overmap_Building, with an inactive child "Range" that OvermapHandler shows while placing buildings.
/// </summary>
public class OvermapHandler_Building : MonoBehaviour {

	public Overmap_Building overmapBuilding;

	SpriteRenderer spriteRenderer;

	public static OvermapHandler_Building Spawn(Overmap_Building overmapBuilding) {
		GameObject go = new GameObject("OvermapBuilding_" + overmapBuilding.type);
		// MyUpdate sets the world position right after, so keeping world position here does not
		// matter.
		go.transform.SetParent(OvermapHandler.instance.transform, true);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = Sprite.Create(Texture2D.Blank("OvermapBuilding_" + overmapBuilding.type, 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f), 1f);
		spriteRenderer.sortingOrder = 11;

		GameObject range = new GameObject("Range");
		range.transform.SetParent(go.transform, false);
		SpriteRenderer rangeRenderer = range.AddComponent<SpriteRenderer>();
		rangeRenderer.sprite = Sprite.Create(Texture2D.Blank("OvermapBuilding_Range", 64, 64), new Rect(0, 0, 64, 64), new Vector2(.5f, .5f), 1f);
		// Order 9 draws the range under the building at 11.
		rangeRenderer.sortingOrder = 9;
		// Stays hidden until OvermapHandler switches it on during placement.
		range.SetActive(false);

		OvermapHandler_Building overmapHandlerBuilding = go.AddComponent<OvermapHandler_Building>();
		overmapHandlerBuilding.overmapBuilding = overmapBuilding;
		overmapHandlerBuilding.spriteRenderer = spriteRenderer;
		// Synced at once, so the first frame already shows the right place, tint and visibility.
		overmapHandlerBuilding.MyUpdate();
		return overmapHandlerBuilding;
	}

	public void MyUpdate() {
		transform.position = overmapBuilding.GetPosition();
		spriteRenderer.color = overmapBuilding.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;
		// A dead building is only hidden; DestroySelf is what removes the object.
		spriteRenderer.enabled = !overmapBuilding.IsDead();
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	public void DestroySelf() {
		Destroy(gameObject);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blood drops flung from a hit along a direction. They slow to a stop, lie a while, fade and go.
/// </summary>
public static class Blood_Handler {

	private const int MAX_DROPS = 400;
	private const float LIE_TIME = 4f;
	private const float FADE_TIME = 1f;

	private class Drop {
		public Transform transform;
		public SpriteRenderer spriteRenderer;
		public Vector3 velocity;
		public float timer;
	}

	private static List<Drop> dropList = new List<Drop>();
	private static Sprite sprite;

	public static void ResetStatic() {
		dropList = new List<Drop>();
	}

	public static void SpawnBlood(Vector3 pos, Vector3 dir) {
		SpawnBlood(5, pos, dir);
	}

	/// <summary>
	/// amount drops at pos, each within 30 degrees of dir.
	/// </summary>
	public static void SpawnBlood(int amount, Vector3 pos, Vector3 dir) {
		if (sprite == null) {
			Texture2D texture = new Texture2D(1, 1);
			texture.SetPixel(0, 0, new Color(.55f, 0f, 0f));
			texture.Apply();
			sprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(.5f, .5f), 1f);
		}
		dir = dir.normalized;
		for (int i = 0; i < amount; i++) {
			GameObject gameObject = new GameObject("Blood", typeof(SpriteRenderer));
			gameObject.transform.position = pos;
			float scale = Random.Range(.5f, 1.5f);
			gameObject.transform.localScale = new Vector3(scale, scale, 1f);
			Drop drop = new Drop();
			drop.transform = gameObject.transform;
			drop.spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
			drop.spriteRenderer.sprite = sprite;
			float angle = Random.Range(-30f, 30f) * Mathf.Deg2Rad;
			Vector3 dropDir = new Vector3(dir.x * Mathf.Cos(angle) - dir.y * Mathf.Sin(angle), dir.x * Mathf.Sin(angle) + dir.y * Mathf.Cos(angle));
			drop.velocity = dropDir * Random.Range(40f, 120f);
			dropList.Add(drop);
		}
		// The oldest drops make way.
		while (dropList.Count > MAX_DROPS) {
			Object.Destroy(dropList[0].transform.gameObject);
			dropList.RemoveAt(0);
		}
	}

	public static void Update_Static() {
		for (int i = dropList.Count - 1; i >= 0; i--) {
			Drop drop = dropList[i];
			drop.transform.position += drop.velocity * Time.deltaTime;
			// Drag of 6 per second: a drop stops within about half a second.
			drop.velocity -= drop.velocity * Mathf.Min(1f, 6f * Time.deltaTime);
			drop.timer += Time.deltaTime;
			if (drop.timer >= LIE_TIME) {
				Color color = drop.spriteRenderer.color;
				color.a = 1f - (drop.timer - LIE_TIME) / FADE_TIME;
				drop.spriteRenderer.color = color;
				if (drop.timer >= LIE_TIME + FADE_TIME) {
					Object.Destroy(drop.transform.gameObject);
					dropList.RemoveAt(i);
				}
			}
		}
	}
}

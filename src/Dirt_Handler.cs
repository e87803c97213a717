using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Dust puffs kicked up behind a runner: each drifts back, grows and fades within half a second.
/// There is no reset: puffs left from an earlier scene are dropped once found destroyed.
/// </summary>
public static class Dirt_Handler {

	private const float LIFE_TIME = .5f;

	private class Puff {
		public Transform transform;
		public SpriteRenderer spriteRenderer;
		public Vector3 velocity;
		public float timer;
	}

	private static List<Puff> puffList = new List<Puff>();
	private static Sprite sprite;

	/// <summary>
	/// One puff at pos drifting along dir.
	/// </summary>
	public static void SpawnDirt(Vector3 pos, Vector3 dir) {
		if (sprite == null) {
			Texture2D texture = new Texture2D(1, 1);
			texture.SetPixel(0, 0, new Color(.6f, .5f, .35f));
			texture.Apply();
			sprite = Sprite.Create(texture, new Rect(0, 0, 1, 1), new Vector2(.5f, .5f), 1f);
		}
		GameObject gameObject = new GameObject("Dirt", typeof(SpriteRenderer));
		gameObject.transform.position = pos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		gameObject.transform.localScale = new Vector3(2f, 2f, 1f);
		Puff puff = new Puff();
		puff.transform = gameObject.transform;
		puff.spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		puff.spriteRenderer.sprite = sprite;
		puff.velocity = dir.normalized * Random.Range(5f, 15f);
		puffList.Add(puff);
	}

	public static void Update_Static() {
		for (int i = puffList.Count - 1; i >= 0; i--) {
			Puff puff = puffList[i];
			if (puff.transform == null) {
				puffList.RemoveAt(i);
				continue;
			}
			puff.timer += Time.deltaTime;
			puff.transform.position += puff.velocity * Time.deltaTime;
			puff.transform.localScale += new Vector3(4f, 4f) * Time.deltaTime;
			Color color = puff.spriteRenderer.color;
			color.a = 1f - puff.timer / LIFE_TIME;
			puff.spriteRenderer.color = color;
			if (puff.timer >= LIFE_TIME) {
				Object.Destroy(puff.transform.gameObject);
				puffList.RemoveAt(i);
			}
		}
	}
}

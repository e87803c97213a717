using System;
using UnityEngine;

/// <summary>
/// Visual of an OvermapNode: tinted by team, greyed and smoking while the node is dead (destroyed/raided).
/// </summary>
public class OvermapHandler_Node : MonoBehaviour {

	public OvermapNode overmapNode;

	SpriteRenderer spriteRenderer;
	Emiter_OvermapNodeSmoke emiterSmoke;

	public static OvermapHandler_Node Spawn(OvermapNode overmapNode) {
		GameObject go = new GameObject("OvermapNode_" + overmapNode.type);
		go.transform.SetParent(OvermapHandler.instance.transform, true);
		SpriteRenderer spriteRenderer = go.AddComponent<SpriteRenderer>();
		spriteRenderer.sprite = Sprite.Create(Texture2D.Blank("OvermapNode_" + overmapNode.type, 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f), 1f);
		spriteRenderer.sortingOrder = 10;

		OvermapHandler_Node overmapHandlerNode = go.AddComponent<OvermapHandler_Node>();
		overmapHandlerNode.overmapNode = overmapNode;
		overmapHandlerNode.spriteRenderer = spriteRenderer;
		overmapHandlerNode.MyUpdate();
		return overmapHandlerNode;
	}

	public void MyUpdate() {
		transform.position = overmapNode.GetPosition();

		if (overmapNode.IsDead()) {
			spriteRenderer.color = Color.grey;
			// Smoke rises from the ruins until the node is alive again
			if (emiterSmoke == null) {
				emiterSmoke = new Emiter_OvermapNodeSmoke(transform);
			}
			emiterSmoke.Update();
		} else {
			spriteRenderer.color = overmapNode.IsEnemy() ? Overmap.colorEnemy : Overmap.colorFriendly;
			StopSmoke();
		}
	}

	/// <summary>
	/// The emiter finishes its live puffs by itself once told to stop.
	/// </summary>
	void StopSmoke() {
		if (emiterSmoke != null) {
			emiterSmoke.DestroySelf();
			emiterSmoke = null;
		}
	}

	void OnDestroy() {
		StopSmoke();
	}

	public Vector3 GetPosition() {
		return transform.position;
	}
}

using UnityEngine;

/// <summary>
/// A mine that sends a cart (Enemy_Cart) every CART_TIME of battle to a capture point of its side.
/// Carts are enemies, so only an enemy mine sends them. Its side is the battle node's owner.
/// </summary>
public class Building_Mine : Building {

	private const float CART_TIME = 20f;

	private float cartTimer = CART_TIME;

	protected override void Awake() {
		base.Awake();
		Setup(GameHandler.overmapNode.IsEnemy());
	}

	private void Update() {
		if (!isEnemy || GameHandler.IsMapOver()) return;
		cartTimer -= Time.deltaTime;
		if (cartTimer > 0f) return;
		cartTimer = CART_TIME;
		CapturePoint capturePoint = CapturePoint.instanceList.Find(point => point.IsEnemy());
		if (capturePoint == null) return;
		// The cart starts beside the mine, outside its collider.
		Transform cart = Instantiate(GameHandler.pfEnemy_Cart, GetPosition() + new Vector3(0, -size), Quaternion.identity);
		cart.GetComponent<Enemy_Cart>().DeliverToCapturePoint(capturePoint, this);
		Debug.Log("Mine sent a cart");
	}
}

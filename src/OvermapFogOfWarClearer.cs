/*
 * Destroys its own game object on the first frame it updates.
 */
using UnityEngine;

public class OvermapFogOfWarClearer : MonoBehaviour {

	private void Update () {
        GameObject.Destroy(gameObject);
	}
}

using UnityEngine;

/// <summary>
/// The battle map's area, on GameHandler/MapAreas/Camera: the camera and the pathfinding grid keep
/// within it. BuildMap writes the bounds before Init.
/// </summary>
public class MapAreas : MonoBehaviour {

	public float minX;
	public float minY;
	public float maxX;
	public float maxY;

	public void Init() {
		Debug.Log("MapAreas: (" + minX + ", " + minY + ") to (" + maxX + ", " + maxY + ")");
	}
}

using UnityEngine;

/// <summary>
/// Sits on every child of the map prefab's "Nodes" object; the child's position is the node's position.
/// </summary>
public class OvermapNode_InfoHolder : MonoBehaviour {

	public OvermapNode_Info overmapNodeInfo;
}

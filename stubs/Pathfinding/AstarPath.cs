// Stand-in for the A* Pathfinding Project (not rebuilt): AstarPath holds one grid graph. Scan marks the
// nodes blocked by colliders on the collision mask, and path requests are served by an A* search over
// the grid. 2D: the grid lies in the XY plane, depth along y.
using UnityEngine;

public class AstarPath : MonoBehaviour {

	public static AstarPath active;

	public Pathfinding.AstarData astarData = new Pathfinding.AstarData();

	private void Awake() {
		active = this;
	}

	public void Scan() {
		astarData.gridGraph.Scan();
	}
}

namespace Pathfinding {

	public class AstarData {
		public GridGraph gridGraph = new GridGraph();
	}

	/// <summary>
	/// A node is blocked when a collider on mask lies within diameter / 2 node sizes of its centre.
	/// </summary>
	public class GraphCollision {
		public int mask;
		public float diameter = 1f;
	}
}

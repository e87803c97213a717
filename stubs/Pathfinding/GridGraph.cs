// Stand-in for the A* Pathfinding Project's grid graph (not rebuilt): width x depth nodes nodeSize apart,
// centred on center. Scan tests each node with Physics2D.OverlapCircle on the collision mask; FindPath
// runs A* over the 8-connected walkable nodes (no cutting corners) and straightens the result.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding {

	public class GridGraph {

		public int width;
		public int depth;
		public float nodeSize = 1f;
		public Vector3 center;
		public Vector2 unclampedSize;
		public GraphCollision collision = new GraphCollision();

		private bool[] walkable;

		public void UpdateSizeFromWidthDepth() {
			unclampedSize = new Vector2(width * nodeSize, depth * nodeSize);
		}

		private Vector3 Origin {
			get { return center - new Vector3(width * nodeSize / 2f, depth * nodeSize / 2f); }
		}

		public void Scan() {
			walkable = new bool[width * depth];
			float radius = collision.diameter * nodeSize / 2f;
			for (int x = 0; x < width; x++) {
				for (int y = 0; y < depth; y++) {
					walkable[y * width + x] = Physics2D.OverlapCircle(GetNodePosition(y * width + x), radius, collision.mask) == null;
				}
			}
		}

		public Vector3 GetNodePosition(int node) {
			return Origin + new Vector3((node % width + .5f) * nodeSize, (node / width + .5f) * nodeSize);
		}

		/// <summary>
		/// The node under position, clamped to the grid.
		/// </summary>
		private int GetNode(Vector3 position) {
			Vector3 local = position - Origin;
			int x = Mathf.Clamp(Mathf.FloorToInt(local.x / nodeSize), 0, width - 1);
			int y = Mathf.Clamp(Mathf.FloorToInt(local.y / nodeSize), 0, depth - 1);
			return y * width + x;
		}

		private bool IsInside(Vector3 position) {
			Vector3 local = position - Origin;
			return local.x >= 0 && local.y >= 0 && local.x < width * nodeSize && local.y < depth * nodeSize;
		}

		public bool IsWalkable(Vector3 position) {
			return IsInside(position) && walkable[GetNode(position)];
		}

		/// <summary>
		/// True if a blocked node (or the grid's edge) lies on the line, sampled every quarter node.
		/// </summary>
		public bool Linecast(Vector3 from, Vector3 to) {
			float distance = Vector3.Distance(from, to);
			int steps = Mathf.CeilToInt(distance / (nodeSize / 4f));
			for (int i = 0; i <= steps; i++) {
				if (!IsWalkable(Vector3.Lerp(from, to, steps == 0 ? 1f : (float)i / steps))) return true;
			}
			return false;
		}

		/// <summary>
		/// The closest walkable node to node, searching outward ring by ring; -1 if none is walkable.
		/// </summary>
		private int GetNearestWalkable(int node) {
			if (walkable[node]) return node;
			int nodeX = node % width, nodeY = node / width;
			for (int ring = 1; ring < Mathf.Max(width, depth); ring++) {
				int best = -1;
				float bestDistance = float.MaxValue;
				for (int x = nodeX - ring; x <= nodeX + ring; x++) {
					for (int y = nodeY - ring; y <= nodeY + ring; y++) {
						if (Mathf.Max(Mathf.Abs(x - nodeX), Mathf.Abs(y - nodeY)) != ring) continue;
						if (x < 0 || y < 0 || x >= width || y >= depth || !walkable[y * width + x]) continue;
						float distance = (x - nodeX) * (x - nodeX) + (y - nodeY) * (y - nodeY);
						if (distance < bestDistance) {
							bestDistance = distance;
							best = y * width + x;
						}
					}
				}
				if (best != -1) return best;
			}
			return -1;
		}

		/// <summary>
		/// Points to walk from start to end, not including start; null when no walkable way leads
		/// there. Start and end on blocked nodes use the nearest walkable ones; the path ends on end
		/// itself when nothing on the collision mask stands between it and the last node.
		/// </summary>
		public List<Vector3> FindPath(Vector3 start, Vector3 end) {
			if (!Linecast(start, end)) return new List<Vector3>() { end };

			int startNode = GetNearestWalkable(GetNode(start));
			int endNode = GetNearestWalkable(GetNode(end));
			if (startNode == -1 || endNode == -1) return null;

			List<int> nodes = Search(startNode, endNode);
			if (nodes == null) return null;

			// Straighten: from each point go to the furthest next node in plain sight.
			List<Vector3> path = new List<Vector3>();
			Vector3 from = start;
			int i = 0;
			while (i < nodes.Count) {
				int j = i;
				while (j + 1 < nodes.Count && !Linecast(from, GetNodePosition(nodes[j + 1]))) j++;
				from = GetNodePosition(nodes[j]);
				path.Add(from);
				i = j + 1;
			}

			Vector3 toEnd = end - from;
			RaycastHit2D hit = Physics2D.Raycast(from, toEnd, toEnd.magnitude, collision.mask);
			// A hit at the very end is the edge of whatever end lies on, such as a building's side.
			if (hit.collider == null || hit.distance >= toEnd.magnitude - nodeSize / 4f) {
				path.Add(end);
			}
			return path;
		}

		/// <summary>
		/// A* over the walkable nodes; the nodes from start to end, or null if end can't be reached.
		/// </summary>
		private List<int> Search(int startNode, int endNode) {
			float[] cost = new float[width * depth];
			int[] cameFrom = new int[width * depth];
			bool[] closed = new bool[width * depth];
			for (int i = 0; i < cost.Length; i++) cost[i] = float.PositiveInfinity;

			PriorityQueue<int, float> open = new PriorityQueue<int, float>();
			cost[startNode] = 0;
			cameFrom[startNode] = -1;
			open.Enqueue(startNode, GetHeuristic(startNode, endNode));
			while (open.Count > 0) {
				int node = open.Dequeue();
				if (node == endNode) break;
				if (closed[node]) continue;
				closed[node] = true;
				int nodeX = node % width, nodeY = node / width;
				for (int dx = -1; dx <= 1; dx++) {
					for (int dy = -1; dy <= 1; dy++) {
						if (dx == 0 && dy == 0) continue;
						int x = nodeX + dx, y = nodeY + dy;
						if (x < 0 || y < 0 || x >= width || y >= depth) continue;
						int next = y * width + x;
						if (!walkable[next] || closed[next]) continue;
						// Diagonals only where both sides are open.
						if (dx != 0 && dy != 0 && (!walkable[nodeY * width + x] || !walkable[y * width + nodeX])) continue;
						float nextCost = cost[node] + (dx != 0 && dy != 0 ? 1.4142f : 1f);
						if (nextCost < cost[next]) {
							cost[next] = nextCost;
							cameFrom[next] = node;
							open.Enqueue(next, nextCost + GetHeuristic(next, endNode));
						}
					}
				}
			}
			if (float.IsPositiveInfinity(cost[endNode])) return null;

			List<int> nodes = new List<int>();
			for (int node = endNode; node != -1; node = cameFrom[node]) nodes.Add(node);
			nodes.Reverse();
			return nodes;
		}

		private float GetHeuristic(int node, int endNode) {
			int dx = Mathf.Abs(node % width - endNode % width);
			int dy = Mathf.Abs(node / width - endNode / width);
			return Mathf.Max(dx, dy) + .4142f * Mathf.Min(dx, dy);
		}
	}
}

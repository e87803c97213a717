using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* over a grid laid on the overmap, for roamers, convoys and knights. A cell is walkable where the
/// region-colour texture is not black; one texture pixel is 0.7 world units, with the map at the origin.
/// The last one built is the current one.
/// </summary>
public class MyPathfinding {

	private const float PIXEL_SIZE = .7f;

	private static MyPathfinding instance;

	private int width;
	private int height;
	private float cellWidth;
	private float cellHeight;
	private bool[] walkable;

	public MyPathfinding(int width, int height, Texture2D regionColorAreas) {
		instance = this;
		this.width = width;
		this.height = height;
		cellWidth = regionColorAreas.width * PIXEL_SIZE / width;
		cellHeight = regionColorAreas.height * PIXEL_SIZE / height;
		walkable = new bool[width * height];
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				// Sampled at the cell's centre.
				Color pixel = regionColorAreas.GetPixel((int)((x + .5f) * regionColorAreas.width / width), (int)((y + .5f) * regionColorAreas.height / height));
				walkable[y * width + x] = pixel.r + pixel.g + pixel.b > .02f;
			}
		}
	}

	/// <summary>
	/// Cell centres from near from to the cell of to, then to itself. With no way through, just [to].
	/// </summary>
	public static List<Vector3> FindPath(Vector3 from, Vector3 to) {
		return instance.FindPath_Instance(from, to);
	}

	/// <summary>
	/// Moves position along the path by distance, dropping the points it reaches. True once the path is done.
	/// </summary>
	public static bool MoveAlongPath(ref Vector3 position, List<Vector3> path, float distance) {
		while (path.Count > 0) {
			float pointDistance = Vector3.Distance(position, path[0]);
			if (pointDistance > distance) {
				position = Vector3.MoveTowards(position, path[0], distance);
				return false;
			}
			distance -= pointDistance;
			position = path[0];
			path.RemoveAt(0);
		}
		return true;
	}

	private List<Vector3> FindPath_Instance(Vector3 from, Vector3 to) {
		int start = GetCell(from);
		int end = GetCell(to);
		float[] cost = new float[width * height];
		int[] cameFrom = new int[width * height];
		bool[] closed = new bool[width * height];
		for (int i = 0; i < cost.Length; i++) cost[i] = float.PositiveInfinity;

		PriorityQueue<int, float> open = new PriorityQueue<int, float>();
		cost[start] = 0;
		open.Enqueue(start, GetDistance(start, end));
		while (open.Count > 0) {
			int cell = open.Dequeue();
			if (cell == end) break;
			if (closed[cell]) continue;
			closed[cell] = true;
			int cellX = cell % width;
			int cellY = cell / width;
			// 8 neighbours; the goal cell is entered even when it is not walkable.
			for (int x = cellX - 1; x <= cellX + 1; x++) {
				for (int y = cellY - 1; y <= cellY + 1; y++) {
					if (x < 0 || y < 0 || x >= width || y >= height) continue;
					int next = y * width + x;
					if (next == cell || closed[next] || (!walkable[next] && next != end)) continue;
					float nextCost = cost[cell] + GetDistance(cell, next);
					if (nextCost < cost[next]) {
						cost[next] = nextCost;
						cameFrom[next] = cell;
						open.Enqueue(next, nextCost + GetDistance(next, end));
					}
				}
			}
		}

		List<Vector3> path = new List<Vector3>();
		if (end != start && !float.IsPositiveInfinity(cost[end])) {
			for (int cell = cameFrom[end]; cell != start; cell = cameFrom[cell]) {
				path.Add(new Vector3((cell % width + .5f) * cellWidth, (cell / width + .5f) * cellHeight));
			}
			path.Reverse();
		}
		path.Add(to);
		return path;
	}

	private int GetCell(Vector3 position) {
		int x = Mathf.Clamp((int)(position.x / cellWidth), 0, width - 1);
		int y = Mathf.Clamp((int)(position.y / cellHeight), 0, height - 1);
		return y * width + x;
	}

	private float GetDistance(int cellA, int cellB) {
		int x = cellA % width - cellB % width;
		int y = cellA / width - cellB / width;
		return Mathf.Sqrt(x * x + y * y);
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One mesh of many static quads cut from a sprite sheet of tiles (corpses on the ground), so they
/// need no object each. It sits on an object with a MeshFilter and a MeshRenderer; AddGeneric finds
/// it by that object's name. When full, new quads replace the oldest.
/// </summary>
public class Generic_Mesh_Script : MonoBehaviour {

	private static Dictionary<string, Generic_Mesh_Script> instanceDic = new Dictionary<string, Generic_Mesh_Script>();

	public int tileCountX = 4;
	public int tileCountY = 1;
	public int maxQuadCount = 500;

	private Mesh mesh;
	private Vector3[] vertices;
	private Vector2[] uv;
	private int[] triangles;
	private int quadIndex;

	private void Awake() {
		instanceDic[gameObject.name] = this;
		vertices = new Vector3[4 * maxQuadCount];
		uv = new Vector2[4 * maxQuadCount];
		triangles = new int[6 * maxQuadCount];
		mesh = new Mesh();
		GetComponent<MeshFilter>().mesh = mesh;
	}

	/// <summary>
	/// A quad of size centred on position, turned by rotation degrees, showing tile tileIndex
	/// (row by row from the bottom left), at depth layer, mirrored with flipX.
	/// </summary>
	public static void AddGeneric(string meshName, Vector3 position, float rotation, int tileIndex, float layer, Vector3 size, bool flipX) {
		instanceDic[meshName].AddQuad(position, rotation, tileIndex, layer, size, flipX);
	}

	private void AddQuad(Vector3 position, float rotation, int tileIndex, float layer, Vector3 size, bool flipX) {
		int v = quadIndex * 4;
		float rad = rotation * Mathf.Deg2Rad;
		Vector3[] corners = new Vector3[] { new Vector3(-.5f, -.5f), new Vector3(-.5f, .5f), new Vector3(.5f, .5f), new Vector3(.5f, -.5f) };
		for (int i = 0; i < 4; i++) {
			float x = corners[i].x * size.x, y = corners[i].y * size.y;
			vertices[v + i] = new Vector3(position.x + x * Mathf.Cos(rad) - y * Mathf.Sin(rad), position.y + x * Mathf.Sin(rad) + y * Mathf.Cos(rad), layer) - transform.position;
		}

		float tileWidth = 1f / tileCountX, tileHeight = 1f / tileCountY;
		float u0 = (tileIndex % tileCountX) * tileWidth, v0 = (tileIndex / tileCountX) * tileHeight;
		float uLeft = flipX ? u0 + tileWidth : u0, uRight = flipX ? u0 : u0 + tileWidth;
		uv[v] = new Vector2(uLeft, v0);
		uv[v + 1] = new Vector2(uLeft, v0 + tileHeight);
		uv[v + 2] = new Vector2(uRight, v0 + tileHeight);
		uv[v + 3] = new Vector2(uRight, v0);

		int t = quadIndex * 6;
		triangles[t] = v;
		triangles[t + 1] = v + 1;
		triangles[t + 2] = v + 2;
		triangles[t + 3] = v;
		triangles[t + 4] = v + 2;
		triangles[t + 5] = v + 3;

		mesh.vertices = vertices;
		mesh.uv = uv;
		mesh.triangles = triangles;

		quadIndex = (quadIndex + 1) % maxQuadCount;
	}
}

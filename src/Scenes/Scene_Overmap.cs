using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// The Overmap scene: the driver, the camera, OvermapHandler, and the windows on a canvas. The Large
/// map's data is built once into SpriteHolder, in its plainest working form: 33 regions on a 6x6 grid of
/// 200-pixel cells of the region colour texture (a pixel is 0.7 world units; the three top-right cells
/// are outside the map), each with a castle, a village, an outpost and four roam points, and walls
/// around the map and the cells outside it. Region 0, at the bottom right, holds the player's hideout;
/// the regions of the left column are friendly, the others enemy, and region 18, the main castle's,
/// enemy.
/// </summary>
public static class Scene_Overmap {

	private const int CellPixels = 200;
	private const int Cells = 6;
	private const float PixelToWorld = .7f;

	public static void Build() {
		BuildMapData();

		new GameObject("OvermapSceneHandler").AddComponent<OvermapSceneHandler>();

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographicSize = 150;
		camera.transform.position = new Vector3(0, 0, -10);

		new GameObject("OvermapHandler").AddComponent<OvermapHandler>().listenToInput = true;

		GameObject canvas = SceneUI.Panel(null, "OvermapCanvas");
		canvas.AddComponent<Canvas>();
		Scene_OvermapWindows.Build(canvas.transform);

		GameObject building = SceneUI.Panel(canvas.transform, "Window_OvermapBuilding");
		foreach (string button in new string[] { "BtnUp", "BtnLeft", "BtnRight" }) {
			Transform btn = SceneUI.Panel(building.transform, button).transform;
			SceneUI.Label(btn, "Text");
			SceneUI.Label(btn, "Cost");
			SceneUI.Panel(btn, "Background").AddComponent<UnityEngine.UI.Image>();
			SceneUI.Panel(btn, "GamepadButton").AddComponent<UnityEngine.UI.Image>();
		}
		SceneUI.Label(building.transform, "Text");
		SceneUI.Label(building.transform, "Text2");
		SceneUI.Label(building.transform, "Warning");
		building.AddComponent<Window_OvermapBuilding>();

		Window_Options options = SceneUI.OptionsWindow(canvas.transform);
		GameObject menu = SceneUI.Panel(canvas.transform, "Window_OvermapMenu");
		SceneUI.Label(menu.transform, "Label_Menu");
		foreach (string entry in new string[] { "Resume", "Save", "Options", "QuitDesktop", "QuitMainMenu" }) {
			SceneUI.Entry(menu.transform, entry);
		}
		SceneUI.Label(menu.transform, "ControlledDisconnectedMessage").gameObject.SetActive(false);
		menu.AddComponent<Window_OvermapMenu>().window_Options = options;

		GameObject infoDialog = SceneUI.Panel(canvas.transform, "Window_InfoDialog");
		SceneUI.Label(infoDialog.transform, "Text");
		infoDialog.AddComponent<Window_InfoDialog>();
	}

	/// <summary>
	/// The cell of region i, as (column, row) in x and y: region 0 at the bottom right, then the other
	/// cells row by row from the bottom left, leaving the three top-right cells outside the map.
	/// </summary>
	private static Vector2 RegionCell(int i) {
		if (i == 0) return new Vector2(Cells - 1, 0);
		int k = i - 1;
		if (k >= Cells - 1) k++;
		return new Vector2(k % Cells, k / Cells);
	}

	private static Vector2 CellCenterWorld(Vector2 cell, float offsetX, float offsetY) {
		return new Vector2((cell.x * CellPixels + CellPixels / 2 + offsetX) * PixelToWorld, (cell.y * CellPixels + CellPixels / 2 + offsetY) * PixelToWorld);
	}

	private static void BuildMapData() {
		SpriteHolder holder = SpriteHolder.instance;
		if (holder.t_pfOvermap_Map_Large != null) return;
		Region.Init_RegionColors();
		int size = CellPixels * Cells;
		Texture2D colorAreas = new Texture2D(size, size) { name = "tex_RegionsColorAreas_Large" };
		Color[] pixels = new Color[size * size];
		for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.black;
		holder.map_Large_MapRegionInfoArr = new MapRegionInfo[Region.regionColors.Length];
		Transform map = new GameObject("Overmap_Map_Large").transform;
		Transform nodes = new GameObject("Nodes").transform;
		nodes.SetParent(map, false);
		new GameObject("All").transform.SetParent(map, false);
		new GameObject("Background").transform.SetParent(map, false);
		StringBuilder areas = new StringBuilder();
		for (int i = 0; i < holder.map_Large_MapRegionInfoArr.Length; i++) {
			Vector2 cell = RegionCell(i);
			for (int y = 0; y < CellPixels; y++) {
				for (int x = 0; x < CellPixels; x++) pixels[((int)cell.y * CellPixels + y) * size + (int)cell.x * CellPixels + x] = Region.regionColors[i];
			}
			Sprite lines = Sprite.Create(Texture2D.Blank("regionLines_" + i, CellPixels, CellPixels), new Rect(0, 0, CellPixels, CellPixels), Vector2.zero);
			holder.map_Large_MapRegionInfoArr[i] = new MapRegionInfo {
				regionArea = Texture2D.Blank("regionArea_" + i, CellPixels, CellPixels),
				regionAreaPixelsOrigin = new Vector2(cell.x * CellPixels, cell.y * CellPixels),
				regionLines = lines.texture,
				regionLinesSprite = lines, regionLinesSpriteBlue = lines, regionLinesSpriteRed = lines,
			};
			// Region 0's nodes sit away from the hideout and the player's start.
			// Region 18 is the enemy's main castle (GameHandler's defeatMainCastle), so it stays enemy.
			bool isEnemy = cell.x > 0 || i == 18;
			AddNode(nodes, CellCenterWorld(cell, 0, 60), OvermapNode.Type.Castle, isEnemy, 40, 100);
			AddNode(nodes, CellCenterWorld(cell, -80, 20), OvermapNode.Type.Village, isEnemy, 20, 40);
			AddNode(nodes, CellCenterWorld(cell, 70, -60), OvermapNode.Type.Outpost, isEnemy, 30, 50);
			areas.Append("Region_" + i + "_RoamPositions=");
			Vector2[] roam = { CellCenterWorld(cell, -50, -50), CellCenterWorld(cell, 50, -50), CellCenterWorld(cell, 50, 50), CellCenterWorld(cell, -50, 50) };
			for (int r = 0; r < roam.Length; r++) {
				areas.Append((r > 0 ? ";" : "") + roam[r].x.ToString(CultureInfo.InvariantCulture) + "," + roam[r].y.ToString(CultureInfo.InvariantCulture));
			}
			areas.Append("\n");
		}
		colorAreas.SetPixels(pixels);
		colorAreas.Apply();
		holder.tex_RegionsColorAreas_Large = colorAreas;
		holder.tex_Regions_Lines_Large = Texture2D.Blank("tex_Regions_Lines_Large", size, size);
		holder.mapAreas_Map_Large = new TextAsset(areas.ToString());
		holder.t_pfOvermap_Map_Large = EngineHost.Prefab(map);

		// Walls: the map's edges and the cells outside it, on the default layer.
		Transform walls = new GameObject("Overmap_Map_Large_Walls").transform;
		float world = size * PixelToWorld;
		AddWall(walls, new Vector2(world / 2, -5), new Vector2(world + 20, 10));
		AddWall(walls, new Vector2(world / 2, world + 5), new Vector2(world + 20, 10));
		AddWall(walls, new Vector2(-5, world / 2), new Vector2(10, world + 20));
		AddWall(walls, new Vector2(world + 5, world / 2), new Vector2(10, world + 20));
		float cellWorld = CellPixels * PixelToWorld;
		AddWall(walls, new Vector2(world - 1.5f * cellWorld, world - cellWorld / 2), new Vector2(3 * cellWorld, cellWorld));
		holder.t_pfOvermap_Map_Large_Walls = EngineHost.Prefab(walls);

		// Missing art: two blank frames of node smoke.
		Resources.Register("OvermapNodeSmoke/0", Sprite.Create(Texture2D.Blank("OvermapNodeSmoke_0", 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f)));
		Resources.Register("OvermapNodeSmoke/1", Sprite.Create(Texture2D.Blank("OvermapNodeSmoke_1", 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f)));
	}

	private static void AddNode(Transform nodes, Vector2 position, OvermapNode.Type type, bool isEnemy, int soldiersMin, int soldiersMax) {
		GameObject marker = new GameObject("Node_" + type);
		marker.transform.SetParent(nodes, false);
		marker.transform.position = position;
		marker.AddComponent<OvermapNode_InfoHolder>().overmapNodeInfo = new OvermapNode_Info {
			type = type, nodeMap = NodeMap(type), isEnemy = isEnemy, armySoldierAmountMin = soldiersMin, armySoldierAmountMax = soldiersMax, goldAmountMin = 50, goldAmountMax = 200,
		};
	}

	private static OvermapNode.NodeMap NodeMap(OvermapNode.Type type) {
		switch (type) {
		case OvermapNode.Type.Village: return OvermapNode.NodeMap.Village_1;
		case OvermapNode.Type.Outpost: return OvermapNode.NodeMap.Outpost_1;
		case OvermapNode.Type.Castle: return OvermapNode.NodeMap.Castle_1;
		default: return OvermapNode.NodeMap.Wilderness_1;
		}
	}

	private static void AddWall(Transform walls, Vector2 position, Vector2 size) {
		GameObject wall = new GameObject("Wall");
		wall.transform.SetParent(walls, false);
		wall.transform.position = position;
		wall.AddComponent<BoxCollider2D>().size = size;
	}
}

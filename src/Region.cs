using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One region of the overmap: a colour in the region-colour texture, its castle and its other nodes. The
/// side of the castle is the side of the region. Every so often the castle orders one of the roamers nearby
/// to repair a destroyed node of its side, or else to attack the nearest node of the other side.
/// </summary>
public class Region {

	private const float PIXEL_SIZE = .7f;
	private const float ORDER_TIME = 45f;
	private const float ORDER_RANGE = 300f;
	private const float DEEP_MARGIN = 40f;

	public static Color[] regionColors;
	private static Texture2D texRegionColorAreas;

	public Color regionColor;
	public Texture2D regionArea;
	public Vector2 regionAreaPixelsOrigin;
	public Texture2D regionLines;
	public Sprite regionLinesSprite;
	public Sprite regionLinesSpriteBlue;
	public Sprite regionLinesSpriteRed;

	public OvermapNode castle;
	public List<OvermapNode> nodeList = new List<OvermapNode>();
	public List<Vector3> roamerAreas;

	private float orderTimer;

	/// <summary>
	/// 33 distinct colours, none black: r and g step through 30, 130, 230 and b through 30, 90, 150, 210.
	/// </summary>
	public static void Init_RegionColors() {
		regionColors = new Color[33];
		for (int i = 0; i < regionColors.Length; i++) {
			regionColors[i] = MyUtils.GetColor255(30 + (i % 3) * 100, 30 + (i / 3 % 3) * 100, 30 + (i / 9) * 60, 255);
		}
	}

	public static void Init_Static(Overmap.Map map) {
		texRegionColorAreas = map == Overmap.Map.Large ? SpriteHolder.instance.tex_RegionsColorAreas_Large : SpriteHolder.instance.tex_RegionsColorAreas;
	}

	/// <summary>
	/// The region whose colour is at that world position in the region-colour texture, or null.
	/// </summary>
	public static Region GetRegionWithPosition(Vector3 position) {
		int x = Mathf.FloorToInt(position.x / PIXEL_SIZE);
		int y = Mathf.FloorToInt(position.y / PIXEL_SIZE);
		if (x < 0 || y < 0 || x >= texRegionColorAreas.width || y >= texRegionColorAreas.height) return null;
		Color pixel = texRegionColorAreas.GetPixel(x, y);
		foreach (Region region in Overmap.regionList) {
			if (MyUtils.IsColorSimilar255(pixel, region.regionColor, 5)) return region;
		}
		return null;
	}

	/// <summary>
	/// The first third of the regions is grass, the second desert, the last volcano.
	/// </summary>
	public static OvermapNode.Environment GetRegionEnvironment(Vector2 position) {
		Region region = GetRegionWithPosition(position);
		int index = region == null ? 0 : Overmap.regionList.IndexOf(region);
		return (OvermapNode.Environment)(index * 3 / Overmap.regionList.Count);
	}

	/// <summary>
	/// Inside an enemy region, with no other region within DEEP_MARGIN in any of eight directions.
	/// </summary>
	public static bool IsPositionDeepInEnemyTerritory(Vector2 position) {
		Region region = GetRegionWithPosition(position);
		if (region == null || !region.IsEnemy()) return false;
		for (int i = 0; i < 8; i++) {
			float angle = i * Mathf.PI / 4f;
			Region nearRegion = GetRegionWithPosition(position + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * DEEP_MARGIN);
			if (nearRegion != null && nearRegion != region) return false;
		}
		return true;
	}

	public void SetRoamerAreas(List<Vector3> roamerAreas) {
		this.roamerAreas = roamerAreas;
	}

	public void SetCastle(OvermapNode castle) {
		this.castle = castle;
	}

	public void AddNode(OvermapNode overmapNode) {
		nodeList.Add(overmapNode);
	}

	public void RemoveTemporaryNode(OvermapNode overmapNode) {
		nodeList.Remove(overmapNode);
	}

	public bool IsNodeInRegion(OvermapNode overmapNode) {
		return castle == overmapNode || nodeList.Contains(overmapNode);
	}

	public bool IsEnemy() {
		return castle.IsEnemy();
	}

	public void Update() {
		orderTimer += Overmap.deltaTime;
		if (orderTimer < ORDER_TIME) return;
		orderTimer = 0f;
		OvermapNode target = GetOrderTarget();
		if (target != null) {
			Overmap.RequestRoamerReinforcements(target, castle.IsEnemy(), ORDER_RANGE);
		}
	}

	private OvermapNode GetOrderTarget() {
		foreach (OvermapNode overmapNode in nodeList) {
			if (overmapNode.IsDead() && overmapNode.IsEnemy() == castle.IsEnemy()) return overmapNode;
		}
		OvermapNode target = null;
		foreach (OvermapNode overmapNode in Overmap.nodeList) {
			if (overmapNode.IsDead() || overmapNode.IsEnemy() == castle.IsEnemy() || overmapNode.type == OvermapNode.Type.Hideout) continue;
			if (overmapNode.type == OvermapNode.Type.Castle && !overmapNode.IsCastleVulnerable()) continue;
			float distance = Vector3.Distance(castle.GetPosition(), overmapNode.GetPosition());
			if (distance < ORDER_RANGE && (target == null || distance < Vector3.Distance(castle.GetPosition(), target.GetPosition()))) target = overmapNode;
		}
		return target;
	}

	/// <summary>
	/// Per region: the castle's index in Overmap.nodeList, then its nodes' indices joined with ",".
	/// </summary>
	public static string SaveAll() {
		string[] save = new string[Overmap.regionList.Count];
		for (int i = 0; i < save.Length; i++) {
			Region region = Overmap.regionList[i];
			save[i] = Overmap.nodeList.IndexOf(region.castle) + "#REGION#" + string.Join(",", region.nodeList.ConvertAll(node => "" + Overmap.nodeList.IndexOf(node)));
		}
		return string.Join("#REGIONLIST#", save);
	}

	/// <summary>
	/// Applies to the regions already built. Nodes load later, so they are linked afterwards.
	/// </summary>
	public static void LoadAll(string save) {
		string[] regionSaveArr = MyUtils.SplitString(save, "#REGIONLIST#");
		for (int i = 0; i < regionSaveArr.Length; i++) {
			Region region = Overmap.regionList[i];
			string[] content = MyUtils.SplitString(regionSaveArr[i], "#REGION#");
			SaveLoad.LinkReferences += () => {
				region.castle = MyUtils.Load_Index(Overmap.nodeList, content[0]);
				if (content[1] == "") return;
				foreach (string index in content[1].Split(',')) {
					region.nodeList.Add(Overmap.nodeList[int.Parse(index)]);
				}
			};
		}
	}
}

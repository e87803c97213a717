/*
 * Keeps the whole overmap as static state: the active map layout, the regions, the nodes, and the
 * lists of roamers, convoys, heroes, buildings and rocks, plus the player's hero and hideout. Init
 * builds a fresh map from scene prefabs and textures, while Load rebuilds it from a string written
 * by Save; only one of them runs until ResetInit clears the shared flag. Update advances every
 * unit each frame and prunes those that report dead, and other classes call the spawn, reinforce
 * and died methods to add or remove units while broadcasting events. Saved references point at
 * units by their index in these lists, so the lists must hold the same contents in the same order
 * between Save and Load.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public static class Overmap {

	/// <summary>
	/// Selects which layout is built; Alpha builds 9 regions and Large builds 33, one more than the
	/// region amount in BuildOvermap_Regions.
	/// </summary>
	public enum Map {
		Alpha,
		Large,
	}
	/// <summary>
	/// Layout picked by Init or read back by Load; it decides which textures, prefab and region
	/// data the build steps read, and it is written into field 7 of the save.
	/// </summary>
	public static Overmap.Map map;

	/// <summary>
	/// Guards Init and Load so only the first call after a reset builds anything; ResetInit sets it
	/// back to false.
	/// </summary>
	private static bool isInit = false;
	/// <summary>
	/// Set to true by both Init and Load; nothing in this class sets it back to false.
	/// </summary>
	public static bool fogOfWarRenderTextureClear = false;
	
	public static Color colorFriendly;
	public static Color colorEnemy;

	public static Texture2D texRegionVisibleAreas;
	public static Sprite spriteRegionVisibleAreas;

	/// <summary>
	/// Indexed by region number; index 0 is the region that holds the player hideout and is read as
	/// the neutral region by GetOvermapTimerModifier.
	/// </summary>
	public static List<Region> regionList;
	/// <summary>
	/// All permanent nodes, including the player hideout that Init appends last; saved references
	/// point at nodes by their index in this list.
	/// </summary>
	public static List<OvermapNode> nodeList;
	public static List<Overmap_Roamer> roamerList;
	public static List<Overmap_Convoy> convoyList;
	public static List<Overmap_Hero> heroList;
	public static List<Overmap_Building> buildingList;
	public static List<Overmap_Rock> rockList;

	/// <summary>
	/// Built by hand in Init rather than from the prefab, and used as the fallback friendly castle
	/// in GetClosestCastle.
	/// </summary>
	public static OvermapNode overmapNodePlayerHideout;
	public static Overmap_Hero overmapPlayer;

	/// <summary>
	/// A single extra node that Update ticks and LoadedOvermap removes from all regions; it is
	/// separate from temporaryNodeList.
	/// </summary>
	public static OvermapNode temporaryNode;
	/// <summary>
	/// Nodes that Update ticks until IsTemporaryNodeFinished returns true, then drops from every
	/// region and from this list.
	/// </summary>
	public static List<OvermapNode> temporaryNodeList;

	/// <summary>
	/// Frame delta from the latest Update call, kept for other code to read.
	/// </summary>
	public static float deltaTime;

	public static bool AlreadyRanInit() {
		return isInit;
	}

	/// <summary>
	/// Only clears the flag and resets game state, feed and stats; the lists keep their contents
	/// until the next Init or Load replaces them.
	/// </summary>
	public static void ResetInit() {
		isInit = false;
		GameState.ResetInit();
		OvermapFeed.ResetInit();
		GameState_Stats.Init();
	}

	public static void Init(GameState.GameMode gameMode) {
		// The flag is set before any building, so a second Init, or a Load after it, returns at
		// once until ResetInit.
		if (isInit) return;
		fogOfWarRenderTextureClear = true;
		isInit = true;

		colorFriendly = MyUtils.GetColor255(0, 149, 255, 255);
		colorEnemy = MyUtils.GetColor255(214, 36, 36, 255);

		// The layout is fixed to Large here, so the Large positions in the branches below are the
		// ones that apply.
		map = Map.Large;

		// Creates the pathfinding grid of 144 by 144 from the region colour texture, before
		// regions and map areas are built.
		new MyPathfinding(144, 144, (map == Map.Alpha ? SpriteHolder.instance.tex_RegionsColorAreas : SpriteHolder.instance.tex_RegionsColorAreas_Large));

		Region.Init_RegionColors();
		Overmap_Battle.Init_Static();
		// Map areas are built before the roam-area lookup below, which reads its keys from
		// Overmap_MapAreas.areasDic.
		OvermapBuilder.Build_MapAreas(map);
		Region.Init_Static(map);
		OvermapFeed.Init();
		GameState.Init(gameMode);

		regionList = new List<Region>();
		nodeList = new List<OvermapNode>();
		temporaryNodeList = new List<OvermapNode>();
		
		// Regions come before nodes because BuildOvermap_Nodes looks up each node's region by
		// position and attaches castles and nodes to it.
		BuildOvermap_Regions(map);
		BuildOvermap_Nodes(map);

		for (int i = 0; i < regionList.Count; i++) {
			// Each region reads its roam positions by index, for example region 3 reads
			// Region_3_RoamPositions, so every region index needs an entry in the dictionary.
			regionList[i].SetRoamerAreas(Overmap_MapAreas.areasDic["Region_" + i + "_RoamPositions"]);
		}

		// The hideout sits in region 0, holds up to 50 soldiers and 100000 gold, and is appended
		// to nodeList after all prefab nodes, so its index follows theirs.
		overmapNodePlayerHideout = new OvermapNode();
		if (map == Overmap.Map.Alpha) overmapNodePlayerHideout.position = new Vector2(385.5f, 32.8f);
		if (map == Overmap.Map.Large) overmapNodePlayerHideout.position = new Vector2(744.5f, 32.8f);
		overmapNodePlayerHideout.type = OvermapNode.Type.Hideout;
		overmapNodePlayerHideout.armySoldierAmountMin = 0;
		overmapNodePlayerHideout.armySoldierAmountMax = 50;
		overmapNodePlayerHideout.armySoldierAmountMaxBase = overmapNodePlayerHideout.armySoldierAmountMax;
		overmapNodePlayerHideout.goldAmountMin = 0;
		overmapNodePlayerHideout.goldAmountMax = 100000;
		overmapNodePlayerHideout.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNodePlayerHideout, false, 0);
		overmapNodePlayerHideout.region = regionList[0];
		overmapNodePlayerHideout.SetOvermapNodeInfo(OvermapNode_Info.GetHideoutNodeInfo());
		overmapNodePlayerHideout.Init();

		nodeList.Add(overmapNodePlayerHideout);

		// The unit lists are created before the castles spawn their roamers in the loop below.
		roamerList = new List<Overmap_Roamer>();
		convoyList = new List<Overmap_Convoy>();
		heroList = new List<Overmap_Hero>();
		buildingList = new List<Overmap_Building>();
		rockList = new List<Overmap_Rock>();

		Overmap_Hero player = null;
		// The player hero starts at the hideout's x and 22.2 units above it (y 55 against 32.8),
		// and is stored both here and in GameState.playerInfo.
		if (map == Overmap.Map.Alpha) player = new Overmap_Hero(new Vector2(385.5f, 55f), GameState.playerInfo.army, GameState.playerInfo.skeleton);
		if (map == Overmap.Map.Large) player = new Overmap_Hero(new Vector2(744.5f, 55f), GameState.playerInfo.army, GameState.playerInfo.skeleton);

		overmapPlayer = player;
		GameState.playerInfo.overmapHero = player;
		// After Init the player is the first entry of heroList; GetFriendlyHeroAmount skips it
		// through IsPlayer.
		heroList.Add(player);

		foreach (Region region in regionList) {
			// Each castle spawns its starting roamers only after the unit lists and roam areas are
			// in place.
			region.castle.Init_SpawnAllRoamers();
		}

		TintRegionColors();
	}

	/// <summary>
	/// Adds the starting heroes for a layout; Init does not call it, so it has to run after Init
	/// has filled regionList and heroList. Any value other than Large falls into the Alpha case. In
	/// Large most heroes start at the first roam position of their region, and regions 32 and 18
	/// each receive two heroes.
	/// </summary>
	public static void SpawnInitialHeroes(Overmap.Map map) {
		switch (map) {
		default:
		case Overmap.Map.Alpha:
			// Alpha refers to regions 1 to 8, which exist because Alpha builds 9 regions.
			heroList.Add(new Overmap_Hero(new Vector2(380f, 350f), true, 50, regionList[1], 0));
			heroList.Add(new Overmap_Hero(new Vector2(380f, 500f), true, 50, regionList[3], 2));
			heroList.Add(new Overmap_Hero(new Vector2(400f, 500f), true, 40, regionList[2], 1));

			heroList.Add(new Overmap_Hero(new Vector2(380f, 500f), true, 50, regionList[7], 4));
			heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 60, regionList[4], 5));
			heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 80, regionList[6], 5));

			heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 50, regionList[8], 3));
			heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 40, regionList[6], 3));
			heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 40, regionList[5], 4));
			break;
		case Overmap.Map.Large:
			heroList.Add(new Overmap_Hero(new Vector2(780f, 350f), true, 50, regionList[1], 0));
			heroList.Add(new Overmap_Hero(new Vector2(780f, 350f), true, 50, regionList[3], 2));
			heroList.Add(new Overmap_Hero(new Vector2(780f, 350f), true, 40, regionList[2], 1));

			// roamerAreas[0] needs each referenced region to have at least one roam position,
			// which SetRoamerAreas supplies.
			heroList.Add(new Overmap_Hero(regionList[26].roamerAreas[0], true, 50, regionList[26], 4));
			heroList.Add(new Overmap_Hero(regionList[4].roamerAreas[0], true, 60, regionList[4], 5));
			heroList.Add(new Overmap_Hero(regionList[9].roamerAreas[0], true, 80, regionList[9], 5));

			heroList.Add(new Overmap_Hero(regionList[30].roamerAreas[0], true, 50, regionList[30], 3));
			heroList.Add(new Overmap_Hero(regionList[6].roamerAreas[0], true, 40, regionList[6], 3));
			heroList.Add(new Overmap_Hero(regionList[11].roamerAreas[0], true, 40, regionList[11], 4));

			heroList.Add(new Overmap_Hero(regionList[19].roamerAreas[0], true, 100, regionList[19], 5));
			heroList.Add(new Overmap_Hero(regionList[23].roamerAreas[0], true, 100, regionList[23], 5));
			heroList.Add(new Overmap_Hero(regionList[25].roamerAreas[0], true, 100, regionList[25], 5));

			heroList.Add(new Overmap_Hero(regionList[10].roamerAreas[0], true, 80, regionList[10], 4));
			heroList.Add(new Overmap_Hero(regionList[28].roamerAreas[0], true, 80, regionList[28], 4));
			heroList.Add(new Overmap_Hero(regionList[29].roamerAreas[0], true, 100, regionList[29], 5));

			heroList.Add(new Overmap_Hero(regionList[32].roamerAreas[0], true, 100, regionList[32], 5));
			heroList.Add(new Overmap_Hero(regionList[32].roamerAreas[0], true, 100, regionList[32], 5));
			heroList.Add(new Overmap_Hero(regionList[14].roamerAreas[0], true, 80, regionList[14], 4));
			heroList.Add(new Overmap_Hero(regionList[18].roamerAreas[0], true, 100, regionList[18], 5));
			heroList.Add(new Overmap_Hero(regionList[18].roamerAreas[0], true, 100, regionList[18], 5));
			break;
		}
	}

	/// <summary>
	/// Rebuilds the overmap from a string made by Save, split on the #OVERMAP# marker into fields
	/// read by position; it shares the isInit guard with Init.
	/// </summary>
	public static void Load(string save) {
		if (isInit) return;
		fogOfWarRenderTextureClear = true;
		isInit = true;

		colorFriendly = MyUtils.GetColor255(0, 149, 255, 255);
		colorEnemy = MyUtils.GetColor255(214, 36, 36, 255);

		string[] content = MyUtils.SplitString(save, "#OVERMAP#");

		// Field 7 holds the layout name written by Save; StringArrPushIfIndex is called with Alpha
		// for that index before it is read, and the same pattern with an empty string guards
		// fields 8 and 9 below.
		MyUtils.StringArrPushIfIndex(7, ref content, "Alpha");
		map = MyUtils.GetEnumFromString<Map>(content[7]);

		Texture2D texRegionColorAreas;
		int width, height;
		// Unlike Init, the grid size here follows the layout: 72 by 72 for Alpha and 144 by 144
		// for Large.
		switch (map) {
			default:
			case Map.Alpha:
				texRegionColorAreas = SpriteHolder.instance.tex_RegionsColorAreas;
				width = 72;
				height = 72;
				break;
			case Map.Large:
				texRegionColorAreas = SpriteHolder.instance.tex_RegionsColorAreas_Large;
				width = 144;
				height = 144;
				break;
		}		

		new MyPathfinding(width, height, texRegionColorAreas);

		// The same static setup as Init, but GameState.Init is not called on this path.
		Region.Init_RegionColors();
		Overmap_Battle.Init_Static();
		OvermapBuilder.Build_MapAreas(map);
		Region.Init_Static(map);
		OvermapFeed.Init();
		
		regionList = new List<Region>();
		
		// Regions are created from asset data first and then given their saved state from field 2,
		// so LoadAll works on a list that already has one entry per region.
		BuildOvermap_Regions(map);

		Region.LoadAll(content[2]);

		// Set roaming areas
		for (int i = 0; i < regionList.Count; i++) {
			regionList[i].SetRoamerAreas(Overmap_MapAreas.areasDic["Region_" + i + "_RoamPositions"]);
		}

		// Roamers, convoys and heroes come from fields 0, 4 and 5; each list splits its entries on
		// its own marker.
		roamerList = MyUtils.Load_List<Overmap_Roamer>(content[0], Overmap_Roamer.Load, "#OVERMAPROAMERLIST#");
		convoyList = MyUtils.Load_List<Overmap_Convoy>(content[4], Overmap_Convoy.Load, "#OVERMAPCONVOYLIST#");
		heroList = MyUtils.Load_List<Overmap_Hero>(content[5], Overmap_Hero.Load, "#OVERMAPHEROLIST#");
		
		MyUtils.StringArrPushIfIndex(8, ref content, string.Empty);
		buildingList = MyUtils.Load_List<Overmap_Building>(content[8], Overmap_Building.Load, "#OVERMAPBUILDINGLIST#");
		MyUtils.StringArrPushIfIndex(9, ref content, string.Empty);
		rockList = MyUtils.Load_List<Overmap_Rock>(content[9], Overmap_Rock.Load, "#OVERMAPROCKLIST#");

		// The player hero index from field 1 is resolved only when SaveLoad.LinkReferences is
		// invoked; the lambda captures content, and until then overmapPlayer keeps whatever value
		// it had.
		SaveLoad.LinkReferences += () => {
			overmapPlayer = MyUtils.Load_Index<Overmap_Hero>(heroList, content[1]);
		};

		// Nodes come from field 3; no nodes are built from the prefab on this path, so the hideout
		// is found again by its saved index in field 6.
		nodeList = MyUtils.Load_List<OvermapNode>(content[3], OvermapNode.Load, "#OVERMAPNODELIST#");
		// Temporary nodes are not part of the save, so the list starts empty after a load.
		temporaryNodeList = new List<OvermapNode>();

		overmapNodePlayerHideout = MyUtils.Load_Index<OvermapNode>(nodeList, content[6]);
	}

	/// <summary>
	/// Creates regionAmount + 1 regions, giving indices 0 to 8 for Alpha and 0 to 32 for Large, and
	/// copies each one's colour, area and border sprites from the layout's asset array at the same
	/// index. That array and Region.regionColors need at least that many entries.
	/// </summary>
	private static void BuildOvermap_Regions(Overmap.Map map) {
		Transform tMap;
		Texture2D texBorderLines;
		Texture2D texRegionColorAreas;
		int regionAmount;
		switch (map) {
			default:
			case Map.Alpha:
				tMap = SpriteHolder.instance.t_pfOvermap_Map;
				texBorderLines = SpriteHolder.instance.tex_Regions_Lines;
				texRegionColorAreas = SpriteHolder.instance.tex_RegionsColorAreas;
				regionAmount = 8;
				break;
			case Map.Large:
				tMap = SpriteHolder.instance.t_pfOvermap_Map_Large;
				texBorderLines = SpriteHolder.instance.tex_Regions_Lines_Large;
				texRegionColorAreas = SpriteHolder.instance.tex_RegionsColorAreas_Large;
				regionAmount = 32;
				break;
		}

		for (int i = 0; i < regionAmount + 1; i++) {
			Region region = new Region();
			regionList.Add(region);

			// The region colour is what ties a region to its pixels in the colour-area texture.
			region.regionColor = Region.regionColors[i];

			switch (map) {
				default:
				case Map.Alpha:
					region.regionArea = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionArea;
					region.regionAreaPixelsOrigin = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionAreaPixelsOrigin;
					region.regionLines = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionLines;
					region.regionLinesSprite = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionLinesSprite;
					region.regionLinesSpriteBlue = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionLinesSpriteBlue;
					region.regionLinesSpriteRed = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionLinesSpriteRed;
					break;
				case Map.Large:
					region.regionArea = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionArea;
					region.regionAreaPixelsOrigin = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionAreaPixelsOrigin;
					region.regionLines = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionLines;
					region.regionLinesSprite = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionLinesSprite;
					region.regionLinesSpriteBlue = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionLinesSpriteBlue;
					region.regionLinesSpriteRed = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionLinesSpriteRed;
					break;
			}
		}
	}

	/// <summary>
	/// Works on the Large layout: for each of its 33 region colours it writes three PNG files into
	/// the working directory, holding the region's border lines and the same lines tinted with the
	/// enemy and the friendly colour, each cropped to the region's bounding box. It also appends a
	/// new Region per colour to regionList.
	/// </summary>
	private static void SaveMapLargePNGs() {
		Map map = Map.Large;

		Texture2D texBorderLines;
		Texture2D texRegionColorAreas;
		int regionAmount;
		switch (map) {
			default:
			case Map.Alpha:
				texBorderLines = SpriteHolder.instance.tex_Regions_Lines;
				texRegionColorAreas = SpriteHolder.instance.tex_RegionsColorAreas;
				regionAmount = 8;
				break;
			case Map.Large:
				texBorderLines = SpriteHolder.instance.tex_Regions_Lines_Large;
				texRegionColorAreas = SpriteHolder.instance.tex_RegionsColorAreas_Large;
				regionAmount = 32;
				break;
		}
		
		Color clear = new Color(0f, 0f, 0f, 0f);
		Color black = new Color(0f, 0f, 0f, 1f);
		
		Color white = new Color(1f, 1f, 1f, 1f);
		
		// Full-size fill arrays: opaque black for the area texture and fully transparent for the
		// three line textures, so pixels outside the region stay clear.
		Color[] colorArrBlack = new Color[texRegionColorAreas.width * texRegionColorAreas.height];
		for (int i = 0; i < colorArrBlack.Length; i++) {
			colorArrBlack[i] = black;
		}

		Color[] colorArrClear = new Color[texRegionColorAreas.width * texRegionColorAreas.height];
		for (int i = 0; i < colorArrClear.Length; i++) {
			colorArrClear[i] = clear;
		}

		for (int i = 0; i < regionAmount + 1; i++) {
			Region region = new Region();
			regionList.Add(region);

			region.regionColor = Region.regionColors[i];


			Texture2D texRegionArea = new Texture2D(texRegionColorAreas.width, texRegionColorAreas.height, TextureFormat.RGB24, false);
			Texture2D texRegionLines = new Texture2D(texBorderLines.width, texBorderLines.height, TextureFormat.RGBA32, false);
			Texture2D texRegionLines_Red = new Texture2D(texBorderLines.width, texBorderLines.height, TextureFormat.RGBA32, false);
			Texture2D texRegionLines_Blue = new Texture2D(texBorderLines.width, texBorderLines.height, TextureFormat.RGBA32, false);
			texRegionArea.SetPixels(0, 0, texRegionColorAreas.width, texRegionColorAreas.height, colorArrBlack);
			texRegionLines.SetPixels(0, 0, texBorderLines.width, texBorderLines.height, colorArrClear);
			texRegionLines_Red.SetPixels(0, 0, texBorderLines.width, texBorderLines.height, colorArrClear);
			texRegionLines_Blue.SetPixels(0, 0, texBorderLines.width, texBorderLines.height, colorArrClear);

			// The minimums start high and the maximums at 0, so the first matching pixel sets all
			// four bounds.
			int areaMinX = 2040;
			int areaMinY = 2048;
			int areaMaxX = 0;
			int areaMaxY = 0;

			for (int x = 0; x < texRegionColorAreas.width; x ++) {
				for (int y = 0; y < texRegionColorAreas.height; y++) {
					Color pixel = texRegionColorAreas.GetPixel(x, y);

					// A pixel belongs to the region when IsColorSimilar255 accepts it against the
					// region colour with tolerance 5; only those pixels grow the bounding box and
					// receive border-line pixels.
					if (MyUtils.IsColorSimilar255(pixel, region.regionColor, 5)) {
						if (x < areaMinX) areaMinX = x;
						if (y < areaMinY) areaMinY = y;
						if (x > areaMaxX) areaMaxX = x;
						if (y > areaMaxY) areaMaxY = y;
					
						texRegionLines.SetPixel(x, y, texBorderLines.GetPixel(x, y));
						// The tinted copies read colorEnemy and colorFriendly, so those colours
						// have to be set before this runs.
						texRegionLines_Red.SetPixel(x, y, MyUtils.TintColor(texBorderLines.GetPixel(x, y), colorEnemy));
						texRegionLines_Blue.SetPixel(x, y, MyUtils.TintColor(texBorderLines.GetPixel(x, y), colorFriendly));
					}
				}
			}

			// Max minus min plus one, so the last matching row and column are in the crop. For
			// example, x from 10 to 20 gives a width of 11.
			int areaWidth = areaMaxX - areaMinX + 1;
			int areaHeight = areaMaxY - areaMinY + 1;

			texRegionLines.Apply();
			texRegionLines_Red.Apply();
			texRegionLines_Blue.Apply();

			Debug.Log("Region: " + i + " ## " + areaMinX + ", " + areaMinY);

			Texture2D tex = new Texture2D(areaWidth, areaHeight, TextureFormat.RGBA32, false);
			// Each output copies only the bounding-box rectangle, so it is areaWidth by areaHeight
			// with its lower-left corner at (areaMinX, areaMinY).
			tex.SetPixels(texRegionLines.GetPixels(areaMinX, areaMinY, areaWidth, areaHeight));
			byte[] pngData = tex.EncodeToPNG();
			System.IO.File.WriteAllBytes("Map_Large_RegionLines_" + i + ".png", pngData);

			Texture2D texR = new Texture2D(areaWidth, areaHeight, TextureFormat.RGBA32, false);
			texR.SetPixels(texRegionLines_Red.GetPixels(areaMinX, areaMinY, areaWidth, areaHeight));
			byte[] pngDataR = texR.EncodeToPNG();
			System.IO.File.WriteAllBytes("Map_Large_RegionLines_" + i + "_Red.png", pngDataR);

			Texture2D texB = new Texture2D(areaWidth, areaHeight, TextureFormat.RGBA32, false);
			texB.SetPixels(texRegionLines_Blue.GetPixels(areaMinX, areaMinY, areaWidth, areaHeight));
			byte[] pngDataB = texB.EncodeToPNG();
			System.IO.File.WriteAllBytes("Map_Large_RegionLines_" + i + "_Blue.png", pngDataB);
		}
	}

	/// <summary>
	/// Turns each child of the map prefab's Nodes object into an OvermapNode at the child's
	/// position, configured from its OvermapNode_InfoHolder component. The region is found by
	/// position, so BuildOvermap_Regions has to run first; castle-type nodes become their region's
	/// castle and every other node joins the region's node list.
	/// </summary>
	private static void BuildOvermap_Nodes(Overmap.Map map) {
		Transform tMap;
		switch (map) {
			default:
			case Map.Alpha:
				tMap = SpriteHolder.instance.t_pfOvermap_Map;
				break;
			case Map.Large:
				tMap = SpriteHolder.instance.t_pfOvermap_Map_Large;
				break;
		}
		
		foreach (Transform t in tMap.Find("Nodes")) {
			OvermapNode overmapNode = new OvermapNode();
			overmapNode.position = t.position;
			
			OvermapNode_Info nodeInfo = t.GetComponent<OvermapNode_InfoHolder>().overmapNodeInfo;
			overmapNode.SetOvermapNodeInfo(nodeInfo);
			overmapNode.SetupNodeMap(nodeInfo.nodeMap);
			
			// The army holder takes its side from the node info and gets -1 as its last argument,
			// where the hand-built hideout passes 0.
			overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, nodeInfo.isEnemy, -1);

			nodeList.Add(overmapNode);
			
			Region region = Region.GetRegionWithPosition(overmapNode.position);
			overmapNode.region = region;
			// Init runs after the region is assigned, and the type check below reads the type as
			// it stands after Init.
			overmapNode.Init();
			if (overmapNode.type == OvermapNode.Type.Castle) {
				region.SetCastle(overmapNode);
			} else {
				region.AddNode(overmapNode);
			}
		}
	}
	
	public static void TintRegionColors() {
	}


	/// <summary>
	/// Returns false when any hero, any recruit offered by any node, or the player hero already has
	/// this name. Heroes and recruits are compared with NameEquals, the player with GetName and ==;
	/// a null list is skipped, as is a hero with no heroInfo.
	/// </summary>
	public static bool IsHeroNameUnique(string Name) {
		if (heroList != null) {
			foreach (Overmap_Hero hero in heroList) {
				if (hero.heroInfo != null && hero.heroInfo.NameEquals(Name)) {
					return false;
				}
			}
		}
		if (nodeList != null) {
			foreach (OvermapNode overmapNode in nodeList) {
				foreach (Hero_Recruit_Info recruitInfo in overmapNode.heroRecruitInfoList) {
					if (recruitInfo.heroInfo.NameEquals(Name)) {
						return false;
					}
				}
			}
		}
		if (overmapPlayer != null && overmapPlayer.heroInfo != null && overmapPlayer.GetName() == Name) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Counts how much of region 0 is cleared: one point when its first node is not enemy or is
	/// dead, one more when its castle is not enemy. A dead first node with an enemy castle gives 1
	/// and returns 0.07; both cleared gives 2 and returns 0.13. Region 0 needs at least one node
	/// and a castle.
	/// </summary>
	public static float GetOvermapTimerModifier() {
		Region neutralRegion = regionList[0];
		int clearedStatus = 0;
		// Forced Level?
		if (!neutralRegion.nodeList[0].IsEnemy() || neutralRegion.nodeList[0].IsDead()) {
			clearedStatus++;
		}
		// Boss Room?
		if (!neutralRegion.castle.IsEnemy()) {
			clearedStatus++;
		}
		
		switch (clearedStatus) {
			case 0:
				return 0.04f;
			case 1:
				return 0.07f;
			default:
				return 0.13f;
		}
	}
	

	public static void RegionTakenOver(Region region) {
		TintRegionColors();
		OvermapHandler.instance.ShowTintedRegions();
	}
	
	
	/// <summary>
	/// Cleans up the overmap: drops the single temporary node from every region, then prunes dead
	/// roamers, also removing them from their castle, and dead convoys before the battle system's
	/// own cleanup.
	/// </summary>
	public static void LoadedOvermap() {
		if (temporaryNode != null) {
			foreach (Region region in regionList) {
				region.RemoveTemporaryNode(temporaryNode);
			}
			temporaryNode = null;
		}
		for (int i = 0; i < roamerList.Count; i++) {
			Overmap_Roamer roamer = roamerList[i];
			if (roamer.IsDead()) {
				roamer.castle.RemoveRoamer(roamer);
				roamerList.RemoveAt(i);
				// Stepping i back after RemoveAt keeps the item that shifted into slot i from
				// being skipped.
				i--;
			}
		}
		for (int i = 0; i < convoyList.Count; i++) {
			Overmap_Convoy convoy = convoyList[i];
			if (convoy.IsDead()) {
				convoyList.RemoveAt(i);
				i--;
			}
		}

		Overmap_Battle.LoadedOvermap();
	}

	/// <summary>
	/// The delta is stored and added to GameState.overmapTimer, then regions, nodes, roamers,
	/// convoys, heroes, buildings, rocks and temporary nodes update in that order, and overmap
	/// battles update last with the same delta.
	/// </summary>
	public static void Update(float deltaTime) {
		Overmap.deltaTime = deltaTime;

		GameState.overmapTimer += Overmap.deltaTime;
		
		for (int i = 0; i < regionList.Count; i++) {
			regionList[i].Update();
		}
		for (int i = 0; i < nodeList.Count; i++) {
			nodeList[i].Update();
		}
		// Roamers iterate over a copy, so removing one here or during its own Update does not
		// disturb the loop; a roamer that is dead after its Update leaves the real list.
		List<Overmap_Roamer> roamerListClone = new List<Overmap_Roamer>(roamerList);
		for (int i = 0; i < roamerListClone.Count; i++) {
			Overmap_Roamer roamer = roamerListClone[i];
			roamer.Update();
			if (roamer.IsDead()) {
				roamerList.Remove(roamer);
			}
		}
		foreach (Overmap_Convoy convoy in new List<Overmap_Convoy>(convoyList)) {
			convoy.Update();
			if (convoy.IsDead()) {
				convoyList.Remove(convoy);
			}
		}
		// Heroes iterate by index over the live list with Count read on each pass, and dead heroes
		// are not pruned here.
		for (int i = 0; i < heroList.Count; i++) {
			heroList[i].Update();
		}
		foreach (Overmap_Building building in new List<Overmap_Building>(buildingList)) {
			building.Update();
			if (building.IsDead()) {
				buildingList.Remove(building);
			}
		}
		// Rocks iterate over a copy but are not pruned here; they leave the list through
		// DestroyRock.
		foreach (Overmap_Rock rock in new List<Overmap_Rock>(rockList)) {
			rock.Update();
		}
		
		// Finished temporary nodes are removed from every region and from this list, with i
		// stepped back as in LoadedOvermap; unfinished ones update.
		for (int i = 0; i < temporaryNodeList.Count; i++) {
			OvermapNode node = temporaryNodeList[i];
			if (node.IsTemporaryNodeFinished()) {
				foreach (Region region in regionList) {
					region.RemoveTemporaryNode(node);
				}
				temporaryNodeList.RemoveAt(i);
				i--;
			} else {
				node.Update();
			}
		}
		if (temporaryNode != null) {
			temporaryNode.Update();
		}

		Overmap_Battle.Update_Static(deltaTime);
	}




	/// <summary>
	/// Only adds to the list; Update then ticks the node and drops it from the regions once it
	/// reports finished.
	/// </summary>
	public static void AddTemporaryNode(OvermapNode overmapNode) {
		temporaryNodeList.Add(overmapNode);
	}

	/// <summary>
	/// Removes the node from every region and from the list at once, without waiting for it to
	/// finish.
	/// </summary>
	public static void RemoveTemporaryNode(OvermapNode overmapNode) {
		foreach (Region region in regionList) {
			region.RemoveTemporaryNode(overmapNode);
		}
		temporaryNodeList.Remove(overmapNode);
	}




	/// <summary>
	/// Gathers every unit that can fight, in the order roamers, convoys, heroes, buildings, then
	/// one army holder per node; nodes take part through overmapNodeArmyHolder rather than
	/// themselves, and rocks are not included.
	/// </summary>
	public static List<IOvermapBattleable> GetOvermapBattleableList() {
		List<IOvermapBattleable> overmapBattleableList = new List<IOvermapBattleable>();

		foreach (IOvermapBattleable overmapBattleable in roamerList) {
			overmapBattleableList.Add(overmapBattleable);
		}
		foreach (IOvermapBattleable overmapBattleable in convoyList) {
			overmapBattleableList.Add(overmapBattleable);
		}
		foreach (IOvermapBattleable overmapBattleable in heroList) {
			overmapBattleableList.Add(overmapBattleable);
		}
		foreach (IOvermapBattleable overmapBattleable in buildingList) {
			overmapBattleableList.Add(overmapBattleable);
		}
		foreach (OvermapNode overmapNode in nodeList) {
			overmapBattleableList.Add(overmapNode.overmapNodeArmyHolder);
		}

		return overmapBattleableList;
	}

	/// <summary>
	/// The Vector2 position becomes a Vector3 with z 0, and only items strictly closer than range
	/// are kept, so with range 10 an item at exactly 10 is left out. For nodes the distance uses
	/// the node position while the holder is what gets added.
	/// </summary>
	public static List<IOvermapBattleable> GetOvermapBattleableListWithinRange(Vector2 position, float range) {
		List<IOvermapBattleable> overmapBattleableList = new List<IOvermapBattleable>();
		
		foreach (IOvermapBattleable overmapBattleable in roamerList) {
			if (Vector3.Distance(position, overmapBattleable.GetPosition()) < range) {
				overmapBattleableList.Add(overmapBattleable);
			}
		}
		foreach (IOvermapBattleable overmapBattleable in convoyList) {
			if (Vector3.Distance(position, overmapBattleable.GetPosition()) < range) {
				overmapBattleableList.Add(overmapBattleable);
			}
		}
		foreach (IOvermapBattleable overmapBattleable in heroList) {
			if (Vector3.Distance(position, overmapBattleable.GetPosition()) < range) {
				overmapBattleableList.Add(overmapBattleable);
			}
		}
		foreach (IOvermapBattleable overmapBattleable in buildingList) {
			if (Vector3.Distance(position, overmapBattleable.GetPosition()) < range) {
				overmapBattleableList.Add(overmapBattleable);
			}
		}
		foreach (OvermapNode overmapNode in nodeList) {
			if (Vector3.Distance(position, overmapNode.GetPosition()) < range) {
				overmapBattleableList.Add(overmapNode.overmapNodeArmyHolder);
			}
		}

		return overmapBattleableList;
	}

	/// <summary>
	/// Filters the ranged list down to one side; isEnemy true keeps only items whose IsEnemy() is
	/// true.
	/// </summary>
	public static List<IOvermapBattleable> GetOvermapBattleableListWithinRange(Vector2 position, float range, bool isEnemy) {
		List<IOvermapBattleable> overmapBattleableList = GetOvermapBattleableListWithinRange(position, range);
		for (int i = 0; i < overmapBattleableList.Count; i++) {
			if (overmapBattleableList[i].IsEnemy() != isEnemy) {
				overmapBattleableList.RemoveAt(i);
				i--;
			}
		}
		
		return overmapBattleableList;
	}

	/// <summary>
	/// A unit counts as alive while it is still in its list; roamers, convoys and heroes are
	/// checked, and any other type returns false.
	/// </summary>
	public static bool OvermapUnitStillAlive(IOvermapUnit unit) {
		if (unit is Overmap_Roamer) {
			return roamerList.IndexOf((Overmap_Roamer)unit) != -1;
		}
		if (unit is Overmap_Convoy) {
			return convoyList.IndexOf((Overmap_Convoy)unit) != -1;
		}
		if (unit is Overmap_Hero) {
			return heroList.IndexOf((Overmap_Hero)unit) != -1;
		}
		return false;
	}

	/// <summary>
	/// Returns true as soon as one roamer can reinforce this node, is on the given side, is not in
	/// the active battle and is closer than maxDistance. The region exclusion that
	/// RequestRoamerReinforcements can apply is not checked here.
	/// </summary>
	public static bool CanAnyRoamerGoToReinforce(OvermapNode overmapNode, bool teamIsEnemy, float maxDistance = 100f) {
		foreach (Overmap_Roamer overmapRoamer in roamerList) {
			if (!overmapRoamer.CanReinforceNode(overmapNode)) {
				continue;
			}
			if (overmapRoamer.IsEnemy() != teamIsEnemy) {
				continue;
			}
			if (IsCurrentlyEngagedInBattle(overmapRoamer.GetArmy())) {
				continue;
			}
			float dist = Vector3.Distance(overmapNode.GetPosition(), overmapRoamer.GetPosition());
			if (dist >= maxDistance) {
				continue;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Picks the closest roamer that passes every filter and sends it with GoToReinforceNode.
	/// Roamers at 30 and 60 within the default 100 give the one at 30; a tie keeps the earlier
	/// roamer since the comparison is strict. With ignoreFromThisRegion, roamers whose castle is in
	/// the node's region are skipped. Returns null and sends nobody when none qualifies.
	/// </summary>
	public static Overmap_Roamer RequestRoamerReinforcements(OvermapNode overmapNode, bool teamIsEnemy, float maxDistance = 100f, bool ignoreFromThisRegion = false) {
		Overmap_Roamer goingToReinforce = null;
		for (int i = 0; i < roamerList.Count; i++) {
			Overmap_Roamer overmapRoamer = roamerList[i];
			if (!overmapRoamer.CanReinforceNode(overmapNode)) {
				continue;
			}
			if (overmapRoamer.IsEnemy() != teamIsEnemy) {
				continue;
			}
			if (IsCurrentlyEngagedInBattle(overmapRoamer.GetArmy())) {
				continue;
			}
			float dist = Vector3.Distance(overmapNode.GetPosition(), overmapRoamer.GetPosition());
			if (dist >= maxDistance) {
				continue;
			}
			if (ignoreFromThisRegion && overmapRoamer.castle.region == overmapNode.region) {
				continue;
			}
			if (goingToReinforce == null) {
				goingToReinforce = overmapRoamer;
				continue;
			}
			if (dist < Vector3.Distance(goingToReinforce.GetPosition(), overmapNode.GetPosition())) {
				goingToReinforce = overmapRoamer;
			}
		}
		
		if (goingToReinforce != null) {
			goingToReinforce.GoToReinforceNode(overmapNode);
		}
		return goingToReinforce;
	}
	

	/// <summary>
	/// Each overload adds the convoy to convoyList and broadcasts ConvoySpawned; this one starts
	/// from a free position instead of a node.
	/// </summary>
	public static void SpawnConvoy(Vector2 fromPos, bool isEnemy, OvermapNode to, int soldierAmount, int goldAmount) {
		Overmap_Convoy overmapConvoy = new Overmap_Convoy(fromPos, isEnemy, to, soldierAmount, goldAmount);
		convoyList.Add(overmapConvoy);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoySpawned, overmapConvoy);
	}

	public static void SpawnConvoy(OvermapNode from, int soldierAmount, int goldAmount) {
		// The destination is the castle of the first region that contains from, or null when no
		// region contains it.
		OvermapNode to = GetLinkedCastle(from);
		Overmap_Convoy overmapConvoy = new Overmap_Convoy(from, to, soldierAmount, goldAmount);
		convoyList.Add(overmapConvoy);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoySpawned, overmapConvoy);
	}

	public static void SpawnConvoy(OvermapNode from, OvermapNode to, int soldierAmount, int goldAmount) {
		Overmap_Convoy overmapConvoy = new Overmap_Convoy(from, to, soldierAmount, goldAmount);
		convoyList.Add(overmapConvoy);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoySpawned, overmapConvoy);
	}
	
	/// <summary>
	/// Hands the convoy's gold and soldier count to its destination node, then removes the convoy
	/// and broadcasts.
	/// </summary>
	public static void ConvoyReachedDestination(Overmap_Convoy overmapConvoy) {
		OvermapNode overmapNode = overmapConvoy.to;
		overmapNode.AddGoldAmount(overmapConvoy.goldAmount);
		overmapNode.AddReinforcements(overmapConvoy.army.soldierAmount);
		convoyList.Remove(overmapConvoy);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoyReachedDestination, overmapConvoy);
	}


	public static Overmap_Building SpawnBuilding(Vector2 position, bool isEnemy, Overmap_Building.Type buildingType) {
		Overmap_Building building = new Overmap_Building(position, isEnemy, buildingType);
		buildingList.Add(building);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_BuildingSpawned, building);
		return building;
	}

	/// <summary>
	/// Once removed, the building is no longer updated, saved or returned in the battleable lists.
	/// </summary>
	public static void BuildingDiedInOvermapBattle(Overmap_Building overmapBuilding) {
		buildingList.Remove(overmapBuilding);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_BuildingDiedInOvermapBattle, overmapBuilding);
	}


	/// <summary>
	/// Rocks stay in rockList and update each frame until DestroyRock removes them.
	/// </summary>
	public static Overmap_Rock SpawnRock(Vector2 position, IOvermapBattleable target, int damage) {
		Overmap_Rock rock = new Overmap_Rock(position, target, damage);
		rockList.Add(rock);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_RockSpawned, rock);
		return rock;
	}

	public static void DestroyRock(Overmap_Rock overmapRock) {
		rockList.Remove(overmapRock);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_RockDestroyed, overmapRock);
	}


	/// <summary>
	/// Same as SpawnRoamer but without broadcasting RoamerSpawned.
	/// </summary>
	public static Overmap_Roamer SpawnRoamer_Silent(OvermapNode castle, List<Vector3> roamPositionList, int soldierAmount) {
		Overmap_Roamer roamer = new Overmap_Roamer(castle, roamPositionList, soldierAmount);
		roamerList.Add(roamer);
		return roamer;
	}

	public static Overmap_Roamer SpawnRoamer(OvermapNode castle, List<Vector3> roamPositionList, int soldierAmount) {
		Overmap_Roamer roamer = new Overmap_Roamer(castle, roamPositionList, soldierAmount);
		roamerList.Add(roamer);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_RoamerSpawned, roamer);
		return roamer;
	}
	
	/// <summary>
	/// The node first hears of the roamer as an ally or an opponent. If the node's army is in the
	/// active battle, the roamer's soldiers join that army when merging, or its army joins
	/// separately. Otherwise an overmap battle at the node takes the soldiers or the roamer as a
	/// unit; with no such battle the soldiers go into the node's reinforcements. A merged roamer
	/// leaves roamerList.
	/// </summary>
	public static void RoamerReinforcedNode(Overmap_Roamer overmapRoamer, OvermapNode destinationNode, bool mergeIntoDestinationNode) {
		if (overmapRoamer.IsEnemy() == destinationNode.IsEnemy()) {
			destinationNode.RoamerReinforced(overmapRoamer);
		} else {
			destinationNode.RoamerReinforced_Opponent(overmapRoamer);
		}
		if (IsCurrentlyEngagedInBattle(destinationNode)) {
			if (mergeIntoDestinationNode) {
				GameHandler.mapArmiesFighting.AddArmySoldierAmount(overmapRoamer.GetArmy());
			} else {
				GameHandler.mapArmiesFighting.AddArmy(overmapRoamer.GetArmy());
			}
		} else {
			Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithNode(destinationNode);
			if (overmapBattle == null) {
				destinationNode.AddReinforcements(overmapRoamer.army.soldierAmount);
				// Forcing the merge makes the check below remove the roamer, since its soldiers
				// now belong to the node.
				mergeIntoDestinationNode = true;
			} else if (mergeIntoDestinationNode) {
				overmapBattle.ReceiveReinforcements(overmapRoamer.IsEnemy(), overmapRoamer.GetArmy().soldierAmount);
			} else {
				overmapBattle.AddUnit(overmapRoamer);
			}
		}
		if (mergeIntoDestinationNode) {
			roamerList.Remove(overmapRoamer);
		}
		Event_Speaker.Broadcast(Event_Trigger.Overmap_RoamerReinforcedNode, overmapRoamer);
	}

	/// <summary>
	/// Follows RoamerReinforcedNode without the ally or opponent notice, and the hero is never
	/// removed from heroList even when merged. If the node's army is in the active battle after
	/// these steps, GameHandler is told that the hero joined.
	/// </summary>
	public static void HeroReinforcedNode(Overmap_Hero overmapHero, OvermapNode destinationNode, bool mergeIntoDestinationNode) {
		if (IsCurrentlyEngagedInBattle(destinationNode)) {
			if (mergeIntoDestinationNode) {
				GameHandler.mapArmiesFighting.AddArmySoldierAmount(overmapHero.GetArmy());
			} else {
				GameHandler.mapArmiesFighting.AddArmy(overmapHero.GetArmy());
			}
		} else {
			Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithNode(destinationNode);
			if (overmapBattle == null) {
				Debug.LogError("BUG! HERO CANNOT REINFORCE EMPTYNESS");
				destinationNode.AddReinforcements(overmapHero.army.soldierAmount);
				mergeIntoDestinationNode = true;
			} else if (mergeIntoDestinationNode) {
				overmapBattle.ReceiveReinforcements(overmapHero.IsEnemy(), overmapHero.GetArmy().soldierAmount);
			} else {
				overmapBattle.AddUnit(overmapHero);
			}
		}
		if (IsCurrentlyEngagedInBattle(destinationNode)) {
			GameHandler.instance.HeroJoinedBattle(overmapHero);
		}
		Event_Speaker.Broadcast(Event_Trigger.Overmap_HeroReinforcedNode, overmapHero);
	}

	public static void RoamerDiedInOvermapBattle(Overmap_Roamer overmapRoamer) {
		roamerList.Remove(overmapRoamer);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_RoamerDiedInOvermapBattle, overmapRoamer);
	}

	public static void ConvoyDiedInOvermapBattle(Overmap_Convoy overmapConvoy) {
		convoyList.Remove(overmapConvoy);
		Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoyDiedInOvermapBattle, overmapConvoy);
	}



	/// <summary>
	/// Returns the castle of the first region whose IsNodeInRegion accepts the node, or null when
	/// none does.
	/// </summary>
	public static OvermapNode GetLinkedCastle(OvermapNode from) {
		foreach (Region region in regionList) {
			if (region.IsNodeInRegion(from)) {
				return region.castle;
			}
		}
		return null;
	}




	/// <summary>
	/// Builds a wilderness node at the unit's position and environment, wrapping the unit's army.
	/// It is returned but not added to nodeList or any region, and its maximum soldier count is the
	/// army's current count, so an army of 35 gives 35.
	/// </summary>
	public static OvermapNode GenerateWildernessNode(IOvermapUnit overmapUnit) {
		OvermapNode overmapNode = new OvermapNode();
		overmapNode.position = overmapUnit.GetPosition();
		overmapNode.type = OvermapNode.Type.Wilderness;

		overmapNode.environment = Region.GetRegionEnvironment(overmapNode.position);

		overmapNode.overmapUnit = overmapUnit;
		overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_1);

		overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, overmapUnit.GetArmy());
		overmapNode.armySoldierAmountMax = overmapUnit.GetArmy().soldierAmount;
		overmapNode.armySoldierAmountMaxBase = overmapNode.armySoldierAmountMax;
		return overmapNode;
	}

	/// <summary>
	/// Matches the wilderness node but is typed Convoy, with the convoy node map and difficulty 0.
	/// </summary>
	public static OvermapNode GenerateConvoyNode(IOvermapUnit overmapUnit) {
		OvermapNode overmapNode = new OvermapNode();
		overmapNode.position = overmapUnit.GetPosition();
		overmapNode.environment = Region.GetRegionEnvironment(overmapNode.position);
		overmapNode.type = OvermapNode.Type.Convoy;

		overmapNode.overmapUnit = overmapUnit;
		overmapNode.SetupNodeMap(OvermapNode.NodeMap.Convoy_1);
		overmapNode.difficulty = 0;
		
		overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, overmapUnit.GetArmy());
		overmapNode.armySoldierAmountMax = overmapUnit.GetArmy().soldierAmount;
		overmapNode.armySoldierAmountMaxBase = overmapNode.armySoldierAmountMax;
		return overmapNode;
	}

	/// <summary>
	/// Typed Wilderness and wrapping the building's army, but with no overmapUnit set.
	/// </summary>
	public static OvermapNode GenerateOvermapBuildingNode(Overmap_Building overmapBuilding) {
		OvermapNode overmapNode = new OvermapNode();
		overmapNode.position = overmapBuilding.GetPosition();
		overmapNode.type = OvermapNode.Type.Wilderness;

		overmapNode.environment = Region.GetRegionEnvironment(overmapNode.position);

		overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_1);

		overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, overmapBuilding.GetArmy());
		overmapNode.armySoldierAmountMax = overmapBuilding.GetArmy().soldierAmount;
		overmapNode.armySoldierAmountMaxBase = overmapNode.armySoldierAmountMax;
		return overmapNode;
	}



	/// <summary>
	/// Collects each region's castle on the given side and orders them nearest first: for each slot
	/// i, any later castle closer than the one at i is swapped in. Distances 50, 20, 30 become 20,
	/// 50, 30 after slot 0 and 20, 30, 50 after slot 1.
	/// </summary>
	public static List<OvermapNode> GetCastleListSortedByClosest(Vector3 position, bool teamIsEnemy) {
		List<OvermapNode> castleList = new List<OvermapNode>();
		foreach (Region region in regionList) {
			if (region.castle.IsEnemy() == teamIsEnemy) {
				castleList.Add(region.castle);
			}
		}

		for (int i = 0; i < castleList.Count; i++) {
			for (int j = i + 1; j < castleList.Count; j++) {
				if (Vector3.Distance(position, castleList[j].GetPosition()) < Vector3.Distance(position, castleList[i].GetPosition())) {
					// j closer
					OvermapNode overmapNodeSwitch = castleList[i];
					castleList[i] = castleList[j];
					castleList[j] = overmapNodeSwitch;
				}
			}
		}

		return castleList;
	}

	/// <summary>
	/// Returns the nearest castle on the given side, or null when the enemy side has none. For the
	/// friendly side the hideout is also a candidate and is returned when no friendly castle
	/// exists; a tie keeps the earlier pick.
	/// </summary>
	public static OvermapNode GetClosestCastle(Vector3 position, bool teamIsEnemy) {
		OvermapNode closestCastle = null;
		foreach (Region region in regionList) {
			if (region.castle.IsEnemy() == teamIsEnemy) {
				if (closestCastle == null) {
					closestCastle = region.castle;
				} else if (Vector3.Distance(position, region.castle.GetPosition()) < Vector3.Distance(position, closestCastle.GetPosition())) {
					closestCastle = region.castle;
				}
			}
		}

		if (!teamIsEnemy) {
			if (closestCastle == null) {
				closestCastle = overmapNodePlayerHideout;
			} else if (Vector3.Distance(position, overmapNodePlayerHideout.GetPosition()) < Vector3.Distance(position, closestCastle.GetPosition())) {
				closestCastle = overmapNodePlayerHideout;
			}
		}

		return closestCastle;
	}
	


	public static bool IsCurrentlyEngagedInBattle(OvermapNode overmapNode) {
		return IsCurrentlyEngagedInBattle(overmapNode.GetArmy());
	}


	/// <summary>
	/// Outside an active battle every army counts as not engaged; inside one, only armies listed in
	/// GameHandler.mapArmiesFighting do.
	/// </summary>
	public static bool IsCurrentlyEngagedInBattle(Army army) {
		if (GameHandler.IsBattleActive()) {
			return GameHandler.mapArmiesFighting.ContainsArmy(army);
		} else {
			return false;
		}
	}


	/// <summary>
	/// Time is distance plus offset over speed, with speed scaled by
	/// GameHandler.overmapTimerModifier during a battle. Distance 90, offset 10 and speed 5 give
	/// 20; with a modifier of 0.5 it becomes 100 / 2.5 = 40.
	/// </summary>
	public static float GetTimeToTravel(Vector3 startPos, Vector3 endPos, float speed, float distanceOffset) {
		float distance = Vector3.Distance(startPos, endPos) + distanceOffset;
		if (GameHandler.IsBattleActive()) {
			return distance / (speed * GameHandler.overmapTimerModifier);
		} else {
			return distance / (speed);
		}
	}
	
	/// <summary>
	/// Both raid methods pass the node to every roamer's NodeRaided.
	/// </summary>
	public static void NodeRaided(OvermapNode overmapNode) {
		foreach (Overmap_Roamer overmapRoamer in roamerList) {
			overmapRoamer.NodeRaided(overmapNode);
		}
	}

	public static void OvermapNodeRaided(OvermapNode overmapNode) {
		foreach (Overmap_Roamer overmapRoamer in roamerList) {
			overmapRoamer.NodeRaided(overmapNode);
		}
	}



	/// <summary>
	/// Adds the hero, then counts every hero whose IsEnemy() is false with no player exclusion; at
	/// 10 or more the recruit10Knights achievement is tried, on every call past that point.
	/// </summary>
	public static void NewFriendlyHero(Overmap_Hero overmapHero) {
		heroList.Add(overmapHero);

		int friendlyAmount = 0;
		foreach (Overmap_Hero hero in heroList) {
			if (!hero.IsEnemy()) friendlyAmount++;
		}
		if (friendlyAmount >= 10) {
			Steamworks_Stats.TryAchievement("recruit10Knights");
		}

		Event_Speaker.Broadcast(Event_Trigger.Overmap_HeroSpawned, overmapHero);
	}

	/// <summary>
	/// Unlike the count in NewFriendlyHero, this one skips the player.
	/// </summary>
	public static int GetFriendlyHeroAmount() {
		int friendlyAmount = 0;
		foreach (Overmap_Hero hero in heroList) {
			if (hero.IsPlayer()) continue;
			if (!hero.IsEnemy()) friendlyAmount++;
		}
		return friendlyAmount;
	}



	/// <summary>
	/// Encodes a reference as a type letter plus list index, so the fourth roamer becomes R3. Null,
	/// rocks and other types give 0, and an item missing from its list gives index -1, such as N-1.
	/// </summary>
	public static string Save_Index_IOvermapBattleable(IOvermapBattleable overmapBattleable) {
		if (overmapBattleable is OvermapNode) {
			return "N" + nodeList.IndexOf(overmapBattleable as OvermapNode);
		} else if (overmapBattleable is Overmap_Roamer) {
			return "R" + roamerList.IndexOf(overmapBattleable as Overmap_Roamer);
		} else if (overmapBattleable is Overmap_Convoy) {
			return "C" + convoyList.IndexOf(overmapBattleable as Overmap_Convoy);
		} else if (overmapBattleable is Overmap_Hero) {
			return "H" + heroList.IndexOf(overmapBattleable as Overmap_Hero);
		} else if (overmapBattleable is Overmap_Building) {
			return "B" + buildingList.IndexOf(overmapBattleable as Overmap_Building);
		}
		return "0";
	}
	
	/// <summary>
	/// Reverses Save_Index_IOvermapBattleable against the current lists, so they must already hold
	/// the loaded units. 0, index -1, an unknown letter or an unparsable number give null; R3
	/// returns roamerList[3].
	/// </summary>
	public static IOvermapBattleable Load_Index_IOvermapBattleable(string save) {
		if (save == "0") return null;
		
		int index;
		if (save[0] == 'N' && int.TryParse(save.Substring(1), out index) && index != -1) {
			return nodeList[index];
		} else if (save[0] == 'R' && int.TryParse(save.Substring(1), out index) && index != -1) {
			return roamerList[index];
		} else if (save[0] == 'C' && int.TryParse(save.Substring(1), out index) && index != -1) {
			return convoyList[index];
		} else if (save[0] == 'H' && int.TryParse(save.Substring(1), out index) && index != -1) {
			return heroList[index];
		} else if (save[0] == 'B' && int.TryParse(save.Substring(1), out index) && index != -1) {
			return buildingList[index];
		}
		return null;
	}

	/// <summary>
	/// Load reads these fields by position: 0 roamers, 1 player hero index, 2 regions, 3 nodes, 4
	/// convoys, 5 heroes, 6 hideout index, 7 layout name, 8 buildings, 9 rocks. A new field has to
	/// be added at the end and read by Load at the same index.
	/// </summary>
	public static string Save() {
		string[] save = {
			MyUtils.Save_List<Overmap_Roamer>(roamerList, Overmap_Roamer.Save_Static, "#OVERMAPROAMERLIST#"),
			"" + MyUtils.Save_Index<Overmap_Hero>(heroList, overmapPlayer),
			Region.SaveAll(),
			MyUtils.Save_List<OvermapNode>(nodeList, OvermapNode.Save_Static, "#OVERMAPNODELIST#"),
			MyUtils.Save_List<Overmap_Convoy>(convoyList, Overmap_Convoy.Save_Static, "#OVERMAPCONVOYLIST#"),
			MyUtils.Save_List<Overmap_Hero>(heroList, Overmap_Hero.Save_Static, "#OVERMAPHEROLIST#"),
			"" + MyUtils.Save_Index<OvermapNode>(nodeList, overmapNodePlayerHideout),

			"" + map,
			MyUtils.Save_List<Overmap_Building>(buildingList, Overmap_Building.Save_Static, "#OVERMAPBUILDINGLIST#"),
			MyUtils.Save_List<Overmap_Rock>(rockList, Overmap_Rock.Save_Static, "#OVERMAPROCKLIST#"),
		};
		// Joined with the same #OVERMAP# marker that Load splits on.
		return string.Join("#OVERMAP#", save);
	}
}

using System;
using UnityEngine;

/// <summary>
/// The battle scene "GameScene": its UI, cameras, the A* graph, the player's knight, GameHandler with
/// its containers and prefabs, and the overmap behind the battle. The prefabs and battle maps are built
/// once, at boot (the overmap's nodes read the maps' markers), in their plainest working form: each
/// map a walled rectangle with both headquarters, the capture points and the specials of its kind.
/// </summary>
public static class Scene_GameScene {

	private const int LayerObstacles = 8;
	private const int LayerObjects = 14;

	private static GameHandler pfGameHandlerFields;

	public static void Build() {
		GameObject canvas = SceneUI.Panel(null, "GameSceneCanvas");
		canvas.AddComponent<Canvas>();
		Scene_GameSceneUI.Build(canvas.transform);

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.transform.position = new Vector3(0, 0, -10);
		GameObject effectsCamera = new GameObject("EffectsCamera");
		effectsCamera.AddComponent<Camera>().transform.SetParent(camera.transform, false);
		// The dark backdrop GameHandler.EffectsCamera_Enable/Disable fades.
		new GameObject("EffectsCamera_Background").AddComponent<SpriteRenderer>().transform.SetParent(effectsCamera.transform, false);

		GameObject bodies = new GameObject("Mesh_Bodies", typeof(MeshFilter), typeof(MeshRenderer));
		bodies.AddComponent<Generic_Mesh_Script>();

		AstarPath astarPath = new GameObject("AstarPath").AddComponent<AstarPath>();
		astarPath.astarData.gridGraph.collision.mask = GameHandler.layerMaskObstacles;
		// GameHandler.BuildMap sizes the grid in nodes 20 world units apart.
		astarPath.astarData.gridGraph.nodeSize = 20f;

		GameObject player = Inactive("PlayerInstance");
		Body(player.transform);
		Marker(player.transform, "Attacking");
		Marker(player.transform, "Stunned");
		player.AddComponent<UnitAnimation_Base>();
		Player playerComponent = player.AddComponent<Player>();
		playerComponent.pfCombo_Shield = ComboShield();
		player.SetActive(true);

		GameObject heroCircle = new GameObject("HeroCircle");
		heroCircle.AddComponent<SpriteRenderer>().sprite = SpriteHolder.instance.s_Circle;

		GameObject handlerObject = new GameObject("GameHandler");
		Transform handler = handlerObject.transform;
		new GameObject("WallContainer").transform.SetParent(handler, false);
		Transform mapAreas = new GameObject("MapAreas").transform;
		mapAreas.SetParent(handler, false);
		GameObject mapAreasCamera = new GameObject("Camera");
		mapAreasCamera.transform.SetParent(mapAreas, false);
		new GameObject("Specials").transform.SetParent(handler, false);
		new GameObject("CameraMapRender").AddComponent<Camera>().transform.SetParent(handler, false);

		GameHandler gameHandler = handlerObject.AddComponent<GameHandler>();
		CopyPrefabs(Prefabs(), gameHandler);
		gameHandler.mapAreas = mapAreasCamera.AddComponent<MapAreas>();
		gameHandler.HeroCircle = heroCircle.transform;
		gameHandler.PlayerInstance = playerComponent;
		gameHandler.astarPath = astarPath;

		// The overmap keeps running behind the battle; its handler only follows it here.
		new GameObject("OvermapHandler").AddComponent<OvermapHandler>();
	}

	/// <summary>
	/// Built once at boot with SpriteHolder: its battle sprites and prefabs, and the battle maps.
	/// </summary>
	public static void BuildSpriteHolderContent(SpriteHolder holder) {
		holder.s_ShieldRed = Blank("s_ShieldRed");
		holder.s_ShieldBlue = Blank("s_ShieldBlue");
		holder.s_Circle = Blank("s_Circle");
		holder.s_Tree_1_Grass = Blank("s_Tree_1_Grass");
		holder.s_Tree_2_Grass = Blank("s_Tree_2_Grass");
		holder.s_Tree_3_Grass = Blank("s_Tree_3_Grass");
		holder.s_Tree_1_Desert = Blank("s_Tree_1_Desert");
		holder.s_Tree_2_Desert = Blank("s_Tree_2_Desert");
		holder.s_Tree_3_Desert = Blank("s_Tree_3_Desert");
		holder.s_Tree_1_Volcano = Blank("s_Tree_1_Volcano");
		holder.s_Tree_2_Volcano = Blank("s_Tree_2_Volcano");
		holder.s_Tree_3_Volcano = Blank("s_Tree_3_Volcano");
		// Missing art: two blank frames of the debris a destroyed building throws.
		Resources.Register("DebrisSmall/0", Blank("DebrisSmall_0"));
		Resources.Register("DebrisSmall/1", Blank("DebrisSmall_1"));
		holder.m_EnemyMinionSpriteSheet = new Material { name = "m_EnemyMinionSpriteSheet", mainTexture = Texture2D.Blank("EnemyMinionSpriteSheet", 256, 256) };

		GameObject deadBody = Inactive("Enemy_Minion_DeadBody");
		Body(deadBody.transform);
		deadBody.AddComponent<UnitAnimation_Base>();
		holder.t_pfEnemy_Minion_DeadBody = EngineHost.Prefab(deadBody.transform);
		holder.t_pfBuilding_Tent = BuildingPrefab<Building_Tent>("Building_Tent", false);
		holder.t_pfBuilding_Tower = BuildingPrefab<Building_Tower>("Building_Tower", false);
		holder.t_pfBuilding_Flag = BuildingPrefab<Building_Flag>("Building_Flag", false);
		holder.t_pfCombo_Bolt = SpritePrefab("Combo_Bolt");
		holder.t_pfObject_Bolt = ObjectPrefab<Object_Bolt>("Object_Bolt");
		holder.t_pfEffect_Text = Scene_GameSceneUI.EffectTextPrefab();

		holder.t_pfMap_Wilderness_Small = Map("Map_Wilderness_Small", 600, 400, OvermapNode.Type.Wilderness);
		holder.t_pfMap_Wilderness_Medium = Map("Map_Wilderness_Medium", 800, 500, OvermapNode.Type.Wilderness);
		holder.t_pfMap_Wilderness_Large = Map("Map_Wilderness_Large", 1000, 600, OvermapNode.Type.Wilderness);
		holder.t_pfMap_Convoy = Map("Map_Convoy", 800, 400, OvermapNode.Type.Convoy);
		holder.t_pfMap_Village = Map("Map_Village", 800, 500, OvermapNode.Type.Village);
		holder.t_pfMap_Outpost = Map("Map_Outpost", 800, 500, OvermapNode.Type.Outpost);
		holder.t_pfMap_Castle = Map("Map_Castle", 1000, 600, OvermapNode.Type.Castle);
	}

	/// <summary>
	/// GameHandler's inspector prefabs, built once and kept on a template component.
	/// </summary>
	private static GameHandler Prefabs() {
		if (pfGameHandlerFields != null) return pfGameHandlerFields;
		GameObject holder = Inactive("GameHandlerPrefabs");
		GameHandler fields = holder.AddComponent<GameHandler>();
		fields.m_pfHero = UnitPrefab("Hero", typeof(Hero), typeof(UnitAnimation_Hero), Unit.Type.Minion);
		fields.m_pfEnemy_Minion = UnitPrefab("Enemy_Minion", typeof(Enemy_Minion), typeof(UnitAnimation_Minion), Unit.Type.Minion);
		fields.m_pfEnemy_Arrow = UnitPrefab("Enemy_Arrow", typeof(Enemy_Arrow), typeof(UnitAnimation_Arrow), Unit.Type.Arrow);
		fields.m_pfEnemy_Shielder = UnitPrefab("Enemy_Shielder", typeof(Enemy_Shielder), typeof(UnitAnimation_Shielder), Unit.Type.Shielder);
		fields.m_pfEnemy_Stunner = UnitPrefab("Enemy_Stunner", typeof(Enemy_Stunner), typeof(UnitAnimation_Stunner), Unit.Type.Stunner);
		fields.m_pfEnemy_Cart = UnitPrefab("Enemy_Cart", typeof(Enemy_Cart), typeof(UnitAnimation_Cart), Unit.Type.Minion);
		fields.m_pfFriendly_Minion = UnitPrefab("Friendly_Minion", typeof(Friendly_Minion), typeof(UnitAnimation_FMinion), Unit.Type.FMinion);
		fields.m_pfFriendly_Shielder = UnitPrefab("Friendly_Shielder", typeof(Friendly_Shielder), typeof(UnitAnimation_FShielder), Unit.Type.FShielder);
		fields.m_pfObject_Arrow = ObjectPrefab<Object_Arrow>("Object_Arrow");
		fields.m_pfObject_Trap = SpritePrefab("Object_Trap");
		fields.m_pfObject_TurretProjectile = ObjectPrefab<Object_TurretProjectile>("Object_TurretProjectile");
		fields.m_pfObject_Guided_Drone = ObjectPrefab<Object_Guided_Drone>("Object_Guided_Drone");
		fields.m_pfObject_MiniTurretProjectile = ObjectPrefab<Object_MiniTurretProjectile>("Object_MiniTurretProjectile");
		fields.m_pfObject_StunRock = ObjectPrefab<Object_StunRock>("Object_StunRock");
		fields.m_pfBuilding_Spawner = BuildingPrefab<Building>("Building_Spawner", true);
		fields.m_pfBuilding_OutpostTent = BuildingPrefab<Building>("Building_OutpostTent", true);
		fields.m_pfBuilding_Mine = BuildingPrefab<Building_Mine>("Building_Mine", false);
		fields.m_pfBuilding_Turret = BuildingPrefab<Building_Turret>("Building_Turret", false);
		fields.m_pfBuilding_Resources = BuildingPrefab<Building_Resources>("Building_Resources", false);
		fields.m_pfBuilding_MiniTurret = BuildingPrefab<Building_MiniTurret>("Building_MiniTurret", false);
		fields.m_pfBuilding_ExtraCapturePointTurret = BuildingPrefab<Building_ExtraCapturePointTurret>("Building_ExtraCapturePointTurret", false);
		fields.m_pfBuilding_Convoy = BuildingPrefab<Building_Convoy>("Building_Convoy", false);
		fields.m_pfBuilding_Gate_L = BuildingPrefab<Building_Gate>("Building_Gate_L", false);
		fields.m_pfBuilding_Gate_R = BuildingPrefab<Building_Gate>("Building_Gate_R", false);
		fields.m_pfBuilding_Gate_Double = BuildingPrefab<Building_Gate>("Building_Gate_Double", false);
		fields.m_pfBuilding_House_1 = BuildingPrefab<Building>("Building_House_1", true);
		fields.m_pfBuilding_House_2 = BuildingPrefab<Building>("Building_House_2", true);
		fields.m_pfBuilding_House_3 = BuildingPrefab<Building>("Building_House_3", true);
		EngineHost.Prefab(holder.transform);
		pfGameHandlerFields = fields;
		return fields;
	}

	private static void CopyPrefabs(GameHandler from, GameHandler to) {
		foreach (System.Reflection.FieldInfo field in typeof(GameHandler).GetFields()) {
			if (!field.IsStatic && field.Name.StartsWith("m_pf")) field.SetValue(to, field.GetValue(from));
		}
	}

	/// <summary>
	/// An object that is inactive before anything is added, so nothing wakes while it is built.
	/// </summary>
	private static GameObject Inactive(string name) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	private static GameObject Marker(Transform parent, string name, bool active = true) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		go.AddComponent<SpriteRenderer>().sprite = Blank(name);
		go.SetActive(active);
		return go;
	}

	private static void Body(Transform parent) {
		GameObject body = new GameObject("Body", typeof(MeshRenderer));
		body.transform.SetParent(parent, false);
		body.GetComponent<MeshRenderer>().sharedMaterial.mainTexture = Texture2D.Blank("UnitSpriteSheet", 256, 256);
		body.AddComponent<UnitSkeleton>();
	}

	/// <summary>
	/// A unit: its script and animation on the root, its body, and the markers it shows. The type is
	/// the unit's inspector value, which spawning counts by.
	/// </summary>
	private static Transform UnitPrefab(string name, Type unit, Type animation, Unit.Type unitType) {
		GameObject go = Inactive(name);
		Body(go.transform);
		Marker(go.transform, "Attacking", false);
		Marker(go.transform, "Stunned", false);
		Marker(go.transform, "Counterable", false);
		Marker(go.transform, "SpecialAttack", false);
		Marker(go.transform, "SquadIcon");
		go.AddComponent(animation);
		Component component = go.AddComponent(unit);
		if (component is Unit) ((Unit)component).type = unitType;
		return EngineHost.Prefab(go.transform);
	}

	private static Transform SpritePrefab(string name) {
		GameObject go = Inactive(name);
		go.AddComponent<SpriteRenderer>().sprite = Blank(name);
		return EngineHost.Prefab(go.transform);
	}

	/// <summary>
	/// A projectile: its script on the root, its sprite and the counterable marker.
	/// </summary>
	private static Transform ObjectPrefab<T>(string name) where T : Component {
		GameObject go = Inactive(name);
		Marker(go.transform, "Sprite");
		Marker(go.transform, "Counterable", false);
		go.AddComponent<T>();
		return EngineHost.Prefab(go.transform);
	}

	private static Transform ComboShield() {
		GameObject go = Inactive("Combo_Shield");
		GameObject sprite = Marker(go.transform, "Sprite");
		sprite.layer = LayerObjects;
		// Around the knight, wider than the 5 units at which an arrow hits him plus an arrow's step.
		sprite.AddComponent<BoxCollider2D>().size = new Vector2(16, 16);
		go.AddComponent<Combo_Shield>();
		return EngineHost.Prefab(go.transform);
	}

	/// <summary>
	/// A building: its script on the same object as a solid collider.
	/// </summary>
	private static Transform BuildingPrefab<T>(string name, bool isNeutral) where T : Building {
		GameObject go = Inactive(name);
		go.layer = LayerObstacles;
		go.AddComponent<SpriteRenderer>().sprite = Blank(name);
		go.AddComponent<BoxCollider2D>().size = new Vector2(16, 16);
		go.AddComponent<T>().isNeutral = isNeutral;
		return EngineHost.Prefab(go.transform);
	}

	/// <summary>
	/// A battle map, width x height world units from the origin: walls around it, the attackers'
	/// headquarters on the left and the defenders' on the right with two capture points before it
	/// (the nearer must fall first), and the specials of its kind.
	/// </summary>
	private static Transform Map(string name, float width, float height, OvermapNode.Type type) {
		Transform map = Inactive(name).transform;
		Transform walls = new GameObject("WallContainer").transform;
		walls.SetParent(map, false);
		Wall(walls, new Vector2(width / 2, -10), new Vector2(width + 40, 20));
		Wall(walls, new Vector2(width / 2, height + 10), new Vector2(width + 40, 20));
		Wall(walls, new Vector2(-10, height / 2), new Vector2(20, height + 40));
		Wall(walls, new Vector2(width + 10, height / 2), new Vector2(20, height + 40));
		new GameObject("MapAreas").transform.SetParent(map, false);

		Transform info = new GameObject("MapInfo").transform;
		info.SetParent(map, false);
		Point(info, "AreaMin", 0, 0);
		Point(info, "AreaMax", width, height);
		Point(info, "PlayerStart_Attack", 100, height / 2);
		Point(info, "PlayerStart_Defend", width - 100, height / 2);
		Point(info, "HQ_Attacker", 50, height / 2);
		Point(info, "HQ_Defender", width - 50, height / 2);
		Point(info, "CapturePoints_Attacker", 0, 0);
		Transform defenderPoints = Point(info, "CapturePoints_Defender", 0, 0);
		Point(defenderPoints, "CapturePoint_Gate", width * .55f, height / 2);
		Transform keep = Point(defenderPoints, "CapturePoint_Keep", width * .75f, height / 2);
		Point(keep, "CapturePoint_Gate", width * .55f, height / 2);

		Transform specials = new GameObject("Specials").transform;
		specials.SetParent(map, false);
		if (type == OvermapNode.Type.Convoy) Point(specials, "Convoy_1", width * .75f, height / 2 + 60);
		if (type == OvermapNode.Type.Village) {
			Transform houses = Point(specials, "Houses", 0, 0);
			Point(houses, "House_1", width * .6f, height / 2 + 80);
			Point(houses, "House_2", width * .7f, height / 2 - 80);
			Point(houses, "House_3", width * .8f, height / 2 + 80);
		}
		if (type == OvermapNode.Type.Castle) {
			Transform shields = Point(specials, "Shields", 0, 0);
			Marker(shields, "Shield").transform.position = new Vector3(width - 30, height / 2 + 40);
		}
		// Ready buildings among the specials, which BuildMap moves into the scene: the outpost's mine and a
		// mini turret on outposts and castles (Instantiate under the asleep map, so they wake in battle only).
		if (type == OvermapNode.Type.Outpost) UnityEngine.Object.Instantiate(Prefabs().m_pfBuilding_Mine, specials).position = new Vector3(width * .7f, height / 2 - 120);
		if (type == OvermapNode.Type.Outpost || type == OvermapNode.Type.Castle) UnityEngine.Object.Instantiate(Prefabs().m_pfBuilding_MiniTurret, specials).position = new Vector3(width * .45f, height - 70);
		Transform buildings = Point(specials, "Buildings", 0, 0);
		Point(buildings, "Flag", width - 80, height / 2 + 30);
		if (type == OvermapNode.Type.Outpost || type == OvermapNode.Type.Castle) {
			Point(buildings, "Tent", width - 90, height / 2 - 60);
			Point(buildings, "Tower", width * .65f, height / 2 + 100);
		}
		return EngineHost.Prefab(map);
	}

	private static Transform Point(Transform parent, string name, float x, float y) {
		Transform point = new GameObject(name).transform;
		point.SetParent(parent, false);
		point.position = new Vector3(x, y);
		return point;
	}

	private static void Wall(Transform walls, Vector2 position, Vector2 size) {
		GameObject wall = new GameObject("Wall");
		wall.layer = LayerObstacles;
		wall.transform.SetParent(walls, false);
		wall.transform.position = position;
		wall.AddComponent<BoxCollider2D>().size = size;
	}

	private static Sprite Blank(string name) {
		return Sprite.Create(Texture2D.Blank(name, 16, 16), new Rect(0, 0, 16, 16), new Vector2(.5f, .5f));
	}
}

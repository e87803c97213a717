/*
 * Drives the visual side of the overmap. Awake reads world state from Overmap: it spawns a visual
 * handler for each convoy, rock, battle and the player hero, builds the selected map prefab and
 * region line sprites, centres the camera on the player and registers Event_Callback with
 * Event_Speaker. Roamers, buildings, nodes and non-player heroes are spawned lazily by
 * TestSpawnVisuals once they come within a radius, and dictionaries record which data objects
 * already have a visual. Update forwards to every handler's MyUpdate, then to the player and
 * camera while listenToInput is set. Every static method goes through the single instance, and A
 * presses route nearby targets to an info, battle or choice window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

public class OvermapHandler : MonoBehaviour {
	
	/// <summary>
	/// Assigned only in Awake, and only after Overmap has run its init. Every static method here
	/// dereferences it, so they all need a successful Awake first.
	/// </summary>
	public static OvermapHandler instance;
	
	
	/// <summary>
	/// Gates both the player handler's MyUpdate and HandleCamera in Update. It is false by default,
	/// so neither the player nor the camera moves until other code sets it.
	/// </summary>
	public bool listenToInput = false;


	/// <summary>
	/// Any container assigned beforehand is destroyed in Awake and replaced by an instantiated map
	/// prefab under this object. Tinted region lines and the region overlay are parented to it.
	/// </summary>
	public Transform mapContainer;
	/// <summary>
	/// A single reusable sprite object that ShowRegionOverlay repositions and reskins and
	/// HideRegionOverlay deactivates. It is never recreated after Awake.
	/// </summary>
	Transform regionOverlay;

	static List<OvermapNode> nodeList;

	//node
	List<OvermapHandler_Node> overmapHandlerNodeList;
	/// <summary>
	/// Maps each node data object to its visual so TestSpawnVisuals spawns at most one visual per
	/// node. The list beside it is what Update iterates, and nothing in this class removes nodes
	/// from either.
	/// </summary>
	Dictionary<OvermapNode, OvermapHandler_Node> overmapNodeVisualDic;
	
	//roamer
	List<OvermapHandler_Roamer> overmapHandlerRoamerList;
	/// <summary>
	/// Used only to test whether a roamer already has a visual. RemOvermapRoamer removes from the
	/// list but leaves the dictionary entry, so TestSpawnVisuals will not spawn a second visual for
	/// that roamer.
	/// </summary>
	Dictionary<Overmap_Roamer, OvermapHandler_Roamer> overmapRoamerVisualDic;

	//building
	List<OvermapHandler_Building> overmapHandlerBuildingList;
	/// <summary>
	/// Same role as the roamer dictionary. RemOvermapBuilding also leaves its entry in place.
	/// </summary>
	Dictionary<Overmap_Building, OvermapHandler_Building> overmapBuildingVisualDic;
	
	//convoy
	List<OvermapHandler_Convoy> overmapHandlerConvoyList;

	//rock
	List<OvermapHandler_Rock> overmapHandlerRockList;

	//hero
	List<OvermapHandler_Hero> overmapHandlerHeroList;
	/// <summary>
	/// Holds non-player heroes only, because the player hero gets its own handler in Awake and
	/// TestSpawnVisuals skips it.
	/// </summary>
	Dictionary<Overmap_Hero, OvermapHandler_Hero> overmapHeroVisualDic;
	
	//battle
	List<OvermapHandler_OvermapBattle> overmapHandlerOvermapBattleList;
	
	//player
	OvermapHandler_Player overmapHandlerPlayer;
	
	/// <summary>
	/// When set, HandleCamera follows whatever position this returns instead of the player plus the
	/// stick offset. Awake resets it to null because the field is static and would otherwise keep a
	/// delegate set while an earlier handler was alive.
	/// </summary>
	public static MyUtils.DelVector3 GetCameraFollowPosition;




	/// <summary>
	/// Cached main camera transform. Awake snaps it to the player, and HandleCamera then eases it
	/// every frame.
	/// </summary>
	Transform mainCameraTrans;
	SpriteRenderer regionColorsSprite;

	/// <summary>
	/// Orthographic size that HandleCamera eases toward. SetZoom overwrites it, and SetZoomReset
	/// restores the default of 150 set in Awake.
	/// </summary>
	float mainCameraOrthoTarget;
	float mainCameraDefaultOrthoTarget;




	/// <summary>
	/// If Overmap has not run its init yet, nothing here is set up, the component disables itself so
	/// Update does not run, instance stays unassigned, and the static helpers below must not be called.
	/// </summary>
	void Awake() {
		if (!Overmap.AlreadyRanInit()) {
			enabled = false;
			return;
		}

		// Must be set before TestSpawnVisuals at the end of Awake, because the Add helpers it
		// calls write through instance.
		instance = this;

		GetCameraFollowPosition = null;
		mainCameraTrans = Camera.main.transform;

		// Roamer, building and node containers start empty. They are filled later by
		// TestSpawnVisuals according to distance.
		overmapNodeVisualDic = new Dictionary<OvermapNode, OvermapHandler_Node>();
		overmapHandlerNodeList = new List<OvermapHandler_Node>();
		
		overmapRoamerVisualDic = new Dictionary<Overmap_Roamer, OvermapHandler_Roamer>();
		overmapHandlerRoamerList = new List<OvermapHandler_Roamer>();

		overmapBuildingVisualDic = new Dictionary<Overmap_Building, OvermapHandler_Building>();
		overmapHandlerBuildingList = new List<OvermapHandler_Building>();

		overmapHandlerConvoyList = new List<OvermapHandler_Convoy>();
		// Convoys and rocks get visuals at once, whatever their distance. Later additions and
		// removals arrive through Event_Callback.
		foreach (Overmap_Convoy overmapConvoy in Overmap.convoyList) {
			overmapHandlerConvoyList.Add(OvermapHandler_Convoy.Spawn(overmapConvoy));
		}

		overmapHandlerRockList = new List<OvermapHandler_Rock>();
		foreach (Overmap_Rock overmapRock in Overmap.rockList) {
			overmapHandlerRockList.Add(OvermapHandler_Rock.Spawn(overmapRock));
		}
		
		overmapHandlerHeroList = new List<OvermapHandler_Hero>();
		overmapHeroVisualDic = new Dictionary<Overmap_Hero, OvermapHandler_Hero>();
		// Only the player hero is handled here. Awake needs a hero whose IsPlayer is true, because
		// the camera centering below dereferences overmapHandlerPlayer.
		foreach (Overmap_Hero overmapHero in Overmap.heroList) {
			if(overmapHero.IsPlayer()) {
				overmapHandlerPlayer = OvermapHandler_Player.Spawn(overmapHero);
			}else {
			}
		}
		
		overmapHandlerOvermapBattleList = new List<OvermapHandler_OvermapBattle>();
		// Battles already running when the scene loads get visuals now. New ones come through the
		// Overmap_Battle_Start event.
		foreach(Overmap_Battle overmapBattle in Overmap_Battle.instanceList) {
			overmapHandlerOvermapBattleList.Add(OvermapHandler_OvermapBattle.Spawn(overmapBattle));
		}

		
		// Removes any container set beforehand so exactly one map prefab exists under this object.
		if (mapContainer != null) {
			Destroy(mapContainer.gameObject);
		}

		// Alpha and any value not listed use the default prefab. Only Large selects the large one.
		switch (Overmap.map) {
			case Overmap.Map.Alpha:
			default:
				mapContainer = Instantiate(SpriteHolder.instance.t_pfOvermap_Map);
				mapContainer.parent = transform;
				mapContainer.localPosition = Vector3.zero;
				break;
			case Overmap.Map.Large:
				mapContainer = Instantiate(SpriteHolder.instance.t_pfOvermap_Map_Large);
				mapContainer.parent = transform;
				mapContainer.localPosition = Vector3.zero;
				break;
		}

		// Empties the prefab's Nodes child. Node visuals in this class come from
		// OvermapHandler_Node.Spawn instead.
		MyUtils.DestroyChildren(mapContainer.Find("Nodes"));

		// The overlay uses the same 70 scale as the tinted lines. Its sortingOrder of 5 draws it
		// above them at 0, and it starts inactive until ShowRegionOverlay is called.
		regionOverlay = new GameObject().transform;
		regionOverlay.transform.parent = mapContainer;
		regionOverlay.transform.localPosition = Vector3.zero;
		regionOverlay.transform.localScale = new Vector3(70f, 70f);
		regionOverlay.gameObject.AddComponent<SpriteRenderer>();
		regionOverlay.GetComponent<SpriteRenderer>().sortingOrder = 5;
		regionOverlay.gameObject.AddComponent<SpriteAlphaAnimator>().Setup(regionOverlay.GetComponent<SpriteRenderer>(), new Color(1, 1, 1, 1), 2);
		regionOverlay.gameObject.SetActive(false);


		// Hides the prefab's All child, whatever it holds.
		mapContainer.Find("All").gameObject.SetActive(false);


		// Inside GameScene the map background is hidden, and TestSpawnVisuals also switches to the
		// player-centred radius there.
		if(Application.loadedLevelName == "GameScene") {
			mapContainer.Find("Background").gameObject.SetActive(false);
		}

		
		
		//Camera center
		Vector3 playerPosition = overmapHandlerPlayer.overmapHero.GetPosition();

		// Snaps the camera to the player while keeping its own z. HandleCamera's easing then
		// starts from the player rather than travelling there from the scene's start position.
		Vector3 cameraPoTarget = playerPosition;
		cameraPoTarget.z = mainCameraTrans.position.z;
		mainCameraTrans.position = cameraPoTarget;
		
		// Default orthographic size that SetZoomReset returns to.
		mainCameraDefaultOrthoTarget = 150;
		mainCameraOrthoTarget = mainCameraDefaultOrthoTarget;
		
		
		
		
		//tinted lines
		ShowTintedRegions();
		
		// From here on Event_Callback receives spawn, removal, battle and 10 FPS tick events.
		Event_Speaker.Add_Listener(Event_Callback, "OvermapHandler");
		
		// The first pass uses the larger 600 radius, or 150 in GameScene.
		TestSpawnVisuals(true);
	}
	
	/// <summary>
	/// Only changes the target. The size itself moves over later frames in HandleCamera, which runs
	/// only while listenToInput is true.
	/// </summary>
	public static void SetZoom(float orthoTarget) {
		instance.mainCameraOrthoTarget = orthoTarget;
	}
	public static void SetZoomReset() {
		instance.mainCameraOrthoTarget = instance.mainCameraDefaultOrthoTarget;
	}

	/// <summary>
	/// Destroys previously spawned line objects, then creates one sprite object per region in
	/// Overmap.regionList. The list is created lazily on the first call.
	/// </summary>
	public void ShowTintedRegions() {
		if(tintedRegionLinesList == null) {
			tintedRegionLinesList = new List<GameObject>();
		}

		//Delete all tinted regions spawned before
		foreach(GameObject destroyGo in tintedRegionLinesList) {
			Destroy(destroyGo);
		}

		foreach (Region region in Overmap.regionList) {
			GameObject go = new GameObject();
			go.transform.parent = mapContainer;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = new Vector3(70,70);
			go.AddComponent<SpriteRenderer>();
			go.GetComponent<SpriteRenderer>().sortingOrder = 0;
			// Enemy regions get the red line sprite and all others the blue one.
			go.GetComponent<SpriteRenderer>().sprite = region.IsEnemy() ? region.regionLinesSpriteRed : region.regionLinesSpriteBlue;
			
			//Fixes position sizing issue
			float divideBy = 70f;
			// Region pixel origins are scaled by 70/100 into local map units. For example, origin
			// (200, 100) becomes local position (140, 70).
			float havingBeenMultipliedBy = 100f;
			Vector2 po = region.regionAreaPixelsOrigin;
			Vector2 correctedPosition = new Vector2(po.x * divideBy / havingBeenMultipliedBy, po.y * divideBy / havingBeenMultipliedBy);

			go.transform.localPosition = correctedPosition;
			
			tintedRegionLinesList.Add(go);
		}

	}
	
	/// <summary>
	/// A null region is ignored, leaving the overlay as it was. Otherwise it shows
	/// region.regionLinesSprite, placed with the same 70/100 scaling as the tinted lines.
	/// </summary>
	public void ShowRegionOverlay(Region region) {
		if(region == null) {
			return;
		}

		regionOverlay.gameObject.SetActive(true);
		regionOverlay.GetComponent<SpriteRenderer>().sprite = region.regionLinesSprite;
		
		float divideBy = 70f;
		float havingBeenMultipliedBy = 100f;
		Vector2 po = region.regionAreaPixelsOrigin;
		Vector2 correctedPosition = new Vector2(po.x * divideBy / havingBeenMultipliedBy, po.y * divideBy / havingBeenMultipliedBy);

		regionOverlay.transform.localPosition = correctedPosition;
	}
	public void HideRegionOverlay() {
		regionOverlay.gameObject.SetActive(false);
	}

	
	
	/// <summary>
	/// Dispatches Event_Speaker events. Triggers with empty cases are ignored, including roamer,
	/// building and hero spawns, which TestSpawnVisuals picks up by distance instead. Each cast
	/// assumes obj matches the trigger.
	/// </summary>
	void Event_Callback(Event_Trigger trigger, object obj) {
		switch(trigger) {
			case Event_Trigger.Time_Tick_10:
				
			break;
		
			case Event_Trigger.Time_10FPS_Unscaled:
				// Runs the lazy spawn pass at 10 FPS with the default 400 radius, or 150 in
				// GameScene.
				TestSpawnVisuals();
			break;
			
			case Event_Trigger.Overmap_ConvoySpawned:
				AddOvermapConvoy((Overmap_Convoy)obj);
			break;
			
			case Event_Trigger.Overmap_ConvoyReachedDestination:
			// Reaching a destination and dying in battle both remove the convoy visual.
			case Event_Trigger.Overmap_ConvoyDiedInOvermapBattle:
				RemOvermapConvoy((Overmap_Convoy)obj);
			break;
			
			case Event_Trigger.Overmap_RoamerSpawned:
			break;

			case Event_Trigger.Overmap_RoamerReinforcedNode:
			// Both cases go to RemOvermapRoamer, which keeps the visual while the roamer is still
			// in Overmap.roamerList.
			case Event_Trigger.Overmap_RoamerDiedInOvermapBattle:
				RemOvermapRoamer((Overmap_Roamer)obj);
			break;

			case Event_Trigger.Overmap_BuildingSpawned:
			break;
			
			case Event_Trigger.Overmap_BuildingDiedInOvermapBattle:
				RemOvermapBuilding((Overmap_Building)obj);
			break;
			
			case Event_Trigger.Overmap_RockSpawned:
				AddOvermapRock((Overmap_Rock)obj);
			break;

			case Event_Trigger.Overmap_RockDestroyed:
				RemOvermapRock((Overmap_Rock)obj);
			break;
			
			case Event_Trigger.Overmap_HeroSpawned:
			break;
			
			case Event_Trigger.Castle_TakenOver:
			break;
			
			case Event_Trigger.Overmap_Battle_Start:
				AddOvermapBattle((Overmap_Battle)obj);
			break;
			
			case Event_Trigger.Overmap_Battle_End:
				RemOvermapBattle((Overmap_Battle)obj);
			break;
		}
	}
	
	/// <summary>
	/// Spawns visuals only, never removes them, for roamers, buildings, nodes and non-player heroes
	/// that have none yet. An entity spawns when its distance is strictly below the radius. In
	/// GameScene the centre becomes the player's position and the radius 150, overriding
	/// largeSpawnDistance.
	/// </summary>
	void TestSpawnVisuals(bool largeSpawnDistance = false) {
		// Outside GameScene the centre is the camera position with z zeroed, so the distance is
		// measured in the map plane.
		Vector3 playerPosition = mainCameraTrans.localPosition;
		playerPosition.z = 0;
		
		float spawnDistance = 400;
		if(largeSpawnDistance) {
			spawnDistance = 600;
		}

		if(Application.loadedLevelName == "GameScene") {
			//Game scene visual spawning
			playerPosition = Overmap.overmapPlayer.position;
			spawnDistance = 150;
		}
		
		//Overmap Roamers
		foreach(Overmap_Roamer overmapRoamer in Overmap.roamerList) {
			OvermapHandler_Roamer overmapHandlerRoamer;
			if(!overmapRoamerVisualDic.TryGetValue(overmapRoamer, out overmapHandlerRoamer)) {
				if(Vector3.Distance(playerPosition, overmapRoamer.GetPosition()) < spawnDistance) {
					AddOvermapRoamer(overmapRoamer);
				}
			}
		}
		
		//Overmap Buildings
		foreach(Overmap_Building overmapBuilding in Overmap.buildingList) {
			OvermapHandler_Building overmapHandlerBuilding;
			if(!overmapBuildingVisualDic.TryGetValue(overmapBuilding, out overmapHandlerBuilding)) {
				if(Vector3.Distance(playerPosition, overmapBuilding.GetPosition()) < spawnDistance) {
					AddOvermapBuilding(overmapBuilding);
				}
			}
		}

		//Overmap Nodes
		foreach(OvermapNode node in Overmap.nodeList) {
			OvermapHandler_Node overmapHandlerNode;
			if(!overmapNodeVisualDic.TryGetValue(node, out overmapHandlerNode)) {
				if(Vector3.Distance(playerPosition, node.GetPosition()) < spawnDistance) {
					overmapHandlerNode = OvermapHandler_Node.Spawn(node);
					overmapHandlerNodeList.Add(overmapHandlerNode);
					overmapNodeVisualDic[node] = overmapHandlerNode;
				}
			}
		}
		
		//Overmap Heroes
		foreach(Overmap_Hero overmapHero in Overmap.heroList) {
			// The player hero already has its own handler from Awake.
			if(overmapHero.IsPlayer()) {
				continue;
			}
			OvermapHandler_Hero overmapHandlerHero;
			if(!overmapHeroVisualDic.TryGetValue(overmapHero, out overmapHandlerHero)) {
				if(Vector3.Distance(playerPosition, overmapHero.GetPosition()) < spawnDistance) {
					AddOvermapHero(overmapHero);
				}
			}
		}
	}
	
	/// <summary>
	/// Each handler list is updated in a fixed order. Visuals removed by events stop updating
	/// because they leave their list.
	/// </summary>
	void Update() {
		foreach (OvermapHandler_Node ohn in overmapHandlerNodeList) {
			ohn.MyUpdate();
		}
		
		foreach(OvermapHandler_Roamer ohr in overmapHandlerRoamerList) {
			ohr.MyUpdate();
		}

		foreach(OvermapHandler_Building ohb in overmapHandlerBuildingList) {
			ohb.MyUpdate();
		}

		foreach (OvermapHandler_Convoy ohc in overmapHandlerConvoyList) {
			ohc.MyUpdate();
		}

		foreach (OvermapHandler_Rock ohr in overmapHandlerRockList) {
			ohr.MyUpdate();
		}
		
		foreach(OvermapHandler_Hero ohh in overmapHandlerHeroList) {
			ohh.MyUpdate();
		}
		
		foreach (OvermapHandler_OvermapBattle ohb in overmapHandlerOvermapBattleList) {
			ohb.MyUpdate();
		}
		
		//player must be updated after enemy movements
		//therefore the overmap enemies will be in the new position when the player battles them
		if(listenToInput) {
			overmapHandlerPlayer.MyUpdate();
		}
		
		// Runs after the player update so the camera follows the position the player reached this
		// frame.
		if (listenToInput) {
			HandleCamera();
		}
	}
	
	
	/// <summary>
	/// Moves the camera at twice its remaining distance per second, using deltaTime capped at 0.1.
	/// For example, a 50-unit gap at deltaTime 0.02 moves it 2 units. A move that would end farther
	/// from the target snaps to the target.
	/// </summary>
	void HandleCamera() {
		Vector3 playerPosition = overmapHandlerPlayer.overmapHero.GetPosition();
		
		Vector3 cameraPoTarget;
		if(GetCameraFollowPosition != null) {
			cameraPoTarget = GetCameraFollowPosition();
		}else {
			cameraPoTarget= playerPosition;

			// Without a follow delegate, the secondary stick pushes the view up to 150 units ahead
			// of the player in the stick's direction.
			cameraPoTarget += InputHandler.GetSecondaryMovementVector() * 150f;
		}
		
		cameraPoTarget.z = mainCameraTrans.position.z;
		
		// normalized gives zero when the camera is already on target, and the distance check below
		// then skips the move.
		Vector3 cameraPoDif = (cameraPoTarget - mainCameraTrans.position).normalized;
		float cameraPoDistance = Vector3.Distance(cameraPoTarget, mainCameraTrans.position);
		float cameraPoSpeed = cameraPoDistance * 2;
		
		float deltaTime = Time.deltaTime;
		
		//slow down camera movement when FPS is very low. If the game is paused its is *0, in other cases its up to 0.1f
		if(deltaTime > 0.1f) deltaTime = 0.1f;
		
		if(cameraPoDistance > 0) {
			mainCameraTrans.position += cameraPoDif * cameraPoSpeed * deltaTime;
			
			//overshoot, position at target
			float distanceAfter = Vector3.Distance(cameraPoTarget, mainCameraTrans.position);
			if(distanceAfter > cameraPoDistance) mainCameraTrans.position = cameraPoTarget;
		}
		
		
		//cam ortho (zoom)
		float cameraZoomRate = (mainCameraOrthoTarget - mainCameraTrans.GetComponent<Camera>().orthographicSize) * 10 * deltaTime;
		mainCameraTrans.GetComponent<Camera>().orthographicSize += cameraZoomRate;
		
		if(cameraZoomRate > 0 && mainCameraTrans.GetComponent<Camera>().orthographicSize > mainCameraOrthoTarget) mainCameraTrans.GetComponent<Camera>().orthographicSize = mainCameraOrthoTarget;
		if(cameraZoomRate < 0 && mainCameraTrans.GetComponent<Camera>().orthographicSize < mainCameraOrthoTarget) mainCameraTrans.GetComponent<Camera>().orthographicSize = mainCameraOrthoTarget;
	}
	
	
	
	
	/// <summary>
	/// Searches the hero list first. A non-player hero with no visual is spawned immediately,
	/// whatever its distance. The player hero always gets null.
	/// </summary>
	public static OvermapHandler_Hero GetOvermapHeroVisual(Overmap_Hero overmapHero) {
		foreach(OvermapHandler_Hero ohh in instance.overmapHandlerHeroList) {
			if(ohh.overmapHero == overmapHero) {
				return ohh;
			}
		}
		
		OvermapHandler_Hero overmapHandlerHero;
		if(!overmapHero.IsPlayer()) {
			if(!instance.overmapHeroVisualDic.TryGetValue(overmapHero, out overmapHandlerHero)) {
				return AddOvermapHero(overmapHero);
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Does not check for an existing visual, so callers test the dictionary first. The indexer
	/// would overwrite the entry while the list keeps both.
	/// </summary>
	public static OvermapHandler_Hero AddOvermapHero(Overmap_Hero overmapHero) {
		OvermapHandler_Hero overmapHandlerHero = OvermapHandler_Hero.Spawn(overmapHero);
		instance.overmapHandlerHeroList.Add(overmapHandlerHero);
		instance.overmapHeroVisualDic[overmapHero] = overmapHandlerHero;
		return overmapHandlerHero;
	}
	
	
	/// <summary>
	/// Each Overmap_Battle_Start event adds one battle visual.
	/// </summary>
	static void AddOvermapBattle(Overmap_Battle overmapBattle) {
		instance.overmapHandlerOvermapBattleList.Add(OvermapHandler_OvermapBattle.Spawn(overmapBattle));
	}
	
	/// <summary>
	/// Destroys and removes the first matching visual only. The break right after Remove stops the
	/// foreach before List&lt;T&gt; would throw on the modified list.
	/// </summary>
	static void RemOvermapBattle(Overmap_Battle overmapBattle) {
		foreach(OvermapHandler_OvermapBattle ohob in instance.overmapHandlerOvermapBattleList) {
			if(ohob.overmapBattle == overmapBattle) {
				ohob.DestroySelf();
				instance.overmapHandlerOvermapBattleList.Remove(ohob);
				break;
			}
		}
	}
	
	/// <summary>
	/// Called only when TestSpawnVisuals finds no dictionary entry, so each roamer gets at most one
	/// visual.
	/// </summary>
	static OvermapHandler_Roamer AddOvermapRoamer(Overmap_Roamer overmapRoamer) {
		OvermapHandler_Roamer overmapHandlerRoamer = OvermapHandler_Roamer.Spawn(overmapRoamer);
		instance.overmapHandlerRoamerList.Add(overmapHandlerRoamer);
		instance.overmapRoamerVisualDic[overmapRoamer] = overmapHandlerRoamer;
		return overmapHandlerRoamer;
	}
	
	
	
	static void RemOvermapRoamer(Overmap_Roamer overmapRoamer) {
		//Has been sent to another villiage to reinforce. Dont row overmapHandlerRoamer, we want to keep it visually
		if(Overmap.roamerList.IndexOf(overmapRoamer) != -1) return;
		
		// The roamer has left Overmap.roamerList, so its first matching visual is destroyed and
		// dropped from the list, while its dictionary entry is kept.
		foreach(OvermapHandler_Roamer ohr in instance.overmapHandlerRoamerList) {
			if(ohr.overmapRoamer == overmapRoamer) {
				ohr.DestroySelf();
				instance.overmapHandlerRoamerList.Remove(ohr);
				break;
			}
		}
	}
	
	
	
	/// <summary>
	/// Convoy visuals are tracked by list only. RemOvermapConvoy matches them by reference.
	/// </summary>
	static void AddOvermapConvoy(Overmap_Convoy overmapConvoy) {
		instance.overmapHandlerConvoyList.Add(OvermapHandler_Convoy.Spawn(overmapConvoy));
	}
	
	/// <summary>
	/// Removes only the first visual whose overmapConvoy matches, breaking before the enumerator
	/// moves on.
	/// </summary>
	static void RemOvermapConvoy(Overmap_Convoy overmapConvoy) {
		foreach (OvermapHandler_Convoy ohc in instance.overmapHandlerConvoyList) {
			if (ohc.overmapConvoy == overmapConvoy) {
				ohc.DestroySelf();
				instance.overmapHandlerConvoyList.Remove(ohc);
				break;
			}
		}
	}
	
	/// <summary>
	/// Rocks follow the same add and remove pattern as convoys, driven by the spawn and destroy
	/// events.
	/// </summary>
	static void AddOvermapRock(Overmap_Rock overmapRock) {
		instance.overmapHandlerRockList.Add(OvermapHandler_Rock.Spawn(overmapRock));
	}

	static void RemOvermapRock(Overmap_Rock overmapRock) {
		foreach (OvermapHandler_Rock ohr in instance.overmapHandlerRockList) {
			if (ohr.overmapRock == overmapRock) {
				ohr.DestroySelf();
				instance.overmapHandlerRockList.Remove(ohr);
				break;
			}
		}
	}
	
	
	
	/// <summary>
	/// Spawns a building visual and records it, so TestSpawnVisuals will not spawn it again.
	/// </summary>
	static OvermapHandler_Building AddOvermapBuilding(Overmap_Building overmapBuilding) {
		OvermapHandler_Building overmapHandlerBuilding = OvermapHandler_Building.Spawn(overmapBuilding);
		instance.overmapHandlerBuildingList.Add(overmapHandlerBuilding);
		instance.overmapBuildingVisualDic[overmapBuilding] = overmapHandlerBuilding;
		return overmapHandlerBuilding;
	}
	
	
	/// <summary>
	/// A building still in Overmap.buildingList keeps its visual, like the roamer guard above.
	/// </summary>
	static void RemOvermapBuilding(Overmap_Building overmapBuilding) {
		if(Overmap.buildingList.IndexOf(overmapBuilding) != -1) return;
		
		foreach(OvermapHandler_Building ohb in instance.overmapHandlerBuildingList) {
			if(ohb.overmapBuilding == overmapBuilding) {
				ohb.DestroySelf();
				instance.overmapHandlerBuildingList.Remove(ohb);
				break;
			}
		}
	}
	

	
	
	/// <summary>
	/// Answers whether an A press would find anything, without opening windows. It does not apply
	/// the castle-vulnerability or force-attack-village checks, so it can return true where the
	/// press itself only shows the castle message or refuses.
	/// </summary>
	public static bool IsPlayerNextToInteractableNode() {
		return instance.IsPlayerNextToInteractableNode_Instance();
	}
	bool IsPlayerNextToInteractableNode_Instance() {
		// Every kind uses the same strict 20-unit distance from the player handler.
		float attackRange = 20;
		
		//Nodes
		foreach(OvermapHandler_Node node in overmapHandlerNodeList) {
			// Friendly nodes count even with an empty army. Enemy nodes count only when alive and
			// the player has soldiers.
			if(!node.overmapNode.IsEnemy() && Vector3.Distance(node.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
				return true;
			}else if(!node.overmapNode.IsDead() && node.overmapNode.IsEnemy() && GameState.playerInfo.GetArmy().soldierAmount > 0 && Vector3.Distance(node.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
				return true;
			}
		}

		// Every remaining kind counts only as a fight, so an empty player army ends the check
		// here.
		if(GameState.playerInfo.GetArmy().soldierAmount <= 0) return false;

		//Roamers
		foreach(OvermapHandler_Roamer roamer in overmapHandlerRoamerList) {
			if(!roamer.overmapRoamer.IsEnemy()) continue;
			if(Vector3.Distance(roamer.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
				return true;
			}
		}

		//Heros
		foreach (OvermapHandler_Hero hero in overmapHandlerHeroList) {
			if (!hero.overmapHero.IsEnemy()) continue;
			if (hero.overmapHero.GetArmy().soldierAmount <= 0) continue;
			if (Vector3.Distance(hero.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
				return true;
			}
		}

		//Convoys
		foreach (OvermapHandler_Convoy convoy in overmapHandlerConvoyList) {
			if (!convoy.overmapConvoy.IsEnemy()) continue;
			if (Vector3.Distance(convoy.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
				return true;
			}
		}

		//Buildings
		foreach (OvermapHandler_Building building in overmapHandlerBuildingList) {
			// Buildings of either side count, since a friendly one opens its info window on an A
			// press.
			if (Vector3.Distance(building.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
				return true;
			}
		}
		
		
		return false;
	}


	/// <summary>
	/// Only the A button has a case, and other buttons do nothing.
	/// </summary>
	public static void PlayerButtonPress(Player.GamepadButton gamepadButton) {
		instance.PlayerButtonPress_Instance(gamepadButton);
	}

	void PlayerButtonPress_Instance(Player.GamepadButton gamepadButton) {
		switch (gamepadButton) {
			// Gathers nodes into selectableNodeList and other units into battleableList within 20
			// units. The counts then pick one outcome: a message, a direct window for a single
			// target, or a choice window.
			case Player.GamepadButton.A:
				//there is a node nearby
				List<OvermapNode> selectableNodeList = new List<OvermapNode>();
				//there is an peacefull wandering enemy nearby
				List<IOvermapBattleable> battleableList = new List<IOvermapBattleable>();
				

				float attackRange = 20;

				bool hadToIgnoreCastle = false;

				//Nodes
				foreach(OvermapHandler_Node node in overmapHandlerNodeList) {
					if(!node.overmapNode.IsEnemy() && Vector3.Distance(node.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
						selectableNodeList.Add(node.overmapNode);
					}else if(!node.overmapNode.IsDead() && node.overmapNode.IsEnemy() && GameState.playerInfo.GetArmy().soldierAmount > 0 && Vector3.Distance(node.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
						// While the game forces village attacks, any enemy non-village node in
						// range aborts the whole press, even if valid targets exist. Nodes are
						// scanned before the other kinds.
						if (GameState.ShouldForceAttackVillage()) {
							if (node.overmapNode.type != OvermapNode.Type.Village) {
								//Force Attack value, its a campsite. Cant attack
								GameState.PlayerTriedToAttackNonVillage();
								return;
							}
						}

						//DONT attack if its a castle thats not vulnerable
						if (node.overmapNode.type == OvermapNode.Type.Castle && !node.overmapNode.IsCastleVulnerable()) {
							//attack castle purely visual. we will show a popup informing player to attack all other villages first
							hadToIgnoreCastle = true;
							// An invulnerable enemy castle is skipped and remembered. The message
							// about it shows only if nothing else ends up in range.
							continue;
						}

						selectableNodeList.Add(node.overmapNode);
					}
				}

				// Without soldiers, roamers, heroes, convoys and buildings are not collected at
				// all, including friendly buildings.
				if (GameState.playerInfo.GetArmy().soldierAmount > 0) {
					//Roamers
					foreach (OvermapHandler_Roamer roamer in overmapHandlerRoamerList) {
						if (!roamer.overmapRoamer.IsEnemy()) continue;
						if (Vector3.Distance(roamer.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
							// Under forced village attacks, any enemy roamer, hero or convoy in
							// range aborts the press the same way.
							if (GameState.ShouldForceAttackVillage()) {
								//Force Attack value, its a campsite. Cant attack
								GameState.PlayerTriedToAttackNonVillage();
								return;
							}

							battleableList.Add(roamer.overmapRoamer);
						}
					}

					//Heros
					foreach (OvermapHandler_Hero hero in overmapHandlerHeroList) {
						if (!hero.overmapHero.IsEnemy()) continue;
						if (hero.GetArmy().soldierAmount <= 0) continue;
						if (Vector3.Distance(hero.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
							if (GameState.ShouldForceAttackVillage()) {
								//Force Attack value, its a campsite. Cant attack
								GameState.PlayerTriedToAttackNonVillage();
								return;
							}

							battleableList.Add(hero.overmapHero);
						}
					}

					//Convoys
					foreach (OvermapHandler_Convoy convoy in overmapHandlerConvoyList) {
						if (!convoy.overmapConvoy.IsEnemy()) continue;
						if (Vector3.Distance(convoy.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
							if (GameState.ShouldForceAttackVillage()) {
								//Force Attack value, its a campsite. Cant attack
								GameState.PlayerTriedToAttackNonVillage();
								return;
							}

							battleableList.Add(convoy.overmapConvoy);
						}
					}

					//Buildings
					foreach (OvermapHandler_Building building in overmapHandlerBuildingList) {
						// Buildings are added whatever their side. A lone friendly one is diverted
						// to its info window further down.
						if (Vector3.Distance(building.GetPosition(), overmapHandlerPlayer.GetPosition()) < attackRange) {
							battleableList.Add(building.overmapBuilding);
						}
					}
				}



				// With nothing collected the press does nothing, unless an invulnerable castle was
				// skipped.
				if (battleableList.Count == 0 && selectableNodeList.Count == 0) {
					//No interactable entities around
					//Show a popup warning that even if there is a castle around, we can vulnerable castles, so can interact with it
					if (hadToIgnoreCastle) {
						OvermapControls.isEnabled = false;
						// Controls stay disabled until the message's callback re-enables them.
						Window_Message.Show("We must destroy all nodes in this region before attacking the castle!", delegate {
							OvermapControls.isEnabled = true;
						}, null);
					}
				} else {
					//One battleable unit in range, AND NO nodes
					if (battleableList.Count == 1 && selectableNodeList.Count == 0) {
						// Exactly one unit and no nodes leads to a direct battle or an info
						// window.
						IOvermapBattleable battleableOvermapUnit = battleableList[0];

						//If it's our own building, show the popup information instead of a battle
						if (battleableOvermapUnit is Overmap_Building && !battleableOvermapUnit.IsEnemy()) {
							// A lone friendly building opens its info window instead of a battle,
							// and controls are left enabled.
							Window_BuildingInfo.Show(battleableOvermapUnit as Overmap_Building);
							return;
						}


						// If the unit is already fighting, the player joins that battle on the
						// friendly side.
						Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithUnit(battleableOvermapUnit);

						List<Army> attackerArmyList;
						List<Army> defenderArmyList;
						OvermapNode battleLocationOvermapNode;

						if (overmapBattle != null) {
							//A battle already exists, so join it
							//First list must be the one the player is on, since he is the first in the overmap battle stack
							attackerArmyList = overmapBattle.GetFriendlyArmies();
							// The player's army is appended to the list returned by
							// GetFriendlyArmies.
							attackerArmyList.Add(GameState.playerInfo.army);

							defenderArmyList = overmapBattle.GetEnemyArmies();
							battleLocationOvermapNode = overmapBattle.battleLocationOvermapNode;
						} else {
							//One army vs One army
							//First list must be the one the player is on, since he is the first in the overmap battle stack
							attackerArmyList = new List<Army>() { GameState.playerInfo.army };
							defenderArmyList = new List<Army>() { battleableOvermapUnit.GetArmy() };

							// battleableList holds only roamers, heroes, convoys and buildings.
							// The first three kinds get a wilderness node, and convoys get a
							// convoy node.
							if (battleableOvermapUnit is Overmap_Roamer || battleableOvermapUnit is Overmap_Hero || battleableOvermapUnit is Overmap_Building) {
								battleLocationOvermapNode = Overmap.GenerateWildernessNode((IOvermapUnit)battleableOvermapUnit);
							} else {
								battleLocationOvermapNode = Overmap.GenerateConvoyNode((IOvermapUnit)battleableOvermapUnit);
							}
						}

						// The region comes from the unit's position, whichever of the four types
						// it is.
						Region battleLocationOvermapNodeRegion = null;
						if(battleableOvermapUnit is Overmap_Convoy) {
							battleLocationOvermapNodeRegion = Region.GetRegionWithPosition((battleableOvermapUnit as Overmap_Convoy).GetPosition());
						}

						if (battleableOvermapUnit is Overmap_Roamer) {
							battleLocationOvermapNodeRegion = Region.GetRegionWithPosition((battleableOvermapUnit as Overmap_Roamer).GetPosition());
						}

						if (battleableOvermapUnit is Overmap_Hero) {
							battleLocationOvermapNodeRegion = Region.GetRegionWithPosition((battleableOvermapUnit as Overmap_Hero).GetPosition());
						}

						if (battleableOvermapUnit is Overmap_Building) {
							battleLocationOvermapNodeRegion = Region.GetRegionWithPosition((battleableOvermapUnit as Overmap_Building).GetPosition());
						}

						// Controls are disabled before the battle window opens and are not
						// re-enabled in this method.
						OvermapControls.isEnabled = false;
						OvermapWindow_Battle.Show(battleLocationOvermapNode, attackerArmyList, defenderArmyList, battleLocationOvermapNodeRegion, false);
					} else {
						//One node in range, AND NO roamers

						if (battleableList.Count == 0 && selectableNodeList.Count == 1) {
							// Exactly one node and no units. Friendly nodes open node info and
							// enemy nodes start or join a battle. Any other mix of two or more
							// targets goes to Window_MultipleActions with both lists.
							OvermapNode overmapNode = selectableNodeList[0];

							if (!overmapNode.IsEnemy()) {
								//Visit node, but show Intro Popup with map zoomed into the node

								Sound_Manager.PlaySound(Sound.Open_Map);

								OvermapControls.isEnabled = false;
								Window_NodeInfo.Show(overmapNode);
							} else {
								// Joins a battle already at this node, or else creates a fight on
								// the node itself.
								Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithNode(overmapNode);

								List<Army> attackerArmyList;
								List<Army> defenderArmyList;
								OvermapNode battleLocationOvermapNode;

								if (overmapBattle != null) {
									//A battle already exists, so join it
									//First list must be the one the player is on, since he is the first in the overmap battle stack
									attackerArmyList = overmapBattle.GetFriendlyArmies();
									attackerArmyList.Add(GameState.playerInfo.army);

									defenderArmyList = overmapBattle.GetEnemyArmies();
									battleLocationOvermapNode = overmapBattle.battleLocationOvermapNode;
								} else {
									//One army vs One node.
									//First list must be the one the player is on, since he is the first in the overmap battle stack
									attackerArmyList = new List<Army>() { GameState.playerInfo.army };
									defenderArmyList = new List<Army>() { overmapNode.GetArmy() };
									battleLocationOvermapNode = overmapNode;
								}

								OvermapControls.isEnabled = false;
								// For node battles the region is the node's own region rather than
								// one looked up by position.
								OvermapWindow_Battle.Show(battleLocationOvermapNode, attackerArmyList, defenderArmyList, overmapNode.region, false);
							}
						} else {
							//Battle
							Window_MultipleActions.Show(selectableNodeList, battleableList);
						}
					}
				}
				break;
		}
	}


	/// <summary>
	/// Returns null for nodes with no visual yet, for example nodes never inside a spawn radius.
	/// </summary>
	public static OvermapHandler_Node GetOvermapHandlerNode(OvermapNode overmapNode) {
		foreach(OvermapHandler_Node ohn in instance.overmapHandlerNodeList) {
			if(ohn.overmapNode == overmapNode) {
				return ohn;
			}
		}

		return null;
	}

	/// <summary>
	/// Created lazily by ShowTintedRegions and holds the line objects it spawned.
	/// </summary>
	List<GameObject> tintedRegionLinesList;


	/// <summary>
	/// Each building visual must have a child named Range, or Find returns null and the call fails.
	/// </summary>
	public static void HideAllBuildingRangeVisual() {
		foreach (OvermapHandler_Building ohb in instance.overmapHandlerBuildingList) {
			ohb.transform.Find("Range").gameObject.SetActive(false);
		}
	}
	/// <summary>
	/// Only turns matching ranges on. Call HideAllBuildingRangeVisual first to show just one type.
	/// </summary>
	public static void ShowAllBuildingRangeVisualOfType(Overmap_Building.Type buildingType) {
		foreach (OvermapHandler_Building ohb in instance.overmapHandlerBuildingList) {
			if(ohb.overmapBuilding.type == buildingType) {
				ohb.transform.Find("Range").gameObject.SetActive(true);
			}
		}
	}

}

/*
 * Sets up and runs one battle scene that is launched from an overmap node, and records its result
 * back to that node. Awake clears the per-battle static state of many systems, builds the map from
 * the node's prefab, scans pathfinding, and creates capture points, headquarters, squads and
 * heroes. Update then drives the static subsystems, the camera and enemy-hero intros, and advances
 * the overmap clock. Game events arrive through Event_Callback, and TestMapOver turns them into a
 * win or loss. Statics such as instance, overmapNode, mapArmiesFighting and the prefab copies are
 * shared with other classes, so they must be assigned before anything reads them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameHandler : MonoBehaviour {
    // Steamworks
    public const bool steamworks = true;
    public const bool steamworks_Stats = true;
    public const bool steamworks_Workshop = true;
    public const int appId = 597150;

    public static GameHandler instance;
    /// <summary>
    /// Ordered from oldest to newest. GetPreviousSaveVersions and IsOldOrEqualVersion both depend
    /// on this order. The current version string is not in the list.
    /// </summary>
    public static string[] prevVersions = new string[] { "0.01", "0.02", "0.03", "0.04", "0.05", "0.06", "0.07", "0.08", "0.09", "0.10", "0.11", "0.12", "0.13", "0.14", "0.15", "0.16", "0.17", "0.17a", "0.17b", "0.18", "0.18a", "0.19", "0.19a" };
    public static string version = "1.00";

    /// <summary>
    /// Scales battle time into overmap time in Update. Awake replaces this default with
    /// Overmap.GetOvermapTimerModifier() for each battle.
    /// </summary>
    public static float overmapTimerModifier = .13f;
    public static int layerMaskObstacles = 256;
    public static int layerMaskObjects = 16384;
    /// <summary>
    /// 16384 is 1 &lt;&lt; 14, so this mask is the bitwise complement of layerMaskObjects: every
    /// layer except bit 14.
    /// </summary>
    public static int layerMaskExceptObjects = ~(1 << 14);
    public static int layerMaskPathBlockers = 4352;
    /// <summary>
    /// Static copies of the inspector-assigned m_pf fields below. Awake fills them so that static
    /// code, such as SpawnUnit_DeadBody's callers and BuildMap's convoy and house spawning, can
    /// instantiate prefabs without a GameHandler reference.
    /// </summary>
    public static Transform pfHero;
    public static Transform pfEnemy_Minion;
    public static Transform pfEnemy_Arrow;
    public static Transform pfEnemy_Shielder;
    public static Transform pfEnemy_Stunner;
    public static Transform pfEnemy_Trapper;
    public static Transform pfEnemy_ArrowElite;
    public static Transform pfEnemy_Cart;
    public static Transform pfFriendly_Minion;
    public static Transform pfFriendly_Arrow;
    public static Transform pfFriendly_Shielder;
    public static Transform pfFriendly_Stunner;
    public static Transform pfFriendly_Trapper;
    public static Transform pfObject_Arrow;
    public static Transform pfObject_Trap;
    public static Transform pfObject_TurretProjectile;
    public static Transform pfObject_Guided_Drone;
    public static Transform pfObject_MiniTurretProjectile;
    public static Transform pfObject_StunRock;
    public static Transform pfBuilding_Spawner;
    public static Transform pfBuilding_OutpostTent;
    public static Transform pfBuilding_Mine;
    public static Transform pfBuilding_Turret;
    public static Transform pfBuilding_Resources;
    public static Transform pfBuilding_MiniTurret;
    public static Transform pfBuilding_ExtraCapturePointTurret;
    public static Transform pfBuilding_Convoy;
    public static Transform pfBuilding_Gate_L;
    public static Transform pfBuilding_Gate_R;
    public static Transform pfBuilding_Gate_Double;
    public static Transform pfBuilding_House_1;
    public static Transform pfBuilding_House_2;
    public static Transform pfBuilding_House_3;

    /// <summary>
    /// When set, HandleCamera returns at once: the camera stops following and zoom stops easing.
    /// TeleportCamera and ShakeCamera ignore this flag.
    /// </summary>
    public bool STOP_CAMERA;
    public Transform m_pfHero;
    public Transform m_pfEnemy_Minion;
    public Transform m_pfEnemy_Arrow;
    public Transform m_pfEnemy_Shielder;
    public Transform m_pfEnemy_Stunner;
    public Transform m_pfEnemy_Trapper;
    public Transform m_pfEnemy_ArrowElite;
    public Transform m_pfEnemy_Cart;
    public Transform m_pfFriendly_Minion;
    public Transform m_pfFriendly_Arrow;
    public Transform m_pfFriendly_Shielder;
    public Transform m_pfFriendly_Stunner;
    public Transform m_pfFriendly_Trapper;
    public Transform m_pfObject_Arrow;
    public Transform m_pfObject_Trap;
    public Transform m_pfObject_TurretProjectile;
    public Transform m_pfObject_Guided_Drone;
    public Transform m_pfObject_MiniTurretProjectile;
    public Transform m_pfObject_StunRock;
    public Transform m_pfBuilding_Spawner;
    public Transform m_pfBuilding_OutpostTent;
    public Transform m_pfBuilding_Mine;
    public Transform m_pfBuilding_Turret;
    public Transform m_pfBuilding_Resources;
    public Transform m_pfBuilding_MiniTurret;
    public Transform m_pfBuilding_ExtraCapturePointTurret;
    public Transform m_pfBuilding_Convoy;
    public Transform m_pfBuilding_Gate_L;
    public Transform m_pfBuilding_Gate_R;
    public Transform m_pfBuilding_Gate_Double;
    public Transform m_pfBuilding_House_1;
    public Transform m_pfBuilding_House_2;
    public Transform m_pfBuilding_House_3;
    public Transform pfSwordTrail;
    public MapAreas mapAreas;
    public Transform HeroCircle;
    public Player PlayerInstance;

    private Camera mainCamera;
    private Camera effectsCamera;
    private Transform mainCameraTrans;
    private Transform effectsCameraTrans;
    /// <summary>
    /// The default zoom comes from the player's saved camera size. The target is what HandleCamera
    /// eases Camera.main.orthographicSize toward each frame. SetZoom and SetZoomReset change only
    /// the target.
    /// </summary>
    private float mainCameraDefaultOrthoTarget;
    private float mainCameraOrthoTarget;
    /// <summary>
    /// Multiplies the follow speed in HandleCamera. It is reset to 1 in Awake, and a value of 0
    /// freezes camera movement but not zoom.
    /// </summary>
    private float cameraMoveSpeedModifier;
    /// <summary>
    /// Shared static list, recreated empty by Init_Static on every battle load so entries from a
    /// previous scene don't carry over.
    /// </summary>
    public static List<ICounterable> counterList;
    private List<Squad> squadList;
    /// <summary>
    /// Enemy heroes whose intro has already played. HandleEnemyHeroIntros checks it so each hero
    /// triggers at most one intro.
    /// </summary>
    private List<Hero> heroIntroCompletedList;
    /// <summary>
    /// Attacker and defender are built from the node's hq info. Player and enemy are aliases to one
    /// of those two, picked by whether the player is attacking.
    /// </summary>
    private Headquarters hqAttacker;
    private Headquarters hqDefender;
    private Headquarters hqPlayer;
    private Headquarters hqEnemy;

    public AstarPath astarPath;

    private EnemyAI enemyAI;

    /// <summary>
    /// Holds, for each of six unit types, an array whose element 0 is a cursor and whose remaining
    /// elements are spawn levels cycled by GetNextSpawnLevel. Types not added in
    /// InitUnitTypeSpawnLevelDic make that lookup throw KeyNotFoundException.
    /// </summary>
    private Dictionary<Unit.Type, int[]> unitTypeSpawnLevelDic;


    /// <summary>
    /// Optional camera target override. When non-null, HandleCamera and TeleportCamera use its
    /// result instead of the player position, and the secondary stick offset is skipped. Awake
    /// resets it to null.
    /// </summary>
    public static MyUtils.DelVector3 GetCameraFollowPosition;


    /// <summary>
    /// Set by the overmap before this scene loads. Awake dereferences both without null checks, and
    /// every battle rule reads them.
    /// </summary>
    public static OvermapNode overmapNode;
    public static MapArmiesFighting mapArmiesFighting;

    /// <summary>
    /// activeControls gates camera and menu input in Update and is cleared when a battle ends.
    /// forceActiveCamera keeps the camera moving even while controls are off.
    /// </summary>
    public static bool activeControls;
    public static bool forceActiveCamera;

    /// <summary>
    /// Static so it survives into LateUpdate. Any Scan exception sets it, which makes LateUpdate
    /// reload the scene with multithreaded pathfinding turned off. Awake clears it so the reloaded
    /// scene starts clean.
    /// </summary>
    private static bool PATHFINDING_BUGGED_GO_RESET = false;

    private static void Init_Static() {
        GameHandler.counterList = new List<ICounterable>();
    }

    /// <summary>
    /// Order matters here. Listeners and statics are reset before any object is spawned. The prefab
    /// statics and instance are set before BuildMap instantiates from them. Capture points and
    /// headquarters exist before squads and heroes are attached.
    /// </summary>
    private void Awake() {
        PATHFINDING_BUGGED_GO_RESET = false;

        Event_Speaker.Reset_Listeners();

        // Without overmap initialization overmapNode would be unset, so the scene loads the
        // controller screen and skips all setup. Nothing below runs in that case, and instance
        // stays unassigned.
        if (!Overmap.AlreadyRanInit()) {
            Loader.Load("ControllerRecommended");
            return;
        }

        Debug.Log("Loading OvermapNode: " + GameHandler.overmapNode.type + ", " + GameHandler.overmapNode.nodeMap + ", " + GameHandler.overmapNode.IsEnemy() + ", " + GameHandler.overmapNode.position);
        GameHandler.overmapTimerModifier = Overmap.GetOvermapTimerModifier();
        GameHandler.activeControls = true;
        GameHandler.forceActiveCamera = false;
        // Each Init_Static and ResetStatic call clears state left over from an earlier battle in
        // the same session, because static fields persist across scene loads.
        GameHandler.Init_Static();
        TimeScaleManager.ResetEffects();
        Blood_Handler.ResetStatic();
        FunctionPeriodic.Init_Static();
        FunctionTimer.Init_Static();
        FunctionUpdater.Init_Static();
        CapturePoint.Init_Static();
        Squad.Init_Static();
        Unit.Init_Static();
        Hero.Init_Static();
        Building.Init_Static();
        Object_Bolt.Init_Static();
        Object_TurretProjectile.Init_Static();
        Object_MiniTurretProjectile.Init_Static();
        Object_Guided_Drone.Init_Static();
        Object_Arrow.Init_Static();
        Object_StunRock.Init_Static();
        Object_TrebuchetRock.Init_Static();
        ExtraCapturePoint.Init_Static();
        Headquarters.Init_Static();
        EnemySquadAI.Init_Static();
        Building_Turret.Init_Static();
        Building_Resources.Init_Static();
        Building_MiniTurret.Init_Static();
        Building_ExtraCapturePointTurret.Init_Static();
        Building_Convoy.Init_Static();
        Building_Gate.Init_Static();
        Window_ObjectiveArrow.Init_Static();

        Clock.Init();
        Hero_Intro.Init();
        SecondChance.Init_Static();
        Combo_Refresh.Init_Static();
        Combo_SuperSelf.Init_Static();
        Combo_Bolt.Init_Static();
        InitUnitTypeSpawnLevelDic();
        
        // Pre-creates inactive dead-body objects so spawning a body during combat reuses one
        // instead of instantiating.
        DeadBody_PoolObjects();

        InputHandler.onControllerDisconnected = OnControllerDisconnected;
        GetCameraFollowPosition = null;
        footstepsSoundPauseFunc = null;
        footstepsSoundResumeFunc = null;
        b_CanPlayFootstepsSound = true;

        // Static accessors such as SetZoom and GetSquadList go through instance, so it is assigned
        // before any of them can run.
        instance = this;
        mainCamera = Camera.main;
        mainCameraTrans = mainCamera.transform;
        mainCameraDefaultOrthoTarget = GameState.playerInfo.GetCameraOrthographicSize();
        mainCameraOrthoTarget = mainCameraDefaultOrthoTarget;
        // Found twice by name under the main camera: once for the Camera component and once for
        // the transform used by the EffectsCamera_Enable/Disable fades. It starts inactive.
        effectsCamera = mainCameraTrans.Find("EffectsCamera").GetComponent<Camera>();
        effectsCamera.gameObject.SetActive(false);
        effectsCameraTrans = mainCameraTrans.Find("EffectsCamera");
        cameraMoveSpeedModifier = 1f;
        heroIntroCompletedList = new List<Hero>();
        // These copies must finish before BuildMap, which instantiates pfBuilding_Convoy and the
        // house prefabs.
        pfHero = m_pfHero;
        pfEnemy_Minion = m_pfEnemy_Minion;
        pfEnemy_Arrow = m_pfEnemy_Arrow;
        pfEnemy_Shielder = m_pfEnemy_Shielder;
        pfEnemy_Stunner = m_pfEnemy_Stunner;
        pfEnemy_Trapper = m_pfEnemy_Trapper;
        pfEnemy_ArrowElite = m_pfEnemy_ArrowElite;
        pfEnemy_Cart = m_pfEnemy_Cart;
        pfFriendly_Minion = m_pfFriendly_Minion;
        pfFriendly_Arrow = m_pfFriendly_Arrow;
        pfFriendly_Shielder = m_pfFriendly_Shielder;
        pfFriendly_Stunner = m_pfFriendly_Stunner;
        pfFriendly_Trapper = m_pfFriendly_Trapper;
        pfObject_Arrow = m_pfObject_Arrow;
        pfObject_Trap = m_pfObject_Trap;
        pfObject_TurretProjectile = m_pfObject_TurretProjectile;
        pfObject_Guided_Drone = m_pfObject_Guided_Drone;
        pfObject_StunRock = m_pfObject_StunRock;
        pfObject_MiniTurretProjectile = m_pfObject_MiniTurretProjectile;
        pfBuilding_Spawner = m_pfBuilding_Spawner;
        pfBuilding_OutpostTent = m_pfBuilding_OutpostTent;
        pfBuilding_Mine = m_pfBuilding_Mine;
        pfBuilding_Turret = m_pfBuilding_Turret;
        pfBuilding_Resources = m_pfBuilding_Resources;
        pfBuilding_MiniTurret = m_pfBuilding_MiniTurret;
        pfBuilding_ExtraCapturePointTurret = m_pfBuilding_ExtraCapturePointTurret;
        pfBuilding_Convoy = m_pfBuilding_Convoy;
        pfBuilding_Gate_L = m_pfBuilding_Gate_L;
        pfBuilding_Gate_R = m_pfBuilding_Gate_R;
        pfBuilding_Gate_Double = m_pfBuilding_Gate_Double;
        pfBuilding_House_1 = m_pfBuilding_House_1;
        pfBuilding_House_2 = m_pfBuilding_House_2;
        pfBuilding_House_3 = m_pfBuilding_House_3;

        HeroCircle.gameObject.SetActive(false);
        MapResults.Init();
        PlayerInstance.MyAwake();

        // BuildMap resizes the grid graph to the map bounds, so the first Scan has to come after
        // it.
        BuildMap();

        // A failed scan is only logged and flagged. Setup continues, and LateUpdate performs the
        // reload.
        try {
            astarPath.Scan();
        } catch (Exception e) {
            Debug.Log("ERROR: " + e);
            PATHFINDING_BUGGED_GO_RESET = true;
        }

        // The isAttacking flag goes to every capture point. SetupLinks runs only after all points
        // exist, so links can refer to any of them.
        foreach (CapturePoint.Info capturePointInfo in overmapNode.capturePointInfoList) {
            new CapturePoint(capturePointInfo, overmapNode.IsAttacking());
        }

        CapturePoint.SetupLinks();
        // Each headquarters gets the negation of the node's attacking or defending flag for its
        // side. For example, when the player attacks, the attacker HQ receives false and becomes
        // hqPlayer.
        hqAttacker = new Headquarters(overmapNode.hqInfoAttacker, !overmapNode.IsAttacking());
        hqDefender = new Headquarters(overmapNode.hqInfoDefender, !overmapNode.IsDefending());
        hqPlayer = overmapNode.IsAttacking() ? hqAttacker : hqDefender;
        hqEnemy = overmapNode.IsAttacking() ? hqDefender : hqAttacker;
        squadList = new List<Squad>();

        // Player squads exist only on nodes that allow them. Each one is told to move to the
        // player HQ position and is registered with that HQ.
        if (overmapNode.CanUsePlayerSquads()) {
            foreach (GameState.SquadInfo squadInfo in GameState.playerSquadList) {
                Squad squad = new Squad(squadInfo.gamepadButton, squadInfo.squadColor);
                squad.SetMoveTo(hqPlayer.GetPosition() + new Vector3(0, 0));
                squadList.Add(squad);
                hqPlayer.AddSquad(squad);
            }
        }

        enemyAI = new EnemyAI(hqEnemy);
        mapAreas.Init();

        Scenario_Event.Init();
        GameState_CastleSiege.Init();
        GameState_Tutorial.Init();
        GameState_TutorialVillage.Init();

        // Overmap heroes in the battle are spawned except the player's own hero. A friendly one
        // also unlocks an achievement.
        List<Overmap_Hero> heroInBattleList = GameHandler.mapArmiesFighting.GetHeroesInBattle();
        foreach (Overmap_Hero hero in heroInBattleList) {
            if (hero.IsPlayer()) continue;
            hero.heroInfo.SetupAll();
            SpawnHero(hero);

            if (!hero.IsEnemy()) {
                Steamworks_Stats.TryAchievement("joinFriendlyKnight");
            }
        }
        // Heroes stationed at the node take the node's side before spawning.
        foreach (Hero_Info heroInfo in overmapNode.nodeHeroList) {
            heroInfo.isEnemy = overmapNode.IsEnemy();
            SpawnHero(heroInfo);
        }

        // Runs after every hero has spawned, so per-squad unit caps include the hero squads
        // created in SpawnHero.
        RefreshSquadUnits();

        // A built trebuchet in range of this node adds the trebuchet scene object. Otherwise Reset
        // clears any trebuchet state left by a previous battle.
        Overmap_Building trebuchetBuilding = Overmap_Building.GetBuildingWithRange(overmapNode.GetPosition(), Overmap_Building.Type.Trebuchet);
        if (trebuchetBuilding != null && trebuchetBuilding.IsBuilt()) {
            new GameScene_Trebuchet(trebuchetBuilding);
        } else {
            GameScene_Trebuchet.Reset();
        }
        
        // Second scan after capture points, headquarters and heroes are placed, so they are
        // reflected in the graph.
        try {
            astarPath.Scan();
        } catch (Exception e) {
            Debug.Log("ERROR: " + e);
            PATHFINDING_BUGGED_GO_RESET = true;
        }

        Event_Speaker.Add_Listener(Event_Callback, "GameHandler");

        GameState.autosave = true;
        // Awake fades to fully black at once. Start schedules the 2-second fade back 0.01 seconds
        // later.
        Window_FadeToBlack.Show(0.000f, 0f, 1);
    }

    private void Start() {
        // Fade in
        FunctionTimer.NewTimer(()=> Window_FadeToBlack.Show(2f, 1, 0), .01f, true);

        Camera.main.orthographicSize = mainCameraOrthoTarget;
        GameState.GameScene_Loaded();

        Music_Player.Play(Music_Player.Music.PirateAction);

        // Snaps the camera onto the player before the first frame instead of easing in from
        // wherever BuildMap left it. The map-bound clamp follows on the first Update tick.
        TeleportCamera();

        // The controls tutorial window appears for players at level 4 or below, unless either
        // tutorial mode is active.
        if (!GameState_Tutorial.IsActive() && !GameState_TutorialVillage.IsActive() && GameState.playerInfo.level <= 4) {
            Window_Tutorial.Show(Window_Tutorial.State.Controls);
        }
    }

    /// <summary>
    /// Reloading from LateUpdate lets the current frame finish. Turning off multithreaded
    /// pathfinding first means the reload scans single-threaded.
    /// </summary>
    private void LateUpdate() {
        if (PATHFINDING_BUGGED_GO_RESET) {
            Options.PathfindingUseMultithreading = false;
            Loader.Load("GameScene");
        }
    }

    /// <summary>
    /// Hooked up in Awake. It opens the pause menu with a disconnect message, but only while the
    /// battle scene is loaded.
    /// </summary>
    private void OnControllerDisconnected() {
        if (Application.loadedLevelName == "GameScene") {
            Window_GameMenu.Show();
            Window_GameMenu.ShowControllerDisconnectedMessage();
        }
    }

    /// <summary>
    /// Only the six listed types get cursor arrays. GetNextSpawnLevel advances element 0 of these
    /// arrays in place.
    /// </summary>
    private void InitUnitTypeSpawnLevelDic() {
        unitTypeSpawnLevelDic = new Dictionary<Unit.Type, int[]>();

        unitTypeSpawnLevelDic[Unit.Type.Minion] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.Minion);
        unitTypeSpawnLevelDic[Unit.Type.Shielder] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.Shielder);
        unitTypeSpawnLevelDic[Unit.Type.Arrow] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.Arrow);
        unitTypeSpawnLevelDic[Unit.Type.FMinion] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.FMinion);
        unitTypeSpawnLevelDic[Unit.Type.FShielder] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.FShielder);
        unitTypeSpawnLevelDic[Unit.Type.FArrow] = overmapNode.GetUnitTypeSpawnLevelArr(Unit.Type.FArrow);
    }


    /*
     * Can Play Footsteps
     * */
    private static bool b_CanPlayFootstepsSound;
    public static MyUtils.DelVoid footstepsSoundPauseFunc, footstepsSoundResumeFunc;
    /// <summary>
    /// The flag is read by footstep players. Pause and Resume also call the optional hooks, which
    /// Awake clears to null along with resetting the flag to true.
    /// </summary>
    public static bool CanPlayFootstepsSound() {
        return b_CanPlayFootstepsSound;
    }
    public static void FootstepsSoundResume() {
        b_CanPlayFootstepsSound = true;
        if (footstepsSoundResumeFunc != null) footstepsSoundResumeFunc();
    }
    public static void FootstepsSoundPause() {
        b_CanPlayFootstepsSound = false;
        if (footstepsSoundPauseFunc != null) footstepsSoundPauseFunc();
    }


    /*
     * Camera
     * */
    public static void SetZoom(float orthoTarget) {
        // Sets only the target. HandleCamera eases the actual orthographic size toward it over the
        // following frames.
        instance.mainCameraOrthoTarget = orthoTarget;
    }
    public static void SetZoomReset() {
        instance.mainCameraOrthoTarget = instance.mainCameraDefaultOrthoTarget;
    }
    public static void SetCameraMoveSpeedModifier(float cameraMoveSpeedModifier) {
        // Scales the follow speed computed in HandleCamera. For example, 0.5 halves how fast the
        // camera closes the distance.
        instance.cameraMoveSpeedModifier = cameraMoveSpeedModifier;
    }


    /// <summary>
    /// BuildMap moves the map prefab's special markers into this child, so callers get the
    /// container that actually holds them.
    /// </summary>
    public static Transform GetMapSpecialsContainer() {
        return instance.transform.Find("Specials");
    }


    /*
     * Build Map
     * */
    private void BuildMap() {
        Debug.Log("Building map");

        // Wilderness picks its layout from the combined soldier count of both armies. For example,
        // 60 + 90 = 150 is at least 100 but under 200, so it gets the medium map.
        if (overmapNode.type == OvermapNode.Type.Wilderness) {
            int totalAmount = GameHandler.mapArmiesFighting.GetSoldierAmount(true) + GameHandler.mapArmiesFighting.GetSoldierAmount(false);
            if (totalAmount < 100) overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_Small);
            else if (totalAmount < 200) overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_Medium);
            else overmapNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_Large);
        }

        // The instantiated map prefab is used as a source only. Its walls, areas and specials are
        // moved under this object's containers.
        Transform mapInstanceTrans = Instantiate(overmapNode.mapPrefab);
        Transform wallContainer = transform.Find("WallContainer");
        Transform mapAreasTrans = transform.Find("MapAreas");

        // Set Map Areas
        MapAreas mapAreas = mapAreasTrans.Find("Camera").GetComponent<MapAreas>();
        // This local MapAreas is found under MapAreas/Camera and shadows the field of the same
        // name. It takes its bounds from the node, and the grid graph and map-render camera below
        // size themselves from it.
        mapAreas.minX = overmapNode.mapAreasMin.x;
        mapAreas.minY = overmapNode.mapAreasMin.y;
        mapAreas.maxX = overmapNode.mapAreasMax.x;
        mapAreas.maxY = overmapNode.mapAreasMax.y;

        // Transfer map parents
        while (mapInstanceTrans.Find("WallContainer").childCount > 0) {
            // Reparenting child 0 removes it from the source, so childCount shrinks until the loop
            // ends. A foreach over the source would skip children as they move. WallContainer and
            // MapAreas must exist in the prefab, while Specials is optional.
            mapInstanceTrans.Find("WallContainer").GetChild(0).parent = wallContainer;
        }
        while (mapInstanceTrans.Find("MapAreas").childCount > 0) {
            mapInstanceTrans.Find("MapAreas").GetChild(0).parent = mapAreasTrans;
        }

        // Unparent specials
        while (mapInstanceTrans.Find("Specials") != null && mapInstanceTrans.Find("Specials").childCount > 0) {
            mapInstanceTrans.Find("Specials").GetChild(0).parent = transform.Find("Specials");
        }

        // Pathfind Area
        {
            // One grid node per 20 world units on each axis, centred on the map. For example, a
            // 1000 by 600 map gives a 50 by 30 grid centred at min plus (500, 300).
            // UpdateSizeFromWidthDepth recomputes the graph size from these values.
            Pathfinding.GridGraph gridGraph = astarPath.astarData.gridGraph;
            float mapWidth = mapAreas.maxX - mapAreas.minX;
            float mapHeight = mapAreas.maxY - mapAreas.minY;
            gridGraph.width = (int)(mapWidth / 20f);
            gridGraph.depth = (int)(mapHeight / 20f);
            gridGraph.center = new Vector3(mapAreas.minX + (mapWidth / 2f), mapAreas.minY + (mapHeight / 2f));
            gridGraph.UpdateSizeFromWidthDepth();
        }


        // Setup map size
        {
            // The map-render camera sits at the map centre. Its orthographic size is the larger
            // half-extent, for example 500 for a 1000 by 600 map.
            float width = mapAreas.maxX - mapAreas.minX;
            float height = mapAreas.maxY - mapAreas.minY;

            float halfHeight = height / 2f;
            float halfWidth = width / 2f;

            transform.Find("CameraMapRender").position = new Vector3(mapAreas.minX + (width / 2f), mapAreas.minY + (height / 2f), -10);
            transform.Find("CameraMapRender").GetComponent<Camera>().orthographicSize = halfWidth > halfHeight ? halfWidth : halfHeight;
        }


        // Position player
        Vector3 playerPosition = overmapNode.IsAttacking() ? overmapNode.playerStartPosition_Attack : overmapNode.playerStartPosition_Defend;
        // The start position depends on whether the player attacks or defends the node.
        PlayerInstance.transform.position = playerPosition;

        // Adjust camera
        Transform cameraTransform = Camera.main.transform;
        // The camera starts 3 units above the player and keeps its own z.
        cameraTransform.position = new Vector3(playerPosition.x, playerPosition.y + 3f, cameraTransform.position.z);

        // Spawn convoys
        Transform specials = transform.Find("Specials");
        // Markers named Convoy_1 through Convoy_9 are each replaced by a convoy building set up
        // with the attacking flag. The marker is then destroyed, and missing numbers are skipped.
        for (int i = 1; i < 10; i++) {
            Transform convoy = specials.Find("Convoy_" + i);
            if (convoy != null) {
                Building_Convoy convoyBuilding = Instantiate(pfBuilding_Convoy, convoy.position, Quaternion.identity).GetComponent<Building_Convoy>();

                convoyBuilding.Setup(overmapNode.IsAttacking());

                Destroy(convoy.gameObject);
            }

            // On castle maps, every shield sprite under Specials/Shields gets the red sprite when
            // the node is enemy-owned and the blue one otherwise.
            if (overmapNode.type == OvermapNode.Type.Castle) {
                foreach (Transform shieldTrans in specials.Find("Shields")) {
                    shieldTrans.GetComponent<SpriteRenderer>().sprite = overmapNode.IsEnemy() ? SpriteHolder.instance.s_ShieldRed : SpriteHolder.instance.s_ShieldBlue;
                }
            }
        }

        // House Objects
        Transform houses = specials.Find("Houses");
        // Houses spawn only on village maps. The marker container is destroyed on every map type
        // so the markers never stay visible.
        if (overmapNode.type == OvermapNode.Type.Village) {
            if (houses != null) {
                foreach (Transform houseTrans in houses) {
                    switch (houseTrans.name) {
                    case "House_1":
                        Instantiate(pfBuilding_House_1, houseTrans.position, Quaternion.identity);
                        break;
                    case "House_2":
                        Instantiate(pfBuilding_House_2, houseTrans.position, Quaternion.identity);
                        break;
                    case "House_3":
                        Instantiate(pfBuilding_House_3, houseTrans.position, Quaternion.identity);
                        break;
                    }
                }
                Destroy(houses.gameObject);
            }
        } else {
            if (houses != null) {
                Destroy(houses.gameObject);
            }
        }

        // Other Fort Objects
        Transform buildings = specials.Find("Buildings");
        // Tents and towers appear only on outposts and castles, while flags appear on every map.
        // The whole marker container is destroyed afterwards.
        if (buildings != null) {
            foreach (Transform buildingTrans in buildings) {
                switch (buildingTrans.name) {
                case "Tent":
                    if (overmapNode.type == OvermapNode.Type.Outpost || overmapNode.type == OvermapNode.Type.Castle) {
                        Transform buildingTent = Instantiate(SpriteHolder.instance.t_pfBuilding_Tent, buildingTrans.position, Quaternion.identity);
                        buildingTent.GetComponent<Building_Tent>().Setup(overmapNode.IsEnemy());

                        Building_Tent tentBuilding = buildingTent.GetComponent<Building_Tent>();
                        // A negative x scale on the marker, meaning it was mirrored, makes the
                        // tent face right.
                        tentBuilding.SetDirRight(buildingTrans.localScale.x < 0);
                    }
                    break;
                case "Tower":
                    if (overmapNode.type == OvermapNode.Type.Outpost || overmapNode.type == OvermapNode.Type.Castle) {
                        Transform buildingTower = Instantiate(SpriteHolder.instance.t_pfBuilding_Tower, buildingTrans.position, Quaternion.identity);
                        buildingTower.GetComponent<Building_Tower>().Setup(overmapNode.IsEnemy());
                    }
                    break;
                case "Flag":
                    Transform buildingFlag = Instantiate(SpriteHolder.instance.t_pfBuilding_Flag, buildingTrans.position, Quaternion.identity);
                    buildingFlag.GetComponent<Building_Flag>().Setup(overmapNode.IsEnemy());
                    break;
                }
            }
            Destroy(buildings.gameObject);
        }

        // Trees
        if (specials.Find("Trees") != null) {
            // The tree container is switched on. Trees authored with a Grass sprite variant are
            // then swapped to the node's environment variant, and trees using any other sprite
            // keep it.
            specials.Find("Trees").gameObject.SetActive(true);
            foreach (Transform treeTrans in specials.Find("Trees")) {
                SpriteRenderer sr = treeTrans.GetComponent<SpriteRenderer>();

                if (sr.sprite == SpriteHolder.instance.s_Tree_1_Grass) {
                    switch (overmapNode.environment) {
                    case OvermapNode.Environment.Grass:
                        sr.sprite = SpriteHolder.instance.s_Tree_1_Grass;
                        break;
                    case OvermapNode.Environment.Desert:
                        sr.sprite = SpriteHolder.instance.s_Tree_1_Desert;
                        break;
                    case OvermapNode.Environment.Volcano:
                        sr.sprite = SpriteHolder.instance.s_Tree_1_Volcano;
                        break;
                    }
                }


                if (sr.sprite == SpriteHolder.instance.s_Tree_2_Grass) {
                    switch (overmapNode.environment) {
                    case OvermapNode.Environment.Grass:
                        sr.sprite = SpriteHolder.instance.s_Tree_2_Grass;
                        break;
                    case OvermapNode.Environment.Desert:
                        sr.sprite = SpriteHolder.instance.s_Tree_2_Desert;
                        break;
                    case OvermapNode.Environment.Volcano:
                        sr.sprite = SpriteHolder.instance.s_Tree_2_Volcano;
                        break;
                    }
                }

                if (sr.sprite == SpriteHolder.instance.s_Tree_3_Grass) {
                    switch (overmapNode.environment) {
                    case OvermapNode.Environment.Grass:
                        sr.sprite = SpriteHolder.instance.s_Tree_3_Grass;
                        break;
                    case OvermapNode.Environment.Desert:
                        sr.sprite = SpriteHolder.instance.s_Tree_3_Desert;
                        break;
                    case OvermapNode.Environment.Volcano:
                        sr.sprite = SpriteHolder.instance.s_Tree_3_Volcano;
                        break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Registered in Awake and reset with all listeners at the start of the next Awake. The meaning
    /// of obj depends on the trigger: an object array for UnitDied_ByHero, a roamer for
    /// Overmap_RoamerReinforcedNode, and unused elsewhere.
    /// </summary>
    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch (trigger) {
            case myNameSpace.Event_Trigger.UnitDied_ByPlayer:
            MapResults.Trigger(MapResults.Type.PlayerKill);
            GameState_Stats.AddStats(GameState_Stats.Type.Manual_Kill);
            break;
        // On villages and outposts, if no capture point is left on the node owner's side, the
        // node's incoming reinforcements are cancelled. The map-over test then runs for every node
        // type.
        case myNameSpace.Event_Trigger.CapturePointTaken:
            switch (GameHandler.overmapNode.type) {
            case OvermapNode.Type.Village:
            case OvermapNode.Type.Outpost:
                bool foundEnemyCapturePoint = false;
                foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                    if (capturePoint.IsEnemy() == GameHandler.overmapNode.IsEnemy()) {
                        foundEnemyCapturePoint = true;
                        break;
                    }
                }
                if (!foundEnemyCapturePoint) {
                    GameHandler.overmapNode.CancelIncomingReinforcements();
                }
                break;
            }

            TestMapOver();
            break;
        // Every unit or hero death rechecks the end conditions and refreshes the reinforcement
        // display. The last-enemies arrows are then rebuilt from scratch.
        case myNameSpace.Event_Trigger.UnitDied:
        case myNameSpace.Event_Trigger.Hero_Died:
            TestMapOver();
            Window_Info.RefreshReinforcementAmount();

            Window_ObjectiveArrow.RemoveArrows("LastEnemiesAlive");
            // Once 5 or fewer enemy units remain, each living enemy unit and each living enemy
            // hero gets an objective arrow. Each arrow's position falls back to zero for a dead
            // target, and its second callback reports when it should go away.
            if (Unit.enemyList.Count <= 5) {
                foreach (Unit unit in Unit.enemyList) {
                    if (unit == null || unit.IsDead()) continue;
                    // Copying into a local gives each lambda its own reference to this unit.
                    Unit tmpUnit = unit;
                    Window_ObjectiveArrow.SpawnArrow(() => tmpUnit == null || tmpUnit.IsDead() ? Vector3.zero : tmpUnit.GetPosition(), () => tmpUnit == null || tmpUnit.IsDead(), "LastEnemiesAlive");
                }

                foreach (Hero hero in Hero.instanceList) {
                    if (hero == null || hero.IsDead() || !hero.IsEnemy()) continue;
                    Hero tmpHero = hero;
                    Window_ObjectiveArrow.SpawnArrow(() => tmpHero == null || tmpHero.IsDead() ? Vector3.zero : tmpHero.GetPosition(), () => tmpHero == null || tmpHero.IsDead(), "LastEnemiesAlive");
                }
            }
            break;
        // obj is an object array with the killing hero at index 1, who gets the kill counted.
        case myNameSpace.Event_Trigger.UnitDied_ByHero:
            ((Hero)((object[])obj)[1]).AddKill();
            break;
        case myNameSpace.Event_Trigger.Building_DamagedToDeath:
            TestMapOver();
            break;
        case myNameSpace.Event_Trigger.Map_Time_Over:
            Debug.Log("time limit over!");
            break;
        case myNameSpace.Event_Trigger.Time_Tick_10:
            // Every 10 seconds

            break;
        // Only reinforcements aimed at this battle's node matter. The messages differ by the
        // roamer's side, and the two branches show the same text and differ only in the log line.
        case myNameSpace.Event_Trigger.Overmap_RoamerReinforcedNode:
            // Reinforce Somewhere
            Overmap_Roamer roamer = (Overmap_Roamer)obj;
            OvermapNode reinforceNode = roamer.GetReinforceNode();
            if (reinforceNode == GameHandler.overmapNode) {
                // Reinforce this node
                if (roamer.IsEnemy() == reinforceNode.IsEnemy()) {
                    int addAmount = roamer.GetArmy().soldierAmount;
                    Debug.Log(addAmount + " units added to defenders!");

                    if (roamer.IsEnemy()) {
                        // Enemies reinforced
                        Window_Info.SetMessageText(Localization.GetString(Localization.Key.EnemiesReinforcedWith, "" + addAmount), false, true);
                    } else {
                        // Friendlies reinforced
                        Window_Info.SetMessageText(Localization.GetString(Localization.Key.FriendliesReinforcedWith, "" + addAmount), false, false);
                    }
                } else {
                    int addAmount = roamer.GetArmy().soldierAmount;
                    Debug.Log(addAmount + " units added to attackers!");

                    if (roamer.IsEnemy()) {
                        // Enemies reinforced
                        Window_Info.SetMessageText(Localization.GetString(Localization.Key.EnemiesReinforcedWith, "" + addAmount), false, true);
                    } else {
                        // Friendlies reinforced
                        Window_Info.SetMessageText(Localization.GetString(Localization.Key.FriendliesReinforcedWith, "" + addAmount), false, false);
                    }
                }
                // Refresh squads
                RefreshSquadUnits();
                // Squad caps are refreshed first, then the receiving side's headquarters
                // recalculates its unit maximum, then the on-screen reinforcement count is
                // updated.
                Headquarters.GetHeadquarters(roamer.IsEnemy()).ReCalculateUnitsMax();

                Window_Info.RefreshReinforcementAmount();
            }
            break;
        case myNameSpace.Event_Trigger.Overmap_HeroReinforcedNode:
            // Reinforce Somewhere
            break;
        }
    }

    /// <summary>
    /// Shows a knight-joined message for the hero's side with the hero's name and soldier count,
    /// spawns the hero, then refreshes squad caps, the headquarters maximum and the reinforcement
    /// display in the same order as roamer reinforcements.
    /// </summary>
    public void HeroJoinedBattle(Overmap_Hero hero) {
        if (hero.IsEnemy() == GameHandler.overmapNode.IsEnemy()) {
            int addAmount = hero.GetArmy().soldierAmount;
            Debug.Log("Hero joined and " + addAmount + " units added to defenders!");

            if (hero.IsEnemy()) {
                // Enemy hero joined
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.KnightJoinedEnemies, hero.heroInfo.GetName(), "" + addAmount), true, hero.IsEnemy());
            } else {
                // Friendly hero joined
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.KnightJoinedFriendlies, hero.heroInfo.GetName(), "" + addAmount), true, hero.IsEnemy());
            }
        } else {
            // Opposing hero arrived
            int addAmount = hero.GetArmy().soldierAmount;
            Debug.Log(addAmount + " units added to attackers!");

            if (hero.IsEnemy()) {
                // Enemy hero joined
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.KnightJoinedEnemies, hero.heroInfo.GetName(), "" + addAmount), true, hero.IsEnemy());
            } else {
                // Friendly hero joined
                Window_Info.SetMessageText(Localization.GetString(Localization.Key.KnightJoinedFriendlies, hero.heroInfo.GetName(), "" + addAmount), true, hero.IsEnemy());
            }
        }
        SpawnHero(hero);
        // Refresh squads
        RefreshSquadUnits();
        Headquarters.GetHeadquarters(hero.IsEnemy()).ReCalculateUnitsMax();

        Window_Info.RefreshReinforcementAmount();
    }

    /// <summary>
    /// Living unit counts at this moment become the armies' soldier amounts. Every end path calls
    /// this before the MapResults calculations, which rely on the living amounts set here.
    /// </summary>
    private void ReplenishArmyWithLivingSoldiers() {
        Window_Info.PrintCasualties();

        Debug.Log("Living friendlies: " + Unit.friendlyList.Count + " \t Living Enemies: " + Unit.enemyList.Count);
        MapResults.SetupLivingAmounts(Unit.friendlyList.Count, Unit.enemyList.Count);

        // Get the army soldier counts back to what they left with
        GameHandler.mapArmiesFighting.armyPlayer.ReplenishSoldierAmount(Unit.friendlyList.Count);
        GameHandler.mapArmiesFighting.armyEnemy.ReplenishSoldierAmount(Unit.enemyList.Count);
    }

    /// <summary>
    /// Checks enemies first, then friendlies, and stops once any branch has ended the map. For each
    /// side checked, friendlyWin is set as if that side were the loser: true while checking
    /// enemies, false while checking friendlies.
    /// </summary>
    private void TestMapOver() {
        bool[] loopBool = new bool[] { true, false };
        foreach (bool checkIsEnemy in loopBool) {
            if (MapResults.IsMapOver()) break;

            bool isEnemy = checkIsEnemy;
            // hasSucceeded ends up equal to isEnemy. It is true when the side being checked is the
            // enemy, meaning the player side would win.
            bool hasFailed = !isEnemy;
            bool hasSucceeded = !hasFailed;
            MapResults.friendlyWin = !hasFailed;

            bool armyDepleted = mapArmiesFighting.IsArmyDepleted(isEnemy);
            // A side counts as wiped out only when both its unit list is empty and all of its
            // heroes are dead.
            bool allUnitsDead = isEnemy ? Unit.enemyList.Count <= 0 : Unit.friendlyList.Count <= 0;
            allUnitsDead = allUnitsDead && Hero.AreAllHeroesDead(isEnemy);
            bool isDefending = overmapNode.IsDefending(isEnemy);

            // Map win/loss conditions
            switch (overmapNode.type) {
            // Village: a defending side loses once it is wiped out and holds no capture point,
            // without needing its army depleted. An attacking side loses only when it is wiped out
            // and its army is also depleted.
            case OvermapNode.Type.Village:
            // Village
                if (isDefending) {
                    if (allUnitsDead) {
                        bool winTrigger = true;
                        foreach (CapturePoint point in CapturePoint.instanceList) {
                            if (point.IsEnemy() == isEnemy) {
                                winTrigger = false;
                                break;
                            }
                        }

                        if (winTrigger) {
                            // Attackers Win!
                            Debug.Log("Map Win!");
                            ReplenishArmyWithLivingSoldiers();
                            if (overmapNode.IsAttacking()) {
                                // Player win
                                Debug.Log("Player won Village attack");
                                GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
                                GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
                                GameState_Stats.AddStats(GameState_Stats.Type.VillageRaided);
                                int goldAmount = overmapNode.GetAndRemoveGoldAmount();
                                GameState.AddGold(goldAmount); // Steal gold from village
                                MapResults.AddGoldScavengedAmount(goldAmount);
                            } else {
                                // Enemy won
                                Debug.Log("Enemies won Village attack");
                                GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
                                GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
                            }
                            MapResults.CalculateGoldScavengedPerKill();
                            MapResults.CalculatePlayerExperience();
                            MapResults.ShowResults();
                            activeControls = false;
                            mapArmiesFighting.BattleOver();
                            overmapNode.NodeRaided();
                            MapOver();
                        } else {
                            // Players capture point still active
                        }
                    }
                } else {
                    // A failed attack on a village ends through FailedAttack, which also cancels
                    // all incoming reinforcements.
                    if (allUnitsDead && armyDepleted) {
                        // Defenders Win!
                        if (overmapNode.IsAttacking()) {
                            // Player lost
                            Debug.Log("Player lost Village attack");
                            GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
                            GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
                        } else {
                            // Enemy lost
                            Debug.Log("Enemies lost Village attack");
                            GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
                            GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
                            GameState_Stats.AddStats(GameState_Stats.Type.VillageDefended);
                        }
                        FailedAttack();
                    }
                }
                break;
            case OvermapNode.Type.Outpost:
            // Outpost
                if (isDefending) {
                    // Outpost: unlike the village, the defending side must also have a depleted
                    // army before the capture-point check can end the map.
                    if (armyDepleted && allUnitsDead) {
                        bool lossTrigger = true;
                        foreach (CapturePoint point in CapturePoint.instanceList) {
                            if (point.IsEnemy() == isEnemy) {
                                lossTrigger = false;
                                break;
                            }
                        }

                        if (lossTrigger) {
                            // Attackers Win!
                            Debug.Log("Map Win!");
                            ReplenishArmyWithLivingSoldiers();
                            if (overmapNode.IsAttacking()) {
                                // Player win
                                Debug.Log("Player won Outpost attack");
                                GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
                                GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
                                GameState_Stats.AddStats(GameState_Stats.Type.OutpostRaided);
                                int goldAmount = overmapNode.GetAndRemoveGoldAmount();
                                GameState.AddGold(goldAmount); // Steal gold from outpost
                                MapResults.AddGoldScavengedAmount(goldAmount);
                            } else {
                                // Enemy won
                                Debug.Log("Enemies won Outpost attack");
                                GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
                                GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
                            }

                            MapResults.CalculateGoldScavengedPerKill();
                            MapResults.CalculatePlayerExperience();
                            MapResults.ShowResults();
                            activeControls = false;
                            mapArmiesFighting.BattleOver();
                            overmapNode.NodeRaided();
                            MapOver();
                        } else {
                            // Players capture point still active
                        }
                    }
                } else {
                    if (allUnitsDead && armyDepleted) {
                        // Defenders Win!
                        if (overmapNode.IsAttacking()) {
                            // Player lost
                            Debug.Log("Player lost Outpost attack");
                            GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
                            GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
                        } else {
                            // Enemy lost
                            Debug.Log("Enemies lost Outpost attack");
                            GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
                            GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
                            GameState_Stats.AddStats(GameState_Stats.Type.OutpostDefended);
                        }
                        FailedAttack();
                    }
                }
                    
                break;
            // Castle: both sides need to be wiped out and depleted. Defenders additionally need
            // GameState_CastleSiege to report the siege over before the attackers win.
            case OvermapNode.Type.Castle:
            // Castle
                if (allUnitsDead && armyDepleted) {
                    if (isDefending) {
                        // Players are defenders
                        if (GameState_CastleSiege.IsSiegeOver()) {
                            // Players win
                            Debug.Log("Castle siege end!");
                            ReplenishArmyWithLivingSoldiers();
                            // Gold is removed from the node whichever side won, but it is added to
                            // the player only when the player was attacking.
                            int goldAmount = overmapNode.GetAndRemoveGoldAmount();
                            if (overmapNode.IsAttacking()) {
                                // Player win
                                Debug.Log("Player won Castle attack");
                                GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
                                GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
                                GameState_Stats.AddStats(GameState_Stats.Type.CastleRaided);
                                GameState_Stats.AddStats(GameState_Stats.Type.RegionTaken);
                                GameState.AddGold(goldAmount);
                                MapResults.AddGoldScavengedAmount(goldAmount);

                                if (Overmap.map == Overmap.Map.Large && overmapNode.region == Overmap.regionList[18]) Steamworks_Stats.TryAchievement("defeatMainCastle");
                            } else {
                                // Enemy won
                                Debug.Log("Enemies won Castle attack");
                                GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
                                GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
                            }

                            MapResults.CalculateGoldScavengedPerKill();
                            MapResults.CalculatePlayerExperience();
                            MapResults.ShowResults();
                            activeControls = false;
                            mapArmiesFighting.BattleOver();
                            overmapNode.NodeRaided();
                            MapOver();
                        }
                    } else {
                        // Players are attackers
                        if (overmapNode.IsAttacking()) {
                            // Player lost
                            Debug.Log("Player lost Castle attack");
                            GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
                            GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
                        } else {
                            // Enemy lost
                            Debug.Log("Enemies lost Castle attack");
                            GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
                            GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
                            GameState_Stats.AddStats(GameState_Stats.Type.CastleDefended);
                        }
                        // A failed castle attack skips NodeRaided, so the node is not marked
                        // raided.
                        ReplenishArmyWithLivingSoldiers();
                        MapResults.CalculateGoldScavengedPerKill();
                        MapResults.CalculatePlayerExperience();
                        MapResults.ShowResults();
                        activeControls = false;
                        mapArmiesFighting.BattleOver();
                        MapOver();
                    }
                }
                break;
            // Wilderness has no capture points. The first side found wiped out and depleted loses,
            // and hasSucceeded says whether that makes it a player victory.
            case OvermapNode.Type.Wilderness:
            // Wilderness
                if (allUnitsDead && armyDepleted) {
                    Debug.Log("Wilderness end!");
                    if (hasSucceeded) {
                        // Player Victory
                        Debug.Log("Player won Wilderness");
                        GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
                        GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
                    } else {
                        // Enemy Victory
                        Debug.Log("Enemies won Wilderness");
                        GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
                        GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
                    }
                    ReplenishArmyWithLivingSoldiers();
                    MapResults.CalculateGoldScavengedPerKill();
                    MapResults.CalculatePlayerExperience();
                    MapResults.ShowResults();
                    activeControls = false;
                    mapArmiesFighting.BattleOver();
                    overmapNode.NodeRaided();
                    MapOver();
                }
                break;
            // Convoy: attackers win only after every convoy building is destroyed as well. The
            // node's overmap unit is cast to Overmap_Convoy for its gold.
            case OvermapNode.Type.Convoy:
                if (allUnitsDead && armyDepleted) {
                    if (isDefending) {
                        // Attackers are the players
                        if (Building_Convoy.AllConvoysDead()) {
                            // Player victory!
                            ReplenishArmyWithLivingSoldiers();
                            Overmap_Convoy overmapConvoy = (Overmap_Convoy)overmapNode.overmapUnit;
                            if (overmapNode.IsAttacking()) {
                                // Player won
                                Debug.Log("Player won Convoy attack");
                                GameState.AddGold(overmapConvoy.goldAmount);
                                MapResults.AddGoldScavengedAmount(overmapConvoy.goldAmount);
                                GameState_Stats.AddStats(GameState_Stats.Type.ConvoyRaided);
                                GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
                                GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
                            } else {
                                // Enemy won
                                Debug.Log("Enemies won Convoy attack");
                                GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
                                GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
                            }
                            MapResults.CalculateGoldScavengedPerKill();
                            MapResults.CalculatePlayerExperience();
                            MapResults.ShowResults();
                            activeControls = false;
                            mapArmiesFighting.BattleOver();
                            overmapNode.NodeRaided();
                            MapOver();
                        }
                    } else {
                        // Attackers are enemies
                        if (overmapNode.IsAttacking()) {
                            // Player lost
                            Debug.Log("Player lost Convoy attack");
                            GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
                            GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
                        } else {
                            // Enemy lost
                            Debug.Log("Enemies lost Convoy attack");
                            GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
                            GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
                            GameState_Stats.AddStats(GameState_Stats.Type.ConvoyDefended);
                        }
                        ReplenishArmyWithLivingSoldiers();
                        MapResults.CalculateGoldScavengedPerKill();
                        MapResults.CalculatePlayerExperience();
                        MapResults.ShowResults();
                        activeControls = false;
                        mapArmiesFighting.BattleOver();
                        overmapNode.NodeRaided();
                        MapOver();
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Common battle-end steps: cancels an active SuperSelf combo, checks the hero-count
    /// achievements, then sends battle stats.
    /// </summary>
    private void MapOver() {
        // Battle over actions
        if (Combo_SuperSelf.IsActive()) {
            Combo_SuperSelf.Cancel();
        }

        // Steamworks
        int enemyHeroCount = 0;
        int friendlyHeroCount = 0;
        List<Overmap_Hero> heroInBattleList = GameHandler.mapArmiesFighting.GetHeroesInBattle();
        foreach (Overmap_Hero hero in heroInBattleList) {
            if (hero.IsEnemy()) {
                enemyHeroCount++;
            } else {
                friendlyHeroCount++;
            }
        }
        // Four or more friendly heroes in the battle unlock the first achievement. The second
        // needs four or more enemy heroes and a friendly win, as set by TestMapOver.
        if (friendlyHeroCount >= 4) {
            Steamworks_Stats.TryAchievement("fightAlongside4FriendlyKnights");
        }
        if (MapResults.friendlyWin && enemyHeroCount >= 4) {
            Steamworks_Stats.TryAchievement("winVersus4Knights");
        }

        GameState_Stats.BattleOver();
        Steamworks_Stats.SendAllStats();
    }

    /// <summary>
    /// Retreat runs the same result steps as a loss, then loads the overmap scene. It leaves
    /// activeControls untouched and cancels no reinforcements.
    /// </summary>
    public void Retreat() {
        ReplenishArmyWithLivingSoldiers();
        MapResults.CalculateGoldScavengedPerKill();
        MapResults.CalculatePlayerExperience();
        MapResults.ShowResults();
        mapArmiesFighting.BattleOver();
        Loader.Load("Overmap");
        MapOver();
    }

    /// <summary>
    /// Used when an attacking side is wiped out. Compared with Retreat, it also disables controls
    /// and cancels every incoming reinforcement for the node, and it stays in the scene.
    /// </summary>
    public void FailedAttack() {
        Debug.Log("Failed attack!");
        ReplenishArmyWithLivingSoldiers();
        MapResults.CalculateGoldScavengedPerKill();
        MapResults.CalculatePlayerExperience();
        MapResults.ShowResults();
        activeControls = false;
        mapArmiesFighting.BattleOver();
        overmapNode.CancelAllIncomingReinforcements();
        MapOver();
    }

    /// <summary>
    /// The first Update runs after every Start, so the camera clamp and the First_Tick broadcasts
    /// see a fully built scene. First_Tick is always broadcast before First_Tick_Late.
    /// </summary>
    private bool firstTick = true;
    private void Update() {
        if (firstTick) {
            HandleCameraBounds();
            firstTick = false;

            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.First_Tick);
            Event_Speaker.Broadcast(myNameSpace.Event_Trigger.First_Tick_Late);

            Debug.Log("First Tick Living friendlies: " + Unit.friendlyList.Count + " \t Living Enemies: " + Unit.enemyList.Count);
        }
        // Static subsystems are ticked here every frame, whether or not controls are active.
        Blood_Handler.Update_Static();
        Dirt_Handler.Update_Static();
        Headquarters.Update_Static();
        CapturePoint.Static_Update();
        Combo_SuperSlash.Update_Static();
        Combo_Refresh.Update_Static();
        Combo_SuperSelf.Update_Static();
        Combo_Bolt.Update_Static();
        SecondChance.Update_Static();
        GameScene_Trebuchet.Update();

        GameState_Tutorial.Update();
        GameState_TutorialVillage.Update();

        // The camera follows only while controls are active, or when forceActiveCamera keeps it
        // moving after controls are turned off.
        if (activeControls) {
            HandleCamera();
            
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton)) {
                // Show pause screen
                Window_GameMenu.Show();
            }

            // Show overmap
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Prev)) {
                // The Menu_Prev button calls EnablePlayerReinforcements on the node.
                overmapNode.EnablePlayerReinforcements();
            }
        } else if (forceActiveCamera) {
            HandleCamera();
        }

        HandleEnemyHeroIntros();


        // Overmap time advances by the frame's delta times the modifier. For example, at 0.13 a
        // 1-second frame moves it by 0.13. It pauses once the map is over or during the tutorial.
        if (!IsMapOver() && !GameState_Tutorial.active) {
            Overmap.Update(Time.deltaTime * overmapTimerModifier);
        }
    }

    /// <summary>
    /// Starts at most one intro per call, and only when no intro, combo window, SuperSelf,
    /// SuperSlash or map end is in progress. The hero must be an unintroduced, living enemy.
    /// </summary>
    private void HandleEnemyHeroIntros() {
        if (!Hero_Intro.IsActive() && !Window_Combo.IsActive() && !Combo_SuperSelf.IsActive() && !Combo_SuperSlash.IsActive() && !IsMapOver()) {
            Camera mainCamera = Camera.main;
            Vector3 cameraPosition = mainCamera.transform.position;
            float cameraHalfWidth = mainCamera.orthographicSize * mainCamera.aspect;
            foreach (Hero enemyHero in Hero.instanceList) {
                if (!enemyHero.IsEnemy()) continue;
                if (enemyHero.IsDead()) continue;

                if (heroIntroCompletedList.IndexOf(enemyHero) == -1) {
                    Vector3 enemyPosition = enemyHero.GetPosition();
                    // The hero must be at least 20 units inside every edge of the view. For
                    // example, with orthographic size 100, aspect 1.5 and the camera at the
                    // origin, x must lie strictly between -130 and 130 and y between -80 and 80.
                    if (enemyPosition.y < cameraPosition.y + mainCamera.orthographicSize - 20f && enemyPosition.y > cameraPosition.y - mainCamera.orthographicSize + 20f &&
                        enemyPosition.x > cameraPosition.x - cameraHalfWidth + 20f && enemyPosition.x < cameraPosition.x + cameraHalfWidth - 20f ) {
                        enemyHero.StopMoving();
                        heroIntroCompletedList.Add(enemyHero);
                        new Hero_Intro(enemyHero);
                        // Returning after the first match ensures only one intro starts per frame,
                        // even if several heroes are in view.
                        return;
                    }
                }
            }
        }

        if (Hero_Intro.IsActive()) {
            // While an intro runs, the Dash button advances it.
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash)) {
                Hero_Intro.Continue();
            }
        }
    }

    /// <summary>
    /// True for player level 15 and above.
    /// </summary>
    public static bool CanCancelHeroIntro() {
        return GameState.playerInfo.level > 14;
    }


    /// <summary>
    /// Counts come from the live unit lists, so dead units removed from those lists are not
    /// counted.
    /// </summary>
    public static int GetAliveUnitCount(bool IsEnemy) {
        if (IsEnemy) {
            return Unit.enemyList.Count;
        } else {
            return Unit.friendlyList.Count;
        }
    }

    /// <summary>
    /// Returns the static list itself rather than a copy, so changes a caller makes affect the
    /// game's own list.
    /// </summary>
    public static List<Unit> GetAliveUnitList(bool IsEnemy) {
        if (IsEnemy) {
            return Unit.enemyList;
        } else {
            return Unit.friendlyList;
        }
    }


    /// <summary>
    /// Shows the circle at the hero's current position. It does not follow the hero afterwards.
    /// </summary>
    public void SetupHeroCircle(Hero hero) {
        HeroCircle.gameObject.SetActive(true);
        HeroCircle.position = hero.GetPosition();
    }

    public void StopHeroCircle() {
        HeroCircle.gameObject.SetActive(false);
    }

    public Vector3 GetHeroCirclePosition() {
        return HeroCircle.position;
    }

    /// <summary>
    /// Inside means strictly less than 60 units from the circle's centre.
    /// </summary>
    public static bool IsPositionInsideHeroCircle(Vector3 pos) {
        return Vector3.Distance(GameHandler.instance.HeroCircle.position, pos) < 60;
    }

    /// <summary>
    /// At 60 units or more from the centre, maxMoveDistance is reduced by the distance minus 61.
    /// For example, at 70 units it drops by 9.
    /// </summary>
    public static void HeroCircleTryMove(Vector3 pos, ref float maxMoveDistance) {
        float dist = Vector3.Distance(GameHandler.instance.HeroCircle.position, pos);
        if (dist >= 60) {
            maxMoveDistance -= dist - 61f;
        }
    }

    public static List<Squad> GetSquadList() {
        return GameHandler.instance.squadList;
    }

    /// <summary>
    /// Each frame, in unscaled time so the shake runs under time-scale effects, a random direction
    /// of length intensity is applied. The update finishes once timer reaches zero.
    /// </summary>
    public static void ShakeCamera(float intensity, float timer) {
        Vector3 lastCameraMovement = Vector3.zero;
        FunctionUpdater.NewFunc(() => {
            timer -= Time.unscaledDeltaTime;
            Vector3 cameraShake = new Vector3(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)).normalized * intensity;
            // The previous frame's offset is removed before the new one is added, so offsets don't
            // pile up. Camera follow movement made in between is kept.
            GameHandler.instance.mainCameraTrans.position -= lastCameraMovement;
            GameHandler.instance.mainCameraTrans.position += cameraShake;
            lastCameraMovement = cameraShake;
            if (timer <= 0f) return true;
            return false;
        }, "CAMERA_SHAKE");
    }

    /*
     * Camera Functions:
     * */
    private void TeleportCamera() {
        // Uses the same look-ahead target as HandleCamera: the player's position plus half of
        // moveVector times move speed, with speed cut to 16% during SuperSelf. Unlike
        // HandleCamera, it has no tutorial offset, no stick offset and no bounds clamp.
        Vector3 cameraCenterPosition = Player.instance.GetPosition() + Player.instance.GetMoveVector() * (Player.instance.GetMoveSpeed() * (Combo_SuperSelf.IsActive() ? 0.16f : 1f)) * .50f;
        Vector3 newposition;
        if (GetCameraFollowPosition != null) {
            newposition = GameHandler.GetCameraFollowPosition();
        } else {
            newposition = cameraCenterPosition;
        }
        newposition.z = mainCameraTrans.position.z;
        mainCameraTrans.position = newposition;
    }

    /// <summary>
    /// Eases the camera toward a follow point at a speed proportional to the remaining distance,
    /// eases zoom toward the target, keeps the effects camera's zoom matched, and clamps the view
    /// inside the node's map bounds.
    /// </summary>
    private void HandleCamera() {
        if (STOP_CAMERA) return;

        Vector3 cameraCenterPosition = Player.instance.GetPosition() + Player.instance.GetMoveVector() * (Player.instance.GetMoveSpeed() * (Combo_SuperSelf.IsActive() ? 0.16f : 1f)) * .50f;
        // The tutorial shifts the target 30 units up.
        if (GameState_Tutorial.active) cameraCenterPosition.y += 30;

        Vector3 followPosition;
        if (GetCameraFollowPosition != null) {
            followPosition = GameHandler.GetCameraFollowPosition();
            
        } else {
            followPosition = cameraCenterPosition;
            Vector3 secondaryMovementVector = InputHandler.GetSecondaryMovementVector();
            // The secondary stick pushes the view up to 150 units ahead in its direction.
            followPosition += secondaryMovementVector * 150f;
        }
        followPosition.z = mainCameraTrans.position.z;

        Vector3 cameraMoveVector = (followPosition - mainCameraTrans.position).normalized;
        float distanceFromFollowPosition = Vector3.Distance(followPosition, mainCameraTrans.position);

        // Speed starts equal to the distance and gains 20% for each threshold passed at 30, 60 and
        // 90. For example, 100 units away gives 100 × 1.2³ = 172.8 units per second before the
        // speed modifier.
        float maxMoveSpeed = distanceFromFollowPosition;

        float moveSpeedBoost = .20f;
        if (distanceFromFollowPosition > 30f) maxMoveSpeed *= 1f + moveSpeedBoost;
        if (distanceFromFollowPosition > 60f) maxMoveSpeed *= 1f + moveSpeedBoost;
        if (distanceFromFollowPosition > 90f) maxMoveSpeed *= 1f + moveSpeedBoost;

        maxMoveSpeed *= cameraMoveSpeedModifier;
        // Unscaled time keeps the camera moving during slow motion. Capping at 0.1 seconds stops a
        // long frame from throwing the camera far in one step.
        float moveDeltaTime = Time.unscaledDeltaTime;
        if (moveDeltaTime > .1f) moveDeltaTime = .1f;

        // Zoom covers 10 times the remaining gap per second. For example, target 100, current 80
        // and delta 0.016 gives +3.2. The next two lines clamp if that step passes the target.
        float orthoSizeDelta = (mainCameraOrthoTarget - Camera.main.orthographicSize) * 10f * moveDeltaTime;
        Camera.main.orthographicSize += orthoSizeDelta;
        // Overshot threshold
        if (orthoSizeDelta > 0 && Camera.main.orthographicSize > mainCameraOrthoTarget) Camera.main.orthographicSize = mainCameraOrthoTarget;
        if (orthoSizeDelta < 0 && Camera.main.orthographicSize < mainCameraOrthoTarget) Camera.main.orthographicSize = mainCameraOrthoTarget;

        // The effects camera copies the main zoom so effect layers line up with the scene.
        effectsCamera.orthographicSize = Camera.main.orthographicSize;

        if (distanceFromFollowPosition > 0) {
            Vector3 newCameraPosition = mainCameraTrans.position + cameraMoveVector * maxMoveSpeed * moveDeltaTime;

            // Overshot threshold
            float newDistance = Vector3.Distance(followPosition, mainCameraTrans.position);
            if (newDistance > distanceFromFollowPosition) mainCameraTrans.position = followPosition;

            // The view's half-height is the orthographic size and its half-width is that times the
            // aspect. On an axis where the map is smaller than the view, the max check runs last
            // and decides the position.
            if (newCameraPosition.y < overmapNode.mapAreasMin.y + Camera.main.orthographicSize) newCameraPosition.y = overmapNode.mapAreasMin.y + Camera.main.orthographicSize;
            if (newCameraPosition.y > overmapNode.mapAreasMax.y - Camera.main.orthographicSize) newCameraPosition.y = overmapNode.mapAreasMax.y - Camera.main.orthographicSize;

            float width = Camera.main.orthographicSize * Camera.main.aspect;
            if (newCameraPosition.x < overmapNode.mapAreasMin.x + width) newCameraPosition.x = overmapNode.mapAreasMin.x + width;
            if (newCameraPosition.x > overmapNode.mapAreasMax.x - width) newCameraPosition.x = overmapNode.mapAreasMax.x - width;

            mainCameraTrans.position = newCameraPosition;
        }
    }

    /// <summary>
    /// Same clamp as the end of HandleCamera, applied once on the first tick after TeleportCamera's
    /// unclamped snap.
    /// </summary>
    private void HandleCameraBounds() {
        Vector3 newposition = mainCameraTrans.position;

        if (newposition.y < overmapNode.mapAreasMin.y + Camera.main.orthographicSize) newposition.y = overmapNode.mapAreasMin.y + Camera.main.orthographicSize;
        if (newposition.y > overmapNode.mapAreasMax.y - Camera.main.orthographicSize) newposition.y = overmapNode.mapAreasMax.y - Camera.main.orthographicSize;

        float width = Camera.main.orthographicSize * Camera.main.aspect;
        if (newposition.x < overmapNode.mapAreasMin.x + width) newposition.x = overmapNode.mapAreasMin.x + width;
        if (newposition.x > overmapNode.mapAreasMax.x - width) newposition.x = overmapNode.mapAreasMax.x - width;

        mainCameraTrans.position = newposition;
    }

    /// <summary>
    /// Instantiates the hero at its headquarters spawn position and links it to its overmap hero.
    /// Enemy heroes are listed in the hero info window, and the hero is recorded in MapResults.
    /// </summary>
    public Hero SpawnHero(Overmap_Hero overmapHero) {
        Vector3 spawnPos = Headquarters.GetHeroSpawnPosition(overmapHero);
        Transform heroTransform = Instantiate(pfHero).transform;

        heroTransform.position = spawnPos;

        Hero hero = heroTransform.GetComponent<Hero>();
        hero.SetSpawnPosition(spawnPos);
        hero.SetOvermapHero(overmapHero);

        overmapHero.heroInfo.PrintInfo();

        if (overmapHero.IsEnemy()) {
            Window_HeroInfoList.AddHero(overmapHero.heroInfo);
        }

        MapResults.AddOvermapHero(overmapHero);

        // On maps with player squads, a friendly hero joins the player headquarters' hero squad.
        if (overmapNode.CanUsePlayerSquads() && !overmapHero.IsEnemy()) {
            Squad squad = hqPlayer.GetHeroSquad();
            squad.AddHeroToSquad(hero);
            hero.SetPlayerSquad(squad);
        }

        // An enemy hero that has a squad gets a new follower squad with a random colour, each
        // channel from 0 to 254. The squad is registered in squadList and with the enemy
        // headquarters, and it is set to follow the hero.
        if (overmapNode.CanUsePlayerSquads() && overmapHero.heroInfo.HasSquad() && overmapHero.IsEnemy()) {
            Color squadColor = MyUtils.GetColor255(76, 31, 191, 255);
            squadColor = MyUtils.GetColor255(UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), 255);
            Squad squad = new Squad(Player.GamepadButton.X, squadColor);
            squadList.Add(squad);
            squad.SetMoveTo(spawnPos);

            Headquarters.GetHeadquarters(overmapHero.IsEnemy()).AddSquad(squad);

            hero.SetFollowerSquad(squad);
            squad.SetFollowable(hero);
            squad.SetBehaviourType(Unit.BehaviourType.FollowFollowable);
        }

        return hero;
    }

    /// <summary>
    /// Same spawning steps as the Overmap_Hero overload, used for heroes stationed at the node.
    /// This version does not record the hero in MapResults.
    /// </summary>
    public Hero SpawnHero(Hero_Info heroInfo) {
        Vector3 spawnPos = Headquarters.GetHeroSpawnPosition(heroInfo);
        Transform heroTransform = Instantiate(pfHero).transform;

        heroTransform.position = spawnPos;

        Hero hero = heroTransform.GetComponent<Hero>();
        hero.SetSpawnPosition(spawnPos);
        hero.SetHeroInfo(heroInfo);

        heroInfo.PrintInfo();

        if (heroInfo.IsEnemy()) {
            Window_HeroInfoList.AddHero(heroInfo);
        }

        if (overmapNode.CanUsePlayerSquads() && !heroInfo.IsEnemy()) {
            Squad squad = hqPlayer.GetHeroSquad();
            squad.AddHeroToSquad(hero);
            hero.SetPlayerSquad(squad);
        }


        if (overmapNode.CanUsePlayerSquads() && heroInfo.HasSquad() && heroInfo.IsEnemy()) {
            Color squadColor = MyUtils.GetColor255(76, 31, 191, 255);
            squadColor = MyUtils.GetColor255(UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), 255);
            Squad squad = new Squad(Player.GamepadButton.X, squadColor);
            squadList.Add(squad);
            squad.SetMoveTo(spawnPos);

            Headquarters.GetHeadquarters(heroInfo.IsEnemy()).AddSquad(squad);

            hero.SetFollowerSquad(squad);
            squad.SetFollowable(hero);
            squad.SetBehaviourType(Unit.BehaviourType.FollowFollowable);
        }

        return hero;
    }

    /// <summary>
    /// Instantiates the type's prefab at z = 0 and sets the behaviour before positioning.
    /// Defenders, roamers and extra capture point defenders lose their squad icon.
    /// </summary>
    public Unit SpawnUnit(Unit.Type type, Vector3 pos, Unit.BehaviourType behaviourType) {
        pos.z = 0;
        Transform unitTransform = Instantiate(Unit.GetPrefab(type)).transform;
        Unit unitComponent = unitTransform.GetComponent<Unit>();
        unitComponent.SetBehaviourType(behaviourType);
        unitTransform.position = pos;

        switch (behaviourType) {
        case Unit.BehaviourType.Defender:
        case Unit.BehaviourType.Roamer:
        case Unit.BehaviourType.ExtraCapturePointDefender:
            unitComponent.DestroySquadIcon();
            break;
        }

        // An enemy spawned during SuperSelf gets a start hook that moves it and its health buttons
        // onto the effects camera layer and caps its health buttons at 2, like the enemies already
        // on the field.
        if (unitComponent.IsEnemy() && Combo_SuperSelf.IsActive()) {
            unitComponent.onStart += () => {
                // Remove health boosts
                (unitComponent as Enemy).SetHealthButtonsAsAny(true);
                unitComponent.ChangeLayerToEffectsCamera(true);
                unitComponent.ChangeHealthButtonsLayerToEffectsCamera(true);
                (unitComponent as Enemy).SetHealthButtonsToNMaximum(2);
            };
        }

        return unitComponent;
    }

    /// <summary>
    /// Delegates to the overload above, then sets the level.
    /// </summary>
    public Unit SpawnUnit(Unit.Type type, Vector3 pos, Unit.BehaviourType behaviourType, int level) {
        Unit unit = SpawnUnit(type, pos, behaviourType);
        unit.SetLevel(level);
        return unit.GetComponent<Unit>();
    }

    /// <summary>
    /// Reuses a pooled body object: picks a material by unit type, positions the body, adds a
    /// dead-body component with the level, and randomizes its direction while SuperSlash is active.
    /// </summary>
    public static Transform SpawnUnit_DeadBody(Unit.Type unitType, Vector3 pos, int level) {
        pos.z = 0;
        Material mat;
        switch (unitType) {
        default:
        case Unit.Type.Minion: mat = SpriteHolder.instance.m_EnemyMinionSpriteSheet; break;
        case Unit.Type.Shielder:        mat = SpriteHolder.instance.m_EnemyMinionSpriteSheet;        break;
        case Unit.Type.Arrow:     mat = SpriteHolder.instance.m_EnemyMinionSpriteSheet; break;
        }

        GameObject pooledObject = DeadBody_GetPooledObject();
        pooledObject.transform.Find("Body").GetComponent<MeshRenderer>().material = mat;
        pooledObject.transform.position = pos;
        pooledObject.AddComponent<Enemy_DeadBody>().SetLevel(level);
        if (Combo_SuperSlash.IsActive()) {
            pooledObject.GetComponent<Enemy_DeadBody>().useRandomDir = true;
        }
        pooledObject.SetActive(true);
        return pooledObject.transform;
    }

    // Pool objects
    private static GameObject[] deadBody_poolArr = null;
    /// <summary>
    /// Starting pool size. DeadBody_GetPooledObject grows it by one whenever no inactive body is
    /// free.
    /// </summary>
    private static int deadBody_poolAmount = 10;
    private static void DeadBody_PoolObjects() {
        List<GameObject> poolList = new List<GameObject>();
        for(int i = 0; i < deadBody_poolAmount; i++) {
            poolList.Add(DeadBody_CreatePooledObject(i));
        }
        deadBody_poolArr = poolList.ToArray();
    }

    private static GameObject DeadBody_GetPooledObject() {
        // Static arrays outlive scene loads, but their objects are destroyed. A destroyed first
        // entry compares equal to null, which triggers a rebuild, as does a missing or short
        // array.
        if (deadBody_poolArr == null || deadBody_poolArr.Length < 10 || deadBody_poolArr[0] == null) {
            DeadBody_PoolObjects();
        }
        for (int i = 0; i < deadBody_poolAmount; i++) {
            if (!deadBody_poolArr[i].activeSelf) {
                return deadBody_poolArr[i];
            }
        }

        // All bodies are in use, so one more is created, appended, and counted in
        // deadBody_poolAmount. Later rebuilds create that larger number.
        GameObject pooledObject = DeadBody_CreatePooledObject(deadBody_poolAmount);
        List<GameObject> poolList = new List<GameObject>(deadBody_poolArr);
        poolList.Add(pooledObject);
        deadBody_poolAmount++;
        deadBody_poolArr = poolList.ToArray();
        return pooledObject;
    }

    /// <summary>
    /// The index only affects the object's name. The object starts inactive, so it counts as free
    /// in the pool.
    /// </summary>
    private static GameObject DeadBody_CreatePooledObject(int index = -1) {
        GameObject spawnedObject = Instantiate(SpriteHolder.instance.t_pfEnemy_Minion_DeadBody).gameObject;
        spawnedObject.name = "Pooled_DeadBody_" + index;
        spawnedObject.SetActive(false);
        return spawnedObject;
    }

    /*
     * Static stuff
     * */
    public static int GetNextSpawnLevel(Unit.Type unitType) {
        // Element 0 is the cursor and the others are levels. For example, with {1, 3, 5, 7}, calls
        // return 3, 5, 7 and then 3 again, because the cursor wraps from 4 back to 1. The cursor
        // is written back into the stored array.
        int[] arr = instance.unitTypeSpawnLevelDic[unitType];
        int index = arr[0];
        int value = arr[index];
        index++;
        if (index > arr.Length - 1) index = 1;
        arr[0] = index;
        return value;
    }

    /// <summary>
    /// Returns the type that is most underrepresented relative to its target ratio. Each unit adds
    /// 1/count to its type's share, so shares sum to 1.
    /// </summary>
    public static Unit.Type GetNextSpawnType(List<Unit> unitList, Dictionary<Unit.Type, float> dicUnitRatios) {
        Dictionary<Unit.Type, float> dicUnitTypeAmount = new Dictionary<Unit.Type, float>();
        // For an empty list the counting loop never runs, so every ratio key has share 0 and the
        // last key in enumeration order is chosen.
        float tickAmount = 1f / unitList.Count;
        foreach (Unit unit in unitList) {
            if (!dicUnitTypeAmount.ContainsKey(unit.type)) dicUnitTypeAmount[unit.type] = 0;
            dicUnitTypeAmount[unit.type] += tickAmount;
        }
        
        // The first key is the default. Any key whose share is below its ratio replaces it, so the
        // last such key in the dictionary's enumeration order wins. For example, 3 Minions and 1
        // Arrow with ratios 0.5/0.5 give Arrow (0.25 < 0.5).
        Unit.Type returningType = new List<Unit.Type>(dicUnitRatios.Keys)[0];
        foreach (Unit.Type unitType in dicUnitRatios.Keys) {
            if (!dicUnitTypeAmount.ContainsKey(unitType)) dicUnitTypeAmount[unitType] = 0;
            if (dicUnitTypeAmount[unitType] < dicUnitRatios[unitType]) returningType = unitType;
        }
        return returningType;
    }

    /// <summary>
    /// Both checks compare the loaded scene's name.
    /// </summary>
    public static bool IsBattleActive() {
        return Application.loadedLevelName == "GameScene";
    }

    public static bool IsOvermapActive() {
        return Application.loadedLevelName == "Overmap";
    }

    public static bool IsMapOver() {
        return MapResults.IsMapOver();
    }

    


    /// <summary>
    /// Recomputes unit caps for friendlies, then enemies, from each side's remaining soldiers plus
    /// living units. Nothing happens on nodes without player squads.
    /// </summary>
    public static void RefreshSquadUnits() {
        if (overmapNode.CanUsePlayerSquads()) {
            bool[] checkFriendlyArr = new bool[] { false, true };
            foreach (bool checkIsEnemy in checkFriendlyArr) {
                bool isEnemy = checkIsEnemy;
                int squadUnitMax = GameHandler.overmapNode.GetUnitsMaxAtOnce(mapArmiesFighting.GetSoldierAmount(isEnemy) + GetAliveUnitCount(isEnemy));


                // Villages and outposts keep the full cap for the attacker and use 60% for the
                // defender. Other node types use 70% for the attacker and 60% for the defender.
                // For example, 50 becomes 30 or 35.
                if (GameHandler.overmapNode.type == OvermapNode.Type.Village || GameHandler.overmapNode.type == OvermapNode.Type.Outpost) {
                    if (GameHandler.overmapNode.IsAttacking(isEnemy)) {
                        // Keep default squad size
                    } else {
                        squadUnitMax = Mathf.RoundToInt(squadUnitMax * .6f);
                    }
                } else {
                    if (GameHandler.overmapNode.IsAttacking(isEnemy)) {
                        squadUnitMax = Mathf.RoundToInt(squadUnitMax * .7f);
                    } else {
                        squadUnitMax = Mathf.RoundToInt(squadUnitMax * .6f);
                    }
                }
                

                Headquarters headquarters = Headquarters.GetHeadquarters(isEnemy);
                if (!isEnemy) {
                    // The friendly cap is split evenly over at least one squad, and the remainder
                    // is passed separately. For example, 32 over 3 squads gives 10 each plus 2
                    // left over.
                    int squadCount = Mathf.Max(1, headquarters.squadList.Count);
                    int perSquad = squadUnitMax / squadCount;
                    headquarters.SetMaxUnitsPerSquad(perSquad, squadUnitMax - (squadCount * perSquad));
                } else {
                    // Enemy caps are distributed per hero squad by the headquarters instead.
                    headquarters.CalculateMaxUnitsPerHeroSquad(squadUnitMax);
                }
            }
        }
    }

    /// <summary>
    /// Activates the effects camera and fades its black background from 0 alpha up to colorAMax in
    /// unscaled time.
    /// </summary>
    public static void EffectsCamera_Enable(float fadeTimer, float colorAMax = .70f) {
        instance.effectsCameraTrans.gameObject.SetActive(true);
        SpriteRenderer effectsCameraBackground = instance.effectsCameraTrans.Find("EffectsCamera_Background").GetComponent<SpriteRenderer>();
        Color color = new Color(0, 0, 0, 0);
        effectsCameraBackground.color = color;
        float colorA = 0f;
        // Alpha grows at colorAMax / fadeTimer per second. For example, 0.7 over 2 seconds is 0.35
        // per second. A fadeTimer of 0 makes the speed infinite, so the first update reaches the
        // maximum.
        float fadeSpeed = colorAMax / fadeTimer;
        FunctionUpdater.NewFunc(() => {
            colorA += fadeSpeed * Time.unscaledDeltaTime;
            if (colorA >= colorAMax) {
                colorA = colorAMax;
                color.a = colorA;
                effectsCameraBackground.color = color;
                return true;
            } else {
                color.a = colorA;
                effectsCameraBackground.color = color;
                return false;
            }
        }, "EffectCamera_Fade", true);
    }

    /// <summary>
    /// Fades the background from its current alpha to 0, then deactivates the effects camera. It
    /// uses the same updater name as the enable fade.
    /// </summary>
    public static void EffectsCamera_Disable(float fadeTimer) {
        SpriteRenderer effectsCameraBackground = instance.effectsCameraTrans.Find("EffectsCamera_Background").GetComponent<SpriteRenderer>();
        Color color = effectsCameraBackground.color;
        float colorA = color.a;
        // Speed is based on the current alpha, so the fade takes fadeTimer seconds however far the
        // enable fade had progressed.
        float fadeSpeed = colorA / fadeTimer;
        FunctionUpdater.NewFunc(() => {
            colorA -= fadeSpeed * Time.unscaledDeltaTime;
            if (colorA <= 0f) {
                colorA = 0f;
                color.a = colorA;
                effectsCameraBackground.color = color;
                instance.effectsCameraTrans.gameObject.SetActive(false);
                return true;
            } else {
                color.a = colorA;
                effectsCameraBackground.color = color;
                return false;
            }
        }, "EffectCamera_Fade", true);
    }

    /// <summary>
    /// Uses the version of the loaded save.
    /// </summary>
    public static List<string> GetPreviousSaveVersions() {
        return GetPreviousSaveVersions(SaveLoad.saveVersion);
    }

    /// <summary>
    /// Returns testVersion and every version listed after it. For example, "0.18" gives "0.18",
    /// "0.18a", "0.19" and "0.19a". A version not in prevVersions, including the current one, gives
    /// an empty list.
    /// </summary>
    public static List<string> GetPreviousSaveVersions(string testVersion) {
        List<string> returningList = new List<string>();
        bool foundVersion = false;
        foreach (string prevVersion in prevVersions) {
            if (prevVersion == testVersion) {
                foundVersion = true;
            }

            if (foundVersion) {
                returningList.Add(prevVersion);
            }
        }

        return returningList;
    }

    /// <summary>
    /// True when the versions are equal, or when testVersion appears in prevVersions before
    /// compareVersion. For example, "0.17" against "0.18" gives true, and "0.19" against "0.18"
    /// gives false because the loop breaks at "0.18" first. A compareVersion missing from the list
    /// accepts any listed testVersion.
    /// </summary>
    public static bool IsOldOrEqualVersion(string testVersion, string compareVersion) {
        if (testVersion == compareVersion) return true;

        foreach (string prevVersion in GameHandler.prevVersions) {
            if (prevVersion == testVersion) {
                return true;
            }

            if (prevVersion == compareVersion) {
                break;
            }
        }
        return false;
    }
}

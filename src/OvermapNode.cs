using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// A place on the overmap: the hideout, a castle, a village or outpost, or a node generated for a battle
/// around a unit. Its side and garrison are in overmapNodeArmyHolder. Map nodes regrow soldiers and gold
/// toward their maximum; villages and outposts send convoys to their castle, and castles send out roamers.
/// A node other than a castle is destroyed when it loses a battle (a roamer of its side repairs it); a
/// castle that loses is taken over, with its region.
/// </summary>
public class OvermapNode : IOvermapBattleable {

	public enum Type { Hideout, Castle, Village, Outpost, Wilderness, Convoy }

	/// <summary>
	/// The battle map of a node; Wilderness_1 is the small wilderness map.
	/// </summary>
	public enum NodeMap { Wilderness_1, Convoy_1, Wilderness_Small, Wilderness_Medium, Wilderness_Large, Village_1, Outpost_1, Castle_1 }

	public enum Environment { Grass, Desert, Volcano }

	private const float REGROW_TIME = 10f;
	private const float SEND_TIME = 60f;
	private const int ROAMER_MAX = 3;
	// Soldiers of one side on the battlefield at once.
	private const int UNITS_MAX_AT_ONCE = 30;
	private const int RECRUIT_OFFERS = 3;

	public Vector2 position;
	public Type type;
	public int armySoldierAmountMin;
	public int armySoldierAmountMax;
	public int armySoldierAmountMaxBase;
	public int goldAmountMin;
	public int goldAmountMax;
	public Overmap_NodeArmyHolder overmapNodeArmyHolder;
	public Region region;
	public Environment environment;
	public IOvermapUnit overmapUnit;
	public int difficulty;
	public List<Hero_Recruit_Info> heroRecruitInfoList;
	// A castle's roamers; each roamer adds itself.
	public List<Overmap_Roamer> roamerList;

	// The battle map, filled by SetupNodeMap from the map prefab's MapInfo markers.
	public NodeMap nodeMap;
	public Transform mapPrefab;
	public Vector2 mapAreasMin;
	public Vector2 mapAreasMax;
	public Vector3 playerStartPosition_Attack;
	public Vector3 playerStartPosition_Defend;
	public List<CapturePoint.Info> capturePointInfoList;
	public Headquarters.Info hqInfoAttacker;
	public Headquarters.Info hqInfoDefender;
	// Knights stationed at the node; they fight for its owner.
	public List<Hero_Info> nodeHeroList;

	private int goldAmount;
	private bool isDead;
	// Set for nodes of the map (and the hideout); battle nodes generated around units stay false.
	private bool isMapNode;
	private float regrowTimer;
	private float sendTimer;

	public OvermapNode() {
		heroRecruitInfoList = new List<Hero_Recruit_Info>();
		roamerList = new List<Overmap_Roamer>();
		nodeHeroList = new List<Hero_Info>();
	}

	public void SetOvermapNodeInfo(OvermapNode_Info overmapNodeInfo) {
		isMapNode = true;
		type = overmapNodeInfo.type;
		armySoldierAmountMin = overmapNodeInfo.armySoldierAmountMin;
		armySoldierAmountMax = overmapNodeInfo.armySoldierAmountMax;
		armySoldierAmountMaxBase = overmapNodeInfo.armySoldierAmountMax;
		goldAmountMin = overmapNodeInfo.goldAmountMin;
		goldAmountMax = overmapNodeInfo.goldAmountMax;
		difficulty = overmapNodeInfo.difficulty;
	}

	/// <summary>
	/// Reads the battle map's data from the MapInfo markers of its prefab: AreaMin and AreaMax (the map's
	/// corners), PlayerStart_Attack and PlayerStart_Defend, HQ_Attacker and HQ_Defender, and the capture
	/// points, one child each of CapturePoints_Attacker and CapturePoints_Defender (the side holding it at
	/// the start). A capture point's own children name the points that must fall before it can be taken.
	/// </summary>
	public void SetupNodeMap(NodeMap nodeMap) {
		this.nodeMap = nodeMap;
		mapPrefab = GetMapPrefab(nodeMap);
		Transform mapInfo = mapPrefab.Find("MapInfo");
		mapAreasMin = mapInfo.Find("AreaMin").position;
		mapAreasMax = mapInfo.Find("AreaMax").position;
		playerStartPosition_Attack = mapInfo.Find("PlayerStart_Attack").position;
		playerStartPosition_Defend = mapInfo.Find("PlayerStart_Defend").position;
		hqInfoAttacker = new Headquarters.Info(mapInfo.Find("HQ_Attacker").position);
		hqInfoDefender = new Headquarters.Info(mapInfo.Find("HQ_Defender").position);
		capturePointInfoList = new List<CapturePoint.Info>();
		foreach (bool attackerOwned in new bool[] { true, false }) {
			foreach (Transform marker in mapInfo.Find(attackerOwned ? "CapturePoints_Attacker" : "CapturePoints_Defender")) {
				List<string> linkList = new List<string>();
				foreach (Transform link in marker) {
					linkList.Add(link.name);
				}
				capturePointInfoList.Add(new CapturePoint.Info(marker.name, marker.position, attackerOwned, linkList));
			}
		}
	}

	private static Transform GetMapPrefab(NodeMap nodeMap) {
		switch (nodeMap) {
		default:
		case NodeMap.Wilderness_1:
		case NodeMap.Wilderness_Small: return SpriteHolder.instance.t_pfMap_Wilderness_Small;
		case NodeMap.Wilderness_Medium: return SpriteHolder.instance.t_pfMap_Wilderness_Medium;
		case NodeMap.Wilderness_Large: return SpriteHolder.instance.t_pfMap_Wilderness_Large;
		case NodeMap.Convoy_1: return SpriteHolder.instance.t_pfMap_Convoy;
		case NodeMap.Village_1: return SpriteHolder.instance.t_pfMap_Village;
		case NodeMap.Outpost_1: return SpriteHolder.instance.t_pfMap_Outpost;
		case NodeMap.Castle_1: return SpriteHolder.instance.t_pfMap_Castle;
		}
	}

	/// <summary>
	/// Rolls the gold, and the garrison when the army holder was made with -1 soldiers.
	/// </summary>
	public void Init() {
		if (GetArmy().soldierAmount < 0) {
			GetArmy().soldierAmount = Random.Range(armySoldierAmountMin, armySoldierAmountMax + 1);
		}
		goldAmount = Random.Range(goldAmountMin, goldAmountMax + 1);
		environment = Region.GetRegionEnvironment(position);
		// Nodes send at different moments.
		sendTimer = Random.Range(0f, SEND_TIME);
	}

	/// <summary>
	/// On a visit with no knight offered here, the player's castles and hideout offer three, of levels
	/// 0 to 2, dearer and with more soldiers as they rise.
	/// </summary>
	public void OfferRecruits() {
		if (heroRecruitInfoList.Count == 0 && !IsEnemy() && (type == Type.Castle || type == Type.Hideout)) {
			for (int level = 0; level < RECRUIT_OFFERS; level++) {
				heroRecruitInfoList.Add(new Hero_Recruit_Info(false, level, level + 1, level + 1, level + 1, level + 1, 20 + level * 10, 1f));
			}
		}
	}

	public void Update() {
		if (!isMapNode || isDead || Overmap_Battle.GetBattleWithNode(this) != null || Overmap.IsCurrentlyEngagedInBattle(this)) return;
		regrowTimer += Overmap.deltaTime;
		if (regrowTimer >= REGROW_TIME) {
			regrowTimer -= REGROW_TIME;
			if (GetArmy().soldierAmount < armySoldierAmountMax) {
				GetArmy().soldierAmount = Mathf.Min(armySoldierAmountMax, GetArmy().soldierAmount + Mathf.Max(1, armySoldierAmountMax / 20));
			}
			if (goldAmount < goldAmountMax) {
				goldAmount = Mathf.Min(goldAmountMax, goldAmount + Mathf.Max(1, goldAmountMax / 20));
			}
		}
		sendTimer += Overmap.deltaTime;
		if (sendTimer >= SEND_TIME) {
			sendTimer = 0f;
			if (type == Type.Castle) {
				SendRoamer();
			} else if (type != Type.Hideout) {
				SendConvoy();
			}
		}
	}

	private void SendRoamer() {
		roamerList.RemoveAll(roamer => !Overmap.roamerList.Contains(roamer) || roamer.IsEnemy() != IsEnemy());
		int roamerSoldierAmount = GetRoamerSoldierAmount();
		if (roamerList.Count < ROAMER_MAX && GetArmy().soldierAmount >= roamerSoldierAmount * 2) {
			GetArmy().soldierAmount -= roamerSoldierAmount;
			Overmap.SpawnRoamer(this, region.roamerAreas, roamerSoldierAmount);
		}
	}

	/// <summary>
	/// A quarter of the garrison and half the gold go to the region's castle, if it is on this node's side.
	/// </summary>
	private void SendConvoy() {
		int soldierAmount = GetArmy().soldierAmount / 4;
		if (region.castle.IsEnemy() != IsEnemy() || soldierAmount < 1) return;
		int sendGoldAmount = goldAmount / 2;
		GetArmy().soldierAmount -= soldierAmount;
		goldAmount -= sendGoldAmount;
		Overmap.SpawnConvoy(this, soldierAmount, sendGoldAmount);
	}

	private int GetRoamerSoldierAmount() {
		return Mathf.Max(5, armySoldierAmountMaxBase / 10);
	}

	public void Init_SpawnAllRoamers() {
		for (int i = 0; i < ROAMER_MAX; i++) {
			Overmap.SpawnRoamer_Silent(this, region.roamerAreas, GetRoamerSoldierAmount());
		}
	}

	public void RemoveRoamer(Overmap_Roamer overmapRoamer) {
		roamerList.Remove(overmapRoamer);
	}

	public bool IsEnemy() {
		return overmapNodeArmyHolder.IsEnemy();
	}

	public bool IsDead() {
		return isDead;
	}

	/// <summary>
	/// Only once no other living node of the castle's side is left in its region.
	/// </summary>
	public bool IsCastleVulnerable() {
		foreach (OvermapNode overmapNode in region.nodeList) {
			if (!overmapNode.IsDead() && overmapNode.IsEnemy() == IsEnemy()) return false;
		}
		return true;
	}

	public Army GetArmy() {
		return overmapNodeArmyHolder.GetArmy();
	}

	public Vector3 GetPosition() {
		return position;
	}

	public void AddGoldAmount(int amount) {
		goldAmount += amount;
	}

	public void AddReinforcements(int soldierAmount) {
		GetArmy().soldierAmount += soldierAmount;
	}

	/// <summary>
	/// A roamer of this side arrived: a destroyed node is repaired, its garrison being the roamer's soldiers.
	/// </summary>
	public void RoamerReinforced(Overmap_Roamer overmapRoamer) {
		if (!isDead) return;
		isDead = false;
		GetArmy().soldierAmount = 0;
		OvermapFeed.AddEvent_NodeRepaired(this);
	}

	/// <summary>
	/// A roamer of the other side arrived: it starts a battle here (unless one runs already) and the nearest
	/// roamer of this side is called to help.
	/// </summary>
	public void RoamerReinforced_Opponent(Overmap_Roamer overmapRoamer) {
		if (Overmap_Battle.GetBattleWithNode(this) != null || Overmap.IsCurrentlyEngagedInBattle(this)) return;
		new Overmap_Battle(this);
		Overmap.RequestRoamerReinforcements(this, IsEnemy());
	}

	/// <summary>
	/// This node lost a battle on the overmap. A castle changes side with its whole region and keeps the
	/// winners' merged soldiers as garrison; any other node is destroyed.
	/// </summary>
	public void Raided(bool raiderIsEnemy, int raiderSoldierAmount) {
		if (type == Type.Castle) {
			overmapNodeArmyHolder.isEnemy = raiderIsEnemy;
			GetArmy().soldierAmount = raiderSoldierAmount;
			foreach (OvermapNode overmapNode in region.nodeList) {
				overmapNode.overmapNodeArmyHolder.isEnemy = raiderIsEnemy;
			}
			Event_Speaker.Broadcast(Event_Trigger.Castle_TakenOver, this);
			OvermapFeed.AddEvent_CastleTaken(this);
			Overmap.RegionTakenOver(region);
		} else if (!isDead) {
			isDead = true;
			GetArmy().soldierAmount = 0;
			OvermapFeed.AddEvent_NodeDestroyed(this);
		}
		Overmap.OvermapNodeRaided(this);
	}

	public bool IsTemporaryNodeFinished() {
		return Overmap_Battle.GetBattleWithNode(this) == null;
	}

	/*
	 * Battle
	 * */
	/// <summary>
	/// The player attacks a node of the enemy and defends one of its own side.
	/// </summary>
	public bool IsAttacking() {
		return IsEnemy();
	}

	public bool IsDefending() {
		return !IsAttacking();
	}

	/// <summary>
	/// The role of one side: the node's owner defends.
	/// </summary>
	public bool IsAttacking(bool isEnemy) {
		return isEnemy != IsEnemy();
	}

	public bool IsDefending(bool isEnemy) {
		return isEnemy == IsEnemy();
	}

	/// <summary>
	/// The tutorial battle has no squads.
	/// </summary>
	public bool CanUsePlayerSquads() {
		return !GameState_Tutorial.active;
	}

	public int GetUnitsMaxAtOnce(int totalSoldiers) {
		return Mathf.Min(totalSoldiers, UNITS_MAX_AT_ONCE);
	}

	/// <summary>
	/// The levels spawned units of the type cycle through, from index 1; index 0 is the cursor. Enemy
	/// types go by the node's difficulty, friendly ones by the player's level (one step every 5 levels).
	/// </summary>
	public int[] GetUnitTypeSpawnLevelArr(Unit.Type unitType) {
		bool isEnemyType = unitType == Unit.Type.Minion || unitType == Unit.Type.Shielder || unitType == Unit.Type.Arrow;
		int baseLevel = isEnemyType ? difficulty : GameState.playerInfo.level / 5;
		return new int[] { 1, GetSpawnLevel(baseLevel - 1), GetSpawnLevel(baseLevel), GetSpawnLevel(baseLevel), GetSpawnLevel(baseLevel + 1) };
	}

	// Units have levels 0 to 2.
	private static int GetSpawnLevel(int level) {
		return Mathf.Clamp(level, 0, 2);
	}

	public int GetAndRemoveGoldAmount() {
		int amount = goldAmount;
		goldAmount = 0;
		return amount;
	}

	/// <summary>
	/// The owner lost the battle in GameScene: a castle goes to the winners, another map node is destroyed.
	/// Nodes generated for a battle are dropped when the overmap loads again.
	/// </summary>
	public void NodeRaided() {
		if (!isMapNode) return;
		// The player taking the enemy's main castle (the one GameHandler's defeatMainCastle names) ends the campaign.
		// A New Game Plus campaign's time goes to the fastest-time leaderboard, in whole seconds.
		if (type == Type.Castle && IsEnemy() && Overmap.map == Overmap.Map.Large && region == Overmap.regionList[18]) {
			Options.UnlockNewGamePlus();
			if (GameState.IsGameMode_NewGamePlus()) Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.FastestTimeNewGamePlus, (int)GameState.overmapTimer);
		}
		Raided(!IsEnemy(), 0);
	}

	/// <summary>
	/// The owner's roamers on their way here turn back.
	/// </summary>
	public void CancelIncomingReinforcements() {
		CancelIncomingReinforcements(IsEnemy());
	}

	public void CancelAllIncomingReinforcements() {
		CancelIncomingReinforcements(true);
		CancelIncomingReinforcements(false);
	}

	private void CancelIncomingReinforcements(bool isEnemy) {
		foreach (Overmap_Roamer overmapRoamer in Overmap.roamerList) {
			if (overmapRoamer.GetReinforceNode() == this && overmapRoamer.IsEnemy() == isEnemy) {
				Debug.Log("Reinforcements cancelled: " + overmapRoamer.GetArmy().soldierAmount);
				overmapRoamer.CancelReinforceNode();
			}
		}
	}

	/// <summary>
	/// The player calls for help: the nearest friendly roamer comes to this battle.
	/// </summary>
	public void EnablePlayerReinforcements() {
		Overmap_Roamer overmapRoamer = Overmap.RequestRoamerReinforcements(this, false);
		Debug.Log("Player reinforcements: " + (overmapRoamer == null ? "none in range" : overmapRoamer.GetArmy().soldierAmount + " on their way"));
	}

	public static string Save_Static(OvermapNode overmapNode) {
		string[] save = {
			MyUtils.Save_Float(overmapNode.position.x),
			MyUtils.Save_Float(overmapNode.position.y),
			"" + overmapNode.type,
			overmapNode.IsEnemy() ? "1" : "0",
			"" + overmapNode.GetArmy().soldierAmount,
			"" + overmapNode.armySoldierAmountMin,
			"" + overmapNode.armySoldierAmountMax,
			"" + overmapNode.armySoldierAmountMaxBase,
			"" + overmapNode.goldAmountMin,
			"" + overmapNode.goldAmountMax,
			"" + overmapNode.goldAmount,
			overmapNode.isDead ? "1" : "0",
			"" + overmapNode.difficulty,
			"" + MyUtils.Save_Index(Overmap.regionList, overmapNode.region),
			MyUtils.Save_List(overmapNode.heroRecruitInfoList, Hero_Recruit_Info.Save_Static, "#OVERMAPNODERECRUIT#"),
			"" + overmapNode.nodeMap,
			MyUtils.Save_Float(overmapNode.regrowTimer),
			MyUtils.Save_Float(overmapNode.sendTimer),
		};
		return string.Join("#OVERMAPNODE#", save);
	}

	/// <summary>
	/// Regions are built before nodes load, so the region is linked at once; the region's own lists are
	/// linked by Region.LoadAll and the castle's roamers add themselves.
	/// </summary>
	public static OvermapNode Load(string save) {
		string[] content = MyUtils.SplitString(save, "#OVERMAPNODE#");
		OvermapNode overmapNode = new OvermapNode();
		overmapNode.isMapNode = true;
		overmapNode.position = new Vector2(MyUtils.Load_Float(content[0]), MyUtils.Load_Float(content[1]));
		overmapNode.type = MyUtils.GetEnumFromString<Type>(content[2]);
		overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, content[3] == "1", int.Parse(content[4]));
		overmapNode.armySoldierAmountMin = int.Parse(content[5]);
		overmapNode.armySoldierAmountMax = int.Parse(content[6]);
		overmapNode.armySoldierAmountMaxBase = int.Parse(content[7]);
		overmapNode.goldAmountMin = int.Parse(content[8]);
		overmapNode.goldAmountMax = int.Parse(content[9]);
		overmapNode.goldAmount = int.Parse(content[10]);
		overmapNode.isDead = content[11] == "1";
		overmapNode.difficulty = int.Parse(content[12]);
		overmapNode.region = MyUtils.Load_Index(Overmap.regionList, content[13]);
		overmapNode.heroRecruitInfoList = MyUtils.Load_List(content[14], Hero_Recruit_Info.Load, "#OVERMAPNODERECRUIT#");
		overmapNode.environment = Region.GetRegionEnvironment(overmapNode.position);
		overmapNode.SetupNodeMap(MyUtils.GetEnumFromString<NodeMap>(content[15]));
		// The timers were appended later; older saves start them at 0.
		MyUtils.StringArrPushIfIndex(16, ref content, "0");
		overmapNode.regrowTimer = MyUtils.Load_Float(content[16]);
		MyUtils.StringArrPushIfIndex(17, ref content, "0");
		overmapNode.sendTimer = MyUtils.Load_Float(content[17]);
		return overmapNode;
	}
}

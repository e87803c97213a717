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

	public enum NodeMap { Wilderness_1, Convoy_1 }

	public enum Environment { Grass, Desert, Volcano }

	private const float REGROW_TIME = 10f;
	private const float SEND_TIME = 60f;
	private const int ROAMER_MAX = 3;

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

	private int goldAmount;
	private bool isDead;
	// Set for nodes of the map (and the hideout); battle nodes generated around units stay false.
	private bool isMapNode;
	private float regrowTimer;
	private float sendTimer;

	public OvermapNode() {
		heroRecruitInfoList = new List<Hero_Recruit_Info>();
		roamerList = new List<Overmap_Roamer>();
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
	/// The battle map is chosen in GameScene, which comes in with GameHandler.cs.
	/// </summary>
	public void SetupNodeMap(NodeMap nodeMap) {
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
		return overmapNode;
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A knight on the overmap with its army; the player is one too. AI knights roam the roam points
/// of their region, march to any battle at one of its nodes and join it, and go back to a castle
/// of their side to raise a new army when theirs is gone.
/// </summary>
public class Overmap_Hero : IOvermapBattleable, IOvermapUnit {

	// Overmap units per second: faster than roamers (15), slower than the player's starting 30.
	private const float SPEED = 20f;

	public Vector2 position;
	public Army army;
	public ISkeleton skeleton;
	// Null for the player.
	public Hero_Info heroInfo;

	private bool isEnemy;
	private bool isPlayer;
	private Region region;
	private int maxSoldierAmount;

	private List<Vector3> path;
	private OvermapNode destinationNode;
	private float thinkTimer;

	/// <summary>
	/// The player's knight.
	/// </summary>
	public Overmap_Hero(Vector2 position, Army army, ISkeleton skeleton) {
		this.position = position;
		this.army = army;
		this.skeleton = skeleton;
		maxSoldierAmount = army.soldierAmount;
		isPlayer = true;
		isEnemy = false;
	}

	/// <summary>
	/// An AI knight bound to a region. difficulty (0 to 5) is its level and each of its stats.
	/// </summary>
	public Overmap_Hero(Vector3 position, bool isEnemy, int soldierAmount, Region region, int difficulty) {
		this.position = position;
		this.isEnemy = isEnemy;
		this.region = region;
		army = new Army(soldierAmount);
		maxSoldierAmount = soldierAmount;

		heroInfo = new Hero_Info(this, isEnemy);
		// The level comes first because it sets how many actions are picked; Setup comes after the
		// actions so that their attack and defense are set up too.
		heroInfo.level = difficulty;
		heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.FovAttack);
		heroInfo.SetupHeroActions();
		heroInfo.Setup(difficulty, difficulty, difficulty, difficulty, difficulty);
		skeleton = heroInfo.GetSkeleton();
	}

	/// <summary>
	/// A knight recruited at a node, with the offer's soldiers, bound to the node's region.
	/// </summary>
	public Overmap_Hero(OvermapNode overmapNode, Hero_Recruit_Info recruitInfo) {
		position = overmapNode.GetPosition();
		isEnemy = recruitInfo.isEnemy;
		region = overmapNode.region;
		army = new Army(recruitInfo.soldierAmount);
		maxSoldierAmount = recruitInfo.soldierAmount;
		heroInfo = recruitInfo.heroInfo;
		heroInfo.overmapHero = this;
		skeleton = heroInfo.GetSkeleton();
	}

	public Vector3 GetPosition() {
		return position;
	}

	public bool IsEnemy() {
		return isEnemy;
	}

	public bool IsPlayer() {
		return isPlayer;
	}

	public Army GetArmy() {
		return army;
	}

	public string GetName() {
		if (heroInfo == null) return "Player";
		return heroInfo.GetName();
	}

	public Texture2D GetSkeletonSpriteSheet() {
		return skeleton.GetSkeletonSpriteSheet();
	}

	public Texture2D GetSkeletonSpriteSheetOvermap() {
		return skeleton.GetSkeletonSpriteSheetOvermap();
	}

	public int GetMaxSoldierAmount() {
		return maxSoldierAmount;
	}

	/// <summary>
	/// Each level gained raises the soldier cap by 10. Hero_Info.AddExperience has just added
	/// actions without recomputing the stats, so the stats and every action are set up again.
	/// </summary>
	public void HeroLevelUp() {
		maxSoldierAmount += 10;
		heroInfo.SetupAll();
	}

	public void Update() {
		// The player is moved by OvermapControls; a knight in a battle stays where it is.
		if (isPlayer || IsInBattle()) return;

		if (destinationNode == null) {
			thinkTimer -= Overmap.deltaTime;
			if (thinkTimer <= 0f) {
				thinkTimer = 1f;
				Think();
			}
		}
		if (path != null && MoveAlongPath()) {
			path = null;
			ArrivedAtDestination();
		}
	}

	private bool IsInBattle() {
		return Overmap.IsCurrentlyEngagedInBattle(army) || Overmap_Battle.GetBattleWithUnit(this) != null;
	}

	private void Think() {
		if (army.soldierAmount <= 0) {
			destinationNode = Overmap.GetClosestCastle(GetPosition(), isEnemy);
			if (destinationNode != null) path = MyPathfinding.FindPath(GetPosition(), destinationNode.GetPosition());
			return;
		}
		OvermapNode battleNode = GetBattleNodeInRegion();
		if (battleNode != null) {
			destinationNode = battleNode;
			path = MyPathfinding.FindPath(GetPosition(), battleNode.GetPosition());
			return;
		}
		if (path == null) {
			path = MyPathfinding.FindPath(GetPosition(), region.roamerAreas[Random.Range(0, region.roamerAreas.Count)]);
		}
	}

	private OvermapNode GetBattleNodeInRegion() {
		if (IsBattleAtNode(region.castle)) return region.castle;
		foreach (OvermapNode node in region.nodeList) {
			if (IsBattleAtNode(node)) return node;
		}
		return null;
	}

	private static bool IsBattleAtNode(OvermapNode node) {
		return Overmap.IsCurrentlyEngagedInBattle(node) || Overmap_Battle.GetBattleWithNode(node) != null;
	}

	/// <summary>
	/// Walks this tick's distance along the path; true once its end is reached.
	/// </summary>
	private bool MoveAlongPath() {
		Vector3 newPosition = position;
		bool arrived = MyPathfinding.MoveAlongPath(ref newPosition, path, SPEED * Overmap.deltaTime);
		position = newPosition;
		return arrived;
	}

	private void ArrivedAtDestination() {
		OvermapNode node = destinationNode;
		destinationNode = null;
		if (node == null) {
			// At a roam point: wait a little before the next one.
			thinkTimer = Random.Range(2f, 6f);
			return;
		}
		if (army.soldierAmount <= 0) {
			// The castle may have been taken on the way.
			if (node.IsEnemy() == isEnemy) army.soldierAmount = GetMaxSoldierAmount();
			return;
		}
		// The battle may be over by now; then the knight goes back to roaming.
		if (IsBattleAtNode(node)) {
			Overmap.HeroReinforcedNode(this, node, false);
		}
	}

	public static string Save_Static(Overmap_Hero single) {
		return single.Save();
	}

	/// <summary>
	/// The walk in progress is not saved: a loaded knight decides again where to go.
	/// </summary>
	public string Save() {
		string[] content = new string[] {
			MyUtils.Save_Float(position.x),
			MyUtils.Save_Float(position.y),
			isEnemy ? "1" : "0",
			isPlayer ? "1" : "0",
			"" + army.soldierAmount,
			"" + maxSoldierAmount,
			skeleton == null ? string.Empty : skeleton.Save(),
			heroInfo == null ? string.Empty : heroInfo.Save(),
			"" + MyUtils.Save_Index(Overmap.regionList, region),
		};
		return string.Join("#OVERMAPHERO#", content);
	}

	public static Overmap_Hero Load(string save) {
		return new Overmap_Hero(save);
	}

	private Overmap_Hero(string save) {
		string[] content = MyUtils.SplitString(save, "#OVERMAPHERO#");
		position = new Vector2(MyUtils.Load_Float(content[0]), MyUtils.Load_Float(content[1]));
		isEnemy = content[2] == "1";
		isPlayer = content[3] == "1";
		army = new Army(int.Parse(content[4]));
		maxSoldierAmount = int.Parse(content[5]);
		skeleton = GameState.Skeleton.Load(content[6]);
		heroInfo = content[7] == string.Empty ? null : Hero_Info.Load(content[7]);
		SaveLoad.LinkReferences += () => {
			region = MyUtils.Load_Index(Overmap.regionList, content[8]);
		};
	}
}

using UnityEngine;

/// <summary>
/// A building on the overmap with a small garrison. Every few seconds it works: a trebuchet throws a rock
/// at the nearest unit or node of the other side in range, a safehouse gives a soldier to each knight of
/// its side in range (the player included) up to the knight's maximum, a mine brings in gold.
/// </summary>
public class Overmap_Building : IOvermapBattleable, IOvermapUnit {

	public enum Type { Trebuchet, Safehouse, Mine }

	private const int SOLDIER_AMOUNT = 10;
	private const float WORK_TIME = 5f;
	private const int ROCK_DAMAGE = 5;
	private const int MINE_GOLD = 10;

	// Per Type, in its order: Trebuchet, Safehouse, Mine.
	private static readonly int[] buildCostArr = { 300, 200, 150 };
	private static readonly float[] rangeArr = { 100f, 40f, 60f };
	private static readonly Localization.Key[] nameKeyArr = { Localization.Key.Building_Trebuchet, Localization.Key.Building_Safehouse, Localization.Key.Building_Mine };
	private static readonly Localization.Key[] descriptionKeyArr = { Localization.Key.Building_Trebuchet_Desc, Localization.Key.Building_Safehouse_Desc, Localization.Key.Building_Mine_Desc };

	public Type type;

	private Vector3 position;
	private bool isEnemy;
	private Army army;
	private float workTimer;

	public Overmap_Building(Vector3 position, bool isEnemy, Type type) {
		this.position = position;
		this.isEnemy = isEnemy;
		this.type = type;
		army = new Army(SOLDIER_AMOUNT);
	}

	public void Update() {
		if (IsDead()) return;
		workTimer += Overmap.deltaTime;
		if (workTimer < WORK_TIME) return;
		workTimer -= WORK_TIME;
		switch (type) {
		case Type.Trebuchet:
			IOvermapBattleable target = null;
			foreach (IOvermapBattleable overmapBattleable in Overmap.GetOvermapBattleableListWithinRange(position, GetRange(type), !isEnemy)) {
				if (overmapBattleable.GetArmy().soldierAmount <= 0) continue;
				if (target == null || Vector3.Distance(position, overmapBattleable.GetPosition()) < Vector3.Distance(position, target.GetPosition())) target = overmapBattleable;
			}
			if (target != null) Overmap.SpawnRock(position, target, ROCK_DAMAGE);
			break;
		case Type.Safehouse:
			foreach (IOvermapBattleable overmapBattleable in Overmap.GetOvermapBattleableListWithinRange(position, GetRange(type), isEnemy)) {
				Overmap_Hero overmapHero = overmapBattleable as Overmap_Hero;
				if (overmapHero != null && overmapHero.GetArmy().soldierAmount < overmapHero.GetMaxSoldierAmount()) overmapHero.GetArmy().soldierAmount++;
			}
			break;
		case Type.Mine:
			if (!isEnemy) {
				GameState.AddGold(MINE_GOLD);
			} else {
				OvermapNode castle = Overmap.GetClosestCastle(position, true);
				if (castle != null) castle.AddGoldAmount(MINE_GOLD);
			}
			break;
		}
	}

	public bool IsDead() {
		return army.soldierAmount <= 0;
	}

	public Vector3 GetPosition() {
		return position;
	}

	public bool IsEnemy() {
		return isEnemy;
	}

	public Army GetArmy() {
		return army;
	}

	/// <summary>
	/// errorCode 0: within range of another building of the same type; 1: not enough gold. The player
	/// (isEnemy false) pays the cost.
	/// </summary>
	public static bool TryBuild(Type type, Vector2 position, bool isEnemy, out int errorCode) {
		foreach (Overmap_Building building in Overmap.buildingList) {
			if (building.type == type && Vector3.Distance(building.position, position) < GetRange(type)) {
				errorCode = 0;
				return false;
			}
		}
		if (!isEnemy && GameState.gold < GetBuildCost(type)) {
			errorCode = 1;
			return false;
		}
		if (!isEnemy) GameState.AddGold(-GetBuildCost(type));
		Overmap.SpawnBuilding(position, isEnemy, type);
		errorCode = -1;
		return true;
	}

	public static int GetBuildCost(Type type) {
		return buildCostArr[(int)type];
	}

	private static float GetRange(Type type) {
		return rangeArr[(int)type];
	}

	public static string GetName(Type type) {
		return Localization.GetString(nameKeyArr[(int)type]);
	}

	public static string GetDescription(Type type) {
		return Localization.GetString(descriptionKeyArr[(int)type]);
	}

	public static string Save_Static(Overmap_Building building) {
		string[] save = {
			MyUtils.Save_Float(building.position.x),
			MyUtils.Save_Float(building.position.y),
			building.isEnemy ? "1" : "0",
			"" + building.type,
			"" + building.army.soldierAmount,
		};
		return string.Join("#OVERMAPBUILDING#", save);
	}

	public static Overmap_Building Load(string save) {
		string[] content = MyUtils.SplitString(save, "#OVERMAPBUILDING#");
		Overmap_Building building = new Overmap_Building(new Vector3(MyUtils.Load_Float(content[0]), MyUtils.Load_Float(content[1])), content[2] == "1", MyUtils.GetEnumFromString<Type>(content[3]));
		building.army.soldierAmount = int.Parse(content[4]);
		return building;
	}

	/// <summary>
	/// The nearest living building of the type whose range reaches position, or null.
	/// </summary>
	public static Overmap_Building GetBuildingWithRange(Vector3 position, Type type) {
		Overmap_Building closest = null;
		foreach (Overmap_Building building in Overmap.buildingList) {
			if (building.type != type || building.IsDead()) continue;
			float distance = Vector3.Distance(building.position, position);
			if (distance >= GetRange(type)) continue;
			if (closest == null || distance < Vector3.Distance(closest.position, position)) closest = building;
		}
		return closest;
	}

	/// <summary>
	/// Buildings are built at once; a building is up until its garrison is gone.
	/// </summary>
	public bool IsBuilt() {
		return !IsDead();
	}
}

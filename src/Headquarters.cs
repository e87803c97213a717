using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One side's base in a battle. It brings the side's reserve soldiers onto the field, one every
/// SPAWN_TIME while fewer than unitsMax live: first into its squads up to their caps, then as
/// defenders of the side's capture points when it defends, or into its attack squad when it attacks:
/// the enemy's EnemyAI sends that from capture point to capture point, the player's follows the player.
/// Knights appear around it; the friendly knights' squad follows the player.
/// </summary>
public class Headquarters {

	/// <summary>
	/// A headquarters of a battle map, read from its prefab by OvermapNode.SetupNodeMap.
	/// </summary>
	[Serializable]
	public class Info {
		public Vector3 position;

		public Info(Vector3 position) {
			this.position = position;
		}
	}

	private const float SPAWN_TIME = .2f;
	// Units appear within this distance of their spawn point, knights on a ring this wide.
	private const float SPAWN_SPREAD = 15f;
	private const float HERO_SPAWN_DISTANCE = 25f;

	private static List<Headquarters> instanceList;

	public static void Init_Static() {
		instanceList = new List<Headquarters>();
	}

	public static void Update_Static() {
		foreach (Headquarters headquarters in instanceList) {
			headquarters.Update();
		}
	}

	public static Headquarters GetHeadquarters(bool isEnemy) {
		return instanceList.Find(headquarters => headquarters.isEnemy == isEnemy);
	}

	public static Vector3 GetHeroSpawnPosition(Overmap_Hero overmapHero) {
		return GetHeadquarters(overmapHero.IsEnemy()).GetNextHeroSpawnPosition();
	}

	public static Vector3 GetHeroSpawnPosition(Hero_Info heroInfo) {
		return GetHeadquarters(heroInfo.IsEnemy()).GetNextHeroSpawnPosition();
	}

	public List<Squad> squadList;
	public Squad attackSquad;

	private Vector3 position;
	private bool isEnemy;
	private Squad heroSquad;
	private Dictionary<Unit.Type, float> unitRatioDic;
	private int unitsMax;
	private float spawnTimer;
	private int heroSpawnCount;
	private int defendIndex;

	public Headquarters(Info info, bool isEnemy) {
		position = info.position;
		this.isEnemy = isEnemy;
		squadList = new List<Squad>();
		// Friendly archers have no unit of their own. Stunners, listed first, come only once the other
		// types have their shares.
		unitRatioDic = isEnemy
			? new Dictionary<Unit.Type, float>() { { Unit.Type.Stunner, .15f }, { Unit.Type.Minion, .4f }, { Unit.Type.Shielder, .2f }, { Unit.Type.Arrow, .25f } }
			: new Dictionary<Unit.Type, float>() { { Unit.Type.FMinion, .6f }, { Unit.Type.FShielder, .4f } };
		heroSquad = new Squad(Player.GamepadButton.All, Color.white);
		heroSquad.SetIsEnemy(isEnemy);
		heroSquad.SetMoveTo(position);
		if (!isEnemy) heroSquad.SetFollowPlayer();
		if (GameHandler.overmapNode.IsAttacking(isEnemy)) {
			attackSquad = new Squad(Player.GamepadButton.X, MyUtils.GetColor255(UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), UnityEngine.Random.Range(0, 255), 255));
			attackSquad.SetIsEnemy(isEnemy);
			attackSquad.SetMoveTo(position);
			if (!isEnemy) attackSquad.SetFollowPlayer();
		}
		instanceList.Add(this);
		ReCalculateUnitsMax();
	}

	public Vector3 GetPosition() {
		return position;
	}

	/// <summary>
	/// The player's squads (those of the friendly side) follow the player until sent somewhere.
	/// </summary>
	public void AddSquad(Squad squad) {
		squad.SetIsEnemy(isEnemy);
		if (!isEnemy) squad.SetFollowPlayer();
		squadList.Add(squad);
	}

	/// <summary>
	/// The squad of the side's knights.
	/// </summary>
	public Squad GetHeroSquad() {
		return heroSquad;
	}

	/// <summary>
	/// The player's squads get perSquad units each, the first one also the remainder.
	/// </summary>
	public void SetMaxUnitsPerSquad(int perSquad, int remainder) {
		for (int i = 0; i < squadList.Count; i++) {
			squadList[i].SetUnitsMax(i == 0 ? perSquad + remainder : perSquad);
		}
	}

	/// <summary>
	/// Splits total evenly over the knights' follower squads.
	/// </summary>
	public void CalculateMaxUnitsPerHeroSquad(int total) {
		foreach (Squad squad in squadList) {
			squad.SetUnitsMax(total / squadList.Count);
		}
	}

	/// <summary>
	/// The cap of living units, from the reserve and the living; reinforcements raise it.
	/// </summary>
	public void ReCalculateUnitsMax() {
		unitsMax = GameHandler.overmapNode.GetUnitsMaxAtOnce(GameHandler.mapArmiesFighting.GetSoldierAmount(isEnemy) + GameHandler.GetAliveUnitCount(isEnemy));
	}

	/// <summary>
	/// The points this side goes for: the nearest one it can take, or when it holds them all, all of them.
	/// </summary>
	public List<CapturePoint> GetCapturePointList() {
		CapturePoint closest = null;
		foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
			if (!capturePoint.CanBeTakenBy(isEnemy)) continue;
			if (closest == null || Vector3.Distance(position, capturePoint.pos) < Vector3.Distance(position, closest.pos)) closest = capturePoint;
		}
		if (closest == null) return new List<CapturePoint>(CapturePoint.instanceList);
		return new List<CapturePoint>() { closest };
	}

	private Vector3 GetNextHeroSpawnPosition() {
		float angle = heroSpawnCount * 60f * Mathf.Deg2Rad;
		heroSpawnCount++;
		return position + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * HERO_SPAWN_DISTANCE;
	}

	private void Update() {
		if (GameHandler.IsMapOver()) return;
		spawnTimer -= Time.deltaTime;
		if (spawnTimer > 0f) return;
		spawnTimer = SPAWN_TIME;
		if (GameHandler.GetAliveUnitCount(isEnemy) >= unitsMax) return;
		if (!GameHandler.mapArmiesFighting.TakeSoldier(isEnemy)) return;
		Window_Info.RefreshReinforcementAmount();
		SpawnUnit();
	}

	/// <summary>
	/// The first squad short of its cap gets the unit; otherwise a defending side guards its capture
	/// points in turn (its headquarters when it holds none) and an attacking side joins the attack squad.
	/// </summary>
	private void SpawnUnit() {
		Unit.Type unitType = GameHandler.GetNextSpawnType(GameHandler.GetAliveUnitList(isEnemy), unitRatioDic);
		// Stunners have no spawn level cycle: nothing of theirs depends on level.
		int level = unitType == Unit.Type.Stunner ? 0 : GameHandler.GetNextSpawnLevel(unitType);
		foreach (Squad squad in squadList) {
			if (!squad.IsFull()) {
				squad.AddUnit(GameHandler.instance.SpawnUnit(unitType, GetSpawnPosition(position), Unit.BehaviourType.FollowFollowable, level));
				return;
			}
		}
		if (attackSquad != null) {
			attackSquad.AddUnit(GameHandler.instance.SpawnUnit(unitType, GetSpawnPosition(position), Unit.BehaviourType.FollowFollowable, level));
			return;
		}
		List<CapturePoint> heldList = CapturePoint.instanceList.FindAll(capturePoint => capturePoint.IsEnemy() == isEnemy);
		Vector3 defendPosition = position;
		if (heldList.Count > 0) {
			defendIndex = (defendIndex + 1) % heldList.Count;
			defendPosition = heldList[defendIndex].pos;
		}
		GameHandler.instance.SpawnUnit(unitType, GetSpawnPosition(defendPosition), Unit.BehaviourType.Defender, level);
	}

	private static Vector3 GetSpawnPosition(Vector3 around) {
		return around + new Vector3(UnityEngine.Random.Range(-SPAWN_SPREAD, SPAWN_SPREAD), UnityEngine.Random.Range(-SPAWN_SPREAD, SPAWN_SPREAD));
	}
}

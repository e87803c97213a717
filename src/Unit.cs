using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// A battle soldier. Each side's living units are in enemyList or friendlyList from Awake until
/// DestroySelf. The subclasses run their own state machines on the helpers here: targets, stopping
/// on a free spot, relocating, health buttons and the behaviour with no target.
/// </summary>
public abstract class Unit : MonoBehaviour, ITargetable {

	public enum Type {
		Minion,
		Shielder,
		Arrow,
		FMinion,
		FShielder,
		FArrow,
		Stunner,
	}

	public enum BehaviourType {
		FollowFollowable,
		Defender,
		Roamer,
		ExtraCapturePointDefender,
	}

	public static List<Unit> enemyList;
	public static List<Unit> friendlyList;

	public static void Init_Static() {
		enemyList = new List<Unit>();
		friendlyList = new List<Unit>();
	}

	public static Transform GetPrefab(Type type) {
		switch (type) {
		default:
		case Type.Minion: return GameHandler.pfEnemy_Minion;
		case Type.Shielder: return GameHandler.pfEnemy_Shielder;
		case Type.Arrow: return GameHandler.pfEnemy_Arrow;
		case Type.FMinion: return GameHandler.pfFriendly_Minion;
		case Type.FShielder: return GameHandler.pfFriendly_Shielder;
		case Type.FArrow: return GameHandler.pfFriendly_Arrow;
		case Type.Stunner: return GameHandler.pfEnemy_Stunner;
		}
	}

	/// <summary>
	/// Living units of one side within radius of pos.
	/// </summary>
	public static List<ITargetable> GetUnitsInsideAoeArea(Vector3 pos, float radius, bool isEnemy) {
		List<ITargetable> list = new List<ITargetable>();
		foreach (Unit unit in isEnemy ? enemyList : friendlyList) {
			if (!unit.IsDead() && Vector3.Distance(pos, unit.GetPosition()) <= radius) list.Add(unit);
		}
		return list;
	}

	private const float SIZE = 5f;
	/// <summary>Stopped units keep at least this far apart.</summary>
	private const float STOP_SPACING = 7f;
	/// <summary>Targets are looked for within this distance (of home, for defenders).</summary>
	private const float TARGET_RANGE = 150f;
	/// <summary>A target further than this (from home, for defenders) is given up.</summary>
	private const float CHASE_RANGE = 250f;
	/// <summary>With no target a unit is at its post within this distance of it.</summary>
	private const float POST_RADIUS = 30f;
	private const float ROAM_RANGE = 80f;
	private const float BETTER_TARGET_TIME = 1f;

	public Type type;
	/// <summary>Invoked at the end of Start.</summary>
	public Action onStart;

	protected int health;
	protected List<Player.GamepadButton> healthButtons;
	protected Damage_Info damageInfo;
	protected int level;
	protected float waitTimer;
	protected float baseFrameRateMod;
	protected bool dead;
	protected UnitSkeleton unitSkeleton;
	protected UnitAnimation_Base unitAnimation;
	protected UnitWalker unitWalker;
	/// <summary>Active while the unit holds a spot; other units don't stop on top of it.</summary>
	protected GameObject visualUnit_Stopped;

	private BehaviourType behaviourType;
	private Squad squad;
	private bool hasHomePosition;
	private Vector3 homePosition;
	private float roamTimer;
	private float betterTargetTimer;
	private int attackerCount;
	private Material bodyMaterial;
	private Transform healthButtonsContainer;
	private List<SpriteRenderer> healthButtonRendererList;
	private int healthButtonsLayer;

	protected virtual void Awake() {
		unitWalker = gameObject.AddComponent<UnitWalker>();
		unitAnimation = GetComponent<UnitAnimation_Base>();
		unitSkeleton = transform.Find("Body").GetComponent<UnitSkeleton>();
		bodyMaterial = transform.Find("Body").GetComponent<MeshRenderer>().material;

		visualUnit_Stopped = new GameObject("VisualUnit_Stopped");
		visualUnit_Stopped.transform.SetParent(transform, false);
		visualUnit_Stopped.SetActive(false);
		healthButtonsContainer = new GameObject("HealthButtons").transform;
		healthButtonsContainer.SetParent(transform, false);
		healthButtonsContainer.localPosition = new Vector3(0, 9f);
		healthButtonRendererList = new List<SpriteRenderer>();

		healthButtons = new List<Player.GamepadButton>();
		damageInfo = new Damage_Info();
		level = 0;
		baseFrameRateMod = 1f;

		if (IsEnemy()) {
			enemyList.Add(this);
		} else {
			friendlyList.Add(this);
		}
	}

	protected virtual void Start() {
		unitSkeleton.Init(new Sprite_Tiles(level), baseFrameRateMod);
		if (onStart != null) onStart();
	}

	protected virtual void Update() {
		// The post is where the unit stands on its first frame (SpawnUnit places it after Awake).
		if (!hasHomePosition) {
			hasHomePosition = true;
			homePosition = GetPosition();
		}
	}

	public virtual void SetLevel(int level) {
		this.level = level;
	}

	public void SetBehaviourType(BehaviourType behaviourType) {
		this.behaviourType = behaviourType;
	}

	/// <summary>
	/// The squad whose GetMoveTo a FollowFollowable unit walks to when it has no target.
	/// </summary>
	public void SetSquad(Squad squad) {
		this.squad = squad;
	}

	public void DestroySquadIcon() {
		Destroy(transform.Find("SquadIcon").gameObject);
	}

	public void ChangeLayerToEffectsCamera(bool set) {
		transform.Find("Body").gameObject.layer = set ? 13 : 0;
	}

	public void ChangeHealthButtonsLayerToEffectsCamera(bool set) {
		healthButtonsLayer = set ? 13 : 0;
		foreach (SpriteRenderer spriteRenderer in healthButtonRendererList) {
			spriteRenderer.gameObject.layer = healthButtonsLayer;
		}
	}

	protected abstract void ArrivedAtForceMoveTo(string str);

	public virtual void ForceMoveTo(Vector3 pos, string str) {
		visualUnit_Stopped.SetActive(false);
		unitWalker.MoveToImmediate(pos, () => ArrivedAtForceMoveTo(str));
	}

	public virtual void Wait(float waitTime) {
		waitTimer = waitTime;
		StopMoving();
	}

	protected virtual UnitAnimType GetUnitAnimType(UnitAnimType unitAnimType) {
		return unitAnimType;
	}

	public Vector3 GetPosition() {
		return transform.position;
	}

	public float GetSize() {
		return SIZE;
	}

	public Transform GetTransform() {
		return transform;
	}

	public virtual bool IsDead() {
		return dead || health <= 0;
	}

	public abstract bool IsEnemy();

	public bool CanBeTargeted() {
		return !IsDead();
	}

	public void AddAttacker() {
		attackerCount++;
	}

	public void RemAttacker() {
		attackerCount--;
	}

	public abstract void GetStunned();

	public abstract void GetCountered();

	public abstract void Damage(ITargetableObject attackerObject, Damage_Info damageInfo);

	public abstract void Damage(ITargetable attacker, Damage_Info damageInfo);

	public abstract bool Damage(Player.GamepadButton gamepadButton);

	public List<Player.GamepadButton> GetHealthButtonList() {
		return healthButtons;
	}

	public Vector3 GetMoveVector() {
		return unitWalker.IsMoving() ? unitWalker.GetLastMoveDir() : Vector3.zero;
	}

	public float GetMoveSpeed() {
		return unitWalker.GetSpeed();
	}

	/// <summary>
	/// Pushes the unit amount units straight away from from, stopping short of obstacles.
	/// </summary>
	public void Knockback(Vector3 from, float amount) {
		Vector3 dir = (GetPosition() - from).normalized;
		RaycastHit2D hit = TestRaycast(dir, amount);
		if (hit.collider != null) amount = Mathf.Max(0f, hit.distance - 1f);
		transform.position += dir * amount;
	}

	protected RaycastHit2D TestRaycast(Vector3 dir, float distance) {
		return Physics2D.Raycast(GetPosition(), dir, distance, GameHandler.layerMaskObstacles);
	}

	protected void TeleportTo(Vector3 pos) {
		unitWalker.StopMoving();
		transform.position = pos;
	}

	protected void SetBaseSpeed(float speed) {
		unitWalker.SetSpeed(speed);
	}

	protected void SetBaseFrameRateMod(float baseFrameRateMod) {
		this.baseFrameRateMod = baseFrameRateMod;
	}

	/// <summary>
	/// Dead units leave their list before UnitDied goes out, so listeners count only the living.
	/// </summary>
	protected void DestroySelf() {
		dead = true;
		unitWalker.StopMoving();
		if (IsEnemy()) {
			enemyList.Remove(this);
		} else {
			friendlyList.Remove(this);
		}
		if (this is ICounterable) GameHandler.counterList.Remove((ICounterable)this);
		Event_Speaker.Broadcast(Event_Trigger.UnitDied, this);
		Destroy(gameObject);
	}


	/*
	 * Targets
	 * */
	protected bool IsTargetDead(ITargetable target) {
		return target == null || target.IsDead();
	}

	protected bool IsTargetDeadOrTooFar(ITargetable target) {
		if (IsTargetDead(target)) return true;
		return Vector3.Distance(GetRangeCentre(), target.GetPosition()) - target.GetSize() > CHASE_RANGE;
	}

	/// <summary>
	/// Defenders measure ranges from their post, everyone else from where they stand.
	/// </summary>
	private Vector3 GetRangeCentre() {
		bool defends = behaviourType == BehaviourType.Defender || behaviourType == BehaviourType.ExtraCapturePointDefender;
		return defends && hasHomePosition ? homePosition : GetPosition();
	}

	/// <summary>
	/// Everything of the other side that can be attacked: units, knights, the player, buildings.
	/// </summary>
	private List<ITargetable> GetTargetCandidates() {
		List<ITargetable> list = new List<ITargetable>();
		foreach (Unit unit in IsEnemy() ? friendlyList : enemyList) {
			if (!unit.IsDead()) list.Add(unit);
		}
		foreach (Hero hero in Hero.instanceList) {
			if (hero.CanBeTargeted() && hero.IsEnemy() != IsEnemy()) list.Add(hero);
		}
		if (IsEnemy() && Player.instance.CanBeTargeted()) list.Add(Player.instance);
		foreach (Building building in Building.instanceList) {
			if (!building.IsNeutral() && !building.IsDead() && building.IsEnemy() != IsEnemy()) list.Add(building);
		}
		return list;
	}

	/// <summary>
	/// The nearest candidate (by its edge) within TARGET_RANGE of the range centre, or null.
	/// </summary>
	private ITargetable GetClosestTarget(List<ITargetable> candidateList, ITargetable ignore) {
		ITargetable closest = null;
		float closestDistance = float.MaxValue;
		Vector3 rangeCentre = GetRangeCentre();
		foreach (ITargetable candidate in candidateList) {
			if (candidate == ignore) continue;
			if (Vector3.Distance(rangeCentre, candidate.GetPosition()) - candidate.GetSize() > TARGET_RANGE) continue;
			float distance = Vector3.Distance(GetPosition(), candidate.GetPosition()) - candidate.GetSize();
			if (distance < closestDistance) {
				closest = candidate;
				closestDistance = distance;
			}
		}
		return closest;
	}

	/// <summary>
	/// The nearest target other than ignore, counted as attacked by this unit; the caller calls
	/// RemAttacker when it lets go of it.
	/// </summary>
	protected ITargetable FindTarget(ITargetable ignore = null) {
		ITargetable target = GetClosestTarget(GetTargetCandidates(), ignore);
		if (target != null) target.AddAttacker();
		return target;
	}

	/// <summary>
	/// Once a second, swaps to a target at least 10 units nearer than the current one.
	/// </summary>
	protected void TryGetBetterTargetTimer(ref ITargetable target) {
		betterTargetTimer -= Time.deltaTime;
		if (betterTargetTimer > 0f) return;
		betterTargetTimer = BETTER_TARGET_TIME;

		ITargetable better = GetClosestTarget(GetTargetCandidates(), target);
		if (better == null) return;
		float targetDistance = Vector3.Distance(GetPosition(), target.GetPosition()) - target.GetSize();
		float betterDistance = Vector3.Distance(GetPosition(), better.GetPosition()) - better.GetSize();
		if (betterDistance < targetDistance - 10f) {
			target.RemAttacker();
			better.AddAttacker();
			target = better;
		}
	}

	/// <summary>
	/// What to do with no target: followers walk to their squad's point, defenders to their post,
	/// roamers wander around it. At the point they stop on a free spot.
	/// </summary>
	protected void UpdateBehaviourType() {
		if (behaviourType == BehaviourType.Roamer) {
			roamTimer -= Time.deltaTime;
			if (unitWalker.IsMoving()) {
				unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
			} else {
				unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
				if (roamTimer <= 0f) {
					roamTimer = UnityEngine.Random.Range(2f, 5f);
					Vector3 roamPosition = homePosition + RotateVector(new Vector3(1, 0), UnityEngine.Random.Range(0f, 360f)) * UnityEngine.Random.Range(0f, ROAM_RANGE);
					if (IsWalkable(roamPosition)) {
						visualUnit_Stopped.SetActive(false);
						unitWalker.MoveToImmediate(roamPosition, null);
					}
				}
			}
			return;
		}

		Vector3 postPosition = homePosition;
		if (behaviourType == BehaviourType.FollowFollowable && squad != null) postPosition = squad.GetMoveTo();

		if (Vector3.Distance(GetPosition(), postPosition) > POST_RADIUS) {
			visualUnit_Stopped.SetActive(false);
			unitWalker.MoveToTestDistance(postPosition);
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Walk));
		} else if (IsStopped() || TryStopMoving()) {
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), GetUnitAnimType(UnitAnimType.Idle));
		} else {
			RelocateAroundHere();
		}
	}


	/*
	 * Stopping and relocating
	 * */
	protected bool IsStopped() {
		return visualUnit_Stopped.activeSelf && !unitWalker.IsMoving();
	}

	protected void StopMoving() {
		unitWalker.StopMoving();
		visualUnit_Stopped.SetActive(true);
	}

	/// <summary>
	/// Stops only where no other stopped unit stands within STOP_SPACING.
	/// </summary>
	protected bool TryStopMoving() {
		if (!IsSpotFree(GetPosition())) return false;
		StopMoving();
		return true;
	}

	private bool IsSpotFree(Vector3 pos) {
		foreach (List<Unit> unitList in new List<Unit>[] { enemyList, friendlyList }) {
			foreach (Unit unit in unitList) {
				if (unit == this || !unit.IsStopped()) continue;
				if (Vector3.Distance(pos, unit.GetPosition()) < STOP_SPACING) return false;
			}
		}
		return true;
	}

	private bool IsWalkable(Vector3 pos) {
		return AstarPath.active.astarData.gridGraph.IsWalkable(pos);
	}

	private static Vector3 RotateVector(Vector3 vec, float angle) {
		float rad = angle * Mathf.Deg2Rad;
		return new Vector3(vec.x * Mathf.Cos(rad) - vec.y * Mathf.Sin(rad), vec.x * Mathf.Sin(rad) + vec.y * Mathf.Cos(rad));
	}

	/// <summary>
	/// Walks to a free walkable spot near here and calls ArrivedAtForceMoveTo("RelocateAroundHere");
	/// with none free nearby, to a random spot close by.
	/// </summary>
	protected void RelocateAroundHere() {
		float startAngle = UnityEngine.Random.Range(0f, 360f);
		foreach (float distance in new float[] { 8f, 12f, 16f }) {
			for (int angle = 0; angle < 360; angle += 45) {
				Vector3 spot = GetPosition() + RotateVector(new Vector3(1, 0), startAngle + angle) * distance;
				if (IsWalkable(spot) && IsSpotFree(spot)) {
					ForceMoveTo(spot, "RelocateAroundHere");
					return;
				}
			}
		}
		ForceMoveTo(GetPosition() + RotateVector(new Vector3(1, 0), startAngle) * 16f, "RelocateAroundHere");
	}

	/// <summary>
	/// Tries each distance from target, and on each the angles (degrees) turned from the line from
	/// target to this unit; the first walkable spot where no other unit has stopped.
	/// </summary>
	protected bool TryRelocateAroundTarget(ITargetable target, float[] distList, int[] angleList, out Vector3 pos) {
		Vector3 dir = (GetPosition() - target.GetPosition()).normalized;
		if (dir == Vector3.zero) dir = new Vector3(1, 0);
		foreach (float distance in distList) {
			foreach (int angle in angleList) {
				Vector3 spot = target.GetPosition() + RotateVector(dir, angle) * distance;
				if (IsWalkable(spot) && IsSpotFree(spot)) {
					pos = spot;
					return true;
				}
			}
		}
		pos = GetPosition();
		return false;
	}

	/// <summary>
	/// Living units of one side within range of pos and inside the cone of angle degrees around dir.
	/// </summary>
	protected List<ITargetable> GetUnitsInsideFovArea(Vector3 pos, Vector3 dir, float angle, float range, bool isEnemy) {
		List<ITargetable> list = new List<ITargetable>();
		foreach (ITargetable unit in GetUnitsInsideAoeArea(pos, range, isEnemy)) {
			Vector3 toUnit = unit.GetPosition() - pos;
			if (toUnit == Vector3.zero || Vector3.Dot(toUnit.normalized, dir.normalized) >= Mathf.Cos(angle / 2f * Mathf.Deg2Rad)) {
				list.Add(unit);
			}
		}
		return list;
	}


	/*
	 * Visuals
	 * */
	/// <summary>
	/// One icon per health button in a row above the unit, the next one to press on the left.
	/// </summary>
	protected void SetupVisualHealthButtons() {
		MyUtils.DestroyChildren(healthButtonsContainer);
		healthButtonRendererList.Clear();
		for (int i = 0; i < healthButtons.Count; i++) {
			GameObject icon = new GameObject("HealthButton_" + i, typeof(SpriteRenderer));
			icon.layer = healthButtonsLayer;
			icon.transform.SetParent(healthButtonsContainer, false);
			icon.transform.localPosition = new Vector3((i - (healthButtons.Count - 1) / 2f) * 4f, 0);
			SpriteRenderer spriteRenderer = icon.GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = healthButtons[i] == Player.GamepadButton.All ? SpriteHolder.instance.keyboardEmptyKey : InputHandler.GetSprite(InputHandler.GetButtonAction(healthButtons[i]));
			spriteRenderer.sortingOrder = 10000;
			healthButtonRendererList.Add(spriteRenderer);
		}
	}

	protected void UpdateVisualHealthButtons() {
		SetupVisualHealthButtons();
	}

	protected void FlashWrongHealthButton() {
		SpriteRenderer front = healthButtonRendererList[0];
		front.color = new Color(1f, .2f, .2f);
		FunctionTimer.NewTimer(() => {
			if (front != null) front.color = Color.white;
		}, .2f);
	}

	protected void BodyFlashRed() {
		bodyMaterial.color = new Color(1f, .3f, .3f);
		FunctionTimer.NewTimer(() => {
			if (this != null) bodyMaterial.color = Color.white;
		}, .1f);
	}
}

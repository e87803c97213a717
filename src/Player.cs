using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// The player's knight in battle: walks with the stick, strikes the enemy in front with X and Y,
/// dashes with A, counters with B and opens the combo window. Correct hits fill the specials bars
/// that combos cost. A lethal hit starts a second chance once per battle; after a real death the
/// knight comes back at its start position.
/// </summary>
public class Player : MonoBehaviour, ITargetable {

	public enum GamepadButton {
		A,
		B,
		X,
		Y,
		All,
	}

	/// <summary>
	/// Names match GameState.ComboInfo and the Localization keys Combo_*.
	/// </summary>
	public enum Combo {
		Spike,
		Whirlwind,
		Healing,
		Inspire,
		Shield,
		Flurry,
		Earthshatter,
		Refresh,
		Bolt,
		SuperSelf,
		SuperSlash,
	}

	private const int HEALTH_MAX = 100;
	private const float SIZE = 5f;
	private const float MOVE_SPEED = 60f;
	/// <summary>A strike reaches targets whose edge is this close, inside a 120 degree cone.</summary>
	private const float ATTACK_REACH = 20f;
	private const float ATTACK_COOLDOWN = .1f;
	private const float DASH_DISTANCE = 40f;
	private const float DASH_TIME = .15f;
	private const float DASH_RECHARGE = 1.5f;
	private const float STUN_TIME = 1.5f;
	private const float RESPAWN_TIME = 10f;
	private const int SPECIALS_PER_BAR = 10;
	private const int SPECIALS_BARS_MAX = 5;

	public static Player instance;

	/// <summary>Combo_Shield prefab: root with Combo_Shield, child "Sprite" (BoxCollider2D, SpriteRenderer) on layer 14.</summary>
	public Transform pfCombo_Shield;

	private Material bodyMaterial;
	private UnitAnimation_Base unitAnimation;
	private Damage_Info damageInfo;
	private int health;
	private bool dead;
	private bool secondChanceUsed;
	private float respawnTimer;
	private int specials;
	private int attackerCount;
	private Vector3 moveVector;
	private Vector3 lastMoveDir;
	private float attackCooldown;
	private float dashCharge;
	private float dashTimer;
	private Vector3 dashDir;
	private float stunTimer;

	/// <summary>
	/// GameHandler calls this in its Awake, before the map places the knight.
	/// </summary>
	public void MyAwake() {
		instance = this;
		Transform body = transform.Find("Body");
		bodyMaterial = body.GetComponent<MeshRenderer>().material;
		bodyMaterial.mainTexture = GameState.playerInfo.skeleton.GetSkeletonSpriteSheet();
		body.GetComponent<UnitSkeleton>().Init(new Sprite_Tiles(), 1f);
		unitAnimation = GetComponent<UnitAnimation_Base>();
		// Player strikes only use the building damage (hits on units and knights are button presses).
		damageInfo = new Damage_Info(0, 0, 0, 0, 0, 2);
		health = HEALTH_MAX;
		dead = false;
		secondChanceUsed = false;
		specials = 0;
		moveVector = Vector3.zero;
		lastMoveDir = new Vector3(0, -1);
		dashCharge = DASH_RECHARGE;
		dashTimer = 0f;
		stunTimer = 0f;
	}

	private void Update() {
		if (dead) {
			respawnTimer -= Time.deltaTime;
			if (respawnTimer <= 0f) Respawn();
			return;
		}
		float deltaTime = GetDeltaTime();
		moveVector = Vector3.zero;
		if (attackCooldown > 0f) attackCooldown -= deltaTime;
		dashCharge += deltaTime * Combo_Refresh.GetDashRechargeModifier() * Combo_SuperSelf.GetDashRechargeModifier();

		if (dashTimer > 0f) {
			dashTimer -= deltaTime;
			moveVector = dashDir;
			MoveBy(dashDir * (DASH_DISTANCE / DASH_TIME) * deltaTime);
			return;
		}
		if (!GameHandler.activeControls || SecondChance.IsActive() || Combo_SuperSlash.IsActive()) return;

		if (Window_Combo.IsActive()) {
			// The buttons go to the combo window; the stick only aims its arrow.
			if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) Window_Combo.AddGamepadButton(GamepadButton.X);
			else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y)) Window_Combo.AddGamepadButton(GamepadButton.Y);
			else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash)) Window_Combo.AddGamepadButton(GamepadButton.A);
			else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) Window_Combo.AddGamepadButton(GamepadButton.B);
			else if (InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow)) Window_Combo.CancelCombo();
			unitAnimation.MovementDir(lastMoveDir, UnitAnimType.Idle);
			return;
		}

		if (stunTimer > 0f) {
			stunTimer -= deltaTime;
			unitAnimation.MovementDir(lastMoveDir, UnitAnimType.Idle);
			return;
		}

		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.ComboWindow)) {
			Window_Combo.Show();
			return;
		}
		// Strikes go where the stick points, else where the knight last faced.
		Vector3 inputDir = InputHandler.GetMovementVectorNormalized();
		if (inputDir != Vector3.zero) lastMoveDir = inputDir;
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Counter)) Counter();
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_X)) Attack(GamepadButton.X);
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Attack_Y)) Attack(GamepadButton.Y);
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Dash) && dashCharge >= DASH_RECHARGE) {
			Dash(lastMoveDir);
			return;
		}
		if (inputDir != Vector3.zero) {
			moveVector = inputDir;
			MoveBy(inputDir * MOVE_SPEED * deltaTime);
			unitAnimation.MovementDir(inputDir, UnitAnimType.Walk);
		} else {
			unitAnimation.MovementDir(lastMoveDir, UnitAnimType.Idle);
		}
	}

	/// <summary>
	/// While SuperSelf slows the world the knight keeps its own pace, on the SuperSelf clock.
	/// </summary>
	private float GetDeltaTime() {
		if (Combo_SuperSelf.IsActive()) return TimeScaleManager.GetDeltaTime(TimeScaleManager.TimeType.Combo_SuperSelfTimer);
		return Time.deltaTime;
	}

	/// <summary>
	/// Moves by offset, stopping 1 unit short of an obstacle.
	/// </summary>
	private void MoveBy(Vector3 offset) {
		float distance = offset.magnitude;
		if (distance <= 0f) return;
		Vector3 dir = offset / distance;
		RaycastHit2D hit = Physics2D.Raycast(GetPosition(), dir, distance + 1f, GameHandler.layerMaskObstacles);
		if (hit.collider != null) distance = Mathf.Max(0f, hit.distance - 1f);
		transform.position += dir * distance;
	}


	/*
	 * Actions
	 * */
	private void Dash(Vector3 dir) {
		dashCharge = 0f;
		dashDir = dir;
		dashTimer = DASH_TIME;
		unitAnimation.MovementDir(dir, UnitAnimType.Walk);
	}

	/// <summary>
	/// Counters the counterable attack in reach with the highest priority.
	/// </summary>
	private void Counter() {
		ICounterable best = null;
		foreach (ICounterable counterable in GameHandler.counterList) {
			if (!counterable.IsEnemy() || counterable.IsDead() || !counterable.CanBeCountered()) continue;
			if (Vector3.Distance(GetPosition(), counterable.GetPosition()) > counterable.GetMaxCounterDistance()) continue;
			if (best == null || counterable.GetCounterPriority() > best.GetCounterPriority()) best = counterable;
		}
		if (best != null) {
			best.GetCountered();
			AddSpecials(3);
		}
	}

	/// <summary>
	/// Strikes the nearest enemy in front: a unit or knight takes the button, a building the
	/// knight's building damage.
	/// </summary>
	private void Attack(GamepadButton gamepadButton) {
		if (attackCooldown > 0f) return;
		attackCooldown = ATTACK_COOLDOWN;
		ITargetable target = GetTargetInFront(ATTACK_REACH, 120f);
		if (target == null) {
			Sound_Manager.PlaySound(Sound.Minion_Sword, GetPosition());
			return;
		}
		lastMoveDir = (target.GetPosition() - GetPosition()).normalized;
		if (target is Building) {
			target.Damage(this, damageInfo);
			return;
		}
		// SuperSelf marks buttons "any" (All); the enemies take All only as a wildcard press, so pass it on.
		List<GamepadButton> buttons = target.GetHealthButtonList();
		if (buttons != null && buttons.Count > 0 && buttons[0] == GamepadButton.All) gamepadButton = GamepadButton.All;
		if (target.Damage(gamepadButton)) {
			AddSpecials(1);
			if (target.IsDead()) {
				AddSpecials(2);
				Combo_SuperSelf.AddKill(1);
			}
		}
	}

	/// <summary>
	/// Living enemy units and knights, and enemy buildings, that can be hit.
	/// </summary>
	private List<ITargetable> GetEnemyTargets(bool withBuildings) {
		List<ITargetable> list = new List<ITargetable>();
		foreach (Unit unit in Unit.enemyList) {
			if (!unit.IsDead()) list.Add(unit);
		}
		foreach (Hero hero in Hero.instanceList) {
			if (hero.IsEnemy() && hero.CanBeTargeted()) list.Add(hero);
		}
		if (withBuildings) {
			foreach (Building building in Building.instanceList) {
				if (!building.IsNeutral() && !building.IsDead() && building.IsEnemy()) list.Add(building);
			}
		}
		return list;
	}

	private ITargetable GetTargetInFront(float reach, float angle) {
		ITargetable closest = null;
		float closestDistance = float.MaxValue;
		foreach (ITargetable target in GetEnemyTargets(true)) {
			if (!IsInCone(target, reach, angle)) continue;
			float distance = Vector3.Distance(GetPosition(), target.GetPosition()) - target.GetSize();
			if (distance < closestDistance) {
				closest = target;
				closestDistance = distance;
			}
		}
		return closest;
	}

	private bool IsInCone(ITargetable target, float reach, float angle) {
		Vector3 toTarget = target.GetPosition() - GetPosition();
		if (toTarget.magnitude - target.GetSize() > reach) return false;
		if (toTarget == Vector3.zero) return true;
		return Vector3.Dot(toTarget.normalized, lastMoveDir) >= Mathf.Cos(angle / 2f * Mathf.Deg2Rad);
	}

	private List<ITargetable> GetEnemiesInRadius(float radius) {
		List<ITargetable> list = new List<ITargetable>();
		foreach (ITargetable target in GetEnemyTargets(false)) {
			if (Vector3.Distance(GetPosition(), target.GetPosition()) - target.GetSize() <= radius) list.Add(target);
		}
		return list;
	}

	private void AddSpecials(int amount) {
		specials = Mathf.Min(specials + amount, SPECIALS_PER_BAR * SPECIALS_BARS_MAX);
	}

	public int GetSpecialsBars() {
		return specials / SPECIALS_PER_BAR;
	}


	/*
	 * Combos
	 * */
	/// <summary>
	/// Runs for every matched combo, even one that is then refused; a short one buzzes.
	/// </summary>
	public bool TestEnoughComboBars(Combo combo) {
		bool enough = GetSpecialsBars() >= GameState.ComboInfo.GetComboBarCost(combo);
		if (!enough) {
			Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
			Debug.Log("Not enough bars for " + combo + ": " + GetSpecialsBars() + "/" + GameState.ComboInfo.GetComboBarCost(combo));
		}
		return enough;
	}

	public bool CanActivateCombo(Combo combo) {
		if (GetSpecialsBars() < GameState.ComboInfo.GetComboBarCost(combo)) return false;
		if (combo == Combo.SuperSlash && Combo_SuperSlash.IsActive()) return false;
		return true;
	}

	/// <summary>
	/// The combo window's fourth button: null when nothing matched or it was refused. Ends the
	/// window's slow motion, except SuperSlash's, which Combo_SuperSlash ends when it is done.
	/// </summary>
	public static void ComboCompleted(Combo? combo) {
		if (combo != Combo.SuperSlash) {
			TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);
		}
		if (combo == null) {
			Debug.Log("Combo failed");
			return;
		}
		instance.ActivateCombo((Combo)combo);
	}

	private void ActivateCombo(Combo combo) {
		Debug.Log("Combo: " + combo);
		Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.ComboUsed);
		specials -= GameState.ComboInfo.GetComboBarCost(combo) * SPECIALS_PER_BAR;
		float[] effects = GameState.comboInfo.GetEffect(combo) as float[];
		switch (combo) {
		case Combo.Spike:
			// [0] reach: strips every button of the enemy in front.
			ITargetable target = GetTargetInFront(effects[0], 120f);
			if (target != null && !(target is Building)) ComboHit(target, GetHealthButtonCount(target));
			break;
		case Combo.Whirlwind:
			// [0] radius, [1] hits on each enemy around.
			foreach (ITargetable single in GetEnemiesInRadius(effects[0])) ComboHit(single, (int)effects[1]);
			break;
		case Combo.Flurry:
			// [0] reach, [1] hits, [2] cone angle in front.
			foreach (ITargetable single in GetEnemiesInRadius(effects[0])) {
				if (IsInCone(single, effects[0], effects[2])) ComboHit(single, (int)effects[1]);
			}
			break;
		case Combo.Earthshatter:
			// [0] radius, [1] push: every enemy around is pushed away and stunned.
			foreach (ITargetable single in GetEnemiesInRadius(effects[0])) {
				single.Knockback(GetPosition(), effects[1]);
				single.GetStunned();
			}
			break;
		case Combo.Healing:
			// [0] health restored.
			health = Mathf.Min(HEALTH_MAX, health + (int)effects[0]);
			break;
		case Combo.Inspire:
			// [0] radius, [1] health restored to each friendly knight around.
			foreach (Hero hero in Hero.instanceList) {
				if (!hero.IsEnemy() && !hero.IsDead() && Vector3.Distance(GetPosition(), hero.GetPosition()) <= effects[0]) hero.Heal((int)effects[1]);
			}
			break;
		case Combo.Shield:
			Transform shield = Instantiate(pfCombo_Shield, transform);
			shield.localPosition = Vector3.zero;
			break;
		case Combo.Refresh:
			new Combo_Refresh(bodyMaterial);
			break;
		case Combo.Bolt:
			// The direction the combo window's arrow shows.
			new Combo_Bolt(InputHandler.GetMovementVectorNormalized());
			break;
		case Combo.SuperSelf:
			new Combo_SuperSelf(bodyMaterial);
			SetSuperSelfLayers(true);
			GameHandler.EffectsCamera_Enable(.3f);
			break;
		case Combo.SuperSlash:
			Combo_SuperSlash.Activate(GetPosition());
			break;
		}
		// Bolt and SuperSlash end later, in Combo_Bolt and Combo_SuperSlash.
		if (combo != Combo.Bolt && combo != Combo.SuperSlash) GameState_Stats.ComboOver();
	}

	private static int GetHealthButtonCount(ITargetable target) {
		List<GamepadButton> list = target.GetHealthButtonList();
		return list != null ? list.Count : 5;
	}

	/// <summary>
	/// Presses GamepadButton.All times times, stopping once the target is dead.
	/// </summary>
	private void ComboHit(ITargetable target, int times) {
		for (int i = 0; i < times && !target.IsDead(); i++) {
			target.Damage(GamepadButton.All);
		}
		if (target.IsDead()) {
			GameState_Stats.AddStats(GameState_Stats.Type.ComboKills);
			Combo_SuperSelf.AddKill(1);
		}
	}

	/// <summary>
	/// SuperSelf shows the knight and the living enemies on the effects camera, enemies left with at
	/// most 2 buttons of any kind (GameHandler.SpawnUnit does the same to enemies spawned during it).
	/// </summary>
	private void SetSuperSelfLayers(bool set) {
		transform.Find("Body").gameObject.layer = set ? 13 : 0;
		foreach (Unit unit in Unit.enemyList) {
			if (unit.IsDead()) continue;
			if (set) {
				((Enemy)unit).SetHealthButtonsAsAny(true);
				((Enemy)unit).SetHealthButtonsToNMaximum(2);
			}
			unit.ChangeLayerToEffectsCamera(set);
			unit.ChangeHealthButtonsLayerToEffectsCamera(set);
		}
	}

	public void Combo_SuperSelf_End() {
		SetSuperSelfLayers(false);
		GameHandler.EffectsCamera_Disable(.3f);
	}


	/*
	 * Taking damage, second chance, death
	 * */
	public void Damage(ITargetable attacker, Damage_Info damageInfo) {
		TakeDamage(damageInfo.player, attacker.GetPosition());
	}

	public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
		TakeDamage(damageInfo.player, attackerObject.GetPosition());
	}

	/// <summary>
	/// The knight has no health buttons to press.
	/// </summary>
	public bool Damage(GamepadButton gamepadButton) {
		return false;
	}

	/// <summary>
	/// Dashing dodges every hit.
	/// </summary>
	private void TakeDamage(int amount, Vector3 from) {
		if (!CanBeTargeted() || dashTimer > 0f) return;
		health -= amount;
		GameState_Stats.PlayerDamaged();
		Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - from);
		if (health > 0) return;
		health = 0;
		if (Window_Combo.IsActive()) Window_Combo.CancelCombo(true);
		if (!secondChanceUsed) {
			secondChanceUsed = true;
			new SecondChance();
		} else {
			Die();
		}
	}

	public void SecondChance_ButtonCorrect(bool perfect) {
		Sound_Manager.PlaySound(perfect ? Sound.Sword_Kill : Sound.Sword_Hit, GetPosition());
	}

	public void SecondChance_Completed() {
		Debug.Log("Player second chance won");
		health = HEALTH_MAX / 2;
	}

	public void SecondChance_Failed() {
		Die();
	}

	private void Die() {
		Debug.Log("Player died");
		dead = true;
		respawnTimer = RESPAWN_TIME;
		dashTimer = 0f;
		stunTimer = 0f;
		transform.Find("Body").gameObject.SetActive(false);
	}

	private void Respawn() {
		Debug.Log("Player respawned");
		transform.position = GameHandler.overmapNode.IsAttacking() ? GameHandler.overmapNode.playerStartPosition_Attack : GameHandler.overmapNode.playerStartPosition_Defend;
		health = HEALTH_MAX;
		dead = false;
		transform.Find("Body").gameObject.SetActive(true);
	}

	public void GetStunned() {
		if (!CanBeTargeted()) return;
		Debug.Log("Player stunned");
		stunTimer = STUN_TIME;
		if (Window_Combo.IsActive()) Window_Combo.CancelCombo(true);
	}

	public void Knockback(Vector3 from, float amount) {
		MoveBy((GetPosition() - from).normalized * amount);
	}


	/*
	 * ITargetable
	 * */
	public Vector3 GetPosition() {
		return transform.position;
	}

	public float GetSize() {
		return SIZE;
	}

	public Transform GetTransform() {
		return transform;
	}

	public bool IsDead() {
		return dead;
	}

	public bool IsEnemy() {
		return false;
	}

	/// <summary>
	/// Not while dead or playing the second chance.
	/// </summary>
	public bool CanBeTargeted() {
		return !dead && !SecondChance.IsActive();
	}

	public void AddAttacker() {
		attackerCount++;
	}

	public void RemAttacker() {
		attackerCount--;
	}

	public List<GamepadButton> GetHealthButtonList() {
		return null;
	}

	/// <summary>
	/// The stick direction while walking or dashing, zero when still.
	/// </summary>
	public Vector3 GetMoveVector() {
		return moveVector;
	}

	/// <summary>
	/// During SuperSelf the knight outruns the slowed world by the time scale.
	/// </summary>
	public float GetMoveSpeed() {
		if (Combo_SuperSelf.IsActive() && Time.timeScale > 0f) return MOVE_SPEED / Time.timeScale;
		return MOVE_SPEED;
	}
}

using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// A knight fighting in a battle (GameScene), run by the game: it chases and strikes the nearest
/// foe within reach and uses its skills (Hero_Action); with no foe an enemy knight marches on the
/// nearest capture point it does not hold, a friendly one goes where its squad is sent (or follows
/// the player). The player beats it by pressing its row of buttons, each full row taking
/// healthAmountPerCombo health, while its guard blocks presses from the side it faces. A dead
/// knight comes back at its spawn position after its respawn time.
/// </summary>
public class Hero : MonoBehaviour, ITargetable {

	private const float SIZE = 6f;
	private const float TARGET_RANGE = 150f;
	/// <summary>A target further than this is given up.</summary>
	private const float CHASE_RANGE = 250f;
	/// <summary>Strikes reach targets whose edge is this close.</summary>
	private const float ATTACK_RANGE = 15f;
	private const float ATTACK_WINDUP = .5f;
	private const float ATTACK_COOLDOWN = 1f;
	/// <summary>Seconds between tries to use a skill while fighting.</summary>
	private const float SKILL_TIME = 2f;
	private const float STUN_TIME = 2f;
	private const float POST_RADIUS = 30f;
	private const int EXPERIENCE_PER_KILL = 5;

	public static List<Hero> instanceList;

	public static void Init_Static() {
		instanceList = new List<Hero>();
	}

	public static bool AreAllHeroesDead(bool isEnemy) {
		foreach (Hero hero in instanceList) {
			if (hero.IsEnemy() == isEnemy && !hero.IsDead()) return false;
		}
		return true;
	}

	public Hero_Info heroInfo;

	private Vector3 spawnPosition;
	private Squad playerSquad;
	private Squad followerSquad;
	private UnitWalker unitWalker;
	private UnitAnimation_Hero unitAnimation;
	private Material bodyMaterial;
	private Transform healthButtonsContainer;
	private int healthButtonsLayer;
	private List<Player.GamepadButton> healthButtons;
	private int health;
	private bool dead;
	private bool inIntro;
	private float respawnTimer;
	private ITargetable target;
	private float attackWindup;
	private float attackCooldown;
	private float skillTimer;
	private float stunTimer;
	private Hero_Action activeAction;
	private List<Hero_Action> passiveActionList;
	private Vector3 guardDir;
	private float guardTimer;
	private int attackerCount;

	private void Awake() {
		instanceList.Add(this);
		unitWalker = gameObject.AddComponent<UnitWalker>();
		unitAnimation = GetComponent<UnitAnimation_Hero>();
		bodyMaterial = transform.Find("Body").GetComponent<MeshRenderer>().material;
		healthButtonsContainer = new GameObject("HealthButtons").transform;
		healthButtonsContainer.SetParent(transform, false);
		healthButtonsContainer.localPosition = new Vector3(0, 12f);
		healthButtons = new List<Player.GamepadButton>();
		passiveActionList = new List<Hero_Action>();
		guardDir = new Vector3(0, -1);
	}


	/*
	 * Setup (GameHandler.SpawnHero)
	 * */
	public void SetSpawnPosition(Vector3 spawnPosition) {
		this.spawnPosition = spawnPosition;
	}

	public void SetOvermapHero(Overmap_Hero overmapHero) {
		SetHeroInfo(overmapHero.heroInfo);
	}

	public void SetHeroInfo(Hero_Info heroInfo) {
		this.heroInfo = heroInfo;
		gameObject.name = "Hero_" + heroInfo.GetName();
		bodyMaterial.mainTexture = heroInfo.GetSkeletonSpriteSheet();
		transform.Find("Body").GetComponent<UnitSkeleton>().Init(new Sprite_Tiles(), 1f);
		unitWalker.SetSpeed(heroInfo.speed);
		health = heroInfo.health;
		passiveActionList = heroInfo.GetPassiveHeroActionList(this);
		NewHealthButtons();
	}

	/// <summary>
	/// The player's knights' squad: a friendly knight with no foe goes where it is sent.
	/// </summary>
	public void SetPlayerSquad(Squad playerSquad) {
		this.playerSquad = playerSquad;
	}

	/// <summary>
	/// The squad that follows this knight: its rally point is kept on the knight.
	/// </summary>
	public void SetFollowerSquad(Squad followerSquad) {
		this.followerSquad = followerSquad;
	}


	/*
	 * Battle
	 * */
	private void Update() {
		if (dead) {
			respawnTimer -= Time.deltaTime;
			Window_HeroInfoList.UpdateHeroDead(heroInfo, respawnTimer, heroInfo.respawnTimer);
			if (respawnTimer <= 0f) Respawn();
			return;
		}
		if (inIntro) return;

		foreach (Hero_Action passiveAction in passiveActionList) passiveAction.UpdatePassive(Time.deltaTime);
		if (followerSquad != null) followerSquad.SetMoveTo(GetPosition());
		UpdateGuard();

		if (stunTimer > 0f) {
			stunTimer -= Time.deltaTime;
			return;
		}
		if (activeAction != null) {
			if (activeAction.Update(Time.deltaTime)) activeAction = null;
			return;
		}

		if (target != null && (target.IsDead() || !target.CanBeTargeted() || Vector3.Distance(GetPosition(), target.GetPosition()) - target.GetSize() > CHASE_RANGE)) {
			target.RemAttacker();
			target = null;
			attackWindup = 0f;
		}
		if (target == null) target = FindTarget();
		if (target == null) {
			MoveWithoutTarget();
			return;
		}

		skillTimer -= Time.deltaTime;
		if (skillTimer <= 0f) {
			skillTimer = SKILL_TIME;
			if (HasUsableSkill()) {
				unitWalker.StopMoving();
				activeAction = heroInfo.SpawnHeroAction(this, unitAnimation, target);
				if (activeAction != null) return;
			}
		}
		Fight();
	}

	/// <summary>
	/// Walks up to the target and strikes it after a wind-up, if it is still in reach then.
	/// </summary>
	private void Fight() {
		Vector3 toTarget = target.GetPosition() - GetPosition();
		float distance = toTarget.magnitude - target.GetSize();
		if (attackCooldown > 0f) attackCooldown -= Time.deltaTime;
		if (attackWindup > 0f) {
			attackWindup -= Time.deltaTime;
			if (attackWindup <= 0f) {
				attackCooldown = ATTACK_COOLDOWN;
				if (distance <= ATTACK_RANGE + 5f) target.Damage(this, heroInfo.damageInfo);
			}
			return;
		}
		if (distance <= ATTACK_RANGE) {
			unitWalker.StopMoving();
			unitAnimation.MovementDir(toTarget.normalized, UnitAnimType.Idle);
			if (attackCooldown <= 0f) attackWindup = ATTACK_WINDUP;
		} else {
			unitWalker.MoveToTestDistance(target.GetPosition());
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
		}
	}

	private void MoveWithoutTarget() {
		Vector3 destination = GetDestination();
		if (Vector3.Distance(GetPosition(), destination) > POST_RADIUS) {
			unitWalker.MoveToTestDistance(destination);
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Walk);
		} else {
			unitWalker.StopMoving();
			unitAnimation.MovementDir(unitWalker.GetLastMoveDir(), UnitAnimType.Idle);
		}
	}

	/// <summary>
	/// Enemy knights: the nearest capture point their side does not hold, else the other side's
	/// headquarters when attacking or their spawn position when defending. Friendly knights: their
	/// squad's rally point, or the player.
	/// </summary>
	private Vector3 GetDestination() {
		if (!IsEnemy()) {
			return playerSquad != null ? playerSquad.GetMoveTo() : Player.instance.GetPosition();
		}
		CapturePoint closest = null;
		foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
			if (capturePoint.IsEnemy() == IsEnemy()) continue;
			if (closest == null || Vector3.Distance(GetPosition(), capturePoint.pos) < Vector3.Distance(GetPosition(), closest.pos)) closest = capturePoint;
		}
		if (closest != null) return closest.pos;
		if (GameHandler.overmapNode.IsAttacking(IsEnemy())) return Headquarters.GetHeadquarters(!IsEnemy()).GetPosition();
		return spawnPosition;
	}

	private bool HasUsableSkill() {
		foreach (Hero_ActionInfo actionInfo in heroInfo.actionInfoList) {
			if (!actionInfo.IsPassive() && actionInfo.CanUse()) return true;
		}
		return false;
	}

	public bool HasPassive(Hero_ActionInfo.Type type) {
		foreach (Hero_Action passiveAction in passiveActionList) {
			if (passiveAction.actionInfo.type == type) return true;
		}
		return false;
	}

	/// <summary>
	/// The nearest foe within TARGET_RANGE, counted as attacked by this knight.
	/// </summary>
	private ITargetable FindTarget() {
		ITargetable closest = null;
		float closestDistance = TARGET_RANGE;
		foreach (ITargetable candidate in GetFoes()) {
			float distance = Vector3.Distance(GetPosition(), candidate.GetPosition()) - candidate.GetSize();
			if (distance < closestDistance) {
				closest = candidate;
				closestDistance = distance;
			}
		}
		if (closest != null) closest.AddAttacker();
		return closest;
	}

	/// <summary>
	/// Everything of the other side that can be hit: units, knights, the player, buildings.
	/// </summary>
	private List<ITargetable> GetFoes() {
		List<ITargetable> list = new List<ITargetable>();
		foreach (Unit unit in IsEnemy() ? Unit.friendlyList : Unit.enemyList) {
			if (!unit.IsDead()) list.Add(unit);
		}
		foreach (Hero hero in instanceList) {
			if (hero.IsEnemy() != IsEnemy() && hero.CanBeTargeted()) list.Add(hero);
		}
		if (IsEnemy() && Player.instance.CanBeTargeted()) list.Add(Player.instance);
		foreach (Building building in Building.instanceList) {
			if (!building.IsNeutral() && !building.IsDead() && building.IsEnemy() != IsEnemy()) list.Add(building);
		}
		return list;
	}

	/// <summary>
	/// Foes (buildings aside) whose edge is within radius of pos; for the skills.
	/// </summary>
	public List<ITargetable> GetFoesInRadius(Vector3 pos, float radius) {
		List<ITargetable> list = new List<ITargetable>();
		foreach (ITargetable foe in GetFoes()) {
			if (foe is Building) continue;
			if (Vector3.Distance(pos, foe.GetPosition()) - foe.GetSize() <= radius) list.Add(foe);
		}
		return list;
	}

	/// <summary>
	/// Moves by offset, stopping 1 unit short of an obstacle.
	/// </summary>
	public void MoveBy(Vector3 offset) {
		float distance = offset.magnitude;
		if (distance <= 0f) return;
		Vector3 dir = offset / distance;
		RaycastHit2D hit = Physics2D.Raycast(GetPosition(), dir, distance + 1f, GameHandler.layerMaskObstacles);
		if (hit.collider != null) distance = Mathf.Max(0f, hit.distance - 1f);
		transform.position += dir * distance;
	}

	public void StopMoving() {
		unitWalker.StopMoving();
	}

	public void CancelActiveHeroAction() {
		activeAction = null;
		attackWindup = 0f;
	}

	/// <summary>
	/// A unit this knight struck down: it gains experience.
	/// </summary>
	public void AddKill() {
		heroInfo.AddExperience(EXPERIENCE_PER_KILL);
	}

	public void Heal(int amount) {
		health = Mathf.Min(heroInfo.health, health + amount);
	}


	/*
	 * Guard and health buttons
	 * */
	/// <summary>
	/// Every invulnAngleRefreshTimer seconds the guard turns to the player, give or take
	/// invulnAngleRandomRange degrees.
	/// </summary>
	private void UpdateGuard() {
		guardTimer -= Time.deltaTime;
		if (guardTimer > 0f) return;
		guardTimer = heroInfo.invulnAngleRefreshTimer;
		Vector3 toPlayer = Player.instance.GetPosition() - GetPosition();
		if (toPlayer == Vector3.zero) return;
		float angle = UnityEngine.Random.Range(-(float)heroInfo.invulnAngleRandomRange, heroInfo.invulnAngleRandomRange);
		guardDir = Quaternion.Euler(0, 0, angle) * toPlayer.normalized;
	}

	/// <summary>
	/// Presses from inside the invulnAngle cone around the guard are blocked.
	/// </summary>
	private bool IsGuarded() {
		Vector3 toPlayer = Player.instance.GetPosition() - GetPosition();
		if (toPlayer == Vector3.zero) return false;
		return Vector3.Dot(toPlayer.normalized, guardDir) >= Mathf.Cos(heroInfo.invulnAngle / 2f * Mathf.Deg2Rad);
	}

	/// <summary>
	/// A row of heroHealthSize attack buttons: X and Y in turn, or at random with
	/// Passive_UnitRandomHealthButtons.
	/// </summary>
	private void NewHealthButtons() {
		bool random = HasPassive(Hero_ActionInfo.Type.Passive_UnitRandomHealthButtons);
		healthButtons.Clear();
		for (int i = 0; i < heroInfo.heroHealthSize; i++) {
			bool x = random ? UnityEngine.Random.Range(0, 2) == 0 : i % 2 == 0;
			healthButtons.Add(x ? Player.GamepadButton.X : Player.GamepadButton.Y);
		}
		UpdateVisualHealthButtons();
	}

	private void UpdateVisualHealthButtons() {
		MyUtils.DestroyChildren(healthButtonsContainer);
		for (int i = 0; i < healthButtons.Count; i++) {
			GameObject icon = new GameObject("HealthButton_" + i, typeof(SpriteRenderer));
			icon.layer = healthButtonsLayer;
			icon.transform.SetParent(healthButtonsContainer, false);
			icon.transform.localPosition = new Vector3((i - (healthButtons.Count - 1) / 2f) * 4f, 0);
			SpriteRenderer spriteRenderer = icon.GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = healthButtons[i] == Player.GamepadButton.All ? SpriteHolder.instance.keyboardEmptyKey : InputHandler.GetSprite(InputHandler.GetButtonAction(healthButtons[i]));
			spriteRenderer.sortingOrder = 10000;
		}
	}

	public void SetHealthButtonsVisible(bool visible) {
		healthButtonsContainer.gameObject.SetActive(visible && !dead);
	}

	public void ChangeLayerToEffectsCamera(bool set) {
		transform.Find("Body").gameObject.layer = set ? 13 : 0;
		healthButtonsLayer = set ? 13 : 0;
		foreach (Transform icon in healthButtonsContainer) icon.gameObject.layer = healthButtonsLayer;
	}

	public void PlayAnimHeroIntro() {
		inIntro = true;
		unitWalker.StopMoving();
		unitAnimation.PlayAnim(UnitAnimType.Hero_Intro);
		Window_CinematicBars.Show(.3f, Window_CinematicBars.State.Show);
	}

	public void StopAnimHeroIntro() {
		inIntro = false;
		unitAnimation.PlayAnim(UnitAnimType.Idle);
		Window_CinematicBars.Show(.3f, Window_CinematicBars.State.Hide);
	}


	/*
	 * Damage and death
	 * */
	/// <summary>
	/// A player press: the front button (All matches any) takes it off; a full row takes
	/// healthAmountPerCombo health. A wrong or guarded press buzzes; with
	/// Passive_RiposteWrongButton a wrong one strikes the player back.
	/// </summary>
	public bool Damage(Player.GamepadButton gamepadButton) {
		if (!CanBeTargeted()) return false;
		if (gamepadButton != Player.GamepadButton.All && IsGuarded()) {
			Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
			return false;
		}
		if (healthButtons[0] != gamepadButton && gamepadButton != Player.GamepadButton.All) {
			Sound_Manager.PlaySound(Sound.Sword_Wrong, GetPosition());
			if (HasPassive(Hero_ActionInfo.Type.Passive_RiposteWrongButton)) Player.instance.Damage(this, heroInfo.damageInfo);
			return false;
		}
		healthButtons.RemoveAt(0);
		Sound_Manager.PlaySound(Sound.Sword_Hit, GetPosition());
		Blood_Handler.SpawnBlood(GetPosition(), GetPosition() - Player.instance.GetPosition());
		if (healthButtons.Count == 0) {
			TakeDamage(heroInfo.healthAmountPerCombo);
			if (!dead) NewHealthButtons();
		} else {
			UpdateVisualHealthButtons();
		}
		return true;
	}

	public void Damage(ITargetable attacker, Damage_Info damageInfo) {
		TakeDamage(damageInfo.hero);
	}

	public void Damage(ITargetableObject attackerObject, Damage_Info damageInfo) {
		Damage(attackerObject, damageInfo.hero);
	}

	/// <summary>
	/// Projectiles; Passive_ArrowDeflect turns them away.
	/// </summary>
	public void Damage(ITargetableObject attackerObject, int amount) {
		if (HasPassive(Hero_ActionInfo.Type.Passive_ArrowDeflect)) {
			Sound_Manager.PlaySound(Sound.Arrow_Deflect, GetPosition());
			return;
		}
		TakeDamage(amount);
	}

	private void TakeDamage(int amount) {
		if (dead) return;
		health -= amount;
		if (health <= 0) {
			Die();
			return;
		}
		bodyMaterial.color = new Color(1f, .3f, .3f);
		FunctionTimer.NewTimer(() => {
			if (this != null) bodyMaterial.color = Color.white;
		}, .1f);
	}

	private void Die() {
		Debug.Log("Knight died: " + heroInfo.GetName());
		dead = true;
		CancelActiveHeroAction();
		unitWalker.StopMoving();
		if (target != null) target.RemAttacker();
		target = null;
		stunTimer = 0f;
		respawnTimer = heroInfo.respawnTimer;
		transform.Find("Body").gameObject.SetActive(false);
		healthButtonsContainer.gameObject.SetActive(false);
		Sound_Manager.PlaySound(Sound.Sword_Kill, GetPosition());
		Event_Speaker.Broadcast(Event_Trigger.Hero_Died, this);
	}

	private void Respawn() {
		Debug.Log("Knight respawned: " + heroInfo.GetName());
		dead = false;
		transform.position = spawnPosition;
		health = heroInfo.health;
		attackCooldown = 0f;
		NewHealthButtons();
		transform.Find("Body").gameObject.SetActive(true);
		healthButtonsContainer.gameObject.SetActive(true);
	}

	public void GetStunned() {
		if (dead) return;
		CancelActiveHeroAction();
		unitWalker.StopMoving();
		stunTimer = STUN_TIME;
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
		return heroInfo.IsEnemy();
	}

	public bool CanBeTargeted() {
		return !dead;
	}

	public void AddAttacker() {
		attackerCount++;
	}

	public void RemAttacker() {
		attackerCount--;
	}

	public List<Player.GamepadButton> GetHealthButtonList() {
		return healthButtons;
	}

	public Vector3 GetMoveVector() {
		return unitWalker.IsMoving() ? unitWalker.GetLastMoveDir() : Vector3.zero;
	}

	public float GetMoveSpeed() {
		return unitWalker.GetSpeed();
	}
}

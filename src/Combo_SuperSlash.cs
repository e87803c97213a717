using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The SuperSlash combo: every living enemy unit around the knight freezes, then they are cut
/// down one after another while the combo window's slow motion lasts. The slashes run on real
/// time; when the last one falls the slow motion ends.
/// </summary>
public static class Combo_SuperSlash {

	/// <summary>Seconds of real time between two slashes.</summary>
	private const float SLASH_INTERVAL = .08f;

	private static List<Unit> targetList;
	private static float slashTimer;

	public static bool IsActive() {
		return targetList != null;
	}

	/// <summary>
	/// Effects: [0] radius around center, [1] most targets.
	/// </summary>
	public static void Activate(Vector3 center) {
		float[] effects = GameState.comboInfo.GetEffect(Player.Combo.SuperSlash) as float[];
		targetList = new List<Unit>();
		foreach (Unit unit in Unit.enemyList) {
			if (targetList.Count >= (int)effects[1]) break;
			if (unit.IsDead() || Vector3.Distance(center, unit.GetPosition()) > effects[0]) continue;
			((Enemy)unit).PrepareToDieFromCombo();
			targetList.Add(unit);
		}
		slashTimer = SLASH_INTERVAL;
		GameHandler.EffectsCamera_Enable(.2f);
	}

	public static void Update_Static() {
		if (targetList == null) return;
		slashTimer -= Time.unscaledDeltaTime;
		if (slashTimer > 0f) return;
		slashTimer = SLASH_INTERVAL;

		// A unit destroyed meanwhile (or by a scene change) compares equal to null and is skipped.
		while (targetList.Count > 0 && (targetList[0] == null || targetList[0].IsDead())) targetList.RemoveAt(0);
		if (targetList.Count > 0) {
			Unit unit = targetList[0];
			targetList.RemoveAt(0);
			// One press per button left, as Combo_Bolt does.
			int presses = unit.GetHealthButtonList() != null ? unit.GetHealthButtonList().Count : 5;
			for (int i = 0; i < presses && !unit.IsDead(); i++) unit.Damage(Player.GamepadButton.All);
			GameState_Stats.AddStats(GameState_Stats.Type.ComboKills);
			Combo_SuperSelf.AddKill(1);
		}
		if (targetList.Count == 0) End();
	}

	private static void End() {
		targetList = null;
		GameState_Stats.ComboOver();
		TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Combo_Slowdown);
		Sound_Manager.PlaySound(myNameSpace.Sound.BulletTime_Out, Player.instance.GetPosition());
		GameHandler.EffectsCamera_Disable(.2f);
	}
}

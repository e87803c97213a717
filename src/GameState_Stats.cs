using System.Collections.Generic;

/// <summary>
/// Counts what happened in the running campaign.
/// </summary>
public static class GameState_Stats {

	public enum Type {
		Manual_Kill,
		ComboKills,
		BattleWon,
		BattleLost,
		RegionTaken,
		VillageRaided,
		VillageDefended,
		OutpostRaided,
		OutpostDefended,
		CastleRaided,
		CastleDefended,
		ConvoyRaided,
		ConvoyDefended,
	}

	private static Dictionary<Type, int> statsDic;
	// Battles won and lost in each environment.
	private static Dictionary<OvermapNode.Environment, int> environmentWonDic;
	private static Dictionary<OvermapNode.Environment, int> environmentLostDic;
	// Kills of the running battle, for the leaderboard.
	private static int battleKills;
	// Kills since the player last took damage, the most of them in the running battle, and the running combo's kills.
	private static int noDamageKills;
	private static int noDamageKillsMost;
	private static int comboKills;

	public static void Init() {
		statsDic = new Dictionary<Type, int>();
		environmentWonDic = new Dictionary<OvermapNode.Environment, int>();
		environmentLostDic = new Dictionary<OvermapNode.Environment, int>();
		battleKills = 0;
	}

	/// <summary>
	/// Kills, wins, losses and regions taken also go to the Steam stats. Manual_Kill comes for every
	/// kill by the player, a combo's too; ComboKills counts that kill again for the running combo only.
	/// </summary>
	public static void AddStats(Type type) {
		int amount;
		statsDic.TryGetValue(type, out amount);
		statsDic[type] = amount + 1;
		switch (type) {
		case Type.Manual_Kill:
			battleKills++;
			noDamageKills++;
			if (noDamageKills > noDamageKillsMost) noDamageKillsMost = noDamageKills;
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.UnitKilled);
			break;
		case Type.ComboKills:
			comboKills++;
			break;
		case Type.BattleWon:
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.BattleWon);
			break;
		case Type.BattleLost:
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.BattleLost);
			break;
		case Type.RegionTaken:
			Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.RegionTaken);
			break;
		}
	}

	public static void AddStatsEnvironment(OvermapNode.Environment environment, bool won) {
		Dictionary<OvermapNode.Environment, int> dic = won ? environmentWonDic : environmentLostDic;
		int amount;
		dic.TryGetValue(environment, out amount);
		dic[environment] = amount + 1;
	}

	public static void PlayerDamaged() {
		noDamageKills = 0;
	}

	/// <summary>
	/// The combo's kills go to the leaderboard; the next combo counts from zero.
	/// </summary>
	public static void ComboOver() {
		Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.MostKillsSingleCombo, comboKills);
		comboKills = 0;
	}

	/// <summary>
	/// The battle's kills, and the most of them without taking damage, go to the leaderboards; the
	/// next battle counts from zero.
	/// </summary>
	public static void BattleOver() {
		Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.MostKillsSingleBattle, battleKills);
		Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.MostKillsWithoutTakingDamage, noDamageKillsMost);
		battleKills = 0;
		noDamageKills = 0;
		noDamageKillsMost = 0;
	}
}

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

	public static void Init() {
		statsDic = new Dictionary<Type, int>();
	}
}

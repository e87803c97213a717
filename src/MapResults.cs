using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The outcome of one battle: the winner, the gold scavenged (loot plus GOLD_PER_KILL for each of the
/// player's kills), the experience earned and the survivors. ShowResults ends the battle.
/// </summary>
public static class MapResults {

	public enum Type {
		PlayerKill,
	}

	private const int GOLD_PER_KILL = 2;
	private const int EXPERIENCE_PER_KILL = 5;
	private const int EXPERIENCE_WIN = 100;
	private const int EXPERIENCE_LOSS = 25;

	public static bool friendlyWin;

	private static bool mapOver;
	private static int playerKills;
	private static int goldScavenged;
	private static int experience;
	private static int friendlySurvivors;
	private static int enemySurvivors;
	private static List<Overmap_Hero> overmapHeroList;

	public static void Init() {
		friendlyWin = false;
		mapOver = false;
		playerKills = 0;
		goldScavenged = 0;
		experience = 0;
		friendlySurvivors = 0;
		enemySurvivors = 0;
		overmapHeroList = new List<Overmap_Hero>();
	}

	public static void Trigger(Type type) {
		switch (type) {
		case Type.PlayerKill:
			playerKills++;
			break;
		}
	}

	public static bool IsMapOver() {
		return mapOver;
	}

	public static void AddOvermapHero(Overmap_Hero overmapHero) {
		overmapHeroList.Add(overmapHero);
	}

	public static void SetupLivingAmounts(int friendlyAmount, int enemyAmount) {
		friendlySurvivors = friendlyAmount;
		enemySurvivors = enemyAmount;
	}

	/// <summary>
	/// Loot the caller has already given to the player.
	/// </summary>
	public static void AddGoldScavengedAmount(int amount) {
		goldScavenged += amount;
	}

	public static void CalculateGoldScavengedPerKill() {
		int amount = playerKills * GOLD_PER_KILL;
		GameState.AddGold(amount);
		goldScavenged += amount;
	}

	/// <summary>
	/// The player and every friendly knight earn the same experience.
	/// </summary>
	public static void CalculatePlayerExperience() {
		experience = playerKills * EXPERIENCE_PER_KILL + (friendlyWin ? EXPERIENCE_WIN : EXPERIENCE_LOSS);
		GameState.playerInfo.AddExperience(experience);
		Hero_Info.AddExperienceToFriendlyHeroes(experience);
	}

	public static void ShowResults() {
		mapOver = true;
		Debug.Log("MapResults: battle over after " + Clock.GetSeconds() + " s, " + playerKills + " kills by the player");
		Window_MapResults.Show(friendlyWin, goldScavenged, experience, friendlySurvivors, enemySurvivors);
	}
}

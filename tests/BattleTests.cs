using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Battles entered from the overmap: an enemy village up and to the left of the start, and a roamer
/// of 10 soldiers waiting at a roam point up and to the right.
/// </summary>
public class BattleTests {

	private const string NewCampaign = "frames 5\npress Space\npress Space\nframes 2\npress Space\nframes 3\n";
	// Attack, wait for the scene, close the controls tutorial.
	private const string Attack = "press Space\nframes 1\npress Space\nframes 60\npress Space\n";
	private const string AttackVillage = NewCampaign + "hold UpArrow 60\nhold LeftArrow 70\n" + Attack;
	private const string AttackRoamer = NewCampaign + "hold RightArrow 150\nhold UpArrow 120\nhold F 30\n" + Attack;

	[Fact]
	public void AVillageBattleIsBuiltAndItsHeadquartersSpawnTheArmies() {
		// The squads follow the knight into the village; the counts go down as the headquarters send soldiers out.
		string output = GameRun.Run(AttackVillage + "screen\nhold RightArrow 300\nframes 900\nscreen\n", GameRun.NewDataFolder());
		Assert.Contains("Loading OvermapNode: Village, Village_1, True, (714.0, 84.0)", output);
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("Window_Info/Reinforcements_Friendly [Text] REINFORCEMENTS: 25", screens[0]);
		Assert.Contains("Window_Info/Reinforcements_Enemy [Text] ENEMY REINFORCEMENTS: 24", screens[0]);
		Assert.Contains("Window_Info/Reinforcements_Friendly [Text] REINFORCEMENTS: 0", screens[1]);
		Assert.Contains("Window_Info/Reinforcements_Enemy [Text] ENEMY REINFORCEMENTS: 0", screens[1]);
	}

	[Fact]
	public void AWonWildernessBattleShowsItsResultsTheSurvivorsGoBackAndItsStatsCountOn() {
		// The knight leads and never strikes: the friendly squads meet the roamer's minions, archers and shielders.
		string gameData = GameRun.NewDataFolder();
		string script = AttackRoamer + "hold RightArrow 110\nframes 2890\nscreen\npress Space\nframes 5\npress Backspace\nframes 1\nscreen\n";
		string output = GameRun.Run(script, gameData);
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("Loading OvermapNode: Wilderness, Wilderness_1, True", output);
		Assert.Contains("Player won Wilderness", output);
		Assert.Matches(@"battle over after \d+ s, 0 kills by the player", output);
		Match casualties = Regex.Match(output, @"Casualties: friendlies (\d+), enemies (\d+)");
		Assert.True(casualties.Success);
		Assert.True(int.Parse(casualties.Groups[1].Value) > 0 && int.Parse(casualties.Groups[2].Value) > 0, casualties.Value);
		Assert.Contains("Window_MapResults/Title [Text] VICTORY", screens[0]);
		Assert.Contains("Window_MapResults/Experience [Text] EXPERIENCE: 100", screens[0]);
		Assert.Contains("Window_MapResults/Survivors [Text] SURVIVORS: 27 FRIENDLIES, 0 ENEMIES", screens[0]);
		Assert.Contains("Window_PlayerUpgrades_2/Soldiers [Text] Soldiers: 27", screens[1]);
		// Steam's stats are stored and count on after a restart.
		string stats = Path.Combine(gameData, "steam", "userstats", "stats.txt");
		Assert.Contains("battlesWon=1", File.ReadAllText(stats));
		Assert.Contains("Leaderboard MostKillsSingleBattle; Score submit: 0", output);
		GameRun.Run(script, gameData);
		Assert.Contains("battlesWon=2", File.ReadAllText(stats));
	}

	[Fact]
	public void StartOpensTheGameMenuAndTheLastEnemiesGetArrows() {
		string script = AttackRoamer + "frames 60\npress Escape\nframes 1\nscreen\npress Escape\nframes 1\nscreen\nhold RightArrow 250\n";
		for (int i = 0; i < 12; i++) script += "frames 150\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, GameRun.NewDataFolder()));
		Assert.Contains("Window_GameMenu/Resume/Background [Image]", screens[0]);
		Assert.Contains("Window_GameMenu/Retreat/Text [Text] RETREAT", screens[0]);
		Assert.DoesNotContain("Window_GameMenu", screens[1]);
		Assert.Contains(screens, screen => screen.Contains("Window_ObjectiveArrow/ObjectiveArrow(Clone) [Image]"));
	}
}

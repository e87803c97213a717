using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Battles run to their end from the start of a new campaign: a village won and lost (the enemy village
/// up and to the left of the start), a convoy raided (found at a roamer point up and to the right), and a
/// friendly roamer called to a village battle next to the friendly column.
/// </summary>
public class BattleSceneTests {

	private const string NewCampaign = "frames 5\npress Space\npress Space\nframes 2\npress Space\nframes 3\n";
	// Attack from the battle window, wait for the scene, close the controls tutorial.
	private const string Attack = "press Space\nframes 1\npress Space\nframes 60\npress Space\n";
	private const string AttackVillage = NewCampaign + "hold UpArrow 60\nhold LeftArrow 70\n" + Attack;
	// Continue on the results, then the player's window on the overmap.
	private const string BackToOvermap = "press Space\nframes 5\npress Backspace\nframes 1\nscreen\n";

	private static int Number(string screen, string pattern) {
		Match match = Regex.Match(screen, pattern);
		Assert.True(match.Success, "no match for " + pattern + " in\n" + screen);
		return int.Parse(match.Groups[1].Value);
	}

	[Fact]
	public void AVillageWonByTakingItsPointsIsRaidedAndPaysItsGold() {
		// The squads fight at the gate, then the knight takes the gate and the keep behind it.
		string fight = "hold RightArrow 300\nframes 2100\nhold RightArrow 340\nframes 300\nhold RightArrow 160\nframes 400\nscreen\n";
		string output = GameRun.Run(AttackVillage + fight + BackToOvermap, GameRun.NewDataFolder());
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("Capture point CapturePoint_Keep taken by friendlies", output);
		Assert.Contains("Player won Village attack", output);
		Assert.Contains("Window_MapResults/Title [Text] VICTORY", screens[0]);
		int gold = Number(screens[0], @"Window_MapResults/Gold \[Text\] GOLD: (\d+)");
		int survivors = Number(screens[0], @"Window_MapResults/Survivors \[Text\] SURVIVORS: (\d+) FRIENDLIES, 0 ENEMIES");
		Assert.True(gold >= 145, "the village's 145 gold, got " + gold);
		Assert.True(survivors > 0);
		Assert.Contains("Window_OvermapFeed/Line_0 [Text] Enemy Village destroyed", screens[1]);
		Assert.Contains("Window_PlayerUpgrades_2/Gold [Text] Gold: " + (1000 + gold), screens[1]);
		Assert.Contains("Window_PlayerUpgrades_2/Soldiers [Text] Soldiers: " + survivors, screens[1]);
	}

	[Fact]
	public void AVillageAttackAgainstTooManyDefendersEndsInDefeatAndGoesBack() {
		// Overmap time first: 37 defenders with their stunners; every attacker killed stays dead, so the battle ends.
		string attack = NewCampaign + "hold F 1300\nhold UpArrow 60\nhold LeftArrow 70\n" + Attack;
		string fight = "hold RightArrow 200\nframes 1500\nhold RightArrow 300\nframes 1200\nscreen\n";
		string output = GameRun.Run(attack + fight + BackToOvermap, GameRun.NewDataFolder());
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("OvermapWindow_Battle: attack Village, 30 vs 37", output);
		Assert.Contains("Player lost Village attack", output);
		Assert.Contains("Failed attack!", output);
		Assert.Contains("Window_MapResults/Title [Text] DEFEAT", screens[0]);
		Assert.Contains("Window_MapResults/Survivors [Text] SURVIVORS: 0 FRIENDLIES", screens[0]);
		Assert.Contains("Loader.Load(Overmap)", output.Substring(output.IndexOf("Failed attack!")));
		Assert.DoesNotContain("Enemy Village destroyed", screens[1]);
		Assert.Contains("Window_PlayerUpgrades_2/Soldiers [Text] Soldiers: 0", screens[1]);
	}

	[Fact]
	public void AConvoyBattleIsWonOnlyWithTheConvoyDestroyedAndPaysTheConvoysGold() {
		// Overmap time runs until the convoy passes the roamer point; the knight then leads the squads to it.
		string find = NewCampaign + "hold RightArrow 150\nhold UpArrow 120\nhold F 145\npress Space\nframes 1\nscreen\n";
		string fight = "press Space\nframes 60\npress Space\nframes 1500\nhold RightArrow 480\nframes 1500\nscreen\n";
		string output = GameRun.Run(find + fight + BackToOvermap, GameRun.NewDataFolder());
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("OvermapWindow_Battle/Title [Text] BATTLE: CONVOY", screens[0]);
		Assert.Contains("Loading OvermapNode: Convoy", output);
		int destroyed = output.IndexOf("Building destroyed: Building_Convoy");
		Assert.True(destroyed >= 0 && destroyed < output.IndexOf("Player won Convoy attack"), "the convoy falls before the win");
		Assert.Contains("Window_MapResults/Title [Text] VICTORY", screens[1]);
		int gold = Number(screens[1], @"Window_MapResults/Gold \[Text\] GOLD: (\d+)");
		Assert.True(gold > 0);
		Assert.Contains("Window_PlayerUpgrades_2/Gold [Text] Gold: " + (1000 + gold), screens[2]);
	}

	[Fact]
	public void AFriendlyRoamerCalledToTheBattleShowsItsMessageWhenItArrives() {
		// A village next to the friendly column; Delete calls the nearest friendly roamer, which walks there
		// on overmap time while the battle runs.
		string script = NewCampaign + "hold UpArrow 80\nhold LeftArrow 1445\n" + Attack + "frames 10\npress Delete\nframes 4800\n";
		for (int i = 0; i < 12; i++) script += "frames 100\nscreen\n";
		string output = GameRun.Run(script, GameRun.NewDataFolder());
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("Player reinforcements: 10 on their way", output);
		Assert.Contains("10 units added to attackers!", output);
		string shown = screens.Find(screen => screen.Contains("Window_Info/Message [Text] Friendlies reinforced with 10 soldiers!"));
		Assert.NotNull(shown);
		Assert.Contains("Window_Info/Reinforcements_Friendly [Text] REINFORCEMENTS: 10", shown);
	}
}

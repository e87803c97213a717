using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// The overmap's buildings, its menu, and saving a campaign that Continue and Load Game bring back.
/// </summary>
public class CampaignTests {

	private const string NewCampaign = "frames 5\npress Space\npress Space\nframes 2\npress Space\nframes 3\n";
	// Beside the hideout, a mine: 1000 gold less 150.
	private const string MineByTheHideout = NewCampaign + "hold DownArrow 20\npress Delete\npress RightArrow\npress Space\nframes 1\n";

	[Fact]
	public void BuildingsCostGoldAreRefusedTooCloseOrTooPoorAndTheMineWorks() {
		string script = MineByTheHideout + "press Delete\npress RightArrow\npress Space\nframes 1\nscreen\npress Z\n"
			+ "press Delete\npress UpArrow\npress Space\nframes 1\npress Delete\npress LeftArrow\npress Space\nframes 1\n"
			+ "hold LeftArrow 400\npress Delete\npress UpArrow\npress Space\nframes 1\npress Delete\npress RightArrow\npress Space\nframes 1\nscreen\npress Z\n"
			+ "press Backspace\nframes 1\nscreen\npress Z\nhold F 700\npress Backspace\nframes 1\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, GameRun.NewDataFolder()));
		Assert.Contains("Window_OvermapBuilding/Warning [Text] CANNOT BUILD\\nTOO CLOSE TO ANOTHER MINE", screens[0]);
		Assert.Contains("Window_OvermapBuilding/Warning [Text] NOT ENOUGH GOLD", screens[1]);
		// 1000 - 150 - 300 - 200 - 300, and the mine's 10 gold every 5 s of overmap time.
		Assert.Contains("Window_PlayerUpgrades_2/Gold [Text] Gold: 60", screens[2]);
		Assert.Contains("Window_PlayerUpgrades_2/Gold [Text] Gold: 150", screens[3]);
	}

	[Fact]
	public void TheMenuSavesAsksBeforeQuittingAndOpensTheOptions() {
		string gameData = GameRun.NewDataFolder();
		string script = NewCampaign + "press Escape\npress DownArrow\npress Space\nframes 1\nscreen\npress Z\n"
			+ "press Escape\npress UpArrow\npress Space\nframes 1\nscreen\npress Space\npress Backspace\nframes 1\nscreen\npress Z\n"
			+ "press Escape\npress DownArrow\npress DownArrow\npress Space\npress LeftArrow\npress Z\nframes 1\nscreen\npress Z\n"
			+ "press Escape\npress UpArrow\npress Space\npress UpArrow\npress Space\nframes 2\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, gameData));
		Assert.Contains("Window_InfoDialog/Text [Text] Game saved...", screens[0]);
		// The Save entry wrote exactly one .sav file under Saves.
		Assert.Single(Directory.GetFiles(Path.Combine(gameData, "Saves"), "*.sav"));
		Assert.Contains("Window_QuestionDialog/No/Background [Image]", screens[1]);
		Assert.Contains("Window_PlayerUpgrades_2", screens[2]);
		Assert.Contains("Window_OvermapMenu/Label_Menu [Text] MENU", screens[3]);
		// The Left press in the options took the master volume to 4, and the value reached the
		// prefs file.
		Assert.Contains("MasterVolume=i:4", File.ReadAllText(Path.Combine(gameData, "PlayerPrefs.txt")));
		Assert.Contains("MainMenu/Window_Main/Play/Text", screens[4]);
	}

	[Fact]
	public void ContinueAndLoadGameBringBackTheSavedCampaign() {
		string gameData = GameRun.NewDataFolder();
		GameRun.Run(MineByTheHideout + "press Escape\npress DownArrow\npress Space\nframes 1\npress Z\n", gameData);

		string output = GameRun.Run("frames 5\npress Space\nscreen\npress Space\nframes 3\npress Space\nframes 1\nscreen\npress Z\npress Backspace\nframes 1\nscreen\n", gameData);
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("Window_Play/Continue/Text [Text] CONTINUE\n", screens[0]);
		Assert.Contains("Window_Play/Continue/Background [Image]", screens[0]);
		Assert.Contains("Loaded campaign: 33 regions, 100 nodes, hideout at (744.5, 32.8), the player's knight at (744.5, 48.5), 99 roamers, 20 knights", output);
		Assert.Contains("Window_MultipleActions/Entries/Entry_1/Text [Text] MINE: 10 soldiers", screens[1]);
		// 850 is the 1000 start less the mine's 150. Too few frames run after loading for a mine
		// payment.
		Assert.Contains("Window_PlayerUpgrades_2/Gold [Text] Gold: 850", screens[2]);

		output = GameRun.Run("frames 5\npress Space\npress DownArrow\npress DownArrow\npress Space\nframes 1\nscreen\npress Space\nframes 3\n", gameData);
		// A save is listed by name: Campaign_, eight digits, an underscore and six digits.
		Assert.Matches("Window_LoadGame/Entries/Entry_0/Text \\[Text\\] Campaign_\\d{8}_\\d{6}\n", GameRun.Screens(output)[0]);
		Assert.Contains("Loaded campaign: 33 regions, 100 nodes", output);
	}

	[Fact]
	public void ContinueAfterARestartLoadsTheCampaignSavedLast() {
		// A campaign with a recruit saved, a second one saved, then the first loaded and saved again.
		string gameData = GameRun.NewDataFolder(), save = "press Escape\npress DownArrow\npress Space\nframes 1\npress Z\n";
		// The first save's name is read from its "Saved: " log line.
		string first = Regex.Match(GameRun.Run(NewCampaign + "hold DownArrow 20\npress Space\nframes 1\npress DownArrow\npress Space\nframes 1\npress Z\n" + save, gameData), "Saved: (\\w+)").Groups[1].Value;
		// A save is named after the second its campaign began: the second campaign begins in a later one.
		System.Threading.Thread.Sleep(1000);
		GameRun.Run("frames 5\npress Space\npress DownArrow\npress Space\nframes 2\npress Space\nframes 3\n" + save, gameData);
		// Load Game lists the newest save first, so Entry_1 here is the first campaign, which is
		// then saved again.
		GameRun.Run("frames 5\npress Space\npress DownArrow\npress DownArrow\npress Space\nframes 1\npress DownArrow\npress Space\nframes 3\n" + save, gameData);
		// Back in the play window, two Ups reach Continue from Load Game.
		string output = GameRun.Run("frames 5\npress Space\npress DownArrow\npress DownArrow\npress Space\nframes 1\nscreen\npress Z\npress UpArrow\npress UpArrow\npress Space\nframes 3\n", gameData);
		// Saved again last, the first campaign now heads the list.
		Assert.Contains("Window_LoadGame/Entries/Entry_0/Text [Text] " + first + "\n", GameRun.Screens(output)[0]);
		Assert.Contains("Load: " + Path.Combine(gameData, "Saves") + "/" + first + ".sav", output);
		// Only the first campaign has the recruit and so 21 knights, which shows Continue brought
		// it back and not the second.
		Assert.Contains(", 21 knights", output);
	}

	[Fact]
	public void TheHideoutOffersKnightsThatGoldRecruitsAndTheSaveKeeps() {
		string gameData = GameRun.NewDataFolder();
		string script = NewCampaign + "hold DownArrow 20\npress Space\nframes 1\nscreen\npress DownArrow\npress Space\nframes 1\nscreen\npress Z\n"
			+ "press Backspace\nframes 1\nscreen\npress Z\npress Escape\npress DownArrow\npress Space\nframes 1\npress Z\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, gameData));
		Assert.Matches("Window_NodeInfo/Recruits/Recruit_1/Text \\[Text\\] RECRUIT [A-Z ]+: L1,H2,D2,S2,A2, 30 soldiers, 240 gold\n", screens[0]);
		Assert.Contains("Recruit_2/Text", screens[0]);
		// A hired recruit leaves the hideout's offers.
		Assert.DoesNotContain("Recruit_2/Text", screens[1]);
		// 1000 less the recruit's 240.
		Assert.Contains("Window_PlayerUpgrades_2/Gold [Text] Gold: 760", screens[2]);
		// The recruit is a knight of the campaign: the save brings back the player, 19 enemy knights and it.
		Assert.Contains(", 21 knights", GameRun.Run("frames 5\npress Space\npress Space\nframes 3\n", gameData));
	}

	[Fact]
	public void ARecruitEarnsTheExperienceOfTheBattlesThePlayerWins() {
		// The first offer (level 0) hired, then the roamer up and to the right beaten: 100 experience.
		string script = NewCampaign + "hold DownArrow 20\npress Space\nframes 1\nscreen\npress Space\nframes 1\npress Z\nhold UpArrow 20\n"
			+ "hold RightArrow 150\nhold UpArrow 120\nhold F 30\npress Space\nframes 1\npress Space\nframes 60\npress Space\nhold RightArrow 250\nframes 2750\n";
		string output = GameRun.Run(script, GameRun.NewDataFolder());
		// The hired knight's name is read off the offer so its level-up line can be matched.
		string name = Regex.Match(GameRun.Screens(output)[0], "Recruit_0/Text \\[Text\\] RECRUIT ([A-Z ]+):").Groups[1].Value;
		Assert.Contains("Player won Wilderness", output);
		Assert.Contains("KNIGHT LEVEL UP: " + name + " -> 2", output.ToUpper());
	}

	[Fact]
	public void TheTrebuchetStonesTheVillageInItsRangeAndTheSafehouseRefillsTheArmy() {
		// Beside the enemy village (29 soldiers), a trebuchet; overmap time, then the village's garrison.
		string stoned = GameRun.Run(NewCampaign + "hold UpArrow 60\nhold LeftArrow 70\npress Delete\npress UpArrow\npress Space\nframes 1\nhold F 400\npress Space\nframes 1\nscreen\n", GameRun.NewDataFolder());
		int garrison = int.Parse(Regex.Match(GameRun.Screens(stoned)[0], "Entry_0/Text \\[Text\\] VILLAGE \\(ENEMY\\): (\\d+) soldiers").Groups[1].Value);
		// The village started with 29 soldiers, so the stones must have taken the garrison below
		// 20.
		Assert.True(garrison < 20, "village: " + garrison);
		// Back from the roamer's battle with 27 of 30 soldiers, a safehouse where the army stands.
		string script = NewCampaign + "hold RightArrow 150\nhold UpArrow 120\nhold F 30\npress Space\nframes 1\npress Space\nframes 60\npress Space\nhold RightArrow 110\nframes 2890\npress Space\nframes 5\n"
			+ "press Delete\npress LeftArrow\npress Space\nframes 1\npress Backspace\nframes 1\nscreen\npress Z\nhold F 300\npress Backspace\nframes 1\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, GameRun.NewDataFolder()));
		Assert.Contains("Window_PlayerUpgrades_2/Soldiers [Text] Soldiers: 27", screens[0]);
		// The safehouse refilled the three soldiers lost in the battle.
		Assert.Contains("Window_PlayerUpgrades_2/Soldiers [Text] Soldiers: 30", screens[1]);
	}

	[Fact]
	public void WaitingAtOnesOwnMineRunsOvermapTimeForItsGold() {
		// The mine beside the hideout chosen from the two in reach, then Wait: 10 s standing still.
		string script = MineByTheHideout + "press Space\nframes 1\npress DownArrow\npress Space\nframes 1\nscreen\npress Space\nframes 600\npress Backspace\nframes 1\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, GameRun.NewDataFolder()));
		Assert.Contains("Window_BuildingInfo/Description [Text] Brings in gold over time.", screens[0]);
		// 600 frames at the fixed 1/60 s step make the 10 s. Two 10-gold payments take the 850
		// left after the mine to 870.
		Assert.Contains("Window_PlayerUpgrades_2/Gold [Text] Gold: 870", screens[1]);
	}

	[Fact]
	public void ALoadedKnightKeepsItsSquadSize() {
		Hero_Info knight = Hero_Info.GetMiniHeroInfo(Hero_Info.Preset_Hero.VillageKnight, 2, true);
		// Save then Load must give back the squad maximum, which is 40 for this preset at level 2.
		Assert.Equal(40, Hero_Info.Load(knight.Save()).squadMaxUnitAmount);
	}

	[Fact]
	public void ABattlesStartSavesTheCampaign() {
		string gameData = GameRun.NewDataFolder();
		GameRun.Run(NewCampaign + "hold UpArrow 60\nhold LeftArrow 70\npress Space\nframes 1\npress Space\nframes 60\n", gameData);
		// No save was asked for here, so the only save file comes from starting the battle.
		Assert.Single(Directory.GetFiles(Path.Combine(gameData, "Saves"), "*.sav"));
	}
}

using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The new-game screen jobs: Play, then New Game (New Game Plus locked unless a test unlocks it).
/// </summary>
public class NewGameTests {

	/// <summary>
	/// Five frames before the first key, Space on Play, Space on New Game, then two frames before
	/// anything is read.
	/// </summary>
	private const string OpenNewGame = "frames 5\npress Space\npress Space\nframes 2\n";
	/// <summary>
	/// On the intro message, Left moves from Use Defaults to Customize, which Space then picks.
	/// </summary>
	private const string Customize = OpenNewGame + "press LeftArrow\npress Space\n";

	[Fact]
	public void IntroMessageThenUseDefaultsStartsTheGame() {
		// The intro message opens on Use Defaults, so a bare Space starts the game.
		string output = GameRun.Run(OpenNewGame + "screen\npress Space\nframes 2\n", GameRun.NewDataFolder());
		string screen = GameRun.Screens(output)[0];
		Assert.Contains("NewGameSettings/IntroMessage/BtnCustomize/Text [Text] CUSTOMIZE", screen);
		Assert.Contains("NewGameSettings/IntroMessage/BtnUseDefaults/Background [Image]", screen);
		Assert.Contains("Loader.Load(Overmap)", output);
	}

	[Fact]
	public void NoneAndOnlyDefaultsChangeTheCounts() {
		// From New Game: up to Body, Secondary, Only Defaults, then left to All and None.
		string script = Customize + "press UpArrow\npress UpArrow\npress UpArrow\npress LeftArrow\npress LeftArrow\npress Space\nscreen\n"
			+ "press RightArrow\npress RightArrow\npress Space\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, GameRun.NewDataFolder()));
		Assert.DoesNotContain("IntroMessage", screens[0]);
		// Counts read as in use/available: None leaves 0 of 16 weapons and 0 of 10 secondaries in
		// use.
		Assert.Contains("Label_Weapon [Text] WEAPON (0/16)", screens[0]);
		Assert.Contains("Label_Secondary [Text] SECONDARY (0/10)", screens[0]);
		Assert.Contains("Border [Image] (color 0,0,0,1)", screens[0]);
		// Only Defaults puts all 16 armor pieces back in use.
		Assert.Contains("Label_Body [Text] ARMOR (16/16)", screens[1]);
		Assert.DoesNotContain("Border [Image] (color 0,0,0,1)", screens[1]);
	}

	[Fact]
	public void AnItemsActionMenuTogglesAndCountsMaxUses() {
		// Weapon container, first item, its action menu: Use, Friendly, Enemy, then Max uses.
		string script = Customize + "press UpArrow\npress LeftArrow\npress UpArrow\npress Space\npress Space\npress Space\n"
			+ "press DownArrow\npress Space\npress DownArrow\npress Space\npress DownArrow\npress Space\npress Space\nscreen\n"
			+ "press C\npress C\npress C\nscreen\npress Z\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, GameRun.NewDataFolder()));
		Assert.Contains("ActionMenu/Use/Text [Text] NO", screens[0]);
		Assert.Contains("ActionMenu/Friendly/Text [Text] NO", screens[0]);
		Assert.Contains("ActionMenu/Enemy/Text [Text] YES", screens[0]);
		Assert.Contains("ActionMenu/UseCountMax/Text [Text] 2", screens[0]);
		// Three C presses take max uses from 2 to INFINITE, and the increase/decrease controls
		// show while it is edited.
		Assert.Contains("ActionMenu/UseCountMax/Text [Text] INFINITE", screens[1]);
		Assert.Contains("ActionMenu/Controls_IncreaseDecrease", screens[1]);
		Assert.Contains("ActionMenu/Controls_Activate", screens[2]);
		// A fresh run with one more Z leaves the menu, and the weapon with Use off drops the count
		// from 16 to 15.
		Assert.Contains("Label_Weapon [Text] WEAPON (15/16)", GameRun.Run(script + "press Z\nscreen\n", GameRun.NewDataFolder()));
	}

	[Fact]
	public void NewGameRefusesWithNothingInUseAndStartsWithAValidChoice() {
		string script = Customize + "press UpArrow\npress UpArrow\npress UpArrow\npress LeftArrow\npress LeftArrow\npress Space\n"
			+ "press DownArrow\npress DownArrow\npress DownArrow\npress RightArrow\npress Space\nscreen\npress Space\nscreen\n"
			+ "press UpArrow\npress UpArrow\npress UpArrow\npress Space\npress DownArrow\npress DownArrow\npress DownArrow\npress Space\nframes 2\n";
		string output = GameRun.Run(script, GameRun.NewDataFolder());
		List<string> screens = GameRun.Screens(output);
		// With nothing in use, New Game shows the info dialog instead of loading, and the settings
		// window is hidden under it.
		Assert.Contains("Window_InfoDialog/Text [Text] No Enemy Weapon selected!", screens[0]);
		Assert.DoesNotContain("NewGameSettings/", screens[0]);
		Assert.DoesNotContain("Window_InfoDialog", screens[1]);
		Assert.Contains("NewGameSettings/BtnNewGame", screens[1]);
		Assert.Contains("Loader.Load(Overmap)", output);
	}

	[Fact]
	public void SteppingBackFromAnUnusableSetWrapsToTheLastUsable() {
		// GameSettings is driven directly here, so a sprite holder with blank sheets of these
		// sizes is set up before Global_Init.
		SpriteHolder holder = new GameObject("SpriteHolder").AddComponent<SpriteHolder>();
		holder.heroTexture_Weapons = holder.heroTexture_WeaponsEnemy = Texture2D.Blank("Weapons", 2048, 1024);
		holder.heroTexture_Body = holder.heroTexture_BodyEnemy = holder.heroTexture_Helmet = Texture2D.Blank("Body", 2048, 768);
		GameSettings.Global_Init();
		GameSettings.UseDefaults();
		// Weapon 8 is a friendly one; the enemy's are 0 to 7.
		Assert.Equal(7, GameSettings.GetPrevIndex(GameSettings.SpriteType.Weapon, 8, true));
		Object.Destroy(holder.gameObject);
	}

	[Fact]
	public void BackReturnsToTheMainMenu() {
		string screen = GameRun.Screens(GameRun.Run(Customize + "press LeftArrow\npress Space\nframes 2\nscreen\n", GameRun.NewDataFolder()))[0];
		Assert.Contains("MainMenu/Window_Main/Play/Text [Text] PLAY", screen);
	}

	[Fact]
	public void WithNewGamePlusUnlockedTheGameModeWindowChoosesTheMode() {
		string gameData = GameRun.NewDataFolder();
		// PlayerPrefs.txt holds key=type:value lines, and this int flag, written before the run,
		// unlocks New Game Plus.
		File.WriteAllText(Path.Combine(gameData, "PlayerPrefs.txt"), "NewGamePlusUnlocked=i:1\n");
		// Once unlocked, the second Space opens the Game Mode window, and Down then Space picks
		// New Game Plus.
		List<string> screens = GameRun.Screens(GameRun.Run(OpenNewGame + "screen\npress DownArrow\npress Space\nframes 2\nscreen\n", gameData));
		Assert.Contains("MainMenu/Window_GameMode/Campaign/Background [Image]", screens[0]);
		Assert.Contains("MainMenu/Window_GameMode/NewGamePlus/Text [Text] NEW GAME+", screens[0]);
		// New Game Plus skips the intro message.
		Assert.Contains("NewGameSettings/BtnNewGame", screens[1]);
		Assert.DoesNotContain("IntroMessage", screens[1]);
	}
}

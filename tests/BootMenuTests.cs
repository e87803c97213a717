using System.Collections.Generic;
using System.IO;
using Xunit;

/// <summary>
/// The boot and main menu jobs, run from the start as a player runs them.
/// </summary>
public class BootMenuTests {

	[Fact]
	public void StartShowsBootLogThenMainWindow() {
		string output = GameRun.Run("frames 5\nscreen\n", GameRun.NewDataFolder());
		Assert.Contains("Dont_Destroy_Creator.Init();\nOS:LinuxPlayer Version: 1.00\n", output);
		string screen = GameRun.Screens(output)[0];
		Assert.Contains("MainMenu/Window_Main/Play/Text [Text] PLAY", screen);
		Assert.Contains("MainMenu/Window_Main/Options/Text [Text] OPTIONS", screen);
		Assert.Contains("MainMenu/Window_Main/Credits/Text [Text] CREDITS", screen);
		Assert.Contains("MainMenu/Window_Main/Play/Background [Image]", screen);
	}

	[Fact]
	public void PlayWindowGreysContinueWrapsAndGoesBack() {
		string script = "frames 5\npress Space\nscreen\npress UpArrow\nscreen\npress DownArrow\npress DownArrow\nscreen\npress Z\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, GameRun.NewDataFolder()));
		// A fresh data folder holds no save, so Continue is greyed and New Game is lit.
		Assert.Contains("Window_Play/Continue/Text [Text] CONTINUE (color 0.6,0.6,0.6,1)", screens[0]);
		Assert.Contains("Window_Play/NewGame/Text [Text] NEW GAME\n", screens[0]);
		Assert.Contains("Window_Play/LoadGame/Text [Text] LOAD GAME\n", screens[0]);
		Assert.Equal(new[] { "NewGame" }, GameRun.Lit(screens[0]));
		// Up from New Game passes the greyed Continue and wraps to Workshop. Two Downs then wrap
		// back through New Game to Load Game.
		Assert.Equal(new[] { "Workshop" }, GameRun.Lit(screens[1]));
		Assert.Equal(new[] { "LoadGame" }, GameRun.Lit(screens[2]));
		Assert.Contains("Window_Main/Play/Text", screens[3]);
		Assert.DoesNotContain("Window_Play", screens[3]);
	}

	[Fact]
	public void CreditsLinksOpenInOverlayAndBackReturns() {
		string script = "frames 5\npress DownArrow\npress DownArrow\npress Space\nscreen\n";
		// Each of the five links is opened with Space, then Down goes to the next.
		for (int i = 0; i < 5; i++) script += "press Space\npress DownArrow\n";
		script += "press Z\nscreen\n";
		string output = GameRun.Run(script, GameRun.NewDataFolder());
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("Window_Credits/Label_ThankYou [Text] Thank you for your support!", screens[0]);
		foreach (string url in new[] { "https://twitter.com/PixelForgeGames", "https://www.facebook.com/PixelForgeGames", "http://steamcommunity.com/app/YOUR_STEAM_APP_ID/discussions/0/", "http://www.pixelforgegames.example/", "http://artist-portfolio.example/" }) {
			Assert.Contains("Steam overlay: " + url + "\n", output);
		}
		Assert.Contains("Window_Main/Credits/Background [Image]", screens[1]);
	}

	[Fact]
	public void SettingsPersistAndASavedBindingMovesTheMenu() {
		string gameData = GameRun.NewDataFolder();
		GameRun.Run("frames 2\n", gameData);
		string prefs = Path.Combine(gameData, "PlayerPrefs.txt");
		Assert.Contains("FirstTime=i:1", File.ReadAllText(prefs));
		// A saved binding in the prefs file's key=s:text form, binding K_Move_Down to S.
		File.AppendAllText(prefs, "K_Move_Down=s:S\n");
		List<string> screens = GameRun.Screens(GameRun.Run("frames 5\npress DownArrow\nscreen\npress S\nscreen\n", gameData));
		// With the binding, DownArrow leaves Play lit and S moves to Options.
		Assert.Equal(new[] { "Play" }, GameRun.Lit(screens[0]));
		Assert.Equal(new[] { "Options" }, GameRun.Lit(screens[1]));
	}
}

using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

/// <summary>
/// The options window jobs, opened from the main menu (Main window, second entry).
/// </summary>
public class OptionsWindowTests {

	private const string OpenOptions = "frames 5\npress DownArrow\npress Space\n";

	[Fact]
	public void VolumesAndTogglesChangeAndSurviveARestartAndBackReturns() {
		string gameData = GameRun.NewDataFolder();
		// Row by row: master +2, music -1, sound +1, then two rows down VSync and one row further
		// Run In Background are toggled.
		string script = OpenOptions + "press RightArrow\npress RightArrow\npress DownArrow\npress LeftArrow\npress DownArrow\npress RightArrow\n"
			+ "press DownArrow\npress DownArrow\npress Space\npress DownArrow\npress Space\nscreen\npress Z\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, gameData));
		// A second run on the same data folder must read the saved values back.
		string restarted = GameRun.Screens(GameRun.Run(OpenOptions + "screen\n", gameData))[0];
		foreach (string screen in new[] { screens[0], restarted }) {
			Assert.Equal("7", GameRun.Value(screen, "MasterVolume"));
			Assert.Equal("4", GameRun.Value(screen, "MusicVolume"));
			Assert.Equal("8", GameRun.Value(screen, "SoundVolume"));
			Assert.Equal("ON", GameRun.Value(screen, "VSync"));
			Assert.Equal("ON", GameRun.Value(screen, "RunInBackground"));
		}
		// Z closes the window and leaves Options lit on the main menu.
		Assert.Equal(new[] { "Options" }, GameRun.Lit(screens[1]));
	}

	[Fact]
	public void ARebindThatClashesSwapsDrivesTheCursorAtOnceAndSurvives() {
		string gameData = GameRun.NewDataFolder();
		// Up from the first row wraps to the last; eight steps reach K_Move_Down, which takes UpArrow.
		string script = OpenOptions;
		for (int i = 0; i < 8; i++) script += "press UpArrow\n";
		// Space starts the rebind and takes UpArrow, which clashes with K_Move_Up, so the two keys
		// swap.
		script += "press Space\npress UpArrow\nscreen\npress UpArrow\nscreen\npress Z\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, gameData));
		Assert.Equal("UpArrow", GameRun.Value(screens[0], "K_Move_Down"));
		Assert.Equal("DownArrow", GameRun.Value(screens[0], "K_Move_Up"));
		Assert.Contains("Window_Options/K_Move_Down/Text [Text] MOVE DOWN", screens[0]);
		// The swap applies at once: UpArrow now moves the cursor down, to K_Move_Left.
		Assert.Equal(new[] { "K_Move_Left" }, GameRun.Lit(screens[1]));

		// After a restart UpArrow still moves down, from Play to Options.
		string restarted = GameRun.Screens(GameRun.Run("frames 5\npress UpArrow\nscreen\n", gameData))[0];
		Assert.Equal(new[] { "Options" }, GameRun.Lit(restarted));
	}

	[Fact]
	public void TwitchChannelAndLanguageAreSavedAndReadBack() {
		string gameData = GameRun.NewDataFolder();
		// Up wraps to the channel row, A, B and 1 type "ab1", and Return ends the entry.
		string script = OpenOptions + "press UpArrow\npress Space\npress A\npress B\npress Alpha1\npress Return\nframes 600\n"
			+ "press DownArrow\npress DownArrow\npress DownArrow\npress DownArrow\npress Space\npress Z\n";
		// A chat server on 127.0.0.1: the typed channel is joined once, when Return ends the entry.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		// Port 0 lets the system pick a free port, which the run is given as the chat server
		// address.
		listener.Start();
		string output = GameRun.Run(script, gameData, "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		List<string> joins = new List<string>();
		while (listener.Pending()) {
			using (StreamReader reader = new StreamReader(listener.AcceptTcpClient().GetStream())) {
				for (string line; (line = reader.ReadLine()) != null; ) if (line.StartsWith("JOIN")) joins.Add(line);
			}
		}
		listener.Stop();
		Assert.Equal(new[] { "JOIN #ab1" }, joins);
		// Split gives one part more than there are matches, so English must be set exactly twice
		// in this run.
		Assert.Equal(2, output.Split("Localization.ChangeLanguage: English").Length - 1);
		string prefs = File.ReadAllText(Path.Combine(gameData, "PlayerPrefs.txt"));
		Assert.Contains("Language=s:English", prefs);
		Assert.Contains("FirstTimeLanguage=i:1", prefs);

		string restarted = GameRun.Screens(GameRun.Run(OpenOptions + "screen\n", gameData))[0];
		Assert.Equal("ab1", GameRun.Value(restarted, "Twitch_ChannelName"));
	}
}

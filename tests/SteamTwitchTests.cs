using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// Steam stats and cloud through the local Steam stand-in, Twitch-named knights, and the render-to-PNG tool.
/// </summary>
public class SteamTwitchTests {

	private const string NewCampaign = "frames 5\npress Space\npress Space\nframes 2\npress Space\nframes 3\n";

	[Fact]
	public void ComboKillsCountOnceAndGoToTheComboAndNoDamageBoards() {
		// In front of the enemy village with four bars: a Bolt fells 4, the knight walks right into the
		// defenders' blows and back up, a second Bolt fells 3, then he retreats.
		StringBuilder script = new StringBuilder("frames 5\npress Space\npress Space\nframes 3\nhold UpArrow 60\nhold LeftArrow 70\n"
			+ "press Space\nframes 1\npress Space\nframes 60\npress Space\nhold RightArrow 230\n");
		for (int i = 0; i < 55; i++) script.Append("press Z\nframes 3\n");
		string bolt = "press F\nframes 2\npress X\nframes 2\npress C\nframes 2\npress C\nframes 2\npress X\nframes 2\n";
		script.Append(bolt + "frames 30\nhold RightArrow 170\nframes 20\nhold UpArrow 60\nhold LeftArrow 70\n" + bolt
			+ "frames 200\npress Escape\nframes 1\npress DownArrow\nframes 1\npress Space\nframes 5\n");
		string gameData = CombosTests.Level12Campaign();
		Dictionary<string, string> saves = new Dictionary<string, string>();
		foreach (string save in Directory.GetFiles(gameData, "*.sav", SearchOption.AllDirectories)) saves[save] = File.ReadAllText(save);
		string output = GameRun.Run(script.ToString(), gameData);
		Assert.Matches(@"battle over after \d+ s, 7 kills by the player", output);
		Assert.Contains("MostKillsSingleCombo -> 4\n", output);
		Assert.Contains("MostKillsSingleCombo -> 3\n", output);
		Assert.Contains("MostKillsSingleBattle -> 7\n", output);
		string boards = File.ReadAllText(Path.Combine(gameData, "steam", "userstats", "leaderboards.txt"));
		Assert.Contains("mostKillsSingleBatte=7\n", boards);
		Assert.Contains("mostKillsSingleCombo=4\n", boards);
		Assert.Contains("mostKillsWithoutTakingDamage=4\n", boards);
		// The same battle after a restart (the saves and their cloud copies as before it) counts on from the stored stats,
		// with Steam's callbacks carrying the running game's id (never 0).
		foreach (KeyValuePair<string, string> save in saves) File.WriteAllText(save.Key, save.Value);
		Environment.SetEnvironmentVariable("STEAM_APPID", "7");
		GameRun.Run(script.ToString(), gameData);
		Environment.SetEnvironmentVariable("STEAM_APPID", null);
		string stats = File.ReadAllText(Path.Combine(gameData, "steam", "userstats", "stats.txt"));
		Assert.Contains("unitsKilled=14\n", stats);
		Assert.Contains("combosUsed=4\n", stats);
	}

	[Fact]
	public void OptionsAndSavesComeBackFromTheCloud() {
		string gameData = GameRun.NewDataFolder();
		// Master volume down in the options, then a saved campaign.
		GameRun.Run("frames 5\npress DownArrow\npress Space\npress LeftArrow\npress Z\npress UpArrow\npress Space\npress Space\nframes 2\npress Space\nframes 3\n"
			+ "press Escape\npress DownArrow\npress Space\nframes 1\npress Z\n", gameData);
		File.Delete(Path.Combine(gameData, "PlayerPrefs.txt"));
		foreach (string save in Directory.GetFiles(Path.Combine(gameData, "Saves"))) File.Delete(save);

		string output = GameRun.Run("frames 5\npress Space\nscreen\npress Z\npress DownArrow\npress Space\nframes 1\nscreen\n", gameData);
		Assert.Contains("Cloud Load: Success", output);
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("Window_Play/Continue/Text [Text] CONTINUE\n", screens[0]);
		Assert.Equal("4", GameRun.Value(screens[1], "MasterVolume"));
	}

	[Fact]
	public void KnightsTakeTheNamesOfTheChattersWhileAChannelIsSet() {
		// A chat server on 127.0.0.1 that says one line once the game has joined the channel.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		System.Threading.Tasks.Task chat = System.Threading.Tasks.Task.Run(() => {
			using (TcpClient client = listener.AcceptTcpClient())
			using (StreamReader reader = new StreamReader(client.GetStream())) {
				while (!reader.ReadLine().StartsWith("JOIN #somechannel")) { }
				byte[] line = System.Text.Encoding.ASCII.GetBytes(":viewer_one!viewer_one@host PRIVMSG #somechannel :hello\r\n");
				client.GetStream().Write(line, 0, line.Length);
				reader.ReadLine();
			}
		});
		// Idle at the main menu while the chat arrives, then into a battle with an enemy knight.
		string script = "frames 600\n" + NewCampaign + "hold RightArrow 150\nhold UpArrow 300\npress Space\nframes 1\npress Space\nframes 60\npress Space\nframes 60\n";
		string gameData = GameRun.NewDataFolder();
		File.WriteAllText(Path.Combine(gameData, "PlayerPrefs.txt"), "Twitch_ChannelName=s:somechannel\n");
		string output = GameRun.Run(script, gameData, "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		listener.Stop();
		Assert.Contains("viewer_one: L4", output);
		Assert.Contains("Bryce the Resolute: L4", GameRun.Run(script, GameRun.NewDataFolder()));
	}

	[Fact]
	public void ACameraWithRenderTextureToPNGWritesThePictureOnce() {
		File.Delete("RenderTextureSpriteSheet.png");
		GameObject go = new GameObject("RenderCamera");
		go.AddComponent<Camera>().targetTexture = new RenderTexture(64, 32, 0);
		go.AddComponent<RenderTextureToPNG>();
		EngineHost.RunFrame();
		EngineHost.RunFrame();
		Texture2D png = new Texture2D(2, 2);
		Assert.True(png.LoadImage(File.ReadAllBytes("RenderTextureSpriteSheet.png")));
		Assert.Equal(64, png.width);
		Assert.Equal(32, png.height);
		UnityEngine.Object.Destroy(go);
	}
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

/// <summary>
/// Steam stats and cloud through the local Steam stand-in, Twitch-named knights, and the render-to-PNG tool.
/// </summary>
public class SteamTwitchTests {

	private const string NewCampaign = "frames 5\npress Space\npress Space\nframes 2\npress Space\nframes 3\n";
	private const string WinAgainstARoamer = NewCampaign + "hold RightArrow 150\nhold UpArrow 120\nhold F 30\npress Space\nframes 1\npress Space\nframes 60\npress Space\nframes 3000\npress Space\nframes 5\n";

	[Fact]
	public void AWonBattlesStatsAreStoredAndCountOnAfterARestart() {
		string gameData = GameRun.NewDataFolder();
		string stats = Path.Combine(gameData, "steam", "userstats", "stats.txt");
		string output = GameRun.Run(WinAgainstARoamer, gameData);
		Assert.Contains("battlesWon=1", File.ReadAllText(stats));
		Assert.Contains("Leaderboard MostKillsSingleBattle; Score submit: 0", output);
		GameRun.Run(WinAgainstARoamer, gameData);
		Assert.Contains("battlesWon=2", File.ReadAllText(stats));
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
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		Environment.SetEnvironmentVariable("TWITCH_IRC", "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
		Options.Twitch_ChannelName = "somechannel";
		GameObject go = new GameObject("TwitchIrc");
		go.AddComponent<TwitchIrc>();
		EngineHost.RunFrame();
		using (TcpClient client = listener.AcceptTcpClient())
		using (StreamReader reader = new StreamReader(client.GetStream()))
		using (StreamWriter writer = new StreamWriter(client.GetStream()) { AutoFlush = true }) {
			while (!reader.ReadLine().StartsWith("JOIN #somechannel")) { }
			writer.Write(":viewer_one!viewer_one@host PRIVMSG #somechannel :hello\r\n");
			// The chat is read on the client's own thread.
			System.Threading.Thread.Sleep(2000);
			Assert.Equal("viewer_one", new Hero_Info(null, true).GetName());
			Options.Twitch_ChannelName = string.Empty;
			Assert.False(TwitchIrc_Single.IsEnabled());
		}
		UnityEngine.Object.DestroyImmediate(go);
		listener.Stop();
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
		UnityEngine.Object.DestroyImmediate(go);
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the built game as a process with an input script and a GAME_DATA folder, as the README's start does.
/// </summary>
public static class GameRun {

	public static string NewDataFolder() {
		string path = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	public static string Run(string script, string gameData, string twitchIrc = "127.0.0.1:9") {
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\"") {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		info.Environment["GAME_DATA"] = gameData;
		// By default nothing listens there: a set Twitch channel is refused at once instead of reaching Twitch.
		info.Environment["TWITCH_IRC"] = twitchIrc;
		using (Process process = Process.Start(info)) {
			process.StandardInput.Write(script);
			process.StandardInput.Close();
			string output = process.StandardOutput.ReadToEnd();
			string error = process.StandardError.ReadToEnd();
			Assert.True(process.WaitForExit(60000), "the game did not exit");
			Assert.True(process.ExitCode == 0, "exit code " + process.ExitCode + ": " + error);
			return output;
		}
	}

	/// <summary>The value a screen shows on an options row.</summary>
	public static string Value(string screen, string row) {
		string prefix = "Window_Options/" + row + "/Value [Text] ";
		foreach (string line in screen.Split('\n')) {
			int at = line.IndexOf(prefix);
			if (at >= 0) return line.Substring(at + prefix.Length);
		}
		return null;
	}

	/// <summary>The entries whose Background shows.</summary>
	public static string[] Lit(string screen) {
		List<string> lit = new List<string>();
		foreach (string line in screen.Split('\n')) {
			if (!line.EndsWith("/Background [Image]")) continue;
			string path = line.Substring(0, line.Length - "/Background [Image]".Length);
			lit.Add(path.Substring(path.LastIndexOf('/') + 1));
		}
		return lit.ToArray();
	}

	/// <summary>Each `screen` print: the lines after its "screen:" header that name a UI Text or image.</summary>
	public static List<string> Screens(string output) {
		List<string> screens = new List<string>();
		string current = null;
		foreach (string line in output.Replace("\r", "").Split('\n')) {
			bool ui = current != null && Regex.IsMatch(line, @"^[^ ]+ \[(Text|Image|RawImage)\]");
			if (ui) current += line + "\n";
			else if (current != null) { screens.Add(current); current = null; }
			if (line == "screen:") current = string.Empty;
		}
		if (current != null) screens.Add(current);
		return screens;
	}
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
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

	public static string Run(string script, string gameData) {
		ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Game.dll") + "\"") {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			UseShellExecute = false,
		};
		info.Environment["GAME_DATA"] = gameData;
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

	/// <summary>Each `screen` print: the lines after its "screen:" header that name a UI Text or Image.</summary>
	public static List<string> Screens(string output) {
		List<string> screens = new List<string>();
		string current = null;
		foreach (string line in output.Replace("\r", "").Split('\n')) {
			bool ui = current != null && (line.Contains(" [Text]") || line.Contains(" [Image]"));
			if (ui) current += line + "\n";
			else if (current != null) { screens.Add(current); current = null; }
			if (line == "screen:") current = string.Empty;
		}
		if (current != null) screens.Add(current);
		return screens;
	}
}

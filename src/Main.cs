using System;
using UnityEngine;

/// <summary>
/// The start: registers the scenes with the engine stand-in, loads the boot scene and runs frames from
/// the input script on stdin (frames N, press KEY, hold KEY N, screen; # starts a comment).
/// </summary>
public static class Program {

	public static int Run(System.IO.TextReader input) {
		EngineHost.RegisterScene("ControllerRecommended", Scene_ControllerRecommended.Build);
		EngineHost.RegisterScene("MainMenu", Scene_MainMenu.Build);
		EngineHost.RegisterScene("NewGameSettings", Scene_NewGameSettings.Build);
		EngineHost.RegisterScene("Overmap", Scene_Overmap.Build);
		EngineHost.RegisterScene("GameScene", Scene_GameScene.Build);
		EngineHost.RegisterScene("Workshop", Scene_Workshop.Build);
		// Script execution order: the creator's Update drives input and timers before the scenes' scripts.
		EngineHost.SetExecutionOrder(typeof(Dont_Destroy_Creator), -100);
		EngineHost.LoadSceneNow("ControllerRecommended");

		string line;
		int lineNumber = 0;
		while ((line = input.ReadLine()) != null) {
			lineNumber++;
			int comment = line.IndexOf('#');
			if (comment >= 0) line = line.Substring(0, comment);
			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			try {
				switch (words[0]) {
				case "frames":
					Frames(int.Parse(words[1]));
					break;
				case "press":
					Hold(ParseKey(words[1]), 1);
					break;
				case "hold":
					Hold(ParseKey(words[1]), int.Parse(words[2]));
					break;
				case "screen":
					Console.Write("screen:\n" + EngineHost.ScreenText());
					break;
				default:
					throw new FormatException("unknown command " + words[0]);
				}
			} catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException) {
				Console.Error.WriteLine("Input line " + lineNumber + ": " + e.Message);
				return 2;
			}
		}
		EngineHost.Quit();
		return 0;
	}

	private static KeyCode ParseKey(string name) {
		return (KeyCode)Enum.Parse(typeof(KeyCode), name);
	}

	private static void Frames(int count) {
		for (int i = 0; i < count; i++) EngineHost.RunFrame();
	}

	/// <summary>
	/// The key goes down for count frames, then up on the next frame.
	/// </summary>
	private static void Hold(KeyCode key, int count) {
		EngineHost.KeyDown(key);
		Frames(count);
		EngineHost.KeyUp(key);
		Frames(1);
	}

	public static int Main(string[] args) {
		return Run(Console.In);
	}
}

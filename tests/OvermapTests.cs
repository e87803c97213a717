using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The overmap jobs, from New Game → Use Defaults. The army starts at (744.5, 55) in region 0, its
/// hideout just below and an enemy village up and to the left.
/// </summary>
public class OvermapTests {

	/// <summary>
	/// Play, New Game, then Space on the intro message's Use Defaults, with three frames for the
	/// overmap to build.
	/// </summary>
	private const string NewCampaign = "frames 5\npress Space\npress Space\nframes 2\npress Space\nframes 3\n";

	[Fact]
	public void ANewCampaignIsBuilt() {
		string output = GameRun.Run(NewCampaign, GameRun.NewDataFolder());
		// The hideout sits 22.2 below the knight: 55.0 - 32.8.
		Assert.Contains("New campaign: 33 regions, 100 nodes, hideout at (744.5, 32.8), the player's knight at (744.5, 55.0), 99 roamers, 20 knights", output);
	}

	[Fact]
	public void TheArmyWalksWallsStopItAndTimeRunsOnlyWhileMoving() {
		// Far down into the wall, then a little back up reaches the hideout only if the wall held.
		string script = NewCampaign + "hold DownArrow 300\nhold UpArrow 60\npress Space\nframes 1\nscreen\npress Z\n"
			+ "frames 3000\nscreen\nhold F 3000\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, GameRun.NewDataFolder()));
		Assert.Contains("Window_NodeInfo/Title [Text] HIDEOUT", screens[0]);
		// After 3000 idle frames Line_4 is still empty, and it fills only once F has been held.
		Assert.Contains("Window_OvermapFeed/Line_4 [Text] \n", screens[1]);
		Assert.Contains("Window_OvermapFeed/Line_4 [Text] Friendly Outpost", screens[2]);
	}

	[Fact]
	public void NodesOpenTheirWindowsAndABattleIsConfirmedOrCancelled() {
		// Up 60 and left 70 frames reach the village. Down and Space cancel the battle window,
		// then Space twice reopens and confirms it.
		string script = NewCampaign + "hold UpArrow 60\nhold LeftArrow 70\npress Space\nframes 1\nscreen\npress DownArrow\npress Space\nframes 1\nscreen\n"
			+ "press Space\nframes 1\npress Space\nframes 2\n";
		string output = GameRun.Run(script, GameRun.NewDataFolder());
		List<string> screens = GameRun.Screens(output);
		Assert.Contains("OvermapWindow_Battle/Title [Text] BATTLE: VILLAGE", screens[0]);
		Assert.Contains("OvermapWindow_Battle/Attackers [Text] Attackers: 30", screens[0]);
		Assert.Contains("OvermapWindow_Battle/Defenders [Text] Defenders: 29", screens[0]);
		Assert.DoesNotContain("OvermapWindow_Battle", screens[1]);
		Assert.Contains("OvermapWindow_Battle: attack Village, 30 vs 29\n", output);
		Assert.Contains("Loader.Load(GameScene)", output);
	}

	[Fact]
	public void SeveralTargetsInReachOpenTheChoiceAndBackspaceTheUpgrades() {
		// A mine built beside the hideout puts two things in reach.
		string script = NewCampaign + "hold DownArrow 20\npress Delete\npress RightArrow\npress Space\nframes 1\npress Space\nframes 1\nscreen\n"
			+ "press Space\nframes 1\nscreen\npress Z\npress Backspace\nframes 1\nscreen\npress Z\nframes 1\nscreen\n";
		List<string> screens = GameRun.Screens(GameRun.Run(script, GameRun.NewDataFolder()));
		Assert.Contains("Window_MultipleActions/Entries/Entry_0/Text [Text] HIDEOUT: 0 soldiers", screens[0]);
		Assert.Contains("Window_MultipleActions/Entries/Entry_1/Text [Text] MINE: 10 soldiers", screens[0]);
		Assert.Contains("Window_NodeInfo/Title [Text] HIDEOUT", screens[1]);
		// Backspace opens the upgrades window from the map, and Z closes it again.
		Assert.Contains("Window_PlayerUpgrades_2/Gold [Text] Gold: 850", screens[2]);
		Assert.DoesNotContain("Window_PlayerUpgrades_2", screens[3]);
	}

	[Fact]
	public void AnOvermapHandlerBeforeTheOvermapsInitWaitsWithoutErrors() {
		// Console output is caught over two frames, so an error in Update would show there under
		// OvermapHandler.Update.
		TextWriter stdout = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		GameObject go = new GameObject("OvermapHandler");
		go.AddComponent<OvermapHandler>();
		EngineHost.RunFrame();
		EngineHost.RunFrame();
		UnityEngine.Object.Destroy(go);
		Console.SetOut(stdout);
		Assert.DoesNotContain("OvermapHandler.Update", log.ToString());
	}
}

using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// Combos, knight intros and second chance, played from the start. Keys: C is the X button, X the Y
/// button, Space A (dash), Z B (counter), F opens the combo window.
/// </summary>
public class CombosTests {

	private const string NewCampaign = "frames 5\npress Space\npress Space\nframes 2\npress Space\nframes 3\n";
	private const string Continue = "frames 5\npress Space\npress Space\nframes 3\n";
	// Attack, wait for the scene, close the controls tutorial (its Space dashes the knight down).
	private const string Attack = "press Space\nframes 1\npress Space\nframes 60\npress Space\n";
	// The roamer up and to the right: walk back up, dash right, step into the minions' way, then
	// strike (C) and counter (Z) until three bars are full.
	private const string FillBarsOnTheRoamer = "hold RightArrow 150\nhold UpArrow 120\nhold F 30\n" + Attack
		+ "hold UpArrow 50\nhold RightArrow 50\npress Space\nhold RightArrow 100\n";
	// The knight Bryce the Resolute with 40 soldiers roams above the start.
	private const string AttackBryce = NewCampaign + "hold RightArrow 150\nhold UpArrow 300\n" + Attack;

	/// <summary>
	/// Only Spike is known at level 0 and the later combos take many battles of experience: a new
	/// campaign is saved at once, its player level set to 12 in the save (all combos known), and
	/// Continue brings it back.
	/// </summary>
	internal static string Level12Campaign() {
		string gameData = GameRun.NewDataFolder();
		GameRun.Run(NewCampaign + "press Escape\npress DownArrow\npress Space\nframes 1\npress Z\n", gameData);
		foreach (string save in Directory.GetFiles(gameData, "*.sav", SearchOption.AllDirectories)) {
			string content = File.ReadAllText(save);
			File.WriteAllText(save, Regex.Replace(content, "^([^#]*#SAVELOAD#[^#]*#GAMESTATE#[^#]*#GAMESTATE#[^#]*#GAMESTATE#)0#", "${1}12#"));
		}
		return gameData;
	}

	/// <summary>Three bars, then the combo window and the keys of a combo; then `after`.</summary>
	private static string Combo(string keys, string after) {
		StringBuilder script = new StringBuilder(Continue + FillBarsOnTheRoamer);
		for (int i = 0; i < 40; i++) script.Append("press C\nframes 3\npress Z\nframes 3\n");
		script.Append("press F\nframes 2\nscreen\n");
		foreach (string key in keys.Split(' ')) script.Append("press " + key + "\nframes 2\n");
		return script.Append(after).ToString();
	}

	private static int Number(string output, string pattern) {
		Match match = Regex.Match(output, pattern);
		return match.Success ? int.Parse(match.Groups[1].Value) : -1;
	}

	[Fact]
	public void BoltPiercesTheEnemiesInALine() {
		// Y, X, X, Y with the stick at rest: the bolt flies right, into the minions coming on.
		string output = GameRun.Run(Combo("X C C X", "frames 1200\n"), Level12Campaign());
		Assert.Contains("Combo: Bolt", output);
		int kills = Number(output, @"MostKillsSingleCombo -> (\d+)");
		Assert.True(kills >= 2, "combo kills: " + kills);
	}

	/// <summary>
	/// The enemy village up and to the left: counter (Z) the archers' arrows in front of it until the
	/// bars are full, enter `keys` in the combo window, then walk up and right into the arrows.
	/// </summary>
	private static string IntoTheArrows(string keys) {
		StringBuilder script = new StringBuilder(Continue + "hold UpArrow 60\nhold LeftArrow 70\n" + Attack + "hold RightArrow 230\n");
		for (int i = 0; i < 55; i++) script.Append("press Z\nframes 3\n");
		script.Append("press F\nframes 2\n");
		foreach (string key in keys.Split(' ')) script.Append("press " + key + "\nframes 2\n");
		return script.Append("hold UpArrow 30\nhold RightArrow 80\nframes 400\n").ToString();
	}

	[Fact]
	public void ShieldDeflectsTheArrows() {
		// B, B, B, B: the arrows that fell the knight without it glance off the shield.
		string shielded = GameRun.Run(IntoTheArrows("Z Z Z Z"), Level12Campaign());
		Assert.Contains("Combo: Shield", shielded);
		Assert.DoesNotContain("Player died", shielded);
		string bare = GameRun.Run(IntoTheArrows("C C C C"), Level12Campaign());
		Assert.Contains("Combo failed", bare);
		Assert.Contains("Player died", bare);
	}

	[Fact]
	public void RefreshAndSuperSelfShowTheirBarsForTheirTime() {
		// A, A, A, A: Refresh; X, Y, A, B: SuperSelf, the world slows while its bar drains. Then everything is back.
		foreach (string[] combo in new string[][] { new string[] { "Space Space Space Space", "Refresh", "REFRESH" }, new string[] { "C X Space Z", "SuperSelf", "SUPER SELF" } }) {
			string output = GameRun.Run(Combo(combo[0], "frames 60\nscreen\nframes 600\nscreen\nframes 600\n"), Level12Campaign());
			Assert.Contains("Combo: " + combo[1], output);
			var screens = GameRun.Screens(output);
			Assert.Contains("Window_Combo_" + combo[1] + "/Bar/Text [Text] " + combo[2], screens[1]);
			Assert.DoesNotContain("Window_Combo_" + combo[1], screens[2]);
			Assert.Contains("Player won Wilderness", output);
			Assert.DoesNotContain("Error", output);
		}
	}

	/// <summary>
	/// In front of the village with 42 specials (4 bars): a 3-bar combo, then the Y button (key X)
	/// struck at the melee minions below and to the right; the combo window then shows the bars.
	/// </summary>
	private static string ThreeBarsThenY(string keys) {
		StringBuilder script = new StringBuilder(Continue + "hold UpArrow 60\nhold LeftArrow 70\n" + Attack + "hold RightArrow 230\n");
		for (int i = 0; i < 50; i++) script.Append("press Z\nframes 3\n");
		script.Append("press F\nframes 2\n");
		foreach (string key in keys.Split(' ')) script.Append("press " + key + "\nframes 2\n");
		script.Append("frames 60\nhold DownArrow 3\n");
		for (int i = 0; i < 30; i++) script.Append("press X\nframes 6\n");
		script.Append("hold RightArrow 20\n");
		for (int i = 0; i < 30; i++) script.Append("press X\nframes 6\n");
		return script.Append("press F\nframes 2\nscreen\n").ToString();
	}

	[Fact]
	public void SuperSelfMarksTheEnemiesForQuickKills() {
		// SuperSelf leaves the enemies with two "any" buttons: the Y button fells them and refills a
		// bar. After Earthshatter (also 3 bars) their X buttons take no Y.
		string output = GameRun.Run(ThreeBarsThenY("C X Space Z"), Level12Campaign());
		Assert.Contains("Combo: SuperSelf", output);
		Assert.DoesNotContain("Container/Healing/InsufficientBars", GameRun.Screens(output)[0]);
		output = GameRun.Run(ThreeBarsThenY("X X C C"), Level12Campaign());
		Assert.Contains("Combo: Earthshatter", output);
		Assert.Contains("Container/Healing/InsufficientBars", GameRun.Screens(output)[0]);
	}

	[Fact]
	public void AWrongSequenceFailsAndTimeRunsOn() {
		// X, X, X, X is no combo; with time back to normal the battle is won in the next 20 s.
		string output = GameRun.Run(Combo("C C C C", "screen\nframes 1200\n"), Level12Campaign());
		Assert.Contains("Combo failed", output);
		Assert.DoesNotContain("Combo: ", output);
		Assert.Contains("ComboContainer/ComboButton [Image] Key_C_Blue", GameRun.Screens(output)[1]);
		Assert.Contains("Player won Wilderness", output);
	}

	[Fact]
	public void TooFewBarsRefuseTheCombo() {
		// SuperSlash (B, A, Y, X) costs four bars; three are full.
		string output = GameRun.Run(Combo("Z Space X C", "frames 1200\n"), Level12Campaign());
		Assert.Contains("KnownCombos/Container/SuperSlash/InsufficientBars [Text] NOT ENOUGH BARS", GameRun.Screens(output)[0]);
		Assert.DoesNotContain("KnownCombos/Container/SuperSelf/InsufficientBars", GameRun.Screens(output)[0]);
		Assert.Contains("Not enough bars for SuperSlash: 3/4", output);
		Assert.Contains("Combo failed", output);
		Assert.Contains("Player won Wilderness", output);
	}

	[Fact]
	public void AnEnemyKnightsIntroShowsItsNameAndSpaceContinues() {
		string output = GameRun.Run(AttackBryce + "hold UpArrow 120\nhold RightArrow 330\nframes 60\nscreen\npress Space\nframes 30\nscreen\n", GameRun.NewDataFolder());
		var screens = GameRun.Screens(output);
		Assert.Contains("Window_HeroIntro/Name/Text [Text] Bryce the Resolute", screens[0]);
		Assert.Contains("Window_HeroIntro/SkipIntro/Text [Text] CONTINUE", screens[0]);
		Assert.Contains("Window_CinematicBars/Top [Image]", screens[0]);
		Assert.DoesNotContain("Window_HeroIntro", screens[1]);
		Assert.DoesNotContain("Window_CinematicBars", screens[1]);
		Assert.Contains("Window_HeroInfoList/Container", screens[1]);
	}

	[Fact]
	public void TheIntroWindowsHideTheBarsOnASecondHideAndLeaveNoLanguageHandler() {
		int handlers = Localization.onChangeLanguage?.GetInvocationList().Length ?? 0;
		GameObject intro = SceneUI.Panel(null, "Window_HeroIntro");
		SceneUI.Label(SceneUI.Panel(intro.transform, "SkipIntro").transform, "Text");
		intro.AddComponent<Window_HeroIntro>();
		GameObject bars = SceneUI.Panel(null, "Window_CinematicBars");
		SceneUI.Panel(bars.transform, "Top");
		SceneUI.Panel(bars.transform, "Bot");
		bars.AddComponent<Window_CinematicBars>();
		Window_CinematicBars.Show(.3f, Window_CinematicBars.State.Show);
		for (int i = 0; i < 30; i++) EngineHost.RunFrame();
		Window_CinematicBars.Show(.3f, Window_CinematicBars.State.Hide);
		Window_CinematicBars.Show(.3f, Window_CinematicBars.State.Hide);
		for (int i = 0; i < 30; i++) EngineHost.RunFrame();
		Assert.False(Window_CinematicBars.IsVisible_Static());
		Object.Destroy(intro);
		Object.Destroy(bars);
		EngineHost.RunFrame();
		Assert.Equal(handlers, Localization.onChangeLanguage?.GetInvocationList().Length ?? 0);
	}

	// Straight right into Bryce's squads: the knight falls and the second chance starts.
	private const string IntoTheSquads = AttackBryce + "hold UpArrow 44\nhold RightArrow 300\nframes 60\nscreen\n";

	[Fact]
	public void CompletingTheSecondChanceRevivesTheKnight() {
		// Every prompt key in turn: a press that is not the prompt is ignored.
		StringBuilder script = new StringBuilder(IntoTheSquads);
		for (int i = 0; i < 6; i++) script.Append("press C\npress X\npress Space\npress Z\n");
		string output = GameRun.Run(script.Append("screen\n").ToString(), GameRun.NewDataFolder());
		var screens = GameRun.Screens(output);
		Assert.Contains("Window_SecondChance/Correct [Text] 0/5", screens[0]);
		Assert.Contains("Window_SecondChance/Correct [Text] 5/5", screens[1]);
		Assert.Contains("Window_SecondChance/Message [Text] REVIVED!", screens[1]);
		Assert.Contains("Player second chance won", output);
		Assert.DoesNotContain("Player died", output);
	}

	[Fact]
	public void LettingTheSecondChanceRunOutEndsInDeath() {
		string output = GameRun.Run(IntoTheSquads + "frames 400\n", GameRun.NewDataFolder());
		Assert.Contains("Window_SecondChance/Title [Text] SECOND CHANCE", GameRun.Screens(output)[0]);
		Assert.Contains("Player died", output);
		Assert.DoesNotContain("Player second chance won", output);
	}
}

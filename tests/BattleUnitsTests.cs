using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle's actors, played from the start: the wilderness battle against the roamer up and to the
/// right of the start (its minions come down the middle of the map), the enemy village up and to the
/// left and the enemy outpost to the right (its mine and mini turret). Keys: C is the X button, X the
/// Y button, Space dashes, Z counters, F opens the combo window.
/// </summary>
public class BattleUnitsTests {

	private const string NewCampaign = "frames 5\npress Space\npress Space\nframes 2\npress Space\nframes 3\n";
	// Attack, wait for the scene, close the controls tutorial.
	private const string Attack = "press Space\nframes 1\npress Space\nframes 60\npress Space\n";
	private const string AttackRoamer = NewCampaign + "hold RightArrow 150\nhold UpArrow 120\nhold F 30\n" + Attack;
	private const string AttackVillage = NewCampaign + "hold UpArrow 60\nhold LeftArrow 70\n" + Attack;
	private const string AttackOutpost = NewCampaign + "hold RightArrow 230\nhold DownArrow 80\n" + Attack;
	// The Space that closes the tutorial dashes the knight down; walk back up, right, then dash right
	// into the minions' way.
	private const string WalkAndDash = AttackRoamer + "hold UpArrow 44\nhold RightArrow 50\npress Space\n";

	/// <summary>The kills by the player that MapResults logs when the battle ends, or -1.</summary>
	private static int Kills(string output) {
		Match match = Regex.Match(output, @"MapResults: battle over after \d+ s, (\d+) kills by the player");
		return match.Success ? int.Parse(match.Groups[1].Value) : -1;
	}

	/// <summary>The key pressed every 6 frames, 150 times, then the battle runs out.</summary>
	private static string Strikes(string key) {
		StringBuilder script = new StringBuilder(WalkAndDash);
		for (int i = 0; i < 150; i++) script.Append("press " + key + "\nframes 6\n");
		return script.Append("frames 600\n").ToString();
	}

	[Fact]
	public void TheKnightWalksDashesAndKillsAMinionWithItsButtons() {
		// A minion takes X, X, X (key C); the Y button (key X) on it only flashes.
		string kill = GameRun.Run(Strikes("C"), GameRun.NewDataFolder());
		Assert.Contains("Player won Wilderness", kill);
		Assert.True(Kills(kill) >= 1, "kills: " + Kills(kill));
		// Each kill by the player is worth 2 gold and goes to the most-kills leaderboard.
		Assert.Contains("Battle results: won, gold " + 2 * Kills(kill) + ",", kill);
		Assert.Contains("Uploading leaderboard score: MostKillsSingleBattle -> " + Kills(kill), kill);
		string wrong = GameRun.Run(Strikes("X"), GameRun.NewDataFolder());
		Assert.Contains("Player won Wilderness", wrong);
		Assert.Equal(0, Kills(wrong));
	}

	/// <summary>Z pressed every 4 frames (or not), then Spike (Y, Y, Y, Y: key X) in the combo window.</summary>
	private static string CountersThenSpike(bool counter) {
		StringBuilder script = new StringBuilder(WalkAndDash);
		for (int i = 0; i < 150; i++) script.Append(counter ? "press Z\nframes 2\n" : "frames 4\n");
		script.Append("press F\nframes 2\n");
		for (int i = 0; i < 4; i++) script.Append("press X\nframes 2\n");
		return script.Append("frames 600\n").ToString();
	}

	[Fact]
	public void CounteringSwingsAndArrowsFillsTheComboBars() {
		// Without a strike, only counters (3 specials each, 10 to a bar) can pay for Spike.
		string countered = GameRun.Run(CountersThenSpike(true), GameRun.NewDataFolder());
		Assert.Contains("Combo: Spike", countered);
		string plain = GameRun.Run(CountersThenSpike(false), GameRun.NewDataFolder());
		Assert.Contains("Not enough bars for Spike: 0/1", plain);
	}

	[Fact]
	public void AnEnemyKnightFightsWithItsSquads() {
		// A knight with 40 soldiers roams above the start: walking up into it starts its battle; the knight leads in.
		string script = NewCampaign + "hold RightArrow 150\nhold UpArrow 300\n" + Attack + "hold RightArrow 100\nframes 2900\n";
		string output = GameRun.Run(script, GameRun.NewDataFolder());
		Assert.Contains("OvermapWindow_Battle: attack Wilderness, 30 vs 40", output);
		Assert.Contains("Bryce the Resolute: L4", output);
		Assert.Contains("Knight skill: Bryce the Resolute FovAttack", output);
	}

	[Fact]
	public void StunnersStunTheKnight() {
		// Region 0's soldiers are below the level that throws stun rocks and no knight is here: only a
		// stunner's strike stuns the knight walking into the village.
		string output = GameRun.Run(AttackVillage + "hold RightArrow 300\nframes 200\n", GameRun.NewDataFolder());
		Assert.Contains("Player stunned", output);
	}

	[Fact]
	public void TheOutpostMineSendsACartThatReachesItsCapturePoint() {
		// The knight and his squads stay at the start, out of every fight: the one enemy lost by the
		// retreat is the cart, gone at its capture point.
		string output = GameRun.Run(AttackOutpost + "frames 2000\npress Escape\nframes 1\npress DownArrow\nframes 1\npress Space\nframes 5\n", GameRun.NewDataFolder());
		Assert.Contains("Mine sent a cart", output);
		Assert.Contains("Casualties: friendlies 0, enemies 1", output);
	}

	[Fact]
	public void TheOutpostMiniTurretShootsTheKnightAndHisSoldiers() {
		// Up, then right along the top, the knight stays out of the defenders' reach and comes into the
		// turret's: its shot stuns him, then it turns on his soldiers following.
		string output = GameRun.Run(AttackOutpost + "hold UpArrow 200\nhold RightArrow 200\nframes 300\n", GameRun.NewDataFolder());
		int shot = output.IndexOf("Mini turret fires at PlayerInstance");
		Assert.True(shot >= 0 && output.IndexOf("Player stunned", shot) > shot, output);
		Assert.Contains("Mini turret fires at Friendly_Minion(Clone)", output);
	}

	[Fact]
	public void AnEnemySquadSetToDefendOrAttackTakesAnOrderOnTheTenTick() {
		// Built without a headquarters' battle: the squad is empty (so in position), one point to go for.
		Squad.Init_Static(); EnemySquadAI.Init_Static(); CapturePoint.Init_Static();
		new CapturePoint(new CapturePoint.Info("Gate", new Vector3(100, 0), false, new List<string>()), false);
		EnemyAI enemyAI = new EnemyAI((Headquarters)RuntimeHelpers.GetUninitializedObject(typeof(Headquarters)));
		foreach (EnemySquadAI.Behaviour behaviour in new[] { EnemySquadAI.Behaviour.Defend, EnemySquadAI.Behaviour.Attack }) {
			Squad squad = new Squad(Player.GamepadButton.X, Color.white);
			new EnemySquadAI(enemyAI, squad, behaviour);
			Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Time_Tick_10);
			Assert.Equal(new Vector3(100, 0), squad.GetMoveTo());
		}
	}

	[Fact]
	public void ACorpseIsMadeWithoutRandomCallsInItsFieldInitialisers() {
		// Unity, and its stand-in, refuse Random while a script is constructed.
		GameObject corpse = new GameObject("Corpse");
		corpse.SetActive(false);
		Assert.NotNull(corpse.AddComponent<Enemy_DeadBody>());
	}
}

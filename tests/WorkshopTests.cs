using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// The Workshop jobs: items in the Workshop folder loaded and listed, a pack created and uploaded, subscribed
/// from another player (the same STEAM_UGC store) and unsubscribed, and a workshop weapon in a new game.
/// Subscribing and unsubscribing are the player's doing in Steam: the tests call the Steam stand-in for them.
/// </summary>
public class WorkshopTests {

	// Play, then up to Workshop (the last entry).
	private const string OpenWorkshop = "frames 5\npress Space\npress UpArrow\npress Space\nframes 2\n";
	/// <summary>
	/// Play, New Game, then Left to Customize on the intro message.
	/// </summary>
	private const string Customize = "frames 5\npress Space\npress Space\nframes 2\npress LeftArrow\npress Space\n";
	private const string SwordIni = "Type=Weapon\nName=Fire Sword\nSpawnAs=FE\nUseCountMax=3";

	private static void WritePng(string path, int width, int height) {
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		Texture2D texture = new Texture2D(width, height);
		Color[] pixels = new Color[width * height];
		for (int i = 0; i < pixels.Length; i++) {
			// A blade down the middle, transparent around it.
			pixels[i] = (i % width > width / 2 - 16 && i % width < width / 2 + 16) ? new Color(.8f, .2f, .1f, 1f) : new Color(0f, 0f, 0f, 0f);
		}
		texture.SetPixels(pixels);
		// EncodeToPNG ignores the extension, so Cover.jpg below holds PNG bytes.
		File.WriteAllBytes(path, texture.EncodeToPNG());
	}

	private static void WriteItem(string gameData, string pack, string name, string ini) {
		// The image and the ini share the item's name inside Workshop/<pack>.
		WritePng(Path.Combine(gameData, "Workshop", pack, name + ".png"), 256, 256);
		File.WriteAllText(Path.Combine(gameData, "Workshop", pack, name + ".ini"), ini);
	}

	/// <summary>The game run with the shared Workshop store STEAM_UGC.</summary>
	private static string Run(string script, string gameData, string ugc) {
		// The old value goes back even if the run throws, so one test's store never carries into
		// the next.
		string old = Environment.GetEnvironmentVariable("STEAM_UGC");
		Environment.SetEnvironmentVariable("STEAM_UGC", ugc);
		try {
			return GameRun.Run(script, gameData);
		} finally {
			Environment.SetEnvironmentVariable("STEAM_UGC", old);
		}
	}

	/// <summary>The player of that data folder does something in Steam (the client stand-in, in-process).</summary>
	private static void InSteam(string gameData, string ugc, Action action) {
		string oldData = Environment.GetEnvironmentVariable("GAME_DATA");
		string oldUgc = Environment.GetEnvironmentVariable("STEAM_UGC");
		Environment.SetEnvironmentVariable("GAME_DATA", gameData);
		Environment.SetEnvironmentVariable("STEAM_UGC", ugc);
		try {
			// Shutdown comes first so that Init starts a client on the folders just set.
			SteamAPI.Shutdown();
			Assert.True(SteamAPI.Init());
			action();
			// Callbacks run before Shutdown so the action's results are delivered.
			SteamAPI.RunCallbacks();
		} finally {
			SteamAPI.Shutdown();
			Environment.SetEnvironmentVariable("GAME_DATA", oldData);
			Environment.SetEnvironmentVariable("STEAM_UGC", oldUgc);
		}
	}

	private static void Subscribe(string gameData, string ugc, ulong id) {
		InSteam(gameData, ugc, delegate { SteamUGC.SubscribeItem(new PublishedFileId_t(id)); });
	}

	/// <summary>An item published by another player, as the game's upload does it: created, then its content submitted.</summary>
	private static ulong Publish(string ugc, string content) {
		// id stays 0 unless the create callback fires.
		ulong id = 0;
		InSteam(GameRun.NewDataFolder(), ugc, delegate {
			CallResult<CreateItemResult_t> created = CallResult<CreateItemResult_t>.Create(delegate (CreateItemResult_t result, bool ioFailure) {
				id = result.m_nPublishedFileId.m_PublishedFileId;
			});
			created.Set(SteamUGC.CreateItem(new AppId_t(0), EWorkshopFileType.k_EWorkshopFileTypeCommunity));
			// The id comes from the callback, so callbacks must run before StartItemUpdate uses
			// it.
			SteamAPI.RunCallbacks();
			UGCUpdateHandle_t update = SteamUGC.StartItemUpdate(new AppId_t(0), new PublishedFileId_t(id));
			SteamUGC.SetItemContent(update, content);
			SteamUGC.SubmitItemUpdate(update, "Upload");
		});
		return id;
	}

	[Fact]
	public void AWeaponInTheWorkshopFolderIsLoadedAndListed() {
		string gameData = GameRun.NewDataFolder();
		WriteItem(gameData, "Pack", "Sword", SwordIni);
		string output = GameRun.Run(OpenWorkshop + "screen\n", gameData);
		Assert.Contains("Loading Workshop Weapon: Pack; Sword.ini", output);
		string screen = GameRun.Screens(output)[0];
		Assert.Contains("Workshop/Label_Items [Text] ITEMS (1)", screen);
		Assert.Contains("Workshop/Items/Item_0 [Text] Weapon: Fire Sword (Pack|Sword, local)", screen);
		Assert.Contains("Workshop/Entries/Upload_Pack/Text [Text] UPLOAD Pack", screen);
	}

	[Fact]
	public void ACreatedPackIsUploadedAndAnotherPlayerSubscribesAndGetsIt() {
		string ugc = GameRun.NewDataFolder();
		string uploader = GameRun.NewDataFolder();
		WritePng(Path.Combine(uploader, "Workshop", "Sword.png"), 256, 256);
		// These are loose files in the Workshop root. Create Pack names the pack Cover, after the
		// image, with Sword as its one item.
		WritePng(Path.Combine(uploader, "Workshop", "Cover.jpg"), 64, 64);
		// Create Pack, then the entries are Create Pack, Upload Cover, Upload Sword, Back.
		string output = Run(OpenWorkshop + "press Space\nframes 2\npress DownArrow\npress Space\nframes 3\nscreen\n", uploader, ugc);
		Assert.Contains("Workshop: Created pack Cover (1 items)", output);
		// The uploaded id is read from the log, and the whole output serves as the failure
		// message.
		Match uploaded = Regex.Match(output, @"Workshop: Uploaded Cover: (\d+)");
		Assert.True(uploaded.Success, output);
		ulong id = ulong.Parse(uploaded.Groups[1].Value);
		Assert.Contains("Workshop/Message [Text] Uploaded Cover: " + id, GameRun.Screens(output)[0]);
		// The store keeps each item under items/<id>: its content, preview.jpg and item.txt.
		string item = Path.Combine(ugc, "items", id.ToString());
		Assert.True(File.Exists(Path.Combine(item, "content", "Sword.png")));
		Assert.Contains("Type=Weapon", File.ReadAllText(Path.Combine(item, "content", "Sword.ini")));
		Assert.True(File.Exists(Path.Combine(item, "preview.jpg")));
		Assert.Contains("title=Cover", File.ReadAllText(Path.Combine(item, "item.txt")));

		string subscriber = GameRun.NewDataFolder();
		Subscribe(subscriber, ugc, id);
		string screen = GameRun.Screens(Run(OpenWorkshop + "screen\n", subscriber, ugc))[0];
		// A subscribed item lands in the subscriber's Workshop folder as _<id>.
		Assert.True(File.Exists(Path.Combine(subscriber, "Workshop", "_" + id, "Sword.png")));
		Assert.Contains("Workshop/Items/Item_0 [Text] Weapon: Sword (_" + id + "|Sword, downloaded " + id + ")", screen);
	}

	[Fact]
	public void AHandMadePackWithoutPreviewUploadsWithTheDefaultOneAndASubscriberGetsItInANewGame() {
		string ugc = GameRun.NewDataFolder();
		string uploader = GameRun.NewDataFolder();
		WriteItem(uploader, "Heroes", "Sword", SwordIni);
		// The entries are Create Pack, Upload Heroes, Back.
		Match uploaded = Regex.Match(Run(OpenWorkshop + "press DownArrow\npress Space\nframes 3\n", uploader, ugc), @"Workshop: Uploaded Heroes: (\d+)");
		Assert.True(uploaded.Success);
		string id = uploaded.Groups[1].Value;
		// With no cover in the pack, the bundled defaultPreview.jpg is uploaded byte for byte.
		Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Data", "defaultPreview.jpg")), File.ReadAllBytes(Path.Combine(ugc, "items", id, "preview.jpg")));

		string subscriber = GameRun.NewDataFolder();
		Subscribe(subscriber, ugc, ulong.Parse(id));
		// The subscribed weapon is counted but starts out of use: 16 of 17.
		Assert.Contains("Label_Weapon [Text] WEAPON (16/17)", Run(Customize + "screen\n", subscriber, ugc));
	}

	[Fact]
	public void AnUnsubscribedItemGoesAwayOnTheNextLoad() {
		string ugc = GameRun.NewDataFolder();
		string content = GameRun.NewDataFolder();
		WriteItem(content, "Pack", "Sword", SwordIni);
		// Published straight into the store, with no game run on the author's side.
		ulong id = Publish(ugc, Path.Combine(content, "Workshop", "Pack"));
		string player = GameRun.NewDataFolder();
		Subscribe(player, ugc, id);
		Assert.Contains("Weapon: Fire Sword (_" + id + "|Sword, downloaded " + id + ")", Run(OpenWorkshop + "screen\n", player, ugc));

		InSteam(player, ugc, delegate { SteamUGC.UnsubscribeItem(new PublishedFileId_t(id)); });
		string screen = GameRun.Screens(Run(OpenWorkshop + "screen\n", player, ugc))[0];
		// The next load deletes the _<id> folder and lists no items.
		Assert.False(Directory.Exists(Path.Combine(player, "Workshop", "_" + id)));
		Assert.Contains("Workshop/Label_Items [Text] ITEMS (0)", screen);
	}

	[Fact]
	public void AnItemInstalledWhileTheGameRunsIsSyncedAndAFailedCreationIsReported() {
		string ugc = GameRun.NewDataFolder(), content = GameRun.NewDataFolder(), player = GameRun.NewDataFolder();
		WriteItem(content, "Pack", "Sword", SwordIni);
		ulong id = Publish(ugc, Path.Combine(content, "Workshop", "Pack"));
		// The new-game lists that a sync refreshes, empty without the art that the boot scene brings.
		foreach (string list in new string[] { "weapon", "body", "helmet", "secondary" }) {
			// The private static field names must match, since GetField returns null for a missing
			// one and SetValue on it then throws.
			typeof(GameSettings).GetField("global_" + list + "SpriteArr", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new GameSettings.SpriteStruct[0]);
		}
		// The loader's folder points at the player's data and keeps its trailing slash.
		Workshop.WORKSHOP_LOC = player + "/Workshop/";
		InSteam(player, ugc, delegate {
			// Loading with the client up lets a subscription made right after be synced in while
			// the game runs.
			Workshop.LoadAll(true);
			SteamUGC.SubscribeItem(new PublishedFileId_t(id));
		});
		Assert.True(Directory.Exists(Path.Combine(player, "Workshop", "_" + id)));
		// Steam stopped: the upload's creation fails.
		string message = null;
		// InSteam has already shut Steam down, so the creation result is fed in by hand as a
		// failure.
		Workshop.Try_Upload_Workshop_Pack("_" + id, "Pack", delegate (string m) { message = "uploaded " + m; }, delegate (string m) { message = m; });
		Workshop.OnCreateItemResult(new CreateItemResult_t { m_eResult = EResult.k_EResultFail }, false);
		Assert.Equal("Upload failure k_EResultFail", message);
		// A failed creation leaves no _0 folder behind.
		Assert.False(Directory.Exists(Path.Combine(player, "Workshop", "_0")));
	}

	[Fact]
	public void ANewGameOffersTheWorkshopWeaponAndItCanBeSetInUse() {
		string gameData = GameRun.NewDataFolder();
		WriteItem(gameData, "Pack", "Sword", SwordIni);
		// Customize, then the Weapon container: its first tile is the last weapon, the workshop one; C toggles
		// its use, Z leaves the container.
		List<string> screens = GameRun.Screens(GameRun.Run(Customize + "screen\npress UpArrow\npress LeftArrow\npress UpArrow\npress Space\nscreen\n"
			+ "press C\nscreen\npress Z\nscreen\n", gameData));
		Assert.Contains("Label_Weapon [Text] WEAPON (16/17)", screens[0]);
		// The trailing newline pins the name exactly.
		Assert.Contains("Container/NewGameSettings_SpriteStructSingle(Clone)/Name [Text] Fire Sword\n", screens[1]);
		Assert.Contains("Container/NewGameSettings_SpriteStructSingle(Clone)/WorkshopIcon [Image]", screens[1]);
		Assert.Contains("ActionMenu/Name [Text] Fire Sword", screens[1]);
		Assert.Contains("ActionMenu/Use/Text [Text] NO", screens[1]);
		Assert.Contains("ActionMenu/Use/Text [Text] YES", screens[2]);
		Assert.Contains("Label_Weapon [Text] WEAPON (17/17)", screens[3]);
	}

	[Fact]
	public void AnIniOfUnknownTypeIsSkippedAndTheRestLoad() {
		string gameData = GameRun.NewDataFolder();
		WriteItem(gameData, "Pack", "Sword", SwordIni);
		// An unknown Type is logged and skipped, and the Sword in the same pack still loads.
		WriteItem(gameData, "Pack", "Spear", "Type=Spear\nName=Long Spear");
		string output = GameRun.Run(OpenWorkshop + "screen\n", gameData);
		Assert.Contains("Unknown Workshop type: Spear", output);
		string screen = GameRun.Screens(output)[0];
		Assert.Contains("Workshop/Label_Items [Text] ITEMS (1)", screen);
		Assert.Contains("Weapon: Fire Sword (Pack|Sword, local)", screen);
		Assert.DoesNotContain("Spear", screen);
	}
}

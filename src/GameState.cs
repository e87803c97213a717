using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The running campaign's state: its game mode, the player's army, gold and upgrades, and the time
/// passed on the overmap.
/// </summary>
public static class GameState {

	public enum GameMode {
		Campaign,
		NewGamePlus,
	}

	public static bool autosave = true;
	// The save file of this campaign.
	public static string saveName;
	public static GameMode gameMode;
	private static bool isInit = false;

	public static PlayerInfo playerInfo;
	public static OvermapUpgrades overmapUpgrades;
	public static int gold;
	public static float overmapTimer;
	// Set while only villages may be attacked.
	public static bool forceAttackVillage = false;

	private static Color[] skinColorArr = new Color[] {
		MyUtils.GetColor255(255, 224, 189, 255), MyUtils.GetColor255(241, 194, 125, 255), MyUtils.GetColor255(224, 172, 105, 255),
		MyUtils.GetColor255(198, 134, 66, 255), MyUtils.GetColor255(141, 85, 36, 255),
	};

	/// <summary>
	/// The player's side: the army that walks the overmap, the knight's looks and level.
	/// </summary>
	public class PlayerInfo {
		public Army army;
		public ISkeleton skeleton;
		public Overmap_Hero overmapHero;
		public int level;

		public Army GetArmy() {
			return army;
		}
		public int experience;

		/// <summary>
		/// The battle camera's default zoom (GameHandler eases to it; Hero_Intro zooms to 50).
		/// </summary>
		public float GetCameraOrthographicSize() {
			return 100f;
		}

		/// <summary>
		/// Battle experience (MapResults.CalculatePlayerExperience); 100 + 50 per level reaches the next level.
		/// </summary>
		public void AddExperience(int xp) {
			experience += xp;
			while (experience >= 100 + 50 * level) {
				experience -= 100 + 50 * level;
				level++;
				Debug.Log("Player Level Up: " + level);
			}
		}
	}

	/// <summary>
	/// What the player has improved on the overmap.
	/// </summary>
	public class OvermapUpgrades {
		public float speed = 30f;

		// Overmap units per second.
		public float GetSpeed() {
			return speed;
		}
	}

	/// <summary>
	/// A new campaign: the player's army and looks, starting gold and a clock at zero.
	/// </summary>
	public static void Init(GameMode gameMode) {
		if (isInit) return;
		isInit = true;
		SetGameMode(gameMode);
		playerInfo = new PlayerInfo();
		playerInfo.army = new Army(30);
		playerInfo.skeleton = new Skeleton(false, true);
		overmapUpgrades = new OvermapUpgrades();
		gold = 1000;
		overmapTimer = 0f;
		saveName = "Campaign_" + System.DateTime.Now.ToString("yyyyMMdd_HHmmss");
	}

	public static string Save() {
		string[] save = {
			"" + gameMode,
			"" + gold,
			MyUtils.Save_Float(overmapTimer),
			"" + playerInfo.level,
			MyUtils.Save_Float(overmapUpgrades.speed),
			saveName,
			"" + playerInfo.experience,
		};
		return string.Join("#GAMESTATE#", save);
	}

	/// <summary>
	/// The player's army, looks and knight are the loaded overmap player's, linked once the whole
	/// save is read.
	/// </summary>
	public static void Load(string save) {
		string[] content = MyUtils.SplitString(save, "#GAMESTATE#");
		isInit = true;
		SetGameMode(MyUtils.GetEnumFromString<GameMode>(content[0]));
		gold = int.Parse(content[1]);
		overmapTimer = MyUtils.Load_Float(content[2]);
		playerInfo = new PlayerInfo();
		playerInfo.level = int.Parse(content[3]);
		overmapUpgrades = new OvermapUpgrades();
		overmapUpgrades.speed = MyUtils.Load_Float(content[4]);
		saveName = content[5];
		playerInfo.experience = int.Parse(content[6]);
		SaveLoad.LinkReferences += () => {
			playerInfo.overmapHero = Overmap.overmapPlayer;
			playerInfo.army = Overmap.overmapPlayer.GetArmy();
			playerInfo.skeleton = Overmap.overmapPlayer.skeleton;
		};
	}

	/// <summary>
	/// Keeps the game mode and autosave, which the menus set before this runs.
	/// </summary>
	public static void ResetInit() {
		isInit = false;
	}

	public static void SetGameMode(GameMode gameMode) {
		GameState.gameMode = gameMode;
	}

	public static bool IsGameMode_NewGamePlus() {
		return gameMode == GameMode.NewGamePlus;
	}

	public static void AddGold(int amount) {
		gold += amount;
	}

	public static bool ShouldForceAttackVillage() {
		return forceAttackVillage;
	}

	public static void PlayerTriedToAttackNonVillage() {
		OvermapControls.isEnabled = false;
		Window_Message.Show(Localization.GetString(Localization.Key.AttackVillageFirst), delegate {
			OvermapControls.isEnabled = true;
		}, null);
	}

	/// <summary>
	/// Building needs soldiers at the army's position.
	/// </summary>
	public static bool CanBuildOvermapBuildings() {
		return playerInfo.GetArmy().soldierAmount > 0;
	}

	public static Color GetSkinColor(int index) {
		return skinColorArr[index];
	}

	public static int GetMaxSkinColorCount() {
		return skinColorArr.Length;
	}

	/// <summary>
	/// One of the player's squads in battle: the button that commands it and its units' icon colour.
	/// </summary>
	public class SquadInfo {
		public Player.GamepadButton gamepadButton;
		public Color squadColor;

		public SquadInfo(Player.GamepadButton gamepadButton, Color squadColor) {
			this.gamepadButton = gamepadButton;
			this.squadColor = squadColor;
		}
	}

	// The player's squads, one per command button; GameHandler.Awake makes a Squad of each.
	public static List<SquadInfo> playerSquadList = new List<SquadInfo>() {
		new SquadInfo(Player.GamepadButton.X, MyUtils.GetColor255(0, 149, 255, 255)),
		new SquadInfo(Player.GamepadButton.Y, MyUtils.GetColor255(255, 200, 0, 255)),
	};

	/// <summary>
	/// GameHandler.Start: the battle is set up. GameHandler.Awake turns autosave on just before (the
	/// menus turn it off while a campaign is started or loaded), so the campaign is saved as it stood
	/// when the battle began.
	/// </summary>
	public static void GameScene_Loaded() {
		if (autosave) SaveLoad.Save(null);
	}

	/// <summary>
	/// The player's combos, known by the player's level.
	/// </summary>
	public static ComboInfo comboInfo = new ComboInfo();

	/// <summary>
	/// The combo table: each combo's four buttons, its cost in specials bars, the player level it is
	/// known from and its effect values (read as float[] by the combo that runs).
	/// </summary>
	public class ComboInfo {

		/// <summary>
		/// Layouts: Spike [0] reach. Whirlwind [0] radius, [1] hits. Healing [0] health.
		/// Inspire [0] radius, [1] knights' health. Shield: none. Flurry [0] reach, [1] hits, [2] cone
		/// angle. Earthshatter [0] radius, [1] push. Refresh [0] dash recharge multiplier, [1] duration.
		/// Bolt [0] travel distance, [1] size, [2] target cap, [3] building damage. SuperSelf [0] duration, [1] dash recharge multiplier.
		/// SuperSlash [0] radius, [1] most targets.
		/// </summary>
		public object GetEffect(Player.Combo combo) {
			switch (combo) {
			default:
			case Player.Combo.Spike: return new float[] { 25f };
			case Player.Combo.Whirlwind: return new float[] { 30f, 1f };
			case Player.Combo.Healing: return new float[] { 40f };
			case Player.Combo.Inspire: return new float[] { 80f, 30f };
			case Player.Combo.Shield: return new float[] { };
			case Player.Combo.Flurry: return new float[] { 40f, 3f, 120f };
			case Player.Combo.Earthshatter: return new float[] { 50f, 20f };
			case Player.Combo.Refresh: return new float[] { 4f, 8f };
			case Player.Combo.Bolt: return new float[] { 300f, 1.5f, 10f, 30f };
			case Player.Combo.SuperSelf: return new float[] { 6f, 2f };
			case Player.Combo.SuperSlash: return new float[] { 150f, 20f };
			}
		}

		/// <summary>
		/// In Player.Combo order; Spike (all Y, the tutorial's) is known from the start.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Player.Combo> GetKnownCombos() {
			System.Collections.Generic.List<Player.Combo> list = new System.Collections.Generic.List<Player.Combo>();
			foreach (Player.Combo combo in System.Enum.GetValues(typeof(Player.Combo))) {
				if (GetLevelRequired(combo) <= playerInfo.level) list.Add(combo);
			}
			return list;
		}

		private static int GetLevelRequired(Player.Combo combo) {
			switch (combo) {
			default:
			case Player.Combo.Spike: return 0;
			case Player.Combo.Whirlwind: return 1;
			case Player.Combo.Healing: return 2;
			case Player.Combo.Shield: return 3;
			case Player.Combo.Flurry: return 4;
			case Player.Combo.Bolt: return 5;
			case Player.Combo.Inspire: return 6;
			case Player.Combo.Earthshatter: return 7;
			case Player.Combo.Refresh: return 8;
			case Player.Combo.SuperSelf: return 10;
			case Player.Combo.SuperSlash: return 12;
			}
		}

		public static string GetComboText(Player.Combo combo) {
			return Localization.GetString(MyUtils.GetEnumFromString<Localization.Key>("Combo_" + combo));
		}

		public static int GetComboBarCost(Player.Combo combo) {
			switch (combo) {
			default:
			case Player.Combo.Spike:
			case Player.Combo.Whirlwind:
			case Player.Combo.Refresh:
				return 1;
			case Player.Combo.Healing:
			case Player.Combo.Inspire:
			case Player.Combo.Shield:
			case Player.Combo.Flurry:
			case Player.Combo.Bolt:
				return 2;
			case Player.Combo.Earthshatter:
			case Player.Combo.SuperSelf:
				return 3;
			case Player.Combo.SuperSlash:
				return 4;
			}
		}

		/// <summary>
		/// Always four buttons (the combo window matches exactly four).
		/// </summary>
		public static Player.GamepadButton[] GetComboButtons(Player.Combo combo) {
			Player.GamepadButton X = Player.GamepadButton.X, Y = Player.GamepadButton.Y, A = Player.GamepadButton.A, B = Player.GamepadButton.B;
			switch (combo) {
			default:
			case Player.Combo.Spike: return new Player.GamepadButton[] { Y, Y, Y, Y };
			case Player.Combo.Whirlwind: return new Player.GamepadButton[] { X, Y, X, Y };
			case Player.Combo.Healing: return new Player.GamepadButton[] { A, B, A, B };
			case Player.Combo.Inspire: return new Player.GamepadButton[] { A, A, B, B };
			case Player.Combo.Shield: return new Player.GamepadButton[] { B, B, B, B };
			case Player.Combo.Flurry: return new Player.GamepadButton[] { X, X, Y, Y };
			case Player.Combo.Earthshatter: return new Player.GamepadButton[] { Y, Y, X, X };
			case Player.Combo.Refresh: return new Player.GamepadButton[] { A, A, A, A };
			case Player.Combo.Bolt: return new Player.GamepadButton[] { Y, X, X, Y };
			case Player.Combo.SuperSelf: return new Player.GamepadButton[] { X, Y, A, B };
			case Player.Combo.SuperSlash: return new Player.GamepadButton[] { B, A, Y, X };
			}
		}
	}

	#region Skeleton
	/// <summary>
	/// A knight's looks: which weapon, secondary, armor and helmet sets (indexes into GameSettings'
	/// active lists), head, eyes, skin colour and gloves it wears. The sprite sheets are composed
	/// from those cells on first request.
	/// </summary>
	public class Skeleton : ISkeleton {

		private const string SEPARATOR = "#SKELETON#";

		private int weaponIndex;
		private int secondaryIndex;
		private int bodyIndex;
		private int helmetIndex;
		private int headIndex;
		private int eyesIndex;
		private int skinColorIndex;
		private bool usingGloves;

		private Texture2D spriteSheet;
		private Texture2D spriteSheetOvermap;

		/// <summary>
		/// Picks random sets usable by this side; increaseUseCount counts one use of each picked set
		/// against its use limit.
		/// </summary>
		public Skeleton(bool isEnemy, bool increaseUseCount) {
			weaponIndex = GetRandomIndex(GameSettings.SpriteType.Weapon, isEnemy, increaseUseCount);
			secondaryIndex = GetRandomIndex(GameSettings.SpriteType.Secondary, isEnemy, increaseUseCount);
			bodyIndex = GetRandomIndex(GameSettings.SpriteType.Body_Down, isEnemy, increaseUseCount);
			helmetIndex = GetRandomIndex(GameSettings.SpriteType.Helmet_Down, isEnemy, increaseUseCount);
			// Heads and eyes are 128 wide cells side by side in their sheets.
			headIndex = UnityEngine.Random.Range(0, SpriteHolder.instance.heroTexture_Head.width / 128);
			eyesIndex = UnityEngine.Random.Range(0, SpriteHolder.instance.heroTexture_Eyes.width / 128);
			skinColorIndex = GameSettings.GetRandomIndex_SkinColor();
			usingGloves = UnityEngine.Random.Range(0, 2) == 0;
		}

		private Skeleton(string save) {
			string[] content = MyUtils.SplitString(save, SEPARATOR);
			weaponIndex = int.Parse(content[0]);
			secondaryIndex = int.Parse(content[1]);
			bodyIndex = int.Parse(content[2]);
			helmetIndex = int.Parse(content[3]);
			headIndex = int.Parse(content[4]);
			eyesIndex = int.Parse(content[5]);
			skinColorIndex = int.Parse(content[6]);
			usingGloves = content[7] == "1";
		}

		private static int GetRandomIndex(GameSettings.SpriteType spriteType, bool isEnemy, bool increaseUseCount) {
			if (!increaseUseCount) return GameSettings.GetRandomIndex(spriteType, isEnemy);
			int index = GameSettings.GetRandomIndex_IncreaseUseCount(spriteType, isEnemy);
			// -1: every set of this side is used up; wear the first one, as GetRandomIndex does.
			return index == -1 ? 0 : index;
		}

		/// <summary>
		/// An empty string (no skeleton saved) gives null.
		/// </summary>
		public static Skeleton Load(string save) {
			if (save == string.Empty) return null;
			return new Skeleton(save);
		}

		public string Save() {
			string[] content = new string[] {
				"" + weaponIndex,
				"" + secondaryIndex,
				"" + bodyIndex,
				"" + helmetIndex,
				"" + headIndex,
				"" + eyesIndex,
				"" + skinColorIndex,
				usingGloves ? "1" : "0",
			};
			return string.Join(SEPARATOR, content);
		}

		public Texture2D GetSkeletonSpriteSheet() {
			if (spriteSheet == null) spriteSheet = ComposeSpriteSheet(1);
			return spriteSheet;
		}

		/// <summary>
		/// The same sheet at half size, for the small knights on the overmap.
		/// </summary>
		public Texture2D GetSkeletonSpriteSheetOvermap() {
			if (spriteSheetOvermap == null) spriteSheetOvermap = ComposeSpriteSheet(2);
			return spriteSheetOvermap;
		}

		/// <summary>
		/// A 1024x640 sheet divided by scale, rows bottom-up: the 128 cells head down, up, right,
		/// hand and foot at y 0; the 256 cells helmet down, up, right and secondary at y 128; armor
		/// down, up, right and weapon at y 384.
		/// </summary>
		private Texture2D ComposeSpriteSheet(int scale) {
			Texture2D texture = new Texture2D(1024 / scale, 640 / scale, TextureFormat.RGBA32, false);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Head_Down, headIndex, skinColorIndex, eyesIndex), 128, 0, 0, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Head_Up, headIndex, skinColorIndex, eyesIndex), 128, 128, 0, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Head_Right, headIndex, skinColorIndex, eyesIndex), 128, 256, 0, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Hand, 0, skinColorIndex, usingGloves), 128, 384, 0, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Foot, 0), 128, 512, 0, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Helmet_Down, helmetIndex), 256, 0, 128, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Helmet_Up, helmetIndex), 256, 256, 128, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Helmet_Right, helmetIndex), 256, 512, 128, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Secondary, secondaryIndex), 256, 768, 128, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Body_Down, bodyIndex), 256, 0, 384, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Body_Up, bodyIndex), 256, 256, 384, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Body_Right, bodyIndex), 256, 512, 384, scale);
			SetCell(texture, GameSettings.GetColorArr(GameSettings.SpriteType.Weapon, weaponIndex), 256, 768, 384, scale);
			texture.Apply();
			return texture;
		}

		/// <summary>
		/// Writes a size x size cell at (x, y), keeping every scale-th pixel.
		/// </summary>
		private static void SetCell(Texture2D texture, Color[] cell, int size, int x, int y, int scale) {
			int scaledSize = size / scale;
			Color[] scaledCell = new Color[scaledSize * scaledSize];
			for (int j = 0; j < scaledSize; j++) {
				for (int i = 0; i < scaledSize; i++) {
					scaledCell[j * scaledSize + i] = cell[j * scale * size + i * scale];
				}
			}
			texture.SetPixels(x / scale, y / scale, scaledSize, scaledSize, scaledCell);
		}
	}
	#endregion
}

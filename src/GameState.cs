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
		Window_Message.Show("Attack a village first!", delegate {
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

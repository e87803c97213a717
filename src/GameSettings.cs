/*
 * Keeps the catalogue of equipment sprites (weapons, secondaries, armor and helmets) and decides
 * which entries may be picked for enemies or for friendlies. Global_Init fills the global arrays
 * with built-in defaults. Add_WorkshopAssets or RecheckWorkshop append workshop sprites to those
 * arrays, and Init or Init_Defaults then clone them into the active arrays. Every selection,
 * use-count, pixel lookup and save works on the active arrays. An entry's name starts with 'd' for
 * a built-in sprite and 'w' for a workshop sprite, and on load the pixels are rebuilt from that
 * name. All of this is shared static state, so Global_Init must run before Init, Init_Defaults or
 * Add_WorkshopAssets, and Init, Init_Defaults or Load must run before any lookup.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GameSettings {

	/// <summary>
	/// The Down, Up and Right members name the three facings of body, helmet and head sprites.
	/// Body_Down and Helmet_Down also serve as the keys for the whole armor and helmet categories
	/// in the array lookups.
	/// </summary>
	public enum SpriteType {
		Weapon,
		Secondary,
		Body_Down,
		Body_Up,
		Body_Right,
		Helmet_Down,
		Helmet_Up,
		Helmet_Right,
		Hand,
		Foot,
		Head_Down,
		Head_Up,
		Head_Right,
	}

	// Defaults
	private static SpriteStruct[] global_weaponSpriteArr;
	/// <summary>
	/// The global arrays hold the built-in defaults followed by any appended workshop sprites. The
	/// active arrays below are clones of them, so edits to active entries never reach these.
	/// </summary>
	private static SpriteStruct[] global_bodySpriteArr;
	private static SpriteStruct[] global_helmetSpriteArr;
	private static SpriteStruct[] global_secondarySpriteArr;

	// Active
	private static SpriteStruct[] weaponSpriteArr;
	/// <summary>
	/// The active arrays are what selection, use counting, GetColorArr and Save work on; an index
	/// handed out by GetPossibleIndexes is a slot in one of these.
	/// </summary>
	private static SpriteStruct[] bodySpriteArr;
	private static SpriteStruct[] helmetSpriteArr;
	private static SpriteStruct[] secondarySpriteArr;

	private static string[] knightFirstNameArr;
	private static string[] knightLastNameArr;
	private static string[] knightFullNameArr;

	/// <summary>
	/// One selectable sprite: its down-facing pixels in colorArr, the up and right facings for
	/// armor and helmets, which sides may use it, and how often.
	/// </summary>
	public class SpriteStruct {
		public Color[] colorArr;
		public Color[] colorArrUp;
		public Color[] colorArrRight;
		public SpriteType spriteType;
		public string name;
		public string nameReadable;
		public bool canUseFriendly;
		public bool canUseEnemy;
		public int useCount;
		/// <summary>
		/// useCount only grows while useCountMax is above zero, so a max of zero or less means
		/// unlimited use.
		/// </summary>
		public int useCountMax;
		/// <summary>
		/// inUse is toggled by the ChangeInUse_ methods. Save does not write it, so every loaded or
		/// cloned entry starts with it true.
		/// </summary>
		public bool inUse = true;

		/// <summary>
		/// Builds a built-in entry from a name of the form
		/// "d_&lt;type&gt;_&lt;index&gt;_&lt;E|F&gt;" and reads its pixels from the shared atlases
		/// through GetDefaultColorArr.
		/// </summary>
		public SpriteStruct(string name, string nameReadable, SpriteType spriteType, bool canUseFriendly, bool canUseEnemy) {
			this.name = name;
			this.nameReadable = nameReadable;
			this.spriteType = spriteType;
			this.canUseFriendly = canUseFriendly;
			this.canUseEnemy = canUseEnemy;
			int index;
			bool isEnemy;
			// The out argument reuses the spriteType parameter, so the checks below test the type
			// parsed from the name while the field keeps the value passed in.
			GetNameInfo(name, out spriteType, out index, out isEnemy);
			colorArr = GetDefaultColorArr(name);
			// Only armor and helmets get up and right facings; for "d_Body_Down_2_F" this reads
			// the friendly Body_Up and Body_Right strips at index 2.
			if (spriteType == SpriteType.Body_Down) {
				colorArrUp = GetDefaultColorArr(SpriteType.Body_Up, index, isEnemy);
				colorArrRight = GetDefaultColorArr(SpriteType.Body_Right, index, isEnemy);
			}
			if (spriteType == SpriteType.Helmet_Down) {
				colorArrUp = GetDefaultColorArr(SpriteType.Helmet_Up, index, isEnemy);
				colorArrRight = GetDefaultColorArr(SpriteType.Helmet_Right, index, isEnemy);
			}
		}

		/// <summary>
		/// Wraps a workshop sprite. The "w_" prefix lets IsWorkshop, IsDefault and the save-string
		/// constructor tell it apart from a built-in entry.
		/// </summary>
		public SpriteStruct(Workshop_IndividualSprite workshopIndividualSprite) {
			name = "w_" + workshopIndividualSprite.GetWorkshopName();
			canUseFriendly = workshopIndividualSprite.CanUseFriendly();
			canUseEnemy = workshopIndividualSprite.CanUseEnemy();
			nameReadable = workshopIndividualSprite.spriteName;
			useCountMax = workshopIndividualSprite.useCountMax;

			// Workshop helmets and armor map to the Down members, because those are the category
			// keys used everywhere else.
			switch (workshopIndividualSprite.type) {
			case Workshop_IndividualSprite.Type.Weapon:
				spriteType = SpriteType.Weapon;
				break;
			case Workshop_IndividualSprite.Type.Secondary:
				spriteType = SpriteType.Secondary;
				break;
			case Workshop_IndividualSprite.Type.Helmet:
				spriteType = SpriteType.Helmet_Down;
				break;
			case Workshop_IndividualSprite.Type.Armor:
				spriteType = SpriteType.Body_Down;
				break;
			}

			LoadWorkshopTexture(workshopIndividualSprite.GetWorkshopName());
		}

		/// <summary>
		/// Rebuilds an entry from the six fields written by Save, read in the same order.
		/// </summary>
		public SpriteStruct(string save) {
			string[] saveArr = MyUtils.SplitString(save, "#SPRITESTRUCT#");
			name = saveArr[0];
			canUseFriendly = saveArr[1] == "1";
			canUseEnemy = saveArr[2] == "1";
			useCount = int.Parse(saveArr[3]);
			useCountMax = int.Parse(saveArr[4]);
			spriteType = MyUtils.GetEnumFromString<SpriteType>(saveArr[5]);

			// Built-in entries re-derive their type and pixels from the name, overwriting the
			// spriteType just parsed. Workshop entries strip the two-character "w_" prefix and
			// look the sprite up again.
			if (name[0] == 'd') {
				int index;
				bool isEnemy;
				GetNameInfo(name, out spriteType, out index, out isEnemy);
				colorArr = GetDefaultColorArr(name);
				if (spriteType == SpriteType.Body_Down) {
					colorArrUp = GetDefaultColorArr(SpriteType.Body_Up, index, isEnemy);
					colorArrRight = GetDefaultColorArr(SpriteType.Body_Right, index, isEnemy);
				}
				if (spriteType == SpriteType.Helmet_Down) {
					colorArrUp = GetDefaultColorArr(SpriteType.Helmet_Up, index, isEnemy);
					colorArrRight = GetDefaultColorArr(SpriteType.Helmet_Right, index, isEnemy);
				}
			} else {
				LoadWorkshopTexture(name.Substring(2));
			}
		}

		/// <summary>
		/// Copies pixels from the workshop texture. If the sprite is no longer found, colorArr
		/// stays null and GetColorArr falls back to slot 0 of the category.
		/// </summary>
		private void LoadWorkshopTexture(string workshopName) {
			Workshop_IndividualSprite workshop_IndividualSprite = Workshop.GetWorkshopIndividualSprite(workshopName);
			if (workshop_IndividualSprite == null) {
				colorArr = null;
				return;
			}
			Texture2D spriteTexture = workshop_IndividualSprite.texture;
			// Unity reads pixel blocks from the bottom-left corner. An armor or helmet texture
			// therefore holds up at y 0, right at y 256 and down at y 512, and needs to be at
			// least 256 wide and 768 tall.
			switch (workshop_IndividualSprite.type) {
			case Workshop_IndividualSprite.Type.Weapon:
				colorArr = spriteTexture.GetPixels(0, 0, 256, 256);
				break;
			case Workshop_IndividualSprite.Type.Secondary:
				colorArr = spriteTexture.GetPixels(0, 0, 256, 256);
				break;
			case Workshop_IndividualSprite.Type.Helmet:
				colorArr = spriteTexture.GetPixels(0, 512, 256, 256);
				colorArrUp = spriteTexture.GetPixels(0, 0, 256, 256);
				colorArrRight = spriteTexture.GetPixels(0, 256, 256, 256);
				break;
			case Workshop_IndividualSprite.Type.Armor:
				colorArr = spriteTexture.GetPixels(0, 512, 256, 256);
				colorArrUp = spriteTexture.GetPixels(0, 0, 256, 256);
				colorArrRight = spriteTexture.GetPixels(0, 256, 256, 256);
				break;
			}
		}

		/// <summary>
		/// Each call allocates a new 256 by 256 texture with mipmaps, so colorArr needs 65,536
		/// entries. Apply uploads the pixels so the texture can be drawn.
		/// </summary>
		public Texture2D GetTexture2D() {
			Texture2D texture2D = new Texture2D(256, 256, TextureFormat.RGBA32, true);
			texture2D.SetPixels(0, 0, 256, 256, colorArr);
			texture2D.Apply();
			return texture2D;
		}

		/// <summary>
		/// Both checks read the first character of name, so name must be non-empty.
		/// </summary>
		public bool IsDefault() {
			return name[0] == 'd';
		}

		public bool IsWorkshop() {
			return name[0] == 'w';
		}

		/// <summary>
		/// With useCountMax at zero or below the counter never moves, so such entries never run
		/// out.
		/// </summary>
		public void IncreaseUseCount() {
			if (useCountMax > 0) {
				useCount++;
			}
		}

		/// <summary>
		/// Rejects unselected entries first, then exhausted ones, then checks the side. For
		/// example, useCountMax 3 with useCount 3 gives false even when canUseEnemy is true.
		/// </summary>
		public bool CanUse(bool isEnemy) {
			if (!inUse) {
				return false;
			}
			if (useCountMax > 0 && useCount >= useCountMax) {
				return false;
			}
			if (isEnemy) {
				return canUseEnemy;
			}
			return canUseFriendly;
		}

		/// <summary>
		/// Round-trips through Save and the string constructor, so the clone gets fresh pixel
		/// arrays and inUse true. nameReadable is not in the save string and is copied across by
		/// hand.
		/// </summary>
		public SpriteStruct Clone() {
			return new SpriteStruct(Save()) { nameReadable = nameReadable };
		}

		public static string Save_Static(SpriteStruct spriteStruct) {
			return spriteStruct.Save();
		}

		/// <summary>
		/// Six fields are joined by "#SPRITESTRUCT#"; a fresh enemy default weapon gives
		/// "d_Weapon_0_E#SPRITESTRUCT#0#SPRITESTRUCT#1#SPRITESTRUCT#0#SPRITESTRUCT#0#SPRITESTRUCT#Weapon".
		/// </summary>
		public string Save() {
			string[] saveArr = new string[] {
				name,
				canUseFriendly ? "1" : "0",
				canUseEnemy ? "1" : "0",
				useCount + "",
				useCountMax + "",
				spriteType + ""
			};
			return string.Join("#SPRITESTRUCT#", saveArr);
		}

		/// <summary>
		/// An empty string stands for no entry and yields null.
		/// </summary>
		public static SpriteStruct Load(string save) {
			if (save == string.Empty) {
				return null;
			}
			return new SpriteStruct(save);
		}
	}

	/// <summary>
	/// Builds 16 weapons, 16 armors and 16 helmets (indexes 0 to 7 per side) and 10 secondaries (0
	/// to 4 per side), with enemy entries first in each. It replaces the global arrays, dropping
	/// any workshop entries added earlier.
	/// </summary>
	public static void Global_Init() {
		Debug.Log("GameSettings.Global_Init();");
		// Set Weapon default
		List<SpriteStruct> spriteStructList = new List<SpriteStruct>();
		// These names must match the pattern GetNameInfo parses, and each index becomes the x
		// offset 256 * index in the atlas.
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Weapon_" + i + "_E", "Default Enemy Weapon " + (i + 1), SpriteType.Weapon, false, true));
		}
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Weapon_" + i + "_F", "Default Friendly Weapon " + (i + 1), SpriteType.Weapon, true, false));
		}
		global_weaponSpriteArr = spriteStructList.ToArray();

		// Set Body default
		spriteStructList = new List<SpriteStruct>();
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Body_Down_" + i + "_E", "Default Enemy Armor " + (i + 1), SpriteType.Body_Down, false, true));
		}
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Body_Down_" + i + "_F", "Default Friendly Armor " + (i + 1), SpriteType.Body_Down, true, false));
		}
		global_bodySpriteArr = spriteStructList.ToArray();

		// Set Helmet default
		spriteStructList = new List<SpriteStruct>();
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Helmet_Down_" + i + "_E", "Default Enemy Helmet " + (i + 1), SpriteType.Helmet_Down, false, true));
		}
		for (int i = 0; i < 8; i++) {
			spriteStructList.Add(new SpriteStruct("d_Helmet_Down_" + i + "_F", "Default Friendly Helmet " + (i + 1), SpriteType.Helmet_Down, true, false));
		}
		global_helmetSpriteArr = spriteStructList.ToArray();

		// Set Secondary default
		spriteStructList = new List<SpriteStruct>();
		for (int i = 0; i < 5; i++) {
			spriteStructList.Add(new SpriteStruct("d_Secondary_" + i + "_E", "Default Enemy Secondary " + (i + 1), SpriteType.Secondary, false, true));
		}
		for (int i = 0; i < 5; i++) {
			spriteStructList.Add(new SpriteStruct("d_Secondary_" + i + "_F", "Default Friendly Secondary " + (i + 1), SpriteType.Secondary, true, false));
		}
		global_secondarySpriteArr = spriteStructList.ToArray();
	}

	/// <summary>
	/// Keeps only the entries whose name starts with 'd'.
	/// </summary>
	private static void Global_ClearWorkshop() {
		global_weaponSpriteArr = ClearWorkshopFromArr(global_weaponSpriteArr);
		global_bodySpriteArr = ClearWorkshopFromArr(global_bodySpriteArr);
		global_helmetSpriteArr = ClearWorkshopFromArr(global_helmetSpriteArr);
		global_secondarySpriteArr = ClearWorkshopFromArr(global_secondarySpriteArr);
	}

	/// <summary>
	/// Any type other than the four category keys falls to the default label and gets the weapon
	/// array.
	/// </summary>
	public static SpriteStruct[] Global_GetSpriteArr(SpriteType spriteType) {
		switch (spriteType) {
		default:
		case SpriteType.Weapon: return global_weaponSpriteArr;
		case SpriteType.Secondary: return global_secondarySpriteArr;
		case SpriteType.Body_Down: return global_bodySpriteArr;
		case SpriteType.Helmet_Down: return global_helmetSpriteArr;
		}
	}

	/// <summary>
	/// Clearing first matters because Add_WorkshopAssets always appends; calling it alone twice
	/// would list each workshop sprite twice. The active arrays are not touched here and pick up
	/// the change on the next Init.
	/// </summary>
	public static void RecheckWorkshop() {
		Global_ClearWorkshop();
		Add_WorkshopAssets();
	}

	private static SpriteStruct[] ClearWorkshopFromArr(SpriteStruct[] arr) {
		List<SpriteStruct> spriteStructList = new List<SpriteStruct>(arr);
		// Stepping i back after RemoveAt re-checks the element that slid into slot i. Without it,
		// the second of two workshop entries in a row would be kept.
		for (int i = 0; i < spriteStructList.Count; i++) {
			if (!spriteStructList[i].IsDefault()) {
				spriteStructList.RemoveAt(i);
				i--;
			}
		}
		return spriteStructList.ToArray();
	}

	private delegate bool DelValidateFunc(SpriteStruct spriteStruct);

	/// <summary>
	/// Clones each entry that passes validateFunc, or every entry when validateFunc is null, so the
	/// result never shares objects with its source.
	/// </summary>
	private static SpriteStruct[] CloneArr(SpriteStruct[] arr, DelValidateFunc validateFunc = null) {
		List<SpriteStruct> spriteStructList = new List<SpriteStruct>();
		foreach (SpriteStruct spriteStruct in arr) {
			if (validateFunc == null || validateFunc(spriteStruct))
				spriteStructList.Add(spriteStruct.Clone());
		}
		return spriteStructList.ToArray();
	}

	/// <summary>
	/// Makes the active arrays copies of everything global, workshop entries included, and discards
	/// any earlier selection or use counts.
	/// </summary>
	public static void Init() {
		Debug.Log("GameSettings.Init();");
		weaponSpriteArr = CloneArr(global_weaponSpriteArr);
		bodySpriteArr = CloneArr(global_bodySpriteArr);
		helmetSpriteArr = CloneArr(global_helmetSpriteArr);
		secondarySpriteArr = CloneArr(global_secondarySpriteArr);
	}


	/// <summary>
	/// Same fallback as Global_GetSpriteArr: any type other than the four category keys returns the
	/// weapons.
	/// </summary>
	public static SpriteStruct[] GetSpriteArr(SpriteType spriteType) {
		switch (spriteType) {
		default:
		case SpriteType.Weapon: return weaponSpriteArr;
		case SpriteType.Secondary: return secondarySpriteArr;
		case SpriteType.Body_Down: return bodySpriteArr;
		case SpriteType.Helmet_Down: return helmetSpriteArr;
		}
	}

	/// <summary>
	/// Checks each category for both sides in a fixed order and reports only the first empty one.
	/// CanUse also counts uses, so a category whose entries are all used up fails too.
	/// </summary>
	public static bool AreGameSettingsValid(out string failReason) {
		if (GetPossibleIndexes(SpriteType.Weapon, true).Count <= 0) {
			failReason = "No Enemy Weapon selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Weapon, false).Count <= 0) {
			failReason = "No Friendly Weapon selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Secondary, true).Count <= 0) {
			failReason = "No Enemy Secondary selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Secondary, false).Count <= 0) {
			failReason = "No Friendly Secondary selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Helmet_Down, true).Count <= 0) {
			failReason = "No Enemy Helmet selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Helmet_Down, false).Count <= 0) {
			failReason = "No Friendly Helmet selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Body_Down, true).Count <= 0) {
			failReason = "No Enemy Armor selected!";
			return false;
		}
		if (GetPossibleIndexes(SpriteType.Body_Down, false).Count <= 0) {
			failReason = "No Friendly Armor selected!";
			return false;
		}
		failReason = string.Empty;
		return true;
	}

	public static void UseDefaults() {
		Init_Defaults();
	}

	/// <summary>
	/// Drops unselected entries from the active arrays, which shifts indexes: a selected entry at
	/// slot 5 behind two dropped ones moves to slot 3. The surviving clones keep their use counts,
	/// since those are in the save string.
	/// </summary>
	public static void PrepareNewGame() {
		weaponSpriteArr = CloneArr(weaponSpriteArr, ValidateFunc_TestInUse);
		bodySpriteArr = CloneArr(bodySpriteArr, ValidateFunc_TestInUse);
		helmetSpriteArr = CloneArr(helmetSpriteArr, ValidateFunc_TestInUse);
		secondarySpriteArr = CloneArr(secondarySpriteArr, ValidateFunc_TestInUse);
	}

	public static void ChangeInUse_SelectNone() {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			spriteStruct.inUse = false;
		}
		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			spriteStruct.inUse = false;
		}
		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			spriteStruct.inUse = false;
		}
		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			spriteStruct.inUse = false;
		}
	}

	public static void ChangeInUse_SelectAll() {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			spriteStruct.inUse = true;
		}
		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			spriteStruct.inUse = true;
		}
		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			spriteStruct.inUse = true;
		}
		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			spriteStruct.inUse = true;
		}
	}

	/// <summary>
	/// Selects the built-in entries and deselects the workshop ones.
	/// </summary>
	public static void ChangeInUse_SelectDefaults() {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			spriteStruct.inUse = spriteStruct.IsDefault();
		}
		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			spriteStruct.inUse = spriteStruct.IsDefault();
		}
		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			spriteStruct.inUse = spriteStruct.IsDefault();
		}
		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			spriteStruct.inUse = spriteStruct.IsDefault();
		}
	}

	/// <summary>
	/// Applies to every active entry without resetting useCount; a value of zero or less makes
	/// every entry unlimited.
	/// </summary>
	public static void SetAllUseCountMax(int set) {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			spriteStruct.useCountMax = set;
		}
		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			spriteStruct.useCountMax = set;
		}
		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			spriteStruct.useCountMax = set;
		}
		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			spriteStruct.useCountMax = set;
		}
	}

	/// <summary>
	/// Only the four category keys are counted; any other type returns 0.
	/// </summary>
	public static int GetAmountInUse(SpriteType spriteType) {
		int counter = 0;
		SpriteStruct[] spriteArr = null;
		switch (spriteType) {
		case SpriteType.Weapon: spriteArr = weaponSpriteArr; break;
		case SpriteType.Secondary: spriteArr = secondarySpriteArr; break;
		case SpriteType.Body_Down: spriteArr = bodySpriteArr; break;
		case SpriteType.Helmet_Down: spriteArr = helmetSpriteArr; break;
		}
		if (spriteArr != null) {
			foreach (SpriteStruct spriteStruct in spriteArr) {
				if (spriteStruct.inUse) {
					counter++;
				}
			}
		}
		return counter;
	}

	/// <summary>
	/// Unlike GetSpriteArr, this returns null for types other than the four category keys.
	/// </summary>
	public static SpriteStruct[] GetSpriteStructArr(SpriteType spriteType) {
		SpriteStruct[] spriteArr = null;
		switch (spriteType) {
		case SpriteType.Weapon: spriteArr = weaponSpriteArr; break;
		case SpriteType.Secondary: spriteArr = secondarySpriteArr; break;
		case SpriteType.Body_Down: spriteArr = bodySpriteArr; break;
		case SpriteType.Helmet_Down: spriteArr = helmetSpriteArr; break;
		}
		return spriteArr;
	}

	/// <summary>
	/// Matches by name only, across all four active arrays, so an entry of another category with
	/// the same name also counts.
	/// </summary>
	public static bool ContainsSpriteStructName(SpriteStruct compare) {
		foreach (SpriteStruct spriteStruct in weaponSpriteArr) {
			if (spriteStruct.name == compare.name) {
				return true;
			}
		}
		foreach (SpriteStruct spriteStruct in bodySpriteArr) {
			if (spriteStruct.name == compare.name) {
				return true;
			}
		}
		foreach (SpriteStruct spriteStruct in helmetSpriteArr) {
			if (spriteStruct.name == compare.name) {
				return true;
			}
		}
		foreach (SpriteStruct spriteStruct in secondarySpriteArr) {
			if (spriteStruct.name == compare.name) {
				return true;
			}
		}
		return false;
	}

	private static bool ValidateFunc_TestWorkshop(SpriteStruct spriteStruct) {
		return spriteStruct.IsWorkshop();
	}

	private static bool ValidateFunc_TestDefault(SpriteStruct spriteStruct) {
		return spriteStruct.IsDefault();
	}

	private static bool ValidateFunc_TestInUse(SpriteStruct spriteStruct) {
		return spriteStruct.inUse;
	}

	/// <summary>
	/// Clones only the entries whose name marks them built-in, so workshop sprites are left out
	/// even when the global arrays hold them.
	/// </summary>
	public static void Init_Defaults() {
		weaponSpriteArr = CloneArr(global_weaponSpriteArr, ValidateFunc_TestDefault);
		bodySpriteArr = CloneArr(global_bodySpriteArr, ValidateFunc_TestDefault);
		helmetSpriteArr = CloneArr(global_helmetSpriteArr, ValidateFunc_TestDefault);
		secondarySpriteArr = CloneArr(global_secondarySpriteArr, ValidateFunc_TestDefault);
	}

	/// <summary>
	/// Appends every workshop sprite of each kind after the existing entries of its global array,
	/// so default indexes stay fixed.
	/// </summary>
	public static void Add_WorkshopAssets() {
		// For Weapon
		List<SpriteStruct> spriteStructList = new List<SpriteStruct>(global_weaponSpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Weapon)) {
			spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
		}
		global_weaponSpriteArr = spriteStructList.ToArray();

		// For Secondary
		spriteStructList = new List<SpriteStruct>(global_secondarySpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Secondary)) {
			spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
		}
		global_secondarySpriteArr = spriteStructList.ToArray();

		// For Helmet
		spriteStructList = new List<SpriteStruct>(global_helmetSpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Helmet)) {
			spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
		}
		global_helmetSpriteArr = spriteStructList.ToArray();

		// For Body
		spriteStructList = new List<SpriteStruct>(global_bodySpriteArr);
		foreach (Workshop_IndividualSprite workshopIndividualSprite in Workshop_IndividualSprite.GetAllIndividualSprites_Type(Workshop_IndividualSprite.Type.Armor)) {
			spriteStructList.Add(new SpriteStruct(workshopIndividualSprite));
		}
		global_bodySpriteArr = spriteStructList.ToArray();
	}

	/// <summary>
	/// Wraps around; with 5 skin colors, index 4 gives 0.
	/// </summary>
	public static int GetNextIndex_SkinColor(int index) {
		return (index + 1) % GameState.GetMaxSkinColorCount();
	}

	public static int GetPrevIndex_SkinColor(int index) {
		// Zero is handled apart because (0 - 1) % n is -1 in C#. With 5 colors, 0 gives 4 and 3
		// gives 2.
		if (index == 0) {
			return GameState.GetMaxSkinColorCount() - 1;
		} else {
			return (index - 1) % GameState.GetMaxSkinColorCount();
		}
	}

	/// <summary>
	/// Returns -1 when index is not currently usable.
	/// </summary>
	public static int GetCurrentIndexInPossibleIndexes(SpriteType spriteType, int index, bool isEnemy) {
		return GetPossibleIndexes(spriteType, isEnemy).IndexOf(index);
	}

	/// <summary>
	/// An unusable index gives IndexOf -1 and so steps to the first usable one. With usable [1, 4,
	/// 6], 4 gives 6, 6 wraps to 1 and 5 gives 1. The result is read from the list, so at least one
	/// usable entry is needed.
	/// </summary>
	public static int GetNextIndex(SpriteType spriteType, int index, bool isEnemy) {
		List<int> possibleIndexes = GetPossibleIndexes(spriteType, isEnemy);
		int indexOf = possibleIndexes.IndexOf(index);
		if (indexOf + 1 >= possibleIndexes.Count) {
			indexOf = 0;
		} else {
			indexOf++;
		}
		return possibleIndexes[indexOf];
	}

	/// <summary>
	/// Steps backward through usable indexes and wraps from the first, or an unusable index, to the last.
	/// </summary>
	public static int GetPrevIndex(SpriteType spriteType, int index, bool isEnemy) {
		List<int> possibleIndexes = GetPossibleIndexes(spriteType, isEnemy);
		int indexOf = possibleIndexes.IndexOf(index);
		// With usable [1, 4, 6], 4 gives 1 and 1 wraps to 6.
		if (indexOf <= 0) {
			indexOf = possibleIndexes.Count - 1;
		} else {
			indexOf--;
		}
		return possibleIndexes[indexOf];
	}

	public static int GetRandomIndex_SkinColor() {
		return UnityEngine.Random.Range(0, GameState.GetMaxSkinColorCount());
	}

	/// <summary>
	/// Random.Range with int bounds excludes the upper bound, so every usable index can come out;
	/// with none usable this returns 0.
	/// </summary>
	public static int GetRandomIndex(SpriteType spriteType, bool isEnemy) {
		List<int> possibleIndexes = GetPossibleIndexes(spriteType, isEnemy);
		if (possibleIndexes.Count > 0) {
			return possibleIndexes[UnityEngine.Random.Range(0, possibleIndexes.Count)];
		} else {
			return 0;
		}
	}

	/// <summary>
	/// Picks like GetRandomIndex but also counts the pick against the entry's limit, and returns -1
	/// rather than 0 when nothing is usable.
	/// </summary>
	public static int GetRandomIndex_IncreaseUseCount(SpriteType spriteType, bool isEnemy) {
		List<int> possibleIndexes = GetPossibleIndexes(spriteType, isEnemy);
		if (possibleIndexes.Count > 0) {
			int randomIndex = possibleIndexes[UnityEngine.Random.Range(0, possibleIndexes.Count)];
			GetSpriteStructArr(spriteType)[randomIndex].IncreaseUseCount();
			return randomIndex;
		} else {
			return -1;
		}
	}

	/// <summary>
	/// index is a slot in this category's active array, as given by GetPossibleIndexes.
	/// </summary>
	public static void IncreaseUseCount(SpriteType spriteType, int index) {
		GetSpriteStructArr(spriteType)[index].IncreaseUseCount();
	}

	/// <summary>
	/// Lists, in ascending order, the active-array slots whose entry passes CanUse for the given
	/// side; types other than the four category keys give an empty list.
	/// </summary>
	public static List<int> GetPossibleIndexes(SpriteType spriteType, bool isEnemy) {
		List<int> list = new List<int>();
		switch (spriteType) {
		case SpriteType.Weapon:
			for (int i = 0; i < weaponSpriteArr.Length; i++) {
				if (weaponSpriteArr[i].CanUse(isEnemy)) {
					list.Add(i);
				}
			}
			break;
		case SpriteType.Secondary:
			for (int i = 0; i < secondarySpriteArr.Length; i++) {
				if (secondarySpriteArr[i].CanUse(isEnemy)) {
					list.Add(i);
				}
			}
			break;
		case SpriteType.Body_Down:
			for (int i = 0; i < bodySpriteArr.Length; i++) {
				if (bodySpriteArr[i].CanUse(isEnemy)) {
					list.Add(i);
				}
			}
			break;
		case SpriteType.Helmet_Down:
			for (int i = 0; i < helmetSpriteArr.Length; i++) {
				if (helmetSpriteArr[i].CanUse(isEnemy)) {
					list.Add(i);
				}
			}
			break;
		}
		return list;
	}

	/// <summary>
	/// Shortcut that discards the index and the side.
	/// </summary>
	private static bool GetNameInfo(string name, out SpriteType spriteType) {
		int index;
		bool isEnemy;
		return GetNameInfo(name, out spriteType, out index, out isEnemy);
	}

	/// <summary>
	/// Default names have the form "d_&lt;SpriteType&gt;_&lt;index&gt;_&lt;E|F&gt;"; e.g.
	/// "d_Body_Down_3_E" gives typeAndIndex "Body_Down_3", type Body_Down, index 3, isEnemy true.
	/// </summary>
	private static bool GetNameInfo(string name, out SpriteType spriteType, out int index, out bool isEnemy) {
		// For "d_Weapon_2_F", the part after "d_" is "Weapon_2_F", and cutting the last two
		// characters leaves "Weapon_2". The "Weapon" prefix matches, and the text after the next
		// underscore parses to 2. Multi-digit indexes work because only "_E" or "_F" is cut.
		if (name[0] == 'd') {
			string typeAndIndex = name.Substring(2);
			isEnemy = name[name.Length - 1] == 'E';
			typeAndIndex = typeAndIndex.Substring(0, typeAndIndex.Length - 2);
			// Prefix matching works here because no type name in this list is a prefix of another.
			SpriteType[] spriteTypeArr = {
					SpriteType.Weapon,
					SpriteType.Body_Down, SpriteType.Body_Up, SpriteType.Body_Right,
					SpriteType.Helmet_Down, SpriteType.Helmet_Up, SpriteType.Helmet_Right,
					SpriteType.Secondary
				};
			foreach (SpriteType type in spriteTypeArr) {
				string spriteTypeStr = "" + type;
				if (typeAndIndex.Length >= spriteTypeStr.Length && typeAndIndex.Substring(0, spriteTypeStr.Length) == spriteTypeStr) {
					index = int.Parse(typeAndIndex.Substring(spriteTypeStr.Length + 1));
					spriteType = type;
					return true;
				}
			}
		}
		// A name that is not built-in, or that matches no listed type, reports Body_Down, index -1
		// and isEnemy false, and the method returns false.
		spriteType = SpriteType.Body_Down;
		index = -1;
		isEnemy = false;
		return false;
	}

	/// <summary>
	/// Parses the name the same way as GetNameInfo and reads the matching atlas strip; names that
	/// are not built-in are logged and give null.
	/// </summary>
	private static Color[] GetDefaultColorArr(string name) {
		if (name[0] == 'd') {
			string typeAndIndex = name.Substring(2);
			bool isEnemy = name[name.Length - 1] == 'E';
			typeAndIndex = typeAndIndex.Substring(0, typeAndIndex.Length - 2);
			SpriteType[] spriteTypeArr = {
				SpriteType.Weapon,
				SpriteType.Body_Down, SpriteType.Body_Up, SpriteType.Body_Right,
				SpriteType.Helmet_Down, SpriteType.Helmet_Up, SpriteType.Helmet_Right,
				SpriteType.Secondary
			};
			foreach (SpriteType type in spriteTypeArr) {
				string spriteTypeStr = "" + type;
				if (typeAndIndex.Length >= spriteTypeStr.Length && typeAndIndex.Substring(0, spriteTypeStr.Length) == spriteTypeStr) {
					int index = int.Parse(typeAndIndex.Substring(spriteTypeStr.Length + 1));
					return GetDefaultColorArr(type, index, isEnemy);
				}
			}
		} else {
			Debug.Log("Not Default ColorArr: " + name);
		}
		return null;
	}

	/// <summary>
	/// Each index selects a 256-pixel column at x = 256 * index, so index 3 starts at x 768.
	/// Weapons sit in row y 0 and secondaries in row y 768 of the weapon atlases, and body rows are
	/// up 0, right 256 and down 512. Helmets use one atlas for both sides, and any other type gives
	/// null.
	/// </summary>
	private static Color[] GetDefaultColorArr(SpriteType spriteType, int index, bool isEnemy) {
		Color[] colorArr = null;
		switch (spriteType) {
		case SpriteType.Weapon:
			if (isEnemy) {
				colorArr = SpriteHolder.instance.heroTexture_WeaponsEnemy.GetPixels(256 * index, 0, 256, 256);
			} else {
				colorArr = SpriteHolder.instance.heroTexture_Weapons.GetPixels(256 * index, 0, 256, 256);
			}
			break;
		case SpriteType.Secondary:
			if (isEnemy) {
				colorArr = SpriteHolder.instance.heroTexture_WeaponsEnemy.GetPixels(256 * index, 768, 256, 256);
			} else {
				colorArr = SpriteHolder.instance.heroTexture_Weapons.GetPixels(256 * index, 768, 256, 256);
			}
			break;
		case SpriteType.Body_Down:
			if (isEnemy) {
				colorArr = SpriteHolder.instance.heroTexture_BodyEnemy.GetPixels(256 * index, 512, 256, 256);
			} else {
				colorArr = SpriteHolder.instance.heroTexture_Body.GetPixels(256 * index, 512, 256, 256);
			}
			break;
		case SpriteType.Body_Up:
			if (isEnemy) {
				colorArr = SpriteHolder.instance.heroTexture_BodyEnemy.GetPixels(256 * index, 0, 256, 256);
			} else {
				colorArr = SpriteHolder.instance.heroTexture_Body.GetPixels(256 * index, 0, 256, 256);
			}
			break;
		case SpriteType.Body_Right:
			if (isEnemy) {
				colorArr = SpriteHolder.instance.heroTexture_BodyEnemy.GetPixels(256 * index, 256, 256, 256);
			} else {
				colorArr = SpriteHolder.instance.heroTexture_Body.GetPixels(256 * index, 256, 256, 256);
			}
			break;
		case SpriteType.Helmet_Down:
			colorArr = SpriteHolder.instance.heroTexture_Helmet.GetPixels(256 * index, 512, 256, 256);
			break;
		case SpriteType.Helmet_Up:
			colorArr = SpriteHolder.instance.heroTexture_Helmet.GetPixels(256 * index, 0, 256, 256);
			break;
		case SpriteType.Helmet_Right:
			colorArr = SpriteHolder.instance.heroTexture_Helmet.GetPixels(256 * index, 256, 256, 256);
			break;
		default:
			break;
		}
		return colorArr;
	}

	/// <summary>
	/// Falls back to slot 0 of the category when index is past the end or that entry has no pixels,
	/// as with a workshop entry whose sprite is gone. Foot reads a fixed 128-pixel block whatever
	/// the index.
	/// </summary>
	public static Color[] GetColorArr(SpriteType spriteType, int index) {
		switch (spriteType) {
		case SpriteType.Weapon:
			if (index >= weaponSpriteArr.Length || weaponSpriteArr[index].colorArr == null) {
				return weaponSpriteArr[0].colorArr;
			}
			return weaponSpriteArr[index].colorArr;
		case SpriteType.Secondary:
			if (index >= secondarySpriteArr.Length || secondarySpriteArr[index].colorArr == null) {
				return secondarySpriteArr[0].colorArr;
			}
			return secondarySpriteArr[index].colorArr;
		case SpriteType.Body_Down:
			if (index >= bodySpriteArr.Length || bodySpriteArr[index].colorArr == null) {
				return bodySpriteArr[0].colorArr;
			}
			return bodySpriteArr[index].colorArr;
		case SpriteType.Body_Up:
			if (index >= bodySpriteArr.Length || bodySpriteArr[index].colorArrUp == null) {
				return bodySpriteArr[0].colorArrUp;
			}
			return bodySpriteArr[index].colorArrUp;
		case SpriteType.Body_Right:
			if (index >= bodySpriteArr.Length || bodySpriteArr[index].colorArrRight == null) {
				return bodySpriteArr[0].colorArrRight;
			}
			return bodySpriteArr[index].colorArrRight;
		case SpriteType.Helmet_Down:
			if (index >= helmetSpriteArr.Length || helmetSpriteArr[index].colorArr == null) {
				return helmetSpriteArr[0].colorArr;
			}
			return helmetSpriteArr[index].colorArr;
		case SpriteType.Helmet_Up:
			if (index >= helmetSpriteArr.Length || helmetSpriteArr[index].colorArrUp == null) {
				return helmetSpriteArr[0].colorArrUp;
			}
			return helmetSpriteArr[index].colorArrUp;
		case SpriteType.Helmet_Right:
			if (index >= helmetSpriteArr.Length || helmetSpriteArr[index].colorArrRight == null) {
				return helmetSpriteArr[0].colorArrRight;
			}
			return helmetSpriteArr[index].colorArrRight;
		case SpriteType.Foot:
			return SpriteHolder.instance.heroTexture_HandsFoot.GetPixels(128, 0, 128, 128);
		}
		return null;
	}

	/// <summary>
	/// Gloved hands come untinted from the bottom-left block; bare hands come from the block above
	/// it and are tinted with the chosen skin color. Other types give null.
	/// </summary>
	public static Color[] GetColorArr(SpriteType spriteType, int index, int skinColorIndex, bool usingGloves) {
		switch (spriteType) {
		case SpriteType.Hand:
			if (usingGloves) {
				return SpriteHolder.instance.heroTexture_HandsFoot.GetPixels(0, 0, 128, 128);
			}
			Color[] colorArr = SpriteHolder.instance.heroTexture_HandsFoot.GetPixels(0, 128, 128, 128);
			MyUtils.TintColorArray(colorArr, GameState.GetSkinColor(skinColorIndex));
			return colorArr;
		}
		return null;
	}

	/// <summary>
	/// Head and eye strips are 128 pixels wide per index, with rows down 256, up 0 and right 128.
	/// Only the head array is tinted; the eye pixels are then merged into it and it is returned.
	/// Other types give null.
	/// </summary>
	public static Color[] GetColorArr(SpriteType spriteType, int index, int skinColorIndex, int eyesIndex) {
		switch (spriteType) {
		case SpriteType.Head_Down:
			Color[] eyesColorArr = SpriteHolder.instance.heroTexture_Eyes.GetPixels(128 * eyesIndex, 256, 128, 128);
			Color[] headColorArr = SpriteHolder.instance.heroTexture_Head.GetPixels(128 * index, 256, 128, 128);
			MyUtils.TintColorArray(headColorArr, GameState.GetSkinColor(skinColorIndex));
			MyUtils.MergeColorArrays(headColorArr, eyesColorArr);
			return headColorArr;
		case SpriteType.Head_Up:
			Color[] eyesColorArrUp = SpriteHolder.instance.heroTexture_Eyes.GetPixels(128 * eyesIndex, 0, 128, 128);
			Color[] headColorArrUp = SpriteHolder.instance.heroTexture_Head.GetPixels(128 * index, 0, 128, 128);
			MyUtils.TintColorArray(headColorArrUp, GameState.GetSkinColor(skinColorIndex));
			MyUtils.MergeColorArrays(headColorArrUp, eyesColorArrUp);
			return headColorArrUp;
		case SpriteType.Head_Right:
			Color[] eyesColorArrRight = SpriteHolder.instance.heroTexture_Eyes.GetPixels(128 * eyesIndex, 128, 128, 128);
			Color[] headColorArrRight = SpriteHolder.instance.heroTexture_Head.GetPixels(128 * index, 128, 128, 128);
			MyUtils.TintColorArray(headColorArrRight, GameState.GetSkinColor(skinColorIndex));
			MyUtils.MergeColorArrays(headColorArrRight, eyesColorArrRight);
			return headColorArrRight;
		}
		return null;
	}

	/// <summary>
	/// The four active arrays are written in the order weapon, body, helmet, secondary. Load reads
	/// them back by position, so both methods must keep that order.
	/// </summary>
	public static string Save() {
		string[] saveArr = new string[] {
			MyUtils.Save_Array(weaponSpriteArr, SpriteStruct.Save_Static, "#SPRITESTRUCTARR#"),
			MyUtils.Save_Array(bodySpriteArr, SpriteStruct.Save_Static, "#SPRITESTRUCTARR#"),
			MyUtils.Save_Array(helmetSpriteArr, SpriteStruct.Save_Static, "#SPRITESTRUCTARR#"),
			MyUtils.Save_Array(secondarySpriteArr, SpriteStruct.Save_Static, "#SPRITESTRUCTARR#"),
		};
		return string.Join("#GAMESETTINGS#", saveArr);
	}

	/// <summary>
	/// Array positions must match Save's order. Each loaded entry rebuilds its pixels from its
	/// name, and a workshop entry whose sprite is not found ends up with null pixels.
	/// </summary>
	public static void Load(string save) {
		if (save == string.Empty) {
			// First time playing
			Init_Defaults();
			return;
		}
		string[] saveArr = MyUtils.SplitString(save, "#GAMESETTINGS#");
		weaponSpriteArr = MyUtils.Load_Array(saveArr[0], SpriteStruct.Load, "#SPRITESTRUCTARR#");
		bodySpriteArr = MyUtils.Load_Array(saveArr[1], SpriteStruct.Load, "#SPRITESTRUCTARR#");
		helmetSpriteArr = MyUtils.Load_Array(saveArr[2], SpriteStruct.Load, "#SPRITESTRUCTARR#");
		secondarySpriteArr = MyUtils.Load_Array(saveArr[3], SpriteStruct.Load, "#SPRITESTRUCTARR#");
	}

}

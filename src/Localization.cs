using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Texts shown to the player, read per language from Data/Localization_<Language>.txt beside the game
/// (one Key=Text a line, # comments, \n for a line break). Missing texts fall back to English, then to
/// the key's name, so GetString never returns null.
/// </summary>
public static class Localization {

	// Member names are saved by Options (PlayerPrefs "Language" and the cloud string) and read back with Enum.Parse.
	public enum Language {
		English,
	}

	/// <summary>
	/// Load accepts a file line only when its name matches one of these member names, so renaming a
	/// member orphans its line in every language file.
	/// </summary>
	public enum Key {
		Loading, Menu_Continue, Menu_NewGame, Menu_LoadGame, Menu_Options, Menu_Quit,
		Menu_Play, Menu_Credits, Menu_Campaign, Menu_NewGamePlus,
		Developer, CheckOutSteamDiscussions, ThankYouForSupport,
		Menu, Resume, Save, MainMenu, ControllerDisconnected, GameSaved, QuitToMainMenu,
		Building_Trebuchet, Building_Safehouse, Building_Mine, CannotBuild, TooCloseToOtherBuilding, NotEnoughGold,
		Building_Trebuchet_Desc, Building_Safehouse_Desc, Building_Mine_Desc, WaitHere,
		AttackVillageFirst, Choose, ArmyEntry, KnightName, Convoy, Roamers, Garrison, Recruit, RecruitOffer,
		Battle, Attackers, Defenders, Attack, Cancel, Speed, Gold, Soldiers,
		CastleTakenByEnemy, CastleTakenByFriendlies, NodeDestroyed, NodeRepaired, UnitDefeated, UnitDefeatedBy,
		NewGameSettings, All, BrowseWorkshop, OnlyDefaults, None, Back, HereYouCanCustomize, Customize, UseDefaults,
		Use, Friendly, Enemy, MaxUses, ToggleUse, ActivateMenu, ToggleTeam, Increase, Decrease,
		Weapon, Secondary, Helmet, Armor, Yes, No, Infinite,
		EnemiesReinforcedWith, FriendliesReinforcedWith, KnightJoinedEnemies, KnightJoinedFriendlies,
		Retreat, Victory, Defeat, Experience, Survivors, Reinforcements, EnemyReinforcements, Controls,
		KnightIntro_1, KnightIntro_2, KnightIntro_3, KnightIntro_4, KnightIntro_5, KnightIntro_6,
		KnownCombos, Combo_Spike, Combo_Whirlwind, Combo_Healing, Combo_Inspire, Combo_Shield, Combo_Flurry,
		Combo_Earthshatter, Combo_Refresh, Combo_Bolt, Combo_SuperSelf, Combo_SuperSlash,
		Perfect, Correct, Wrong, Timeout, SecondChance, Revived,
		Skill_FovAttack, Skill_FovAttack_Desc, Skill_Inspire, Skill_Inspire_Desc, Skill_Healing, Skill_Healing_Desc,
		Skill_Passive_Regeneration, Skill_Passive_Regeneration_Desc, Skill_Passive_ArrowDeflect, Skill_Passive_ArrowDeflect_Desc,
		Skill_Mortars, Skill_Mortars_Desc, Skill_Passive_UnitRandomHealthButtons, Skill_Passive_UnitRandomHealthButtons_Desc,
		Skill_Earthshatter, Skill_Earthshatter_Desc, Skill_ThrowTraps, Skill_ThrowTraps_Desc,
		Skill_Passive_RiposteWrongButton, Skill_Passive_RiposteWrongButton_Desc, Skill_Dash, Skill_Dash_Desc,
		Options_MasterVolume, Options_MusicVolume, Options_SoundVolume, Options_Language, Options_VSync, Options_RunInBackground,
		Options_K_Attack_X, Options_K_Attack_Y, Options_K_Counter, Options_K_Dash, Options_K_ComboWindow,
		Options_K_Menu_Select, Options_K_Menu_Back, Options_K_Menu_Next, Options_K_Menu_Prev, Options_K_StartButton,
		Options_K_SelectButton, Options_K_RunOvermapSim, Options_K_Menu_Action_1, Options_K_Menu_Action_2,
		Options_K_Move_Up, Options_K_Move_Down, Options_K_Move_Left, Options_K_Move_Right, Options_K_MoveSecondary_Up,
		Options_K_MoveSecondary_Down, Options_K_MoveSecondary_Left, Options_K_MoveSecondary_Right, Options_Twitch_ChannelName, On, Off,
		Workshop_Items, Workshop_Knight, Workshop_Local, Workshop_Downloaded, Workshop_CreatePack, Workshop_Upload,
		Workshop_NoPreview, Workshop_WrongSize, Workshop_NoSprite, Workshop_Created, Workshop_Uploading, Workshop_Uploaded, Workshop_UploadFailed,
	}

	// Relabel callbacks, run after every ChangeLanguage; each window unsubscribes its own when destroyed.
	public static MyUtils.DelVoid onChangeLanguage;

	private static Language language;
	private static Dictionary<Key, string> english;
	private static Dictionary<Key, string> texts;

	/// <summary>
	/// English serves as both the fallback table and the current one. If the English file is
	/// missing, both are empty and every key shows its own name.
	/// </summary>
	public static void Init() {
		english = Load(Language.English);
		texts = english;
		language = Language.English;
	}

	public static string GetString(Key key) {
		// Lazy init lets GetString work even if nothing has called Init yet.
		if (texts == null) Init();
		string text;
		if (texts.TryGetValue(key, out text)) return text;
		// Last fallback is the key's own name, e.g. "Menu_Play", so the result is never null.
		return key.ToString();
	}

	// Texts with {0}, {1}... placeholders, filled with args.
	public static string GetString(Key key, params object[] args) {
		// A {n} in the text with n at or past args.Length makes string.Format throw
		// FormatException.
		return string.Format(GetString(key), args);
	}

	public static void ChangeLanguage(Language newLanguage) {
		if (english == null) Init();
		if (newLanguage == Language.English) {
			// English uses the loaded table directly, so no copy is made.
			texts = english;
		} else {
			// Start from a copy of English and overwrite it with the other language, so keys
			// missing from that file still read in English.
			texts = new Dictionary<Key, string>(english);
			foreach (KeyValuePair<Key, string> pair in Load(newLanguage)) texts[pair.Key] = pair.Value;
		}
		language = newLanguage;
		Debug.Log("Localization.ChangeLanguage: " + language);

		// Listeners run only after both texts and language are switched, so relabelling reads the
		// new language.
		if (onChangeLanguage != null) onChangeLanguage();
	}

	private static Dictionary<Key, string> Load(Language lang) {
		Dictionary<Key, string> dic = new Dictionary<Key, string>();
		// The path is resolved from the app's base directory, not the working directory.
		string path = Path.Combine(AppContext.BaseDirectory, "Data", "Localization_" + lang + ".txt");
		if (!File.Exists(path)) {
			Debug.LogWarning("Localization: missing " + path);
			return dic;
		}
		foreach (string line in File.ReadAllLines(path)) {
			// Blank lines and lines whose first non-space character is # are skipped.
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
			int split = line.IndexOf('=');
			string name = (split < 0) ? line.Trim() : line.Substring(0, split).Trim();
			// A line with no '=' or with a name outside Key is skipped with a warning, and loading
			// goes on.
			if (split < 0 || !Enum.IsDefined(typeof(Key), name)) {
				Debug.LogWarning("Localization: unknown key in " + lang + ": " + line);
				continue;
			}
			// The split is at the first '=', so a text may itself contain '='. The text is not
			// trimmed. A repeated key keeps its last line. A literal \n becomes a line break.
			dic[(Key)Enum.Parse(typeof(Key), name)] = line.Substring(split + 1).Replace("\\n", "\n");
		}
		return dic;
	}
}

using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The options window: one row per setting, made from the row template. Left and right change a
/// volume; Select toggles, picks the next language, waits for the key of a binding or types the
/// Twitch channel (applied once Return ends it). Back saves and runs the back function.
/// </summary>
public class Window_Options : MonoBehaviour, IMainMenuWindow {

	private static Window_Options instance;

	public Transform pfOptionRow;

	private CursorMenu cursorMenu;
	private MyUtils.DelVoid setLocalization;
	private MyUtils.DelVoid backFunc;
	private List<Row> rowList;
	private Row selectedRow;
	private FieldInfo waitingForKey;
	private bool typingTwitch;
	private string twitchName;

	private class Row {
		public string name;
		public Transform transform;
		public Func<string> getValue;
		public MyUtils.DelVoid onClick;
		public Options.AudioType audioType;
		public bool isVolume;
	}

	private void Awake() {
		instance = this;
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		rowList = new List<Row>();
		AddVolumeRow("MasterVolume", Options.AudioType.Master);
		AddVolumeRow("MusicVolume", Options.AudioType.Music);
		AddVolumeRow("SoundVolume", Options.AudioType.Sound);
		AddRow("Language", () => "" + Options.language, NextLanguage);
		AddRow("VSync", () => OnOff(Options.GetVSync()), () => Options.SetVSync(!Options.GetVSync()));
		AddRow("RunInBackground", () => OnOff(Options.RunInBackground), () => Options.SetRunInBackground(!Options.RunInBackground));
		// One row per public static KeyCode field of Options, in the order GetFields gives; a new
		// such field gets a row with no change here.
		foreach (FieldInfo field in typeof(Options).GetFields(BindingFlags.Public | BindingFlags.Static)) {
			if (field.FieldType != typeof(KeyCode)) continue;
			// Copied so each closure keeps its own field.
			FieldInfo keyField = field;
			AddRow(field.Name, () => waitingForKey == keyField ? "..." : Options.GetKeyString((KeyCode)keyField.GetValue(null)), () => waitingForKey = keyField);
		}
		AddRow("Twitch_ChannelName", () => typingTwitch ? twitchName + "_" : Options.Twitch_ChannelName, () => { twitchName = Options.Twitch_ChannelName; typingTwitch = true; });
		setLocalization = delegate () {
			foreach (Row row in rowList) {
				// Each row name needs a Localization.Key named Options_ plus the name, e.g. VSync
				// needs Options_VSync.
				row.transform.Find("Text").GetComponent<Text>().text = Localization.GetString(MyUtils.GetEnumFromString<Localization.Key>("Options_" + row.name)).ToUpper();
			}
		};
		setLocalization();
		Localization.onChangeLanguage += setLocalization;

		cursorMenu = new CursorMenu();
		for (int i = 0; i < rowList.Count; i++) {
			Row row = rowList[i];
			// The neighbours wrap: with n rows, row 0's previous is n - 1 and row n - 1's next is
			// 0.
			cursorMenu.AddCursorAction(i, (i + rowList.Count - 1) % rowList.Count, (i + 1) % rowList.Count, -1, -1,
				delegate { row.transform.Find("Background").gameObject.SetActive(false); },
				delegate { selectedRow = row; row.transform.Find("Background").gameObject.SetActive(true); },
				row.onClick);
		}
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
		RefreshAll();
	}

	private void OnDestroy() {
		Localization.onChangeLanguage -= setLocalization;
	}

	private void AddVolumeRow(string name, Options.AudioType audioType) {
		// Volume rows have no click action; Left and Right in Update change them, within 0 to 10.
		AddRow(name, () => "" + Options.GetAudioInt(audioType), null);
		rowList[rowList.Count - 1].isVolume = true;
		rowList[rowList.Count - 1].audioType = audioType;
	}

	private static string OnOff(bool on) {
		return Localization.GetString(on ? Localization.Key.On : Localization.Key.Off).ToUpper();
	}

	private void AddRow(string name, Func<string> getValue, MyUtils.DelVoid onClick) {
		Transform rowTransform = Instantiate(pfOptionRow, transform);
		rowTransform.name = name;
		rowTransform.gameObject.SetActive(true);
		rowList.Add(new Row { name = name, transform = rowTransform, getValue = getValue, onClick = onClick });
	}

	private void NextLanguage() {
		Array languages = Enum.GetValues(typeof(Localization.Language));
		int index = Array.IndexOf(languages, Options.language);
		// After the last language comes the first; if the current one isn't found, IndexOf gives
		// -1 and the first is chosen too.
		Options.SetLanguage((Localization.Language)languages.GetValue((index + 1) % languages.Length));
	}

	private void Update() {
		if (waitingForKey != null) {
			WaitForKey();
		} else if (typingTwitch) {
			TypeTwitch();
		} else {
			cursorMenu.Update();
			if (selectedRow.isVolume) {
				int volume = Options.GetAudioInt(selectedRow.audioType);
				if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Left)) volume = Mathf.Max(0, volume - 1);
				if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Right)) volume = Mathf.Min(10, volume + 1);
				Options.SetAudio(selectedRow.audioType, volume);
			}
			// Back is read only in this branch, so it can't close the window while a key is
			// awaited or the channel is typed.
			if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
				Options.Save();
				Hide();
				if (backFunc != null) backFunc();
				return;
			}
		}
		// Runs every frame so the "..." and the typing cursor show at once.
		RefreshAll();
	}

	/// <summary>
	/// The next key pressed becomes the binding; a core binding that used it takes the old key.
	/// </summary>
	private void WaitForKey() {
		foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode))) {
			// Waiting begins inside cursorMenu.Update, so this first runs a frame later and the
			// Select press isn't taken as the key.
			if (keyCode == KeyCode.None || !Input.GetKeyDown(keyCode)) continue;
			KeyCode oldKey = (KeyCode)waitingForKey.GetValue(null);
			// Runs with the old key before the new one is stored, so a clashing binding can be
			// given the old key.
			Options.CheckKeyUsed(keyCode, oldKey);
			waitingForKey.SetValue(null, keyCode);
			waitingForKey = null;
			Options.SetRewiredKeybinds();
			InputHandler.TriggerOnChangeInput();
			return;
		}
	}

	private void TypeTwitch() {
		string name = twitchName;
		// Keys pressed in one frame are taken in KeyCode order, not press order.
		foreach (KeyCode keyCode in Enum.GetValues(typeof(KeyCode))) {
			if (!Input.GetKeyDown(keyCode)) continue;
			if (keyCode == KeyCode.Return) {
				typingTwitch = false;
			} else if (keyCode == KeyCode.Backspace) {
				if (name.Length > 0) name = name.Substring(0, name.Length - 1);
			} else if (keyCode >= KeyCode.A && keyCode <= KeyCode.Z) {
				name += keyCode.ToString().ToLower();
			} else if (keyCode >= KeyCode.Alpha0 && keyCode <= KeyCode.Alpha9) {
				name += Options.GetKeyString(keyCode);
			} else if (keyCode == KeyCode.Underscore) {
				name += "_";
			}
		}
		// Only Return ends typing and saves; no key cancels it.
		if (typingTwitch) twitchName = name;
		else Options.SetTwitch_ChannelName(name);
	}

	public static void RefreshAll_Static() {
		if (instance != null) instance.RefreshAll();
	}

	private void RefreshAll() {
		foreach (Row row in rowList) {
			row.transform.Find("Value").GetComponent<Text>().text = row.getValue();
		}
	}

	public static bool IsVisible() {
		return instance != null && instance.gameObject.activeSelf;
	}

	public void SetBackFunc(MyUtils.DelVoid backFunc) {
		this.backFunc = backFunc;
	}

	public void Show() {
		gameObject.SetActive(true);
		if (cursorMenu != null) cursorMenu.SelectFirstAction();
	}

	public void Hide() {
		gameObject.SetActive(false);
	}
}

using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Holds the player settings as static fields; init loads them from PlayerPrefs, Save writes them
/// back, and GetSaveString/LoadSaveString carry them to and from cloud storage.
/// </summary>
public static class Options {

    public static bool isInit = false;
    public static int AA = 8;
    public static int ResolutionWidth;
    public static int ResolutionHeight;
    public static bool Fullscreen;
    public static bool PathfindingUseMultithreading;
    public static int VSyncCount;

    public enum AudioType {
        Master,
        Music,
        Sound,
    }

    public static int MasterVol = 5;
    public static int MusicVol = 5;
    public static int SoundVol = 5;

    public static string SteamId = "-1";

    public static bool RunInBackground = true;

    #region KeyBinds
    public static KeyCode K_Attack_X;
    public static KeyCode K_Attack_Y;

    public static KeyCode K_Counter;
    public static KeyCode K_Dash;
    public static KeyCode K_ComboWindow;
    public static KeyCode K_Menu_Select;
    public static KeyCode K_Menu_Back;
    public static KeyCode K_Menu_Next;
    public static KeyCode K_Menu_Prev;
    public static KeyCode K_StartButton;
    public static KeyCode K_SelectButton;
    public static KeyCode K_RunOvermapSim;

    public static KeyCode K_Menu_Action_1;
    public static KeyCode K_Menu_Action_2;

    public static KeyCode K_Move_Up;
    public static KeyCode K_Move_Down;
    public static KeyCode K_Move_Left;
    public static KeyCode K_Move_Right;

    public static KeyCode K_MoveSecondary_Up;
    public static KeyCode K_MoveSecondary_Down;
    public static KeyCode K_MoveSecondary_Left;
    public static KeyCode K_MoveSecondary_Right;
    #endregion

    /// <summary>
    /// Loads every setting once and applies it; later calls return at once because isInit is
    /// already set.
    /// </summary>
    public static void init () {
        if (isInit)
            return;
        isInit = true;
        // On first launch the current screen size and fullscreen are stored, so the 1024x768 and
        // false defaults below only apply if those keys are removed later.
        if (PlayerPrefs.GetInt("FirstTime", 0) == 0) { // First time
            PlayerPrefs.SetInt("ResolutionWidth", Screen.width);
            PlayerPrefs.SetInt("ResolutionHeight", Screen.height);
            SetBool("Fullscreen", true);
            PlayerPrefs.SetInt("FirstTime", 1);
        }

        Debug.Log("Load Options");

        // DISPLAY
        ResolutionWidth = PlayerPrefs.GetInt("ResolutionWidth", 1024);
        ResolutionHeight = PlayerPrefs.GetInt("ResolutionHeight", 768);

        Fullscreen = GetBool("Fullscreen", false);

        PathfindingUseMultithreading = true;

        AA = PlayerPrefs.GetInt("AA", 8);
        QualitySettings.antiAliasing = AA;

        VSyncCount = PlayerPrefs.GetInt("VSyncCount", 0);

        // AUDIO
        MasterVol = PlayerPrefs.GetInt("MasterVolume", 5);
        MusicVol = PlayerPrefs.GetInt("MusicVolume", 5); // Default 5
        SoundVol = PlayerPrefs.GetInt("SoundVolume", 7); // Default 7

        // CONTROLS
        RunInBackground = GetBool("RunInBackground", false);

        // Enum.Parse throws on a stored name that is not a KeyCode member, which stops init
        // partway with isInit already true.
        K_Attack_X = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Attack_X", "C"));
        K_Attack_Y = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Attack_Y", "X"));
        K_Counter = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Counter", "Z"));
        K_Dash = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Dash", "Space"));
        K_ComboWindow = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_ComboWindow", "F"));
        K_Menu_Select = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Select", "Space"));
        K_Menu_Back = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Back", "Z"));
        K_Menu_Next = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Next", "PageDown"));
        K_Menu_Prev = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Prev", "Delete"));

        K_Menu_Action_1 = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Action_1", "C"));
        K_Menu_Action_2 = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Menu_Action_2", "X"));

        K_StartButton = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_StartButton", "Escape"));
        K_SelectButton = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_SelectButton", "Backspace"));
        K_RunOvermapSim = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_RunOvermapSim", "F"));

        K_Move_Up = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Up", "UpArrow"));
        K_Move_Down = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Down", "DownArrow"));
        K_Move_Left = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Left", "LeftArrow"));
        K_Move_Right = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_Move_Right", "RightArrow"));

        //Secondary
        K_MoveSecondary_Up = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Up", "W"));
        K_MoveSecondary_Down = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Down", "S"));
        K_MoveSecondary_Left = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Left", "A"));
        K_MoveSecondary_Right = (KeyCode)Enum.Parse(typeof(KeyCode), PlayerPrefs.GetString("K_MoveSecondary_Right", "D"));

        // LANGUAGE
        language = (Localization.Language)Enum.Parse(typeof(Localization.Language), PlayerPrefs.GetString("Language", Localization.Language.English.ToString()));
        Localization.ChangeLanguage(language);

        // EXTRAS
        b_NewGamePlusUnlocked = GetBool("NewGamePlusUnlocked", false);

        // TWITCH
        Twitch_ChannelName = PlayerPrefs.GetString("Twitch_ChannelName", string.Empty);

        // Reapplies VSync from the loaded count; any stored count other than 1 becomes 0 here.
        SetVSync(GetVSync());
        SetRunInBackground(RunInBackground);
        AudioListener.volume = GetAudio(AudioType.Master);
        // Must come after all key fields are loaded, since it pushes them into the Rewired
        // keyboard map by position.
        SetRewiredKeybinds();
    }

    #region New Game Plus
    /// <summary>
    /// Saves at once (including the cloud) so the unlock is not lost if the game closes before the
    /// next options save.
    /// </summary>
    public static void UnlockNewGamePlus() {
        Debug.Log("Unlocking NewGame+");
        b_NewGamePlusUnlocked = true;
        Save();
    }

    public static bool IsNewGamePlusUnlocked() {
        return b_NewGamePlusUnlocked;
    }

    public static bool b_NewGamePlusUnlocked = false;
    #endregion

    #region Language
    /// <summary>
    /// True until SetLanguage has been called once, which sets the FirstTimeLanguage flag.
    /// </summary>
    public static bool ShowChooseLanguage() {
        if (PlayerPrefs.GetInt("FirstTimeLanguage", 0) == 0) { // First time language
            return true;
        }
        return false;
    }

    public static void SetLanguage(Localization.Language language) {
        Options.language = language;
        Localization.ChangeLanguage(Options.language);

        if (PlayerPrefs.GetInt("FirstTimeLanguage", 0) == 0) { // First time language
            PlayerPrefs.SetInt("FirstTimeLanguage", 1);
            Save();
        }
    }

    public static Localization.Language language;
    #endregion

    #region Twitch
    // Twitch
    public static string Twitch_ChannelName;

    /// <summary>
    /// Writes only to PlayerPrefs; nothing here calls PlayerPrefs.Save, and GetSaveString leaves
    /// this value out, so it never reaches the cloud copy.
    /// </summary>
    public static void SetTwitch_ChannelName (string name) {
        Twitch_ChannelName = name;
        PlayerPrefs.SetString("Twitch_ChannelName", Twitch_ChannelName);
    }
    #endregion

    // Helper
    public static string GetKeyString(KeyCode keyCode) {
        switch (keyCode) {
            case KeyCode.Alpha1: return "1";
            case KeyCode.Alpha2: return "2";
            case KeyCode.Alpha3: return "3";
            case KeyCode.Alpha4: return "4";
            case KeyCode.Alpha5: return "5";
            case KeyCode.Alpha6: return "6";
            case KeyCode.Alpha7: return "7";
            case KeyCode.Alpha8: return "8";
            case KeyCode.Alpha9: return "9";
            case KeyCode.Alpha0: return "0";
            default: return keyCode.ToString();
        }
    }


    #region Audio
    /// <summary>
    /// Only the master volume is pushed to AudioListener here; music and sound are stored for
    /// callers that read them with GetAudio.
    /// </summary>
    public static void SetAudio(AudioType audioType, int vol) {
        switch (audioType) {
            case AudioType.Master:
                MasterVol = vol;
                AudioListener.volume = GetAudio(AudioType.Master);
                break;
            case AudioType.Sound:
                SoundVol = vol;
                break;
            case AudioType.Music:
                MusicVol = vol;
                break;
        }
    }

    public static int GetAudioInt (AudioType audioType) {
        switch (audioType) {
            default:
            case AudioType.Master: return MasterVol;
            case AudioType.Sound: return SoundVol;
            case AudioType.Music: return MusicVol;
        }
    }

    /// <summary>
    /// Scales the stored step to a 0..1 fraction, e.g. 5 gives 0.5 and 7 gives 0.7, assuming
    /// volumes stay within 0..10.
    /// </summary>
    public static float GetAudio (AudioType audioType) {
        switch (audioType) {
            default:
            case AudioType.Master: return (MasterVol / 10f);
            case AudioType.Sound: return (SoundVol / 10f);
            case AudioType.Music: return (MusicVol / 10f);
        }
    }
    #endregion

    #region Run In Bg
    public static void SetRunInBackground (bool value) {
        Options.RunInBackground = value;
        Application.runInBackground = Options.RunInBackground;
    }
    #endregion

    #region VSync
    public static void SetVSync(bool VSync) {
        if (VSync) {
            VSyncCount = 1;
        } else {
            VSyncCount = 0;
        }

        QualitySettings.vSyncCount = VSyncCount;
    }

    public static bool GetVSync() {
        return VSyncCount == 1;
    }
    #endregion

    #region Key Test
    /// <summary>
    /// Gives keyReplace to whichever of these five bindings currently uses keyCheck; the other
    /// bindings are not checked.
    /// </summary>
    public static void CheckKeyUsed(KeyCode keyCheck, KeyCode keyReplace) {
        if (keyCheck == K_Move_Up) K_Move_Up = keyReplace;
        if (keyCheck == K_Move_Down) K_Move_Down = keyReplace;
        if (keyCheck == K_Move_Left) K_Move_Left = keyReplace;
        if (keyCheck == K_Move_Right) K_Move_Right = keyReplace;
        if (keyCheck == K_Menu_Select) K_Menu_Select = keyReplace;
    }
    #endregion

    #region Rewired
    /// <summary>
    /// The order of sync must match the order of button entries in keyboard map 0 of category 0;
    /// entry i is rebound to sync[i].
    /// </summary>
    public static void SetRewiredKeybinds() {
        UnityEngine.Debug.Log("Setting Rewired Keybinds");
        var keyboardMap = InputHandler.player.controllers.maps.GetMap<Rewired.KeyboardMap>(0, 0);
        
        // The four K_Move keys appear twice because the map holds two entries for each of those
        // actions; a reordered or shortened array binds keys to the wrong actions.
        KeyCode[] sync = new KeyCode[] { 
            K_Menu_Select, K_Move_Up, K_Move_Down, K_Move_Left, K_Move_Right, K_Menu_Back, 
            K_Menu_Prev, K_Menu_Next, K_Menu_Action_2, K_Menu_Action_1, K_ComboWindow, K_RunOvermapSim,
            K_Attack_X, K_Attack_Y, K_Dash, K_Counter, K_Move_Up, K_Move_Down, K_Move_Left, K_Move_Right, K_StartButton, K_SelectButton,
            K_MoveSecondary_Up, K_MoveSecondary_Down, K_MoveSecondary_Left, K_MoveSecondary_Right
        };

        // GetButtonMap(i) is expected to return an entry for every index below sync.Length; fewer
        // entries in the map leave element null.
        for (int i = 0; i < sync.Length; i++) {
            Rewired.ActionElementMap element = keyboardMap.GetButtonMap(i);
            keyboardMap.ReplaceElementMap(element.id, element.actionId, element.axisContribution, sync[i], element.modifierKeyFlags);
        }
    }
    #endregion

    #region Save/Load
    /// <summary>
    /// Pass saveCloud false when the values just came from the cloud, so they are not uploaded
    /// straight back.
    /// </summary>
    public static void Save (bool saveCloud = true) {
        PlayerPrefs.SetInt("AA", AA);

        PlayerPrefs.SetInt("ResolutionWidth", ResolutionWidth);
        PlayerPrefs.SetInt("ResolutionHeight", ResolutionHeight);
        SetBool("Fullscreen", Fullscreen);
        SetBool("PathfindingUseMultithreading", PathfindingUseMultithreading);
        
        PlayerPrefs.SetInt("MasterVolume", MasterVol);
        PlayerPrefs.SetInt("MusicVolume", MusicVol);
        PlayerPrefs.SetInt("SoundVolume", SoundVol);

        PlayerPrefs.SetInt("VSyncCount", VSyncCount);

        SetBool("RunInBackground", RunInBackground);

        PlayerPrefs.SetString("K_Attack_X", K_Attack_X.ToString());
        PlayerPrefs.SetString("K_Attack_Y", K_Attack_Y.ToString());
        PlayerPrefs.SetString("K_Counter", K_Counter.ToString());
        PlayerPrefs.SetString("K_Dash", K_Dash.ToString());
        PlayerPrefs.SetString("K_ComboWindow", K_ComboWindow.ToString());
        PlayerPrefs.SetString("K_MoveSecondary_Up", K_MoveSecondary_Up.ToString());
        PlayerPrefs.SetString("K_MoveSecondary_Down", K_MoveSecondary_Down.ToString());
        PlayerPrefs.SetString("K_MoveSecondary_Left", K_MoveSecondary_Left.ToString());
        PlayerPrefs.SetString("K_MoveSecondary_Right", K_MoveSecondary_Right.ToString());
        PlayerPrefs.SetString("K_Menu_Select", K_Menu_Select.ToString());
        PlayerPrefs.SetString("K_Menu_Back", K_Menu_Back.ToString());
        PlayerPrefs.SetString("K_Menu_Next", K_Menu_Next.ToString());
        PlayerPrefs.SetString("K_Menu_Prev", K_Menu_Prev.ToString());
            
        PlayerPrefs.SetString("K_StartButton", K_StartButton.ToString());
        PlayerPrefs.SetString("K_SelectButton", K_SelectButton.ToString());
        PlayerPrefs.SetString("K_RunOvermapSim", K_RunOvermapSim.ToString());

        PlayerPrefs.SetString("K_Menu_Action_1", K_Menu_Action_1.ToString());
        PlayerPrefs.SetString("K_Menu_Action_2", K_Menu_Action_2.ToString());
        
        PlayerPrefs.SetString("K_Move_Up", K_Move_Up.ToString());
        PlayerPrefs.SetString("K_Move_Down", K_Move_Down.ToString());
        PlayerPrefs.SetString("K_Move_Left", K_Move_Left.ToString());
        PlayerPrefs.SetString("K_Move_Right", K_Move_Right.ToString());

        PlayerPrefs.SetString("Language", language.ToString());

        SetBool("NewGamePlusUnlocked", b_NewGamePlusUnlocked);

        AudioListener.volume = GetAudio(AudioType.Master);

        PlayerPrefs.Save();

        if (saveCloud) {
            Cloud_Save();
        }
    }

    public static void SetBool (string name, bool booleanValue) {
        PlayerPrefs.SetInt(name, booleanValue ? 1 : 0);
    }

    /// <summary>
    /// A missing key reads as 0 and so returns false.
    /// </summary>
    public static bool GetBool (string name) {
        return PlayerPrefs.GetInt(name) == 1 ? true : false;
    }

    public static bool GetBool(string name, bool defaultValue) {
        if (PlayerPrefs.HasKey(name)) {
            return GetBool(name);
        }
        return defaultValue;
    }

    /// <summary>
    /// Field order is the wire format read by LoadSaveString by index; new fields can only be
    /// appended at the end, after b_NewGamePlusUnlocked.
    /// </summary>
    public static string GetSaveString () {
        string[] save = new string[] {
            AA + string.Empty,
            ResolutionWidth + string.Empty,
            ResolutionHeight + string.Empty,
            Fullscreen + string.Empty,
            VSyncCount + string.Empty,
            MasterVol + string.Empty,
            MusicVol + string.Empty,
            SoundVol + string.Empty,
            // Key Binds
            string.Empty + K_Attack_X,
            string.Empty + K_Attack_Y,
            string.Empty + K_Counter,
            string.Empty + K_Dash,
            string.Empty + K_ComboWindow,

            string.Empty + K_Menu_Select,
            string.Empty + K_Menu_Back,
            string.Empty + K_Menu_Next,
            string.Empty + K_Menu_Prev,

            string.Empty + K_StartButton,
            string.Empty + K_SelectButton,
            string.Empty + K_RunOvermapSim,
            string.Empty + K_Menu_Action_1,
            string.Empty + K_Menu_Action_2,
            string.Empty + K_Move_Up,
            string.Empty + K_Move_Down,
            string.Empty + K_Move_Left,
            string.Empty + K_Move_Right,

            //Secondary
            string.Empty + K_MoveSecondary_Up,
            string.Empty + K_MoveSecondary_Down,
            string.Empty + K_MoveSecondary_Left,
            string.Empty + K_MoveSecondary_Right,

            string.Empty + RunInBackground,
            string.Empty + language,

            string.Empty + b_NewGamePlusUnlocked
        };
        return string.Join("|:|", save); // | :| arbitrary separation string
    }

    /// <summary>
    /// Any missing field before index 31 or any unparsable value throws, leaving the fields
    /// assigned so far already changed.
    /// </summary>
    public static void LoadSaveString (string save) {
        string[] load = save.Split(new string[] { "|:|" }, StringSplitOptions.None);
        AA = int.Parse(load[0]);
        ResolutionWidth = int.Parse(load[1]);
        ResolutionHeight = int.Parse(load[2]);
        Fullscreen = bool.Parse(load[3]);
        VSyncCount = int.Parse(load[4]);
        MasterVol = int.Parse(load[5]);
        MusicVol = int.Parse(load[6]);
        SoundVol = int.Parse(load[7]);

        K_Attack_X = (KeyCode)Enum.Parse(typeof(KeyCode), load[8]);
        K_Attack_Y = (KeyCode)Enum.Parse(typeof(KeyCode), load[9]);
        K_Counter = (KeyCode)Enum.Parse(typeof(KeyCode), load[10]);
        K_Dash = (KeyCode)Enum.Parse(typeof(KeyCode), load[11]);
        K_ComboWindow = (KeyCode)Enum.Parse(typeof(KeyCode), load[12]);

        K_Menu_Select = (KeyCode)Enum.Parse(typeof(KeyCode), load[13]);
        K_Menu_Back = (KeyCode)Enum.Parse(typeof(KeyCode), load[14]);
        K_Menu_Next = (KeyCode)Enum.Parse(typeof(KeyCode), load[15]);
        K_Menu_Prev = (KeyCode)Enum.Parse(typeof(KeyCode), load[16]);

        K_StartButton = (KeyCode)Enum.Parse(typeof(KeyCode), load[17]);
        K_SelectButton = (KeyCode)Enum.Parse(typeof(KeyCode), load[18]);
        K_RunOvermapSim = (KeyCode)Enum.Parse(typeof(KeyCode), load[19]);

        K_Menu_Action_1 = (KeyCode)Enum.Parse(typeof(KeyCode), load[20]);
        K_Menu_Action_2 = (KeyCode)Enum.Parse(typeof(KeyCode), load[21]);

        K_Move_Up = (KeyCode)Enum.Parse(typeof(KeyCode), load[22]);
        K_Move_Down = (KeyCode)Enum.Parse(typeof(KeyCode), load[23]);
        K_Move_Left = (KeyCode)Enum.Parse(typeof(KeyCode), load[24]);
        K_Move_Right = (KeyCode)Enum.Parse(typeof(KeyCode), load[25]);

        //Secondary
        K_MoveSecondary_Up = (KeyCode)Enum.Parse(typeof(KeyCode), load[26]);
        K_MoveSecondary_Down = (KeyCode)Enum.Parse(typeof(KeyCode), load[27]);
        K_MoveSecondary_Left = (KeyCode)Enum.Parse(typeof(KeyCode), load[28]);
        K_MoveSecondary_Right = (KeyCode)Enum.Parse(typeof(KeyCode), load[29]);

        RunInBackground = bool.Parse(load[30]);

        // Cloud saves written before language existed have only 31 fields; padding with English
        // lets them load.
        MyUtils.StringArrPushIfIndex(31, ref load, Localization.Language.English.ToString()); //Language
        language = (Localization.Language)Enum.Parse(typeof(Localization.Language), load[31]);

        // Pads older saves with only 32 fields so NG+ reads as locked.
        MyUtils.StringArrPushIfIndex(32, ref load, false.ToString()); //NG+ Unlocked
        b_NewGamePlusUnlocked = bool.Parse(load[32]);

        Localization.ChangeLanguage(language);

        SetVSync(GetVSync());

        SetRewiredKeybinds();
    }
    #endregion

    #region Cloud
    public static void Cloud_Save () {
        Debug.Log("Cloud Save: " + (Steamworks_Cloud.Save("options", GetSaveString()) ? "Success" : "Failed"));
    }

    public static void Cloud_Load () {
        string save = Steamworks_Cloud.Load("options");

        // Steamworks_Cloud.Load returns "-1" when there is no cloud copy.
        if (save != "-1") {
            LoadSaveString(save);
            // Stores the cloud values locally without re-uploading, then refreshes the options
            // window and input listeners.
            Save(false);
            Debug.Log("Cloud Load: Success");

            Window_Options.RefreshAll_Static();
            InputHandler.TriggerOnChangeInput();
        } else {
            Debug.Log("Cloud Load: Failed");
        }
    }
    #endregion
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle's windows under the GameScene canvas, with the child names, components and inspector fields
/// their scripts look up. Each window is active so its Awake sets its instance (most then hide themselves);
/// GameHandler's Awake calls them, so this must run before GameHandler is added. The prefabs and the
/// placeholder sprites are built once and kept.
/// </summary>
public static class Scene_GameSceneUI {

	private static Transform pfCombo_Item;
	private static Transform pfHeroIntro_SkillItem;
	private static Transform pfHeroInfoList_Single;
	private static Transform pfHeroInfoList_SkillIcon;
	private static Transform pfObjectiveArrow;
	private static Transform pfEffect_Text;
	private static Sprite[] flashFrames;
	private static Sprite[] letterSprites;

	public static void Build(Transform canvas) {
		// Builds prefabs and sprites first, since the windows below take them as fields; later
		// calls return at once.
		BuildPrefabs();

		GameObject uiCamera = new GameObject("UICamera");
		uiCamera.transform.SetParent(canvas, false);
		// Half the screen height, e.g. 540 for a 1080-pixel screen.
		uiCamera.AddComponent<Camera>().orthographicSize = Screen.height / 2f;
		canvas.gameObject.AddComponent<UICanvas>().m_UICamera = uiCamera.GetComponent<Camera>();

		// Each window's children are added before its component, because AddComponent on an active
		// object runs Awake at once and Awake looks them up by name.
		GameObject heroInfoList = SceneUI.Panel(canvas, "Window_HeroInfoList");
		SceneUI.Panel(heroInfoList.transform, "Container");
		Window_HeroInfoList window_HeroInfoList = heroInfoList.AddComponent<Window_HeroInfoList>();
		// These prefab fields are set after Awake has already run, so only later code can see
		// them.
		window_HeroInfoList.pfWindow_HeroInfoList_Single = pfHeroInfoList_Single;
		window_HeroInfoList.pfWindow_HeroInfoList_SkillIcon = pfHeroInfoList_SkillIcon;

		GameObject info = SceneUI.Panel(canvas, "Window_Info");
		SceneUI.Label(info.transform, "Reinforcements_Friendly");
		SceneUI.Label(info.transform, "Reinforcements_Enemy");
		SceneUI.Label(info.transform, "Message");
		SceneUI.Label(info.transform, "KnightMessage");
		info.AddComponent<Window_Info>();

		GameObject objectiveArrow = SceneUI.Panel(canvas, "Window_ObjectiveArrow");
		// pfArrow is assigned after AddComponent has run Awake.
		objectiveArrow.AddComponent<Window_ObjectiveArrow>().pfArrow = pfObjectiveArrow;

		BuildCombo(canvas);
		BuildBarWindow(canvas, "Window_Combo_Refresh").AddComponent<Window_Combo_Refresh>();
		BuildBarWindow(canvas, "Window_Combo_SuperSelf").AddComponent<Window_Combo_SuperSelf>();

		GameObject heroIntro = SceneUI.Panel(canvas, "Window_HeroIntro");
		Transform skipIntro = SceneUI.Panel(heroIntro.transform, "SkipIntro").transform;
		SceneUI.Label(skipIntro, "Text");
		Image(skipIntro, "Icon");
		SceneUI.Label(SceneUI.Panel(heroIntro.transform, "Name").transform, "Text");
		SceneUI.Panel(heroIntro.transform, "SkillContainer");
		heroIntro.AddComponent<Window_HeroIntro>().pfWindow_HeroIntro_SkillItem = pfHeroIntro_SkillItem;

		BuildCinematicBars(canvas);

		GameObject secondChance = SceneUI.Panel(canvas, "Window_SecondChance");
		SceneUI.Label(secondChance.transform, "Title");
		Transform secondChanceBar = SceneUI.Panel(secondChance.transform, "Bar").transform;
		// Left pivot, so shrinking the width drains the bar toward its left edge.
		Image(secondChanceBar, "Bar").rectTransform.pivot = new Vector2(0f, .5f);
		SceneUI.Label(secondChance.transform, "Correct");
		SceneUI.Label(secondChance.transform, "Message");
		secondChance.AddComponent<Window_SecondChance>();

		GameObject tutorial = SceneUI.Panel(canvas, "Window_Tutorial");
		SceneUI.Label(tutorial.transform, "Title");
		// Window_Tutorial finds these rows by name; each needs its Icon and Text.
		foreach (string row in new string[] { "Attack_X", "Attack_Y", "Dash", "Counter", "ComboWindow", "StartButton", "Continue" }) {
			Transform rowTransform = SceneUI.Panel(tutorial.transform, row).transform;
			Image(rowTransform, "Icon");
			SceneUI.Label(rowTransform, "Text");
		}
		tutorial.AddComponent<Window_Tutorial>();

		GameObject results = SceneUI.Panel(canvas, "Window_MapResults");
		foreach (string label in new string[] { "Title", "Gold", "Experience", "Survivors", "Continue" }) {
			SceneUI.Label(results.transform, label);
		}
		results.AddComponent<Window_MapResults>();

		GameObject gameMenu = SceneUI.Panel(canvas, "Window_GameMenu");
		SceneUI.Label(gameMenu.transform, "Label_Menu");
		SceneUI.Entry(gameMenu.transform, "Resume");
		SceneUI.Entry(gameMenu.transform, "Retreat");
		SceneUI.Label(gameMenu.transform, "ControlledDisconnectedMessage");
		gameMenu.AddComponent<Window_GameMenu>();

		// Last, so it covers everything else.
		GameObject fadeToBlack = SceneUI.Panel(canvas, "Window_FadeToBlack");
		// Covers the whole canvas, so it can black out every window beneath it.
		Stretch(fadeToBlack.GetComponent<RectTransform>());
		fadeToBlack.AddComponent<Image>().color = Color.black;
		fadeToBlack.AddComponent<Window_FadeToBlack>();
	}

	/// <summary>
	/// The prefab for SpriteHolder.t_pfEffect_Text: an Effect_Text with its "Text" child.
	/// </summary>
	public static Transform EffectTextPrefab() {
		// Built once and reused. Later calls return the same prefab.
		if (pfEffect_Text == null) {
			GameObject effectText = new GameObject("Effect_Text");
			SceneUI.Label(effectText.transform, "Text");
			pfEffect_Text = EngineHost.Prefab(effectText.AddComponent<Effect_Text>()).transform;
		}
		return pfEffect_Text;
	}

	private static void BuildCombo(Transform canvas) {
		GameObject combo = SceneUI.Panel(canvas, "Window_Combo");
		Transform knownCombos = SceneUI.Panel(combo.transform, "KnownCombos").transform;
		SceneUI.Label(SceneUI.Panel(knownCombos, "_0").transform, "Label");
		SceneUI.Panel(knownCombos, "Container");
		Image(knownCombos, "Background");
		// Button_1 to Button_4, each with its own Flash child.
		for (int i = 1; i <= 4; i++) {
			Flash(Image(combo.transform, "Button_" + i).transform, "Flash");
		}
		foreach (string flash in new string[] { "Flash_LeftUp", "Flash_LeftDown", "Flash_RightUp", "Flash_RightDown" }) {
			Flash(combo.transform, flash);
		}
		SceneUI.Panel(combo.transform, "ComboContainer");
		Image(combo.transform, "DirectionArrow");
		// letterSprites holds one sprite per character of the letters string in BuildPrefabs, in
		// the same order.
		SceneUI.Panel(combo.transform, "ComboName_Label").AddComponent<BitmapFontLabel>().letterSprites = letterSprites;
		combo.AddComponent<Window_Combo>().pfWindow_Combo_Item = pfCombo_Item;
	}

	/// <summary>
	/// A window with a "Bar" holding the draining "Bar" image (pivot on the left) and its "Text".
	/// </summary>
	private static GameObject BuildBarWindow(Transform canvas, string name) {
		GameObject window = SceneUI.Panel(canvas, name);
		Transform bar = SceneUI.Panel(window.transform, "Bar").transform;
		Image(bar, "Bar").rectTransform.pivot = new Vector2(0f, .5f);
		SceneUI.Label(bar, "Text");
		return window;
	}

	/// <summary>
	/// Stretched over the canvas; the bars span its width and grow from the top and bottom edges.
	/// </summary>
	private static void BuildCinematicBars(Transform canvas) {
		GameObject bars = SceneUI.Panel(canvas, "Window_CinematicBars");
		Stretch(bars.GetComponent<RectTransform>());
		RectTransform top = Image(bars.transform, "Top").rectTransform;
		// Anchored across the top edge, with the pivot at the top, so the bar's height grows
		// downward into the screen.
		top.anchorMin = new Vector2(0f, 1f);
		top.anchorMax = new Vector2(1f, 1f);
		top.pivot = new Vector2(.5f, 1f);
		RectTransform bot = Image(bars.transform, "Bot").rectTransform;
		// Anchored across the bottom edge, with the pivot at the bottom, so the bar's height grows
		// upward.
		bot.anchorMin = new Vector2(0f, 0f);
		bot.anchorMax = new Vector2(1f, 0f);
		bot.pivot = new Vector2(.5f, 0f);
		top.GetComponent<Image>().color = Color.black;
		bot.GetComponent<Image>().color = Color.black;
		bars.AddComponent<Window_CinematicBars>();
	}

	private static void BuildPrefabs() {
		// All prefabs and sprites are built in one pass, so a set pfCombo_Item means the rest
		// exist too.
		if (pfCombo_Item != null) return;

		flashFrames = new Sprite[4];
		for (int i = 0; i < flashFrames.Length; i++) {
			// Four blank 32-pixel frames named Flash_0 to Flash_3.
			flashFrames[i] = BlankSprite("Flash_" + i, 32);
		}
		string letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789!-";
		letterSprites = new Sprite[letters.Length];
		for (int i = 0; i < letters.Length; i++) {
			// One sprite per character: 26 letters, 10 digits, '!' and '-', 38 in all. Each is
			// named after its character.
			letterSprites[i] = BlankSprite("" + letters[i], 16);
		}

		// A null parent keeps prefab roots outside the canvas.
		GameObject comboItem = SceneUI.Panel(null, "Window_Combo_Item");
		SceneUI.Label(comboItem.transform, "Text");
		SceneUI.Label(comboItem.transform, "Cost");
		SceneUI.Label(comboItem.transform, "InsufficientBars", "NOT ENOUGH BARS");
		for (int i = 1; i <= 4; i++) {
			Image(comboItem.transform, "Button_" + i);
		}
		pfCombo_Item = EngineHost.Prefab(comboItem.transform);

		GameObject skillItem = SceneUI.Panel(null, "Window_HeroIntro_SkillItem");
		Image(skillItem.transform, "Icon");
		SceneUI.Label(skillItem.transform, "Name");
		SceneUI.Label(skillItem.transform, "Description");
		pfHeroIntro_SkillItem = EngineHost.Prefab(skillItem.transform);

		GameObject single = SceneUI.Panel(null, "Window_HeroInfoList_Single");
		Image(SceneUI.Panel(SceneUI.Panel(single.transform, "RespawnBar").transform, "Bar").transform, "BarIn");
		GameObject body = SceneUI.Panel(SceneUI.Panel(single.transform, "Avatar").transform, "Body");
		body.AddComponent<MeshRenderer>();
		body.AddComponent<UnitSkeleton>();
		foreach (string stat in new string[] { "Stats_Health", "Stats_Speed", "Stats_Defense", "Stats_Attack" }) {
			Image(SceneUI.Panel(SceneUI.Panel(single.transform, stat).transform, "Bar").transform, "BarIn");
		}
		SceneUI.Panel(single.transform, "SkillContainer");
		SceneUI.Panel(single.transform, "BackgroundLines");
		pfHeroInfoList_Single = EngineHost.Prefab(single.transform);

		GameObject skillIcon = SceneUI.Panel(null, "Window_HeroInfoList_SkillIcon");
		Image(skillIcon.transform, "Icon");
		pfHeroInfoList_SkillIcon = EngineHost.Prefab(skillIcon.transform);

		GameObject arrow = SceneUI.Panel(null, "ObjectiveArrow");
		arrow.AddComponent<Image>().sprite = BlankSprite("ObjectiveArrow", 32);
		pfObjectiveArrow = EngineHost.Prefab(arrow.transform);
	}

	private static Image Image(Transform parent, string name) {
		return SceneUI.Panel(parent, name).AddComponent<Image>();
	}

	private static void Flash(Transform parent, string name) {
		// Every flash shares the same frames array.
		Image(parent, name).gameObject.AddComponent<ImageAnimator>().frames = flashFrames;
	}

	private static void Stretch(RectTransform rectTransform) {
		rectTransform.anchorMin = Vector2.zero;
		rectTransform.anchorMax = Vector2.one;
		rectTransform.sizeDelta = Vector2.zero;
	}

	private static Sprite BlankSprite(string name, int size) {
		// No pixelsPerUnit is given, so Unity's default of 100 applies: a 32-pixel sprite is 0.32
		// units wide.
		Sprite sprite = Sprite.Create(Texture2D.Blank(name, size, size), new Rect(0, 0, size, size), new Vector2(.5f, .5f));
		sprite.name = name;
		return sprite;
	}
}

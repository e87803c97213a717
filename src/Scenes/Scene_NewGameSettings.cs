using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The NewGameSettings scene: the NewGameSettings screen with its buttons, the four item containers,
/// the intro message and the action menu, its tile prefab, and the info dialog.
/// </summary>
public static class Scene_NewGameSettings {

	private static Transform pfSpriteStructSingle;

	public static void Build() {
		GameObject screen = SceneUI.Panel(null, "NewGameSettings");
		screen.AddComponent<Canvas>();
		Transform root = screen.transform;
		foreach (string label in new string[] { "Label_Title", "Label_Weapon", "Label_Secondary", "Label_Helmet", "Label_Body" }) {
			SceneUI.Label(root, label);
		}
		foreach (string button in new string[] { "BtnAll", "BtnWorkshop", "BtnOnlyDefaults", "BtnNone", "BtnNewGame", "BtnBack" }) {
			SceneUI.Entry(root, button);
		}
		// Each of the four containers gets a Container child and a Background child.
		foreach (string mask in new string[] { "WeaponContainer_Mask", "SecondaryContainer_Mask", "HelmetContainer_Mask", "BodyContainer_Mask" }) {
			GameObject containerMask = SceneUI.Panel(root, mask);
			SceneUI.Panel(containerMask.transform, "Container");
			SceneUI.Panel(containerMask.transform, "Background", false);
		}

		GameObject introMessage = SceneUI.Panel(root, "IntroMessage", false);
		SceneUI.Label(introMessage.transform, "Text");
		SceneUI.Entry(introMessage.transform, "BtnCustomize");
		SceneUI.Entry(introMessage.transform, "BtnUseDefaults");

		Transform actionMenu = SceneUI.Panel(root, "ActionMenu").transform;
		SceneUI.Label(actionMenu, "Name");
		foreach (string row in new string[] { "Use", "Friendly", "Enemy", "UseCountMax" }) {
			// Each row is an entry with its own Label child.
			GameObject entry = SceneUI.Entry(actionMenu, row);
			SceneUI.Label(entry.transform, "Label");
		}
		// Each control gets a Label_ and an Image_ child, e.g. Label_ToggleUse and
		// Image_ToggleUse.
		Controls(actionMenu, "Controls_Activate", "ToggleUse", "ActivateSubMenu", "ToggleTeam", "Back");
		Controls(actionMenu, "Controls_Toggle", "Toggle", "Back");
		Controls(actionMenu, "Controls_IncreaseDecrease", "Increase", "Decrease", "Back");

		NewGameSettings newGameSettings = screen.AddComponent<NewGameSettings>();
		// The tile prefab is built on the first Build and reused afterwards.
		newGameSettings.NewGameSettings_SpriteStructSingle = SpriteStructSingle();
		// Missing art: blank icons named after what they show.
		newGameSettings.spawnAsEnemy_0 = Blank("spawnAsEnemy_0");
		newGameSettings.spawnAsEnemy_1 = Blank("spawnAsEnemy_1");
		newGameSettings.spawnAsFriendly_0 = Blank("spawnAsFriendly_0");
		newGameSettings.spawnAsFriendly_1 = Blank("spawnAsFriendly_1");

		// A separate root with no parent, not under the NewGameSettings screen.
		GameObject infoDialog = SceneUI.Panel(null, "Window_InfoDialog");
		SceneUI.Label(infoDialog.transform, "Text");
		infoDialog.AddComponent<Window_InfoDialog>();
	}

	private static void Controls(Transform actionMenu, string name, params string[] controls) {
		Transform panel = SceneUI.Panel(actionMenu, name).transform;
		foreach (string control in controls) {
			SceneUI.Label(panel, "Label_" + control);
			SceneUI.Panel(panel, "Image_" + control).AddComponent<Image>();
		}
	}

	private static Sprite Blank(string name) {
		// A blank 32x32 texture with a centred pivot.
		return Sprite.Create(Texture2D.Blank(name, 32, 32), new Rect(0, 0, 32, 32), new Vector2(.5f, .5f));
	}

	/// <summary>
	/// The tile prefab, built once: the item's sprite, its side icons, max uses, name, border,
	/// workshop icon and selection background.
	/// </summary>
	private static Transform SpriteStructSingle() {
		// Built only once; later calls return the stored prefab.
		if (pfSpriteStructSingle == null) {
			Transform tile = SceneUI.Panel(null, "NewGameSettings_SpriteStructSingle").transform;
			SceneUI.Panel(tile, "Sprite").AddComponent<RawImage>();
			SceneUI.Panel(tile, "SpawnAsFriendly").AddComponent<Image>();
			SceneUI.Panel(tile, "SpawnAsEnemy").AddComponent<Image>();
			SceneUI.Label(tile, "UseCountMax");
			SceneUI.Label(tile, "Name");
			SceneUI.Panel(tile, "Border").AddComponent<Image>();
			SceneUI.Panel(tile, "WorkshopIcon").AddComponent<Image>();
			SceneUI.Panel(tile, "Background", false).AddComponent<Image>();
			pfSpriteStructSingle = EngineHost.Prefab(tile);
		}
		return pfSpriteStructSingle;
	}
}

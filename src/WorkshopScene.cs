using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Workshop scene: lists the loaded workshop items, each local (a folder of the player's own) or
/// downloaded ("_&lt;id&gt;", a subscribed item), and offers Create Pack, Upload for each local pack
/// folder, and Back to the main menu. Create Pack makes an item of every *.png at the root of the
/// Workshop folder (its type from its size) and a pack of them, named after and previewed by the newest
/// root *.jpg but defaultPreview.jpg. Subscribing is done in Steam; the items it installs are loaded here
/// and at the main menu.
/// </summary>
public class WorkshopScene : MonoBehaviour {

	private static WorkshopScene instance;

	public Transform pfItem;
	public Transform pfEntry;

	private CursorMenu cursorMenu;
	private List<string> packs;

	private void Awake() {
		instance = this;
		// Loads and syncs the items; its Refresh fills the lists.
		Workshop.LoadAll(true);
	}

	private void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	private void Update() {
		if (cursorMenu != null) {
			cursorMenu.Update();
		}
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
			Loader.Load("MainMenu");
		}
	}

	/// <summary>
	/// Re-reads the Workshop lists into the scene; nothing happens while the scene is not loaded.
	/// </summary>
	public static void Refresh() {
		if (instance == null) return;
		instance.RefreshItems();
		instance.RefreshEntries();
	}

	private void RefreshItems() {
		Transform items = transform.Find("Items");
		MyUtils.DestroyChildren(items);
		int i = 0;
		foreach (Workshop_IndividualSprite sprite in Workshop.workshopIndividualSprites) {
			AddItem(items, i++, sprite.type + ": " + sprite.spriteName, sprite);
		}
		foreach (Workshop_Knight knight in Workshop.workshopKnights) {
			AddItem(items, i++, Localization.GetString(Localization.Key.Workshop_Knight, knight.knightName), knight);
		}
		transform.Find("Label_Items").GetComponent<Text>().text = Localization.GetString(Localization.Key.Workshop_Items, i).ToUpper();
	}

	private void AddItem(Transform items, int i, string text, Workshop_Base item) {
		Transform label = Instantiate(pfItem, items);
		label.name = "Item_" + i;
		label.gameObject.SetActive(true);
		string origin = (item.parent[0] == '_') ? Localization.GetString(Localization.Key.Workshop_Downloaded, item.parent.Substring(1)) : Localization.GetString(Localization.Key.Workshop_Local);
		label.GetComponent<Text>().text = text + " (" + item.GetWorkshopName() + ", " + origin + ")";
	}

	/// <summary>
	/// The entries are rebuilt only when the local packs change, so the cursor stays where it is.
	/// </summary>
	private void RefreshEntries() {
		List<string> userPacks = Workshop.GetUserPacks();
		userPacks.Sort(StringComparer.Ordinal);
		if (cursorMenu != null && packs != null && string.Join("/", packs) == string.Join("/", userPacks)) return;
		packs = userPacks;

		Transform entries = transform.Find("Entries");
		MyUtils.DestroyChildren(entries);
		cursorMenu = new CursorMenu();
		int count = packs.Count + 2;
		AddEntry(entries, 0, count, "CreatePack", Localization.GetString(Localization.Key.Workshop_CreatePack).ToUpper(), Click_CreatePack);
		for (int i = 0; i < packs.Count; i++) {
			string pack = packs[i];
			AddEntry(entries, i + 1, count, "Upload_" + pack, Localization.GetString(Localization.Key.Workshop_Upload).ToUpper() + " " + pack, delegate { Click_Upload(pack); });
		}
		AddEntry(entries, count - 1, count, "Back", Localization.GetString(Localization.Key.Back).ToUpper(), delegate { Loader.Load("MainMenu"); });
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}

	private void AddEntry(Transform entries, int i, int count, string name, string text, MyUtils.DelVoid onClick) {
		Transform entry = Instantiate(pfEntry, entries);
		entry.name = name;
		entry.gameObject.SetActive(true);
		entry.Find("Text").GetComponent<Text>().text = text;
		cursorMenu.AddCursorAction(i, (i + count - 1) % count, (i + 1) % count, -1, -1,
			delegate { entry.Find("Background").gameObject.SetActive(false); },
			delegate { entry.Find("Background").gameObject.SetActive(true); },
			onClick);
	}

	private void Click_CreatePack() {
		List<Texture2D> thumbnails = Workshop.GetPossibleThumbnailsInWorkshopLoc();
		// The default preview that the Workshop places for uploads is no cover of the player's.
		thumbnails.RemoveAll(thumbnail => thumbnail.name == "defaultPreview");
		if (thumbnails.Count == 0) {
			ShowMessage(Localization.GetString(Localization.Key.Workshop_NoPreview));
			return;
		}
		List<Workshop_Base> list = new List<Workshop_Base>();
		foreach (Workshop.FileSprite fileSprite in Workshop.GetFileSpriteListInWorkshopLoc()) {
			Workshop.ObjectType objectType = fileSprite.GetPossibleObjectType()[0];
			if (objectType == Workshop.ObjectType.Unknown) {
				ShowMessage(Localization.GetString(Localization.Key.Workshop_WrongSize, fileSprite.fileName));
				continue;
			}
			// CreateObject picks a free folder name; the new folder holds the item.
			List<string> before = Workshop.GetUserPacks();
			Workshop.CreateObject(fileSprite, fileSprite.fileName, objectType.ToString(), "Both", 0);
			foreach (string folder in Workshop.GetUserPacks()) {
				if (!before.Contains(folder)) {
					list.Add(new Workshop_Base(folder, fileSprite.fileName));
				}
			}
		}
		if (list.Count == 0) {
			ShowMessage(Localization.GetString(Localization.Key.Workshop_NoSprite));
			return;
		}
		string pack = Workshop.CreatePack(list, thumbnails[0].name, thumbnails[0].name);
		ShowMessage(Localization.GetString(Localization.Key.Workshop_Created, pack, list.Count));
		Workshop.LoadAll(true);
	}

	private void Click_Upload(string pack) {
		ShowMessage(Localization.GetString(Localization.Key.Workshop_Uploading, pack));
		Workshop.Try_Upload_Workshop_Pack(pack, pack,
			delegate (string id) { ShowMessage(Localization.GetString(Localization.Key.Workshop_Uploaded, pack, id)); },
			delegate (string message) { ShowMessage(Localization.GetString(Localization.Key.Workshop_UploadFailed, pack, message)); });
	}

	/// <summary>
	/// Logged, and shown while the scene is up (an upload may finish after the player has left).
	/// </summary>
	private static void ShowMessage(string message) {
		Debug.Log("Workshop: " + message);
		if (instance != null) {
			instance.transform.Find("Message").GetComponent<Text>().text = message;
		}
	}
}

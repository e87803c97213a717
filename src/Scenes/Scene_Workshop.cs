using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The Workshop scene: the WorkshopScene screen with its title, the list of loaded items, the entries
/// (Create Pack, Upload per pack, Back), a message line, and the item and entry templates.
/// </summary>
public static class Scene_Workshop {

	public static void Build() {
		GameObject screen = SceneUI.Panel(null, "Workshop");
		screen.AddComponent<Canvas>();
		Transform root = screen.transform;
		SceneUI.Label(root, "Label_Title", "WORKSHOP");
		SceneUI.Label(root, "Label_Items");
		SceneUI.Panel(root, "Items");
		SceneUI.Panel(root, "Entries");
		SceneUI.Label(root, "Message");

		Text item = SceneUI.Label(root, "ItemTemplate");
		item.gameObject.SetActive(false);
		GameObject entry = SceneUI.Entry(root, "EntryTemplate");
		entry.SetActive(false);

		WorkshopScene workshopScene = screen.AddComponent<WorkshopScene>();
		workshopScene.pfItem = item.transform;
		workshopScene.pfEntry = entry.transform;
	}
}
